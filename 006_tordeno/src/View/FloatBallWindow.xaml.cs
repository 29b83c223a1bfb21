/*
 * Shows a floating ball window that binds to the toolbar view model and acts as a shortcut to the
 * main window. Its handlers forward clicks and menu actions to the MainWindowViewModel passed in:
 * show, hide the ball, exit, or close the menu.
 */
using tordeno.ViewModel;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using System.Windows;
using System.Windows.Input;

namespace tordeno.View
{
    /// <summary>
    /// FloatBallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FloatBallWindow : Window
    {
        MainWindowViewModel MainWindowVM;

        public FloatBallWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            MainWindowVM = viewModel;
            // Bindings target the toolbar view model, while the handlers use the main view model
            // kept above.
            DataContext = viewModel.ToolBarVM;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A double click reopens the main window. A single press drags the ball.
                if (e.ClickCount >= 2)
                {
                    MainWindowVM.MainWindow.ShowWindow();
                }
                else
                {
                    this.DragMove();
                }
            }
        }

        private void hide_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.BallWindowHide();
        }

        private void open_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.MainWindow.ShowWindow();
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.MainWindow.Close();
        }

        private void _this_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any mouse release inside the ball closes the main window's menu.
            MainWindowVM.MainWindow.HideMenu();
        }
    }
}
