namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Properties;

    /// <summary>
    /// 定时录制
    /// </summary>
    public partial class TimerRecordControl : MyUserControl
    {
        /// <summary>
        /// 开始录制时间
        /// </summary>
        public static readonly DependencyProperty StartRecordTimeProperty =
            DependencyProperty.Register(
                nameof(StartRecordTime),
                typeof(string),
                typeof(TimerRecordControl));

        public string StartRecordTime
        {
            get => (string)GetValue(StartRecordTimeProperty);
            set => SetValue(StartRecordTimeProperty, value);
        }

        /// <summary>
        /// 状态
        /// </summary>
        public static readonly DependencyProperty StatusTextProperty =
            DependencyProperty.Register(
                nameof(StatusText),
                typeof(string),
                typeof(TimerRecordControl));

        public string StatusText
        {
            get => (string)GetValue(StatusTextProperty);
            set => SetValue(StatusTextProperty, value);
        }

        /// <summary>
        /// 计划计时器
        /// </summary>
        private DispatcherTimer timer;

        private DateTime startTime;
        private TimeSpan recordLength;
        private DateTime stopTime;
        private bool isRecordStarted;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimerRecordControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 1);
            this.timer.Tick += this.Timer_Tick;

            this.Loaded += this.TimerRecordControl_Loaded;
            // Closing the page, or another page replacing it, drops the plan. A recording that
            // has already started goes on until it is stopped like any other.
            this.Unloaded += (s, e) => this.timer.Stop();
        }

        private void TimerRecordControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnStart.Focus();
        }

        /// <summary>
        /// 开始按钮事件
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Both pickers are read from their hour, minute and second; the start time is today.
            var now = DateTime.Now;
            var start = new DateTime(now.Year, now.Month, now.Day, this.ctStartTime.Hour, this.ctStartTime.Minute, this.ctStartTime.Second);
            var length = new TimeSpan(this.ctRecordLength.Hour, this.ctRecordLength.Minute, this.ctRecordLength.Second);

            // A start time already past or a zero length cannot be planned.
            if (start < now || length <= TimeSpan.Zero)
            {
                Message.Show(Rs.GetValueByKey("Msg_TimeError"), false);
                return;
            }

            this.startTime = start;
            this.recordLength = length;
            this.isRecordStarted = false;
            this.StartRecordTime = start.ToString("HH:mm:ss");
            this.StatusText = Rs.GetValueByKey("Time_Plan");
            this.btnStart.IsEnabled = false;
            this.timer.Start();
        }

        /// <summary>
        /// 每秒检查计划
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            var toolBarVM = MainWindowVM.ToolBarVM;
            if (!this.isRecordStarted)
            {
                if (DateTime.Now < this.startTime)
                {
                    return;
                }

                // The recording starts through the toolbar's own path ("0" = screen recording, as
                // the toolbar's record button), so the login gate, the VIP prompt, the countdown
                // and the five-minute limit all apply. The timer is stopped meanwhile, because
                // those dialogs are modal and would let further ticks run inside them.
                this.isRecordStarted = true;
                this.timer.Stop();
                toolBarVM.BeginOrPauseRecord("0");
                if (!toolBarVM.IsRecording)
                {
                    // Refused or not started (no login, VIP bought instead, recorder busy): the
                    // plan ends here.
                    this.StatusText = string.Empty;
                    this.btnStart.IsEnabled = true;
                    return;
                }

                this.stopTime = DateTime.Now + this.recordLength;
                this.StatusText = Rs.GetValueByKey("Time_Recording");
                this.timer.Start();
                return;
            }

            // The plan ends at the chosen length, or earlier when the recording was stopped some
            // other way (finish button, the non-VIP limit).
            if (toolBarVM.IsRecording && DateTime.Now < this.stopTime)
            {
                return;
            }
            this.timer.Stop();
            if (toolBarVM.IsRecording)
            {
                MainWindowVM.StopRecord();
            }
            this.StatusText = Rs.GetValueByKey("Time_RecordComplete");
            this.btnStart.IsEnabled = true;
        }
    }
}
