// Stand-in for AForge.Video.DirectShow (AForge.NET): DirectShow capture device lists and the
// capture device. A device stand-in: no capture devices are present here, so every list is empty
// and a capture device delivers no frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// DirectShow filter categories (the device class ids of the Windows SDK).
    /// </summary>
    public static class FilterCategory
    {
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11D0-BD43-00A0C911CE86");

        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>
    /// One device of a category: its display name and the moniker that opens it.
    /// </summary>
    public class FilterInfo
    {
        internal FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>
    /// The devices of one category. No devices are present in this stand-in, so the list is empty.
    /// </summary>
    public class FilterInfoCollection : IEnumerable<FilterInfo>
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
        }

        public int Count
        {
            get { return filters.Count; }
        }

        public IEnumerator<FilterInfo> GetEnumerator()
        {
            return filters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A capture device opened by its moniker. No device stands behind any moniker here: Start
    /// runs a capture thread that finds nothing to open and ends without a frame.
    /// </summary>
    public class VideoCaptureDevice : IVideoSource
    {
        private readonly string deviceMoniker;
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private Thread thread;

        public VideoCaptureDevice(string deviceMoniker)
        {
            this.deviceMoniker = deviceMoniker;
        }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning
        {
            get { return thread != null && thread.IsAlive; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            stopEvent.Reset();
            thread = new Thread(WorkerThread);
            thread.IsBackground = true;
            thread.Name = deviceMoniker;
            thread.Start();
        }

        public void SignalToStop()
        {
            stopEvent.Set();
        }

        public void WaitForStop()
        {
            if (thread != null)
            {
                thread.Join();
                thread = null;
            }
        }

        private void WorkerThread()
        {
            // There is no device to open for the moniker, so no frame is ever raised through
            // NewFrame and the thread ends at once.
        }
    }
}
