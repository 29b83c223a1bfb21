// Stand-in for AForge.Controls (AForge.NET): the Windows Forms control that runs a video source,
// hands each frame to its NewFrame handlers and paints the current frame.
using System;
using System.Drawing;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
        /// <summary>
        /// Receives each frame before it is shown; a handler may replace the bitmap.
        /// </summary>
        public delegate void NewFrameHandler(object sender, ref Bitmap image);

        public event NewFrameHandler NewFrame;

        private IVideoSource videoSource;
        private Bitmap currentFrame;
        private readonly object frameLock = new object();

        public VideoSourcePlayer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// When set, the control takes the size of the frames it shows.
        /// </summary>
        public bool AutoSizeControl { get; set; }

        public IVideoSource VideoSource
        {
            get { return videoSource; }
            set
            {
                if (videoSource != null)
                {
                    videoSource.NewFrame -= VideoSource_NewFrame;
                }
                videoSource = value;
                if (videoSource != null)
                {
                    videoSource.NewFrame += VideoSource_NewFrame;
                }
            }
        }

        public bool IsRunning
        {
            get { return videoSource != null && videoSource.IsRunning; }
        }

        public void Start()
        {
            if (videoSource != null)
            {
                videoSource.Start();
            }
        }

        public void SignalToStop()
        {
            if (videoSource != null)
            {
                videoSource.SignalToStop();
            }
        }

        public void WaitForStop()
        {
            if (videoSource != null)
            {
                videoSource.WaitForStop();
            }
        }

        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            // The source owns its frame, so the player works on a copy it keeps until the next one.
            Bitmap image = (Bitmap)eventArgs.Frame.Clone();
            NewFrameHandler handler = NewFrame;
            if (handler != null)
            {
                handler(this, ref image);
            }
            lock (frameLock)
            {
                if (currentFrame != null)
                {
                    currentFrame.Dispose();
                }
                currentFrame = image;
            }
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() =>
                {
                    if (AutoSizeControl)
                    {
                        lock (frameLock)
                        {
                            if (currentFrame != null)
                            {
                                Size = currentFrame.Size;
                            }
                        }
                    }
                    Invalidate();
                }));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            lock (frameLock)
            {
                if (currentFrame != null)
                {
                    e.Graphics.DrawImage(currentFrame, ClientRectangle);
                }
            }
            base.OnPaint(e);
        }
    }
}
