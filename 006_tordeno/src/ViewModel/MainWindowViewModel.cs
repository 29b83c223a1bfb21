/*
 * Backs the recorder's main window. It holds the bindable state for the recorded-video list,
 * sorting, user name, overlay mask and completion tip, and routes menu and toolbar actions to
 * overlay controls, external processes, the local video_files table and the toolbar view model.
 * Most dialogs go through ShowWindowLayer, which puts one user control into
 * MainWindow.ChildContainer and raises the mask; each control's close callback calls
 * HideWindowLayer to clear it again. The list is loaded from the database at construction, and
 * Play, Delete, DeleteSelectedFile and AddFile change both the table and VideoInfos. MainWindow
 * must be assigned before ShowMask, MenuStopRecordVisible or the delete and overlay methods run,
 * because they use it directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TelvoVik;
using GarbeRel;
using PetaPoco;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Model;
using tordeno.Properties;
using tordeno.UserControls;
using tordeno.View;
using tordeno.ViewModel.UserControls;
using Shell32;
using LanleTro;
using RestSharp;

namespace tordeno.ViewModel
{
    /// <summary>
    /// 主窗体ViewModel
    /// </summary>
    public class MainWindowViewModel : ModelBase
    {
        #region 字段

        /// <summary>
        /// Current sort column code. It starts as "N", one of the four codes SortByKey switches on,
        /// so the first SortByKey("N") flips the direction instead of resetting it.
        /// </summary>
        private string sortKey = "N";
        /// <summary>
        /// Starts ascending. With sortKey already "N", the first request to sort by name makes the
        /// list descending.
        /// </summary>
        private bool isAsc = true;
        private bool isSelected;
        private bool isSelectedAll;
        private Visibility isShowBuyRenew = Visibility.Collapsed;
        private ToolBarControlViewModel toolBarVM;
        private SettingControlViewModel settingVM;
        private string version;
        private ObservableCollection<VideoInfo> videoInfos;
        private string currentLanguage;
        /// <summary>
        /// The mask starts collapsed and is raised only by ShowWindowLayer.
        /// </summary>
        private Visibility showMask = Visibility.Collapsed;
        /// <summary>
        /// Localized placeholder shown while nobody is logged in. LanguageChanged reads it again
        /// after a language switch.
        /// </summary>
        private string userName = Rs.GetValueByKey("Main_User");
        private bool isLoginByAccount;
        /// <summary>
        /// Holds the most recent login web window so CloseWebWindow and ApplicationExit can close
        /// it. Each login call replaces it with a new window.
        /// </summary>
        private WebCommonWindow WebWindow;
        private string completeTip;
        private Visibility completeTipVisible = Visibility.Collapsed;
        /// <summary>
        /// Created lazily by the first ShowCompleteTip call and reused by every later call.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// -1 means no row has been marked yet. AddFile sets it to 0 for the row it inserts at the
        /// top.
        /// </summary>
        private int currentIndex = -1;        // 当前点击图表的位置

        #endregion

        #region 属性

        /// <summary>
        /// 是否显示续费按钮
        /// </summary>
        public Visibility IsShowBuyRenew
        {
            get { return isShowBuyRenew; }
            set
            {
                // Every setter in this region returns early on an equal value, so PropertyChanged
                // fires only on a real change.
                if (isShowBuyRenew == value)
                {
                    return;
                }
                isShowBuyRenew = value;
                OnPropertyChanged("IsShowBuyRenew");
            }
        }

        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortKey
        {
            get { return sortKey; }
            set
            {
                if (sortKey == value)
                {
                    return;
                }
                sortKey = value;
                OnPropertyChanged("SortKey");
            }
        }

        /// <summary>
        /// 是否升序
        /// </summary>
        public bool IsAsc
        {
            get { return isAsc; }
            set
            {
                if (isAsc == value)
                {
                    return;
                }
                isAsc = value;
                OnPropertyChanged("IsAsc");
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return isSelectedAll; }
            set
            {
                if (isSelectedAll == value)
                {
                    return;
                }
                isSelectedAll = value;
                OnPropertyChanged("IsSelectedAll");
            }
        }

        /// <summary>
        /// 主窗体
        /// </summary>
        public MainWindow MainWindow { get; set; }

        /// <summary>
        /// 圆形小窗体
        /// </summary>
        public FloatBallWindow BallWindow { get; set; }

        /// <summary>
        /// 矩形小窗体
        /// </summary>
        public FloatRectWindow RectWindow { get; set; }

        /// <summary>
        /// 录制区域窗体
        /// </summary>
        public RectWindow AreaWindow { get; set; }

        /// <summary>
        /// 工具条控件
        /// </summary>
        public ToolBarControlViewModel ToolBarVM
        {
            get { return toolBarVM; }
            set
            {
                if (toolBarVM == value)
                {
                    return;
                }
                toolBarVM = value;
                OnPropertyChanged("ToolBarVM");
            }
        }

        /// <summary>
        /// 设置页控件
        /// </summary>
        public SettingControlViewModel SettingVM
        {
            get { return settingVM; }
            set
            {
                if (settingVM == value)
                {
                    return;
                }
                settingVM = value;
                OnPropertyChanged("SettingVM");
            }
        }

        /// <summary>
        /// 系统版本号
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                if (version == value)
                {
                    return;
                }
                version = value;
                OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// 视频信息组
        /// </summary>
        public ObservableCollection<VideoInfo> VideoInfos
        {
            get
            {
                // Created lazily so the getter never returns null, even before InitializeData
                // fills it. This path assigns the field directly and raises no PropertyChanged.
                if (videoInfos == null)
                {
                    videoInfos = new ObservableCollection<VideoInfo>();
                }
                return videoInfos;
            }
            set
            {
                if (videoInfos == value)
                {
                    return;
                }
                videoInfos = value;
                OnPropertyChanged("VideoInfos");
            }
        }

        /// <summary>
        /// 当前语言
        /// </summary>
        public string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (currentLanguage == value)
                {
                    return;
                }
                currentLanguage = value;
                OnPropertyChanged("CurrentLanguage");
            }
        }

        /// <summary>
        /// 是否显示遮罩层
        /// </summary>
        public Visibility ShowMask
        {
            get { return showMask; }
            set
            {
                if (showMask == value)
                {
                    return;
                }
                // Collapsing is refused while ChildContainer still holds a control, so the mask
                // cannot drop from under an open overlay. HideWindowLayer clears the children
                // first for this reason. This branch needs MainWindow to be set.
                if (value == Visibility.Collapsed)
                {
                    if (MainWindow.ChildContainer.Children.Count > 0)
                    {
                       return;
                    }
                }
                showMask = value;
                OnPropertyChanged("ShowMask");
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName == value)
                {
                    return;
                }
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 账号密码登录还是微信等其他方式登录
        /// </summary>
        public bool IsLoginByAccount
        {
            get { return isLoginByAccount; }
            set
            {
                if (isLoginByAccount == value)
                {
                    return;
                }
                isLoginByAccount = value;
                OnPropertyChanged("IsLoginByAccount");
            }
        }

        /// <summary>
        /// 完成之后的提示
        /// </summary>
        public string CompleteTip
        {
            get { return completeTip; }
            set
            {
                if (completeTip == value)
                {
                    return;
                }
                completeTip = value;
                OnPropertyChanged("CompleteTip");
            }
        }

        /// <summary>
        /// 完成之后的提示是否显示
        /// </summary>
        public Visibility CompleteTipVisible
        {
            get { return completeTipVisible; }
            set
            {
                if (completeTipVisible == value)
                {
                    return;
                }
                completeTipVisible = value;
                OnPropertyChanged("CompleteTipVisible");
            }
        }

        /// <summary>
        /// 当前点击图表的位置
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                if (currentIndex == value)
                {
                    return;
                }
                currentIndex = value;
                OnPropertyChanged("CurrentIndex");
            }
        }
        private Visibility menuStopRecordVisible = Visibility.Collapsed;

        /// <summary>
        /// 通知栏是否显示停止录制菜单
        /// </summary>
        public Visibility MenuStopRecordVisible
        {
            get { return menuStopRecordVisible; }
            set
            {
                if (menuStopRecordVisible == value)
                {
                    return;
                }
                menuStopRecordVisible = value;
                // The main window's stop button is set directly here rather than through binding,
                // which keeps it in step with the tray menu item. MainWindow must already be
                // assigned.
                MainWindow.btnStop.Visibility = value;
                OnPropertyChanged("MenuStopRecordVisible");
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 播放命令
        /// </summary>
        public DelegateCommand PlayCommand { get; set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// 用户中心命令
        /// </summary>
        public DelegateCommand UserCenterCommand { get; set; }

        /// <summary>
        /// 修改密码命令
        /// </summary>
        public DelegateCommand PasswordEditCommand { get; set; }

        /// <summary>
        /// 退出账号命令
        /// </summary>
        public DelegateCommand ExitAccountCommand { get; set; }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindowViewModel()
        {
            // Order: commands first, then InitializeData fills the list and login fields, then the
            // renewal check, which starts a worker only when logged in.
            InitializeCommand();
            InitializeData();
            CheckRenewVip();      // 检测是否需要提醒会员续费

            // The version text is the localized label, a full-width colon, and the device's
            // version string.
            Version = Rs.GetValueByKey("Main_Version") + "：" + GlobalManage.deviceInfo.version;
        }

        #region Command

        /// <summary>
        /// 调试命令
        /// </summary>
        public void DebugCommand()
        {
        }

        /// <summary>
        /// 语言切换命令
        /// </summary>
        public void LanguageChanged()
        {
            // Stores the active culture name so bindings on CurrentLanguage can react to the
            // switch.
            CurrentLanguage = LocalizableResourceCulture.Culture.Name;
            // The placeholder user name is localized text, so it is read again for the new
            // language. A logged-in user's name is left as it is.
            if (!GlobalManage.loginInfo.islogin)
            {
                UserName = Rs.GetValueByKey("Main_User");
            }
        }

        /// <summary>
        /// 程序退出
        /// </summary>
        public void ApplicationExit()
        {
            try
            {
                // Logs the session length as the current time minus the stored open time.
                GlobalManage.reportLog(ereport_log_type.关闭程序, string.Format("使用时长{0}", DateTime.Now - GlobalManage.openTime));

                //保存配置
                Common.GlobalManage.WriteConfig(SystemParamNode.RecordMode.ToString(), SettingVM.CurrentRecordMode.Id.ToString());
                // Persists the selected record mode and voice mode ids into config so they can be
                // read back on the next start.
                Common.GlobalManage.WriteConfig(SystemParamNode.VoiceMode.ToString(), SettingVM.CurrentVoiceMode.Id.ToString());

                //关闭其它窗体
                BallWindow?.Close();
                // Each secondary window is closed only if it exists; the null-conditional calls
                // skip any that were never created.
                RectWindow?.Close();
                AreaWindow?.Close();
                WebWindow?.Close();
                // Disposing the tray icon removes it from the notification area before the process
                // ends.
                MainWindow.NotificationIcon.notifyIcon.Dispose();

                // 关闭键鼠展示进程
                Process[] prs = Process.GetProcessesByName("KeyCastOW");
                // When no key-display helper process is running, the method returns early. The
                // finally block still kills the current process.
                if (prs.Length == 0)
                {
                    return;
                }
                foreach (Process pr in prs)
                {
                    try
                    {
                        // A normal close is tried before Kill. Each call has its own try, so a
                        // failure in one does not stop the other or the rest of the loop.
                        pr.CloseMainWindow();
                    }
                    catch (System.Exception)
                    { }
                    try
                    {
                        pr.Kill();
                    }
                    catch (System.Exception)
                    { }
                }
            }
            catch (System.Exception)
            { }
            finally
            {
                //关闭主窗体
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// 根据指定Key进行排序
        /// </summary>
        /// <param name="key"></param>
        public void SortByKey(string key)
        {
            // A null or empty key leaves both the order and the sort state unchanged.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            // Choosing the current column again toggles the direction; a different column always
            // starts ascending. Example: with SortKey "N", key "T" sorts ascending by Time, and a
            // second "T" sorts descending.
            if (!string.IsNullOrEmpty(SortKey) && SortKey == key)
            {
                IsAsc = !IsAsc;
            }
            else
            {
                IsAsc = true;
            }
            // The codes are N for name, T for time, S for size and D for date. Any other key
            // reorders nothing but still changes IsAsc and becomes SortKey.
            switch (key)
            {
                case "N":
                    // The sorted copy is built with ToList before RefreshList clears VideoInfos. A
                    // lazy query over the same collection would be empty once Clear ran.
                    RefreshList(IsAsc ? VideoInfos.OrderBy(t => t.Name).ToList() : VideoInfos.OrderByDescending(t => t.Name).ToList());
                    break;
                case "T":
                    RefreshList(IsAsc ? VideoInfos.OrderBy(t => t.Time).ToList() : VideoInfos.OrderByDescending(t => t.Time).ToList());
                    break;
                case "S":
                    RefreshList(IsAsc ? VideoInfos.OrderBy(t => t.Size).ToList() : VideoInfos.OrderByDescending(t => t.Size).ToList());
                    break;
                case "D":
                    RefreshList(IsAsc ? VideoInfos.OrderBy(t => t.Date).ToList() : VideoInfos.OrderByDescending(t => t.Date).ToList());
                    break;
            }
            // SortKey is updated only after sorting, so the comparison above still sees the
            // previous key.
            SortKey = key;
        }

        /// <summary>
        /// 刷新文件列表
        /// </summary>
        /// <param name="info"></param>
        private void RefreshList(List<VideoInfo> info)
        {
            // Refills the same collection instance instead of replacing it, so existing bindings
            // stay attached. The view receives a reset and then one add per item.
            VideoInfos.Clear();
            foreach (var item in info)
            {
                VideoInfos.Add(item);
            }
        }

        /// <summary>
        /// 客服
        /// </summary>
        public void Customer()
        {
            string qq = "100000001";
            // Process.Start passes this protocol URI to the shell, which opens it with the handler
            // registered for the scheme.
            Process.Start("tencent://message/?Menu=yes&uin=" + qq + "&Service=200&sigT=YOUR_SIGT");
        }

        /// <summary>
        /// 用户登录命令
        /// </summary>
        public void LoginUser(string name = "")
        {
            // The close callback hides the overlay, and this view model is passed to the control.
            LoginControl control = new LoginControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            // A non-empty name pre-fills the login form. The default empty string leaves the
            // control's own value.
            if (!string.IsNullOrEmpty(name))
            {
                control.UserName = name;
            }
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 购买VIP
        /// </summary>
        /// <param name="isRenew"></param>
        public void BuyVip(bool isRenew = false)
        {
            // isRenew is forwarded to the purchase control, and the current display name is passed
            // as the account.
            VoucherControl control = new VoucherControl(() =>
            {
                HideWindowLayer();
            }, this, isRenew)
            {
                UserAccount = UserName,
                FeedBackAccount = "100000001@qq.com"
            };
            ShowWindowLayer(control);
        }

        #region 系统菜单命令

        /// <summary>
        /// 系统设置命令
        /// </summary>
        public void SystemSetting()
        {
            SettingCenterControl control = new SettingCenterControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 语言切换命令
        /// </summary>
        /// <param name="name"></param>
        public void SystemLanguage(string name)
        {
            // Delegates to Rs, which switches the local language to the given culture name.
            Rs.UpdateLocalLanguage(name);
        }

        /// <summary>
        /// 在线课程命令
        /// </summary>
        public void SystemOnlineCourse()
        {
            // Opens the help server URL with a fixed page suffix appended, using the shell's
            // default handler for URLs.
            Process.Start(GlobalManage.helpServerUrl + "5");
        }

        /// <summary>
        /// 帮助命令
        /// </summary>
        public void SystemHelp()
        {
            Process.Start(GlobalManage.helpServerUrl + "2");
        }

        /// <summary>
        /// 关于命令
        /// </summary>
        public void SystemAbout()
        {
            // Uses the same overlay pattern as the other dialogs: the close callback clears the
            // layer.
            AboutControl control = new AboutControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 反馈命令
        /// </summary>
        public void SystemFeedback()
        {
            Process.Start("http://www.feedback.example/news/option.html");
        }

        /// <summary>
        /// 退出命令
        /// </summary>
        public void SystemExit()
        {
            ApplicationExit();
            Environment.Exit(0);
        }

        #endregion

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="parameter"></param>
        public void Play(object parameter)
        {
            // Parameters that are not VideoInfo, including null, do nothing.
            VideoInfo info = parameter as VideoInfo;
            if (info != null)
            {
                try
                {
                    // An existing file is opened with the application associated with its type.
                    if (File.Exists(info.FullName))
                    {
                        Process.Start(info.FullName);
                    }
                    else
                    {
                        bool confirmResult = Message.Show(Rs.GetValueByKey("Msg_FileNonExistence"), Rs.GetValueByKey("Msg_Title_Info"), MessageType.Information, MessageButton.YesNo, false);
                        // On confirmation the stale entry is dropped. The row is looked up by file
                        // name, with single quotes doubled for the SQL literal, then deleted by
                        // id. The list entry is removed even if no row was found, and any
                        // exception is swallowed.
                        if (confirmResult)
                        {
                            // 删除数据库
                            BaseReturnModel<video_files> videoModel = DataBase.GetData<video_files>("select * from video_files where filename = '" + (info.Name ?? "").Replace("'", "''") + "'", GlobalManage.dbConnectString, GlobalManage.providerName);
                            if(videoModel.Succeed && videoModel.Data!=null)
                            {
                                // Deletes by the id of the row GetData returned, not by name, so
                                // only that one row is removed.
                                DataBase.ExecuteSql(string.Format("delete from video_files where id = '{0}'", videoModel.Data.id), GlobalManage.dbConnectString, GlobalManage.providerName);
                            }
                            VideoInfos.Remove(info);
                        }
                    }
                }
                catch (System.Exception)
                { }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="parameter"></param>
        public void Delete(object parameter)
        {
            MainWindow.Topmost = true;  // 弹框置顶，否则遮住了
            // The callback's boolean decides only whether the file on disk is deleted too.
            // Whenever the callback runs, the database row and the list entry are removed.
            var messageBox = new MessageCheckBoxWindow(Rs.GetValueByKey("Msg_ConfirmDelete"), Rs.GetValueByKey("Msg_DeleteLocalFile"), Rs.GetValueByKey("Msg_Title_Info"), MessageType.Information, MessageButton.OkCancel, (result) =>
            {
                VideoInfo info = parameter as VideoInfo;
                if (info != null)
                {
                    // 删除数据库
                    BaseReturnModel<video_files> videoModel = DataBase.GetData<video_files>("select * from video_files where filename = '" + (info.Name ?? "").Replace("'", "''") + "'", GlobalManage.dbConnectString, GlobalManage.providerName);
                    if (videoModel.Succeed && videoModel.Data != null)
                    {
                        DataBase.ExecuteSql(string.Format("delete from video_files where id = '{0}'", videoModel.Data.id), GlobalManage.dbConnectString, GlobalManage.providerName);
                    }

                    if (result)
                    {
                        // 删除文件
                        if (File.Exists(info.FullName))
                        {
                            File.Delete(info.FullName);
                        }
                    }
                    VideoInfos.Remove(info);
                    // The selection flags are recomputed because the removed item may have been
                    // checked.
                    RefreshIsSelected();
                }
            });
            messageBox.Show();
            // Topmost is reset as soon as Show returns.
            MainWindow.Topmost = false;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        public void DeleteSelectedFile()
        {
            MainWindow.Topmost = true;  // 弹框置顶，否则遮住了
            var messageBox = new MessageCheckBoxWindow(Rs.GetValueByKey("Msg_ConfirmDelete"), Rs.GetValueByKey("Msg_DeleteLocalFile"), Rs.GetValueByKey("Msg_Title_Info"), MessageType.Information, MessageButton.OkCancel, (result) =>
            {
                // The checked items are copied with ToList first, so removing them from VideoInfos
                // below does not modify a collection that is still being enumerated.
                var selectItems = VideoInfos.Where(t => t.IsChecked).ToList();
                // 删除数据库
                string[] sqlArray = selectItems.Select(e => (FileM.GetFileName(e.FullName, true) ?? "").Replace("'", "''")).ToArray();
                DataBase.ExecuteSql("delete from video_files where filename in (" + GarbeRel.String.JoinEx(sqlArray, ",", "'", "'") + ")", GlobalManage.dbConnectString, GlobalManage.providerName);

                foreach (var item in selectItems)
                {
                    // As in Delete, the callback flag controls only whether the files on disk are
                    // deleted. List entries are removed in either case.
                    if (result)
                    {
                        // 删除文件
                        if (File.Exists(item.FullName))
                        {
                            File.Delete(item.FullName);
                        }
                    }
                    VideoInfos.Remove(item);
                }
                // Called once after the loop, so the selection flags end up false unless unchecked
                // items remain.
                RefreshIsSelected();
            });
            messageBox.Show();
            MainWindow.Topmost = false;
        }

        /// <summary>
        /// 隐藏窗体
        /// </summary>
        public void HideMainWindow()
        {
            MainWindow.HideWindow();
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        public void ShowMainWindow()
        {
            MainWindow.ShowWindow();
        }

        /// <summary>
        /// 显示子窗体
        /// </summary>
        /// <param name="control"></param>
        public void ShowWindowLayer(System.Windows.Controls.UserControl control)
        {
            // Only one overlay is shown at a time. Any previous control is removed before the new
            // one is added, and the mask is raised afterwards.
            this.MainWindow.ChildContainer.Children.Clear();
            this.MainWindow.ChildContainer.Children.Add(control);
            this.ShowMask = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏子窗体
        /// </summary>
        public void HideWindowLayer()
        {
            // The children are cleared before the mask is collapsed, because ShowMask refuses to
            // collapse while ChildContainer still has children.
            this.MainWindow.ChildContainer.Children.Clear();
            this.ShowMask = Visibility.Collapsed;
        }

        /// <summary>
        /// 续费
        /// </summary>
        /// <param name="parameter"></param>
        public void Pay(pay_info parameter)
        {
            PayControl control = new PayControl(() =>
            {
                HideWindowLayer();
            }
            , this)
            {
                // The payment data reaches the control through its PayInfo property before the
                // control is shown.
                PayInfo = parameter
            };
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 图片水印
        /// </summary>
        /// <param name="parameter"></param>
        public void ImageWatermark(object parameter)
        {
            ImageWatermarkControl control = new ImageWatermarkControl((result) =>
            {
                HideWindowLayer();
                // After hiding the overlay, the control's boolean result is written into
                // SettingVM.IsImageWatermark.
                SettingVM.IsImageWatermark = result;
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 文本水印
        /// </summary>
        /// <param name="parameter"></param>
        public void TextWatermark(object parameter)
        {
            TextWatermarkControl control = new TextWatermarkControl((result) =>
            {
                HideWindowLayer();
                // Same pattern as the image watermark: the result is stored in
                // SettingVM.IsTextWatermark.
                SettingVM.IsTextWatermark = result;
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 定时录制
        /// </summary>
        /// <param name="parameter"></param>
        public void TimerRecord(object parameter)
        {
            TimerRecordControl control = new TimerRecordControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 直播命令
        /// </summary>
        /// <param name="parameter"></param>
        public void Live(object parameter)
        {
            // 未登录
            if (!GlobalManage.loginInfo.islogin)
            {
                // When not logged in, the user is offered the login overlay. The method then
                // returns without showing the live control, whatever the answer.
                bool confirmResult = Message.Show(Rs.GetValueByKey("Msg_NotLogin"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false);
                if (confirmResult)
                {
                    MainWindow.VM.LoginUser();
                }
                return;
            }

            LiveStreamControl control = new LiveStreamControl(() =>
            {
                this.HideWindowLayer();
            }
            , this);

            // 开始推流
            control.OnLiveStream += (bool value) =>
            {
                // The control's stream event drives recording through the toolbar: true starts
                // recording, and false finishes it with a null parameter.
                if (value)
                {
                    ToolBarVM.Record();
                }
                else
                {
                    ToolBarVM.FinishRecord(null);
                }
            };
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 本地推流
        /// </summary>
        /// <param name="parameter"></param>
        public void LocalLive(object parameter)
        {
            // 未登录
            if (!GlobalManage.loginInfo.islogin)
            {
                // Same login gate as Live. Local streaming also requires a logged-in user.
                bool confirmResult = Message.Show(Rs.GetValueByKey("Msg_NotLogin"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false);
                if (confirmResult)
                {
                    MainWindow.VM.LoginUser();
                }
                return;
            }

            LocalStreamControl control = new LocalStreamControl(() =>
            {
                this.HideWindowLayer();
            }
            , this);

            // 开始推流
            control.OnLiveStream += (bool value) =>
            {
                if (value)
                {
                    // Same start and stop mapping as Live.
                    ToolBarVM.Record();
                }
                else
                {
                    ToolBarVM.FinishRecord(null);
                }
            };
            ShowWindowLayer(control);
        }

        #region 登录菜单

        /// <summary>
        /// 用户中心
        /// </summary>
        /// <param name="parameter"></param>
        public void UserCenter(object parameter)
        {
            UserCenterControl control = new UserCenterControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            // Account overlays such as this one each replace whatever overlay is currently shown.
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="parameter"></param>
        public void PasswordEdit(object parameter)
        {
            PasswordEditControl control = new PasswordEditControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 退出账号
        /// </summary>
        /// <param name="parameter"></param>
        public void ExitAccount(object parameter)
        {
            ExitAcountControl control = new ExitAcountControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 找回密码
        /// </summary>
        /// <param name="parameter"></param>
        public void PasswordFind(object parameter)
        {
            PasswordFindControl control = new PasswordFindControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// 注册账号
        /// </summary>
        /// <param name="parameter"></param>
        public void RegisterAccount(object parameter)
        {
            RegisterControl control = new RegisterControl(() =>
            {
                HideWindowLayer();
            }
            , this);
            ShowWindowLayer(control);
        }

        /// <summary>
        /// QQ登录页面
        /// </summary>
        public void QQLogin()
        {
            // Builds the OAuth authorize URL. The redirect points at a path on the configured
            // server, and state carries the client id and the device MAC joined by a comma.
            string requestUrl = "https://graph.qq.com/oauth2.0/authorize?response_type=code&display=pc&client_id=" + GlobalManage.qqLoginId + "&redirect_uri=http://" + GlobalManage.mqttServer + "/record/index/qqlogin&state=" + GlobalManage.mqttClientId + "," + GlobalManage.deviceInfo.mac + "&scope=get_user_info,get_vip_info,get_vip_rich_info";
            WebWindow = new WebCommonWindow(requestUrl, this);
            WebWindow.CustomTitle = Rs.GetValueByKey("String_QQLogin");
            WebWindow.Owner = MainWindow;
            WebWindow.Width = 900;
            WebWindow.Height = 550;
            // The window is modal and owned by the main window, so this call returns only after
            // the login page closes.
            WebWindow.ShowDialog();
        }

        /// <summary>
        /// 微信登录页面
        /// </summary>
        public void WechatLogin()
        {
            // Same construction for the second login provider. Its redirect uses apiUrl rather
            // than mqttServer, and the window is 600 wide instead of 900.
            string requestUrl = "https://open.weixin.qq.com/connect/qrconnect?appid=" + GlobalManage.wechatLoginAppId + "&redirect_uri=http://" + GlobalManage.apiUrl + "/record/index/wechat_login&response_type=code&scope=snsapi_login&state=" + GlobalManage.mqttClientId + "," + GlobalManage.deviceInfo.mac + "#wechat_redirect";
            WebWindow = new WebCommonWindow(requestUrl, this);
            WebWindow.CustomTitle = Rs.GetValueByKey("String_WeChatLogin");
            WebWindow.Owner = MainWindow;
            WebWindow.Width = 600;
            WebWindow.Height = 550;
            WebWindow.ShowDialog();
        }

        /// <summary>
        /// 关闭网页窗口
        /// </summary>
        public void CloseWebWindow()
        {
            // Closes the stored login window if there is one, then clears the overlay layer.
            WebWindow?.Close();
            HideWindowLayer();
        }

        #endregion

        /// <summary>
        /// 获取视频的时长
        /// </summary>
        /// <param name="videoPath">视频的完整路径（包括文件名，eg：C:\\Videos\\demo.mp4）</param>
        /// <returns>返回时长：HH:mm:ss</returns>
        public string GetVideoDuration(string videoPath)
        {
            // Stays empty if the shell returns no detail text for the file.
            string duration = "";

            Shell32.Shell shell = new Shell32.ShellClass();
            // The directory is everything before the last backslash, so videoPath must contain
            // one. Without it LastIndexOf returns -1 and Substring throws.
            string dir = videoPath.Substring(0, videoPath.LastIndexOf(@"\"));
            // Reads the file's details through the shell folder object rather than opening the
            // video itself.
            Shell32.Folder folder = shell.NameSpace(dir);
            Shell32.FolderItem folderitem = folder.ParseName(Path.GetFileName(videoPath));
            // The detail column index depends on the OS major version: 6 or later reads column 27,
            // earlier versions read column 21.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                duration = folder.GetDetailsOf(folderitem, 27);
            }
            else
            {
                duration = folder.GetDetailsOf(folderitem, 21);
            }
            return duration;
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="file"></param>
        public void AddFile(string file, string date)
        {
            // A missing file is ignored and nothing is queued.
            if (File.Exists(file))
            {
                // The thread-pool item only schedules work, and the Post below is asynchronous, so
                // AddFile returns before the new entry appears.
                ThreadPool.QueueUserWorkItem(a =>
                {
                    // The worker installs a dispatcher synchronization context and posts to it.
                    // Everything inside the Post, including the shell query and the collection
                    // insert, therefore runs on the UI thread.
                    SynchronizationContext.SetSynchronizationContext(
                           new DispatcherSynchronizationContext(
                           System.Windows.Application.Current.Dispatcher)
                           );
                    SynchronizationContext.Current.Post(p1 =>
                    {
                        // The size and duration come from the path passed in, while the stored
                        // file name comes from GlobalManage.videoFile.
                        var info = new FileInfo(file);
                        // 获取视频时长
                        string timeLength = GetVideoDuration(file);

                        // 本地数据库文件
                        video_files dbFile = new video_files()
                        {
                            filename = GlobalManage.videoFile,
                            time_length = timeLength,
                            date = date,
                            size = info.Length,
                            size_str = FileM.FormatFileSizeString(info.Length)
                        };
                        // AddOrUpdate returns the row id, which is written back into the record.
                        dbFile.id = dbFile.AddOrUpdate(dbFile, "video_files", "id");

                        // The list entry is built from the stored record, so its path is workPath
                        // combined with the stored name.
                        var item = new VideoInfo()
                        {
                            Name = FileM.GetFileName(dbFile.filename, true),
                            FullName = Path.Combine(GlobalManage.workPath, dbFile.filename),
                            Time = dbFile.time_length,
                            Date = ObjectConvertHelper.ToDateTime(dbFile.date, false),
                            Size = dbFile.size
                        };
                        // The newest recording goes to the top and becomes the current index. If
                        // CurrentIndex is already 0, no change notification fires.
                        VideoInfos.Insert(0, item);
                        CurrentIndex = 0;
                    }, null);
                });
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 悬浮球窗口隐藏
        /// </summary>
        public void BallWindowHide()
        {
            // Hides the ball window only if it has been created; otherwise this does nothing.
            if (BallWindow != null)
            {
                BallWindow.Hide();
            }
        }

        /// <summary>
        /// 悬浮球窗口显示
        /// </summary>
        public void BallWindowShow()
        {
            // The ball window is shown only when the global setting allows it and the window
            // exists.
            if (GlobalManage.IsShowBallWindow)
            {
                if (BallWindow != null)
                {
                    BallWindow.Show();
                }
            }
        }

        /// <summary>
        /// 显示完成之后的提示
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowCompleteTip(bool isShow)
        {
            // num is captured only by the tick handler created on the first call. Later calls' num
            // is never read, so after a hide the dot cycle resumes where it stopped.
            int num = 0;
            if (timer == null)
            {
                timer = new DispatcherTimer();
                // Each step lasts 600 ms, so the three-step dot cycle repeats every 1.8 seconds.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 600);
                timer.Tick += (s, a) =>
                {
                    num++;
                    // Ticks 1, 2 and 3 append one, two and three dots. num then resets to 0, so
                    // the next tick starts again at one dot.
                    switch (num)
                    {
                        case 1:
                            CompleteTip = Rs.GetValueByKey("Msg_CompleteTip") + " . ";
                            break;
                        case 2:
                            CompleteTip = Rs.GetValueByKey("Msg_CompleteTip") + " . . ";
                            break;
                        case 3:
                            CompleteTip = Rs.GetValueByKey("Msg_CompleteTip") + " . . .";
                            break;
                    }
                    if (num == 3)
                    {
                        num = 0;
                    }
                };
            }
            if (isShow)
            {
                // The tip becomes visible at once, but the first dotted text appears only after
                // the first 600 ms tick.
                timer.Start();
                CompleteTipVisible = Visibility.Visible;
            }
            else
            {
                timer.Stop();
                // The text is cleared, so the next show stays blank until its first tick.
                CompleteTip = string.Empty;
                CompleteTipVisible = Visibility.Collapsed;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitializeCommand()
        {
            // Each command wraps the public method of the same purpose, and the method receives
            // the binding's command parameter.
            PlayCommand = new DelegateCommand(Play);
            DeleteCommand = new DelegateCommand(Delete);
            UserCenterCommand = new DelegateCommand(UserCenter);
            PasswordEditCommand = new DelegateCommand(PasswordEdit);
            ExitAccountCommand = new DelegateCommand(ExitAccount);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitializeData()
        {
            // The configured folder is read first. If that directory does not exist, a default is
            // chosen on a local drive.
            GlobalManage.workPath = GlobalManage.configs.GetValue("Folder").Data;

            if (!Directory.Exists(GlobalManage.workPath))
            {
                // Only ready fixed drives are considered. With two or more, the second in the list
                // is used; otherwise the first. Example: with C and D ready, the cache folder goes
                // on D.
                var drives = DriveInfo.GetDrives().Where(e => e.IsReady && e.DriveType == DriveType.Fixed).ToArray();
                int driveIndex = drives.Length > 1 ? 1 : 0;  // 选择磁盘，若有多个磁盘，则选择第二个磁盘(通常为：D盘)
                GlobalManage.workPath = Path.Combine(drives[driveIndex].Name, "ZXVideoRecordCache");
                // The chosen folder is written back to config so later starts use it directly.
                config.SetValue("Folder", GlobalManage.workPath, GlobalManage.configs.Where(e => e.name == "Folder").FirstOrDefault());
            }
            // The folder is created when missing, whether it came from config or from the
            // fallback.
            if (!Directory.Exists(GlobalManage.workPath))
            {
                Directory.CreateDirectory(GlobalManage.workPath);
            }

            // 读取数据库所有录制视频信息
            BaseReturnModel<video_files[]> dbFiles = DataBase.GetDatas<video_files>("select * from video_files", GlobalManage.dbConnectString, GlobalManage.providerName);
            // A failed query or null data leaves the list empty. Rows keep database order until
            // the user sorts.
            if (dbFiles.Succeed && dbFiles.Data != null)
            {
                foreach (var dbFile in dbFiles.Data)
                {
                    // Stored names are relative to workPath, so every listed path follows the
                    // current folder.
                    string file = Path.Combine(GlobalManage.workPath, dbFile.filename);

                    VideoInfo item = new VideoInfo()
                    {
                        Name = FileM.GetFileName(dbFile.filename, true),
                        FullName = file,
                        Time = dbFile.time_length,
                        Date = ObjectConvertHelper.ToDateTime(dbFile.date, false),
                        Size = dbFile.size
                    };
                    VideoInfos.Add(item);
                }
            }

            // The stored user name is shown only when logged in with a non-empty login time.
            if (GlobalManage.loginInfo.islogin && !Time.DateTimeIsNull(GlobalManage.loginInfo.login_time))
            {
                UserName = GlobalManage.loginInfo.user_title;
                if (GlobalManage.loginInfo.user_info != null)
                {
                    // Register types 2 and 3 count as non-account logins, and any other value as
                    // an account login. Without user_info the flag keeps its default, false.
                    if (GlobalManage.loginInfo.user_info.RegisterType == 2 || GlobalManage.loginInfo.user_info.RegisterType == 3)
                    {
                        IsLoginByAccount = false;
                    }
                    else
                    {
                        IsLoginByAccount = true;
                    }
                }
            }
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        public void StartRecord()
        {
            // Uses the field directly, so ToolBarVM must be set before this runs.
            toolBarVM.BeginOrPauseRecord(null);
        }

        /// <summary>
        /// 结束录制
        /// </summary>
        public void StopRecord()
        {
            toolBarVM.FinishRecord(null);
        }

        /// <summary>
        /// 刷新列表状态
        /// </summary>
        public void RefreshIsSelected()
        {
            // Example: 3 items with 1 checked gives IsSelected true and IsSelectedAll false. An
            // empty list gives IsSelected false and IsSelectedAll true, since 0 equals the count.
            var count = VideoInfos.Where(t => t.IsChecked).Count();
            IsSelected = count > 0;
            IsSelectedAll = count == VideoInfos.Count;
        }

        /// <summary>
        /// 检测是否需要续费
        /// </summary>
        public void CheckRenewVip()
        {
            // When nobody is logged in, no worker is started and the renew button stays hidden.
            if(!GlobalManage.loginInfo.islogin)
            {
                return;
            }

            BackgroundWorker RenewLoginWork = new BackgroundWorker();
            RenewLoginWork.DoWork += new DoWorkEventHandler(RenewLoginWork_DoWork);
            RenewLoginWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RenewLoginWork_RunWorkerCompleted);
            RenewLoginWork.ProgressChanged += new ProgressChangedEventHandler(RenewLoginWork_ProgressChanged);
            // Progress reporting is enabled before RunWorkerAsync, because ReportProgress in
            // DoWork throws when it is off.
            RenewLoginWork.WorkerReportsProgress = true;
            RenewLoginWork.RunWorkerAsync();
        }

        /// <summary>
        /// 进度
        /// </summary>
        private void RenewLoginWork_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised through the synchronization context captured when the worker started. The
            // marker string sent from DoWork shows the renew button.
            if (ObjectConvertHelper.ToString(e.UserState, "") == "isBuyVipRenew") 
            {
                this.IsShowBuyRenew = Visibility.Visible;
            }
        }

        private void RenewLoginWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is set only when the reminder request succeeds; otherwise nothing is shown.
            if (e.Result != null)
            {
                Tuple< bool, string> result = e.Result as Tuple<bool, string>;
                // A true flag shows the server's text in an OK/Cancel box. Choosing OK opens the
                // purchase overlay in renew mode.
                if(result.Item1 && Message.Show(result.Item2, Rs.GetValueByKey("Msg_Title_Info"), MessageButton.OkCancel, false))
                {
                    BuyVip(true);
                }
            }
        }

        private void RenewLoginWork_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so UI state changes only through ReportProgress and
            // e.Result.
            var worker = sender as BackgroundWorker;

            // 检测会员是否提醒续费
            BaseReturnModel isRenewRsult = NetRequest.ForJson<BaseReturnModel, object>(new
            {
                user_id = GlobalManage.loginInfo.userId,
                client_version = GlobalManage.deviceInfo.version,
                client_id = GlobalManage.deviceInfo.mac,

            }, GlobalManage.baseServerUrl + "/isRemind", RestSharp.Method.POST);
            // A successful first request shows the renew button before the once-per-day check is
            // made.
            if(isRenewRsult != null && isRenewRsult.Succeed)
            {
                if(worker!=null)
                {
                    worker.ReportProgress(0, "isBuyVipRenew");  // 通知界面显示续费按钮
                }

                // 检测是否需要续费弹框(每日弹出一次提醒)
                BaseReturnModel<string> lastBuyRemindTime = GlobalManage.configs.GetValue("lastBuyRemindTime");
                // Dates are compared as yyyy-MM-dd strings. A missing value or an earlier day lets
                // the second request through, while today's date returns with Result unset.
                string lastBuyRemindTimeStr = "";
                if(lastBuyRemindTime != null && lastBuyRemindTime.Succeed)
                {
                    lastBuyRemindTimeStr = lastBuyRemindTime.Data;
                }
                if (!string.IsNullOrEmpty(lastBuyRemindTimeStr))
                {
                    if (DateTime.Now.ToString("yyyy-MM-dd") == lastBuyRemindTimeStr)
                    {
                        return;  // 今天已提醒过
                    }
                }


                // 请求数据
                BaseReturnModel<string> getResult = NetRequest.ForJson<BaseReturnModel<string>, object>(new
                {
                    user_id = GlobalManage.loginInfo.userId,
                    client_version = GlobalManage.deviceInfo.version,
                    client_id = GlobalManage.deviceInfo.mac,
                }, GlobalManage.baseServerUrl + "/remind_renew", RestSharp.Method.POST);
                if (getResult != null && getResult.Succeed)
                {
                    // Result carries the success flag and the reminder text to the completed
                    // handler.
                    e.Result = Tuple.Create( getResult.Succeed , getResult.Data);

                    // 缓存最后提醒时间
                    lastBuyRemindTimeStr = DateTime.Now.ToString("yyyy-MM-dd");
                    // Today's date is saved only after a successful reminder request, so a failed
                    // request lets the next check try again the same day.
                    config.SetValue("lastBuyRemindTime", lastBuyRemindTimeStr, GlobalManage.configs.Where(eachConfig => eachConfig.name == "lastBuyRemindTime").FirstOrDefault());
                }
            }
        }
        #endregion

    }
}
