/*
 * Wraps the native RecordManger.dll behind one managed class. The class records the screen or a
 * camera to a file, with optional audio, or pushes the screen, a camera or a file to a URL. Each
 * start method first normalizes its inputs: it rounds sizes, removes an old output file, checks
 * the directory and turns watermark text into a temporary JPEG. It then logs the call, starts the
 * native job and sets the shared isRecord, recordTag and recordFilePath. Only one job runs at a
 * time. Native state changes arrive through the callback registered in the constructor, which
 * forwards them to OnStatus and clears the shared state on stop or error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using AForge.Video;
using AForge.Video.DirectShow;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
namespace RecordManaged
{
    /// <summary>
    /// 录像管理类
    /// </summary>
    public class RecordManger
    {
        /// <summary>
        /// Set to true by GetCameraDevices when the DirectShow video list contains the
        /// screenCaptureName device.
        /// </summary>
        private bool is_screen_capture = false;
        /// <summary>
        /// DirectShow video source name that GetCameraDevices keeps out of the camera list; finding
        /// it triggers NavtiveSetScreenCapture(1).
        /// </summary>
        private String screenCaptureName = "screen-capture-recorder";
        /// <summary>
        /// DirectShow audio source name that GetAudioDevices shows to callers under the systemAudio
        /// display name; the audio record methods map that display name back to this value before
        /// calling native code.
        /// </summary>
        private String virtualAudioCaptureName = "virtual-audio-capturer";
        /// <summary>
        /// Set to true by GetAudioDevices when the virtual audio capture device is found.
        /// </summary>
        private bool is_virtual_audio = false;
        /// <summary>
        /// 录制标记
        /// </summary>
        private String recordTag = "";
        /// <summary>
        /// Tag of the last started job; it becomes an empty string after a stop or error callback,
        /// and it is null when a job was started without a tag.
        /// </summary>
        public String RecordTag { get { return recordTag; } }
        /// <summary>
        /// 录制文件路径
        /// </summary>
        private String recordFilePath = "";
        /// <summary>
        /// Output file of the last started record job; the push methods never change it.
        /// </summary>
        public String RecordFilePath { get { return recordFilePath; } }
        /// <summary>
        /// 音频设备类型
        /// </summary>
        public enum AudioType:int
        {
            /// <summary>
            /// 麦克
            /// </summary>
            mic,
            /// <summary>
            /// 系统声音
            /// </summary>
            system
        };
        /// <summary>
        /// 录制状态
        /// </summary>
        public delegate void onStatus(StatusType type, String tag, String filePath);

        /// <summary>
        /// Held in a field so the delegate stays reachable as long as native code keeps its
        /// function pointer; a delegate held only in a local could be garbage collected while
        /// native code still calls it.
        /// </summary>
        private _OnStatusCallback onRecordStatus;

        /// <summary>
        /// Raised from the native callback and from RecordStatus. The start methods also raise it
        /// directly for rejected starts: recording when a job is active, error_dir for a missing
        /// directory, and error for PushCamera without a camera.
        /// </summary>
        public event onStatus OnStatus;

        /// <summary>
        /// Raised by GetVideoThumbnail on its background task, once for each video whose thumbnail
        /// file appears in time.
        /// </summary>
        public event OnVideoThumbnail OnVideoThumbnailEvent;

        public delegate void OnVideoThumbnail(String videoPath, String thumbnailPath);

        /// <summary>
        /// Member order matters: the native callback's int status is cast straight to this enum, so
        /// 0 is started, 1 stoped, 2 recording, 3 error and 4 error_dir.
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            /// 已开始
            /// </summary>
            started,
            /// <summary>
            /// 已停止
            /// </summary>
            stoped,
            /// <summary>
            /// 正在录制
            /// </summary>
            recording,
            /// <summary>
            /// 错误
            /// </summary>
            error,
            /// <summary>
            /// 目录错误
            /// </summary>
            error_dir
        }
        /// <summary>
        /// Passed to native code as its int value, Low 0 through Push 3; the push methods always
        /// send Push.
        /// </summary>
        public enum VideoLevel
        {
            Low,
            Normal,
            High,
            Push
        }
        /// <summary>
        /// Guards against starting a second job. Each start method sets it after its native call,
        /// and StopRecord and stop or error callbacks clear it.
        /// </summary>
        private bool isRecord = false;
        /// <summary>
        /// 文本水印字体大小
        /// </summary>
        private double textWatermarkFontSize = 30;
        /// <summary>
        /// Font size in WPF device-independent units that TextWatermark uses when it renders the
        /// watermark text.
        /// </summary>
        public double TextWatermarkFontSize
        {
            get { return textWatermarkFontSize; }
            set { textWatermarkFontSize = value; }
        }
        /// <summary>
        /// 文本水印字体名称
        /// </summary>
        private string textWatermarkFontName = "Segoe UI";
        /// <summary>
        /// Font family name used to build the Typeface in TextWatermark; it is read at each start
        /// call, so a change applies to the next job.
        /// </summary>
        public String TextWatermarkFontName
        {
            get { return textWatermarkFontName; }
            set { textWatermarkFontName = value; }
        }
        /// <summary>
        /// 文本水印字体颜色
        /// </summary>
        private Brush textWatermarkColor = Brushes.Black;
        /// <summary>
        /// Brush that TextWatermark draws the watermark text with, over a white background.
        /// </summary>
        public Brush TextWatermarkColor
        {
            get { return textWatermarkColor; }
            set { textWatermarkColor = value; }
        }

        /// <summary>
        /// 系统声音
        /// </summary>

        private String systemAudio = "系统声音";

        /// <summary>
        /// Entry returned by GetAudioDevices; audioName is the value a caller later passes back as
        /// audioDeviceName.
        /// </summary>
        public class AudioItem
        {

            public AudioType audioType;

            public String audioName;
        }

        /// <summary>
        /// Cdecl signature of the native status callback; its status value is interpreted as
        /// StatusType.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void _OnStatusCallback(int status);

        /// <summary>
        /// The externs without an explicit calling convention use the DllImport default, Winapi.
        /// </summary>
        [DllImport("RecordManger.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int NavtiveRecordScreen(string filePath, int level, string textWatermark, string imageWatermark, int offsetX, int offsetY, int width, int height);
        [DllImport("RecordManger.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int NavtiveRecordScreenAndAudio(String filePath, int level, String audioDeviceName, string textWatermark, string imageWatermark, int offsetX, int offsetY, int width, int height);


        /// <summary>
        /// Stops the current native job; StopRecord calls it.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveStop();

        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRecordCamera(String filePath, int level, String cameraDeviceName, string textWatermark, string imageWatermark, int width, int height);
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRecordCameraAndAudio(String filePath, int level, String cameraDeviceName, String audioDeviceName, string textWatermark, string imageWatermark, int width, int height);
        [DllImport("RecordManger.dll")]
        private static extern int Pause();
        [DllImport("RecordManger.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void NavtiveSetStatus([MarshalAs(UnmanagedType.FunctionPtr)] _OnStatusCallback onSucceedCallback);

        /// <summary>
        /// Returns 1 while the native side is recording, as GetRecordStatus interprets it.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRecordStatus();
        /// <summary>
        /// Called with 1 by GetCameraDevices when the screen capture source is present.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveSetScreenCapture(int type);
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveSetVideoRate(int bitrate);

        /// <summary>
        /// Has no return value; GetVideoThumbnail polls for the thumbnail file afterwards to learn
        /// whether it was written.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern void NavtiveVideoThumbnail(String videoPath, String thumbnailPath);

        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRecordScreenAndMicAndSystemAudio(String filePath, int level, String audioDeviceName, string textWatermark, string imageWatermark, int offsetX, int offsetY, int width, int height);

        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRecordCameraAndMicAndSystemAudio(String filePath, int level, String cameraDeviceName, String audioDeviceName, string textWatermark, string imageWatermark, int width, int height);

        /// <summary>
        /// isSystemAudio is sent as 0 or 1, converted from a Boolean by Convert.ToInt32.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern int NavtivePushScreen(String url,int level,int isSystemAudio, String audioDeviceName,string textwatermark, string imagewatermark, int offsetX, int offsetY, int width, int height);
        [DllImport("RecordManger.dll")]
        private static extern int NavtivePushCamera(String url,int level,int isSystemAudio, String cameraDeviceName, String audioDeviceName, string textwatermark, string imagewatermark, int offsetX, int offsetY, int width, int height);
        [DllImport("RecordManger.dll")]
        private static extern int NavtivePushFile(String file, int level, string textwatermark, string imagewatermark, String url);
        /// <summary>
        /// Called in the constructor after the status callback is registered; NavtiveRelease is
        /// called from the finalizer.
        /// </summary>
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveInit();
        [DllImport("RecordManger.dll")]
        private static extern int NavtiveRelease();

        /// <summary>
        /// Path of the most recent temporary watermark JPEG from TextWatermark. The stoped callback
        /// deletes this file, and each new TextWatermark call overwrites the field with a new path.
        /// </summary>
        private String outputFile = "";

        /// <summary>
        /// Loads inputFile, draws text at position on top of it, and saves the result to outputFile
        /// at the source pixel size and DPI. The outputFile parameter hides the field of the same
        /// name. The encoder is chosen by extension and only .jpg is handled; for any other
        /// extension nothing is written and no error is raised.
        /// </summary>
        private void WriteTextToImage(string inputFile, string outputFile, FormattedText text, Point position)
        {
            var image = new BitmapImage(new Uri(inputFile));
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(image, new Rect(0, 0, image.PixelWidth, image.PixelHeight));

                drawingContext.DrawText(text, position);

            }

            // Create a render bitmap and push the surface to render to it.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, PixelFormats.Default);
            renderBitmap.Render(drawingVisual);
            BitmapEncoder encoder = null;
            // The comparison is case sensitive, so an extension of ".JPG" does not match and the
            // image is not saved.
            switch (Path.GetExtension(outputFile))
            {
                case ".jpg":
                    encoder = new JpegBitmapEncoder();
                    break;
            }

            if (encoder != null)
            {
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                using (FileStream file = new FileStream(outputFile, FileMode.Create))
                {
                    encoder.Save(file);
                }
            }
        }

        /// <summary>
        /// Builds the status callback, hands it to native code, then initializes the library, so
        /// the callback is in place before NavtiveInit runs.
        /// </summary>
        public RecordManger()
        {
            onRecordStatus = (int status) =>
            {
                // Every status value is written to the console before any handler runs.
                System.Console.WriteLine("onStatus：-------------------------------------------------------------------------------- " + status);
                if (OnStatus != null)
                {
                    // Handlers see the tag and path of the recording that just changed state,
                    // because the fields are cleared only after this call.
                    OnStatus((StatusType)status, recordTag, recordFilePath);
                }
                // State is reset whether or not a handler is attached to OnStatus.
                switch ((StatusType)status)
                {
                    // A normal stop clears the job state and removes the temporary text watermark
                    // JPEG that TextWatermark created.
                    case StatusType.stoped:
                        isRecord = false;
                        recordTag = "";
                        recordFilePath = "";
                        if (File.Exists(outputFile))
                        {
                            File.Delete(outputFile);
                        }
                        break;
                    // Error states clear the job state but leave the temporary watermark file in
                    // place; the next TextWatermark call replaces outputFile with a new path.
                    case StatusType.error:
                        isRecord = false;
                        recordTag = "";
                        recordFilePath = "";
                        break;
                    case StatusType.error_dir:
                        isRecord = false;
                        recordTag = "";
                        recordFilePath = "";
                        break;
                    case StatusType.started:
                        Task task = new Task(delegate
                        {
                        });
                        task.Start();
                        break;
                }
            };

            NavtiveSetStatus(onRecordStatus);
            NavtiveInit();

        }

        /// <summary>
        /// The finalizer releases the native library when the instance is collected; NavtiveRelease
        /// is not called anywhere else in this class.
        /// </summary>
        ~RecordManger()
        {
            NavtiveRelease();
        }

        /// <summary>
        /// Blocking watchdog: while isRecord is true it checks every two seconds whether any
        /// running process name contains "RecordThread". When none does, it stops the native job
        /// and raises stoped itself. It returns at once if no job is active; otherwise it blocks
        /// the calling thread for the life of the job, so calling it from a UI thread freezes that
        /// thread.
        /// </summary>
        public void RecordStatus()
        {
            while (isRecord)
            {
                Thread.Sleep(2000);
                Boolean isRecording = false;
                // The process list is fetched fresh on each pass, so a process that ends between
                // passes is noticed at the next check, two seconds later.
                var process = System.Diagnostics.Process.GetProcesses();
                foreach (var item in process)
                {
                    if (item.ProcessName.Contains("RecordThread"))
                    {
                        isRecording = true;
                        break;
                    }
                }
                if (!isRecording)
                {
                    // StopRecord clears isRecord, which also ends the while loop. recordTag and
                    // recordFilePath still hold the job's values when OnStatus fires below, unless
                    // a native stoped callback has already cleared them.
                    StopRecord();
                    if (OnStatus != null)
                    {
                        OnStatus(StatusType.stoped, recordTag, recordFilePath);
                    }
                    return;
                }

            }
        }
        /// <summary>
        /// 录制屏幕
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="level"></param>
        /// <param name="textWatermark"></param>
        /// <param name="imageWatermark"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="tag">标记录制过程，用于数据库索引</param>
        public void RecordScreen(string filePath, VideoLevel level, string textWatermark = null, string imageWatermark = null, int offsetX = 0, int offsetY = 0, int width = 0, int height = 0, String tag = null)
        {
            // Rounds odd dimensions up to the next even number, so a 1279x719 area becomes
            // 1280x720; 0 stays 0 and is passed on unchanged.
            if (width % 2 != 0)
            {
                width = width + 1;
            }
            if (height % 2 != 0)
            {
                height = height + 1;
            }
            // Only one job runs at a time: a start request while isRecord is set reports recording
            // with the running job's tag and path and changes nothing.
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            // A stale file at filePath is removed before recording starts, so the new job never
            // mixes with an old recording.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // Path.GetDirectoryName returns null for a root path and Directory.Exists(null) is
            // false, so such a path is also reported as error_dir. A missing directory is not
            // created here.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            // Null or empty watermark text becomes null. Otherwise the text is rendered to a
            // temporary JPEG and that file's path is passed to native code in place of the text.
            // If rendering left no file, null is passed and recording goes ahead without a text
            // watermark.
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            // An image watermark is passed only if its file exists; a missing file drops the
            // watermark instead of failing the start.
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
           
            // Logged after normalization, so the log shows the JPEG path rather than the original
            // watermark text.
            writeLog(String.Format("RecordScreen:filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},offsetX:{4},offsetY:{5},width:{6},height:{7}",filePath,level,textWatermark,imageWatermark,offsetX,offsetY,width,height));
            // The native return value is not checked. The job counts as running as soon as the
            // call returns, and only a stop or error callback or StopRecord clears it.
            NavtiveRecordScreen(filePath, (int)level, textWatermark, imageWatermark, offsetX, offsetY, width, height);
            // Tag and path are stored after the native call, so a started callback fired during
            // NavtiveRecordScreen would still see the previous values.
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
        }
        /// <summary>
        /// 录屏&&扬声器
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="videoLevel"></param>
        /// <param name="audioDeviceName"></param>
        /// <param name="textWatermark"></param>
        /// <param name="imageWatermark"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="tag">录制标记，默认为空</param>
        public void RecordScreenAudio(string filePath, VideoLevel videoLevel, String audioDeviceName, string textWatermark = null, string imageWatermark = null, int offsetX = 0, int offsetY = 0, int width = 0, int height = 0, String tag = null)
        {
            if (width % 2 != 0)
            {
                width = width + 1;
            }
            if (height % 2 != 0)
            {
                height = height + 1;
            }
            // Logs the adjusted size and offset before the busy check, so rejected starts are
            // logged too.
            writeLog(String.Format("-----------------------{0},{1},{2},{3}", width, height, offsetX, offsetY));
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            // The systemAudio display name from GetAudioDevices is mapped back to the DirectShow
            // device name; a null audioDeviceName throws NullReferenceException here.
            if (audioDeviceName.Equals(systemAudio))
            {
                audioDeviceName = virtualAudioCaptureName;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // Unlike RecordScreen, this method creates a missing directory, yet it still reports
            // error_dir and returns without recording; a repeat call with the same path then gets
            // past this check.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
            
            writeLog(String.Format("RecordScreenAudio :filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},offsetX:{4},offsetY:{5},width:{6},height:{7},audioDeviceName:{8}", filePath, videoLevel, textWatermark, imageWatermark, offsetX, offsetY, width, height, audioDeviceName));
            // Sends the mapped device name and the normalized watermark paths; the remaining steps
            // match RecordScreen.
            NavtiveRecordScreenAndAudio(filePath, (int)videoLevel, audioDeviceName, textWatermark, imageWatermark, offsetX, offsetY, width, height);
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
            



        }

        /// <summary>
        /// Same flow as RecordScreenAudio, including creating a missing directory while still
        /// reporting error_dir, but it starts the job through
        /// NavtiveRecordScreenAndMicAndSystemAudio.
        /// </summary>
        public void RecordScreenAndMicSystemAudio(string filePath, VideoLevel videoLevel, String audioDeviceName, string textWatermark = null, string imageWatermark = null, int offsetX = 0, int offsetY = 0, int width = 0, int height = 0, String tag = null)
        {
            if (width % 2 != 0)
            {
                width = width + 1;
            }
            if (height % 2 != 0)
            {
                height = height + 1;
            }
            writeLog(String.Format("-----------------------{0},{1},{2},{3}", width, height, offsetX, offsetY));
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            // Maps the systemAudio display name the same way as RecordScreenAudio; a null name
            // throws here.
            if (audioDeviceName.Equals(systemAudio))
            {
                audioDeviceName = virtualAudioCaptureName;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
            
            writeLog(String.Format("RecordScreenAndMicSystemAudio:filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},offsetX:{4},offsetY:{5},width:{6},height:{7},audioDeviceName:{8}", filePath, videoLevel, textWatermark, imageWatermark, offsetX, offsetY, width, height, audioDeviceName));
            NavtiveRecordScreenAndMicAndSystemAudio(filePath, (int)videoLevel, audioDeviceName, textWatermark, imageWatermark, offsetX, offsetY, width, height);
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
        }

        //写文本到日志文件
        public static void writeLog(string line)
        {
            try
            {

                //获取当前线程的ID  
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

                //获取当前年月日  
                DateTime now = System.DateTime.Now;
                string sFileName = String.Format("{0}.txt", now.ToString("yyyy-MM-dd"));
                // now is already local time, so ToLocalTime leaves it unchanged.
                string logLine = String.Format("{0}:{1}:thread-{2}", now.ToLocalTime().ToString(), line, threadId);
                String myDocPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\";
                using (var sw = new StreamWriter(myDocPath + sFileName, true))
                {
                    sw.WriteLine(logLine);
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// 获取录像状态
        /// </summary>
        /// <returns></returns>
        public StatusType GetRecordStatus()
        {
            StatusType status = StatusType.stoped;
            int nativeStatus = NavtiveRecordStatus();
            if (nativeStatus == 1)
            {
                status = StatusType.recording;
            }
            return status;

        }
        /// <summary>
        /// 获取音频设备
        /// </summary>
        /// <returns></returns>
        public List<AudioItem> GetAudioDevices()
        {
            List<AudioItem> list = new List<AudioItem>();
            FilterInfoCollection filterInfoCollection = new FilterInfoCollection(FilterCategory.AudioInputDevice);
            foreach (FilterInfo each in filterInfoCollection)
            {
                if (each != null)
                {
                    if (each.Name.Equals(virtualAudioCaptureName))
                    {
                        AudioItem item = new AudioItem();
                        item.audioType = AudioType.system;
                        item.audioName = systemAudio;
                        is_virtual_audio = true;
                        list.Add(item);
                    }
                    else
                    {
                        AudioItem item = new AudioItem();
                        item.audioType = AudioType.mic;
                        item.audioName = each.Name;
                        list.Add(item);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 获取摄像头设备名称
        /// </summary>
        /// <returns></returns>
        public List<String> GetCameraDevices()
        {
            List<String> list = new List<string>();
            FilterInfoCollection filterInfoCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            foreach (FilterInfo each in filterInfoCollection)
            {
                if (each != null)
                {
                    if (each.Name.Equals(screenCaptureName))
                    {
                        is_screen_capture = true;
                        NavtiveSetScreenCapture(1);
                    }
                    else
                    {
                        list.Add(each.Name);
                    }
                }
            }

            return list;
        }
        /// <summary>
        /// 停止录像
        /// </summary>
        /// <returns></returns>
        public int StopRecord()
        {
            isRecord = false;
           return NavtiveStop();
        }

        /// <summary>
        /// 文本水印
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string TextWatermark(String text)
        {
            outputFile = System.IO.Path.GetTempPath() + System.DateTime.Now.Ticks.ToString() + ".jpg";

            // Palette for the 1-bit background bitmap: the zeroed pixel array below selects entry
            // 0, so the background is white.
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
            colors.Add(System.Windows.Media.Colors.White);
            colors.Add(System.Windows.Media.Colors.White);
            colors.Add(System.Windows.Media.Colors.White);
            BitmapPalette myPalette = new BitmapPalette(colors);
            JpegBitmapEncoder encoder = null;
            FormattedText formattedText = new FormattedText(
                    text,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(textWatermarkFontName),
                    textWatermarkFontSize,
                    textWatermarkColor);
            // Size comes from the measured text. Each side is truncated to an int, then rounded up
            // to a multiple of 8. Example: a width of 203.4 truncates to 203 with remainder 3, so
            // it becomes 203/8*8+8 = 208; a height of 40 has remainder 0 and stays 40.
            Size size = new Size(formattedText.Width, formattedText.Height);
            int width = (int)size.Width;
            int remainder = width % 8;
            if (remainder > 0)
            {
                width = width / 8 * 8 + 8;
            }
            int height = (int)size.Height;
            remainder = height % 8;
            if (remainder > 0)
            {
                height = height / 8 * 8 + 8;
            }
            // Indexed1 packs 8 pixels per byte, so a width that is a multiple of 8 gives a
            // whole-byte stride; 208 pixels make 26 bytes per row, and 40 rows make a 1040-byte
            // buffer.
            int stride = width / 8;
            Byte[] pixels = new Byte[height * stride];
            BitmapSource bmp = BitmapSource.Create(width, height, 96, 96, PixelFormats.Indexed1, myPalette, pixels, stride);
            // 绘制本文
            Point position = new Point(0, 0);
            // The text is drawn at the top-left corner over the white background and rendered into
            // a bitmap of the same size and DPI before JPEG encoding.
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(bmp, new Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
                drawingContext.DrawText(formattedText, position);
            }
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(bmp.PixelWidth, bmp.PixelHeight, bmp.DpiX, bmp.DpiY, PixelFormats.Default);
            renderBitmap.Render(drawingVisual);

            // outputFile always ends in .jpg here, so the JPEG encoder is always chosen, at full
            // quality.
            switch (Path.GetExtension(outputFile))
            {
                case ".jpg":
                    encoder = new JpegBitmapEncoder();
                    encoder.QualityLevel = 100;
                    break;

            }
            if (encoder != null)
            {
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (FileStream file = new FileStream(outputFile, FileMode.Create))
                {
                    encoder.Save(file);
                }
            }
            // An empty return tells callers that no watermark file exists, and they then pass null
            // to native code.
            if (!File.Exists(outputFile))
            {
                outputFile = "";
            }
            return outputFile;
        }
        /// <summary>
        /// 录制摄像头
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="videoLevel"></param>
        /// <param name="cameraDeviceName"></param>
        /// <param name="textWatermark"></param>
        /// <param name="imageWatermark"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="tag"></param>
        public void RecordCamera(string filePath, VideoLevel videoLevel, string cameraDeviceName, string textWatermark, String imageWatermark, int width = 0, int height = 0, String tag = null)
        {
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (width == 0)
            {
                width = 1280;
                height = 720;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
         
            writeLog(String.Format("RecordCamera:filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},width:{4},height:{5},cameraDeviceName:{6}", filePath, videoLevel, textWatermark, imageWatermark, width, height, cameraDeviceName));
            NavtiveRecordCamera(filePath, (int)videoLevel, cameraDeviceName, textWatermark, imageWatermark, width, height);
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
        }
        /// <summary>
        /// 获取视频的截图
        /// </summary>
        /// <param name="videos"></param>
        public void GetVideoThumbnail(List<String> videos, String thumbnailDir)
        {
            Task task = new Task(delegate
            {
                if (!Directory.Exists(thumbnailDir))
                {
                    Directory.CreateDirectory(thumbnailDir);
                }
                foreach (String file in videos)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            // For example, C:\v\a.mp4 with thumbnailDir C:\t gives C:\t\a.jpg, so
                            // two videos with the same file name in different folders map to the
                            // same thumbnail.
                            var thumbnailPath = Path.Combine(thumbnailDir, Path.GetFileNameWithoutExtension(file)) + ".jpg";
                            if (File.Exists(thumbnailPath))
                            {
                                File.Delete(thumbnailPath);
                            }
                            NavtiveVideoThumbnail(file, thumbnailPath);
                            for (int i = 0; i < 2; i++)
                            {
                                Thread.Sleep(2000);
                                if (File.Exists(thumbnailPath))
                                {
                                    if (OnVideoThumbnailEvent != null)
                                    {
                                        OnVideoThumbnailEvent(file, thumbnailPath);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            });
            task.Start();
        }
        /// <summary>
        /// 获取视频时长
        /// </summary>
        /// <param name="videoPath"></param>
        public String GetVideoDuration(String videoPath)
        {
            String duration = "";
            var shell = new Shell32.Shell();
            var folderPath = videoPath.Substring(0, videoPath.LastIndexOf("\\"));
            var folder = shell.NameSpace(folderPath);
            var file = folder.ParseName(Path.GetFileName(videoPath));
            if (Environment.OSVersion.Version.Major >= 6)
            {
                duration = (folder.GetDetailsOf(file, 27));
            }
            else
            {
                duration = (folder.GetDetailsOf(file, 21));
            }
            return duration;

        }
        /// <summary>
        /// 录制摄像头+扬声器
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="videoLevel"></param>
        /// <param name="cameraDeviceName"></param>
        /// <param name="audioDeviceName"></param>
        /// <param name="textWatermark"></param>
        /// <param name="imageWatermark"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="tag"></param>
        public void RecordCameraAndAudio(string filePath, VideoLevel videoLevel, string cameraDeviceName, string audioDeviceName, string textWatermark, String imageWatermark, int width = 0, int height = 0, String tag = null)
        {
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (audioDeviceName.Equals(systemAudio))
            {
                audioDeviceName = virtualAudioCaptureName;
            }
            if (width == 0)
            {
                width = 1280;
                height = 720;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
           
            writeLog(String.Format("RecordCameraAndAudio:filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},width:{4},height:{5},cameraDeviceName:{6},audioDeviceName:{7}", filePath, videoLevel, textWatermark, imageWatermark, width, height, cameraDeviceName, audioDeviceName));
            NavtiveRecordCameraAndAudio(filePath, (int)videoLevel, cameraDeviceName, audioDeviceName, textWatermark, imageWatermark, width, height);
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
        }

        /// <summary>
        /// Has the same checks and defaults as RecordCameraAndAudio; only the native entry point
        /// differs.
        /// </summary>
        public void RecordCameraAndMicSystemAudio(string filePath, VideoLevel videoLevel, string cameraDeviceName, string audioDeviceName, string textWatermark, String imageWatermark, int width = 0, int height = 0, String tag = null)
        {
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (audioDeviceName.Equals(systemAudio))
            {
                audioDeviceName = virtualAudioCaptureName;
            }
            if (width == 0)
            {
                width = 1280;
                height = 720;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error_dir, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }

            writeLog(String.Format("RecordCameraAndMicSystemAudio:filePath:{0},level:{1},textWatermark:{2},imageWatermark:{3},width:{4},height:{5},cameraDeviceName:{6},audioDeviceName:{7}", filePath, videoLevel, textWatermark, imageWatermark, width, height, cameraDeviceName, audioDeviceName));
            NavtiveRecordCameraAndMicAndSystemAudio(filePath, (int)videoLevel, cameraDeviceName, audioDeviceName, textWatermark, imageWatermark, width, height);
            recordTag = tag;
            recordFilePath = filePath;
            isRecord = true;
        }

        /// <summary>
        /// For each of two capture DLLs in the application base directory, passes the DLL to
        /// Cmd.Instance.Regsvr32 if the file exists; a missing file is skipped.
        /// </summary>
        private void RegisterCaptureDlls()
        {
            String dllPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "screen-capture-recorder-x64.dll";
            if (File.Exists(dllPath))
            {
                Boolean registered = Cmd.Instance.IsRegistered("4EA6930A-2C8A-4AE6-A561-56E4B5044439");
                Cmd.Instance.Regsvr32(dllPath);
            }
            dllPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "audio_sniffer-x64.dll";
            if (File.Exists(dllPath))
            {
                Cmd.Instance.Regsvr32(dllPath);
            }
        }

        /// <summary>
        /// Pushes the screen to url instead of writing a file. It skips the file and directory
        /// checks and always uses VideoLevel.Push. recordFilePath is left unchanged, so status
        /// events during a push carry whatever path was last stored, which is empty after a stop or
        /// error callback.
        /// </summary>
        public void PushScreen(string url,Boolean isSystemAudio,String audioDeviceName, string textWatermark = null, string imageWatermark = null, int offsetX = 0, int offsetY = 0, int width = 0, int height = 0, String tag = null)
        {
            if (width % 2 != 0)
            {
                width = width + 1;
            }
            if (height % 2 != 0)
            {
                height = height + 1;
            }
            writeLog(String.Format("-----------------------{0},{1},{2},{3}", width, height, offsetX, offsetY));
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
            writeLog(String.Format("PushScreen:url:{0},level:{1},textWatermark:{2},imageWatermark:{3},width:{4},height:{5},isSystemAudio:{6},audioDeviceName:{7},offsetX:{8},offsetY:{9}", url, VideoLevel.Push, textWatermark, imageWatermark, width, height, isSystemAudio,audioDeviceName, offsetX,offsetY));
            NavtivePushScreen(url, (int)VideoLevel.Push,Convert.ToInt32(isSystemAudio),audioDeviceName, textWatermark, imageWatermark, offsetX, offsetY, width, height);
            recordTag = tag;
            isRecord = true;

        }

        /// <summary>
        /// Rejects a null or empty camera name with an error event before any other check, even
        /// while another job is running. Otherwise it follows PushScreen, including the even
        /// rounding of width and height.
        /// </summary>
        public void PushCamera(string url,Boolean isSystemAudio, String cameraDeviceName, string audioDeviceName, string textWatermark = null, string imageWatermark = null, int offsetX = 0, int offsetY = 0, int width = 0, int height = 0, String tag = null)
        {
            if (String.IsNullOrEmpty(cameraDeviceName))
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.error, recordTag, recordFilePath);
                }
                return;
            }
            if (width % 2 != 0)
            {
                width = width + 1;
            }
            if (height % 2 != 0)
            {
                height = height + 1;
            }
            writeLog(String.Format("-----------------------{0},{1},{2},{3}", width, height, offsetX, offsetY));
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
            writeLog(String.Format("PushCamera:url:{0},level:{1},textWatermark:{2},imageWatermark:{3},width:{4},height:{5},isSystemAudio:{6},audioDeviceName:{7},offsetX:{8},offsetY:{9},cameraDeviceName:{10}", url, VideoLevel.Push, textWatermark, imageWatermark, width, height, isSystemAudio, audioDeviceName, offsetX, offsetY,cameraDeviceName));
            NavtivePushCamera(url, (int)VideoLevel.Push, Convert.ToInt32(isSystemAudio),cameraDeviceName, audioDeviceName, textWatermark, imageWatermark, offsetX, offsetY, width, height);
            recordTag = tag;
            isRecord = true;

        }

        /// <summary>
        /// Pushes a media file to url. The file's existence is not checked here. The busy check and
        /// watermark handling match the other start methods, and recordFilePath is left unchanged.
        /// </summary>
        public void PushFile(String file,String url, string textWatermark = null, string imageWatermark = null, String tag = null)
        {
            if (isRecord)
            {
                if (OnStatus != null)
                {
                    OnStatus(StatusType.recording, recordTag, recordFilePath);
                }
                return;
            }
            if (String.IsNullOrEmpty(textWatermark))
            {
                textWatermark = null;
            }
            else
            {
                textWatermark = TextWatermark(textWatermark);
                if (String.IsNullOrEmpty(textWatermark) || !File.Exists(textWatermark))
                {
                    textWatermark = null;
                }
            }
            if (String.IsNullOrEmpty(imageWatermark) || !File.Exists(imageWatermark))
            {
                imageWatermark = null;
            }
            writeLog(String.Format("PushFile:url:{0},file:{1},textWatermark:{2},imageWatermark:{3}", url,file, textWatermark, imageWatermark));
            // The argument order differs from the other push calls: the url comes last here.
            NavtivePushFile(file, (int)VideoLevel.Push, textWatermark, imageWatermark, url);
            recordTag = tag;
            isRecord = true;
        }

        /// <summary>
        /// Logs the bitrate and forwards it to native code without checking isRecord or the value,
        /// so it can be called before or during a push.
        /// </summary>
        public void SetPushVideoRate(int bitrate)
        {

            writeLog(String.Format("SetPushVideoRate:bitrate:{0}",bitrate));
            NavtiveSetVideoRate(bitrate);
        }
    }
}
