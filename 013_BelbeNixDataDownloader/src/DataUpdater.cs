using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Xml;
using BelbeNix.Common;

namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// Writes what the download server sends into the SQLite stores in the charting program's
    /// database folder: BullStore.sqlite for ASX, &lt;EXCH&gt;.sqlite for the other markets and
    /// BC_intraday.sqlite for minute bars. Price rows come as &lt;data&gt;&lt;row s d o h l c vol val tr/&gt;;
    /// dates are kept as "yyyy-MM-dd HH:mm:ss" text.
    /// </summary>
    public static class DataUpdater
    {
        public static bool cancelProcess = false;

        private const string cIntradayDb = "BC_intraday";
        private const string cMinuteTable = @"CREATE TABLE IF NOT EXISTS [Hist_Minute] ([Symbol] TEXT NOT NULL, [Date] DATETIME NOT NULL, [Open] NUMERIC, [High] NUMERIC, [Low] NUMERIC, [Close] NUMERIC, [Volume] NUMERIC, [Value] NUMERIC, [Trades] NUMERIC, PRIMARY KEY ([Symbol], [Date]))";
        private static readonly string[] cPriceColumns = { "Symbol", "Date", "Open", "High", "Low", "Close", "Volume", "Value", "Trades" };
        private static readonly Dictionary<string, DateTime> latestDates = new Dictionary<string, DateTime>();

        public static string getDbDirectory()
        {
            return DButils.DB_Directory;
        }

        /// <summary>
        /// The store's file name: ASX (or no name) is BullStore.
        /// </summary>
        private static string StoreName(string db)
        {
            if (db.Length == 0 || db.ToUpper() == "ASX" || db.ToUpper() == "BULLSTORE")
            {
                return "BullStore";
            }
            return db;
        }

        /// <summary>
        /// A connection to the store, or null when its file is not in the database folder.
        /// </summary>
        public static SQLiteConnection CreateConnection(string db)
        {
            string name = StoreName(db);
            if (!File.Exists(getDbDirectory() + name + ".sqlite"))
            {
                return null;
            }
            return new SQLiteConnection(DButils.DataSource(false, name));
        }

        public static bool TableExists(string db, string tableName)
        {
            using (SQLiteConnection conn = CreateConnection(db))
            {
                if (conn == null)
                {
                    return false;
                }
                conn.Open();
                return TableExists(conn, tableName);
            }
        }

        private static bool TableExists(SQLiteConnection conn, string tableName)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@name", conn))
            {
                cmd.Parameters.AddWithValue("@name", tableName);
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Creates the table from the store schema the code ships when the store lacks it.
        /// </summary>
        private static void EnsureTable(SQLiteConnection conn, string tableName)
        {
            string ddl = DButils.TableSchema("BullStore", tableName);
            if (ddl != null && !TableExists(conn, tableName))
            {
                Execute(conn, ddl);
            }
        }

        private static void Execute(SQLiteConnection conn, string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The newest date in Hist_Daily; for a store with none, the first date the date pickers
        /// take, so that everything the server has is collected. refresh false may answer from the
        /// last reading.
        /// </summary>
        public static DateTime GetLatestDateInDB(string db, bool refresh)
        {
            string name = StoreName(db);
            lock (latestDates)
            {
                if (!refresh && latestDates.ContainsKey(name))
                {
                    return latestDates[name];
                }
            }
            DateTime latest = System.Windows.Forms.DateTimePicker.MinimumDateTime;
            try
            {
                using (SQLiteConnection conn = CreateConnection(db))
                {
                    if (conn != null)
                    {
                        conn.Open();
                        EnsureTable(conn, "Hist_Daily");
                        using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX([Date]) FROM Hist_Daily", conn))
                        {
                            object value = cmd.ExecuteScalar();
                            if (value != null && !(value is DBNull))
                            {
                                latest = Convert.ToDateTime(value, CultureInfo.InvariantCulture).Date;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("GetLatestDateInDB " + db, ex);
            }
            lock (latestDates)
            {
                latestDates[name] = latest;
            }
            return latest;
        }

        /// <summary>
        /// The server version of the end-of-day data held for the date, 0 when another date's data
        /// was the last written.
        /// </summary>
        public static long getDataVersion(string db, string date)
        {
            using (SQLiteConnection conn = CreateConnection(db))
            {
                if (conn == null)
                {
                    return 0;
                }
                conn.Open();
                EnsureTable(conn, "Table_Versions");
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT Data_Version FROM Table_Versions WHERE Table_Name = 'Hist_Daily' AND Data_Version2 = @date", conn))
                {
                    cmd.Parameters.AddWithValue("@date", Utils.getInt64(date));
                    object value = cmd.ExecuteScalar();
                    return value == null || value is DBNull ? 0 : Convert.ToInt64(value);
                }
            }
        }

        /// <summary>
        /// Makes sure the table is in the store and gives its data version (0 before any download);
        /// -1 when the store cannot be read.
        /// </summary>
        public static long CheckTableAndGetDataVersion(string db, string tableName)
        {
            try
            {
                using (SQLiteConnection conn = CreateConnection(db))
                {
                    if (conn == null)
                    {
                        return -1;
                    }
                    conn.Open();
                    EnsureTable(conn, tableName);
                    EnsureTable(conn, "Table_Versions");
                }
                long version = Utils.getDataVersion(db, tableName);
                return version < 0 ? 0 : version;
            }
            catch (Exception ex)
            {
                Logger.LogError("CheckTableAndGetDataVersion " + tableName, ex);
                return -1;
            }
        }

        private static void SetDataVersion(SQLiteConnection conn, string tableName, long version, long version2)
        {
            EnsureTable(conn, "Table_Versions");
            using (SQLiteCommand cmd = new SQLiteCommand("INSERT OR REPLACE INTO Table_Versions (Table_Name, Schema_Version, Data_Version, Data_Version2) VALUES (@name, COALESCE((SELECT Schema_Version FROM Table_Versions WHERE Table_Name = @name), 1), @version, @version2)", conn))
            {
                cmd.Parameters.AddWithValue("@name", tableName);
                cmd.Parameters.AddWithValue("@version", version);
                cmd.Parameters.AddWithValue("@version2", version2);
                cmd.ExecuteNonQuery();
            }
        }

        private static string AttributeOf(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? "" : attribute.Value;
        }

        private static DateTime ParseDate(string text)
        {
            string format = text.Length > 12 ? "yyyyMMddHHmmss" : text.Length > 8 ? "yyyyMMddHHmm" : "yyyyMMdd";
            return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture);
        }

        private static decimal Number(XmlNode row, string name)
        {
            decimal value;
            return Decimal.TryParse(AttributeOf(row, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Writes (or, with delete, removes) the price rows of the document into a table with the
        /// Hist_Daily columns, in one transaction.
        /// </summary>
        private static int WritePriceRows(SQLiteConnection conn, string tableName, XmlNodeList rows, int startPercent, int endPercent, DownloadNotificationEventHandler cb, string deleteAttribute)
        {
            int count = 0;
            using (SQLiteTransaction transaction = conn.BeginTransaction())
            using (SQLiteCommand upsert = new SQLiteCommand("INSERT OR REPLACE INTO [" + tableName + "] ([Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) VALUES (@Symbol,@Date,@Open,@High,@Low,@Close,@Volume,@Value,@Trades)", conn, transaction))
            using (SQLiteCommand delete = new SQLiteCommand("DELETE FROM [" + tableName + "] WHERE [Symbol] = @Symbol AND [Date] = @Date", conn, transaction))
            {
                foreach (XmlNode row in rows)
                {
                    if (cancelProcess)
                    {
                        break;
                    }
                    string date = ParseDate(AttributeOf(row, "d")).ToString(DButils.dbDateFormat);
                    SQLiteCommand cmd = deleteAttribute != null && AttributeOf(row, deleteAttribute) == "1" ? delete : upsert;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Symbol", AttributeOf(row, "s"));
                    cmd.Parameters.AddWithValue("@Date", date);
                    if (cmd == upsert)
                    {
                        cmd.Parameters.AddWithValue("@Open", Number(row, "o"));
                        cmd.Parameters.AddWithValue("@High", Number(row, "h"));
                        cmd.Parameters.AddWithValue("@Low", Number(row, "l"));
                        cmd.Parameters.AddWithValue("@Close", Number(row, "c"));
                        cmd.Parameters.AddWithValue("@Volume", Number(row, "vol"));
                        cmd.Parameters.AddWithValue("@Value", Number(row, "val"));
                        cmd.Parameters.AddWithValue("@Trades", Number(row, "tr"));
                    }
                    cmd.ExecuteNonQuery();
                    count++;
                    if (cb != null && count % 500 == 0)
                    {
                        cb(tableName + ": " + count + " rows written", startPercent + (endPercent - startPercent) * count / rows.Count, false, DownloadNotificationEventStatus.INFO, String.Empty);
                    }
                }
                transaction.Commit();
            }
            return count;
        }

        /// <summary>
        /// Stores one date's end-of-day prices (&lt;data type="asx.eod" version="n"&gt;) in Hist_Daily and
        /// records the version the server gave the date.
        /// </summary>
        public static void UpdateEndOfDayBullStore(string db, DateTime date, XmlDocument xmlDoc, int startPercent, int endPercent, DownloadNotificationEventHandler cb)
        {
            using (SQLiteConnection conn = CreateConnection(db))
            {
                if (conn == null)
                {
                    throw new FileNotFoundException("The " + StoreName(db) + " database is not in " + getDbDirectory());
                }
                conn.Open();
                EnsureTable(conn, "Hist_Daily");
                int count = WritePriceRows(conn, "Hist_Daily", xmlDoc.SelectNodes("/data/row"), startPercent, endPercent, cb, null);
                XmlAttribute version = xmlDoc.DocumentElement.Attributes["version"];
                if (version != null && !cancelProcess)
                {
                    SetDataVersion(conn, "Hist_Daily", Utils.getInt64(version.Value), Utils.getInt64(date.ToString("yyyyMMdd")));
                }
                Logger.LogInfo(String.Format("{0} Date[{1}]: {2} prices", StoreName(db), date.ToString("dd/MM/yyyy"), count));
            }
            GetLatestDateInDB(db, true);
        }

        /// <summary>
        /// Applies the server's corrections to Hist_Daily: rows with a="1" are removed, others replace
        /// the stored prices.
        /// </summary>
        public static void UpdateDataCorrection(string db, XmlDocument xmlDoc)
        {
            using (SQLiteConnection conn = CreateConnection(db))
            {
                if (conn == null || xmlDoc == null)
                {
                    return;
                }
                conn.Open();
                EnsureTable(conn, "Hist_Daily");
                WritePriceRows(conn, "Hist_Daily", xmlDoc.SelectNodes("/data/row"), 0, 100, null, "a");
            }
        }

        /// <summary>
        /// Stores minute bars in Hist_Minute of BC_intraday.sqlite.
        /// </summary>
        public static void UpdateMinute(XmlDocument xmlDoc, int startPercent, int endPercent, DownloadNotificationEventHandler cb)
        {
            using (SQLiteConnection conn = CreateConnection(cIntradayDb))
            {
                if (conn == null)
                {
                    return;
                }
                conn.Open();
                Execute(conn, cMinuteTable);
                WritePriceRows(conn, "Hist_Minute", xmlDoc.SelectNodes("/data/row"), startPercent, endPercent, cb, null);
            }
        }

        /// <summary>
        /// The last minute bar held for the day, or the day's 10:00 open when there is none.
        /// </summary>
        public static DateTime getLastMinuteDataDateTime(DateTime day)
        {
            DateTime last = day.Date.AddHours(10);
            using (SQLiteConnection conn = CreateConnection(cIntradayDb))
            {
                if (conn == null)
                {
                    return last;
                }
                conn.Open();
                Execute(conn, cMinuteTable);
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX([Date]) FROM Hist_Minute WHERE [Date] >= @from AND [Date] < @to", conn))
                {
                    cmd.Parameters.AddWithValue("@from", day.Date.ToString(DButils.dbDateFormat));
                    cmd.Parameters.AddWithValue("@to", day.Date.AddDays(1).ToString(DButils.dbDateFormat));
                    object value = cmd.ExecuteScalar();
                    if (value != null && !(value is DBNull))
                    {
                        last = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    }
                }
            }
            return last;
        }

        /// <summary>
        /// Replaces Live_Snapshot of BullStore with the intraday snapshot (&lt;data type="asx.int"&gt;).
        /// </summary>
        public static void UpdateSnapshotBullStore(XmlDocument xmlDoc, DownloadNotificationEventHandler cb)
        {
            using (SQLiteConnection conn = CreateConnection("ASX"))
            {
                if (conn == null)
                {
                    throw new FileNotFoundException("The BullStore database is not in " + getDbDirectory());
                }
                conn.Open();
                EnsureTable(conn, "Live_Snapshot");
                bool hasLocalDate = ColumnsOf(conn, "Live_Snapshot").Contains("LocalDate");
                string now = DateTime.Now.ToString(DButils.dbDateFormat);
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT OR REPLACE INTO Live_Snapshot ([Symbol],[AsxDate],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]" + (hasLocalDate ? ",[LocalDate]" : "") + ") VALUES (@s,@d,@o,@h,@l,@c,@vol,@val,@tr" + (hasLocalDate ? ",@now" : "") + ")", conn, transaction))
                {
                    Execute(conn, "DELETE FROM Live_Snapshot");
                    foreach (XmlNode row in xmlDoc.SelectNodes("/data/row"))
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@s", AttributeOf(row, "s"));
                        cmd.Parameters.AddWithValue("@d", ParseDate(AttributeOf(row, "d")).ToString(DButils.dbDateFormat));
                        foreach (string field in new string[] { "o", "h", "l", "c", "vol", "val", "tr" })
                        {
                            cmd.Parameters.AddWithValue("@" + field, Number(row, field));
                        }
                        cmd.Parameters.AddWithValue("@now", now);
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The time of the snapshot held in Live_Snapshot, DateTime.MinValue when there is none.
        /// </summary>
        public static DateTime getLastSnapshotTime()
        {
            try
            {
                using (SQLiteConnection conn = CreateConnection("ASX"))
                {
                    if (conn == null)
                    {
                        return DateTime.MinValue;
                    }
                    conn.Open();
                    if (!TableExists(conn, "Live_Snapshot"))
                    {
                        return DateTime.MinValue;
                    }
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX([AsxDate]) FROM Live_Snapshot", conn))
                    {
                        object value = cmd.ExecuteScalar();
                        return value == null || value is DBNull ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("getLastSnapshotTime", ex);
                return DateTime.MinValue;
            }
        }

        private static List<string> ColumnsOf(SQLiteConnection conn, string tableName)
        {
            return ColumnsOf(conn, tableName, false);
        }

        private static List<string> ColumnsOf(SQLiteConnection conn, string tableName, bool keyOnly)
        {
            List<string> columns = new List<string>();
            using (SQLiteCommand cmd = new SQLiteCommand("PRAGMA table_info([" + tableName + "])", conn))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!keyOnly || Convert.ToInt32(reader["pk"]) > 0)
                    {
                        columns.Add(reader["name"].ToString());
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Applies a reference table's change log from the server: HistAction 0 adds or replaces a
        /// row, 1 deletes it by its key; rebuild empties the table first. The table version is kept
        /// in Table_Versions.
        /// </summary>
        public static void UpdateBullSystemTableBullStore(string db, string tableName, CydeToTable dataTable, bool rebuild, DownloadNotificationEventHandler cb)
        {
            if (dataTable == null || dataTable.Table == null)
            {
                return;
            }
            using (SQLiteConnection conn = CreateConnection(db))
            {
                if (conn == null)
                {
                    throw new FileNotFoundException("The " + StoreName(db) + " database is not in " + getDbDirectory());
                }
                conn.Open();
                EnsureTable(conn, tableName);
                List<string> columns = ColumnsOf(conn, tableName);
                if (columns.Count == 0 && dataTable.Table.Columns.Count > 0)
                {
                    List<string> definitions = new List<string>();
                    foreach (DataColumn column in dataTable.Table.Columns)
                    {
                        if (column.ColumnName != "HistAction" && column.ColumnName != "DataVersion")
                        {
                            definitions.Add("[" + column.ColumnName + "]");
                        }
                    }
                    Execute(conn, "CREATE TABLE [" + tableName + "] (" + String.Join(",", definitions.ToArray()) + ")");
                    columns = ColumnsOf(conn, tableName);
                }
                List<string> shared = columns.FindAll(c => dataTable.Table.Columns.Contains(c));
                List<string> keys = ColumnsOf(conn, tableName, true).FindAll(c => shared.Contains(c));
                if (keys.Count == 0)
                {
                    keys = shared;
                }

                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    if (rebuild)
                    {
                        Execute(conn, "DELETE FROM [" + tableName + "]");
                    }
                    string upsert = "INSERT OR REPLACE INTO [" + tableName + "] ([" + String.Join("],[", shared.ToArray()) + "]) VALUES (@p" + String.Join(",@p", Array.ConvertAll(shared.ToArray(), c => shared.IndexOf(c).ToString())) + ")";
                    string delete = "DELETE FROM [" + tableName + "] WHERE " + String.Join(" AND ", keys.ConvertAll(c => "[" + c + "] = @p" + shared.IndexOf(c)).ToArray());
                    foreach (DataRow row in dataTable.Table.Rows)
                    {
                        bool remove = dataTable.Table.Columns.Contains("HistAction") && row["HistAction"].ToString() == "1";
                        using (SQLiteCommand cmd = new SQLiteCommand(remove ? delete : upsert, conn, transaction))
                        {
                            for (int i = 0; i < shared.Count; i++)
                            {
                                object value = row[shared[i]];
                                cmd.Parameters.AddWithValue("@p" + i, value is DateTime ? ((DateTime)value).ToString(DButils.dbDateFormat) : value);
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                    SetDataVersion(conn, tableName, dataTable.DataVersion, 0);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The evening upkeep of the price store: refreshes the query statistics of Hist_Daily.
        /// </summary>
        public static void MaintainHistDaily(DownloadNotificationEventHandler cb)
        {
            using (SQLiteConnection conn = CreateConnection("ASX"))
            {
                if (conn == null)
                {
                    return;
                }
                conn.Open();
                EnsureTable(conn, "Hist_Daily");
                Execute(conn, "ANALYZE Hist_Daily");
            }
        }
    }
}
