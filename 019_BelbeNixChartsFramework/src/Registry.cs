using System;
using System.Collections;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// A node for writing/reading from the registry.
	/// </summary>
	public sealed class Registry
	{
		private Registry()
		{
		}

		/// <summary>
		/// Saves a string value to entryName.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="value"></param>
		public static void SaveSetting(string entryName, string value)
		{
			// Values are written under the current user key, which is created when it is missing.
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value);
		}

		public static string GetSetting(string entryName, string defaultValue)
		{
			return GetSetting(entryName, defaultValue, false);
		}

		/// <summary>
		/// Retrieves the input value from the registry.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static string GetSetting(string entryName, string defaultValue, bool localMachine)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false, localMachine);
			// An absent value returns the default, but a value stored with another type makes the
			// cast below throw.
			if (key.GetValue(entryName) == null)
				return defaultValue;
			return (string)key.GetValue(entryName);
		}

		public static string GetString(bool localMachine, string key, string itemName)
		{
			try
			{
				// Any failure, including a missing subkey that leaves OpenSubKey returning null,
				// is turned into a null result.
				return (string)(localMachine ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser).OpenSubKey(key, false).GetValue(itemName);
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Stores an int to the registry.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="value"></param>
		public static void SaveSetting(string entryName, int value)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value);
		}

		/// <summary>
		/// Retrieves the int input from the registry
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static int GetSetting(string entryName, int defaultValue)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false);
			if (key.GetValue(entryName) == null)
				return defaultValue;
			return (int)key.GetValue(entryName);
		}

		/// <summary>
		/// Stores a float to the registry
		/// </summary>
		/// <param name="entryName"></param>
		public static void SaveSetting(string entryName, float value)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(true);
			key.SetValue(entryName, value);
		}

		/// <summary>
		/// Retrieves the float input from the registry, returning
		/// a defaultValue if it is not available.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static float GetSetting(string entryName, float defaultValue)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false);
			if (key.GetValue(entryName) == null)
				return defaultValue;
			else
			{
				try
				{
					// The value is parsed from text, so one saved as a string or in another number
					// form can still be read; a parse failure, or a value IsNormalFloat rejects,
					// gives the default.
					float value = float.Parse(key.GetValue(entryName).ToString());
					if (!BelbeNix.Controls.MathUtils.IsNormalFloat(value))
						throw new Exception();
					return value;
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Stores a bool to the registry
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="value"></param>
		public static void SaveSetting(string entryName, bool value)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(true);
			// Bools are stored as 1 or 0 and read back by comparing to 1, so any other stored int
			// reads as false.
			key.SetValue(entryName, value ? 1 : 0);
		}

		/// <summary>
		/// Retrieves the bool input from the registry,
		/// returning a defaultValue if it is not available.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static bool GetSetting(string entryName, bool defaultValue)
		{
			return GetSetting(entryName, defaultValue, false);
		}

		/// <summary>
		/// Retrieves the bool input from the registry,
		/// returning a defaultValue if it is not available.
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static bool GetSetting(string entryName, bool defaultValue, bool localMachine)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false, localMachine);
			if (key.GetValue(entryName) == null)
				return defaultValue;
			return ((int)key.GetValue(entryName) == 1);
		}

		public static void SaveSetting(string entryName, object value, Type enumType)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(true);
			// Enums are stored by name and read back with Enum.Parse; renaming an enum member
			// makes saved values fail to parse.
			key.SetValue(entryName, value.ToString());
		}

		/// <summary>
		/// Throws if the stored text is not a name in enumType.
		/// </summary>
		public static object GetSetting(string entryName, object defaultValue, Type enumType)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false);
			if (key.GetValue(entryName) == null)
				return defaultValue;
			return Enum.Parse(enumType, (string)key.GetValue(entryName));
		}

		/// <summary>
		/// Returns the registry node used by BullCharts.
		/// </summary>
		/// <param name="writable"></param>
		/// <returns></returns>
		public static Microsoft.Win32.RegistryKey GetBullChartsKey(bool writable)
		{
			return GetBullChartsKey(writable, false);
		}

		public static Microsoft.Win32.RegistryKey GetBullChartsKey(bool writable, bool localMachine)
		{
			Microsoft.Win32.RegistryKey baseKey = localMachine ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey bullChartsKey =
				baseKey.OpenSubKey(Preferences.RegistryPath, writable);
			// A missing key is created. CreateSubKey returns a writable handle; a fresh OpenSubKey
			// is done only when a writable key was asked for.
			if (bullChartsKey == null)
			{
				bullChartsKey = baseKey.CreateSubKey(Preferences.RegistryPath);
				if (writable)
					bullChartsKey = baseKey.OpenSubKey(Preferences.RegistryPath, writable);
			}
			return bullChartsKey;
		}

		public static bool DotNet1Installed()
		{
			string keyName = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
			return (key != null);
		}
		public static IList GetList(string listPrefix)
		{
			return GetList(listPrefix, typeof(string));
		}
		public static IList GetList(string listPrefix, Type type)
		{
			Microsoft.Win32.RegistryKey key = GetBullChartsKey(false);
			ArrayList list = new ArrayList();
			ArrayList names = new ArrayList(key.GetValueNames());
			// Names are sorted as text, so the three-digit suffixes SaveList writes ("Recent000",
			// "Recent001") come back in saved order.
			names.Sort();
			foreach (string itemName in names)
			{
				// The bare prefix and names whose suffix is not a whole number are skipped, so
				// "Recent" and "RecentX" are ignored.
				if (itemName.StartsWith(listPrefix) && itemName != listPrefix)
				{
					try
					{
						int index = int.Parse(itemName.Substring(listPrefix.Length));
						if (type == typeof(int))
						{
							int value = Registry.GetSetting(itemName, 0);
							// Zero means missing for int lists, so a saved 0 is dropped on read; a
							// null string is dropped the same way.
							if (value != 0)
								list.Add(value);
						}
						else
						{
							string value = Registry.GetSetting(itemName, null);
							if (value != null)
								list.Add(value);
						}
					}
					catch (FormatException)
					{
					}
				}
			}
			return list;
		}

		public static void SaveList(string listPrefix, IList valueList)
		{
			Microsoft.Win32.RegistryKey key = Registry.GetBullChartsKey(true);
			// Every old numbered entry is deleted first, so a shorter list leaves no stale tail;
			// non-numeric names sharing the prefix are kept.
			foreach (string itemName in key.GetValueNames())
			{
				if (itemName.StartsWith(listPrefix))
				{
					try
					{
						int index = int.Parse(itemName.Substring(listPrefix.Length));
						key.DeleteValue(itemName, false);
					}
					catch (FormatException)
					{
					}
				}
			}
			// Items are saved as prefix plus a three-digit index, for example index 7 becomes
			// "Recent007"; from 1000 items on the index grows to four digits and text sorting no
			// longer keeps the order. Anything that is not an int or float must be a string, or
			// the cast throws.
			for (int i = 0; i < valueList.Count; i++)
			{
				if (valueList[i] is int)
					Registry.SaveSetting(listPrefix + i.ToString("D3"), (int)valueList[i]);
				else if (valueList[i] is float)
					Registry.SaveSetting(listPrefix + i.ToString("D3"), (float)valueList[i]);
				else
					Registry.SaveSetting(listPrefix + i.ToString("D3"), (string)valueList[i]);
			}
		}
	}
}
