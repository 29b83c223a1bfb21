using System.Windows;

namespace tordeno.View
{
    /// <summary>
    /// 自定义录制区域的边框，大小和位置由调用方设置
    /// </summary>
    public partial class RectWindow : Window
    {
        public RectWindow()
        {
            // The callers make the window 2 px larger on each side than the region, so the 2 px
            // border lies just outside what is recorded; the transparent inside lets clicks
            // through to the windows below.
            InitializeComponent();
        }
    }
}
