/*
 * Hosts a user control inside a CustomDialogWindow, either modeless with an optional callback when
 * it closes, or modal returning the user's choice. The current window is kept in one shared static
 * property, so each Show or ShowDialog replaces it, and the matching CloseDialog overload acts on
 * whichever was opened last.
 */
using System;
using System.Windows.Controls;
using tordeno.View;

namespace tordeno.Common
{
    /// <summary>
    /// 用户自定义弹窗
    /// </summary>
    public class CustomDialogManage
    {
        public static CustomDialogWindow CustomDialog { get; set; }

        public static void Show(UserControl control, string title = null, string icon = null, Action closingAction = null)
        {
            CustomDialog = new CustomDialogWindow(control, title, icon);
            // The callback runs from Closing, so it fires however the window is closed, including
            // through CloseDialog.
            CustomDialog.Closing += (s, a) =>
            {
                closingAction?.Invoke();
            };
            CustomDialog.Show();
        }

        public static void CloseDialog()
        {
            CustomDialog.Close();
            CustomDialog = null;
        }

        public static bool ShowDialog(UserControl control, string title = null, string icon = null)
        {
            CustomDialog = new CustomDialogWindow(control, title, icon);
            // ShowDialog blocks until the window closes; its nullable result is cast to bool.
            return (bool)CustomDialog.ShowDialog();
        }

        public static void CloseDialog(bool result)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and becomes the
            // value ShowDialog returns.
            CustomDialog.DialogResult = result;
            CustomDialog = null;
        }
    }
}
