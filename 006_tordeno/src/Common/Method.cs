/*
 * Copies text to the system clipboard through the Windows Forms Clipboard API.
 */
using System.Windows;

namespace tordeno.Common
{
    public class Method
    {
        public static void Copy(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }
    }
}
