/*
 * Collects the old password, a new password and its repetition, and shows a hint label over each
 * password box while it is empty. The edit button checks the inputs in a fixed order and invokes
 * the close action only when all checks pass.
 */
namespace tordeno.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Properties;

    /// <summary>
    /// PasswordEditControl
    /// </summary>
    public partial class PasswordEditControl : MyUserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PasswordEditControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            // Focus is moved in the Loaded handler so the button is already part of the displayed
            // tree when it receives focus.
            this.Loaded += this.PasswordEditControl_Loaded;
        }

        private void PasswordEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnEdit.Focus();
        }

        /// <summary>
        /// 编辑按钮事件
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            var oldPwd = this.OldPwd.Password;
            var pwd = this.NewPwd.Password;
            var repPwd = this.RepPwd.Password;

            // Checks run in order: old password, then both new fields, then their match; the first
            // failure shows its message and stops. Whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(oldPwd))
            {
                Message.Show(Rs.GetValueByKey("Pwd_InputOld"), false);
                return;
            }
            if (string.IsNullOrWhiteSpace(pwd) || string.IsNullOrWhiteSpace(repPwd))
            {
                Message.Show(Rs.GetValueByKey("Pwd_InputNew"), false);
                return;
            }
            if (pwd != repPwd)
            {
                Message.Show(Rs.GetValueByKey("Pwd_Inconsistent"), false);
                return;
            }

            // All three checks passed, so the close action given to the constructor is called.
            this.CloseAction?.Invoke();
        }

        /// <summary>
        /// 显示水印
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ShowWatermark(sender);
        }

        /// <summary>
        /// 显示水印
        /// </summary>
        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.ShowWatermark(sender);
        }

        /// <summary>
        /// 隐藏水印
        /// </summary>
        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ShowWatermark(sender);
        }

        /// <summary>
        /// Shared by the change, got-focus and lost-focus handlers, so the hint follows both typing
        /// and focus changes. The Tag values "O", "N" and "R" select the old, new and repeat
        /// labels; any other tag changes nothing.
        /// </summary>
        public void ShowWatermark(object sender)
        {
            var txtBox = sender as PasswordBox;
            if (txtBox == null || txtBox.Tag == null)
            {
                return;
            }

            // The hint is visible while the box holds nothing but whitespace and collapsed once it
            // has any other character.
            var isShow = string.IsNullOrWhiteSpace(txtBox.Password) ? Visibility.Visible : Visibility.Collapsed;

            switch (txtBox.Tag.ToString())
            {
                case "O":
                    lbOldPasswordWatermark.Visibility = isShow;
                    break;

                case "N":
                    lbNewPasswordWatermark.Visibility = isShow;
                    break;

                case "R":
                    lbRepPasswordWatermark.Visibility = isShow;
                    break;
            }
        }
    }
}
