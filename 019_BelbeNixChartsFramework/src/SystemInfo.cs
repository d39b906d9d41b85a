using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Opens the system's own information tool; where there is none, the program's summary of the
	/// system is shown.
	/// </summary>
	public sealed class SystemInfo
	{
		private SystemInfo() { }

		public static void Show()
		{
			try
			{
				Process.Start("msinfo32.exe");
			}
			catch
			{
				MessageBox.Show(SystemSummary.GetSystemSummary(), "System Details");
			}
		}
	}
}
