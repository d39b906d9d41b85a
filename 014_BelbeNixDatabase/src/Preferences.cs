/*
 * Exposes the application's product name, used as the message box caption.
 */
using System.Windows.Forms;

namespace BelbeNix.Database
{
    public class Preferences
    {
        public static string AppName = Application.ProductName;
    }
}
