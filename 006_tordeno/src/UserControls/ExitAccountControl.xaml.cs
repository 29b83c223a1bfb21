/*
 * Shows a confirmation for leaving the account login. On OK it clears the stored login user info,
 * resets the main view model to the default user name from resources with IsLoginByAccount false,
 * and then invokes the close action. The constructor hands the close action and view model to the
 * base class, and btnOk_Click works through its CloseAction and MainWindowVM members.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace tordeno.UserControls
{
    /// <summary>
    /// ExitAcountControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExitAcountControl : Controls.MyUserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="closeAction"></param>
        public ExitAcountControl(Action closeAction, ViewModel.MainWindowViewModel viewModel)
            : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.Loaded += ExitAcountControl_Loaded;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ExitAcountControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing OK on load lets the keyboard confirm straight away.
            this.btnOk.Focus();
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // 清除之前登录的账户
            Common.GlobalManage.ClearLoginUserInfo();
            //登陆用户
            MainWindowVM.UserName = Properties.Rs.GetValueByKey("Main_User");
            // The stored login is cleared before the view model is reset, and the close action
            // runs last.
            MainWindowVM.IsLoginByAccount = false;
            // A null CloseAction is skipped.
            if (this.CloseAction != null)
            {
                this.CloseAction();
            }
        }
    }
}
