/*
 * Stores and reads settings under the key path in Preferences.RegistryPath, per user unless a
 * caller asks GetBullChartsKey for the machine hive. Strings and ints are stored as they are, and
 * bools as the integers 1 and 0. Each accessor opens the key through GetBullChartsKey, which
 * creates the key when it is absent. RegRoot derives a sibling path that RegistryUserID reads a
 * UserID value from.
 */
using System;
using Microsoft.Win32;

namespace BelbeNix.BullScript
{
	public class Registry
	{
		public static void SaveSetting(string entryName, string value)
		{
			RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value);
		}

		public static string GetSetting(string entryName, string defaultValue)
		{
			RegistryKey key = GetBullChartsKey(false);

			// A missing value yields the caller's default.
			if(key.GetValue(entryName) == null)
				return defaultValue;
			
			return (string)key.GetValue(entryName);
		}


		public static void SaveSetting(string entryName, int value)
		{
			RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value);
		}

		public static int GetSetting(string entryName, int defaultValue)
		{
			RegistryKey key = GetBullChartsKey(false);

			if(key.GetValue(entryName) == null)
				return defaultValue;
			
			// The cast expects an integer value, as written by the int overload.
			return (int)key.GetValue(entryName);
		}


		public static void SaveSetting(string entryName, bool value)
		{
			RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value ? 1 : 0);
		}

		public static bool GetSetting(string entryName, bool defaultValue)
		{
			RegistryKey key = GetBullChartsKey(false);

			if(key.GetValue(entryName) == null)
				return defaultValue;
			
			// Only a stored 1 reads as true, so a stored 2 reads as false.
			return (int)key.GetValue(entryName)==1;
		}


		public static RegistryKey GetBullChartsKey(bool writable)
		{
			return GetBullChartsKey(writable, false);
		}

		public static RegistryKey GetBullChartsKey(bool writable, bool localMachine)
		{
			RegistryKey root;
			if (localMachine)
				root = Microsoft.Win32.Registry.LocalMachine;
			else
				root = Microsoft.Win32.Registry.CurrentUser;

			RegistryKey key = root.OpenSubKey(Preferences.RegistryPath, writable);
			// When the key is absent it is created, and for writable access it is opened again
			// with write rights.
			if(key == null)
			{
				key = root.CreateSubKey(Preferences.RegistryPath);
				if(writable)
					key = root.OpenSubKey(Preferences.RegistryPath, writable);
			}
			return key;
		}

		internal static RegistryKey RegRoot
		{
			get
			{
				string key = Preferences.RegistryPath;
				// Swaps the substring "BullScript" for "DataAgent.NET"; a path without that
				// substring stays unchanged.
				key = key.Replace("BullScript", "DataAgent.NET");
				return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key);
			}
		}

		public static string RegistryUserID()
		{
			try
			{
				// A missing UserID returns the empty default, and any exception also yields an
				// empty string.
				return (string)RegRoot.GetValue("UserID", String.Empty);
			}
            catch (Exception)
            {
                return string.Empty;
            }
		}
	}
}
