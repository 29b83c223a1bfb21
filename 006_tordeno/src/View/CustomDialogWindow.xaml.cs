/*
 * Provides a draggable, owned dialog shell that hosts any UserControl under a bound title and
 * icon. The constructor sets the window as its own DataContext, so the XAML can bind to
 * CustomTitle and CustomIcon. The caller's control goes into the container element, and the close
 * button and mouse-drag handlers manage the window itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace tordeno.View
{
    /// <summary>
    /// CustomDialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialogWindow : Window
    {
        #region 弹窗标题

        /// <summary>
        /// 标题依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomTitleProperty = DependencyProperty.Register(nameof(CustomTitle), typeof(string), typeof(CustomDialogWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 弹窗标题
        /// </summary>
        public string CustomTitle
        {
            get { return (string)GetValue(CustomTitleProperty); }
            set { SetValue(CustomTitleProperty, value); }
        }

        #endregion

        #region 弹窗图标

        /// <summary>
        /// 图标依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomIconProperty = DependencyProperty.Register(nameof(CustomIcon), typeof(string), typeof(CustomDialogWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 弹窗图标
        /// </summary>
        public string CustomIcon
        {
            get { return (string)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        #endregion

        public CustomDialogWindow(UserControl control, string title, string icon)
        {
            // DataContext is assigned before InitializeComponent, so bindings created while the
            // XAML loads already resolve against this window.
            this.DataContext = this;
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.CustomTitle = title;
            this.CustomIcon = icon;

            // A null control leaves the container empty, so the dialog shows only its title bar.
            if (control != null)
            {
                container.Child = control;
            }
        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down. This check keeps right or
            // middle clicks on the grid from failing.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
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
