using System.Windows.Input;

namespace tordeno.Common
{
    /// <summary>
    /// 主窗体的路由命令，由 MainWindow.xaml 的 CommandBindings 处理
    /// </summary>
    public static class CustomCommands
    {
        /// <summary>
        /// 调试
        /// </summary>
        public static readonly RoutedUICommand DebugCommand = new RoutedUICommand("Debug", "DebugCommand", typeof(CustomCommands));

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public static readonly RoutedUICommand MinWindowCommand = new RoutedUICommand("MinWindow", "MinWindowCommand", typeof(CustomCommands));

        /// <summary>
        /// 最大化窗口
        /// </summary>
        public static readonly RoutedUICommand MaxWindowCommand = new RoutedUICommand("MaxWindow", "MaxWindowCommand", typeof(CustomCommands));

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public static readonly RoutedUICommand CloseWindowCommand = new RoutedUICommand("CloseWindow", "CloseWindowCommand", typeof(CustomCommands));

        /// <summary>
        /// 文件列表排序
        /// </summary>
        public static readonly RoutedUICommand SortCommand = new RoutedUICommand("Sort", "SortCommand", typeof(CustomCommands));

        /// <summary>
        /// 客服
        /// </summary>
        public static readonly RoutedUICommand CustomerCommand = new RoutedUICommand("Customer", "CustomerCommand", typeof(CustomCommands));

        /// <summary>
        /// 用户登录
        /// </summary>
        public static readonly RoutedUICommand LoginUserCommand = new RoutedUICommand("LoginUser", "LoginUserCommand", typeof(CustomCommands));

        /// <summary>
        /// 购买会员
        /// </summary>
        public static readonly RoutedUICommand BuyVipCommand = new RoutedUICommand("BuyVip", "BuyVipCommand", typeof(CustomCommands));

        /// <summary>
        /// 会员续费
        /// </summary>
        public static readonly RoutedUICommand BuyVipRenewCommand = new RoutedUICommand("BuyVipRenew", "BuyVipRenewCommand", typeof(CustomCommands));
    }
}
