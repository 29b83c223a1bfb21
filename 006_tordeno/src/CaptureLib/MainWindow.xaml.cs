using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaptureLib
{
    /// <summary>
    /// 录制区域选择：铺满屏幕的半透明窗体，拖动鼠标框选区域
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 选择完成的回调，取消时为 Rect.Empty
        /// </summary>
        private Action<Rect> AreaCompleted;

        private Rect area = Rect.Empty;
        private Point startPoint;
        private bool isSelecting = false;

        public MainWindow(Action<Rect> areaCompleted)
        {
            InitializeComponent();
            AreaCompleted = areaCompleted;
            // The picker covers every screen, so any part of the desktop can be chosen.
            this.Left = SystemParameters.VirtualScreenLeft;
            this.Top = SystemParameters.VirtualScreenTop;
            this.Width = SystemParameters.VirtualScreenWidth;
            this.Height = SystemParameters.VirtualScreenHeight;
            this.Loaded += (s, e) => this.Activate();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(canvas);
            isSelecting = true;
            UpdateArea(startPoint);
            rectArea.Visibility = Visibility.Visible;
            this.CaptureMouse();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (isSelecting)
            {
                UpdateArea(e.GetPosition(canvas));
            }
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isSelecting)
                return;
            isSelecting = false;
            this.ReleaseMouseCapture();
            Rect selected = UpdateArea(e.GetPosition(canvas));
            // A click without a drag selects nothing, and the user may drag again.
            if (selected.Width < 1 || selected.Height < 1)
            {
                rectArea.Visibility = Visibility.Collapsed;
                return;
            }
            // The region is handed back in screen coordinates: the window's own origin is added to
            // the point in the window.
            area = new Rect(this.Left + selected.X, this.Top + selected.Y, selected.Width, selected.Height);
            this.Close();
        }

        private void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 按起点和当前点更新选择框，返回窗体内的矩形
        /// </summary>
        private Rect UpdateArea(Point endPoint)
        {
            Rect rect = new Rect(startPoint, endPoint);
            Canvas.SetLeft(rectArea, rect.X);
            Canvas.SetTop(rectArea, rect.Y);
            rectArea.Width = rect.Width;
            rectArea.Height = rect.Height;
            return rect;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The caller hears once, after the mask is gone: the chosen region, or Rect.Empty when
            // the picker was cancelled or closed another way.
            if (AreaCompleted != null) AreaCompleted(area);
        }
    }
}
