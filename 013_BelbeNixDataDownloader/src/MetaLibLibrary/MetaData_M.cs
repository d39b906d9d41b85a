using System.Collections.Generic;

namespace BelbeNix.Data.Downloader.MetaLibLibrary
{
    /// <summary>
    /// The change-log versions of one MetaStock database, kept in &lt;db&gt;_M.dat in the MetaStock
    /// data folder; the server's archive of the database brings the file with it.
    /// </summary>
    public class MetaData_M
    {
        private readonly string filename;
        public Dictionary<string, string> settings;

        public MetaData_M(string db)
        {
            filename = MetastockDownloader.MetastockPath + db + "_M.dat";
            settings = Config.Load(filename);
        }

        public void updateSettings(string key, string value)
        {
            settings[key] = value;
            Config.Save(filename, settings);
        }
    }
}
