/*
 * Starts the WPF application as a single instance, sets up the database and login settings,
 * applies the stored language and opens the main window. A named wait handle keyed by the process
 * name detects an instance that is already running; if one exists, its windows are brought forward
 * and this launch exits. Static helpers let views find the main window and its view model.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using tordeno.Common;
using tordeno.Model;
using tordeno.View;

namespace tordeno
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        const int SW_SHOWNORMAL = 1;
        public EventWaitHandle ProgramStarted
        {
            get;
            set;
        }

        public App()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;//全局异常捕获;
            this.DispatcherUnhandledException += Application_DispatcherUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {

                var current = Process.GetCurrentProcess(); // 当前进程
                // The handle is named after the process, so createdNew is false when another
                // instance already created it. Keeping it in the property holds the handle for the
                // life of this instance, so later launches can detect it.
                ProgramStarted = new EventWaitHandle(false, EventResetMode.AutoReset, current.ProcessName, out bool createdNew);
                if (!createdNew)
                {
                    // 已经有一个运行的实例了.
                    try
                    {
                        // The list includes this new process as well as the running one.
                        var running = Process.GetProcessesByName(current.ProcessName);// 获取进程名为当前程序进程名的进程.
                        if (running.Any())
                        {
                            foreach (Process process in running)
                            {
                                ShowWindowAsync(process.MainWindowHandle, SW_SHOWNORMAL);
                                SetForegroundWindow(process.MainWindowHandle);
                                SwitchToThisWindow(process.MainWindowHandle, true);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    Application.Current.Shutdown();
                    // Ends the process at once with exit code -1 instead of waiting for the
                    // shutdown to finish, so the return below is never reached.
                    Environment.Exit(-1);// 退出程序
                             
                    return;
                }

                // The database check and login reads run after the base startup and before the
                // language is chosen, because that choice depends on loginInfo.Language.
                base.OnStartup(e);
                //检查db文件
                GlobalManage.CheckDbConfig();
                //读取登录信息
                GlobalManage.ReadLoginInfo();
                GlobalManage.UpdateLoginInfo();

                //初始化多语言，如果为空则使用默认语言
                if (string.IsNullOrEmpty(GlobalManage.loginInfo.Language))
                {
                    tordeno.Properties.ResourceStrings.UpdateLocalLanguage(GlobalManage.DefaultSystemLanguage);
                }
                else
                {
                  
                    //切换语言
                    tordeno.Properties.ResourceStrings.UpdateLocalLanguage(GlobalManage.loginInfo.Language);
                }


                // The language is applied before the window is constructed, so the window is built
                // with that culture already in place.
                var mainWindow = new MainWindow();
                // The culture applied above (the stored language, or the default when it is empty),
                // as LanguageChanged sets it after a switch.
                mainWindow.VM.CurrentLanguage = LocalizableResourceCulture.Culture.Name;
                mainWindow.Show();

                GlobalManage.reportLog(ereport_log_type.打开程序, "");
            }
            catch (Exception ex)
            {
                // The message is shown first; the log entry then records the stack trace.
                MessageBox.Show(ex.Message);

                GlobalManage.reportLog(ereport_log_type.程序报错, "程序启动失败 " + ex.StackTrace);
                // No window is left open, so the program ends instead of running hidden.
                Application.Current.Shutdown();
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

       


        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        #region 杂项      
        //获取主窗口，设置页面使用.
        public static MainWindow GetMainWindow()
        {
            // Returns the first open MainWindow, or null if none is open yet or all have closed.
            foreach (Window window in Application.Current.Windows) {
                if (window is MainWindow s)
                    return s;
            }
            return null;
        }
        //获取主窗口数据，提供给控件.DataContext.
        public static ViewModel.MainWindowViewModel GetMainWindowViewModel() { return GetMainWindow()?.DataContext is ViewModel.MainWindowViewModel s ? s : null; }
       
        /// <summary>
        /// Hides the main window's menu when the application loses focus, and does nothing if no
        /// main window exists.
        /// </summary>
        void Application_Deactivated(object sender, EventArgs e)//未激活时触发，焦点失去到其他应用时触发.
        {
            GetMainWindow()?.HideMenu();
        }
        #endregion
    }
}
