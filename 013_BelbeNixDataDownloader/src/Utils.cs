/*
 * Static helpers shared by the downloader: SQLite read and write wrappers, a check on whether the
 * bullstore database is free, and small conversions for numbers, dates, URLs and paths. Every
 * database helper gets its connection from DataUpdater.CreateConnection with a database name,
 * opens it, runs one statement and disposes connection, command and reader before returning. Query
 * results are mapped into Stock or Security lists, and cell values pass through getDecimal and
 * getInt64, which return MinValue sentinels rather than throwing. The helpers hold no state
 * between calls apart from the public static strings and the cached _isServer text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace BelbeNix.Data.Downloader
{
    public static class Utils
    {
        private static string _isServer = "";
        /// <summary>
        /// True when a file named server.txt sits in the application base directory, and false in
        /// every other case.
        /// </summary>
        public static bool IsServer
        {
            get
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\server.txt"))
                {
                    return true;
                }
                _isServer = "false";
                return _isServer.ToLower() == "true";
            }
        }

        /// <summary>
        /// Each exchange code is wrapped in commas, including at both ends, so a code wrapped the
        /// same way matches only a whole entry: ",HK," is not found inside ",HKEX,".
        /// </summary>
        public static string exchangeContainingToday = ",INDEX,NZ,SGX,HKEX,COM,";
        public static string StockConnstr = "server=sqlhost1.example;database=Stock;uid=sa;pwd=<password>;Max Pool Size=30;app=DataDownloaderForServer;";
        /// <summary>
        /// The {0} placeholder is meant to be filled with string.Format to pick one database per
        /// suffix.
        /// </summary>
        public static string StockInterConnstr = "server=sqlhost2.example;database=Stock_{0};uid=sa;pwd=<password>;Max Pool Size=30;app=DataDownloaderForServer;";

        /// <summary>
        /// Runs a statement that returns no rows. Failures are not thrown: the full exception text
        /// goes into error, and error stays empty on success.
        /// </summary>
        public static void executeQuery(string sql, string db, out string error)
        {
            error = "";

            try
            {
                using (var sqliteConn = DataUpdater.CreateConnection(db))
                {
                    using (var sqliteCmd = new SQLiteCommand(sql, sqliteConn))
                    {

                        sqliteConn.Open();
                        sqliteCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
            }
        }
        /// <summary>
        /// Fills a DataTable from the query. On any exception the table is still returned, empty or
        /// partly filled, and error holds the exception text, so callers must check error rather
        /// than the row count.
        /// </summary>
        public static DataTable getDataTable(string sql, string db, out string error)
        {
            DataTable dt = new DataTable();
            error = "";

            try
            {
                using (var sqliteConn = DataUpdater.CreateConnection(db))
                {
                    using (var sqliteCmd = new SQLiteCommand(sql, sqliteConn))
                    {

                        sqliteConn.Open();
                        using (var sqliteAdapter = new SQLiteDataAdapter(sqliteCmd))
                        {
                            sqliteAdapter.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
            }
            return dt;
        }
        /// <summary>
        /// Decides whether the bullstore database may be used, from the first BC_DB row of type
        /// 'bullstore' in BullState. It returns true when there is no such row or inUse is not "1".
        /// When inUse is "1", it returns true only if Change_Date is more than 10 minutes old: a
        /// mark set 12 minutes ago gives true, one set 5 minutes ago gives false. Unlike the
        /// helpers above, exceptions here propagate.
        /// </summary>
        public static bool canAccessBullStore()
        {
            string stmt = @"SELECT * FROM BC_DB Where DB_Type = 'bullstore'";
            using (var sqliteConn = DataUpdater.CreateConnection("BullState"))
            {
                using (var command = new SQLiteCommand(stmt, sqliteConn))
                {
                    // Three-second timeout so a locked or slow database fails fast instead of
                    // blocking the caller.
                    command.CommandTimeout = 3;
                    sqliteConn.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader["inUse"].ToString() == "1")
                            {
                                DateTime changeDate = reader.GetDateTime(reader.GetOrdinal("Change_Date"));
                                if ((DateTime.Now - changeDate).TotalMinutes > 10)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Extension method that clears a directory's contents but keeps the directory itself;
        /// subdirectories are deleted recursively.
        /// </summary>
        public static void Empty(this System.IO.DirectoryInfo directory)
        {
            foreach (FileInfo file in directory.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }
        /// <summary>
        /// Reads Data_Version for one table from Table_Versions. It returns 0 when the connection
        /// is null or no row matches, and Int64.MinValue when the stored value does not parse.
        /// </summary>
        public static long getDataVersion(string db, string tableName)
        {
            long dataVersion = 0;

            string stmt = "Select * from Table_Versions Where table_name = @tableName";
            using (var sqliteConn = DataUpdater.CreateConnection(db))
            {
                if (sqliteConn == null)
                {
                    return dataVersion;
                }
                // open the connection
                sqliteConn.Open();
                using (var command = new SQLiteCommand(stmt, sqliteConn))
                {
                    command.Parameters.AddWithValue("@tableName", tableName);
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            dataVersion = Utils.getInt64(reader["Data_Version"]);
                        }
                    }
                }
            }
            return dataVersion;
        }
        /// <summary>
        /// Loads daily bars for one symbol in ascending date order, skipping rows whose Close is
        /// not positive. Any price or volume that does not parse becomes Decimal.MinValue, so
        /// callers should check for that value.
        /// </summary>
        public static List<Stock> getStockDataBySymbol(string db, string symbol)
        {
            List<Stock> list = new List<Stock>();

            string stmt = "Select * From Hist_Daily Where Symbol = @symbol and Close > 0 ORDER BY Date;";
            using (var sqliteConn = DataUpdater.CreateConnection(db))
            {
                if (sqliteConn == null)
                {
                    return list;
                }
                // open the connection
                sqliteConn.Open();
                using (var command = new SQLiteCommand(stmt, sqliteConn))
                {
                    command.Parameters.AddWithValue("@symbol", symbol);
                    using (var reader = command.ExecuteReader())
                    {
                        // The reader loop replaces this instance on every row, so each list entry
                        // is a separate object.
                        Stock stockData = new Stock();
                        while (reader.Read())
                        {
                            stockData = new Stock();
                            stockData.open = getDecimal(reader["Open"]);
                            stockData.high = getDecimal(reader["High"]);
                            stockData.low = getDecimal(reader["Low"]);
                            stockData.close = getDecimal(reader["Close"]);
                            stockData.volume = getDecimal(reader["Volume"]);
                            stockData.date = reader.GetDateTime(reader.GetOrdinal("Date"));
                            list.Add(stockData);

                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Returns every security sorted by symbol, with the Description column mapped to name.
        /// Unlike getDataVersion, this does not check for a null connection before opening it.
        /// </summary>
        public static List<Security> getAllSecuritiesFromDb(string db)
        {
            List<Security> list = new List<Security>();
            string sql = "select * from Securities Order by Symbol;";
            using (SQLiteConnection sqliteCon = DataUpdater.CreateConnection(db))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, sqliteCon))
                {
                    using (SQLiteDataReader dr = command.ExecuteReader())
                    {
                        Security security = new Security();
                        while (dr.Read())
                        {
                            security = new Security();
                            security.symbol = dr["Symbol"].ToString();
                            security.name = dr["Description"].ToString();
                            list.Add(security);

                        }
                    }
                }

            }
            return list;
        }
        /// <summary>
        /// True when at least one Securities row has the given symbol; the Description value itself
        /// is not read.
        /// </summary>
        public static bool SymbolExists(string db, string symbol)
        {
            bool symbolExists = false;

            string sqlStmt = "Select Description from Securities WHere symbol = @symbol";
            using (SQLiteConnection sqliteCon = DataUpdater.CreateConnection(db))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(sqlStmt, sqliteCon))
                {
                    command.Parameters.AddWithValue("@symbol", symbol);
                    using (SQLiteDataReader dr = command.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            symbolExists = true;
                        }
                    }
                }

            }
            return symbolExists;
        }

        /// <summary>
        /// Returns the Description for the symbol, or an empty string when the connection is null
        /// or the symbol has no row.
        /// </summary>
        public static string getNameBySymbol(string db, string symbol)
        {
            string name = "";

            string sqlStmt = "Select Description from Securities WHere symbol = @symbol";
            using (SQLiteConnection sqliteCon = DataUpdater.CreateConnection(db))
            {
                if (sqliteCon == null)
                {
                    return name;
                }
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(sqlStmt, sqliteCon))
                {
                    command.Parameters.AddWithValue("@symbol", symbol);
                    using (SQLiteDataReader dr = command.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            name = dr["Description"].ToString();
                        }
                    }
                }

            }
            return name;
        }
        /// <summary>
        /// Like getStockDataBySymbol but also drops rows with a non-positive Open, and it has no
        /// ORDER BY, so the rows come back in whatever order SQLite returns them.
        /// </summary>
        public static List<Stock> getHistDataBySymbol(string db, string symbol)
        {
            List<Stock> list = new List<Stock>();

            string sqlStmt = "select * from Hist_Daily WHERE Symbol = @symbol AND Close > 0 AND Open > 0;";
            using (SQLiteConnection sqliteCon = DataUpdater.CreateConnection(db))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(sqlStmt, sqliteCon))
                {
                    command.Parameters.AddWithValue("@symbol", symbol);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        Stock stockData = new Stock();
                        while (reader.Read())
                        {
                            stockData = new Stock();
                            stockData.open = getDecimal(reader["Open"]);
                            stockData.high = getDecimal(reader["High"]);
                            stockData.low = getDecimal(reader["Low"]);
                            stockData.close = getDecimal(reader["Close"]);
                            stockData.volume = getDecimal(reader["Volume"]);
                            stockData.date = reader.GetDateTime(reader.GetOrdinal("Date"));
                            list.Add(stockData);

                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Maps a database prefix to its folder name. "bullstore" in any letter case becomes "ASX",
        /// and any other prefix is returned unchanged.
        /// </summary>
        public static string getDbFolderName(string prefix)
        {
            if (prefix.ToLower() == "bullstore")
            {
                return "ASX";
            }
            return prefix;
        }

        /// <summary>
        /// Parses with the exact format and invariant culture; text that does not match yields
        /// DateTime.MinValue instead of an exception.
        /// </summary>
        public static DateTime getDateTime(object obj, string dateFormat)
        {
            DateTime value = DateTime.MinValue;
            DateTime.TryParseExact(obj.ToString(), dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
            return value;
        }
        public static string getHttpsUrl(string url)
        {
            if (url.IndexOf(":443/") > -1)
            {
                url = url.Replace(":443/", "/");
                url = url.Replace("http:", "https:");
            }
            return url;
        }
        /// <summary>
        /// Ensures a trailing backslash: "C:\data" becomes "C:\data\", a path that already ends in
        /// one is unchanged, and an empty string stays empty.
        /// </summary>
        public static string validFolderPath(string path)
        {
            if (path.Length > 0)
            {
                if (path.Substring(path.Length - 1) != "\\")
                {
                    path += "\\";
                }
            }
            return path;

        }

        /// <summary>
        /// Returns true only when this call created the folder, and false when it already existed.
        /// </summary>
        public static bool createFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the value's text with the current culture. Anything that does not parse,
        /// including an empty cell, returns Decimal.MinValue, a sentinel callers can test for.
        /// </summary>
        public static decimal getDecimal(object obj)
        {
            decimal result = Decimal.MinValue;
            if (Decimal.TryParse(obj.ToString(), out result))
            {
                return result;
            }
            else
            {
                return Decimal.MinValue;
            }
        }
        /// <summary>
        /// Returns Int32.MinValue when the text is not a valid Int32, and getInt64 below does the
        /// same with Int64.MinValue.
        /// </summary>
        public static int getInt(object obj)
        {
            int result = 0;
            if (Int32.TryParse(obj.ToString(), out result))
            {
                return result;
            }
            else
            {
                return Int32.MinValue;
            }
        }
        public static Int64 getInt64(object obj)
        {
            Int64 result = 0;
            if (Int64.TryParse(obj.ToString(), out result))
            {
                return result;
            }
            else
            {
                return Int64.MinValue;
            }
        }

        /// <summary>
        /// Drops the directory and extension, so "C:\db\ASX.db" gives "ASX". The result can be
        /// passed to getDbFolderName.
        /// </summary>
        public static string getPrefixByPath(string path)
        {
            return Path.GetFileNameWithoutExtension(path);

        }


    }
}
