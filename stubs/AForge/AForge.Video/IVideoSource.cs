// Stand-in for AForge.Video (AForge.NET): the video source contract that VideoSourcePlayer drives
// and VideoCaptureDevice implements.
using System;
using System.Drawing;

namespace AForge.Video
{
    /// <summary>
    /// Carries one frame from a video source.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// The frame; it belongs to the source and is only valid during the event.
        /// </summary>
        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    /// <summary>
    /// A source of video frames that can be started and stopped.
    /// </summary>
    public interface IVideoSource
    {
        /// <summary>
        /// Raised for every frame the source delivers, on the source's own thread.
        /// </summary>
        event NewFrameEventHandler NewFrame;

        bool IsRunning { get; }

        void Start();

        /// <summary>
        /// Asks the source to stop without waiting for it.
        /// </summary>
        void SignalToStop();

        /// <summary>
        /// Blocks until the source has stopped.
        /// </summary>
        void WaitForStop();
    }
}
