/*
 * Shows a draggable confirmation dialog with one checkbox. Its icon and button labels come from
 * MessageWindow.SetLook. The result goes to a callback rather than to DialogResult, and the
 * callback runs only when OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using tordeno.Common.Enum;

namespace tordeno.View
{
    /// <summary>
    /// 带复选框的确认框（删除视频时询问是否同时删除本地文件）
    /// </summary>
    public partial class MessageCheckBoxWindow : Window
    {
        /// <summary>
        /// 确定后的回调，参数为复选框是否勾选
        /// </summary>
        private Action<bool> Callback;

        public MessageCheckBoxWindow(string message, string checkBoxText, string title, MessageType type, MessageButton button, Action<bool> callback)
        {
            InitializeComponent();
            // The callers only Show it, so the owner is set here, as CustomDialogWindow does.
            this.Owner = Application.Current.MainWindow;
            // May be null; btnOk_Click checks for that before calling it.
            this.Callback = callback;
            this.Title = title;
            txtTitle.Text = title;
            txtContent.Text = message;
            cbCheck.Content = checkBoxText;

            MessageWindow.SetLook(txtIcon, btnOk, btnCancel, type, button);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only valid while the left button is down, so the call is guarded.
                this.DragMove();
            }
        }

        /// <summary>
        /// 确定：关闭窗体后回调，取消则不回调
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing it with true turns the indeterminate null
            // state into false.
            bool isChecked = cbCheck.IsChecked == true;
            // The checkbox is read before closing, and the callback runs only after the window has
            // closed.
            this.Close();
            if (Callback != null) Callback(isChecked);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Neither Cancel nor any other way of closing calls Callback.
            this.Close();
        }
    }
}
