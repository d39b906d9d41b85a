using Microsoft.Win32;

namespace BelbeNix.MetaStock {
	public class Registry
	{
		private Registry() {}
		// Saves a string setting under the application key of the current user
		public static void SaveSetting(string entryName, string value) {
			Microsoft.Win32.RegistryKey k = GetRegKey(true,false);
			k.SetValue(entryName,value);
		}
		// Gets a string setting from the application key of the current user
		public static string GetSetting(string entryName, string defaultValue) {
			Microsoft.Win32.RegistryKey k = GetRegKey(false,false);
			if (k.GetValue(entryName) == null)
				return defaultValue;
			return (string)k.GetValue(entryName);
		}
		// Saves an int setting under the application key of the local machine
		public static void SaveSetting(string entryName, int value) {
			Microsoft.Win32.RegistryKey k = GetRegKey(true);
			k.SetValue(entryName,value);
		}
		// Gets an int setting from the application key of the local machine
		public static int GetSetting(string entryName, int defaultValue) {
			Microsoft.Win32.RegistryKey k = GetRegKey(false);
			if (k.GetValue(entryName) == null)
				return defaultValue;
			// A stored value that is not an int throws on the cast.
			return (int)k.GetValue(entryName);
		}

		// Utility
		private static Microsoft.Win32.RegistryKey GetRegKey(bool writable) {
			return GetRegKey(writable,true);
		}
		private static Microsoft.Win32.RegistryKey GetRegKey(bool writable, bool localMachine) {
			Microsoft.Win32.RegistryKey baseKey = (localMachine)
				? Microsoft.Win32.Registry.LocalMachine 
				: Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey r = baseKey.OpenSubKey(Preferences.RegistryPath,writable);
			if (r == null) {
				// A newly created key is reopened with the requested access when writing.
				r = baseKey.CreateSubKey(Preferences.RegistryPath);
				if (writable)
					r = baseKey.OpenSubKey(Preferences.RegistryPath,writable);
			}
			return r;
		}
	}
}
