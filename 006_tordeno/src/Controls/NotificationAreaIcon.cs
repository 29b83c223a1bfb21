/*
 * Puts a Windows Forms tray icon in the notification area and raises its clicks again as a
 * bubbling WPF routed event, so XAML can handle tray clicks like ordinary mouse events. The
 * constructor creates and shows the icon at once. NotifyIcon_MouseClick maps the Windows Forms
 * button to the WPF MouseButton and raises MouseClick.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace tordeno.Controls
{
    /// <summary>
    /// 右下角托盘图标
    /// </summary>
    public class NotificationAreaIcon : FrameworkElement
    {
        /// <summary>
        /// 托盘图标单击事件
        /// </summary>
        public static readonly RoutedEvent MouseClickEvent = EventManager.RegisterRoutedEvent(
            "MouseClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(NotificationAreaIcon));

        /// <summary>
        /// The CLR event only wraps the routed event, so handlers added here or in XAML all go
        /// through the element's routed-event store.
        /// </summary>
        public event MouseButtonEventHandler MouseClick
        {
            add { AddHandler(MouseClickEvent, value); }
            remove { RemoveHandler(MouseClickEvent, value); }
        }

        /// <summary>
        /// Windows Forms 托盘图标，退出程序时由 MainWindowViewModel 释放
        /// </summary>
        public System.Windows.Forms.NotifyIcon notifyIcon;

        public NotificationAreaIcon()
        {
            // The NotifyIcon exists as soon as the element is constructed, whether or not the
            // element is ever placed in a visual tree.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            // The icon is a blank placeholder built into the assembly as a WPF resource.
            var iconStream = Application.GetResourceStream(new Uri("/Resources/Images/tray.ico", UriKind.Relative)).Stream;
            notifyIcon.Icon = new System.Drawing.Icon(iconStream);
            notifyIcon.Text = Properties.ResourceStrings.GetValueByKey("Main_Title");
            notifyIcon.MouseClick += NotifyIcon_MouseClick;
            // Visible is set last, so the icon appears only after its image, tooltip and click
            // handler are in place.
            notifyIcon.Visible = true;
        }

        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseButton button;
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    button = MouseButton.Left;
                    break;
                case System.Windows.Forms.MouseButtons.Right:
                    button = MouseButton.Right;
                    break;
                case System.Windows.Forms.MouseButtons.Middle:
                    button = MouseButton.Middle;
                    break;
                case System.Windows.Forms.MouseButtons.XButton1:
                    button = MouseButton.XButton1;
                    break;
                case System.Windows.Forms.MouseButtons.XButton2:
                    button = MouseButton.XButton2;
                    break;
                // Any other button value, such as None, raises nothing.
                default:
                    return;
            }
            // The Windows Forms click is raised again as a WPF mouse event, so the window handles
            // it like any other MouseButtonEventHandler.
            RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, button)
            {
                RoutedEvent = MouseClickEvent,
                Source = this
            });
        }
    }
}
