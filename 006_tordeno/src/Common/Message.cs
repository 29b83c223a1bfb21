/*
 * Shows modal message boxes through MessageWindow. The shorter overloads fill in defaults and pass
 * down to the five-argument one. The title comes from the "Msg_Title_Info" resource, the type
 * defaults to Information and the button set to Ok.
 */
using System.Windows;
using tordeno.Common.Enum;

namespace tordeno.Common
{
    public class Message
    {
        public static bool Show(string content, bool IsTopmost = false)
        {
            return Show(content, Properties.Rs.GetValueByKey("Msg_Title_Info"), IsTopmost);
        }
        public static bool Show(string content, string title, bool IsTopmost = false )
        {
            return Show(content, title, MessageType.Information, IsTopmost);
        }
        public static bool Show(string content, string title, MessageType type, bool IsTopmost = false)
        {
            return Show(content, title, type, MessageButton.Ok, IsTopmost);
        }
        public static bool Show(string content, string title, MessageButton button, bool IsTopmost = false)
        {
            return Show(content, title, MessageType.Information, button, IsTopmost);
        }
        public static bool Show(string content, string title, MessageType type, MessageButton button, bool IsTopmost)
        {
            // Owning the window by the main window keeps it above that window. Topmost
            // additionally keeps it above other applications.
            Window MsgWin = new View.MessageWindow(content, title, type, button)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                Topmost = IsTopmost
            };

            // ShowDialog blocks the caller until the message window closes and yields its result
            // as a bool.
            return (bool)MsgWin.ShowDialog();
        }
    }
}
