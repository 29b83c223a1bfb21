namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Properties;

    /// <summary>
    /// RegisterControl
    /// </summary>
    public partial class RegisterControl : MyUserControl
    {
        /// <summary>
        /// Email
        /// </summary>
        public static readonly DependencyProperty EmailProperty =
            DependencyProperty.Register(
                nameof(Email),
                typeof(string),
                typeof(RegisterControl));

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public static readonly DependencyProperty CodeProperty =
            DependencyProperty.Register(
                nameof(Code),
                typeof(string),
                typeof(RegisterControl));

        public string Code
        {
            get => (string)GetValue(CodeProperty);
            set => SetValue(CodeProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RegisterControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.Loaded += this.RegisterControl_Loaded;
        }

        private void RegisterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the button so the hint labels stay visible.
            this.btnRegister.Focus();
        }

        /// <summary>
        /// 获取验证码按钮事件
        /// </summary>
        private void btnGetCode_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.Email))
            {
                Message.Show(Rs.GetValueByKey("Msg_EmailNotNull"), false);
                return;
            }

            // Asks the server to mail a verification code to the address.
            var codeResult = LanleTro.NetRequest.ForJson<GarbeRel.BaseReturnModel, object>(
                new
                {
                    email = this.Email,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac,
                },
                GlobalManage.baseServerUrl + "/getCode",
                RestSharp.Method.POST,
                null);

            if (codeResult == null)
            {
                Message.Show(Rs.GetValueByKey("Msg_ServiceError"), false);
                return;
            }
            // As in password recovery, a server message is shown as is and takes priority.
            if (!string.IsNullOrEmpty(codeResult.Message))
            {
                Message.Show(codeResult.Message, false);
                return;
            }

            Message.Show(codeResult.Succeed ? Rs.GetValueByKey("Msg_SendSuccess") : Rs.GetValueByKey("Msg_ServiceError"), false);
        }

        /// <summary>
        /// 注册按钮事件
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            var password = this.txtPassword.Password;

            // Checks run in order e-mail, code, password; the first failure shows one message.
            if (string.IsNullOrEmpty(this.Email))
            {
                Message.Show(Rs.GetValueByKey("Msg_EmailNotNull"), false);
                return;
            }
            if (string.IsNullOrEmpty(this.Code))
            {
                Message.Show(Rs.GetValueByKey("Register_InputCode"), false);
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                Message.Show(Rs.GetValueByKey("Msg_PassworkNotNull"), false);
                return;
            }

            var registerResult = LanleTro.NetRequest.ForJson<GarbeRel.BaseReturnModel, object>(
                new
                {
                    email = this.Email,
                    code = this.Code,
                    password = password,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac,
                },
                GlobalManage.baseServerUrl + "/register",
                RestSharp.Method.POST,
                null);

            if (Refused(registerResult))
            {
                return;
            }

            // Registering does not log in: the login page opens with the new account filled in,
            // and the account is checked there like any other.
            MainWindowVM.LoginUser(this.Email);
        }

        /// <summary>
        /// 密码水印
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.lbPasswordWatermark.Visibility = string.IsNullOrEmpty(this.txtPassword.Password) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
