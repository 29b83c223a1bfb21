/*
 * Shows a pre-recording countdown owned by the main window and starts the queued capture or file
 * push when it ends. The constructor checks the recorder status first and then drives everything
 * from a one-second DispatcherTimer that decrements the CountDown dependency property. CountDown
 * defaults to 3.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using tordeno.Common;
using tordeno.Model;
using tordeno.Properties;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using static RecordManaged.RecordManger;

namespace tordeno.View
{
    public partial class CountDownWindow : Window
    {
        #region 倒计时秒数
        /// <summary>
        /// 倒计时秒数
        /// </summary>
        public int CountDown
        {
            get { return (int)GetValue(CountDownProperty); }
            set { SetValue(CountDownProperty, value); }
        }

        /// <summary>
        /// 倒计时秒数
        /// </summary>
        public static readonly DependencyProperty CountDownProperty = DependencyProperty.Register("CountDown", typeof(int), typeof(CountDownWindow), new PropertyMetadata(3));
        #endregion

        public CountDownWindow()
        {
            // Returns before InitializeComponent when the recorder is not idle, so the window gets
            // no content, owner or timer.
            if (GlobalManage.recordManger.GetRecordStatus() != StatusType.stoped)
            {
                Message.Show(ResourceStrings.GetValueByKey("Msg_RecordingNotStart"), false);
                return;
            }
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.DataContext = this;

            // DispatcherTimer ticks on the UI thread, so the handler can close the window and
            // change bound properties directly.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += (s, a) =>
            {
                // Starting at 3, the ticks read 3, then 2, then 1. The third tick, about three
                // seconds in, fires the action.
                if (this.CountDown == 1)
                {
                    timer.Stop();
                    this.Close();
                    // The mode that was waiting becomes the active mode before the branch, so the
                    // branch and any later code read the same value.
                    GlobalManage.recordingScreenType = GlobalManage.waitRecordingScreenType;
                    if (GlobalManage.recordingScreenType == erecording_screen_type.文件推流)
                    {
                        GlobalManage.recordManger.PushFile(GlobalManage.pushFile, GlobalManage.pushUrl, null, null, null);
                    }
                    else
                    {
                        // The restart counter and video path are reset before every new capture.
                        // File pushing skips this step.
                        GlobalManage.restartRecordCount = 0;
                        GlobalManage.videoPath = string.Empty;
                        GarbeRel.BaseReturnModel result = GlobalManage.Record();
                        if (!result.Succeed)
                        {
                            Message.Show(result.Message, false);
                        }
                    }
                }
                // This line still runs after Close on the final tick, which leaves CountDown at 0.
                // The stopped timer does not tick again.
                CountDown -= 1;
            };

            timer.Start();
        }
    }
}
