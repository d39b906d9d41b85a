/*
 * Holds static shared settings: the data folder path, which is empty until assigned, the
 * message-box title and the registry key path.
 */
using System;

namespace BelbeNix.MetaStock {
	/// <summary>	
	/// Summary description for Preferences.
	/// </summary>
	public class Preferences {
		public Preferences() {
		}
		public static String MetaStockPath = "";
		public static String AppName = "MetaStock Loader";
		public static String RegistryPath = @"Software\CydeTo\BullSignal";
	}
}
