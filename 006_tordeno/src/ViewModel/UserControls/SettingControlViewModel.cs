/*
 * Holds the state behind the recording settings panel: which recording mode and audio source are
 * chosen, whether a watermark is on, whether the key-display tool runs, and the commands behind
 * the panel's buttons. The constructor registers the instance on MainWindowVM, loads the last
 * saved modes from the config into GlobalManage, then builds both option lists. It rebuilds them
 * whenever the UI culture changes. Choosing a mode or audio source writes straight through to
 * GlobalManage, so the recorder reads those globals rather than this object. Watermark flags come
 * from the watermark_image and watermark_text tables, and only one of them can be true at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Model;
using static RecordManaged.RecordManger;
using TelvoVik;
using GarbeRel;
using tordeno.Common.Converter;
using tordeno.UserControls;

namespace tordeno.ViewModel.UserControls
{
    public class SettingControlViewModel : ViewModelBase
    {
        private List<IdName> recordModeList;

        public List<IdName> RecordModeList
        {
            get { return recordModeList; }
            set
            {
                // Reference comparison: the same instance does not notify again, but an
                // equal-looking new IdName still counts as a change.
                if (recordModeList == value)
                    return;
                recordModeList = value;
                OnPropertyChanged("RecordModeList");
            }
        }

        private IdName currentRecordMode;

        public IdName CurrentRecordMode
        {
            get { return currentRecordMode; }
            set
            {
                // InitializeData builds a new list on each culture change, so the selection is
                // always a new instance here and the global is written again with the same value.
                if (currentRecordMode == value)
                    return;
                currentRecordMode = value;
                // Null clears the selection in the UI but leaves the last recording type in
                // GlobalManage.
                if (value != null) GlobalManage.currentRecordType = (erecord_type)value.Id;
                OnPropertyChanged("CurrentRecordMode");
            }
        }

        private List<IdName> voiceModeList;

        public List<IdName> VoiceModeList
        {
            get { return voiceModeList; }
            set
            {
                if (voiceModeList == value)
                    return;
                voiceModeList = value;
                OnPropertyChanged("VoiceModeList");
            }
        }

        private IdName currentVoiceMode;

        public IdName CurrentVoiceMode
        {
            get { return currentVoiceMode; }
            set
            {
                if (currentVoiceMode == value)
                    return;
                currentVoiceMode = value;
                // The cast assumes the Id numbering used in InitializeData, where 1–4 follow the
                // eaudio_input cases handled in GetCurrentVoiceMode.
                if (value != null) GlobalManage.currentAudioInput = (eaudio_input)value.Id;
                OnPropertyChanged("CurrentVoiceMode");
            }
        }

        /// <summary>
        /// 录制区域
        /// </summary>
        public Rect RecordArea { get; set; }

        /// <summary>
        /// Rows loaded from watermark_image by InitializeImageWatermark. They are kept as they were
        /// when a later load fails or returns no data.
        /// </summary>
        private List<WatermarkInfo> ImageWatermarkInfos;

        /// <summary>
        /// Rows loaded from watermark_text. They follow the same keep-on-failure rule as
        /// ImageWatermarkInfos.
        /// </summary>
        private List<WatermarkInfo> TextWatermarkInfos;

        private bool isShowKey;

        /// <summary>
        /// 是否显示按键器
        /// </summary>
        public bool IsShowKey
        {
            get
            {
                return isShowKey;
            }
            set
            {
                if (isShowKey == value)
                    return;
                isShowKey = value;
                // The change is announced before the process work, so the flag stays true even
                // when no executable is found and nothing starts.
                OnPropertyChanged("IsShowKey");
                if (value)
                {
                    // Looking the tool up by process name keeps a second copy from starting when
                    // it is already running, including a copy started outside this class.
                    var processes = System.Diagnostics.Process.GetProcessesByName("KeyCastOW");
                    if (processes.Length > 0)
                        return;
                    var keyboardOverlayPath = System.IO.Path.Combine(GlobalManage.ApplicationBasePath, "KeyCastOW.exe");
                    // A missing executable is skipped silently, with no message.
                    if (System.IO.File.Exists(keyboardOverlayPath))
                        System.Diagnostics.Process.Start(keyboardOverlayPath);
                }
                else
                {
                    var processes = System.Diagnostics.Process.GetProcessesByName("KeyCastOW");
                    if (processes.Length == 0)
                        return;
                    // Every matching process is handled. Each step has its own try, so a failed
                    // CloseMainWindow still leads to Kill, and one failing process does not stop
                    // the loop.
                    foreach (var process in processes)
                    {
                        try
                        {
                            process.CloseMainWindow();
                        }
                        catch (Exception ex)
                        {
                            Common.Message.Show("Close KeyCastOW：" + ex.Message, false);
                        }
                        try
                        {
                            process.Kill();
                        }
                        catch (Exception ex)
                        {
                            Common.Message.Show("Close KeyCastOW Process：" + ex.Message, false);
                        }
                    }

                }
            }
        }

        private bool isImageWatermark;

        public bool IsImageWatermark
        {
            get
            {
                return isImageWatermark;
            }
            set
            {
                if (isImageWatermark == value)
                    return;
                isImageWatermark = value;
                // Turning one watermark kind on turns the other off. The recursion stops after one
                // step: for example, with text on, setting image true sets text to false, and that
                // setter does nothing more for a false value.
                if (value)
                {
                    IsTextWatermark = false;
                }
                OnPropertyChanged("IsImageWatermark");
            }
        }

        private bool isTextWatermark;

        public bool IsTextWatermark
        {
            get
            {
                return isTextWatermark;
            }
            set
            {
                if (isTextWatermark == value)
                    return;
                isTextWatermark = value;
                if (value)
                {
                    IsImageWatermark = false;
                }
                OnPropertyChanged("IsTextWatermark");
            }
        }

        private bool isRecordModePopupOpen;

        public bool IsRecordModePopupOpen
        {
            get
            {
                return isRecordModePopupOpen;
            }
            set
            {
                if (isRecordModePopupOpen == value)
                    return;
                isRecordModePopupOpen = value;
                OnPropertyChanged("IsRecordModePopupOpen");
            }
        }

        private bool isVoiceModePopupOpen;

        public bool IsVoiceModePopupOpen
        {
            get
            {
                return isVoiceModePopupOpen;
            }
            set
            {
                if (isVoiceModePopupOpen == value)
                    return;
                isVoiceModePopupOpen = value;
                OnPropertyChanged("IsVoiceModePopupOpen");
            }
        }


        #region 命令
        /// <summary>
        /// 图片水印
        /// </summary>
        public DelegateCommand ImageWatermarkCommand { get; set; }
        /// <summary>
        /// 文字水印
        /// </summary>
        public DelegateCommand TextWatermarkCommand { get; set; }
        /// <summary>
        /// 定时录制
        /// </summary>
        public DelegateCommand TimerRecordCommand { get; set; }
        /// <summary>
        /// 按键器
        /// </summary>
        public DelegateCommand ShowKeyCommand { get; set; }
        /// <summary>
        /// 绘图板
        /// </summary>
        public DelegateCommand DrawBoardCommand { get; set; }
        /// <summary>
        /// 直播推流
        /// </summary>
        public DelegateCommand LiveStreamCommand { get; set; }
        /// <summary>
        /// 特效
        /// </summary>
        public DelegateCommand SpecialEffectsCommand { get; set; }
        /// <summary>
        /// 格式转换
        /// </summary>
        public DelegateCommand VideoConvertCommand { get; set; }
        /// <summary>
        /// 视频压缩
        /// </summary>
        public DelegateCommand VideoCompressCommand { get; set; }
        #endregion

        /// <summary>
        /// The order matters here: the config must be in GlobalManage before InitializeData,
        /// because GetCurrentRecordMode and GetCurrentVoiceMode read those globals to pick the
        /// selection.
        /// </summary>
        public SettingControlViewModel()
        {
            // This publishes the instance before its commands and lists exist, so anything reading
            // SettingVM during construction sees them as null.
            MainWindowVM.SettingVM = this;
            InitializeCommand();
            // The modes saved at the last exit (their Ids equal the enum values); a missing row keeps the defaults.
            GlobalManage.currentRecordType = (erecord_type)config.GetValue(GlobalManage.configs, SystemParamNode.RecordMode.ToString()).Data.ToInt((int)GlobalManage.currentRecordType);
            GlobalManage.currentAudioInput = (eaudio_input)config.GetValue(GlobalManage.configs, SystemParamNode.VoiceMode.ToString()).Data.ToInt((int)GlobalManage.currentAudioInput);
            InitializeData();

            // Subscribed last, so a culture change cannot rebuild the lists before the first build
            // is done.
            LocalizableResourceCulture.CultureChanged += LocalizableResourceCulture_CultureChanged;
        }

        private void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
        {
            // This rebuilds both lists with names in the new culture and reloads the watermark
            // rows from the database.
            InitializeData();
        }

        #region 命令事件

        /// <summary>
        /// 更多设置
        /// </summary>
        /// <param name="parameter"></param>
        public void MoreSetting(object parameter)
        {
            MainWindowVM.SystemSetting();
        }

        /// <summary>
        /// 图片水印
        /// </summary>
        /// <param name="parameter"></param>
        public void ImageWatermarkSetting(object parameter)
        {
            MainWindowVM.ImageWatermark(parameter);
        }

        /// <summary>
        /// 文字水印
        /// </summary>
        /// <param name="parameter"></param>
        public void TextWatermarkSetting(object parameter)
        {
            MainWindowVM.TextWatermark(parameter);
        }

        /// <summary>
        /// 定时录制
        /// </summary>
        /// <param name="parameter"></param>
        public void TimerRecordSetting(object parameter)
        {
            MainWindowVM.TimerRecord(parameter);
        }

        /// <summary>
        /// 按键
        /// </summary>
        /// <param name="parameter"></param>
        public void ShowKeySetting(object parameter)
        {
            // It flips the flag, so the IsShowKey setter starts or stops the external process.
            IsShowKey = !IsShowKey;
        }

        /// <summary>
        /// 绘图板
        /// </summary>
        /// <param name="parameter"></param>
        public void DrawBoardSetting(object parameter)
        {
        }

        /// <summary>
        /// 直播推流
        /// </summary>
        /// <param name="parameter"></param>
        public void LiveStreamSetting(object parameter)
        {
            MainWindowVM.LocalLive(parameter);
        }

        /// <summary>
        /// 特效
        /// </summary>
        /// <param name="parameter"></param>
        public void SpecialEffectsSetting(object parameter)
        {
        }

        public void VideoConvert(object parameter)
        {
            // The URL is the help server address with a fixed suffix, opened through the shell
            // with the default handler.
            Process.Start(GlobalManage.helpServerUrl + "6");
        }
        public void VideoCompress(object parameter)
        {
            Process.Start(GlobalManage.helpServerUrl + "7");
        }

        #endregion

        #region 方法
        /// <summary>
        /// The callback passed to Show stops the camera when the dialog closes, so the device is
        /// freed however the dialog ends.
        /// </summary>
        public void OpenCamera()
        {
            var control = new CameraControl();
            Common.CustomDialogManage.Show(control, Properties.Rs.GetValueByKey("Camera_Title"), string.Empty,
                () =>
                {
                    control.CloseCamera();
                });
            // This line runs after Show and assumes CustomDialog now refers to the camera dialog
            // just opened.
            Common.CustomDialogManage.CustomDialog.Topmost = false;
        }
        public void CloseCamera()
        {
            // The open dialog is recognised only by its localized title. Any other dialog, or none
            // at all (the null-conditional yields null), is left alone.
            if (Common.CustomDialogManage.CustomDialog?.CustomTitle == Properties.Rs.GetValueByKey("Camera_Title"))
            {
                Common.CustomDialogManage.CloseDialog();
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitializeCommand()
        {
            // Each command only forwards its parameter to the matching method in the command
            // events region.
            ImageWatermarkCommand = new DelegateCommand(ImageWatermarkSetting);
            TextWatermarkCommand = new DelegateCommand(TextWatermarkSetting);
            TimerRecordCommand = new DelegateCommand(TimerRecordSetting);
            ShowKeyCommand = new DelegateCommand(ShowKeySetting);
            DrawBoardCommand = new DelegateCommand(DrawBoardSetting);
            LiveStreamCommand = new DelegateCommand(LiveStreamSetting);
            SpecialEffectsCommand = new DelegateCommand(SpecialEffectsSetting);
            VideoConvertCommand= new DelegateCommand(VideoConvert);
            VideoCompressCommand = new DelegateCommand(VideoCompress);
        }

        private void InitializeData()
        {
            var list = GlobalManage.recordManger.GetAudioDevices();
            // A device type counts as present only when at least one device of that type has a
            // non-null name.
            bool checkAudio = list.Where(e => e.audioType == AudioType.mic).Select(e => e.audioName).FirstOrDefault() != null;
            bool checkOutput = list.Where(e => e.audioType == AudioType.system).Select(e => e.audioName).FirstOrDefault() != null;
            // With no camera, the camera entry is still listed but disabled.
            bool existCamera = GlobalManage.recordManger.GetCameraDevices().Count > 0;

            // The mode is read before the lists are rebuilt, so it reflects GlobalManage rather
            // than the previous selection.
            var mode = GetCurrentRecordMode();
            RecordModeList = new List<IdName>()
            {
                new IdName(){Id=1,Name=Properties.Rs.GetValueByKey("Setting_FullScreen"),Icon=UnicodeConvert.UnicodeToString("&#xe61d;")},
                new IdName(){Id=2,Name=Properties.Rs.GetValueByKey("Setting_Custom"),Icon=UnicodeConvert.UnicodeToString("&#xe635;")},
                new IdName(){Id=3,Name=Properties.Rs.GetValueByKey("Setting_Camera"),Icon=UnicodeConvert.UnicodeToString("&#xe621;"),Enabled=existCamera},
            };
            // The mode is rebuilt by GetCurrentRecordMode rather than read from RecordModeList, so
            // the list entry is matched by Id. The selected item must be the same instance that
            // sits in RecordModeList; a mode not in the list (分屏录制) selects the first entry.
            this.CurrentRecordMode = mode == null ? RecordModeList.First() : RecordModeList.Where(t => t.Id == mode.Id).SingleOrDefault() ?? RecordModeList.First();

            mode = GetCurrentVoiceMode();
            VoiceModeList = new List<IdName>()
            {
                new IdName(){Id=1,Name=Properties.Rs.GetValueByKey("Setting_MicrophoneAndSystemVoice"),Icon=UnicodeConvert.UnicodeToString("&#xe62f;"),Enabled=checkAudio&&checkOutput},
                new IdName(){Id=2,Name=Properties.Rs.GetValueByKey("Setting_OnlyMicrophone"),Icon=UnicodeConvert.UnicodeToString("&#xe62b;"),Enabled=checkAudio},
                new IdName(){Id=3,Name=Properties.Rs.GetValueByKey("Setting_OnlySystemVoice"),Icon=UnicodeConvert.UnicodeToString("&#xe628;"),Enabled=checkOutput},
                new IdName(){Id=4,Name=Properties.Rs.GetValueByKey("Setting_Nothing"),Icon=UnicodeConvert.UnicodeToString("&#xe639;")}
            };
            // Here there is no fallback, unlike the record mode. GetCurrentVoiceMode only returns
            // Ids 1–4, and each is in the list, so a match is found. The Enabled flag is not
            // checked, so a source whose device is missing can still be selected.
            this.CurrentVoiceMode = mode == null ? VoiceModeList.First() : VoiceModeList.Where(t => t.Id == mode.Id).SingleOrDefault();

            // The image watermark loads first, then the text one. If both tables have a selected
            // row, the text load clears the image flag, so text wins.
            InitializeImageWatermark();
            InitializeTextWatermark();
        }

        /// <summary>
        /// 初始化图片水印列表
        /// </summary>
        private void InitializeImageWatermark()
        {
            // The query reads every row, with no filter.
            var result = DataBase.GetDatas<watermark_image>("select * from watermark_image", GlobalManage.dbConnectString, GlobalManage.providerName);
            if (result.Succeed)
            {
                // A failed query or null data leaves ImageWatermarkInfos as it was. On the first
                // load it stays null, and the flag below is not touched.
                if (result.Data != null)
                {
                    // Name and Folder both take the stored path.
                    ImageWatermarkInfos = result.Data.Select(e => new WatermarkInfo
                    {
                        Id = e.id,
                        IsChecked = e.selected,
                        Name = e.path,
                        Folder = e.path
                    }).ToList();
                }
            }

            if (ImageWatermarkInfos != null)
            {
                // The flag is true when any row is marked selected. With zero rows it is set
                // false, and IsTextWatermark is left unchanged.
                IsImageWatermark = ImageWatermarkInfos.Where(t => t.IsChecked).Count() > 0;
            }
        }

        /// <summary>
        /// 初始化文字水印列表
        /// </summary>
        private void InitializeTextWatermark()
        {
            var result = DataBase.GetDatas<watermark_text>("select * from watermark_text", GlobalManage.dbConnectString, GlobalManage.providerName);
            if (result.Succeed)
            {
                if (result.Data != null)
                {
                    // Name and Folder both take the stored text.
                    TextWatermarkInfos = result.Data.Select(e => new WatermarkInfo
                    {
                        Id = e.id,
                        IsChecked = e.selected,
                        Name = e.text,
                        Folder = e.text
                    }).ToList();
                }
            }

            if (TextWatermarkInfos != null)
            {
                // One selected row is enough, and setting this true clears IsImageWatermark
                // through its setter.
                IsTextWatermark = TextWatermarkInfos.Where(t => t.IsChecked).Count() > 0;
            }
        }

        private IdName GetCurrentRecordMode()
        {
            // It returns a new IdName each time, which InitializeData matches to its list only by
            // Id.
            switch (GlobalManage.currentRecordType)
            {
                case erecord_type.全屏:
                    return new IdName() { Id = 1, Name = Properties.Rs.GetValueByKey("Setting_FullScreen"), Icon = UnicodeConvert.UnicodeToString("&#xe61d;") };
                case erecord_type.自定义区域:
                    return new IdName() { Id = 2, Name = Properties.Rs.GetValueByKey("Setting_Custom"), Icon = UnicodeConvert.UnicodeToString("&#xe635;") };
                case erecord_type.摄像头:
                    return new IdName() { Id = 3, Name = Properties.Rs.GetValueByKey("Setting_Camera"), Icon = UnicodeConvert.UnicodeToString("&#xe621;") };
                // Id 4 has no entry in RecordModeList, so this case ends up selecting full screen
                // there.
                case erecord_type.分屏录制:
                    return new IdName() { Id = 4, Name = Properties.Rs.GetValueByKey("Setting_Fractional"), Icon = UnicodeConvert.UnicodeToString("&#xe619;") };
                default:
                    // An unknown recording type maps to Id 1. The icon set here differs from the
                    // list's, but only the Id is used to find the list entry, so the selection
                    // shows the list's icon.
                    return new IdName() { Id = 1, Name = Properties.Rs.GetValueByKey("Setting_FullScreen"), Icon = UnicodeConvert.UnicodeToString("&#xe61e;") };
            }
        }
        private IdName GetCurrentVoiceMode()
        {
            // Every branch returns an Id from 1 to 4, so this never yields null.
            switch (GlobalManage.currentAudioInput)
            {
                case eaudio_input.麦克风和系统声音:
                    return new IdName() { Id = 1, Name = Properties.Rs.GetValueByKey("Setting_MicrophoneAndSystemVoice"), Icon = UnicodeConvert.UnicodeToString("&#xe62f;") };
                case eaudio_input.仅麦克风:
                    return new IdName() { Id = 2, Name = Properties.Rs.GetValueByKey("Setting_OnlyMicrophone"), Icon = UnicodeConvert.UnicodeToString("&#xe62b;") };
                case eaudio_input.仅系统声音:
                    return new IdName() { Id = 3, Name = Properties.Rs.GetValueByKey("Setting_OnlySystemVoice"), Icon = UnicodeConvert.UnicodeToString("&#xe628;") };
                case eaudio_input.无:
                    return new IdName() { Id = 4, Name = Properties.Rs.GetValueByKey("Setting_Nothing"), Icon = UnicodeConvert.UnicodeToString("&#xe639;") };
                default:
                    // An unknown audio input maps to Id 1, which means microphone and system
                    // sound. As with the record mode, only the Id is used for matching.
                    return new IdName() { Id = 1, Name = Properties.Rs.GetValueByKey("Setting_MicrophoneAndSystemVoice"), Icon = UnicodeConvert.UnicodeToString("&#xe61d;") };
            }
        }
        #endregion
    }
}
