/*
 * Runs the recording toolbar. It starts, times and finishes screen recordings through
 * GlobalManage.recordManger, turns the drawing board on and off, and reads and sets the volume and
 * mute state of the first active capture device and the first active render device. The
 * constructor puts itself on MainWindowVM, wires the commands and the manager's status event, then
 * loads the current device volumes. A one-second DispatcherTimer starts when the manager reports
 * started. It advances RecordTime and ends a non-VIP recording at a time limit. Stop and error
 * events go to RecordManger_OnStatus, which posts the reset work to the application dispatcher.
 */
using NAudio.CoreAudioApi;
using System;
using System.Windows;
using System.Windows.Threading;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Model;
using tordeno.View;

namespace tordeno.ViewModel.UserControls
{
    /// <summary>
    /// ToolBar控件ViewModel
    /// </summary>
    public class ToolBarControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Shown and hidden by IsUsingDrawBoard. Every use is null-conditional, so the toolbar
        /// still works if this window is never assigned.
        /// </summary>
        public DrawWindow DrawBoardWindow = null;

        private DateTime recordTime;
        /// <summary>
        /// 录制时间
        /// </summary>
        public DateTime RecordTime
        {
            get { return recordTime; }
            set
            {
                if (recordTime != value)
                {
                    recordTime = value;
                    OnPropertyChanged("RecordTime");
                }
            }
        }
        /// <summary>
        /// Counts only the time-of-day part of RecordTime. For example, 00:02:05 gives 5 + 2*60 =
        /// 125. Days are ignored, so the value runs from 0 to 86399.
        /// </summary>
        public int RecordTimeSeconds
        {
            get
            {
                return RecordTime.Second + RecordTime.Minute * 60 + RecordTime.Hour * 60 * 60;
            }
        }
        /// <summary>
        /// Set after each finish or stop. The first timer tick afterwards clears it and calls
        /// InvalidateRequerySuggested once, so FinishCommand checks CanFinishRecord again now that
        /// RecordTime is no longer zero.
        /// </summary>
        private bool IsRefreshStatus = true;
        /// <summary>
        /// The first volume write to each device copies the device's mute state into the bound flag
        /// instead of changing the device. These two flags mark whether that first write has
        /// happened yet.
        /// </summary>
        private bool isFirstMicrophone = true;
        private bool isFirstSetVoice = true;

        /// <summary>
        /// 录制计时器
        /// </summary>
        private DispatcherTimer Timer;

        private bool isRecording;
        /// <summary>
        /// 是否正在录制
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            // Besides storing the flag, the setter shows or hides the stop-record menu item and
            // passes the flag on to the stream control when one is displayed.
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;

                    //显示或隐藏录制状态
                    MainWindowVM.MenuStopRecordVisible = value ? Visibility.Visible : Visibility.Collapsed;

                    //设置直播的录制状态
                    if (MainWindowVM.MainWindow.ChildContainer.Children.Count == 1)
                    {
                        // The stream control is checked only when the container holds exactly one
                        // child. A child of any other type is left untouched.
                        if (MainWindowVM.MainWindow.ChildContainer.Children[0] is tordeno.UserControls.LiveStreamControl)
                        {
                            ((tordeno.UserControls.LiveStreamControl)MainWindowVM.MainWindow.ChildContainer.Children[0]).IsRecord = value;
                        }
                        else if (MainWindowVM.MainWindow.ChildContainer.Children[0] is tordeno.UserControls.LocalStreamControl)
                        {
                            ((tordeno.UserControls.LocalStreamControl)MainWindowVM.MainWindow.ChildContainer.Children[0]).IsRecord = value;
                        }
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        private bool isUsingDrawBoard;
        /// <summary>
        /// 是否正在使用画板
        /// </summary>
        public bool IsUsingDrawBoard
        {
            get { return isUsingDrawBoard; }
            set
            {
                if (isUsingDrawBoard != value)
                {
                    isUsingDrawBoard = value;
                    // Turning the board on first places RectWindow at the bottom centre of the
                    // work area. For example, with a work area 1920 wide and a window 400 wide,
                    // Left is 760. The board is shown only when RectWindow exists.
                    if (value)
                    {
                        if (MainWindowVM.RectWindow != null)
                        {
                            MainWindowVM.RectWindow.Left = (SystemParameters.WorkArea.Width - MainWindowVM.RectWindow.Width) / 2;
                            MainWindowVM.RectWindow.Top = SystemParameters.WorkArea.Height - MainWindowVM.RectWindow.Height;
                            MainWindowVM.RectWindow.Show();
                            DrawBoardWindow?.Show();
                        }
                    }
                    else
                    {
                        // Turning the board off hides only the board. RectWindow stays as it is
                        // until FinishRecord hides it.
                        DrawBoardWindow?.Hide();
                    }

                    OnPropertyChanged("IsUsingDrawBoard");
                }
            }
        }

        private int microphone = 0;
        /// <summary>
        /// 麦克风
        /// </summary>
        public int Microphone
        {
            get { return microphone; }
            set
            {
                if (microphone != value)
                {
                    microphone = value;
                    // The device is written only when the value actually changes, and before the
                    // change is announced to bindings.
                    MicrophoneChanged(value);
                    OnPropertyChanged("Microphone");
                }
            }
        }

        private bool microphoneMute;

        /// <summary>
        /// 麦克风是否开启
        /// </summary>
        public bool MicrophoneMute
        {
            get { return microphoneMute; }
            set
            {
                if (microphoneMute != value)
                {
                    microphoneMute = value;
                    OnPropertyChanged("MicrophoneMute");
                }
            }
        }

        private int systemVoice;
        /// <summary>
        /// 系统音量
        /// </summary>
        public int SystemVoice
        {
            get { return systemVoice; }
            set
            {
                if (systemVoice != value)
                {
                    systemVoice = value;
                    VoiceChanged(value);
                    OnPropertyChanged("SystemVoice");
                }
            }
        }

        private bool systemVoiceMute;

        /// <summary>
        /// 系统音量是否开启
        /// </summary>
        public bool SystemVoiceMute
        {
            get { return systemVoiceMute; }
            set
            {
                if (systemVoiceMute != value)
                {
                    systemVoiceMute = value;
                    OnPropertyChanged("SystemVoiceMute");
                }
            }
        }

        /// <summary>  
        /// 麦克风调节命令  
        /// </summary>  
        public DelegateCommand MicrophoneAdjustCommand { get; set; }

        /// <summary>  
        /// 系统音量调节命令  
        /// </summary>  
        public DelegateCommand VoiceAdjustCommand { get; set; }

        /// <summary>  
        /// 开始录制/暂停命令  
        /// </summary>  
        public DelegateCommand BeginOrPauseCommand { get; set; }

        /// <summary>  
        /// 完成命令  
        /// </summary>  
        public DelegateCommand FinishCommand { get; set; }

        /// <summary>  
        /// 文件位置命令  
        /// </summary>  
        public DelegateCommand FileLocationCommand { get; set; }

        /// <summary>  
        /// 打开画板命令  
        /// </summary>  
        public DelegateCommand DrawBoardCommand { get; set; }

        /// <summary>
        /// The view model registers itself on MainWindowVM before anything else, so later code can
        /// reach it there. InitializeData runs last: its volume writes go through the setters while
        /// both first-write flags are still set, so they load the devices' mute states.
        /// </summary>
        public ToolBarControlViewModel()
        {
            MainWindowVM.ToolBarVM = this;
            this.Timer = new DispatcherTimer();
            this.Timer.Tick += Timer_Tick;
            this.Timer.Interval = new TimeSpan(0, 0, 1);

            InitializeCommand();
            InitializeData();
        }
        /// <summary>
        /// Adds one second per tick. For users without VIP, once RecordTimeSeconds reaches
        /// notVipRecordTime, FinishRecord stops the timer and resets the time, and only then is the
        /// upgrade offer shown.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.RecordTime = this.RecordTime.AddSeconds(1);
            if (IsRefreshStatus)
            {
                IsRefreshStatus = false;
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
            if (!GlobalManage.IsVip)
            {
                if (RecordTimeSeconds >= GlobalManage.notVipRecordTime)
                {
                    FinishRecord(new object());
                    if (Message.Show(Properties.ResourceStrings.GetValueByKey("Msg_NoVip"), Properties.ResourceStrings.GetValueByKey("Msg_Title_Info"), tordeno.Common.Enum.MessageType.Information, tordeno.Common.Enum.MessageButton.YesNo, false))
                    {
                        MainWindowVM.BuyVip(false);
                    }
                }
            }
        }

        /// <summary>
        /// 麦克风调节
        /// </summary>
        /// <param name="parameter"></param>
        public void MicrophoneAdjust(object parameter)
        {
            // The flag is flipped before the devices are listed. If no capture device is active,
            // only the flag changes and no device is muted.
            MicrophoneMute = !MicrophoneMute;
            MMDeviceCollection devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(dataFlow: DataFlow.Capture, dwStateMask: DeviceState.Active);

            if (devices.Count > 0)
            {
                devices[0].AudioEndpointVolume.Mute = MicrophoneMute;
            }
        }

        /// <summary>
        /// 系统音量调节
        /// </summary>
        /// <param name="parameter"></param>
        public void VoiceAdjust(object parameter)
        {
            // Same as MicrophoneAdjust, but for the first active render (output) device.
            SystemVoiceMute = !SystemVoiceMute;
            MMDeviceCollection devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(dataFlow: DataFlow.Render, dwStateMask: DeviceState.Active);

            if (devices.Count > 0)
            {
                devices[0].AudioEndpointVolume.Mute = SystemVoiceMute;
            }
        }

        /// <summary>
        /// 开始录制或暂停
        /// </summary>
        /// <param name="parameter"></param>
        public void BeginOrPauseRecord(object parameter)
        {
            // A null parameter does nothing.
            if (parameter == null)
                return;

            int isLive = 0;
            // If the parameter does not parse, TryParse leaves 0, so "1" starts a live stream and
            // anything else starts a screen recording.
            int.TryParse(parameter.ToString(), out isLive);
            if (isLive == 1)
            {
                MainWindowVM.Live(null);
            }
            else
            {
                GlobalManage.waitRecordingScreenType = erecording_screen_type.录像;
                Record();
            }
        }

        /// <summary>
        /// Runs its checks in order and stops at the first that fails: already recording, manager
        /// not stopped (a wait message is shown), not logged in (login is offered), then non-VIP
        /// (upgrade is offered). Answering no to the upgrade offer lets recording go on. After
        /// setup, the recording state is read back from the manager.
        /// </summary>
        public void Record()
        {
            if (IsRecording)
                return;
            var status = GlobalManage.recordManger.GetRecordStatus();
            if (status != RecordManaged.RecordManger.StatusType.stoped)
            {
                Message.Show(Properties.ResourceStrings.GetValueByKey("Msg_WaitAreStored"), false);
                return;
            }
            if (GlobalManage.loginInfo.islogin == false)
            {
                if (Message.Show(Properties.ResourceStrings.GetValueByKey("Msg_LoginImmediately"), Properties.ResourceStrings.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false) == true)
                {
                    MainWindowVM.LoginUser("");
                }
                return;
            }
            if (!IsRecording && !GlobalManage.IsVip)
            {
                if (status == RecordManaged.RecordManger.StatusType.stoped)
                {
                    if (Message.Show(Properties.ResourceStrings.GetValueByKey("Msg_OpenVip"), Properties.ResourceStrings.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false) == true)
                    {
                        MainWindowVM.BuyVip(false);
                        return;
                    }
                }
            }

            if (!IsRecording)
            {
                // These nested tests pass only when RecordTime is exactly zero, that is, when no
                // recording has been timed since the last reset. Only then are the area, the
                // windows and the countdown prepared.
                if (RecordTime.Hour == 0)
                {
                    if (RecordTime.Minute == 0)
                    {
                        if (RecordTime.Second == 0)
                        {
                            //计时开始
                            if (MainWindowVM.SettingVM.CurrentRecordMode.Id == (int)RecordMode.Custom)
                            {
                                //自定义
                                if (MainWindowVM.AreaWindow == null)
                                {
                                    // In custom mode with no area chosen yet, the capture window
                                    // opens and Record returns. The callback only stores the area,
                                    // so the user has to start recording again afterwards.
                                    Window captureWin = new CaptureLib.MainWindow(MaskWindow_AreaCompleted);
                                    captureWin.Owner = Application.Current.MainWindow;
                                    captureWin.Show();
                                    return;
                                }
                                else
                                {
                                    ShowCustomArea(true);
                                }
                            }

                            if (MainWindowVM.SettingVM.CurrentRecordMode.Id == (int)RecordMode.Camera)
                            {
                                MainWindowVM.SettingVM.CloseCamera();
                            }
                            MainWindowVM.HideMainWindow();
                            if (GlobalManage.IsShowRectWindow)
                                MainWindowVM.RectWindow?.Show();

                            // ShowDialog blocks until the countdown window closes. The status
                            // below is read only after that, so it reflects whatever the countdown
                            // window did to the manager.
                            CountDownWindow countDownWindow = new CountDownWindow();
                            countDownWindow.ShowDialog();
                        }
                    }
                }
            }

            // Stopped maps to false and recording to true. Any other status leaves IsRecording as
            // it was.
            status = GlobalManage.recordManger.GetRecordStatus();
            if (status == RecordManaged.RecordManger.StatusType.stoped)
            {
                IsRecording = false;
            }
            else if (status == RecordManaged.RecordManger.StatusType.recording)
            {
                IsRecording = true;
            }

            // If recording did not begin, the manager is stopped again. The completion tip appears
            // only when the pending type is 录像.
            if (IsRecording == false)
            {
                GlobalManage.recordManger.StopRecord();
                if (GlobalManage.waitRecordingScreenType == erecording_screen_type.录像)
                {
                    MainWindowVM.ShowCompleteTip(true);
                }
            }
        }

        /// <summary>
        /// The finish button becomes enabled after the first tick. For example, 00:00:01 already
        /// returns true.
        /// </summary>
        public bool CanFinishRecord(object parameter)
        {
            return RecordTime.Second > 0 || RecordTime.Minute > 0 || RecordTime.Hour > 0;
        }

        /// <summary>
        /// The timer stops first so that no tick runs during cleanup. Resetting RecordTime to zero
        /// lets the next Record call go through setup again. Windows are then restored: main window
        /// shown, custom area hidden, board off, RectWindow hidden.
        /// </summary>
        public void FinishRecord(object parameter)
        {
            Timer.Stop();
            IsRecording = false;
            IsRefreshStatus = true;
            GlobalManage.recordManger.StopRecord();

            // Checks the type that was actually recording, unlike Record, which checks the pending
            // type.
            if (GlobalManage.recordingScreenType == erecording_screen_type.录像)
            {
                MainWindowVM.ShowCompleteTip(true);
            }

            // new DateTime() is midnight of year 1, so RecordTimeSeconds becomes 0 and
            // CanFinishRecord becomes false.
            RecordTime = new DateTime();
            MainWindowVM.ShowMainWindow();
            if (MainWindowVM.SettingVM.CurrentRecordMode.Id == (int)RecordMode.Custom)
            {
                //自定义
                ShowCustomArea(false);
            }
            IsUsingDrawBoard = false;
            MainWindowVM.RectWindow?.Hide();
        }

        public void FileLocation(object parameter)
        {
            // Hands the work folder path to the shell, which opens it.
            System.Diagnostics.Process.Start(GlobalManage.workPath);
        }

        public void DrawBoard(object parameter)
        {
            IsUsingDrawBoard = !IsUsingDrawBoard;
        }

        /// <summary>
        /// 设置麦克风音量
        /// </summary>
        /// <param name="value"></param>
        public void MicrophoneChanged(int value)
        {
            // Reads the value as a percentage, so 35 sets the scalar level to 0.35. With no active
            // capture device nothing happens, and the first-write flag stays set.
            MMDeviceCollection devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(dataFlow: DataFlow.Capture, dwStateMask: DeviceState.Active);

            if (devices.Count > 0)
            {
                MMDevice device = devices[0];
                device.AudioEndpointVolume.MasterVolumeLevelScalar = ((float)value) / 100;

                // On the first write only the mute state is read; the device's mute is not
                // changed.
                if (isFirstMicrophone)
                {
                    MicrophoneMute = device.AudioEndpointVolume.Mute;
                    isFirstMicrophone = false;
                }
                else
                {
                    // At zero or below the device is muted, and above zero a muted
                    // device is unmuted; the device state is then copied back so the bound flag
                    // follows it.
                    if (value <= 0)
                    {
                        device.AudioEndpointVolume.Mute = true;
                        MicrophoneMute = device.AudioEndpointVolume.Mute;
                    }
                    else if (value > 0 && device.AudioEndpointVolume.Mute == true)
                    {
                        device.AudioEndpointVolume.Mute = !device.AudioEndpointVolume.Mute;
                        MicrophoneMute = device.AudioEndpointVolume.Mute;
                    }
                }
            }
        }

        /// <summary>
        /// 设置系统音量
        /// </summary>
        /// <param name="value"></param>
        public void VoiceChanged(int value)
        {
            // Same as MicrophoneChanged, but for the first active render device and the
            // SystemVoice flags.
            MMDeviceCollection devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(dataFlow: DataFlow.Render, dwStateMask: DeviceState.Active);

            if (devices.Count > 0)
            {
                MMDevice device = devices[0];
                device.AudioEndpointVolume.MasterVolumeLevelScalar = ((float)value) / 100;

                if (isFirstSetVoice)
                {
                    SystemVoiceMute = device.AudioEndpointVolume.Mute;
                    isFirstSetVoice = false;
                }
                else
                {
                    // Zero or below mutes the output device. A positive value unmutes it only if
                    // it was muted. SystemVoiceMute is then copied back from the device.
                    if (value <= 0)
                    {
                        device.AudioEndpointVolume.Mute = true;
                        SystemVoiceMute = device.AudioEndpointVolume.Mute;
                    }
                    else if (value > 0 && device.AudioEndpointVolume.Mute == true)
                    {
                        device.AudioEndpointVolume.Mute = !device.AudioEndpointVolume.Mute;
                        SystemVoiceMute = device.AudioEndpointVolume.Mute;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no custom area window exists.
        /// </summary>
        public void ShowCustomArea(bool isShow)
        {
            if (isShow)
                MainWindowVM.AreaWindow?.Show();
            else
                MainWindowVM.AreaWindow?.Hide();
        }

        /// <summary>
        /// An empty rectangle leaves everything unchanged. Otherwise the region is stored in
        /// regionRect for recording, and a frame window is built around it.
        /// </summary>
        private void MaskWindow_AreaCompleted(Rect rect)
        {
            if (rect.IsEmpty)
                return;


            GlobalManage.regionRect = rect;
            MainWindowVM.AreaWindow = new View.RectWindow();
            // The frame is 2 pixels larger on each side, so it surrounds the region. For example,
            // a region at 100,50 of 800x600 gives a window at 98,48 of 804x604.
            MainWindowVM.AreaWindow.Width = rect.Width + 4;
            MainWindowVM.AreaWindow.Height = rect.Height + 4;
            MainWindowVM.AreaWindow.Left = rect.Left - 2;
            MainWindowVM.AreaWindow.Top = rect.Top - 2;
            MainWindowVM.AreaWindow.Show();
        }

        #region 初始化

        private void InitializeCommand()
        {
            this.MicrophoneAdjustCommand = new DelegateCommand(this.MicrophoneAdjust);
            this.VoiceAdjustCommand = new DelegateCommand(this.VoiceAdjust);
            this.BeginOrPauseCommand = new DelegateCommand(this.BeginOrPauseRecord);
            // Only the finish command has a CanExecute check. The others are always enabled.
            this.FinishCommand = new DelegateCommand(this.FinishRecord, this.CanFinishRecord);
            this.FileLocationCommand = new DelegateCommand(this.FileLocation);
            this.DrawBoardCommand = new DelegateCommand(this.DrawBoard);
            GlobalManage.recordManger.OnStatus += RecordManger_OnStatus;

            //加载摄像头列表
            GlobalManage.cameraList = GlobalManage.recordManger.GetCameraDevices();
        }

        /// <summary>
        /// Started runs the timer. Stopped resets the state on the UI thread and logs the duration.
        /// Errors either restart a recording that failed early or report the error and finish.
        /// </summary>
        private void RecordManger_OnStatus(RecordManaged.RecordManger.StatusType type, string filePath, string tag)
        {
            if (type == RecordManaged.RecordManger.StatusType.started)
            {
                this.Timer.Start();
            }
            else if (type == RecordManaged.RecordManger.StatusType.stoped)
            {
                // Posting through a DispatcherSynchronizationContext runs the reset on the
                // application dispatcher, where the DispatcherTimer and the bound properties
                // belong. The duration log below runs at once on the calling thread, possibly
                // before this reset.
                System.Threading.ThreadPool.QueueUserWorkItem(a =>
                  {
                      System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                      System.Threading.SynchronizationContext.Current.Post(
                           p =>
                           {

                               this.Timer.Stop();
                               GlobalManage.recordManger.StopRecord();

                               this.RecordTime = new DateTime();
                               IsRecording = false;
                               IsRefreshStatus = true;
                               // Only a screen recording gets the completion tip and is added to
                               // the file list, using videoPath and the start time.
                               if (GlobalManage.recordingScreenType == erecording_screen_type.录像)
                               {
                                   MainWindowVM.ShowCompleteTip(false);
                                   MainWindowVM.AddFile(GlobalManage.videoPath, GlobalManage.startTime.ToString());
                               }
                           }, null);
                  });

                // The duration is now minus startTime, formatted as a TimeSpan. For example, two
                // minutes five seconds appears as 00:02:05 followed by fractional seconds.
                if (GlobalManage.recordingScreenType == erecording_screen_type.录像)
                {
                    GlobalManage.reportLog(ereport_log_type.录屏, string.Format("时长 {0}", DateTime.Now - GlobalManage.startTime));
                }
                else if (GlobalManage.recordingScreenType == erecording_screen_type.推流)
                {
                    GlobalManage.reportLog(ereport_log_type.录屏推流, string.Format("时长 {0}", DateTime.Now - GlobalManage.startTime));
                }
            }
            else if (type == RecordManaged.RecordManger.StatusType.error_dir || type == RecordManaged.RecordManger.StatusType.error)
            {
                // Only screen recordings that fail within 10 seconds of start are restarted; each
                // restart raises restartRecordCount, and retries stop once it passes 1. The restarted
                // recording goes on, so only the message is posted.
                if (GlobalManage.recordingScreenType == erecording_screen_type.录像 && (DateTime.Now - GlobalManage.startTime).TotalSeconds <= 10
                    && GlobalManage.restartRecordCount <= 1)
                {
                    // With the count starting at 0, the first early failure restarts (count
                    // becomes 1), and so does a second (count becomes 2). A third early failure
                    // sees 2 and goes to the error path.
                    GlobalManage.restartRecordCount++;
                    GlobalManage.Record();
                    System.Threading.ThreadPool.QueueUserWorkItem(a =>
                    {
                        System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                        System.Threading.SynchronizationContext.Current.Post(
                           p =>
                           {
                               Message.Show("录屏错误，重启启动", true);
                           }, null);
                    });
                }
                else
                {
                    // Shows the error text with the recording type filled in, then runs
                    // FinishRecord on the dispatcher, so the timer and windows are reset as if the
                    // user had pressed finish.
                    System.Threading.ThreadPool.QueueUserWorkItem(a =>
                    {
                        System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                        System.Threading.SynchronizationContext.Current.Post(
                           p =>
                           {
                               Message.Show(string.Format(Properties.ResourceStrings.GetValueByKey("Msg_RecordError"), GlobalManage.recordingScreenType), true);
                               FinishRecord(null);
                           }, null);
                    });
                    // The error log is sent at once on the calling thread, before the posted
                    // finish runs.
                    GlobalManage.reportLog(ereport_log_type.录屏错误, string.Format("{0} {1}", GlobalManage.recordingScreenType, type));
                }
            }
        }

        /// <summary>
        /// Both reads go through the property setters, so each device's volume is written back once
        /// and its mute state loaded. If a device reads 0%, the setter sees no change: its mute
        /// flag is not loaded, and the first-write flag stays set until a later change.
        /// </summary>
        private void InitializeData()
        {
            MMDeviceEnumerator audioEndPointEnum = new MMDeviceEnumerator();
            //获取扬声器  
            MMDeviceCollection speakers = audioEndPointEnum.EnumerateAudioEndPoints(dataFlow: DataFlow.Render, dwStateMask: DeviceState.Active);
            if (speakers.Count > 0)
            {
                MMDevice speaker = speakers[0];
                // Convert.ToInt16 rounds to the nearest whole number, so a level of 0.726 gives
                // 73.
                this.SystemVoice = Convert.ToInt16(speaker.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }
            //获取麦克  
            MMDeviceCollection microphone = audioEndPointEnum.EnumerateAudioEndPoints(dataFlow: DataFlow.Capture, dwStateMask: DeviceState.Active);
            if (microphone.Count > 0)
            {
                MMDevice micro = microphone[0];
                // The cast truncates instead, so a level of 0.726 gives 72.
                this.Microphone = (int)(micro.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }
        }
        #endregion
    }
}
