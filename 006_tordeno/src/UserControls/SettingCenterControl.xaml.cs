/*
 * Backs the settings panel for recording options. On construction it formats the current and
 * newest version strings and loads the output-format and video-level choices from database tables.
 * It then fills the bool, path and selection properties from named entries in
 * GlobalManage.configs, or uses fixed defaults when there are no entries. The control is its own
 * DataContext, so the XAML binds straight to these dependency properties. Edits stay in the
 * properties until OK writes each one back by its config name, updates GlobalManage.workPath and
 * shows or hides the floating ball through the view model. Cancel and close only run the close
 * action, but picking a folder writes the Folder value at once.
 */
using TelvoVik;
using GarbeRel;
using LanleTro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Controls;
using tordeno.Model;
using tordeno.ViewModel;

namespace tordeno.UserControls
{
    /// <summary>
    /// SettingCenterControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingCenterControl : MyUserControl
    {
       


        #region 属性
        #region 全屏录制是否最小化
        /// <summary>
        /// Held as the negation of the IsExit config entry. InitializeData sets it to the inverse
        /// of the stored value and OK saves its inverse back, so a stored "True" loads as false and
        /// is written again as "True".
        /// </summary>
        public static readonly DependencyProperty IsMinProperty = DependencyProperty.Register("IsMin", typeof(bool), typeof(SettingCenterControl),
          new PropertyMetadata(false));
        public bool IsMin
        {
            get { return (bool)GetValue(IsMinProperty); }
            set { this.SetValue(IsMinProperty, value); }
        }
        #endregion
        #region 是否显示录制区域框
        /// <summary>
        /// Loaded from and saved to the show_region_record_box config entry as a bool string.
        /// </summary>
        public static readonly DependencyProperty IsShowRectProperty = DependencyProperty.Register("IsShowRect", typeof(bool), typeof(SettingCenterControl),
        new PropertyMetadata(false));
        public bool IsShowRect
        {
            get { return (bool)GetValue(IsShowRectProperty); }
            set { this.SetValue(IsShowRectProperty, value); }
        }
        #endregion
        #region 是否显示录制浮动小球
        /// <summary>
        /// Loaded from and saved to show_floating_ball; on OK its value also decides whether the
        /// view model shows or hides the ball window.
        /// </summary>
        public static readonly DependencyProperty IsShowBallWindowProperty = DependencyProperty.Register("IsShowBallWindow", typeof(bool), typeof(SettingCenterControl),
        new PropertyMetadata(false));
        public bool IsShowBallWindow
        {
            get { return (bool)GetValue(IsShowBallWindowProperty); }
            set { this.SetValue(IsShowBallWindowProperty, value); }
        }
        #endregion
        #region 是否显示录制工具栏
        /// <summary>
        /// Loaded from and saved to the record_show_toolbar config entry.
        /// </summary>
        public static readonly DependencyProperty IsShowToolbarProperty = DependencyProperty.Register("IsShowToolbar", typeof(bool), typeof(SettingCenterControl),
        new PropertyMetadata(false));
        public bool IsShowToolbar
        {
            get { return (bool)GetValue(IsShowToolbarProperty); }
            set { this.SetValue(IsShowToolbarProperty, value); }
        }
        #endregion
        #region 是否录制到本地
        /// <summary>
        /// Loaded from and saved to the push_flow_save_file config entry.
        /// </summary>
        public static readonly DependencyProperty IsRecordToLocalProperty = DependencyProperty.Register("IsRecordToLocal", typeof(bool), typeof(SettingCenterControl),
       new PropertyMetadata(false));
        public bool IsRecordToLocal
        {
            get { return (bool)GetValue(IsRecordToLocalProperty); }
            set { this.SetValue(IsRecordToLocalProperty, value); }
        }
        #endregion
        #region 是否录制鼠标点击效果
        /// <summary>
        /// Loaded from and saved to the record_cursor config entry.
        /// </summary>
        public static readonly DependencyProperty IsRecordCursorProperty = DependencyProperty.Register("IsRecordCursor", typeof(bool), typeof(SettingCenterControl),
        new PropertyMetadata(false));
        public bool IsRecordCursor
        {
            get { return (bool)GetValue(IsRecordCursorProperty); }
            set { this.SetValue(IsRecordCursorProperty, value); }
        }
        #endregion

        #region 【视频设置】输出视频格式集合
        /// <summary>
        /// Replaced in InitializeData with rows of the video_files_format table as Id/Name pairs.
        /// After InitializeData it is never null, even when the query fails, so FirstOrDefault
        /// calls on it need no null check.
        /// </summary>
        public static readonly DependencyProperty OutputFormatListProperty = DependencyProperty.Register("OutputFormatList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(new List<IdName>()));
        public List<IdName> OutputFormatList
        {
            get { return (List<IdName>)GetValue(OutputFormatListProperty); }
            set { this.SetValue(OutputFormatListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择输出视频格式
        /// <summary>
        /// Chosen by matching Id against the stored video_files_format value, with the first list
        /// item as fallback. It stays null only when the list is empty, and then OK skips saving
        /// this setting.
        /// </summary>
        public static readonly DependencyProperty CurrentOutputFormatProperty = DependencyProperty.Register("CurrentOutputFormat", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentOutputFormat
        {
            get { return (IdName)GetValue(CurrentOutputFormatProperty); }
            set { this.SetValue(CurrentOutputFormatProperty, value); }
        }
        #endregion

        #region 【视频设置】画面质量集合
        /// <summary>
        /// Starts null. InitializeData replaces it with video_level rows, using each row's title as
        /// Name, or with an empty list when the query fails or returns no data.
        /// </summary>
        public static readonly DependencyProperty ImageQualityListProperty = DependencyProperty.Register("ImageQualityList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> ImageQualityList
        {
            get { return (List<IdName>)GetValue(ImageQualityListProperty); }
            set { this.SetValue(ImageQualityListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择画面质量
        /// <summary>
        /// Chosen by matching Id against the stored video_level value, falling back to the first
        /// item. It is null only for an empty list, and OK then leaves video_level untouched.
        /// </summary>
        public static readonly DependencyProperty CurrentImageQualityProperty = DependencyProperty.Register("CurrentImageQuality", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentImageQuality
        {
            get { return (IdName)GetValue(CurrentImageQualityProperty); }
            set { this.SetValue(CurrentImageQualityProperty, value); }
        }
        #endregion

        #region 【视频设置】文件保存位置
        /// <summary>
        /// Bound to the save-folder field and written to the Folder entry on OK. A null or empty
        /// stored value loads as GlobalManage.workPath instead.
        /// </summary>
        public static readonly DependencyProperty VideoPathProperty = DependencyProperty.Register("VideoPath", typeof(string), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public string VideoPath
        {
            get { return (string)GetValue(VideoPathProperty); }
            set { this.SetValue(VideoPathProperty, value); }
        }
        #endregion

        #region 【视频设置】音频采样率集合
        public static readonly DependencyProperty SamplingRateListProperty = DependencyProperty.Register("SamplingRateList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> SamplingRateList
        {
            get { return (List<IdName>)GetValue(SamplingRateListProperty); }
            set { this.SetValue(SamplingRateListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择音频采样率
        public static readonly DependencyProperty CurrentSamplingRateProperty = DependencyProperty.Register("CurrentSamplingRate", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentSamplingRate
        {
            get { return (IdName)GetValue(CurrentSamplingRateProperty); }
            set { this.SetValue(CurrentSamplingRateProperty, value); }
        }
        #endregion

        #region 【视频设置】声道集合
        public static readonly DependencyProperty SoundTrackListProperty = DependencyProperty.Register("SoundTrackList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> SoundTrackList
        {
            get { return (List<IdName>)GetValue(SoundTrackListProperty); }
            set { this.SetValue(SoundTrackListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择声道
        public static readonly DependencyProperty CurrentSoundTrackProperty = DependencyProperty.Register("CurrentSoundTrack", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentSoundTrack
        {
            get { return (IdName)GetValue(CurrentSoundTrackProperty); }
            set { this.SetValue(CurrentSoundTrackProperty, value); }
        }
        #endregion

        #region 【视频设置】颜色格式集合
        public static readonly DependencyProperty ColorFormatListProperty = DependencyProperty.Register("ColorFormatList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> ColorFormatList
        {
            get { return (List<IdName>)GetValue(ColorFormatListProperty); }
            set { this.SetValue(ColorFormatListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择颜色格式
        public static readonly DependencyProperty CurrentColorFormatProperty = DependencyProperty.Register("CurrentColorFormat", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentColorFormat
        {
            get { return (IdName)GetValue(CurrentColorFormatProperty); }
            set { this.SetValue(CurrentColorFormatProperty, value); }
        }
        #endregion

        #region 【视频设置】颜色空间集合
        public static readonly DependencyProperty ColorSpaceListProperty = DependencyProperty.Register("ColorSpaceList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> ColorSpaceList
        {
            get { return (List<IdName>)GetValue(ColorSpaceListProperty); }
            set { this.SetValue(ColorSpaceListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择颜色空间
        public static readonly DependencyProperty CurrentColorSpaceProperty = DependencyProperty.Register("CurrentColorSpace", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentColorSpace
        {
            get { return (IdName)GetValue(CurrentColorSpaceProperty); }
            set { this.SetValue(CurrentColorSpaceProperty, value); }
        }
        #endregion

        #region 【视频设置】颜色范围集合
        public static readonly DependencyProperty ColorRangeListProperty = DependencyProperty.Register("ColorRangeList", typeof(List<IdName>), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public List<IdName> ColorRangeList
        {
            get { return (List<IdName>)GetValue(ColorRangeListProperty); }
            set { this.SetValue(ColorRangeListProperty, value); }
        }
        #endregion

        #region 【视频设置】当前选择颜色范围
        public static readonly DependencyProperty CurrentColorRangeProperty = DependencyProperty.Register("CurrentColorRange", typeof(IdName), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public IdName CurrentColorRange
        {
            get { return (IdName)GetValue(CurrentColorRangeProperty); }
            set { this.SetValue(CurrentColorRangeProperty, value); }
        }
        #endregion

        #region 当前版本
        /// <summary>
        /// Set once from the SettingCenter_CurrentVersion resource format with the device version
        /// filled in.
        /// </summary>
        public static readonly DependencyProperty CurrentVersionProperty = DependencyProperty.Register("CurrentVersion", typeof(string), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public string CurrentVersion
        {
            get { return (string)GetValue(CurrentVersionProperty); }
            set { this.SetValue(CurrentVersionProperty, value); }
        }
        #endregion

        #region 最新版本
        /// <summary>
        /// Shows the server's newest version when the check returns a download URL; otherwise it
        /// repeats the current version through the same SettingCenter_NewVersion format.
        /// </summary>
        public static readonly DependencyProperty NewVersionProperty = DependencyProperty.Register("NewVersion", typeof(string), typeof(SettingCenterControl),
        new PropertyMetadata(null));
        public string NewVersion
        {
            get { return (string)GetValue(NewVersionProperty); }
            set { this.SetValue(NewVersionProperty, value); }
        }
        #endregion
        #endregion
        #region ctor
        /// <summary>
        /// InitializeComponent runs first so named elements such as btnOk exist, and InitializeData
        /// then fills every property. Setting DataContext to the control itself makes the XAML
        /// bindings resolve against these dependency properties.
        /// </summary>
        public SettingCenterControl(Action closeAction, MainWindowViewModel viewModel)
            : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.InitializeData();

           
            this.DataContext = this;
            this.Loaded += SettingCenterControl_Loaded;
        }

        /// <summary>
        /// Focus is set on Loaded rather than in the constructor because WPF cannot move keyboard
        /// focus to an element that is not yet in a loaded visual tree.
        /// </summary>
        private void SettingCenterControl_Loaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
        }
        #endregion

        #region Private Method
        #region 点击关闭按钮

        /// <summary>
        /// Closes without writing anything, so unsaved edits in the properties are dropped when the
        /// panel is rebuilt.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseAction?.Invoke();
        }
        #endregion

        #region 点击【重置默认】按钮
        /// <summary>
        /// Resets the controls to the same values that InitializeData uses when no config entries
        /// exist. Nothing is saved until OK is pressed.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            IsMin = true;
            IsShowRect = false;
            IsShowBallWindow = false;
            IsShowToolbar = false;
            IsRecordToLocal = false;
            IsRecordCursor = false;
            // Both lists are non-null after InitializeData, so these yield the first item, or null
            // when a table had no rows.
            CurrentOutputFormat = OutputFormatList.FirstOrDefault();
            CurrentImageQuality = ImageQualityList.FirstOrDefault();
            VideoPath = GlobalManage.workPath;
        }
        #endregion

        #region 点击【确定】按钮
        /// <summary>
        /// Each setting is passed to config.SetValue with its config name, its value as a string
        /// and the first matching entry from GlobalManage.configs. That entry may be null when no
        /// config of that name exists. Bools are stored through bool.ToString, as "True" or
        /// "False".
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs args)
        {
            //退出方式：是否直接退出
            config.SetValue("IsExit", (!IsMin).ToString(), GlobalManage.configs.Where(e => e.name == "IsExit").FirstOrDefault());
            //是否显示浮动小球
            config.SetValue("show_floating_ball", IsShowBallWindow.ToString(), GlobalManage.configs.Where(e => e.name == "show_floating_ball").FirstOrDefault());
            //是否显示区域录制工具条
            config.SetValue("record_show_toolbar", IsShowToolbar.ToString(), GlobalManage.configs.Where(e => e.name == "record_show_toolbar").FirstOrDefault());
            //是否显示录制范围框
            config.SetValue("show_region_record_box", IsShowRect.ToString(), GlobalManage.configs.Where(e => e.name == "show_region_record_box").FirstOrDefault());
            //是否本地录制
            config.SetValue("push_flow_save_file", IsRecordToLocal.ToString(), GlobalManage.configs.Where(e => e.name == "push_flow_save_file").FirstOrDefault());
            //是否录制鼠标点击效果
            config.SetValue("record_cursor", IsRecordCursor.ToString(), GlobalManage.configs.Where(e => e.name == "record_cursor").FirstOrDefault());
            //文件保存位置
            config.SetValue("Folder", VideoPath, GlobalManage.configs.Where(e => e.name == "Folder").FirstOrDefault());
            // The format and quality are saved only when something is selected. An empty list
            // leaves the stored ids as they were instead of writing a missing value.
            if (CurrentOutputFormat != null)
            {
                config.SetValue("video_files_format", CurrentOutputFormat.Id.ToString(), GlobalManage.configs.Where(e => e.name == "video_files_format").FirstOrDefault());
            }
            if (CurrentImageQuality != null)
            {
                config.SetValue("video_level", CurrentImageQuality.Id.ToString(), GlobalManage.configs.Where(e => e.name == "video_level").FirstOrDefault());
            }

            // Updates the in-memory work path at once, so later code that reads
            // GlobalManage.workPath sees the new folder without reloading config.
            GlobalManage.workPath = VideoPath;

            // Applies the floating-ball setting right away instead of waiting for the next start.
            if (IsShowBallWindow)
            {
                MainWindowVM.BallWindowShow();
            }
            else
            {
                MainWindowVM.BallWindowHide();
            }


            // Runs after every write, so the panel closes only once the settings have been stored.
            this.CloseAction?.Invoke();
        }
        #endregion
        #region 点击【取消】按钮
        /// <summary>
        /// Same as the close button: no values are written back.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.CloseAction?.Invoke();
        }
        #endregion
        #region 点击【浏览】按钮
        /// <summary>
        /// Uses the Windows Forms folder picker, since WPF has no built-in folder dialog.
        /// </summary>
        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // Preselects the folder currently shown so the dialog opens there.
            fbd.SelectedPath = VideoPath;

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VideoPath = fbd.SelectedPath;
                // Writes the Folder node through GlobalManage.WriteConfig as soon as a folder is
                // picked, separate from the config.SetValue call made on OK. The new path
                // therefore persists even if the panel is later cancelled.
                GlobalManage.WriteConfig(SystemParamNode.Folder.ToString(), fbd.SelectedPath);
            }
            // Disposed on both paths, OK and cancel, because the dialog holds native resources.
            fbd.Dispose();
        }
        #endregion

        #region 点击【检查更新】按钮
        /// <summary>
        /// Hands the update check and download to GlobalManage; this panel's version labels are not
        /// refreshed here.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            GlobalManage.UpdateNewVersion();
        }
        #endregion

        #region 初始化数据
        /// <summary>
        /// Runs inside the constructor, so the version request and both database queries finish
        /// before the control is shown. Both lists are loaded before the config values because the
        /// selected format and quality are looked up in them.
        /// </summary>
        private void InitializeData()
        {
            CurrentVersion = string.Format(Properties.Rs.GetValueByKey("SettingCenter_CurrentVersion"), GlobalManage.deviceInfo.version);
           
            string currentVersion = GlobalManage.deviceInfo.version;

            // Posts the user id, device version and MAC address to the getNewVersiong endpoint and
            // parses the reply as a BaseReturnModel wrapping new_version.
            var resultNew = NetRequest.ForJson<BaseReturnModel<new_version>, object>(
                new { GlobalManage.loginInfo.userId, GlobalManage.deviceInfo.version, GlobalManage.deviceInfo.mac },
                GlobalManage.baseServerUrl + "/getNewVersiong", RestSharp.Method.POST, null);

            // A newer version counts only when the call returned, succeeded, has data and a
            // non-empty URL. A null result, a failed call or a missing URL all fall back to
            // showing the current version.
            if (resultNew != null && resultNew.Succeed && resultNew.Data!=null && !string.IsNullOrEmpty(resultNew.Data.url))
            {
                NewVersion = string.Format(Properties.Rs.GetValueByKey("SettingCenter_NewVersion"), resultNew.Data.version);
            }
            else
            {
                NewVersion = string.Format(Properties.Rs.GetValueByKey("SettingCenter_NewVersion"), currentVersion);
            }

            // Each video_files_format row becomes an IdName with its id and name, and a failed
            // query leaves the default value in place.
            var resultOutFormat = DataBase.GetDatas<video_files_format>("select * from video_files_format", GlobalManage.dbConnectString, GlobalManage.providerName);

            if (resultOutFormat.Succeed && resultOutFormat.Data!=null)
            {
                OutputFormatList = resultOutFormat.Data.Select(e => new IdName()
                {
                    Id = e.id,
                    Name = e.name
                }).ToList();
            }
            // Guarantees a non-null list even when the query failed or the default was cleared.
            OutputFormatList = OutputFormatList == null ? new List<IdName>() : OutputFormatList;


            // Same pattern for video_level, but the row's title becomes the display Name.
            var resultImageQuality = DataBase.GetDatas<video_level>("select * from video_level", GlobalManage.dbConnectString, GlobalManage.providerName);

            if (resultImageQuality.Succeed && resultImageQuality.Data!=null)
            {
                ImageQualityList = resultImageQuality.Data.Select(e => new IdName()
                {
                    Id = e.id,
                    Name = e.title
                }).ToList();
            }
            // ImageQualityList has a null default, so this line is what keeps btnDefault_Click and
            // the lookups below from working on null.
            ImageQualityList = ImageQualityList == null ? new List<IdName>() : ImageQualityList;

            // Any entries at all means the stored values are read. An empty config collection goes
            // to the fixed defaults in the else branch instead.
            if (GlobalManage.configs.Count > 0)
            {

                var resultMinWindow = config.GetValue(GlobalManage.configs, "IsExit");
                // Inverted on read to match the inversion on save: a stored "False" for IsExit
                // gives IsMin true.
                IsMin = !ObjectConvertHelper.ToBool(resultMinWindow.Data);

                var resultShowBallWindow = config.GetValue(GlobalManage.configs, "show_floating_ball");
                IsShowBallWindow = ObjectConvertHelper.ToBool(resultShowBallWindow.Data);


                var resultShowRecordBox = config.GetValue(GlobalManage.configs, "show_region_record_box");
                IsShowRect = ObjectConvertHelper.ToBool(resultShowRecordBox.Data);
                var resultShowToolbar = config.GetValue(GlobalManage.configs, "record_show_toolbar");
                IsShowToolbar = ObjectConvertHelper.ToBool(resultShowToolbar.Data);



                var resultRecordToLocal = config.GetValue(GlobalManage.configs, "push_flow_save_file");
                IsRecordToLocal = ObjectConvertHelper.ToBool(resultRecordToLocal.Data);


                var resultRecordCursor = config.GetValue(GlobalManage.configs, "record_cursor");
                IsRecordCursor = ObjectConvertHelper.ToBool(resultRecordCursor.Data);

                var resultVideoPath = config.GetValue(GlobalManage.configs, "Folder");
                VideoPath = resultVideoPath.Data;
                // A missing or empty Folder value falls back to the global work path, so the field
                // never shows a blank folder unless workPath itself is empty.
                VideoPath = string.IsNullOrEmpty(VideoPath) ? GlobalManage.workPath : VideoPath;

                var resultOutputFormat = config.GetValue(GlobalManage.configs, "video_files_format");


                // The stored string is converted with ObjectConvertHelper.ToInt and compared with
                // each Id. For example, a stored "2" selects the item with Id 2. If no item has
                // that id, the check below falls back to the first item.
                CurrentOutputFormat = OutputFormatList.Where(e => e.Id == ObjectConvertHelper.ToInt(resultOutputFormat.Data)).FirstOrDefault();
                if (CurrentOutputFormat == null)
                {
                    CurrentOutputFormat = OutputFormatList.FirstOrDefault();
                }

                var resultVideoLevel = config.GetValue(GlobalManage.configs, "video_level");

                // Same lookup for the stored video_level id. A level that was deleted from the
                // table falls back to the first row.
                CurrentImageQuality = ImageQualityList.Where(e => e.Id == ObjectConvertHelper.ToInt(resultVideoLevel.Data)).FirstOrDefault();
                if (CurrentImageQuality == null)
                {
                    CurrentImageQuality = ImageQualityList.FirstOrDefault();
                }
            }
            else
            {
                // These defaults must match btnDefault_Click so that a fresh install and a reset
                // show the same choices.
                IsMin = true;
                IsShowRect = false;
                IsShowBallWindow = false;
                IsShowToolbar = false;
                IsRecordToLocal = false;
                IsRecordCursor = false;

                CurrentOutputFormat = OutputFormatList.FirstOrDefault();

                CurrentImageQuality = ImageQualityList.FirstOrDefault();

                VideoPath = GlobalManage.workPath;
            }
        }
        #endregion

        #region 文本框按键事件
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {

        }
        #endregion
        #endregion
    }
}
