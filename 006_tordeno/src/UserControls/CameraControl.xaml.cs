/*
 * Shows a live webcam picture. When the control loads, it lists the DirectShow video input
 * devices, drops any named "screen-capture-recorder", and starts the first one left in `player`.
 * Each frame arrives on the capture thread, is cloned there, and is posted to the UI thread. On
 * the UI thread the clone becomes a WPF bitmap shown in `test`. `CloseCamera` stops the same
 * `player` that `Loaded` started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using tordeno.Common;
using tordeno.Properties;
using AForge.Controls;
using AForge.Video;
using AForge.Video.DirectShow;
using GarbeRel;

namespace tordeno.UserControls
{
    /// <summary>
    /// CameraControl.xaml 的交互逻辑
    /// </summary>
    public partial class CameraControl : UserControl
    {
        /// <summary>
        /// Frees the GDI bitmap handle that `GetHbitmap` creates for each frame in `DrawImage`;
        /// without this call, every frame would leave one GDI object allocated.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject([System.Runtime.InteropServices.InAttribute()] IntPtr hObject);


        public CameraControl()
        {
            InitializeComponent();
            this.Loaded += CameraControl_Loaded;
        }
        private void CameraControl_Loaded(object sender, RoutedEventArgs e2)
        {
            // Enumerates the capture devices in the DirectShow video input category; the same
            // message is shown whether none exist or only the filtered one exists.
            var videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (videoDevices == null || videoDevices.Count == 0)
            {
                Message.Show(Rs.GetValueByKey("Camera_NotFind"), false);
                return;
            }
            var devices = new List<AForge.Video.DirectShow.FilterInfo>();
            foreach (AForge.Video.DirectShow.FilterInfo filterInfo in videoDevices)
            {
                devices.Add(filterInfo);
            }
            // A device with this exact name is excluded, so a device list that holds only it
            // counts as having no camera.
            devices = devices.Where(e => e.Name != "screen-capture-recorder").ToList();
            if (devices.Count <= 0)
            {
                Message.Show(Rs.GetValueByKey("Camera_NotFind"), false);
                return;
            }

            // The first remaining device is opened by its moniker string; when there are several,
            // no other device is tried.
            VideoCaptureDevice videoCaptureDevice = new VideoCaptureDevice(devices[0].MonikerString);
            player.VideoSource = videoCaptureDevice;
            player.AutoSizeControl = true;
            // The handler is attached before `Start`, so the first frame already reaches
            // `DrawImage`.
            player.NewFrame += Player_NewFrame;
            player.Start();

        }
        /// <summary>
        /// Frames arrive on the capture thread. Each one is copied and posted to the UI thread,
        /// where the copy is turned into a WPF image; the capture thread does not wait for it.
        /// </summary>
        private void Player_NewFrame(object sender, ref System.Drawing.Bitmap image)
        {
            // The clone belongs to `DrawImage`, which disposes it in its `finally` block whether
            // or not the conversion succeeds.
            DrawImage((System.Drawing.Bitmap)image.Clone());
        }
        private void DrawImage(System.Drawing.Bitmap bmp)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BitmapSource bmpSource;
                try
                {
                    // Each frame creates a new HBITMAP, which is released with `DeleteObject` once
                    // the `BitmapSource` has been built from it.
                    IntPtr ip = bmp.GetHbitmap();
                    bmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    this.test.Source = bmpSource;
                    DeleteObject(ip);
                }
                catch { bmpSource = null; }
                finally { bmp.Dispose(); }
            }));
        }
        public void CloseCamera()
        {
            // When the camera never started, for example because no device was found,
            // `CloseCamera` does nothing.
            if (player.IsRunning)
            {
                // The capture is signalled to stop first, then WaitForStop runs on the UI
                // dispatcher; frames are posted without waiting, so the capture thread can end.
                player.SignalToStop();

                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    player.WaitForStop();
                }));
            }
        }
    }
}
