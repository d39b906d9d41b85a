using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	/// <summary> 
	///		Holds the prefernces for BullScan.
	/// </summary>
	public sealed class Preferences
	{
		/// <summary>
		/// Prevent users from creating an instance of this class.
		/// </summary>
		private Preferences(){}
		public static IDataSource DataSource = null;
		public static bool ScanIgnoreOutOfDateData = true;
		public static string AppName = Application.ProductName;
		public static string AppVersion = Application.ProductVersion;


		public static string ProductVersionWithoutFourth()
		{
			try
			{
				string[] bits = AppVersion.Split('.');
				return string.Format("{0}.{1}.{2}", bits[0], bits[1], bits[2]);
			}
			catch
			{
				return AppVersion;
			}
		}
		/// <summary> 
		///		The app icon.
		/// </summary>
		public static Icon AppIcon = null;
		/// <summary> 
		///		The registry path for storing preferences.
		/// </summary>
		public static string RegistryPath = @"Software\CydeTo\BullScan";
		/// <summary> 
		///		The extension for scan files.
		/// </summary>
		public static string ScanFileExtension = "sc";
		/// <summary> 
		///		The builtin scan path.
		/// </summary>
		public static string BuiltInScanPath
		{
			// The path is looked up once and cached, so later registry changes are not seen while
			// the process runs.
			get
			{
				if(_builtInScanPath == null)
					_builtInScanPath = GetPath("DefaultScans", "DefaultScans");

				return _builtInScanPath;
			}
		}
		/// <summary> 
		///		The user scan path.
		/// </summary>
		public static string CustomScanPath
		{
			get
			{
				if(_customScanPath == null)
					_customScanPath = GetPath("CustomScans", "CustomScans");

				return _customScanPath;
			}
		}

		/// <summary> 
		///		Whether the zero volume ticks are deleted.
		/// </summary>
		public static bool DeleteZeroVolumeTicks = false;

		public static ISecurityGroupReader SymbolGroupReader = null;

		/// <summary>
		/// Reads the machine-wide key, not the per-user one. Falls back to a folder under the
		/// start-up path when the key or the value is absent.
		/// </summary>
		private static string GetPath(string regkey, string defPath)
		{
			string defaultPath = Path.Combine(Application.StartupPath, defPath);
			Microsoft.Win32.RegistryKey key = Registry.GetRegKey(false, true);

			// The stored value is cast, so it must be a string.
			if(key==null || key.GetValue(regkey)==null)
				return defaultPath;
			else
				return (string) key.GetValue(regkey);
		}
		private static string _builtInScanPath = null;
		private static string _customScanPath = null;
	}
}
