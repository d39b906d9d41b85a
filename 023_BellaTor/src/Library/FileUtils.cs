using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace BellaTor.Library
{
    /// <summary>
    /// Reads and writes the dynamic watchlist's format files: the grid format (one per name,
    /// "default" for the window settings), named column views and colour schemes, all as XML in
    /// gridFormatPath, told apart by their extension.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// The kinds of format file, as the callers number them.
        /// </summary>
        public static class FileType
        {
            public const int Format = 0;
            public const int View = 1;
            public const int Scheme = 2;
        }

        public static readonly string gridFormatPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WatchlistFormats") + Path.DirectorySeparatorChar;
        public const string gridFormatFileNameExtension = ".format";
        private static readonly string[] extensions = { gridFormatFileNameExtension, ".view", ".scheme" };

        /// <summary>
        /// The names (without extension) of the saved files of one kind, in name order.
        /// </summary>
        public static string[] getList(int fileType)
        {
            if (!Directory.Exists(gridFormatPath))
            {
                return new string[0];
            }
            return Directory.GetFiles(gridFormatPath, "*" + extensions[fileType])
                .Select(Path.GetFileNameWithoutExtension).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public static ViewFormat getViewFormat(string name)
        {
            return (ViewFormat)load(typeof(ViewFormat), name, FileType.View);
        }

        public static Scheme getSchemeFormat(string name)
        {
            return (Scheme)load(typeof(Scheme), name, FileType.Scheme);
        }

        /// <summary>
        /// Saves a WatchListFormat, ViewFormat or Scheme under the name, as the given kind.
        /// </summary>
        public static void saveWatchlistFormat(object format, string name, int fileType)
        {
            Directory.CreateDirectory(gridFormatPath);
            using (StreamWriter writer = new StreamWriter(gridFormatPath + name + extensions[fileType]))
            {
                new XmlSerializer(format.GetType()).Serialize(writer, format);
            }
        }

        // A missing or unreadable file gives null, so the caller falls back to its defaults.
        private static object load(Type type, string name, int fileType)
        {
            string file = gridFormatPath + name + extensions[fileType];
            if (string.IsNullOrEmpty(name) || !File.Exists(file))
            {
                return null;
            }
            try
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
