/*
 * Sends a password recovery request for the entered email address to the server and reports the
 * outcome in a message. The request also carries the device's version and MAC address from
 * GlobalManage.
 */
namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Properties;

    /// <summary>
    /// PasswordFindControl
    /// </summary>
    public partial class PasswordFindControl : MyUserControl
    {
        /// <summary>
        /// Email
        /// </summary>
        public static readonly DependencyProperty EmailProperty =
            DependencyProperty.Register(
                nameof(Email),
                typeof(string),
                typeof(PasswordFindControl));

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PasswordFindControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.Loaded += this.PasswordFindControl_Loaded;
        }

        private void PasswordFindControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnFind.Focus();
        }

        /// <summary>
        /// 找回按钮事件
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty address stops here before any request is sent.
            if (string.IsNullOrEmpty(this.Email))
            {
                Message.Show(Rs.GetValueByKey("Msg_EmailNotNull"), false);
                return;
            }

            // The call returns its result directly, so the click handler waits for the server's
            // response before showing anything.
            var findResult = LanleTro.NetRequest.ForJson<GarbeRel.BaseReturnModel, object>(
                new
                {
                    email = this.Email,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac,
                },
                GlobalManage.baseServerUrl + "/forget_password",
                RestSharp.Method.POST,
                null);

            // No result at all is reported as a service error.
            if (findResult == null)
            {
                Message.Show(Rs.GetValueByKey("Msg_ServiceError"), false);
                return;
            }
            // A message from the server takes precedence and is shown as is, regardless of the
            // Succeed flag.
            if (!string.IsNullOrEmpty(findResult.Message))
            {
                Message.Show(findResult.Message, false);
                return;
            }

            Message.Show(findResult.Succeed ? Rs.GetValueByKey("Msg_FindSuccess") : Rs.GetValueByKey("Msg_ServiceError"), false);
        }
    }
}
