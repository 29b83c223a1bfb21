using System;
using System.Windows;
using System.Windows.Input;
using tordeno.ViewModel;

namespace tordeno.View
{
    /// <summary>
    /// 网页窗体（QQ、微信登录页）
    /// </summary>
    public partial class WebCommonWindow : Window
    {
        /// <summary>
        /// 标题依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomTitleProperty = DependencyProperty.Register(nameof(CustomTitle), typeof(string), typeof(WebCommonWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 窗体标题
        /// </summary>
        public string CustomTitle
        {
            get { return (string)GetValue(CustomTitleProperty); }
            set { SetValue(CustomTitleProperty, value); }
        }

        MainWindowViewModel MainWindowVM;

        public WebCommonWindow(string url, MainWindowViewModel viewModel)
        {
            // The title bar binds to this window's own CustomTitle.
            this.DataContext = this;
            InitializeComponent();
            MainWindowVM = viewModel;
            // The sign-in page is opened once the browser control is in the window; the login
            // itself completes on the server, and MainWindowViewModel.CloseWebWindow closes this
            // window afterwards.
            this.Loaded += (s, e) => webBrowser.Navigate(new Uri(url));
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
