using System.Windows.Forms;
using Microsoft.Win32;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	/// <summary> 
	///		Allows to save and retrieve  values from the windows registry for the current user in the Software\CydeTo\BullScan.
	/// </summary>
	public sealed class Registry
	{
		/// <summary>
		/// Prevent users from creating an instance of the registry class.
		/// </summary>
		private Registry() {}

		/// <summary>
		/// Saves a string in the registry
		/// </summary>
		/// <param name="entryName">The name that the string will be stored as (case sensitive).</param>
		/// <param name="value">The string value to be stored.</param>
		public static void SaveSetting(string entryName, string value)
		{
			// Requires the key to exist or be creatable, because GetRegKey returns null when
			// creation is refused.
			RegistryKey key = GetRegKey(true);
			key.SetValue(entryName, value);
		}
		/// <summary>
		/// Retrieves a string from the registry.
		/// </summary>
		/// <param name="entryName">The name the string was stored as (case sensitive).</param>
		/// <param name="defaultValue">If the value cannot be retrieved because it doesn't exist; then the function will return the defaultValue.</param>
		/// <returns>
		///		The string stored, or the default value is the key cannot be found
		///		the value is an invalid type.
		///	</returns>
		public static string GetSetting(string entryName, string defaultValue)
		{
			RegistryKey key = GetRegKey(false);

			if(key.GetValue(entryName)==null)
				return defaultValue;
			else
				return (string) key.GetValue(entryName);
		}

		/// <summary>
		/// Saves an integer in the registry
		/// </summary>
		/// <param name="entryName">The name that the integer will be stored as (case sensitive).</param>
		/// <param name="value">The integer value to be stored.</param>
		public static void SaveSetting(string entryName, int value)
		{
			RegistryKey key = GetRegKey(true);
			key.SetValue(entryName, value);
		}
		/// <summary>
		/// Retrieves an integer from the registry.
		/// </summary>
		/// <param name="entryName">The name the integer was stored as (case sensitive).</param>
		/// <param name="defaultValue">If the value cannot be retrieved because it doesn't exist; then the function will return the defaultValue.</param>
		/// <returns>
		///		The integer stored as a string, or the default value is the key cannot be found 
		///		the value is an invalid type.
		///	</returns>
		public static int GetSetting(string entryName, int defaultValue)
		{
			RegistryKey key = GetRegKey(false);

			// The stored value is unboxed as int, so it must be a DWORD.
			if(key.GetValue(entryName)==null)
				return defaultValue;
			else
				return (int) key.GetValue(entryName);
		}

		/// <summary>
		/// Saves a bool in the registry
		/// </summary>
		/// <param name="entryName">The name that the bool will be stored as (case sensitive).</param>
		/// <param name="value">The bool value to be stored.</param>
		public static void SaveSetting(string entryName, bool value)
		{
			RegistryKey key = GetRegKey(true);
			// Bools are stored as DWORD 1 or 0, to match the int read in the bool GetSetting.
			key.SetValue(entryName, value?1:0);
		}
		/// <summary>
		/// Retrieves a bool from the registry.
		/// </summary>
		/// <param name="entryName">The name the bool was stored as (case sensitive).</param>
		/// <param name="defaultValue">If the value cannot be retrieved because it doesn't exist; then the function will return the defaultValue.</param>
		/// <returns>
		///		The bool stored as a string, or the default value is the key cannot be found 
		///		the value is an invalid type.
		///	</returns>
		public static bool GetSetting(string entryName, bool defaultValue)
		{
			RegistryKey key = GetRegKey(false);

			// Only 1 reads back as true. Any other stored integer reads as false.
			if(key.GetValue(entryName)==null)
				return defaultValue;
			else
				return ((int)key.GetValue(entryName)==1);
		}
		/// <summary>
		/// Retrieves the preferences path in the registry as a key object
		/// </summary>
		/// <param name="writable">If true, the key is retrieved as writable</param>
		/// <returns>The key object for the preferences path</returns>
		public static RegistryKey GetRegKey(bool writable)
		{
			return GetRegKey(writable, false);
		}
		/// <summary>
		/// Opens Preferences.RegistryPath under HKLM when localMachine is set, otherwise under
		/// HKCU, and creates the key if it is missing. Returns null only when creation is refused.
		/// </summary>
		public static RegistryKey GetRegKey(bool writable, bool localMachine)
		{
			RegistryKey hive = localMachine ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;

			// OpenSubKey returns null when the key does not exist yet.
			RegistryKey prefs = hive.OpenSubKey(Preferences.RegistryPath, writable);

			if(prefs==null)
			{
				try
				{
					prefs = hive.CreateSubKey(Preferences.RegistryPath);
				}
				catch(System.UnauthorizedAccessException)
				{
					// Creating the key under HKLM normally needs elevated rights, so callers must
					// allow for null.
					return null;
				}
				catch(System.Security.SecurityException)
				{
					return null;
				}
				
				// The key is reopened so it has the requested access. When read-only access was
				// asked for, the key from CreateSubKey is returned as is, and that key has write
				// access.
				if(writable)
					prefs = hive.OpenSubKey(Preferences.RegistryPath, writable);
			}
				
			return prefs;
		}
	}
}
