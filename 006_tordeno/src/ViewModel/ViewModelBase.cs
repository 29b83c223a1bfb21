/*
 * Base view model that links itself to the main window's view model, so bound components can reach
 * shared state.
 */
using tordeno.Model;

namespace tordeno.ViewModel
{
    public class ViewModelBase:ModelBase
    {
        private MainWindowViewModel mainWindowVM;
        public MainWindowViewModel MainWindowVM { get => mainWindowVM; set { if (mainWindowVM!=value) { mainWindowVM = value;OnPropertyChanged(); } } }

        /// <summary>
        /// 绑定组件使用
        /// </summary>
        public ViewModelBase()
        {
            // This is null if the main window is not open yet or its DataContext is not a
            // MainWindowViewModel.
            MainWindowVM = App.GetMainWindowViewModel();
        }
    }

}
