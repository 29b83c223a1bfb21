using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace tordeno.Controls
{
    /// <summary>
    /// 无边框窗体基类，由窗体四边的细条改变大小
    /// </summary>
    public class SpecialWindow : Window
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;

        /// <summary>
        /// Width of the edge strips, the same as the 4 px borders MainWindow.xaml lays on its
        /// edges.
        /// </summary>
        private const double ResizeBorderWidth = 4;

        /// <summary>
        /// The values are the WMSZ_* edges that SC_SIZE takes added to it.
        /// </summary>
        private enum ResizeDirection
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8
        }

        private HwndSource hwndSource;

        public SpecialWindow()
        {
            // The derived window draws its own title bar and buttons, so the system frame is off.
            this.WindowStyle = WindowStyle.None;
            this.SourceInitialized += (s, e) =>
            {
                hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            };
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The callers pass no arguments, so the edge is worked out from where the mouse is in the
        /// window.
        /// </summary>
        private ResizeDirection GetResizeDirection()
        {
            Point point = Mouse.GetPosition(this);
            bool left = point.X <= ResizeBorderWidth;
            bool right = point.X >= this.ActualWidth - ResizeBorderWidth;
            bool top = point.Y <= ResizeBorderWidth;
            bool bottom = point.Y >= this.ActualHeight - ResizeBorderWidth;

            if (top && left) return ResizeDirection.TopLeft;
            if (top && right) return ResizeDirection.TopRight;
            if (bottom && left) return ResizeDirection.BottomLeft;
            if (bottom && right) return ResizeDirection.BottomRight;
            if (left) return ResizeDirection.Left;
            if (right) return ResizeDirection.Right;
            if (top) return ResizeDirection.Top;
            if (bottom) return ResizeDirection.Bottom;
            return ResizeDirection.None;
        }

        /// <summary>
        /// 鼠标在窗体边上时显示改变大小的光标
        /// </summary>
        public void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            switch (GetResizeDirection())
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    this.Cursor = Cursors.SizeNESW;
                    break;
            }
        }

        /// <summary>
        /// 按下窗体边时开始改变大小
        /// </summary>
        public void Resize(object sender, MouseEventArgs e)
        {
            ResizeDirection direction = GetResizeDirection();
            // SC_SIZE plus the edge hands the drag to the system's sizing loop, which follows the
            // mouse until the button is released.
            if (direction != ResizeDirection.None && hwndSource != null)
            {
                SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)direction), IntPtr.Zero);
            }
        }

        /// <summary>
        /// 离开窗体边时恢复光标
        /// </summary>
        public void ResetCursor(object sender, MouseEventArgs e)
        {
            // The window's PreviewMouseMove runs before the edge's, so the edge sets its cursor again
            // right after this; while a button is held the cursor is left as it is.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}
