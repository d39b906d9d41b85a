/*
 * Reads and writes typed named values under Preferences.RegistryPath, in the current user hive by
 * default, creating the key on first use. Each getter returns its default when the value is
 * absent. Booleans are stored as integer 1 or 0. DeleteWithPrefix removes every value whose name
 * starts with the given prefix.
 */
using System;

using Microsoft.Win32;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Wrapper around the registry
	/// </summary>
	public sealed class Registry
	{
		private Registry()
		{}

		public static void SaveSetting( string entryName, string value )
		{
			GetBullChartsKey(true).SetValue( entryName, value );
		}

		public static string GetSetting( string entryName, string defaultValue )
		{
			RegistryKey key = GetBullChartsKey(false);

			if(key.GetValue(entryName) == null)
			{
				return defaultValue;
			}

			return (string)key.GetValue( entryName );
		}

		public static void SaveSetting( string entryName, int value )
		{
			GetBullChartsKey(true).SetValue( entryName, value );
		}

		public static int GetSetting( string entryName, int defaultValue )
		{
			RegistryKey key = GetBullChartsKey(false);

			if(key.GetValue(entryName) == null)
			{
				return defaultValue;
			}

			// A stored value of another type, such as a string, makes this cast throw
			// InvalidCastException.
			return (int)key.GetValue( entryName );
		}

		public static void SaveSetting( string entryName, bool value )
		{
			GetBullChartsKey(true).SetValue( entryName, value ? 1 : 0 );
		}

		public static bool GetSetting( string entryName, bool defaultValue )
		{
			RegistryKey key = GetBullChartsKey(false);

			if(key.GetValue(entryName) == null)
			{
				return defaultValue;
			}

			// Any stored integer other than 1, for example 2, reads as false.
			return (int)key.GetValue( entryName ) == 1;
		}

		public static RegistryKey GetBullChartsKey(bool writable)
		{
			return GetBullChartsKey(writable, false);
		}

		public static RegistryKey GetBullChartsKey(bool writable, bool localMachine)
		{
			RegistryKey root = localMachine ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
			// Make sure we return a writable key
			RegistryKey result = root.OpenSubKey(Preferences.RegistryPath, writable);
			// A missing key is created. When write access is requested, the key is then reopened
			// writable before being returned.
			if(result == null)
			{
				result = root.CreateSubKey(Preferences.RegistryPath);
				if(writable)
				{
					result = root.OpenSubKey(Preferences.RegistryPath, writable);
				}
			}

			return result;
		}

		public static void DeleteWithPrefix(string prefix)
		{
			RegistryKey key = GetBullChartsKey(true);
			
			string[] names = key.GetValueNames();
			foreach(string name in names)
			{
				// StartsWith uses culture-sensitive comparison; an empty prefix matches and
				// deletes every value.
				if(name.StartsWith(prefix))
				{
					key.DeleteValue(name, false);
				}
			}
		}
	}
}
