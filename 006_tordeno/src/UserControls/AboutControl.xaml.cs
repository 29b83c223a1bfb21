namespace tordeno.UserControls
{
    using System;
    using System.Windows;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;
    using tordeno.Properties;

    /// <summary>
    /// 关于
    /// </summary>
    public partial class AboutControl : MyUserControl
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register(
                nameof(Version),
                typeof(string),
                typeof(AboutControl));

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutControl(System.Action closeAction, MainWindowViewModel viewModel) : base(closeAction, viewModel)
        {
            this.InitializeComponent();
            this.DataContext = this;

            // Read when the page opens: the device version is filled in the background at start-up,
            // so it may still be empty when the main view model is built.
            this.Version = Rs.GetValueByKey("Main_Version") + "：" + GlobalManage.deviceInfo.version;
        }

        /// <summary>
        /// 更多信息
        /// </summary>
        private void btnMoreInfo_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.SystemHelp();
        }
    }
}
