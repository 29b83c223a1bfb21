/*
 * Lets the user pick a push-stream platform, edit its address and key, and start or stop a live
 * push. The platform list is projected from GlobalManage.allPushStreams. Selecting a platform runs
 * LivePlatformChanged, which fills PlayAddress and PlayKey from the stored record or, for a local
 * entry, from LocalStreamControl.GetRtmpAddress. Starting saves edited values for non-local
 * platforms and then hands this control to LocalStreamControl.StartPush as its
 * ReportProgressInterface. IsRecord is set on start and cleared on stop, and while it is true
 * CloseView refuses to close.
 */
using CaptureLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Controls;
using tordeno.Model;
using tordeno.ViewModel;

namespace tordeno.UserControls
{
    /// <summary>
    /// 推流页面
    /// </summary>
    public partial class LiveStreamControl : MyUserControl, ReportProgressInterface
    {
        #region 进度条
        /// <summary>
        /// Raised with true from FinishProgress and with false from btnStop_Click, so one listener
        /// sees both the push start completing and the push being stopped.
        /// </summary>
        public delegate void LiveStream(bool isStart);
        public event LiveStream OnLiveStream;

        public virtual void StartProgress()    //开始进度条
        {
            this.IsShowProgressBar = true;
        }

        public virtual void CloseProgress()     //关闭进度条
        {
            this.IsShowProgressBar = false;
        }

        /// <summary>
        /// Marshals onto the UI dispatcher synchronously so it can be called from a worker thread;
        /// the reported value is multiplied by 7 before it is bound, so p = 10 shows as 70.
        /// </summary>
        public virtual void ReportProgress(double p)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                this.ProgressValue = p * 7;
            }));
        }

        /// <summary>
        /// Only raises OnLiveStream(true); IsShowProgressBar is left as it is, so hiding the bar
        /// still needs CloseProgress.
        /// </summary>
        public virtual void FinishProgress()    //设置已完成
        {
            if (this.OnLiveStream != null) this.OnLiveStream(true);
        }
        #endregion

        /// <summary>
        /// Defaults to true, so until a platform is selected the control reads as showing a
        /// non-local platform.
        /// </summary>
        public static readonly DependencyProperty IsLivePlatformProperty = DependencyProperty.Register("IsLivePlatform", typeof(bool), typeof(LiveStreamControl), new PropertyMetadata(true));

        public static readonly DependencyProperty PlayAddressProperty = DependencyProperty.Register("PlayAddress", typeof(string), typeof(LiveStreamControl));

        public static readonly DependencyProperty PlayKeyProperty = DependencyProperty.Register("PlayKey", typeof(string), typeof(LiveStreamControl));

        public static readonly DependencyProperty BrowserAddressProperty = DependencyProperty.Register("BrowserAddress", typeof(string), typeof(LiveStreamControl));
        
        public static readonly DependencyProperty LivePlatformsProperty = DependencyProperty.Register("LivePlatforms", typeof(List<IdName>), typeof(LiveStreamControl));
        /// <summary>
        /// Its change callback is IsLivePlatformChanged, which keeps IsLivePlatform, PlayAddress
        /// and PlayKey in step with the selected platform.
        /// </summary>
        public static readonly DependencyProperty CurrentLivePlatformProperty = DependencyProperty.Register("CurrentLivePlatform", typeof(IdName), typeof(LiveStreamControl),new PropertyMetadata(new PropertyChangedCallback(LiveStreamControl.IsLivePlatformChanged)));

        public static readonly DependencyProperty CodeSourceProperty = DependencyProperty.Register("CodeSource", typeof(string), typeof(LiveStreamControl));
        public static readonly DependencyProperty IsShowProgressBarProperty = DependencyProperty.Register("IsShowProgressBar", typeof(bool), typeof(LiveStreamControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(Double), typeof(LiveStreamControl), new PropertyMetadata((Double)0));
        /// <summary>
        /// True from the moment Start passes its checks until Stop runs during a push; CloseView
        /// reads it to refuse closing.
        /// </summary>
        public static readonly DependencyProperty IsRecordProperty = DependencyProperty.Register("IsRecord", typeof(bool), typeof(LiveStreamControl), new PropertyMetadata(false));
        public bool IsLivePlatform
        {
            get { return (bool)GetValue(IsLivePlatformProperty); }
            set 
            {
                this.SetValue(IsLivePlatformProperty, value);
            }
        }
        public string PlayAddress
        {
            get { return (string)GetValue(PlayAddressProperty); }
            set 
            {
                this.SetValue(PlayAddressProperty, value);
            }
        }
        public string PlayKey
        {
            get { return (string)GetValue(PlayKeyProperty); }
            set 
            {
                this.SetValue(PlayKeyProperty, value);
            }
        }
        public string BrowserAddress
        {
            get { return (string)GetValue(BrowserAddressProperty); }
            set 
            {
                this.SetValue(BrowserAddressProperty, value);
            }
        }

        public List<IdName> LivePlatforms
        {
            get { return (List<IdName>)GetValue(LivePlatformsProperty); }
            set 
            {
                this.SetValue(LivePlatformsProperty, value);
            }
        }

        public IdName CurrentLivePlatform
        {
            get { return (IdName)GetValue(CurrentLivePlatformProperty); }
            set 
            { 
                this.SetValue(CurrentLivePlatformProperty, value);
            }
        }

        /// <summary>
        /// Static DependencyProperty callback for CurrentLivePlatform; it forwards to the instance
        /// only when the owner really is a LiveStreamControl.
        /// </summary>
        public static void IsLivePlatformChanged(DependencyObject d,DependencyPropertyChangedEventArgs args)
        {
            LiveStreamControl t = d as LiveStreamControl;
            if (t != null)
            {
                t.LivePlatformChanged();
            }
        }

        public string CodeSource
        {
            get { return (string)GetValue(CodeSourceProperty); }
            set { SetValue(CodeSourceProperty, value); }
        }

        public bool IsShowProgressBar
        {
            get { return (bool)GetValue(IsShowProgressBarProperty); }
            set 
            { 
                SetValue(IsShowProgressBarProperty, value);
            }
        }
        public Double ProgressValue
        {
            get { return (Double)GetValue(ProgressValueProperty); }
            set 
            { 
                SetValue(ProgressValueProperty, value);
            }
        }

        public bool IsRecord
        {
            get { return (bool)GetValue(IsRecordProperty); }
            set 
            { 
                SetValue(IsRecordProperty,value);
            }
        }

        /// <summary>
        /// 初始化推流
        /// </summary>
        public LiveStreamControl(Action closeAction, MainWindowViewModel viewModel)
            :base(closeAction,viewModel)
        {
            this.CloseAction = closeAction;
            InitializeComponent();
            // Bindings without an explicit source resolve against this control's own dependency
            // properties, not against the view model passed to the base.
            this.DataContext = this;
           
            // Each push_streams record becomes a new IdName copy; btnStart_Click later writes
            // edits to both the record and its copy so the two agree.
            this.LivePlatforms = GlobalManage.allPushStreams.Select(e => new IdName() { 
                Id = e.id,
                Name = e.title,
                IsLocal = e.isLocal,
                HelpId = e.helpId,
                Password = e.password,
                Url = e.url
            }).ToList();

            // Setting the first platform fires the CurrentLivePlatform callback, so
            // LivePlatformChanged has already run by the next line and the block below assigns the
            // same address and key. With an empty list the value stays null, no callback fires,
            // and PlayAddress and PlayKey stay null.
            this.CurrentLivePlatform = LivePlatforms.FirstOrDefault();
            if (this.CurrentLivePlatform != null)
            {
                if (this.CurrentLivePlatform.IsLocal)
                {
                    PlayAddress = LocalStreamControl.GetRtmpAddress();
                    PlayKey = "";
                }
                else
                {
                    PlayAddress = this.CurrentLivePlatform.Url;
                    PlayKey = this.CurrentLivePlatform.Password;
                }
            }
            this.CodeSource = "/Resources/Images/qq.png";
        }

        #region Event
        /// <summary>
        /// Local platforms get the address from LocalStreamControl.GetRtmpAddress and an empty key;
        /// other platforms reuse the URL and password stored on the IdName. A null selection
        /// changes nothing.
        /// </summary>
        private void LivePlatformChanged()
        {
            if (CurrentLivePlatform != null)
            {
                this.IsLivePlatform = !CurrentLivePlatform.IsLocal;
                if (IsLivePlatform)
                {
                    PlayAddress = this.CurrentLivePlatform.Url;
                    PlayKey = this.CurrentLivePlatform.Password;
                }
                else
                {
                    PlayAddress = LocalStreamControl.GetRtmpAddress();
                    PlayKey = "";
                }
                
            }
            
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // An empty address ends the click here with a message, before IsRecord or any stored
            // record is touched.
            if (string.IsNullOrEmpty(this.PlayAddress))
            {
                Common.Message.Show(Properties.Rs.GetValueByKey("Push_NotUrl"), Properties.Rs.GetValueByKey("Msg_Title_Info"), Common.Enum.MessageButton.Ok);
                return;
            }
            // With no selected platform the click does nothing, even when an address has been
            // typed.
            if (CurrentLivePlatform != null)
            {
                // Set before StartPush, so CloseView already refuses to close while the push is
                // starting.
                this.IsRecord = true;

                //将此平台地址和key存到数据库里
                push_streams exist = GlobalManage.allPushStreams.Where(e=>e.id == CurrentLivePlatform.Id).FirstOrDefault();
                // Only non-local records are saved; a local platform's address comes from
                // GetRtmpAddress and is never written back.
                if (exist != null && exist.isLocal == false)
                {
                    exist.url = PlayAddress;
                    exist.password = PlayKey;
                    // AddOrUpdate returns the id kept on the record, and the matching IdName copy
                    // is looked up by that id only when it is not empty.
                    exist.id = exist.AddOrUpdate(exist);

                    if (!exist.IdIsEmpty(exist))
                    {
                        IdName temp = LivePlatforms.Where(e => e.Id == exist.id)
                            .FirstOrDefault();
                        if (temp != null) 
                        {
                            // Updating the copy means that switching to another platform and back
                            // shows the edited values instead of the old ones.
                            temp.Url = PlayAddress;
                            temp.Password = PlayKey;
                        }
                    }
                }

                // btnStop_Click later tests GlobalManage.recordingScreenType, not this field,
                // before it stops anything.
                GlobalManage.waitRecordingScreenType = erecording_screen_type.推流;
                // Empty strings fill the first two arguments, and this control goes in as the
                // ReportProgressInterface argument.
                LocalStreamControl.StartPush(string.Empty, string.Empty, PlayAddress, PlayKey, CurrentLivePlatform, this);

            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Stops only when the active recording type is a push; otherwise nothing changes,
            // IsRecord included, so the close guard stays as it was.
            if (GlobalManage.recordingScreenType == erecording_screen_type.推流)
            {
                this.IsRecord = false;
                // IsRecord is cleared and StopRecord is called before listeners get
                // OnLiveStream(false).
                GlobalManage.recordManger.StopRecord();
                if (OnLiveStream != null) OnLiveStream(false);
                // The logged text carries the elapsed time since GlobalManage.startTime.
                GlobalManage.reportLog(ereport_log_type.文件推流, string.Format("时长 {0}", DateTime.Now - GlobalManage.startTime));
            }

            
        }

        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed web address through the shell's default handler.
            System.Diagnostics.Process.Start("http://www.baidu.com");
        }

        private void btnAddressCopy_Click(object sender, RoutedEventArgs e)
        {
            // Null or empty values are skipped, so the clipboard is left as it is.
            if (!string.IsNullOrEmpty(PlayAddress))
            {
                Clipboard.SetText(PlayAddress);
            }
        }

        private void btnKeyCopy_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(PlayKey))
            {
                Clipboard.SetText(PlayKey);
            }
        }

        private void txtHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The help link is helpServerUrl followed by the platform's HelpId, e.g. HelpId 12
            // appends "12"; a HelpId of zero or less means no link, and the click is ignored.
            if (this.CurrentLivePlatform != null && this.CurrentLivePlatform.HelpId > 0)
                System.Diagnostics.Process.Start($"{GlobalManage.helpServerUrl}{this.CurrentLivePlatform.HelpId}");
        }
        #endregion

        /// <summary>
        /// While IsRecord is true, a close request is answered with a message and base.CloseView is
        /// never reached; closing works again once btnStop_Click clears IsRecord.
        /// </summary>
        protected override void CloseView()
        {
            if (this.IsRecord)     //录制中时不能关闭
            {
                Common.Message.Show(Properties.Rs.GetValueByKey("Push_WorkingNotClose"), Properties.Rs.GetValueByKey("Msg_Title_Info"), Common.Enum.MessageButton.Ok);
                return;
            }
            base.CloseView();
        }
    }
}
