/*
 * Code-behind for the main window. It creates the view model, binds it, and sends menu, tray-icon
 * and command events to its methods. `ShowWindow` and `HideWindow` share `IsOpen` and
 * `lastWindowState`, so hiding to the tray and showing again restores the earlier maximized or
 * normal state. Closing either exits or hides, depending on the `IsPrompt` and `IsExit` config
 * values. Renaming a recording changes the file on disk, its row in `video_files`, and the
 * `VideoInfo` in the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using tordeno.ViewModel;
using tordeno.Common;
using tordeno.Properties;
using tordeno.Model;
using Microsoft.Win32;
using GarbeRel;
using TelvoVik;
using tordeno.UserControls;
using tordeno.Common.Enum;
using ICSharpCode.SharpZipLib.Zip;

namespace tordeno.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Controls.SpecialWindow
	{
        /// <summary>
        /// `VM` is a dependency property, so XAML can bind to the view model through the window as
        /// well as through `DataContext`.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(MainWindowViewModel), typeof(MainWindow), new PropertyMetadata(null));

        public MainWindowViewModel VM
        {
            get { return (MainWindowViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// Starts as `Normal`, the enum's default, so `ShowWindow` before any `HideWindow` brings
        /// the window back in its normal size.
        /// </summary>
        private WindowState lastWindowState;

        /// <summary>
        /// True while the window is shown; `HideWindow` sets it to false and `ShowWindow` sets it
        /// back to true.
        /// </summary>
        private bool IsOpen = true;
        public MainWindow()
        {
            // The view model is created and set as `DataContext` before `InitializeComponent`, so
            // bindings find it as the XAML loads.
            VM = new MainWindowViewModel();
            this.DataContext = VM;
            InitializeComponent();
            // The tray menu is loaded now, so its btnStop is set before a recording changes it.
            this.FindResource("NotificationMenu");
            // Closing the window, whether from the exit button or from `ExitSystem`, ends the
            // application through the view model.
            this.Closed += (s, e) => VM.ApplicationExit();
            InitializeMenuItem();
            InitializeHotKey();
            InitializeAutoTask();
            LocalizableResourceCulture.CultureChanged += LocalizableResourceCulture_CultureChanged;
            this.Loaded += MainWindow_Loaded;
            // Gives the view model a way back to this window, for example to call `ShowWindow` or
            // `HideWindow`.
            VM.MainWindow = this;
        }



        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            #region 初始化浮动窗口
            // The ball window is always created and given to the view model, but it is shown only
            // when `IsShowBallWindow` is set. It sits 240 px left of the primary screen's right
            // edge and 100 px from the top.
            FloatBallWindow winBall = new FloatBallWindow(VM);
            winBall.Left = SystemParameters.PrimaryScreenWidth - 240;
            winBall.Top = 100;
            if (GlobalManage.IsShowBallWindow)
            {
                winBall.Show();
            }
            VM.BallWindow = winBall;
            FloatRectWindow winRect = new FloatRectWindow(VM);
            // Centres the rect window along the bottom of the work area: a 1920 px wide area and a
            // 400 px window give `Left` = 760. The window is only created here and is not shown.
            winRect.Left = (SystemParameters.WorkArea.Width - winRect.Width) / 2;
            winRect.Top = SystemParameters.WorkArea.Height - winRect.Height;
            VM.RectWindow = winRect;
            #endregion
        }
        private void Border_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.DisplayResizeCursor(null, null);
        }
        private void Border_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Resize(null, null);
        }
        private void Grid_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ResetCursor(null, null);
        }

        /// <summary>
        /// `DragMove` returns when the button is released, so a double click is checked afterwards
        /// and toggles between maximized and normal.
        /// </summary>
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            if (e.ClickCount == 2 && e.ChangedButton == MouseButton.Left)
            {
                this.WindowState = this.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
            }
        }

        /// <summary>
        /// 菜单选项事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            if (item != null)
            {
                int tag;
                // Tags that are missing, not numeric, or outside 1 to 9 are ignored; tags 2 to 4
                // pick the culture names passed to `SystemLanguage`.
                if (int.TryParse(item.Tag?.ToString(), out tag))
                {
                    switch (tag)
                    {
                        case 1:
                            VM.SystemSetting();
                            break;
                        case 2:
                            VM.SystemLanguage("zh-CN");
                            break;
                        case 3:
                            VM.SystemLanguage("zh-TW");
                            break;
                        case 4:
                            VM.SystemLanguage("en-US");
                            break;
                        case 5:
                            VM.SystemOnlineCourse();
                            break;
                        case 6:
                            VM.SystemHelp();
                            break;
                        case 7:
                            VM.SystemAbout();
                            break;
                        case 8:
                            VM.SystemFeedback();
                            break;
                        case 9:
                            VM.SystemExit();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 右下角托盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotificationAreaIcon_MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left click hides a window in view; a hidden or minimized window is shown
                // again in its last normal or maximized state.
                if (IsOpen && this.WindowState != System.Windows.WindowState.Minimized)
                {
                    HideWindow();
                }
                else
                {
                    ShowWindow();
                }
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                // A right click opens the tray popup found by resource key, the same one
                // `HideMenu` closes.
                Popup popup = this.FindResource("NotificationMenu") as Popup;
                popup.IsOpen = true;
                this.Activate();
            }
        }
        /// <summary>
        /// 退出系统按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // While a recording runs, the exit button only shows a message and leaves the window
            // open.
            if (this.VM.ToolBarVM.IsRecording)
            {
                Message.Show(Rs.GetValueByKey("Msg_StopRecord"), false);
            }
            else
            {
                this.Close();
            }
        }
        /// <summary>
        /// 停止录屏按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            VM.ToolBarVM.FinishRecord(null);
        }
        /// <summary>
        /// 托盘图标上的打开按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Restores the window to its last saved state and then brings it to the front.
            ShowWindow();
            if (IsOpen)
            {
                Activate();
            }
            else
            {
                IsOpen = true;
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the `popup` element that the login command opens for a user who is already
            // signed in; this is not the tray menu resource.
            popup.IsOpen = false;
        }

        private void DebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The exit dialog's result is ignored here; `DebugCommand` runs either way.
            CustomDialogManage.ShowDialog(new ExitControl(), Rs.GetValueByKey("Main_ExitTitle"), string.Empty);
            VM.DebugCommand();
        }

        private void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
        {
            // The view model refreshes its texts for the new culture before the menu items are set
            // up again.
            VM.LanguageChanged();
            InitializeMenuItem();
        }
        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //录制中,点击屏幕下的最小化按钮,缩小到小窗口中
            if (VM.ToolBarVM.IsRecording)
            {
                this.HideWindow();
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }
        /// <summary>
        /// 最大化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaxWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Normal)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            bool isPrompt;
            // If `IsPrompt` reads as true, the window exits without asking. A false, missing or
            // unparsable value shows the exit dialog, and confirming it calls `ExitSystem`, which
            // may close or only hide the window.
            if (bool.TryParse(GlobalManage.ReadConfig(SystemParamNode.IsPrompt.ToString()), out isPrompt))
            {
                if (isPrompt)
                {
                    ExitSystem();
                    return;
                }
            }
            if (CustomDialogManage.ShowDialog(new ExitControl(), Rs.GetValueByKey("Main_ExitTitle"), string.Empty))
            {
                ExitSystem();
            }
        }
        /// <summary>
        /// 文件列表排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the sort key; with no parameter, null is passed on.
            VM.SortByKey(e.Parameter?.ToString());
        }
        /// <summary>
        /// 客服
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomerCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CustomerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            VM.Customer();
        }
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginUserCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void LoginUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A user counts as logged out when the name is empty or still equals the localized
            // `Main_User` placeholder; a logged-in user gets the user popup instead of the login.
            if (string.IsNullOrEmpty(VM.UserName) || VM.UserName == Rs.GetValueByKey("Main_User"))
            {
                VM.LoginUser("");
            }
            else
            {
                popup.IsOpen = true;
            }
        }
        /// <summary>
        /// 购买会员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BuyVipCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void BuyVipRenewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void BuyVipCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A user who is not logged in is asked whether to log in. Either answer returns
            // without buying; `BuyVip(false)` buys a new membership and `BuyVip(true)` renews one.
            if (!GlobalManage.loginInfo.islogin)
            {
                if (Message.Show(Rs.GetValueByKey("Msg_NotLogin"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false))
                {
                    VM.LoginUser("");
                }
                return;
            }
            VM.BuyVip(false);
        }
        /// <summary>
        /// 会员续费
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BuyVipRenewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!GlobalManage.loginInfo.islogin)
            {
                if (Message.Show(Rs.GetValueByKey("Msg_NotLogin"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo, false))
                {
                    VM.LoginUser("");
                }
                return;
            }
            VM.BuyVip(true);
        }

        /// <summary>
        /// 显示主窗口
        /// </summary>
        public void ShowWindow()
        {
            IsOpen = true;
            // The saved state is applied before `Show`, so the window appears at once in its
            // maximized or normal form.
            this.WindowState = lastWindowState;
            this.Show();
        }

        /// <summary>
        /// 隐藏主窗口
        /// </summary>
        public void HideWindow()
        {
            IsOpen = false;
            // The state is captured before hiding, so a maximized window comes back maximized;
            // a minimized one keeps the state it had before, so it comes back in view.
            if (this.WindowState != System.Windows.WindowState.Minimized)
            {
                lastWindowState = this.WindowState;
            }
            this.Hide();
        }
        /// <summary>
        /// 隐藏托盘菜单
        /// </summary>
        public void HideMenu()
        {
            Popup popup = this.FindResource("NotificationMenu") as Popup;
            popup.IsOpen = false;
        }

        private void InitializeMenuItem()
        {
        }
        /// <summary>
        /// 退出系统
        /// </summary>
        public void ExitSystem()
        {
            bool isExit;
            // Only an `IsExit` value that reads as true closes the window; false, missing or
            // unparsable values hide it to the tray.
            if (bool.TryParse(GlobalManage.ReadConfig(SystemParamNode.IsExit.ToString()), out isExit) && isExit)
            {
                this.Close();
            }
            else
            {
                HideWindow();
            }
        }

        /// <summary>
        /// 退出快捷键
        /// </summary>
        DelegateCommand AltQCommand { get; set; }

        private void InitializeHotKey()
        {
        }

        /// <summary>
        /// Any mouse release inside the window closes the tray popup.
        /// </summary>
        private void _this_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.HideMenu();
        }

        private void InitializeAutoTask()
        {
            // Both startup tasks run from the constructor, before the window loads or is shown.
            GlobalManage.UpdateNewVersion();  //检查版本更新

            GlobalManage.UpdateBackgroundData();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // After a single checkbox changes, the view model recomputes its selection state from
            // the list.
            VM.RefreshIsSelected();
        }

        private void cbSelectedAll_Click(object sender, RoutedEventArgs e)
        {
            // Select-all copies `IsSelectedAll` onto every item, then mirrors it into
            // `IsSelected`, so the two flags agree.
            foreach (var item in VM.VideoInfos)
            {
                item.IsChecked = VM.IsSelectedAll;
            }
            VM.IsSelected = VM.IsSelectedAll;
        }
        /// <summary>
        /// 文件列表 双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                // The selected item may be null if nothing is selected; it is passed on unchanged.
                VM.Play(listBox.SelectedItem);
            }
        }
        /// <summary>
        /// 删除所有选中文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteSelectedFile_Click(object sender, RoutedEventArgs e)
        {
            VM.DeleteSelectedFile();
        }

        private void menu_open_Click(object sender, RoutedEventArgs e)
        {
            var info = FileListBox.SelectedItem as VideoInfo;
            if (info != null)
            {
                string filename = info.FullName;
                string path = FileM.GetFilePath(filename);
                // An existing file is opened in Explorer with `/select,` so it is highlighted;
                // otherwise the folder it should be in is opened.
                if (File.Exists(filename))
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + filename);
                    return;
                }
                System.Diagnostics.Process.Start(Path.GetDirectoryName(info.FullName));
            }
        }

        private void menu_play_Click(object sender, RoutedEventArgs e)
        {
            VM.Play(FileListBox.SelectedItem);
        }

        private void menu_delete_Click(object sender, RoutedEventArgs e)
        {
            VM.Delete(FileListBox.SelectedItem);
        }

        /// <summary>
        /// 录象列表编辑文件 文件名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_edit_Click(object sender, RoutedEventArgs e)
        {
            VideoInfo videoinfo = FileListBox.SelectedItem as VideoInfo;
            if (videoinfo != null)
            {
                // Runs when the rename dialog is confirmed. An empty name changes nothing but
                // still closes the layer.
                Action<string> okAction = (name) =>
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        //改名
                        string newname = name + videoinfo.Extension;
                        // The new name keeps the old extension in the same folder: "clip" with
                        // ".mp4" becomes "clip.mp4" there.
                        string newfile = Path.Combine(FileM.GetFilePath(videoinfo.FullName), newname);
                        //改名后重名的话 提示并取消改名
                        if (File.Exists(newfile))
                        {
                            Message.Show(string.Format(Rs.GetValueByKey("Msg_RenameFile_IsExist"), newname),
                                Rs.GetValueByKey("Msg_Title_Info"), MessageButton.OkCancel,false);
                            return;
                        }

                        // The file is moved only if it still exists, but the database row and the
                        // list entry are updated either way.
                        if (File.Exists(videoinfo.FullName))
                            File.Move(videoinfo.FullName, newfile);

                        // The row is found by the old name, with single quotes doubled for the SQL
                        // literal: O'Neil becomes O''Neil. If no row is found, the database is
                        // left as it is.
                        var recordModel = DataBase.GetData<video_files>("select * from video_files where filename = '" + (videoinfo.Name ?? string.Empty).Replace("'", "''") + "'",
                            GlobalManage.dbConnectString, GlobalManage.providerName);
                        if (recordModel.Succeed && recordModel.Data != null)
                        {
                            recordModel.Data.filename = newname;
                            // `AddOrUpdate` writes the row keyed on `id` and returns the id that
                            // is stored back into the record.
                            recordModel.Data.id = recordModel.Data.AddOrUpdate(recordModel.Data, "video_files","id");
                        }
                        // The `VideoInfo` is changed only after the database lookup, since that
                        // query needs the old `Name`.
                        videoinfo.Name = newname;
                        videoinfo.FullName = newfile;
                    }
                    this.VM.HideWindowLayer();
                };
                // The dialog starts filled with the current file name without its extension, which
                // `okAction` adds back.
                ReNameControl content = new ReNameControl(okAction, VM, 
                    Path.GetFileNameWithoutExtension(videoinfo.FullName));
                this.VM.ShowWindowLayer(content);
            }
        }
    }
}
