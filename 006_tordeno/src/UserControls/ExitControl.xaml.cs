namespace tordeno.UserControls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using GarbeRel;
    using tordeno.Common;
    using tordeno.Common.Enum;
    using tordeno.Model;

    /// <summary>
    /// 退出提示：最小化到托盘或退出程序
    /// </summary>
    public partial class ExitControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExitControl()
        {
            this.InitializeComponent();

            // The stored choice is shown again: IsExit "True" means close exits, anything else
            // means hide to the tray.
            this.rbExit.IsChecked = ObjectConvertHelper.ToBool(config.GetValue(GlobalManage.configs, SystemParamNode.IsExit.ToString()).Data);
            this.rbMinTray.IsChecked = !this.rbExit.IsChecked;

            this.Loaded += this.ExitControl_Loaded;
        }

        private void ExitControl_Loaded(object sender, RoutedEventArgs e)
        {
            // OK takes focus, so pressing Enter confirms the shown choice.
            this.btnOk.Focus();
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Both rows are stored before the dialog closes, because ExitSystem reads IsExit back
            // from the database. IsPrompt "True" skips this dialog on later closes.
            config.SetValue(SystemParamNode.IsExit.ToString(), (this.rbExit.IsChecked == true).ToString(), GlobalManage.configs.Where(c => c.name == SystemParamNode.IsExit.ToString()).FirstOrDefault());
            config.SetValue(SystemParamNode.IsPrompt.ToString(), (this.cbNoDisplay.IsChecked == true).ToString(), GlobalManage.configs.Where(c => c.name == SystemParamNode.IsPrompt.ToString()).FirstOrDefault());
            CustomDialogManage.CloseDialog(true);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CustomDialogManage.CloseDialog(false);
        }
    }
}
