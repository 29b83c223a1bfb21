using System.Windows.Controls;
using tordeno.ViewModel.UserControls;

namespace tordeno.UserControls
{
    /// <summary>
    /// 录制工具条：开始录制/直播、完成、录制时长、文件夹、画板、麦克风和系统音量
    /// </summary>
    public partial class ToolBarControl : UserControl
    {
        public ToolBarControl()
        {
            // The view model registers itself as MainWindowVM.ToolBarVM. This view is built inside
            // MainWindow's InitializeComponent, so ToolBarVM is set before the window is loaded.
            this.DataContext = new ToolBarControlViewModel();
            InitializeComponent();
        }
    }
}
