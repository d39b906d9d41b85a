using System;
using System.Collections.Generic;
using System.IO;

namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// The downloader's own key/value settings (MetaStock folder and databases, last dates per
    /// database), kept in config.dat beside the program, one "key=value" a line.
    /// </summary>
    public static class Config
    {
        private static readonly string filename = AppDomain.CurrentDomain.BaseDirectory + "config.dat";

        public static Dictionary<string, string> settings = Load(filename);

        public static string getValueByKey(string key)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : "";
        }

        public static void updateSettings(string key, string value)
        {
            lock (settings)
            {
                settings[key] = value;
                Save(filename, settings);
            }
        }

        internal static Dictionary<string, string> Load(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int at = line.IndexOf('=');
                    if (at > 0)
                    {
                        values[line.Substring(0, at)] = line.Substring(at + 1);
                    }
                }
            }
            return values;
        }

        internal static void Save(string path, Dictionary<string, string> values)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(path, lines.ToArray());
        }
    }
}
