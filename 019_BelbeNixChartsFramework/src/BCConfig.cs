using System;
using System.Collections.Generic;
using System.IO;

namespace BelbeNix.Common
{
	/// <summary>
	/// Small settings of the charting program (e-mail address, dialog choices, browser zoom), kept
	/// in BCConfig.dat beside the program, one "key=value" a line.
	/// </summary>
	public sealed class BCConfig
	{
		private static readonly string _file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BCConfig.dat");
		private static Dictionary<string, string> _settings;

		private BCConfig() { }

		public static bool ContainsKey(string key)
		{
			return Settings.ContainsKey(key);
		}

		/// <summary>
		/// The value saved under the key; "" when there is none.
		/// </summary>
		public static string getValue(string key)
		{
			string value;
			return Settings.TryGetValue(key, out value) ? value : "";
		}

		public static void updateSettings(string key, string value)
		{
			lock (_file)
			{
				Settings[key] = value;
				Write(_file, Settings);
			}
		}

		private static Dictionary<string, string> Settings
		{
			get
			{
				if (_settings == null)
					_settings = Read(_file);
				return _settings;
			}
		}

		/// <summary>
		/// Reads a file of "key=value" lines; a missing file gives no settings.
		/// </summary>
		internal static Dictionary<string, string> Read(string file)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			if (!File.Exists(file))
				return settings;
			foreach (string line in File.ReadAllLines(file))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					settings[line.Substring(0, split)] = line.Substring(split + 1);
			}
			return settings;
		}

		internal static void Write(string file, Dictionary<string, string> settings)
		{
			using (StreamWriter writer = new StreamWriter(file, false))
			{
				foreach (KeyValuePair<string, string> setting in settings)
					writer.WriteLine(setting.Key + "=" + setting.Value);
			}
		}
	}
}
