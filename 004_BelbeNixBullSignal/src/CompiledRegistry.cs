/*
 * Stores application settings as values under the single registry subkey Preferences.RegistryPath,
 * opened under LocalMachine for every call. The typed SaveSetting and GetSetting overloads share
 * GetRegKey, which creates the subkey when it is missing. A missing value returns the caller's
 * default, and bools are stored as the integers 1 and 0. BullStore reads its timeouts through the
 * int overload.
 */
using Microsoft.Win32;
using System.Resources;


namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Static class representing preferences settings
	/// </summary>
	public class Preferences
	{
        /// <summary>
        /// Taken from the Windows Forms ProductName when the class is first used; AppName can
        /// replace it.
        /// </summary>
        private static string _appName = System.Windows.Forms.Application.ProductName;
        public static string AppName
        {
            get
            {
                return Preferences._appName; 
            }
            set
            {
                Preferences._appName = value;
            }
        }
		/// <summary>
		/// The registry path for settings.
		/// </summary>
        public static string RegistryPath = @"Software\CydeTo\BullSignal";
	}

	/// <summary>
	/// Class for access to the registry
	/// </summary>
	public class Registry
	{
        private Registry()
        {
        }
        // SAVE SETTINGS
        public static void SaveSetting(string entryName, string value)
        {
            RegistryKey rk = GetRegKey(true);
            rk.SetValue(entryName, value);
        }

        // RETRIEVE SETTINGS AS STRING
        public static string GetSetting(string entryName, string defaultValue)
        {
            RegistryKey rk = GetRegKey(false);
            if (rk.GetValue(entryName) == null)
                return defaultValue;
            return (string)rk.GetValue(entryName);
        }
        // SAVE SETTINGS
        public static void SaveSetting(string entryName, int value)
        {
            RegistryKey rk = GetRegKey(true);
            rk.SetValue(entryName, value);
        }


        // RETRIEVE SETTINGS AS AN INT
        public static int GetSetting(string entryName, int defaultValue)
        {
            RegistryKey rk = GetRegKey(false);
            if (rk.GetValue(entryName) == null)
                return defaultValue;
            // The stored value must be an integer; a value written through the string SaveSetting
            // makes this cast throw InvalidCastException.
            return (int)rk.GetValue(entryName);
        }

        public static void SaveSetting(string entryName, bool value)
        {
            RegistryKey rk = GetRegKey(true);
            rk.SetValue(entryName, value ? 1 : 0);
        }

        // RETRIEVE SETTINGS AS A BOOL
        public static bool GetSetting(string entryName, bool defaultValue)
        {
            RegistryKey rk = GetRegKey(false);
            if (rk.GetValue(entryName) == null)
                return defaultValue;
            // Any stored integer other than 1 reads as false.
            return ((int)rk.GetValue(entryName)) == 1;
        }

        // GET THE SUB KEY
        private static RegistryKey GetRegKey(bool writable)
        {
            return GetRegKey(writable, true);
        }

        /// <summary>
        /// When the subkey is missing it is created. For write requests it is then reopened with
        /// write access; a read request gets the key returned by CreateSubKey. Errors from opening
        /// or creating keys under LocalMachine, such as a denied access, reach the caller.
        /// </summary>
        private static RegistryKey GetRegKey(bool writable, bool localMachine)
        {
            RegistryKey parentKey = localMachine ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
            RegistryKey key = parentKey.OpenSubKey(Preferences.RegistryPath, writable);
            if (key == null)
            {
                key = parentKey.CreateSubKey(Preferences.RegistryPath);
                if (writable) key = parentKey.OpenSubKey(Preferences.RegistryPath, writable);
            }
            return key;
        }
    }
}
