namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Model;
    using tordeno.Properties;

    /// <summary>
    /// LoginControl
    /// </summary>
    public partial class LoginControl : MyUserControl
    {
        /// <summary>
        /// 账号
        /// </summary>
        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register(
                nameof(UserName),
                typeof(string),
                typeof(LoginControl));

        public string UserName
        {
            get => (string)GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.Loaded += this.LoginControl_Loaded;
        }

        private void LoginControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the button so both hint labels stay visible.
            this.btnLogin.Focus();
        }

        /// <summary>
        /// 登录按钮事件
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            var userName = this.UserName;
            var password = this.txtPassword.Password;

            if (string.IsNullOrEmpty(userName))
            {
                Message.Show(Rs.GetValueByKey("Login_PhoneTip"), false);
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                Message.Show(Rs.GetValueByKey("Msg_PassworkNotNull"), false);
                return;
            }

            // The account is checked the way start-up re-checks a stored account login:
            // registerType 1 with the account as openId and the password as accessToken.
            var loginResult = LanleTro.NetRequest.ForJson<GarbeRel.BaseReturnModel<user>, object>(
                new
                {
                    bindingUserId = 0,
                    registerType = (int)euser_register_type.Email,
                    openId = userName,
                    accessToken = password,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac,
                },
                GlobalManage.baseServerUrl + "/getUserInfo",
                RestSharp.Method.POST,
                null);

            if (Refused(loginResult, loginResult?.Data == null))
            {
                return;
            }

            // The login is stored in config and read back, so islogin and user_info in memory come
            // from the stored rows as at start-up.
            GlobalManage.SetLoginUser(userName, password, DateTime.Now, DateTime.Now, euser_register_type.Email, loginResult.Data);
            GlobalManage.ReadLoginInfo();

            //登陆用户
            MainWindowVM.UserName = GlobalManage.loginInfo.user_title;
            MainWindowVM.IsLoginByAccount = true;
            this.CloseAction?.Invoke();
        }

        /// <summary>
        /// 密码水印
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.lbPasswordWatermark.Visibility = string.IsNullOrEmpty(this.txtPassword.Password) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 注册
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.RegisterAccount(null);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        private void btnForgetPassword_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.PasswordFind(null);
        }

        /// <summary>
        /// QQ登录
        /// </summary>
        private void btnQQLogin_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.QQLogin();
        }

        /// <summary>
        /// 微信登录
        /// </summary>
        private void btnWechatLogin_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.WechatLogin();
        }
    }
}
