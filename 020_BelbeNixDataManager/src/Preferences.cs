using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Shared, writable defaults of the data manager; the main program sets them from its own.
	/// </summary>
	public class Preferences
	{
		public static string AppName = Application.ProductName;
		public static Icon AppIcon = null;
		public static string RegistryPath = @"Software\CydeTo\DataManager";
	}
}
