/*
 * Shows a floating pen toolbar for the drawing board and creates the DrawWindow it controls. The
 * constructor owns the DrawWindow, chains this window and the ball window under it, and passes it
 * to the toolbar view model. The swatch, size, mode and clear handlers all forward to that view
 * model's DrawBoardWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using tordeno.ViewModel;
using tordeno.ViewModel.UserControls;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace tordeno.View
{
    /// <summary>
    /// FloatRectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FloatRectWindow : Window
    {
        MainWindowViewModel MainWindowVM;
        ToolBarControlViewModel ToolBarVM;

        DrawWindow drawWindow;


        public FloatRectWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            // The draw window is owned by the main window, so it minimizes and closes with it.
            drawWindow = new DrawWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            drawWindow.Visibility = Visibility.Hidden;
            // WPF rejects an owner window that has never been shown. The window is therefore shown
            // while hidden, used as an owner, and then hidden again.
            drawWindow.Show();
            this.Owner = drawWindow;
            // Owning both floating windows by the draw board keeps them above it while the user
            // draws.
            viewModel.BallWindow.Owner = drawWindow;
            drawWindow.Hide();

            viewModel.ToolBarVM.DrawBoardWindow = drawWindow;

            ToolBarVM = viewModel.ToolBarVM;
            MainWindowVM = viewModel;
            this.DataContext = ToolBarVM;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The flag is turned off before hiding, so the toolbar view model knows the board is
            // no longer in use.
            ToolBarVM.IsUsingDrawBoard = false;
            this.Hide();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //选择画笔颜色
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The swatch background is copied to the preview border and then cast to
            // SolidColorBrush, so every swatch must use a solid brush.
            colorBorder.Background = (sender as Border).Background;
            this.MainWindowVM.ToolBarVM.DrawBoardWindow?.RefreshColor(((SolidColorBrush)colorBorder.Background).Color);
        }

        //选择画笔大小
        private void RadioButtonSize_Click(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // The Tag must parse as an integer. A missing or non-numeric Tag leaves the pen size
            // unchanged.
            if (radioButton?.Tag != null && int.TryParse(radioButton.Tag.ToString(), out int size))
            {
                MainWindowVM.ToolBarVM.DrawBoardWindow?.RefreshSize(size);
            }
        }

        //选择画笔模式
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // Mode values come from the Tag as integers. An unparsable Tag changes nothing.
            if (radioButton?.Tag != null && int.TryParse(radioButton.Tag.ToString(), out int mode))
            {
                MainWindowVM.ToolBarVM.DrawBoardWindow?.RefreshMode(mode);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            MainWindowVM.ToolBarVM.DrawBoardWindow?.Clear();
        }
    }
}
