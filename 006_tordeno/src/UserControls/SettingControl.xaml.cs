using System.Windows;
using System.Windows.Controls;
using tordeno.Common.Enum;
using tordeno.Model;
using tordeno.ViewModel.UserControls;

namespace tordeno.UserControls
{
    /// <summary>
    /// 设置条：录制模式、声音输入、水印、定时录制、按键、画板、直播推流、特效、格式转换、视频压缩、设置中心
    /// </summary>
    public partial class SettingControl : UserControl
    {
        private SettingControlViewModel SettingVM;

        /// <summary>
        /// 上次选中的录制模式，只在模式真正改变时打开或关闭摄像头预览
        /// </summary>
        private int lastRecordModeId;

        public SettingControl()
        {
            // The view model registers itself as MainWindowVM.SettingVM. This view is built inside
            // MainWindow's InitializeComponent, so SettingVM is set before the window is loaded.
            SettingVM = new SettingControlViewModel();
            lastRecordModeId = SettingVM.CurrentRecordMode == null ? 0 : SettingVM.CurrentRecordMode.Id;
            this.DataContext = SettingVM;
            InitializeComponent();
        }

        private void cbRecordMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IdName mode = cbRecordMode.SelectedItem as IdName;
            // The lists are rebuilt on a language change, which reselects the same mode; that
            // must not open the camera preview a second time.
            if (mode == null || mode.Id == lastRecordModeId)
                return;
            lastRecordModeId = mode.Id;
            // Mode 3 is the camera: its preview opens when it is chosen and closes when another
            // mode is chosen.
            if (mode.Id == (int)RecordMode.Camera)
            {
                SettingVM.OpenCamera();
            }
            else
            {
                SettingVM.CloseCamera();
            }
        }

        /// <summary>
        /// 设置中心
        /// </summary>
        private void btnMoreSetting_Click(object sender, RoutedEventArgs e)
        {
            SettingVM.MoreSetting(null);
        }
    }
}
