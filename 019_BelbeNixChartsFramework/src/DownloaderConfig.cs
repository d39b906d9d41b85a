using System;
using System.Collections.Generic;
using System.IO;
using BelbeNix.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The data downloader's settings (config.dat beside the programs), read and changed by the
	/// preferences and backup windows: above all the MetaStock data folder.
	/// </summary>
	public class DownloaderConfig
	{
		private readonly string _file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.dat");

		public Dictionary<string, string> settings;

		public DownloaderConfig()
		{
			settings = BCConfig.Read(_file);
		}

		/// <summary>
		/// The folder the downloader keeps MetaStock data in; "" when it has none.
		/// </summary>
		public string getMetastockDataPath()
		{
			string path;
			return settings.TryGetValue("MetaStockDataPath", out path) ? path : "";
		}

		public void updateSettings(string key, string value)
		{
			settings[key] = value;
			BCConfig.Write(_file, settings);
		}
	}
}
