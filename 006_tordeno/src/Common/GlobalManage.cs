/*
 * Holds the program's shared state in static members and runs the main flows that use it: settings
 * in a local SQLite file, login and device identity, background calls to the record server, update
 * downloads and the start of a capture. ReadLoginInfo loads every config row into configs and the
 * formats into video_files_formats. The property getters, GetPushRate and Record then read those
 * lists from memory rather than from the database. Record combines them with currentAudioInput,
 * currentRecordType, recordingScreenType, regionRect and cameraList to choose one recordManger
 * call. UpdateLoginInfo, UpdateNewVersion, UpdateBackgroundData and reportLog each start a
 * BackgroundWorker, so their server calls and their writes to deviceInfo, configs, loginInfo and
 * allPushStreams run on a pool thread beside the caller.
 */
using TelvoVik;
using GarbeRel;
using LanleTro;
using Newtonsoft.Json;
using RecordManaged;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using tordeno.Common;
using tordeno.Common.Enum;
using tordeno.Model;

namespace tordeno.Common
{
    /// <summary>
    /// Every member is static, so all callers share one copy of the settings, the login state and
    /// the recorder. The background workers below write to the same fields that other callers read.
    /// </summary>
    public class GlobalManage
    {
        /// <summary>
        /// Directory the running program was loaded from, read once when the class is first used.
        /// </summary>
        public static string ApplicationBasePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Per-user roaming application data folder plus a miretra subfolder. CheckDbConfig and
        /// DownloadNewVersion_DoWork both download into a tmp folder beneath this same path, but
        /// they build that path again rather than reading this field.
        /// </summary>
        public static string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "miretra");

        public static string DefaultSystemLanguage = "zh-CN";

        /// <summary>
        /// Recording volume default shared by the microphone and the system sound.
        /// </summary>
        public static int DefaultMicrophoneAndVoice = 50; // 麦克风/系统声音默认音量

        #region 固定参数
        /// <summary>
        /// 服务器
        /// </summary>
        public static string apiUrl = "admin.screencast.example";
        /// <summary>
        /// Built once from apiUrl when the type is initialized, so assigning apiUrl later does not
        /// change it. Each server call in this class appends an action to it, such as /getPackage,
        /// /getUserInfo, /activate, /getPushStreamPlatform or /report_log.
        /// </summary>
        public static string baseServerUrl = "http://" + apiUrl + "/record/index";
        /// <summary>
        /// Mqtt
        /// </summary>
        public static string mqttServer = "admin.screencast.example";
        public static int mqttServerPort = 1897;
        public static string helpServerUrl = "http://www.screencast.example/news/about.htm?id=";

        /// <summary>
        /// 录像类
        /// </summary>
        public static RecordManger recordManger = new RecordManger();
        /// <summary>
        /// 录像工作目录
        /// </summary>
        public static string workPath { get; set; }
        /// <summary>
        /// 录像工具目录
        /// </summary>
        public static string nginxPath { get; set; }
        /// <summary>
        /// 录像工具执行地址
        /// </summary>
        public static string nginxPathFile { get; set; }

        /// <summary>
        /// 数据库工作目录
        /// </summary>
        public static string dbWorkPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// File name of the local settings database. It sits directly in the roaming application
        /// data folder (dbWorkPath), not under AppDataPath.
        /// </summary>
        public static string dbConfig = "zixiaocfg.db";
        /// <summary>
        /// Fixed at type initialization from dbWorkPath and dbConfig. Version=3 selects the SQLite
        /// 3 format in System.Data.SQLite connection strings, and each DataBase call in this class
        /// passes this string together with providerName.
        /// </summary>
        public static string dbConnectString = "Data Source = " + Path.Combine(dbWorkPath, dbConfig) + ";Version=3;";
        public static string providerName = "System.Data.SQLite";

        /// <summary>
        /// Stays at DateTime.MinValue until Record reaches the end of a start, where it is set to
        /// DateTime.Now.
        /// </summary>
        public static DateTime startTime = DateTime.MinValue;
        public static int restartRecordCount = 0;
        /// <summary>
        /// Target file of the next recording. Record makes a new name only while this is empty, so
        /// once it is set, each later Record call deletes that file and reuses the same path.
        /// </summary>
        public static string videoPath = "";
        /// <summary>
        /// Name part of videoPath; Record sets both together.
        /// </summary>
        public static string videoFile = "";
        public static string wechatLoginAppId = "YOUR_WECHAT_APP_ID";
        public static string qqLoginId = "YOUR_QQ_APP_ID";
        /// <summary>
        /// While this is 无, Record takes the calls without audio and never queries audio devices.
        /// </summary>
        public static eaudio_input currentAudioInput = eaudio_input.无;
        /// <summary>
        /// Chooses the Record branch: 全屏 passes zero bounds, 自定义区域 passes regionRect and 摄像头 uses
        /// cameraList.
        /// </summary>
        public static erecord_type currentRecordType = erecord_type.全屏;
        /// <summary>
        /// In Record, 录像 leads to the Record* calls that write to videoPath, and 推流 leads to the
        /// Push* calls that send to pushUrl. 推流 also applies the bitrate from GetPushRate.
        /// </summary>
        public static erecording_screen_type recordingScreenType = erecording_screen_type.录像;
        public static erecording_screen_type waitRecordingScreenType = erecording_screen_type.推流;
        /// <summary>
        /// Destination passed to every PushScreen and PushCamera call in Record.
        /// </summary>
        public static string pushUrl = string.Empty;
        public static string pushFile = string.Empty;
        /// <summary>
        /// Record uses only the first entry. An empty list makes a camera capture return a failure
        /// before the recorder is called.
        /// </summary>
        public static List<string> cameraList = new List<string>();
        /// <summary>
        /// In WPF, Rect.Empty has infinite X and Y and a negative infinite size, so this must hold
        /// a real rectangle before Record runs a 自定义区域 capture. Its X, Y, Width and Height are
        /// converted with ToInt and passed as the capture bounds.
        /// </summary>
        public static Rect regionRect = Rect.Empty;

        /// <summary>
        /// 显示工具条
        /// </summary>
        public static bool IsShowRectWindow
        {
            get
            {
                // Reads the in-memory configs list, not the database, so the result reflects the
                // last ReadLoginInfo. A missing key or a failed lookup gives false.
                var isShowRectWindow = config.GetValue(GlobalManage.configs, "record_show_toolbar");
                if (isShowRectWindow != null && isShowRectWindow.Succeed)
                {
                    return isShowRectWindow.Data.ToBool(false);
                }
                return false;
            }
        }

        /// <summary>
        /// 显示录像球
        /// </summary>
        public static bool IsShowBallWindow
        {
            get
            {
                // Same pattern for the show_floating_ball key. The result is false unless the
                // lookup succeeds; then it is whatever ToBool makes of the stored text, with false
                // as the fallback.
                var isShowBallWindow = config.GetValue(GlobalManage.configs, "show_floating_ball");
                if (isShowBallWindow != null && isShowBallWindow.Succeed)
                {
                    return isShowBallWindow.Data.ToBool(false);
                }
                return false;
            }
        }

        /// <summary>
        /// 登陆信息
        /// </summary>
        public static LoginInfo loginInfo = new LoginInfo();

        /// <summary>
        /// 配置信息
        /// </summary>
        public static List<config> configs = new List<config>();
        /// <summary>
        /// 推流信息
        /// </summary>
        public static List<push_streams> allPushStreams = new List<push_streams>();
        /// <summary>
        /// 非vip时，允许录像的时间,默认5分钟=5*60秒
        /// </summary>
        public static int notVipRecordTime = 300;

        /// <summary>
        /// A new GUID is made each time the class is initialized, so the value differs between runs
        /// of the program.
        /// </summary>
        public static string mqttClientId = Guid.NewGuid().ToString();

        /// <summary>
        /// Filled in by UpdateLoginWork_DoWork. Until that worker has run, CheckDbConfig,
        /// DownloadNewVersion_DoWork and ReportLogWorker_DoWork send whatever a new device_info
        /// holds for version and mac.
        /// </summary>
        public static device_info deviceInfo = new device_info();

        /// <summary>
        /// Captured when the type is initialized, which happens the first time any GlobalManage
        /// member is used.
        /// </summary>
        public static DateTime openTime = DateTime.Now;

        #endregion

        /// <summary>
        /// 登陆类型
        /// </summary>
        /// <returns></returns>
        public static euser_register_type LoginType
        {
            get
            {
                try
                {
                    // The stored RegisterType number is cast directly to the enum, so a number
                    // with no matching member still casts without error. Only an exception, such
                    // as one from a null loginInfo or user_info, falls through to 未知.
                    return (euser_register_type)GlobalManage.loginInfo.user_info.RegisterType;
                }
                catch (Exception)
                {
                    return euser_register_type.未知;
                }
            }
        }

        /// <summary>
        /// 是否Vip
        /// </summary>
        /// <returns></returns>
        public static bool IsVip
        {
            get
            {
                // Both date bounds are inclusive against the current local time. A user flagged as
                // VIP whose VipEndDate has passed, or whose VipStartDate is still ahead, counts as
                // not VIP, and any null along the chain also gives false.
                return loginInfo != null && loginInfo.user_info != null &&
                loginInfo.user_info.IsVip && loginInfo.user_info.VipEndDate >= DateTime.Now && loginInfo.user_info.VipStartDate <= DateTime.Now;
            }
        }

        /// <summary>
        /// Maps the stored video_level to a push bitrate value: 低 gives 3072, 正常 gives 5120 and 高
        /// gives 8192. A failed lookup, or a number that matches none of these, keeps the default
        /// 4096. Only Record calls this, and only in push mode.
        /// </summary>
        public static int GetPushRate()
        {
            var videoLevel = config.GetValue(configs, "video_level");
            int pushRate = 4096;
            if (videoLevel.Succeed)
            {
                if (videoLevel.Data.ToInt(0) == (int)evideo_level.低)
                {
                    pushRate = 3072;
                }
                else if (videoLevel.Data.ToInt(0) == (int)evideo_level.正常)
                {
                    pushRate = 5120;
                }
                else if (videoLevel.Data.ToInt(0) == (int)evideo_level.高)
                {
                    pushRate = 8192;
                }
            }
            return pushRate;
        }

        /// <summary>
        /// 获取指定节点的值
        /// </summary>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        public static string ReadConfig(string NodeName)
        {
            try
            {
                // The node name is embedded in the SQL text with every single quote doubled, which
                // is how SQLite escapes a quote inside a string literal. A null name is queried as
                // an empty name.
                var result = DataBase.GetData<config>("select * from config where name = '" + (NodeName ?? string.Empty).Replace("'", "''") + "'", GlobalManage.dbConnectString, GlobalManage.providerName);
                if (result.Succeed && result.Data != null)
                {
                    // Returns the value column of the row that GetData finds. A failed query, a
                    // missing row or an exception all give an empty string.
                    return result.Data.value;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 写入指定节点的值
        /// </summary>
        /// <param name="NodeName"></param>
        /// <param name="NodeValue"></param>
        public static bool WriteConfig(string NodeName, string NodeValue)
        {
            // Looks up the row the same way ReadConfig does. When no row is found, a new config
            // carrying the name is created, so this method both inserts and updates.
            var result = DataBase.GetData<config>("select * from config where name = '" + (NodeName ?? string.Empty).Replace("'", "''") + "'", GlobalManage.dbConnectString, GlobalManage.providerName);
            if (!result.Succeed || result.Data == null)
            {
                result.Data = new config { name = NodeName };
            }
            result.Data.value = NodeValue;
            // AddOrUpdate returns the row id, which is stored back on the object, and a positive
            // id counts as success. This method has no try/catch, unlike ReadConfig, so a database
            // exception reaches the caller.
            result.Data.id = result.Data.AddOrUpdate(result.Data);

            return result.Data.id > 0;
        }

        /// <summary>
        /// 检测数据库是否存在
        /// </summary>
        public static void CheckDbConfig()
        {
            string dbPath = Path.Combine(dbWorkPath, dbConfig);

            bool isDownload = false; //是否下载

            // Only a missing or zero-length settings database starts a fetch. An existing file
            // with content is left alone, whatever it contains.
            if (!File.Exists(dbPath))
            {
                isDownload = true;
            }
            else
            {
                FileInfo fi = new FileInfo(dbPath);
                if (fi.Length <= 0)
                {
                    isDownload = true;
                }
            }
            if (isDownload)
            {
                // Asks the server for the package by file name, together with the userId, version
                // and mac that loginInfo and deviceInfo hold at this moment.
                var json = new
                {
                    name = dbConfig,
                    userId = loginInfo.userId,
                    version = deviceInfo.version,
                    mac = deviceInfo.mac,
                };
                var result = NetRequest.ForJson<BaseReturnModel<package>, dynamic>(json, baseServerUrl + "/getPackage");
                if (result != null && result.Succeed && result.Data != null && !string.IsNullOrEmpty(result.Data.url))
                {
                    // Any exception from the file work, such as a locked database or a denied
                    // move, is swallowed here, so the caller learns nothing about the outcome.
                    try
                    {
                        // Downloads go to a tmp folder under the miretra data folder. They are
                        // moved over the real database only after their MD5 matches the md5 the
                        // server returned.
                        var savePath = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "miretra", "tmp" });
                        if (!Directory.Exists(savePath))
                        {
                            Directory.CreateDirectory(savePath);
                        }
                        savePath = Path.Combine(savePath, dbConfig);
                        BaseReturnModel<string> md5 = null;
                        // A copy left in tmp by an earlier run is checked first. The current
                        // database is deleted, a copy with a matching MD5 is then moved into place
                        // without downloading, and a copy that does not match is deleted so a
                        // fresh download follows. Because the database is deleted before this
                        // check, a download that then fails leaves no database until the next
                        // call.
                        if (File.Exists(savePath))
                        {
                            if (File.Exists(dbPath))
                            {
                                File.Delete(dbPath);
                            }
                            md5 = Cryption.GetFileMD5(savePath);
                            if (!md5.Succeed || md5.Data != result.Data.md5)
                            {
                                File.Delete(savePath);
                            }
                            else
                            {
                                File.Move(savePath, dbPath);
                                return;
                            }
                        }
                        // A failed download returns quietly. Any partial file stays in tmp, where
                        // the next call checks it by MD5.
                        if (!downloadFile(result.Data.url, savePath))
                        {
                            return;
                        }
                        md5 = Cryption.GetFileMD5(savePath);
                        if (md5.Data != result.Data.md5)
                        {
                            File.Delete(savePath);
                            return;
                        }
                        if (File.Exists(dbPath))
                        {
                            File.Delete(dbPath);
                        }
                        // This combined path is the same as dbPath, so the verified download takes
                        // the place of the deleted database.
                        File.Move(savePath, Path.Combine(dbWorkPath, dbConfig));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool downloadFile(string url, string filePath, ReportProgressInterface @interface = null)
        {
            try
            {
                // WebRequest.Create uses GET by default. GetResponse raises a WebException for an
                // error status, which the catch below turns into false.
                var request = WebRequest.Create(url) as HttpWebRequest;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    // ContentLength is -1 when the server sends no length. In that case only the
                    // final 100 is reported.
                    long totalBytes = response.ContentLength; //获取头部长度

                    int progress = 0; //进度

                    using (Stream stream = response.GetResponseStream())
                    {
                        // FileMode.Create truncates any existing file at filePath, so an earlier
                        // partial download is overwritten, not resumed.
                        using (FileStream fs = new FileStream(filePath, FileMode.Create))
                        {
                            // Reads in chunks of 51,200 bytes (50 × 1024).
                            byte[] bArr = new byte[1024 * 50];//50k
                            int length = stream.Read(bArr, 0, bArr.Length);
                            while (length > 0)
                            {
                                fs.Write(bArr, 0, length);
                                progress += length;
                                length = stream.Read(bArr, 0, bArr.Length);

                                // Progress is reported after each write as a percentage of the
                                // bytes written so far. For a 204,800-byte body, the four full
                                // chunks report 25, 50, 75 and 100.
                                if (totalBytes > 0)
                                {
                                    double percent = ((double)progress / totalBytes) * 100;
                                    {
                                        if (@interface != null)
                                        {
                                            @interface.ReportProgress(percent);
                                        }
                                    }
                                }
                            }
                            fs.Close();
                        }
                        stream.Close();
                    }
                }
                // The closing 100 is sent after the streams are closed, even when no length was
                // known.
                if (@interface != null)
                {
                    @interface.ReportProgress(100);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false and may leave a partial file at filePath.
                return false;
            }
        }

        /// <summary>
        /// 读取登陆信息
        /// </summary>
        public static bool ReadLoginInfo()
        {
            // Loads every config row in one query. On failure it returns false and leaves configs
            // and loginInfo as they were.
            var resultConfig = DataBase.GetDatas<config>("select * from config", dbConnectString, providerName);

            if (!resultConfig.Succeed || resultConfig.Data == null)
            {
                return false;
            }
            // configs is replaced with a new list, so the property getters, GetPushRate and Record
            // see the database as it was at this call.
            GlobalManage.configs = resultConfig.Data.ToList();
            var resultConfig_tmp = config.GetValue(resultConfig.Data, "username");
            GlobalManage.loginInfo.username = resultConfig_tmp.Data;

            resultConfig_tmp = config.GetValue(resultConfig.Data, "password");
            GlobalManage.loginInfo.password = resultConfig_tmp.Data;

            resultConfig_tmp = config.GetValue(resultConfig.Data, "user_title");
            GlobalManage.loginInfo.user_title = resultConfig_tmp.Data;

            resultConfig_tmp = config.GetValue(resultConfig.Data, "Folder");
            GlobalManage.loginInfo.Folder = resultConfig_tmp.Data;

            resultConfig_tmp = config.GetValue(resultConfig.Data, "Language");
            GlobalManage.loginInfo.Language = resultConfig_tmp.Data;

            resultConfig_tmp = config.GetValue(resultConfig.Data, "login_time");
            GlobalManage.loginInfo.login_time = resultConfig_tmp.Data.ToDateTime(false);

            resultConfig_tmp = config.GetValue(resultConfig.Data, "islogin");
            GlobalManage.loginInfo.islogin = resultConfig_tmp.Data.ToBool(false);

            resultConfig_tmp = config.GetValue(resultConfig.Data, "user_info");
            // user_info is replaced only when the stored JSON text is not empty; otherwise the
            // earlier object is kept. ClearLoginUserInfo stores {}, which parses to a user whose
            // properties keep their initial values.
            if (!string.IsNullOrEmpty(resultConfig_tmp.Data))
            {
                GlobalManage.loginInfo.user_info = JsonConvert.DeserializeObject<user>(resultConfig_tmp.Data);
            }
            //视频格式
            var tmpResult = DataBase.GetDatas<video_files_format>("select * from video_files_format", dbConnectString, providerName);
            // video_files_formats is replaced only when the query succeeds. Otherwise Record keeps
            // using the earlier array, which starts out empty.
            if (tmpResult.Succeed && tmpResult.Data != null)
            {
                video_files_formats = tmpResult.Data;
            }
            // Success depends only on the config query, so a failed format query still returns
            // true.
            return true;
        }

        /// <summary>
        /// Gathers the watermarks, quality level, file extension and output path, then makes at
        /// most one recordManger call, chosen by currentAudioInput, currentRecordType and
        /// recordingScreenType. It returns a failed BaseReturnModel when the old output file cannot
        /// be deleted or a needed camera, microphone or system audio device is missing.
        /// </summary>
        public static BaseReturnModel Record()
        {
            // 获取水印图片
            var imagePath = "";
            // Uses the image row marked selected = 1. A stored path whose file no longer exists
            // becomes empty, so a deleted image is not passed to the recorder.
            var imageSelected = DataBase.GetData<watermark_image>("select * from watermark_image where selected = 1", dbConnectString, providerName);
            if (imageSelected.Succeed && imageSelected.Data != null)
            {
                imagePath = File.Exists(imageSelected.Data.path) ? imageSelected.Data.path : string.Empty;
            }
            // 获取视频水印
            var videoWatermark = "";
            var videoTextWatermark = DataBase.GetData<watermark_text>("select * from watermark_text where selected = 1", dbConnectString, providerName);
            if (videoTextWatermark.Succeed && videoTextWatermark.Data != null)
            {
                videoWatermark = videoTextWatermark.Data.text;
            }

            // The fallback here is Low, while GetPushRate falls back to 4096, a value between its
            // 低 and 正常 rates.
            RecordManger.VideoLevel levelType = RecordManger.VideoLevel.Low;
            var level = config.GetValue(GlobalManage.configs, "video_level");
            if (level.Succeed)
            {
                if (level.Data.ToInt(0) == (int)evideo_level.低)
                {
                    levelType = RecordManger.VideoLevel.Low;
                }
                else if (level.Data.ToInt(0) == (int)evideo_level.正常)
                {
                    levelType = RecordManger.VideoLevel.Normal;
                }
                else if (level.Data.ToInt(0) == (int)evideo_level.高)
                {
                    levelType = RecordManger.VideoLevel.High;
                }
            }
            // Only push mode sets a bitrate. Every value GetPushRate can return is positive, so
            // the check always passes with the current mapping.
            if (recordingScreenType == erecording_screen_type.推流)
            {
                int pushRate = GetPushRate();
                if (pushRate > 0)
                {
                    recordManger.SetPushVideoRate(pushRate);
                }
            }

            string videoExtension = ".mp4"; 
            var ve = config.GetValue(GlobalManage.configs, "video_files_format"); 
            if (ve.Succeed)
            {
               // The video_files_format setting holds the id of a row in video_files_formats, and
               // that row's suffix replaces .mp4. An id with no row, an empty suffix or a format
               // list not yet loaded all keep .mp4.
               string ct = video_files_formats.Where(e => e.id == ve.Data.ToInt(0)).Select(e => e.suffix).FirstOrDefault();
                if (!string.IsNullOrEmpty(ct))
                {
                    videoExtension = ct;
                }
            }

            // A reused videoPath keeps the extension it was first given, even if the format
            // setting has changed since then.
            if (!string.IsNullOrEmpty(videoPath))
            {
                if (File.Exists(videoPath))
                {
                    try
                    {
                        // An existing file at videoPath is deleted first. If it cannot be removed,
                        // for example because another program holds it open, Record fails with
                        // Msg_RecordError before the recorder is touched.
                        File.Delete(videoPath);
                    }
                    catch (Exception)
                    {
                        return new BaseReturnModel(false, Properties.Rs.GetValueByKey("Msg_RecordError"));
                    }
                }
            }
            else
            {
                // A new name is the local time to the second plus the extension, placed under
                // workPath. workPath must already be set, because Path.Combine rejects null.
                videoFile = DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + videoExtension;
                videoPath = Path.Combine(GlobalManage.workPath, videoFile);
            }
            if (GlobalManage.currentAudioInput == eaudio_input.无)
            {
                if (GlobalManage.currentRecordType == erecord_type.全屏)
                {
                    if (recordingScreenType == erecording_screen_type.录像)
                    {
                        // Full-screen capture passes zero for x, y, width and height.
                        recordManger.RecordScreen(videoPath, levelType, videoWatermark, imagePath, 0, 0, 0, 0);
                    }
                    else if (recordingScreenType == erecording_screen_type.推流)
                    {
                        // Compared with the audio branches below, the false flag and the empty
                        // microphone name here give a push without audio.
                        recordManger.PushScreen(pushUrl, false, string.Empty, videoWatermark, imagePath, 0, 0, 0, 0);
                    }
                }
                else if (GlobalManage.currentRecordType == erecord_type.自定义区域)
                {
                    if (recordingScreenType == erecording_screen_type.录像)
                    {
                        recordManger.RecordScreen(videoPath, levelType, videoWatermark, imagePath, regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                    }
                    else if (recordingScreenType == erecording_screen_type.推流)
                    {
                        recordManger.PushScreen(pushUrl, false, string.Empty, videoWatermark, imagePath, regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                    }
                }
                else if (GlobalManage.currentRecordType == erecord_type.摄像头)
                {
                    // The camera check comes before the mode check, so recording and pushing fail
                    // the same way when there is no camera.
                    if (cameraList.Count <= 0)
                    {
                        return new BaseReturnModel(false, "您没有摄像头");
                    }
                    if (recordingScreenType == erecording_screen_type.录像)
                    {
                        // Only cameraList[0] is ever used; this method makes no camera choice.
                        recordManger.RecordCamera(videoPath, levelType, cameraList[0], videoWatermark, imagePath, 0, 0);
                    }
                    else if (recordingScreenType == erecording_screen_type.推流)
                    {
                        recordManger.PushCamera(pushUrl, false, cameraList[0], string.Empty, videoWatermark, imagePath, 0, 0, 0, 0);
                    }
                }
            }
            else
            {
                string microphone = "";
                string systemSound = "";
                // Each audio mode takes the first device of the needed AudioType from the
                // recorder's list. A missing device returns a failure message before any capture
                // starts.
                var devices = recordManger.GetAudioDevices();
                if (currentAudioInput == eaudio_input.仅系统声音)
                {
                    systemSound = devices.Where(e => e.audioType == RecordManger.AudioType.system).Select(e => e.audioName).FirstOrDefault();
                    if (string.IsNullOrEmpty(systemSound))
                    {
                        return new BaseReturnModel(false, "您没有系统声音");
                    }
                }
                else if (currentAudioInput == eaudio_input.仅麦克风)
                {
                    microphone = devices.Where(e => e.audioType == RecordManger.AudioType.mic).Select(e => e.audioName).FirstOrDefault();
                    if (string.IsNullOrEmpty(microphone))
                    {
                        return new BaseReturnModel(false, "您没有麦克风");
                    }
                }
                else if (currentAudioInput == eaudio_input.麦克风和系统声音)
                {
                    // The combined mode needs both kinds and reports a missing system audio device
                    // first.
                    systemSound = devices.Where(e => e.audioType == RecordManger.AudioType.system).Select(e => e.audioName).FirstOrDefault();
                    if (string.IsNullOrEmpty(systemSound))
                    {
                        return new BaseReturnModel(false, "您没有系统声音");
                    }
                    microphone = devices.Where(e => e.audioType == RecordManger.AudioType.mic).Select(e => e.audioName).FirstOrDefault();
                    if (string.IsNullOrEmpty(microphone))
                    {
                        return new BaseReturnModel(false, "您没有麦克风");
                    }
                }
                // From here the device names feed the capture call. When recording, combined audio
                // passes only the microphone name to the *AndMicSystemAudio call, and a single
                // source passes its one name as useAudio.
                if (currentRecordType == erecord_type.全屏)
                {
                    if (currentAudioInput == eaudio_input.麦克风和系统声音)
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            recordManger.RecordScreenAndMicSystemAudio(videoPath, levelType, microphone, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            // When pushing, the boolean is true whenever system audio is wanted,
                            // and the microphone name goes alongside it.
                            recordManger.PushScreen(pushUrl, true, microphone, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            string useAudio = string.Empty;
                            if (currentAudioInput == eaudio_input.仅系统声音)
                            {
                                useAudio = systemSound;
                            }
                            else if (currentAudioInput == eaudio_input.仅麦克风)
                            {
                                useAudio = microphone;
                            }
                            recordManger.RecordScreenAudio(videoPath, levelType, useAudio, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            // The comparison is true only for 仅系统声音, and microphone is still empty
                            // in that case, so system audio alone is pushed. 仅麦克风 gives false plus
                            // the microphone name.
                            recordManger.PushScreen(pushUrl, currentAudioInput == eaudio_input.仅系统声音, microphone, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                    }
                }
                else if (GlobalManage.currentRecordType == erecord_type.自定义区域)
                {
                    if (currentAudioInput == eaudio_input.麦克风和系统声音)
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            // Same choices as the full-screen block, with regionRect converted to
                            // whole numbers for the bounds.
                            recordManger.RecordScreenAndMicSystemAudio(videoPath, levelType, microphone, videoWatermark, imagePath, regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            recordManger.PushScreen(pushUrl, true, microphone, videoWatermark, imagePath, regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                        }
                    }
                    else
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            string useAudio = string.Empty;
                            if (currentAudioInput == eaudio_input.仅系统声音)
                            {
                                useAudio = systemSound;
                            }
                            else if (currentAudioInput == eaudio_input.仅麦克风)
                            {
                                useAudio = microphone;
                            }
                            recordManger.RecordScreenAudio(videoPath, levelType, useAudio, videoWatermark, imagePath
                                , regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            recordManger.PushScreen(pushUrl, currentAudioInput == eaudio_input.仅系统声音, microphone, videoWatermark, imagePath, regionRect.X.ToInt(), regionRect.Y.ToInt(), regionRect.Width.ToInt(), regionRect.Height.ToInt());
                        }
                    }
                }
                else if (GlobalManage.currentRecordType == erecord_type.摄像头)
                {
                    // Same camera check as the silent branch, made after the audio devices have
                    // already been checked.
                    if (cameraList.Count <= 0)
                    {
                        return new BaseReturnModel(false, "您没有摄像头");
                    }
                    if (currentAudioInput == eaudio_input.麦克风和系统声音)
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            recordManger.RecordCameraAndMicSystemAudio(videoPath, levelType, cameraList[0], microphone, videoWatermark, imagePath, 0, 0);
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            recordManger.PushCamera(pushUrl, true, cameraList[0], microphone, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        if (recordingScreenType == erecording_screen_type.录像)
                        {
                            string useAudio = string.Empty;
                            if (currentAudioInput == eaudio_input.仅系统声音)
                            {
                                useAudio = systemSound;
                            }
                            else if (currentAudioInput == eaudio_input.仅麦克风)
                            {
                                useAudio = microphone;
                            }
                            // Each camera recording variant passes 0, 0 as its last two arguments.
                            recordManger.RecordCameraAndAudio(videoPath, levelType, cameraList[0], useAudio, videoWatermark, imagePath, 0, 0);
                        }
                        else if (recordingScreenType == erecording_screen_type.推流)
                        {
                            // The microphone name is passed only for 仅麦克风. For 仅系统声音 the flag is
                            // true and the name is empty.
                            recordManger.PushCamera(pushUrl, currentAudioInput == eaudio_input.仅系统声音, cameraList[0], currentAudioInput == eaudio_input.仅麦克风 ? microphone : string.Empty, videoWatermark, imagePath, 0, 0, 0, 0);
                        }
                    }
                }
            }
            // Reached whenever no earlier check returned, including when recordingScreenType
            // matched neither 录像 nor 推流 and nothing was started.
            GlobalManage.startTime = DateTime.Now;
            return new BaseReturnModel(true, "开始录像");
        }

        /// <summary>
        /// RegisterType 1 returns the saved username, 2 and 3 return OpenId, and any other type
        /// returns an empty string. loginInfo.user_info must not be null here.
        /// </summary>
        public static string GetUserName()
        {
            if (GlobalManage.loginInfo.user_info.RegisterType == 1)
            {
                return GlobalManage.loginInfo.username;
            }
            if (GlobalManage.loginInfo.user_info.RegisterType == 2)
            {
                return GlobalManage.loginInfo.user_info.OpenId;
            }
            if (GlobalManage.loginInfo.user_info.RegisterType == 3)
            {
                return GlobalManage.loginInfo.user_info.OpenId;
            }
            return "";
        }

        /// <summary>
        /// 更新登陆信息
        /// </summary>
        public static void UpdateLoginInfo()
        {
            // Starts UpdateLoginWork_DoWork on a pool thread and returns at once. No completion
            // handler is attached, so the caller is not told when deviceInfo or loginInfo change.
            var loginBack = new BackgroundWorker();
            loginBack.DoWork += UpdateLoginWork_DoWork;
            loginBack.RunWorkerAsync();
        }

        /// <summary>
        /// Collects the CPU, network and operating system identity into deviceInfo, and resets the
        /// stored login when the identity hash changes. It then refreshes user_info from the server
        /// for a logged-in user and finally posts the device identity to /activate. Each hardware
        /// query has its own try/catch that reports the failure through reportLog and lets the rest
        /// continue.
        /// </summary>
        private static void UpdateLoginWork_DoWork(object sender, DoWorkEventArgs e2)
        {
            string processorId = "";
            var processorIds = new List<string>();
            try
            {
                // WMI query over all processors. processorId ends up as the last ID returned,
                // while processorIds keeps all of them.
                using (var searcher = new ManagementObjectSearcher("Select * From Win32_Processor"))
                {
                    if (searcher != null)
                    {
                        foreach (ManagementObject mo in searcher.Get())
                        {
                            processorId = mo["ProcessorId"].ToString().Trim();
                            processorIds.Add(processorId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure processorId becomes the error text, and that text is what feeds the
                // identity hash below.
                processorId = "获取失败";
                reportLog(ereport_log_type.程序报错, "获取CPU信息失败 " + ex.Message + " " + ex.StackTrace);
            }
            deviceInfo.cpu = processorId;
            deviceInfo.cpus = string.Join(",", processorIds);

            string mac = "";
            var macs = new List<string>();
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Counts only adapters that are up, whose description contains neither Virtual
                    // nor Pseudo, and whose name does not contain Pseudo. Contains is
                    // case-sensitive, so lowercase forms of these words pass.
                    if (adapter.OperationalStatus == OperationalStatus.Up
                        && !adapter.Description.Contains("Virtual")
                        && !adapter.Description.Contains("Pseudo")
                        && !adapter.Name.Contains("Pseudo")
                        )
                    {
                        // Adds a colon after every two hex characters and then drops the trailing
                        // one: 001122334455 becomes 00:11:22:33:44:55: and then 00:11:22:33:44:55.
                        // An empty physical address makes Remove(-1) throw, which ends the loop in
                        // the catch with the addresses collected so far.
                        var newMac = Regex.Replace(adapter.GetPhysicalAddress().ToString(), ".{2}", "$0:");
                        mac = newMac.Remove(newMac.Length - 1);
                        macs.Add(mac);
                    }
                }
            }
            catch (Exception ex)
            {
                mac = "获取失败";
                reportLog(ereport_log_type.程序报错, "获取mac失败 " + ex.Message + " " + ex.StackTrace);
            }
            // mac is taken from the list after the loop, so the first qualifying adapter wins. An
            // exception or no qualifying adapter gives an empty string.
            mac = macs.Count > 0 ? macs[0] : string.Empty;
            deviceInfo.mac = mac;
            deviceInfo.macs = string.Join(",", macs);

            try
            {
                ManagementObjectSearcher systemName = new ManagementObjectSearcher("root\\CIMV2", "SELECT Caption FROM Win32_OperatingSystem");
                // When several rows come back, the last Caption is kept.
                foreach (var process in systemName.Get())
                {
                    deviceInfo.operatingSystem = process["Caption"] as string;
                }
            }
            catch (Exception ex)
            {
                deviceInfo.operatingSystem = "获取操作系统失败";
                reportLog(ereport_log_type.程序报错, "获取操作系统失败 " + ex.Message + " " + ex.StackTrace);
            }
            //版本
            deviceInfo.version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // An MD5 of the last processor ID followed by the chosen MAC. When it differs from the
            // stored loginPwd, the new hash is saved and the stored login is cleared and read
            // again, so different hardware forces a new login.
            string tmp = Cryption.GetMD5(processorId + mac);
            var oldLoginPwd = config.GetValue(configs, "loginPwd");
            if (tmp != oldLoginPwd.Data)
            {
                config.SetValue("loginPwd", tmp, configs.Where(e => e.name == "loginPwd").FirstOrDefault());
                ClearLoginUserInfo();
                GlobalManage.ReadLoginInfo();
            }

            // Parses user_info again from configs instead of using loginInfo.user_info. It then
            // sends the stored type, the BindingUserId and the credentials to /getUserInfo.
            if (GlobalManage.loginInfo.islogin)
            {
                var oldUserInfo = JsonConvert.DeserializeObject<user>(config.GetValue(GlobalManage.configs, "user_info").Data);
                var old_login_type = oldUserInfo.RegisterType;
                int bindingUserId = oldUserInfo.BindingUserId;
                //第三方信息
                string openId = "";
                string accessToken = "";
                // Type 1 sends the saved username and password as openId and accessToken. Types 2
                // and 3 send OpenId with an empty accessToken, and any other type sends both
                // empty.
                if (old_login_type == 1)
                {
                    openId = config.GetValue(configs, "username").Data;
                    accessToken = config.GetValue(configs, "password").Data;
                }
                else if (old_login_type == 2 || old_login_type == 3)
                {
                    openId = oldUserInfo.OpenId;
                }
                var json = new
                {
                    bindingUserId = bindingUserId,
                    registerType = old_login_type,
                    openId = openId,
                    accessToken = accessToken,
                    version = deviceInfo.version,
                    mac = deviceInfo.mac
                };
                var result = NetRequest.ForJson<BaseReturnModel<user>, dynamic>(json, baseServerUrl + "/getUserInfo");
                // Only a successful reply replaces user_info, both in memory and in the settings,
                // and stamps update_login_time. A failed call keeps the old data.
                if (result != null && result.Succeed)
                {
                    config.SetValue("update_login_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    GlobalManage.loginInfo.user_info = result.Data;
                    config.SetValue("user_info", JsonConvert.SerializeObject(GlobalManage.loginInfo.user_info));
                }
            }

            // Sent whether or not a user is logged in. cpus goes as the list itself, not as the
            // comma-joined text stored in deviceInfo.cpus.
            var addResult = NetRequest.ForJson<BaseReturnModel<int>, dynamic>(new
            {
                mac = mac,
                cpu = processorId,
                cpus = processorIds,
                userId = loginInfo.userId,
                version = deviceInfo.version,
                operatingSystem = deviceInfo.operatingSystem
            }, baseServerUrl + "/activate");

        }

        public static void UpdateNewVersion()
        {
            // The update check runs on a pool thread. BackgroundWorker raises RunWorkerCompleted
            // through the synchronization context captured by RunWorkerAsync, which lets the
            // handler show a message box when this is started from the UI thread.
            var versionBack = new BackgroundWorker();
            versionBack.DoWork += DownloadNewVersion_DoWork;
            versionBack.RunWorkerAsync();
            versionBack.RunWorkerCompleted += DownloadNewVersion_RunWorkerCompleted;
        }

        /// <summary>
        /// Result stays null unless DoWork produced an installer that passed the MD5 check;
        /// otherwise it is a tuple of success flag, file path and release description. If the user
        /// confirms, the file is started and the process exits with code 0.
        /// </summary>
        private static void DownloadNewVersion_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                return;
            }
            var tmp = (Tuple<bool, string, string>)(e.Result);
            if (tmp != null && tmp.Item1)
            {
                if (File.Exists(tmp.Item2))
                {
                    // The description, when present, is added on its own line below the localized
                    // update message.
                    var msg = Properties.Rs.GetValueByKey("Update_Message");
                    if (!string.IsNullOrEmpty(tmp.Item3))
                    {
                        msg = msg + Environment.NewLine + tmp.Item3;
                    }

                    if (Message.Show(msg, Properties.Rs.GetValueByKey("Msg_Title_Info"), MessageButton.OkCancel))
                    {
                        System.Diagnostics.Process.Start(tmp.Item2);
                        Environment.Exit(0);
                    }
                }
            }
        }

        /// <summary>
        /// Asks /getNewVersiong for a newer release and, when a download url comes back, produces a
        /// local file checked against the given MD5. Leaving e2.Result null on any failure is how
        /// the completed handler knows to do nothing.
        /// </summary>
        private static void DownloadNewVersion_DoWork(object sender, DoWorkEventArgs e2)
        {
            var result = NetRequest.ForJson<BaseReturnModel<new_version>, dynamic>(new
            {
                userId = GlobalManage.loginInfo.userId,
                version = GlobalManage.deviceInfo.version,
                mac = GlobalManage.deviceInfo.mac
            }, baseServerUrl + "/getNewVersiong");
            if (result != null && result.Succeed && result.Data != null && !string.IsNullOrEmpty(result.Data.url))
            {
                var savePath = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "miretra", "tmp" });
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                // The file keeps the url's extension, taken from its last dot, and is named
                // norneno plus the version; for a url ending in .exe and version V, the name is
                // norneno + V + .exe. A url without any dot skips the update entirely.
                int lastDotIndex = result.Data.url.LastIndexOf(".");
                if (lastDotIndex >= 0)
                {
                    string suffix = result.Data.url.Substring(lastDotIndex);
                    savePath = Path.Combine(savePath, "norneno" + result.Data.version + suffix);
                    // An existing file is reused only when newVersionFile has been recorded. A
                    // matching MD5 returns it at once; a file that does not match is deleted,
                    // ignoring delete errors, and downloaded again.
                    if (!string.IsNullOrEmpty(config.GetValue(configs, "newVersionFile").Data))
                    {
                        if (File.Exists(savePath))
                        {
                            var tmpMd5 = Cryption.GetFileMD5(savePath);
                            if (tmpMd5.Data != result.Data.md5)
                            {
                                try
                                {
                                    File.Delete(savePath);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            else
                            {
                                e2.Result = Tuple.Create(true, savePath, result.Data.descript);
                                return;
                            }
                        }
                    }
                    // After a new download the MD5 is checked again. A mismatch deletes the file
                    // and leaves Result null; a match records the path in newVersionFile and
                    // returns it.
                    if (downloadFile(result.Data.url, savePath))
                    {
                        var tmpMd5 = Cryption.GetFileMD5(savePath);
                        if (tmpMd5.Data != result.Data.md5)
                        {
                            try
                            {
                                File.Delete(savePath);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        else
                        {
                            config.SetValue("newVersionFile", savePath, configs.Where(e => e.name == "newVersionFile").FirstOrDefault());
                            e2.Result = Tuple.Create(true, savePath, result.Data.descript);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 下载数据到本地
        /// </summary>
        public static void UpdateBackgroundData()
        {
            // Starts the push platform sync on a pool thread, with no completion handler.
            var dataBack = new BackgroundWorker();
            dataBack.DoWork += DownloadBackgroundData_DoWork;
            dataBack.RunWorkerAsync();
        }

        /// <summary>
        /// Loads the local push_streams into allPushStreams, then merges the server list into the
        /// database by id.
        /// </summary>
        private static void DownloadBackgroundData_DoWork(object sender, DoWorkEventArgs e2)
        {
            var oldPushStreams = DataBase.GetDatas<push_streams>("select * from push_streams", GlobalManage.dbConnectString, GlobalManage.providerName);

            // If the local query fails, allPushStreams keeps its earlier contents and every server
            // item is matched against those.
            if (oldPushStreams.Succeed && oldPushStreams.Data != null)
            {
                GlobalManage.allPushStreams = oldPushStreams.Data.ToList();
            }

            var result = NetRequest.ForJson<BaseReturnModel<List<push_streams>>, dynamic>(new
            {
                userId = GlobalManage.loginInfo.userId,
                version = GlobalManage.deviceInfo.version,
                mac = GlobalManage.deviceInfo.mac
            }, baseServerUrl + "/getPushStreamPlatform");
            // A failed server call leaves the local rows and allPushStreams as loaded above.
            if (result == null || !result.Succeed || result.Data == null)
            {
                return;
            }
            foreach (var item in result.Data)
            {
                bool isSave = false;
                var pushStream = GlobalManage.allPushStreams.Where(e => e.id == item.id).FirstOrDefault();
                if (pushStream != null)
                {
                    // An entry with a known id is saved only when updateDate differs. Only helpId
                    // and updateDate are copied from the server row; the entry's other fields stay
                    // as stored locally.
                    if (pushStream.updateDate != item.updateDate)
                    {
                        isSave = true;
                        pushStream.helpId = item.helpId;
                        pushStream.updateDate = item.updateDate;
                    }
                }
                else
                {
                    isSave = true;
                    // New entries are written to the database but not added to allPushStreams, so
                    // the list in memory gains them only on the next load.
                    pushStream = item;
                }
                if (isSave)
                {
                    // The id returned by AddOrUpdate is written back so the object matches its
                    // stored row.
                    pushStream.id = pushStream.AddOrUpdate(pushStream);
                }
            }
        }

        /// <summary>
        /// 设置登陆信息
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="loginTime"></param>
        /// <param name="updateLoginTime"></param>
        /// <param name="loginType"></param>
        /// <param name="userInfo"></param>
        public static void SetLoginUser(string username, string password, DateTime? loginTime, DateTime? updateLoginTime, euser_register_type loginType, user userInfo)
        {
            // Writes each login field through config.SetValue, passing the cached configs entry
            // with that name, or null when there is none. userInfo must not be null because its
            // Title is read.
            config.SetValue("islogin", "True", configs.Where(e => e.name == "islogin").FirstOrDefault());
            config.SetValue("user_title", userInfo.Title, configs.Where(e => e.name == "user_title").FirstOrDefault());
            if (loginTime.HasValue)
            {
                // Times are stored as yyyy-MM-dd HH:mm:ss text, the same format
                // UpdateLoginWork_DoWork uses for update_login_time. A null argument leaves the
                // stored time unchanged.
                config.SetValue("login_time", loginTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), configs.Where(e => e.name == "login_time").FirstOrDefault());
            }
            if (updateLoginTime.HasValue)
            {
                config.SetValue("update_login_time", updateLoginTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), configs.Where(e => e.name == "update_login_time").FirstOrDefault());
            }
            config.SetValue("user_info", JsonConvert.SerializeObject(userInfo), configs.Where(e => e.name == "user_info").FirstOrDefault());
            config.SetValue("username", username, configs.Where(e => e.name == "username").FirstOrDefault());
            config.SetValue("password", password, configs.Where(e => e.name == "password").FirstOrDefault());
        }

        /// <summary>
        /// 清空登陆信息
        /// </summary>
        public static void ClearLoginUserInfo()
        {
            // Blanks the login keys and stores {} for user_info, so later JSON reads still have an
            // object to parse.
            config.SetValue("islogin", "", configs.Where(e => e.name == "islogin").FirstOrDefault());
            config.SetValue("user_title", "", configs.Where(e => e.name == "user_title").FirstOrDefault());
            config.SetValue("login_time", "", configs.Where(e => e.name == "login_time").FirstOrDefault());
            config.SetValue("update_login_time", "", configs.Where(e => e.name == "update_login_time").FirstOrDefault());
            config.SetValue("user_info", "{}", configs.Where(e => e.name == "user_info").FirstOrDefault());
            // username and password are cleared only for RegisterType 2 and 3, so a type 1 login
            // keeps its saved credentials. loginInfo.user_info must not be null here.
            if (loginInfo.user_info.RegisterType == 2 || loginInfo.user_info.RegisterType == 3)
            {
                config.SetValue("username", "", configs.Where(e => e.name == "username").FirstOrDefault());
                config.SetValue("password", "", configs.Where(e => e.name == "password").FirstOrDefault());
            }
            // Reading again refreshes configs and loginInfo from the database, with user_info
            // replaced by the object parsed from {}.
            GlobalManage.ReadLoginInfo();
        }

        #region 上报日志
        /// <summary>
        /// 上报日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="text"></param>
        public static void reportLog(ereport_log_type type, string text = "")
        {
            // Fire and forget: the type and text reach the worker as a Tuple argument, and no
            // result or error comes back to the caller.
            var reportBack = new BackgroundWorker();
            reportBack.DoWork += ReportLogWorker_DoWork;
            reportBack.RunWorkerAsync(Tuple.Create(type, text));
        }

        /// <summary>
        /// Sends the log with the current device identity, and each identity field becomes empty
        /// text or 0 when deviceInfo is null. When UpdateLoginWork_DoWork calls this before it has
        /// filled deviceInfo, the fields carry whatever deviceInfo held before that worker ran.
        /// </summary>
        private static void ReportLogWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var tmp = (Tuple<ereport_log_type, string>)e.Argument;

            //版本/cpu信息
            var result = NetRequest.ForJson<BaseReturnModel<int>, dynamic>(new
            {
                type = tmp.Item1,
                text = tmp.Item2,
                mac = GlobalManage.deviceInfo == null ? string.Empty : GlobalManage.deviceInfo.mac,
                cpu = GlobalManage.deviceInfo == null ? string.Empty : GlobalManage.deviceInfo.cpu,
                userId = GlobalManage.deviceInfo == null ? 0 : GlobalManage.loginInfo.userId,
                version = GlobalManage.deviceInfo == null ? string.Empty : GlobalManage.deviceInfo.version,
                operatingSystem = GlobalManage.deviceInfo == null ? string.Empty : GlobalManage.deviceInfo.operatingSystem
            }, baseServerUrl + "/report_log");

        }
        #endregion

        /// <summary>
        /// 监控视频质量
        /// </summary>
        public static void WatchComputerPerformance()
        {

        }

        /// <summary>
        /// 视频格式
        /// </summary>
        public static video_files_format[] video_files_formats = new video_files_format[0];

    }
}
