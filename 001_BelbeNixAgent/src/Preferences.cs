using System.Drawing;

namespace BelbeNix.Agent
{
	public class Preferences
	{
		public Preferences()
		{
		}

		/// <summary>
		/// Read once from the running application's product name when the class is first used.
		/// </summary>
		public static string AppName = System.Windows.Forms.Application.ProductName;
		/// <summary>
		/// Starts as null; FormSettings assigns it to its Icon, so it must be set before the dialog
		/// is shown.
		/// </summary>
		public static Icon AppIcon = null;
		public static string RegistryPath = "Software\\CydeTo\\DataAgent.NET";
		public static string BrariBexRegistryPath = "Software\\CydeTo\\BrariBex";
		/// <summary>
		/// The main program's key, where it keeps its recent symbols (Symbol000...).
		/// </summary>
		public static string BullChartsRegistryPath = "Software\\CydeTo\\BullCharts";
	}
}
