/*
 * Shows a modal, draggable message box whose answer comes back through DialogResult. Its static
 * SetLook picks the icon from the message type and the button labels from the button type, and
 * MessageCheckBoxWindow uses it too.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using tordeno.Common.Enum;

namespace tordeno.View
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string content, string title, MessageType type, MessageButton button)
        {
            InitializeComponent();
            this.Title = title;
            txtTitle.Text = title;
            txtContent.Text = content;

            // Must follow InitializeComponent, because the icon and buttons are created there.
            SetLook(txtIcon, btnOk, btnCancel, type, button);
        }

        /// <summary>
        /// 按消息类型设置图标，按按钮类型设置两个按钮的文字（MessageCheckBoxWindow 共用）
        /// </summary>
        internal static void SetLook(TextBlock txtIcon, Button btnOk, Button btnCancel, MessageType type, MessageButton button)
        {
            // Every type except Success and Error falls to the default information icon.
            switch (type)
            {
                case MessageType.Success:
                    txtIcon.Text = "✓";
                    txtIcon.Foreground = Brushes.Green;
                    break;
                case MessageType.Error:
                    txtIcon.Text = "✕";
                    txtIcon.Foreground = Brushes.Red;
                    break;
                default:
                    txtIcon.Text = "i";
                    txtIcon.Foreground = Brushes.SteelBlue;
                    break;
            }

            // The same two buttons serve every MessageButton; Ok shows only the first one.
            switch (button)
            {
                case MessageButton.YesNo:
                    // Button labels are looked up by key in the resource strings, so they follow
                    // the app's language resources.
                    btnOk.Content = Properties.ResourceStrings.GetValueByKey("Btn_Yes");
                    btnCancel.Content = Properties.ResourceStrings.GetValueByKey("Btn_No");
                    break;
                case MessageButton.Ok:
                    btnOk.Content = Properties.ResourceStrings.GetValueByKey("Btn_Confirm");
                    // Collapsed rather than Hidden, so the hidden button takes no layout space.
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                // Covers every other MessageButton value and shows both Confirm and Cancel.
                default:
                    btnOk.Content = Properties.ResourceStrings.GetValueByKey("Btn_Confirm");
                    btnCancel.Content = Properties.ResourceStrings.GetValueByKey("Btn_Cancel");
                    break;
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 确定/是：Message.Show 返回 true
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and hands the
            // value back to the caller.
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消/否：Message.Show 返回 false
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The title-bar close counts as a negative answer, just like Cancel.
            this.DialogResult = false;
        }
    }
}
