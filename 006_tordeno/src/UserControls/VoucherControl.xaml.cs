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
    /// 购买会员
    /// </summary>
    public partial class VoucherControl : MyUserControl
    {
        /// <summary>
        /// 购买账号
        /// </summary>
        public static readonly DependencyProperty UserAccountProperty =
            DependencyProperty.Register(
                nameof(UserAccount),
                typeof(string),
                typeof(VoucherControl));

        public string UserAccount
        {
            get => (string)GetValue(UserAccountProperty);
            set => SetValue(UserAccountProperty, value);
        }

        /// <summary>
        /// 反馈账号
        /// </summary>
        public static readonly DependencyProperty FeedBackAccountProperty =
            DependencyProperty.Register(
                nameof(FeedBackAccount),
                typeof(string),
                typeof(VoucherControl));

        public string FeedBackAccount
        {
            get => (string)GetValue(FeedBackAccountProperty);
            set => SetValue(FeedBackAccountProperty, value);
        }

        /// <summary>
        /// 是否续费
        /// </summary>
        private bool isRenew;

        /// <summary>
        /// 构造函数
        /// </summary>
        public VoucherControl(System.Action closeAction, MainWindowViewModel viewModel, bool isRenew) : base(closeAction, viewModel)
        {
            this.isRenew = isRenew;
            this.InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// 支付按钮事件
        /// </summary>
        private void btnPay_Click(object sender, RoutedEventArgs e)
        {
            // The order names the user the way the pay page names its payFinish topic, so the
            // payment message for this order reaches that page.
            var orderResult = LanleTro.NetRequest.ForJson<GarbeRel.BaseReturnModel<pay_info>, object>(
                new
                {
                    userName = GlobalManage.GetUserName(),
                    userId = GlobalManage.loginInfo.userId,
                    payType = (int)(this.rbAliPay.IsChecked == true ? epay_type.Alipay : epay_type.Wechat),
                    isRenew = this.isRenew,
                    version = GlobalManage.deviceInfo.version,
                    mac = GlobalManage.deviceInfo.mac,
                },
                GlobalManage.baseServerUrl + "/createOrder",
                RestSharp.Method.POST,
                null);

            if (Refused(orderResult, orderResult?.Data == null))
            {
                return;
            }

            // The pay page replaces this one; VIP changes only when the payment message arrives.
            MainWindowVM.Pay(orderResult.Data);
        }
    }
}
