/*
 * Lets the user pick a video file and a push target, then streams that file to the target. Targets
 * come from GlobalManage.allPushStreams; choosing one fills PlayAddress and PlayKey either from
 * its stored url and password or, for a local target, from GetRtmpAddress. Start saves any edited
 * remote credentials and calls StartPush, which for a local target makes sure obsnginx.exe exists
 * (downloading and unzipping a package on a BackgroundWorker when it does not) and runs it, then
 * stores the joined push URL and file in GlobalManage. OnLiveStream(true) is raised through
 * FinishProgress, either at once or after the worker completes, and Stop raises
 * OnLiveStream(false). IsRecord stays true from Start to Stop and blocks closing the view in that
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Shapes;
using GarbeRel;
using Microsoft.Win32;
using tordeno.Common;
using tordeno.Controls;
using tordeno.Model;
using tordeno.Properties;
using tordeno.ViewModel;
using System.Diagnostics;
using System.IO;
using LanleTro;
using System.ComponentModel;
using tordeno.Common.Enum;

namespace tordeno.UserControls
{
    /// <summary>
    /// LocalStreamControl.xaml 的交互逻辑
    /// </summary>
    public partial class LocalStreamControl : MyUserControl, ReportProgressInterface
    {
        /// <summary>
        /// Handler shape for OnLiveStream: true when push setup has finished, false when the file
        /// push is stopped.
        /// </summary>
        public delegate void LiveStream(bool isStart);
        /// <summary>
        /// Raised from FinishProgress with true and from btnStop_Click with false; both raise sites
        /// check for null, so having no subscriber is allowed.
        /// </summary>
        public event LiveStream OnLiveStream;

        public LocalStreamControl(Action closeAction, MainWindowViewModel viewModel)
            : base(closeAction, viewModel)
        {
            // The control's own dependency properties are the binding source for its XAML, so
            // DataContext is the control itself rather than the view model.
            CloseAction = closeAction;
            InitializeComponent();
            this.DataContext = this;

            // Copies every stored push stream into an IdName, so later edits to the list do not
            // touch GlobalManage until Start writes them back.
            LivePlatforms = GlobalManage.allPushStreams.Select(e => new IdName() { Id = e.id, Name = e.title, IsLocal = e.isLocal, HelpId = e.helpId, Password = e.password, Url = e.url }).ToList();
            // Setting this from null to the first entry already runs LivePlatformChanged through
            // the property callback; with an empty list it stays null and the address fields keep
            // their null defaults.
            CurrentLivePlatform = LivePlatforms.FirstOrDefault();
            if (CurrentLivePlatform != null)
            {
                // Same address selection as LivePlatformChanged, but IsLivePlatform is left at its
                // default of true here.
                if (CurrentLivePlatform.IsLocal) { PlayAddress = LocalStreamControl.GetRtmpAddress(); PlayKey = ""; }
                else { PlayAddress = CurrentLivePlatform.Url; PlayKey = CurrentLivePlatform.Password; }
            }
            CodeSource = "/Resources/Images/qq.png";
        }

        public static readonly DependencyProperty VideoFilePathProperty = DependencyProperty.Register("VideoFilePath", typeof(string), typeof(LocalStreamControl), new PropertyMetadata(null));
        public string VideoFilePath { get { return (string)GetValue(VideoFilePathProperty); } set { SetValue(VideoFilePathProperty, value); } }

        public static readonly DependencyProperty IsLivePlatformProperty = DependencyProperty.Register("IsLivePlatform", typeof(bool), typeof(LocalStreamControl), new PropertyMetadata(true));
        public bool IsLivePlatform { get { return (bool)GetValue(IsLivePlatformProperty); } set { SetValue(IsLivePlatformProperty, value); } }

        public static readonly DependencyProperty PlayAddressProperty = DependencyProperty.Register("PlayAddress", typeof(string), typeof(LocalStreamControl), new PropertyMetadata(null));
        public string PlayAddress { get { return (string)GetValue(PlayAddressProperty); } set { SetValue(PlayAddressProperty, value); } }

        public static readonly DependencyProperty PlayKeyProperty = DependencyProperty.Register("PlayKey", typeof(string), typeof(LocalStreamControl), new PropertyMetadata(null));
        public string PlayKey { get { return (string)GetValue(PlayKeyProperty); } set { SetValue(PlayKeyProperty, value); } }

        public static readonly DependencyProperty LivePlatformsProperty = DependencyProperty.Register("LivePlatforms", typeof(List<IdName>), typeof(LocalStreamControl), new PropertyMetadata(null));
        public List<IdName> LivePlatforms { get { return (List<IdName>)GetValue(LivePlatformsProperty); } set { SetValue(LivePlatformsProperty, value); } }

        /// <summary>
        /// The metadata holds only a changed callback, so the default value is null and
        /// IsLivePlatformChanged runs only when a different IdName is assigned, not when the same
        /// instance is set again.
        /// </summary>
        public static readonly DependencyProperty CurrentLivePlatformProperty = DependencyProperty.Register("CurrentLivePlatform", typeof(IdName), typeof(LocalStreamControl), new PropertyMetadata(IsLivePlatformChanged));
        public IdName CurrentLivePlatform { get { return (IdName)GetValue(CurrentLivePlatformProperty); } set { SetValue(CurrentLivePlatformProperty, value); } }

        /// <summary>
        /// Static callback required by the dependency property system; it sends the change to the
        /// instance that owns the property.
        /// </summary>
        public static void IsLivePlatformChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var control = d as LocalStreamControl;
            if (control != null) { control.LivePlatformChanged(); }
        }

        public static readonly DependencyProperty CodeSourceProperty = DependencyProperty.Register("CodeSource", typeof(string), typeof(LocalStreamControl), new PropertyMetadata(null));
        public string CodeSource { get { return (string)GetValue(CodeSourceProperty); } set { SetValue(CodeSourceProperty, value); } }

        public static readonly DependencyProperty IsShowProgressBarProperty = DependencyProperty.Register("IsShowProgressBar", typeof(bool), typeof(LocalStreamControl), new PropertyMetadata(false));
        public bool IsShowProgressBar { get { return (bool)GetValue(IsShowProgressBarProperty); } set { SetValue(IsShowProgressBarProperty, value); } }

        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(double), typeof(LocalStreamControl), new PropertyMetadata(0D));
        public double ProgressValue { get { return (double)GetValue(ProgressValueProperty); } set { SetValue(ProgressValueProperty, value); } }

        public static readonly DependencyProperty IsRecordProperty = DependencyProperty.Register("IsRecord", typeof(bool), typeof(LocalStreamControl), new PropertyMetadata(false));
        public bool IsRecord { get { return (bool)GetValue(IsRecordProperty); } set { SetValue(IsRecordProperty, value); } }

        #region ReportProgressInterface 成员
        /// <summary>
        /// StartProgress and CloseProgress only toggle the bar's visibility flag; ProgressValue is
        /// not reset, so a new download starts from the last reported value until ReportProgress
        /// runs again.
        /// </summary>
        public virtual void StartProgress()
        {
            this.IsShowProgressBar = true;
        }
        public virtual void CloseProgress()
        {
            this.IsShowProgressBar = false;
        }
        public virtual void ReportProgress(double p)
        {
            // Invoke runs the update on the application dispatcher, so callers on any thread can
            // report progress and the dependency property is still set on the UI thread.
            App.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // The incoming value is multiplied by 7 before display, for example p = 0.5
                // becomes ProgressValue 3.5.
                this.ProgressValue = p * 7;
            }));
        }
        /// <summary>
        /// 完成
        /// </summary>
        public virtual void FinishProgress()
        {
            // Marks the stream as started for the host; for a local target whose server had to be
            // downloaded, this runs only after the worker completes.
            if (OnLiveStream != null) { OnLiveStream(true); }
        }
        #endregion
        #region 界面事件
        private void btnStart_Click(object sender, RoutedEventArgs e2)
        {
            // Both inputs are checked before anything is saved or started, so an incomplete form
            // changes no state.
            if (string.IsNullOrEmpty(VideoFilePath))
            {
                Message.Show(Rs.GetValueByKey("Push_NotFile"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.Ok, false);
                return;
            }
            if (string.IsNullOrEmpty(PlayAddress))
            {
                Message.Show(Rs.GetValueByKey("Push_NotUrl"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.Ok, false);
                return;
            }
            if (CurrentLivePlatform != null)
            {
                // Set before the push begins, so CloseView refuses to close until btnStop_Click
                // clears it.
                IsRecord = true;
                var exist = GlobalManage.allPushStreams.Where(e => e.id == CurrentLivePlatform.Id).FirstOrDefault();
                // Only remote targets are written back; a local target's address comes from
                // GetRtmpAddress and is not stored.
                if (exist != null && !exist.isLocal)
                {
                    exist.url = PlayAddress; exist.password = PlayKey;
                    // AddOrUpdate returns the record's id, which is stored back on the record, and
                    // the matching IdName in LivePlatforms is given the same url and password so
                    // switching away and back keeps them.
                    exist.id = exist.AddOrUpdate(exist, "push_streams");
                    if (!exist.IdIsEmpty(exist)) { var es = LivePlatforms.Where(e => e.Id == exist.id).FirstOrDefault(); if (es != null) { es.Url = PlayAddress; es.Password = PlayKey; } }
                }

                var rate = GlobalManage.GetPushRate();
                // A rate of zero or below keeps the recorder's current push rate.
                if (rate > 0) { GlobalManage.recordManger.SetPushVideoRate(rate); }
                // StartPush reads this to decide whether the file path is stored along with the
                // push URL.
                GlobalManage.waitRecordingScreenType = erecording_screen_type.文件推流;
                StartPush(VideoFilePath, string.Empty, PlayAddress, PlayKey, CurrentLivePlatform, this);
            }
        }
        #endregion
        /// <summary>
        /// Static so other callers can pass their own ReportProgressInterface; intface receives
        /// StartProgress, CloseProgress and FinishProgress, and idName decides whether a local
        /// server has to be started first.
        /// </summary>
        public static void StartPush(string file, string url, string pushAddress, string pushPassword, IdName idName, ReportProgressInterface intface)
        {
            // True when a download was started; FinishProgress is then left to
            // DownloadWork_RunWorkerCompleted instead of being called here.
            bool isLoad = false;
            if (idName.IsLocal)
            {
                // The folder comes from the NginxFolder config value; when that folder is absent a
                // default is chosen and saved back to the config.
                GlobalManage.nginxPath = Model.config.GetValue(GlobalManage.configs, "NginxFolder").Data;
                if (!System.IO.Directory.Exists(GlobalManage.nginxPath))
                {
                    var drives = DriveInfo.GetDrives().Where(e => e.IsReady && e.DriveType == DriveType.Fixed).ToArray();
                    // Uses the second ready fixed drive when more than one exists, otherwise the
                    // first; with C:\ and D:\ this gives D:\zxnginx.
                    GlobalManage.nginxPath = System.IO.Path.Combine(drives[drives.Length > 1 ? 1 : 0].Name, "zxnginx");
                    Model.config.SetValue("NginxFolder", GlobalManage.nginxPath, GlobalManage.configs.Where(e => e.name == "NginxFolder").FirstOrDefault());
                }
                if (!System.IO.Directory.Exists(GlobalManage.nginxPath))
                {
                    Directory.CreateDirectory(GlobalManage.nginxPath);
                }
                GlobalManage.nginxPathFile = System.IO.Path.Combine(GlobalManage.nginxPath, "obsnginx.exe");

                // A missing exe starts the asynchronous download, and an existing one is run at
                // once.
                isLoad = !File.Exists(GlobalManage.nginxPathFile);
                if (isLoad)
                {
                    // The zip is cached under AppDataPath\tmp, and DownloadWork_DoWork skips the
                    // download when that file is already present.
                    var cachePath = System.IO.Path.Combine(GlobalManage.AppDataPath, "tmp");
                    if (!Directory.Exists(cachePath))
                    {
                        Directory.CreateDirectory(cachePath);
                    }
                    cachePath = System.IO.Path.Combine(cachePath, "rtmp_nginx.zip");

                    intface.StartProgress();
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += DownloadWork_DoWork;
                    b.RunWorkerCompleted += DownloadWork_RunWorkerCompleted;
                    // The tuple carries the exe path, the zip cache path and the progress
                    // interface to the worker.
                    b.RunWorkerAsync(Tuple.Create(GlobalManage.nginxPathFile, cachePath, intface));
                }
                else
                {
                    RunNginx(GlobalManage.nginxPathFile);
                }
            }
            pushAddress = pushAddress.TrimEnd('/');
            pushAddress = pushAddress.TrimEnd('\\');
            pushPassword = pushPassword.TrimStart('/');
            pushPassword = pushPassword.TrimStart('\\');
            var push = pushAddress + "/" + pushPassword;
            push = push.TrimEnd('/');
            push = push.TrimEnd('\\');
            // A file push stores both URL and file, a plain push stores only the URL, and any
            // other mode stores neither.
            if (GlobalManage.waitRecordingScreenType == erecording_screen_type.文件推流)
            {
                GlobalManage.pushUrl = push;
                GlobalManage.pushFile = file;
            }
            else if (GlobalManage.waitRecordingScreenType == erecording_screen_type.推流) { GlobalManage.pushUrl = push; }
            // When a download is running this returns before the server is started, so the push
            // URL is already set while the server may not be up yet.
            if (!isLoad)
            {
                intface.FinishProgress();
            }
        }
        #region 方法
        private static void DownloadWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is the tuple set in DownloadWork_DoWork: success flag, zip path and progress
            // interface.
            var t = (Tuple<bool, string, ReportProgressInterface>)e.Result;
            if (t.Item1)
            {
                // The server is only started after a successful unzip.
                RunNginx(GlobalManage.nginxPathFile);
            }
            t.Item3.CloseProgress();
            // Called whether or not the unzip succeeded, so the host is told the stream has
            // started in both cases.
            t.Item3.FinishProgress();
        }
        private static void DownloadWork_DoWork(object sender, DoWorkEventArgs e)
        {
            var arg = (Tuple<string, string, ReportProgressInterface>)e.Argument;
            // The package URL is requested from the server only when the zip is not cached; a
            // failed download reports false at once.
            if (!File.Exists(arg.Item2))
            {
                var body = new
                {
                    fileName = "rtmp_nginx.zip",
                    userId = GlobalManage.loginInfo.userId,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac
                };
                var result = NetRequest.ForJson<BaseReturnModel<package>, object>(body, GlobalManage.baseServerUrl + "/getPackage", RestSharp.Method.POST, null);
                if (result != null && result.Succeed && result.Data != null && !string.IsNullOrEmpty(result.Data.url))
                {
                    if (!GlobalManage.downloadFile(result.Data.url, arg.Item2, arg.Item3))
                    {
                        e.Result = Tuple.Create(false, arg.Item2, arg.Item3);
                        return;
                    }
                }
            }
            // When the request gives no URL, the zip is still missing, so File.OpenRead inside
            // UnZip throws, the exception is caught and the result is false.
            var rs = UnZip(arg.Item2, GlobalManage.nginxPath);
            e.Result = Tuple.Create(rs, arg.Item2, arg.Item3);
        }
        private static void RunNginx(string exePath)
        {
            // Returns early when any process named obsnginx is already running, so repeated starts
            // do not launch a second server.
            var ps = Process.GetProcesses();
            var pss = ps.Where(e => e.ProcessName == "obsnginx").ToList();
            if (pss.Count > 0) return;
            var p = new Process();
            p.StartInfo = new ProcessStartInfo();
            // The exe is launched through a hidden cmd.exe whose working directory is the exe's
            // folder, so the bare file name written to standard input resolves there.
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(exePath);
            //参数设置
            p.StartInfo.UseShellExecute = false; //是否使用系统外壳程序
            p.StartInfo.RedirectStandardInput = true; //是否重定向输入
            p.StartInfo.RedirectStandardOutput = true; //是否重定向输出
            p.StartInfo.RedirectStandardError = true; //是否重定向错误输出
            p.StartInfo.CreateNoWindow = true; //不显示dos命令行窗口
            p.Start();
            p.StandardInput.WriteLine(System.IO.Path.GetFileName(exePath));
        }
        /// <summary>
        /// Ends every running process named obsnginx, whoever started it.
        /// </summary>
        private void KillNginx()
        {
            var ps = Process.GetProcesses();
            var pss = ps.Where(e => e.ProcessName == "obsnginx").ToList();
            if (pss.Count > 0)
                foreach (var p in pss) { p.Kill(); }
        }
        /// <summary>
        /// Extracts every entry of the zip under folder, skipping entries that resolve outside it;
        /// returns false on any exception, and files written before the failure are left in place.
        /// </summary>
        public static bool UnZip(string zip, string folder)
        {
            var parent = System.IO.Path.GetDirectoryName(folder);
            if (!Directory.Exists(parent)) { Directory.CreateDirectory(parent); }
            try
            {
                // A trailing separator is added so the prefix test accepts only paths inside the
                // folder; without it "C:\zxnginx2\a" would match a root of "C:\zxnginx".
                var root = System.IO.Path.GetFullPath(folder);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    root += System.IO.Path.DirectorySeparatorChar;
                }
                using (var zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zip)))
                {
                    ICSharpCode.SharpZipLib.Zip.ZipEntry ent;
                    while ((ent = zipInputStream.GetNextEntry()) != null)
                    {
                        // An entry whose name ends in a separator has no file name and is treated
                        // as a directory entry in the else branch.
                        if (!string.IsNullOrEmpty(System.IO.Path.GetFileName(ent.Name)))
                        {
                            // For example "conf/nginx.conf" becomes folder\conf\nginx.conf, while
                            // "../x" resolves outside the folder and is skipped.
                            var unZipPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, ent.Name));
                            if (!unZipPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            var directory = System.IO.Path.GetDirectoryName(unZipPath);
                            if (!Directory.Exists(directory))
                            {
                                Directory.CreateDirectory(directory);
                            }
                            using (FileStream unZipFileStream = File.Create(unZipPath))
                            {
                                // Copies the entry in 2048-byte chunks until Read returns 0 at the
                                // end of the entry; File.Create overwrites an existing file.
                                int sourceBytes = 2048; byte[] data = new byte[2048];
                                while ((sourceBytes = zipInputStream.Read(data, 0, data.Length)) > 0)
                                {
                                    unZipFileStream.Write(data, 0, sourceBytes);
                                }
                            }
                        }
                        else
                        {
                            var unZipPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, ent.Name));
                            if (!unZipPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            // For a directory entry such as "conf/", the full path ends in a
                            // separator, so GetDirectoryName returns folder\conf itself.
                            unZipPath = System.IO.Path.GetDirectoryName(unZipPath);
                            if (!Directory.Exists(unZipPath))
                            {
                                Directory.CreateDirectory(unZipPath);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// Returns an empty string when the host has no addresses, and btnStart_Click then rejects
        /// the push for a missing URL.
        /// </summary>
        public static string GetRtmpAddress()
        {
            var rtmp = "";
            var iPHost = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            if (iPHost.AddressList.Length != 0)
            {
                var ip = iPHost.AddressList[iPHost.AddressList.Length - 1];
                rtmp = "rtmp://" + ip.ToString() + ":1935/hls/liveview";
            }
            return rtmp;
        }
        #endregion
        protected override void CloseView()
        {
            // While a push is marked active the close request is refused with a message, and
            // base.CloseView is not called.
            if (IsRecord)
            {
                Message.Show(Rs.GetValueByKey("Push_WorkingNotClose"), Rs.GetValueByKey("Msg_Title_Info"), MessageButton.Ok, false);
                return;
            }
            base.CloseView();
        }
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            var t = new OpenFileDialog();
            t.Filter = "All files (*.*)|*.*";
            var r = t.ShowDialog(); if (r == true) { VideoFilePath = t.FileName; }
        }
        /// <summary>
        /// Remote targets show their stored URL and key; local ones show the local RTMP address
        /// with an empty key. IsLivePlatform is set to reflect which case applies.
        /// </summary>
        private void LivePlatformChanged()
        {
            if (CurrentLivePlatform != null)
            {
                IsLivePlatform = !CurrentLivePlatform.IsLocal;
                if (IsLivePlatform) { PlayAddress = CurrentLivePlatform.Url; PlayKey = CurrentLivePlatform.Password; }
                else { PlayAddress = LocalStreamControl.GetRtmpAddress(); PlayKey = ""; }
            }
        }
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Only acts when the running recording is a file push, so a click in any other mode
            // leaves IsRecord set and the view cannot be closed.
            if (GlobalManage.recordingScreenType == erecording_screen_type.文件推流)
            {
                IsRecord = false;
                GlobalManage.recordManger.StopRecord();
                if (OnLiveStream != null) { OnLiveStream(false); }
                // Logs the elapsed time since GlobalManage.startTime as the push duration.
                GlobalManage.reportLog(ereport_log_type.文件推流, string.Format("时长 {0}", DateTime.Now - GlobalManage.startTime));
            }
        }
    }
   
}
