/*
 * Shows the logged-in user's name and VIP dates, and hands the buy button on to the main view
 * model. The constructor fills three string dependency properties once: the name comes from the
 * view model passed in, and the dates come from the stored login info. The page is its own binding
 * source. Nothing refreshes the values afterwards.
 */
namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;

    /// <summary>
    /// 用户中心
    /// </summary>
    public partial class UserCenterControl : MyUserControl
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register(
                nameof(UserName),
                typeof(string),
                typeof(UserCenterControl));

        public string UserName
        {
            get => (string)GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        /// <summary>
        /// Vip开始时间
        /// </summary>
        public static readonly DependencyProperty VipStartDateProperty =
            DependencyProperty.Register(
                nameof(VipStartDate),
                typeof(string),
                typeof(UserCenterControl));

        public string VipStartDate
        {
            get => (string)GetValue(VipStartDateProperty);
            set => SetValue(VipStartDateProperty, value);
        }

        /// <summary>
        /// Vip结束时间
        /// </summary>
        public static readonly DependencyProperty VipEndDateProperty =
            DependencyProperty.Register(
                nameof(VipEndDate),
                typeof(string),
                typeof(UserCenterControl));

        public string VipEndDate
        {
            get => (string)GetValue(VipEndDateProperty);
            set => SetValue(VipEndDateProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserCenterControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            // Because the page is its own DataContext, the XAML binds straight to UserName,
            // VipStartDate and VipEndDate.
            this.DataContext = this;

            // Values are copied once at construction, so a later login or purchase shows only when
            // the page is built again.
            this.UserName = viewModel.UserName;
            // The page only shows the stored VIP dates; without a VIP flag they stay empty. An
            // expired VIP still shows its dates, while recording goes by GlobalManage.IsVip.
            var userInfo = GlobalManage.loginInfo.user_info;
            if (userInfo != null && userInfo.IsVip)
            {
                // Only year, month and day are shown; the time of day is dropped.
                this.VipStartDate = userInfo.VipStartDate.ToString("yyyy-MM-dd");
                this.VipEndDate = userInfo.VipEndDate.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// 购买按钮事件
        /// </summary>
        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.BuyVip(false);
        }
    }
}
