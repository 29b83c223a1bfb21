using System;
using System.Windows;
using System.Windows.Controls;
using GarbeRel;
using tordeno.Common;
using tordeno.Properties;
using tordeno.ViewModel;

namespace tordeno.Controls
{
    /// <summary>
    /// 子页面基类，主窗体遮罩层中显示的页面都从这里派生
    /// </summary>
    public class MyUserControl : UserControl
    {
        /// <summary>
        /// 关闭页面的回调，通常是 MainWindowViewModel.HideWindowLayer
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// 主窗体ViewModel
        /// </summary>
        public MainWindowViewModel MainWindowVM { get; }

        public MyUserControl(Action closeAction, MainWindowViewModel viewModel)
        {
            CloseAction = closeAction;
            MainWindowVM = viewModel;
            // The page XAML names its close buttons btnClose and btnCancel but wires no Click to
            // them, so they are looked up by name once the page is loaded.
            this.Loaded += MyUserControl_Loaded;
        }

        private void MyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooked only once, although the page is loaded again each time it is re-added.
            this.Loaded -= MyUserControl_Loaded;
            foreach (string name in new string[] { "btnClose", "btnCancel" })
            {
                Button button = this.FindName(name) as Button;
                if (button != null)
                {
                    button.Click += (s, a) => CloseView();
                }
            }
        }

        /// <summary>
        /// Shows why a server answer cannot be used and returns true: the service error when there
        /// is no answer, the server's message (or the service error) when it failed or lacks its data.
        /// </summary>
        protected static bool Refused(BaseReturnModel result, bool dataMissing = false)
        {
            if (result == null)
            {
                Message.Show(Rs.GetValueByKey("Msg_ServiceError"), false);
                return true;
            }
            if (!result.Succeed || dataMissing)
            {
                Message.Show(string.IsNullOrEmpty(result.Message) ? Rs.GetValueByKey("Msg_ServiceError") : result.Message, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 关闭页面，派生页面可先做检查再调用基类
        /// </summary>
        protected virtual void CloseView()
        {
            if (CloseAction != null) CloseAction();
        }
    }
}
