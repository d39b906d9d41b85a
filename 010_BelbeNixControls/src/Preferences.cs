/*
 * Static application-wide settings: product name, password mask character, and an initially null
 * icon.
 */
namespace BelbeNix.Controls
{
	public class Preferences
	{
		public Preferences()
		{
		}

		public static string AppName = System.Windows.Forms.Application.ProductName;
		public static char PasswordChar = '●';
		public static System.Drawing.Icon AppIcon = null;
	}
}
