/*
 * Keeps local MetaStock databases, one folder per db with a subfolder per first letter of a
 * symbol, in step with a server. A db folder that is missing, or whose MetaData_M has no settings,
 * is fetched whole as a zip after a cookie login and then unpacked. Otherwise checkForUpdate adds
 * end-of-day prices day by day and then replays the Securities, Data_Chains and
 * Hist_Daily_AddRemove change logs from their stored versions. Price-file work goes through MSFL
 * calls in a fixed order: open directory, find security, lock, read or write, unlock, close.
 * Progress goes to the static parentForm, and the static canceled flag stops EOD writes, streaming
 * and extraction.
 */
using Ionic.Zip;
using log4net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using BelbeNix.Data.Downloader.MetaLibLibrary;
using BelbeNix.MetaStock;
using BelbeNix.MetaStock.MSFL;
using System;
using System.Linq;
using Helpers = BelbeNix.MetaStock.Helpers;
using MSFL = BelbeNix.MetaStock.MSFL;

namespace BelbeNix.Data.Downloader.MetaLibLibrary
{
    public static class MetastockDownloader
    {
        /// <summary>
        /// Prefers _metastockPath when it is non-empty, then the config key "MetaStockDataPath",
        /// else "". Callers append the db and letter by plain string concatenation, so the value
        /// has to end with a separator: "D:\MS\" + "ASX" + "\\" + "B" gives the B folder of ASX.
        /// When "" is returned, every built path becomes relative to the working directory.
        /// </summary>
        public static string MetastockPath
        {
            get
            {
                if (_metastockPath.Length == 0)
                {
                    if(Config.settings.ContainsKey("MetaStockDataPath") == false)
                    {
                        return "";
                    }
                    return Config.getValueByKey("MetaStockDataPath");
                }
                else
                {
                    return _metastockPath;
                }
            }
        }

        public static void UpdateTableDataVersion(string db, string tableName, string dataversion)
        {
        }

        /// <summary>
        /// Kept so that runBackgroundWorkerDownloadAll can tell whether the previous run is still
        /// busy; a finished worker is replaced by a new one, not reused.
        /// </summary>
        private static BackgroundWorker backgroundThread;
        /// <summary>
        /// Receives the progress, label, button-text and completion updates from this class,
        /// including those made on the background worker thread. It must be assigned before any
        /// download or update starts.
        /// </summary>
        public static Downloader parentForm;

        //Download MetastockData From serer if never download OR Eod data is not the latest
        public static void DownloadMetastockDataFromServer()
        {

            // The config value is pipe-separated, so "ASX|NZX" yields two dbs, and empty pieces
            // from doubled or edge pipes are skipped by the length check. Completion is reported
            // whenever the key exists, even if the MetaStock root folder is absent. canceled is
            // cleared in every case, so an earlier cancel does not stop the next run.
            if (Config.settings.ContainsKey("MetastockCheckedDbs"))
            {
                string[] dbArr = Config.settings["MetastockCheckedDbs"].Split('|');
                if (Directory.Exists(MetastockPath))
                {
                    foreach (string db in dbArr)
                    {
                        if (db.Length > 0)
                        {
                            // A db with no folder is downloaded whole. An existing folder counts
                            // as downloaded only when its MetaData_M holds at least one setting,
                            // since the change-log versions live there. A folder without settings
                            // is downloaded again, and unzipFile then replaces it.
                            if (!Directory.Exists(MetastockPath + db + "\\"))
                            {
                                downloadMetastockDb(db);
                            }
                            else
                            {
                                MetaData_M meta = new MetaData_M(db);
                                if (meta.settings.Count > 0)
                                {
                                    checkForUpdate(db);
                                }
                                else
                                {
                                    downloadMetastockDb(db);
                                }
                            }
                        }
                    }
                }
                parentForm.InvokeMetastockComplete();
            }
            canceled = false;
        }

        public static void runBackgroundWorkerDownloadAll()
        {
            // Only one worker runs at a time: while the last one is busy, the call does nothing.
            // The lambda runs checkUpdateForAllMetastockData on a background thread, so the
            // parentForm calls it leads to come from that thread, not from the one that started
            // it.
            if (backgroundThread == null || backgroundThread.IsBusy == false)
            {
                backgroundThread = new BackgroundWorker();
                backgroundThread.DoWork += new DoWorkEventHandler((obj, e) =>
                {
                    checkUpdateForAllMetastockData();
                }
                );
                backgroundThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(notifyFormWorkerTaskIsComplete);
                backgroundThread.RunWorkerAsync();
            }
        }

        public static void notifyFormWorkerTaskIsComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        public static void checkUpdateForAllMetastockData()
        {
            // Wrapping the config value in pipes before splitting turns "ASX|NZX" into "", "ASX",
            // "NZX", ""; the empty ends fail the length check. Without the key the array holds
            // only empty strings and no db is processed, yet the closing block below still reports
            // completion.
            string[] dbArr = ("|" + (Config.settings.ContainsKey("MetastockCheckedDbs") ? Config.settings["MetastockCheckedDbs"] : "") + "|").Split('|');
            try
            {
                foreach (string db in dbArr)
                {
                    if (db.Length > 0 )
                    {
                        string dbPath = MetastockPath + db;
                        // A db with stored settings gets only the incremental update. For one
                        // without settings, DownloadMetastockDataFromServer is called. It walks
                        // the configured dbs again, downloads any that have no folder or no
                        // settings, and runs checkForUpdate for the rest. It also reports
                        // completion itself before this loop moves on.
                        MetaData_M meta = new MetaData_M(db);
                        if (meta.settings.Count > 0)
                        {
                            checkForUpdate(db);
                        }
                        else
                        {
                            DownloadMetastockDataFromServer();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any db stops the remaining dbs. It is logged and not rethrown,
                // so the block below still runs.
                Logger.LogError("REPORT MetstockDOwnloader:" + ex.ToString());
            }
            {
                // This bare block is not a finally clause. It runs once the try finishes or the
                // catch has logged, and it sets the bar to 100, the label to "Finish!" and the
                // button back to "Collect Now" before signalling completion.
                parentForm.InvokeUpdateProgressBarMetastock(100);
                parentForm.InvokeUpdateLblProgressBarMetastock("Finish!");
                parentForm.InvokeMetastockBtnText("Collect Now");

                parentForm.InvokeMetastockComplete();
            }
        }

        /// <summary>
        /// EOD prices for the missing days are written before any change log is applied. As a
        /// result, the data-chain adjustments and history removals that follow act on records that
        /// already include those days. Each label update comes just before its step. The EOD pass
        /// gets a null event handler, so UpdateMetastockDB reports through parentForm.
        /// </summary>
        public static void checkForUpdate(string db)
        {
            {
                parentForm.InvokeMetastockBtnText("Downloading");
                parentForm.InvokeUpdateLblProgressBarMetastock(db + " Updating EOD data...");
            }

            checkForEODData(db, null);
            {
                parentForm.InvokeUpdateLblProgressBarMetastock(db + " Updating Securities...");
            }

            checkForChangeLog(db, "Securities_ChangeLog");
            {
                parentForm.InvokeUpdateLblProgressBarMetastock(db + " Updating Data Chains...");
            }

            checkForChangeLog(db, "Data_Chains_ChangeLog");
            {
                parentForm.InvokeUpdateLblProgressBarMetastock(db + " Processing Hist Daily Data...");
            }

            checkForChangeLog(db, "Hist_Daily_AddRemove");

        }

        /// <summary>
        /// Downloads the rows of one change log that are newer than the locally stored version,
        /// then hands them to the matching processor, which stores the new version. The call blocks
        /// until the download and processing are done.
        /// </summary>
        public static void checkForChangeLog(string db, string changeLogName)
        {
            DownloadEngine.downloaderForm.processLogMessage("MetaStock: checkForChangeLog");
            MetaData_M meta = new MetaData_M(db);
            // The stored version for this log sits in the db's MetaData_M settings under the log's
            // own name and defaults to 1. The server table name drops "_ChangeLog":
            // "Securities_ChangeLog" asks for "Securities", "Data_Chains_ChangeLog" asks for
            // "Data_Chains", and "Hist_Daily_AddRemove" is sent unchanged.
            long currentVersion = 1;
            string checkSettingsKey = changeLogName;
            if (meta.settings.ContainsKey(checkSettingsKey))
            {
                currentVersion = Utils.getInt64(meta.settings[checkSettingsKey]);
            }

            CydeToTable table = DownloadEngine.Instance.DownloadBullSystemTable(db, changeLogName.Replace("_ChangeLog", ""), currentVersion);

            int totalRecords = table.Table.Rows.Count;
            // Builds the count text for the log: 0 gives "0 record", 1 gives "1 record", 3 gives
            // "3 records".
            string recordString = totalRecords.ToString() + " record";
            if (totalRecords > 1)
            {
                recordString += "s";
            }

            DownloadEngine.downloaderForm.processLogMessage("REPORT Metastock " + db + ": Update " + changeLogName + " " + recordString);

            // Dispatch is by exact name inside the timing scope. The early returns still dispose
            // the Timing. A name matching none of the three downloads the table but changes
            // nothing.
            using (Timing timing = new Timing("REPORT Metastock " + db + ": Update " + changeLogName + " " + recordString, true))
            {
                if (changeLogName == "Securities_ChangeLog")
                {
                    processSecurities(db, table);
                    return;
                }
                if (changeLogName == "Data_Chains_ChangeLog")
                {
                    processDataChains(db, table);
                    return;
                }
                if (changeLogName == "Hist_Daily_AddRemove")
                {
                    processHistDailyAddRemove(db, table);
                }
            }
        }

        /// <summary>
        /// Replays history add/remove rows. HistAction "1" deletes the whole security from the
        /// folder named by its symbol's first letter; "0" and any other value change nothing. The
        /// version is saved after each row when the table has a DataVersion column whose value is
        /// longer than one character, so an interrupted run resumes after the last saved row.
        /// Without that column temp_dataversion stays "0", and the table's DataVersion is stored
        /// once after the loop. Zero rows also store table.DataVersion, and no division runs.
        /// </summary>
        public static void processHistDailyAddRemove(string db, CydeToTable table)
        {
            MetaData_M meta = new MetaData_M(db);
            string checkSettingsKey = "Hist_Daily_AddRemove";
            string symbol = "";
            string fStr = "";
            string dbFullPath = "";
            string temp_dataversion = "0";
            int count = 0;
            decimal progressPercentage = 0;

            int batchCount = 0;
            int i = 0;

            foreach (DataRow rw in table.Table.Rows)
            {
                i++;
                count++;

                // Percent of rows done, rounded by Math.Round's default to-even rule: row 1 of 8
                // is 12.5 and shows 12, row 3 of 8 is 37.5 and shows 38.
                progressPercentage = ((decimal)i / (decimal)table.Table.Rows.Count) * 100M;
                {
                    parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                }

                symbol = rw["Symbol"].ToString();
                fStr = symbol.Substring(0, 1);
                dbFullPath = MetastockPath + db + "\\" + fStr;
                if(table.Table.Columns.Contains("DataVersion"))
                {
                    temp_dataversion = rw["DataVersion"].ToString();
                }

                string tempHistAction = rw["HistAction"].ToString();// 0 - Add, 1 - Remove

                switch (tempHistAction)
                {

                    case "0": // add
                        break;
                    case "1": //Delete
                        DeleteSecurity(dbFullPath, symbol);
                        break;
                }
                if (temp_dataversion.Length > 1)
                {
                    meta.updateSettings(checkSettingsKey, temp_dataversion);
                }
            }
            // A one-character value here means no row version was kept, as with the initial "0",
            // so the whole table's version is stored. A longer last value was already saved inside
            // the loop.
            if (temp_dataversion.Length == 1)
            {
                meta.updateSettings(checkSettingsKey, table.DataVersion.ToString());
            }
        }

        /// <summary>
        /// Each row becomes a StockAdjustment. Change_Date is unboxed with a direct cast, so a
        /// DBNull there throws InvalidCastException, and nothing in this method catches it. Added
        /// rows apply an "Adjustment" factor to older prices or merge a "Class Change"; removed
        /// rows undo them; other descriptions are ignored. Version saving follows the same per-row
        /// and end-of-table rule as processHistDailyAddRemove.
        /// </summary>
        public static void processDataChains(string db, CydeToTable table)
        {
            MetaData_M meta = new MetaData_M(db);
            string checkSettingsKey = "Data_Chains_ChangeLog";
            string symbol = "";
            string fStr = "";
            string dbFullPath = "";
            string temp_dataversion = "0";
            StockAdjustment sa;
            int count = 0;
            decimal progressPercentage = 0;

            int batchCount = 0;
            int i = 0;

            foreach (DataRow rw in table.Table.Rows)
            {
                i++;
                count++;
            
                progressPercentage = ((decimal)i / (decimal)table.Table.Rows.Count) * 100M;

                {
                    parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                }

                // Table: Data_Chains_ChangeLog Save
                symbol = rw["Symbol"].ToString();

                sa = new StockAdjustment();
                sa.desc = rw["Description"].ToString();//2
                sa.date = (DateTime)rw["Change_Date"];//6

                sa.symbol = symbol;
                // previous symbol
                sa.prevSymbol = rw["Data_Symbol"].ToString();//4
                // Dilution factor (If the dilution is 10:2 then the figure should be 0.2
                sa.dilutionFactor = (float)Utils.getDecimal(rw["Dilution_Factor"]);//3
                fStr = symbol.Substring(0, 1);
                dbFullPath = MetastockPath + db + "\\" + fStr;
                if (table.Table.Columns.Contains("DataVersion"))
                {
                    temp_dataversion = rw["DataVersion"].ToString();
                }

                string tempHistAction = rw["HistAction"].ToString();// 0 - Add, 1 - Remove

                switch (tempHistAction)
                {

                    case "0": // add
                        // Adding an "Adjustment" scales prices dated before Change_Date through
                        // AdjustDataRecord. Adding a "Class Change" copies history from
                        // Data_Symbol into Symbol through ApplyClassChange. That method takes the
                        // db name rather than a letter folder, since the two symbols can sit in
                        // different letter folders.
                        switch (sa.desc)
                        {
                            case "Adjustment":
                                ApplyDilutionFactor(dbFullPath, sa);
                                break;
                            case "Class Change":
                                ApplyClassChange(db, sa);
                                break;
                        }
                        break;
                    case "1": //Delete
                        switch (sa.desc)
                        {
                            case "Adjustment":
                                // Undoing an adjustment applies the inverse factor: 0.2 becomes 5,
                                // so a close scaled from 10 to 2 returns to 10. AdjustDataRecord
                                // only scales when the security's most recent adjustment date is
                                // before the change date. If that date equals the change date D,
                                // it is first moved back to D-1. The inverse then runs on records
                                // up to D-1, and AdjustDataRecord writes the adjustment date back
                                // as D.
                                sa.dilutionFactor = 1 / sa.dilutionFactor;
                                if (getSecInfoBySymbol(dbFullPath, sa.symbol).lMostRecentAdjDate == Utils.getInt(sa.date.ToString("yyyyMMdd")))
                                {
                                    Dictionary<string, string> adjDict = new Dictionary<string, string>();
                                    adjDict.Add("adjdate", sa.date.AddDays(-1).ToString("yyyyMMdd"));
                                    UpdateSecurity(dbFullPath, sa.symbol, adjDict);
                                }
                                ApplyDilutionFactor(dbFullPath, sa);
                                break;
                            case "Class Change":
                                // Removing a class change deletes Symbol's records from its first
                                // stored date through the day before Change_Date. The empty first
                                // date makes DeleteRecordByDate start at the security's own first
                                // date.
                                DeleteRecordByDate(dbFullPath, sa.symbol, "", sa.date.AddDays(-1).ToString("yyyyMMdd"));
                                break;
                        }
                        break;
                }
                if (temp_dataversion.Length > 1)
                {
                    meta.updateSettings(checkSettingsKey, temp_dataversion);
                }
            }
            if (temp_dataversion.Length == 1)
            {
                meta.updateSettings(checkSettingsKey, table.DataVersion.ToString());
            }

        }

        /// <summary>
        /// Applies the Securities change log, where only add rows have an effect: they rename
        /// securities that already exist. Versions are stored the same way as in the other
        /// change-log processors.
        /// </summary>
        public static void processSecurities(string db, CydeToTable table)
        {

            DownloadEngine.downloaderForm.processLogMessage("   Metastock: Processing Securities");
            // Large logs are refused: at 5000 rows or more, nothing is processed and no version is
            // stored, so the next check asks for the same rows again.
            if(table.Table.Rows.Count >= 5000)
            {
                DownloadEngine.downloaderForm.processLogMessage("   Metastock: Too many Stocks To process: " + table.Table.Rows.Count + " records");
                return;
            }
            MetaData_M meta = new MetaData_M(db);
            string checkSettingsKey = "Securities_ChangeLog";
            string symbol = "";
            string fStr = "";
            string dbFullPath = "";
            string temp_dataversion = "0";
            int count = 0;
            decimal progressPercentage = 0;
            decimal recordStatPercent = 0;
            int batchCount = 0;
            int i = 0;


            try
            {
                foreach (DataRow rw in table.Table.Rows)
                {
                    i++;
                    count++;

                    progressPercentage = ((decimal)i / (decimal)table.Table.Rows.Count) * 100M;

                    {
                        parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                    }

                    // recordStatPercent holds the row number of the last log line, so a line is
                    // logged each time 100 more rows have passed. With 450 rows, rows 100, 200,
                    // 300 and 400 log and row 450 does not.
                    if((decimal)i - recordStatPercent >= 100)
                    {
                        DownloadEngine.downloaderForm.processLogMessage("      " + i + " of " + table.Table.Rows.Count);
                        recordStatPercent = i;
                    }

                    // Table: Securities_ChangeLog Save
                    symbol = rw["Symbol"].ToString();
                    // Rows with an empty symbol are skipped before their DataVersion is read, so
                    // such a row never advances the stored version by itself.
                    if (symbol.Length == 0)
                    {
                        continue;
                    }
                    fStr = symbol.Substring(0, 1);
                    dbFullPath = MetastockPath + db + "\\" + fStr;

                    if (table.Table.Columns.Contains("DataVersion"))
                    {
                        temp_dataversion = rw["DataVersion"].ToString();
                    }

                    string tempHistAction = rw["HistAction"].ToString();// 0 - Add, 1 - Remove

                    switch (tempHistAction)
                    {

                        // An add row renames the security to its Description. UpdateSecurity
                        // leaves the folder unchanged when the symbol is not there, so this path
                        // never creates a security. Remove rows do nothing here.
                        case "0": // add
                            Dictionary<string, string> dictionary = new Dictionary<string, string>();
                            dictionary.Add("name", rw["Description"].ToString());
                            UpdateSecurity(dbFullPath, symbol, dictionary);
                            break;
                        case "1": //Delete
                            break;
                    }
                    if (temp_dataversion.Length > 1)
                    {
                        meta.updateSettings(checkSettingsKey, temp_dataversion);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded and the version step below still runs. With no
                // DataVersion column, a failure part-way through still stores the whole table's
                // version.
                ex.ToString();
            }

            if (temp_dataversion.Length == 1)
            {
                meta.updateSettings(checkSettingsKey, table.DataVersion.ToString());
            }
        }

        /// <summary>
        /// Reports whether the db's own folder exists under the MetaStock root and logs the path
        /// when it does not. The letter subfolders are not checked.
        /// </summary>
        public static bool MetstockDataExists(string db)
        {
            string dbFullPath = MetastockPath + db + "\\";
            if (!Directory.Exists(dbFullPath))
            {
                Logger.LogInfo(db + " Metastock Path: " + dbFullPath + " doesn't exist");
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// The per-db EOD date is kept in config under "EodDate" plus the upper-cased db, e.g.
        /// "EodDateASX", as yyyyMMdd text. The fallback latestDate is returned when the key is
        /// missing or its value yields a date no later than DateTime.MinValue.
        /// </summary>
        public static DateTime getDateFromConfig(DateTime latestDate, string db)
        {
            string key = "EodDate" + db.ToUpper();
            if (Config.settings.ContainsKey(key))
            {
                DateTime configDate = Utils.getDateTime(Config.settings[key], "yyyyMMdd");
                if (configDate > DateTime.MinValue)
                {
                    return configDate;
                }
            }

            return latestDate;
        }

        /// <summary>
        /// Only ASX keeps this marker; for any other db the call does nothing. The stored date only
        /// moves forward: with a Friday stored, the Thursday before is ignored and the Monday after
        /// is written. With no key, getDateFromConfig returns eodDate itself, which is not later
        /// than eodDate, so the first date is always written.
        /// </summary>
        public static void UpdateEodDateConfig(DateTime eodDate, string db)
        {
            if (db != "ASX")
            {
                return;//Doing nothing.
            }

            DateTime configDate = getDateFromConfig(eodDate, db);

            if (configDate > eodDate)
            {
                return;
            }

            string key = "EodDate" + db.ToUpper();
            Config.updateSettings(key, eodDate.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// Fetches the missing days of prices one XML per weekday. The start is the local latest
        /// date from getLatestDateForDb, which for exchanges in Utils.exchangeContainingToday can
        /// be the second-newest stored date; in that case the newest day is fetched again. The end
        /// is the server's latest date. Nothing is done for a db that is not selected, or when the
        /// local date is before 2015.
        /// </summary>
        public static void checkForEODData(string db, DownloadNotificationEventHandler ev)
        {
            
            Logger.LogInfo(db + " Metastock checkForEODData");

            // if metastock db is not selected for downloading then return
            if (!DbIsSelected(db))
            {
                return;
            }

            {
                string prevDateKey = db + "previousDate";
                DateTime latestDate = getLatestDateForDb(db);
                if (db == "ASX")
                {
                    latestDate = getLatestDateForDb(db);
                }
                // A local latest date before 2015 stops the update here. This includes
                // DateTime.MinValue, which an empty db folder yields.
                if(latestDate.Year < 2015)
                {
                    return; // do not update anything earlier than this date
                }

                // Get The Latest date from the ASX to see if there are EOD we missed
                DateTime serverDate = DownloadEngine.GetLatestAvailableDownloadDate(latestDate, db, out dataVersion);

                // GetLatestAvailableDownloadDate stores into the static dataVersion through its
                // out parameter. The two log lines record both dates as yyyyMMdd.
                Logger.LogInfo("   Server Latest Date: " + serverDate.ToString("yyyyMMdd"));
                Logger.LogInfo("   Local Latest Date: " + latestDate.ToString("yyyyMMdd"));

                DateTime currentDate = latestDate.Date;
                DateTime prevDate = DateTime.MinValue;

                // The key db + "previousDate", e.g. "ASXpreviousDate", holds a day stored by the
                // loop below. If it equals the local latest date, fetching starts on the next day
                // instead of repeating that day.
                if (Config.settings.ContainsKey(prevDateKey))
                {
                    prevDate = Utils.getDateTime(Config.settings[prevDateKey], "yyyyMMdd");
                    if (prevDate == currentDate)
                    {
                        currentDate = currentDate.AddDays(1);
                    }
                }
                // Equal local and server dates end the check unless that date is today. In that
                // case the condition below decides whether today is fetched again.
                if (latestDate == serverDate)
                {
                    if(latestDate.ToString("yyyyMMdd") != DateTime.Today.ToString("yyyyMMdd")) // If the latest date is same as the all date then do nothing
                    {
                        return;
                    }
                }

                // Days are fetched when the server is ahead. For exchanges in
                // Utils.exchangeContainingToday, days are fetched whenever currentDate is not past
                // serverDate. That list is searched for ",ASX,"-style text, so it needs a comma on
                // both sides of each code, including the first and last. The loop runs from
                // currentDate through serverDate inclusive.
                if (latestDate < serverDate || Utils.exchangeContainingToday.IndexOf("," + db + ",") > -1)
                {
                    Logger.LogInfo("Metastock CurDate: " + currentDate.ToString("yyyyMMdd") + " ServerDate:" + serverDate.ToString("yyyyMMdd"));
                    // Loop from the current EOD date to the Latest date in Server
                    while (currentDate <= serverDate)
                    {

                        Logger.LogInfo("        Metastock Processing: " + currentDate.ToString("yyyyMMdd"));
                        //Skipping saturday and sunday
                        if (currentDate.DayOfWeek != DayOfWeek.Saturday && currentDate.DayOfWeek != DayOfWeek.Sunday)
                        {
                            // Saturdays and Sundays are skipped without a download. Each weekday
                            // is downloaded, written through UpdateMetastockDB with no event
                            // handler, and recorded by UpdateEodDateConfig, which changes config
                            // only for ASX.
                            XmlDocument oneEod = DownloadEngine.DownloadFromServer(db, currentDate);
                            UpdateMetastockDB(db, oneEod, null);
                            UpdateEodDateConfig(currentDate, db);


                            if (Utils.exchangeContainingToday.IndexOf("," + db + ",") > -1)
                            {
                                // Sydney local time comes from the Windows zone id "AUS Eastern
                                // Standard Time". FindSystemTimeZoneById throws
                                // TimeZoneNotFoundException when that id is not known to the
                                // system.
                                DateTime dateTimeSydney = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
                                //If it was an early download just before update save the date
                                string updateValue = "";
                                // Decides whether this day becomes the stored previousDate. With a
                                // stored value, a day before the server date is saved only if it
                                // is after the stored day and Sydney's hour is above 10, that is
                                // 11:00 or later. The server's own day is saved only when it is
                                // before today. With no stored value, any day before the server
                                // date is saved. Example: stored Monday, processing Tuesday,
                                // server Thursday, 11:15 in Sydney: Tuesday is saved.
                                if (Config.settings.ContainsKey(prevDateKey))
                                {
                                    if (currentDate < serverDate && prevDate < currentDate && dateTimeSydney.Hour > 10)
                                    {
                                        updateValue = currentDate.ToString("yyyyMMdd");
                                    }
                                    if (currentDate == serverDate)
                                    {
                                        if (serverDate.ToString("yyyyMMdd") != DateTime.Today.ToString("yyyyMMdd"))
                                        {
                                            if (serverDate < DateTime.Today) // serverdate is not past today
                                            {
                                                updateValue = currentDate.ToString("yyyyMMdd");
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    if (currentDate < serverDate)
                                    {
                                        updateValue = currentDate.ToString("yyyyMMdd");
                                    }
                                }

                                if (updateValue.Length > 0)
                                {
                                    Config.updateSettings(prevDateKey, updateValue);
                                }
                            }
                        }
                        currentDate = currentDate.AddDays(1);
                        // After each day, weekends included, the date moves on. When the next day
                        // is today by the machine's clock and Sydney time is before 10:30, the
                        // method returns. "HHmm" is compared as a number: 09:45 becomes 945, which
                        // is below 1030, so today is not fetched yet; at 10:30 the value is 1030
                        // and the loop goes on.
                        if (currentDate.Date == DateTime.Today)
                        {
                            ///time Zone is relevant. Change to the EST Australia Standard Time time zone
                            DateTime dateTimeSydney = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));

                            if (Convert.ToInt32(dateTimeSydney.ToString("HHmm")) < 1030)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }

        // ev event Handler for callbackk from Binary server download
        public static void TESTUpdateMetastockSecurityData(string db, XmlDocument data, DownloadNotificationEventHandler ev)
        {
            // Works on a fixed symbol and name. It applies the pending data chains for ASX,
            // renames the security in db's letter folder, and then deletes that security, so the
            // rename does not persist.
            string symbol = "ASHR";
            string name = "TEST";

            string firstLetter = symbol.Substring(0, 1);
            string dbFullPath = MetastockPath + db + "\\" + firstLetter;
            {
                adjustPriceByDataChain("ASX");

                // Change name of comany
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("name", name);
                UpdateSecurity(dbFullPath, symbol, dictionary);

                // Delete a solid record
                DeleteSecurity(dbFullPath, symbol);
            }

        }

        /// <summary>
        /// Applies data chains stored locally since the last run. An empty db means ASX. Chains
        /// later than the stored db + "LastAdjustmentDate" arrive in change-date order. An
        /// "Adjustment" whose factor is not 1 scales prices. Everything else, including an
        /// Adjustment with factor 1, goes to ApplyClassChange, which returns without change when
        /// Symbol equals Data_Symbol. The newest applied date is stored afterwards; with no rows,
        /// DateTime.MinValue is stored as yyyyMMdd text.
        /// </summary>
        private static void adjustPriceByDataChain(string db)
        {
            if(db.Length == 0)
            {
                db = "ASX";
            }
            //update price on the based on the Data_Chains in metastock
            // execute sql to get all dc from the local post db
            //foreach dc
            // adjust the price
            // save the data to metastock
            DateTime lastAdjustDate = DateTime.MinValue;
            if (Config.settings.ContainsKey(db + "LastAdjustmentDate"))
            {
                lastAdjustDate = Utils.getDateTime(Config.settings[db + "LastAdjustmentDate"], "yyyyMMdd");
            }
            List<StockAdjustment> stockAdjustments = getStockAdjustmentList(db, lastAdjustDate);
            string fStr = "";
            string dbFullPath = "";
            int result = -1;
            DateTime latestAdjDate = DateTime.MinValue;
            foreach (StockAdjustment sa in stockAdjustments)
            {
                fStr = sa.symbol.Substring(0, 1);
                dbFullPath = MetastockPath + db + "\\" + fStr;

                if (sa.desc == "Adjustment" && sa.dilutionFactor != 1)
                {
                    result = ApplyDilutionFactor(dbFullPath, sa);
                }
                else
                {
                    ApplyClassChange(db, sa);
                }

                if (sa.date > latestAdjDate)
                {
                    latestAdjDate = sa.date;
                }
            }

            Config.updateSettings(db + "LastAdjustmentDate", latestAdjDate.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// Opens a folder through MSFL. When the first attempt returns -365, it deletes the files
        /// matching "~*.*" in the folder itself, not in subfolders, and tries once more. The first
        /// failed delete stops the deleting and its exception is dropped, but the retry still
        /// happens. The second result is returned as it is, and cDirNumber comes from whichever
        /// open ran last.
        /// </summary>
        public static int OpenDirectory(string szDirectory, out sbyte cDirNumber, MSFL.OpenDirFlags iDirOpenFlags)
        {
            int result = MSFL.MSFL1.OpenDirectory(szDirectory, out cDirNumber, iDirOpenFlags);

            if(result == -365)
            {
                string[] tempFiles = Directory.GetFiles(szDirectory, "~*.*", SearchOption.TopDirectoryOnly);
                try
                {
                    foreach (string tempFile in tempFiles)
                    {
                        File.Delete(tempFile);
                    }
                }
                catch(Exception ex)
                {

                }
                result = MSFL.MSFL1.OpenDirectory(szDirectory, out cDirNumber, iDirOpenFlags);
            }

            return result;
        }

        /// <summary>
        /// Returns -1 without touching anything when Symbol equals Data_Symbol. Otherwise it opens
        /// both symbols' folders and creates the new symbol if it is missing. It then copies
        /// history up to the change date into the new symbol, taken from the previous MetaStock
        /// security or, when that is absent, from the local stock table. Finally it deletes the
        /// previous security if it shows no volume after the change date.
        /// </summary>
        public static int ApplyClassChange(string db, StockAdjustment sa)
        {
            //
            // Class change sample
            // BALS (buzz)   + BALSA(buzz) Class change | merge record
            int result = -1;

            //Note::: 
            // Merge Actual records not the dilution factors the dilutionfactor seems to remain as 1
            //a) Copy all records from symbol to the symbol being merged if the date is less than the change date. 
            //    e.g BALS --> BALSA
            //    Copy all BALS where date less than 20161227

            // Note: Technically the dilutionFactor for this Change should be applied prior to the 
            //  date of the Change but then subsequent dilution changes might be difficult to-apply
            //  The following works off the assumption that the diluted records of the target symbol
            //  remain as per the Dilution Factor but this may not always be true??

            if (sa.symbol != sa.prevSymbol)
            {
                // Either symbol being longer than three characters and containing "DA" anywhere,
                // not only at the end, makes this return 0 without change. "BDAX" is skipped;
                // "DAB" is not, since it is only three long.
                if((sa.symbol.Length > 3 && sa.symbol.Contains("DA")) || (sa.prevSymbol.Length > 3 && sa.prevSymbol.Contains("DA")) ) // skip any secs that have DA at the end
                {
                        return 0;
                }

                sbyte prevCDirNumber = 0;
                sbyte newCDirNumber = 0;
                MSFLSecurityInfo prevSecInfo = new MSFLSecurityInfo();
                MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
                //An episode where there a number of Class changes for the same change symbol (mostly incorrectly) one after the other.

                //Open the folder containing the symbol
                string prevSymLetter = sa.prevSymbol.Substring(0, 1);
                string prevSymDbFullPath = MetastockPath + db + "\\" + prevSymLetter;

                //Open the folder containing the change symbol otherwise create folder/symbol   
                string newSymLetter = sa.symbol.Substring(0, 1);
                string newSymDbFullPath = MetastockPath + db + "\\" + newSymLetter;

                if (Directory.Exists(newSymDbFullPath) == false)
                {
                    Utils.createFolder(newSymDbFullPath);
                }
                // Both open results go to result, so only the second decides whether
                // BuildMetaStockDirectory runs on the new folder. That folder is created first
                // when missing.
                result = OpenDirectory(prevSymDbFullPath, out prevCDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);
                result = OpenDirectory(newSymDbFullPath, out newCDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);

                if (result < 0)
                {
                    result = MSFL.MSFL1.BuildMetaStockDirectory(newCDirNumber);
                }

                // getSecInfoBySymbol returns the last security walked when there is no match,
                // hence the symbol comparison. A missing new symbol is added with its name cut to
                // 45 characters and the same field values UpdateMetastockDB uses for a new
                // security.
                secInfo = getSecInfoBySymbol(newCDirNumber, sa.symbol);
                //if the change symbol already exist in the directory then skip this 
                if (secInfo.szSymbol == null || secInfo.szSymbol != sa.symbol)
                {
                    secInfo = new MSFLSecurityInfo();
                    //create a symbol in the folder;
                    string name = Utils.getNameBySymbol(db, sa.symbol);
                    if (name.Length > 45)
                    {
                        name = name.Substring(0, 45);
                    }
                    secInfo.szSymbol = sa.symbol;
                    secInfo.szName = name;
                    secInfo.cPeriodicity = 68;//Convert.ToSByte("D");
                    secInfo.dwTotalSize = 44;
                    secInfo.lFirstDate = 18000101;
                    secInfo.lLastDate = 18000101;
                    secInfo.wDataAvailable = 127; // all data enabled
                    result = MSFL.MSFL1.AddSecurity(newCDirNumber, ref secInfo, IntPtr.Zero);
                }

                prevSecInfo = getSecInfoBySymbol(prevCDirNumber, sa.prevSymbol);

                MSFLPriceRecord record = new MSFLPriceRecord();
                // When Data_Symbol is not in MetaStock, rows from the local database are written
                // instead. Writing stops at the first row dated on or after the change date, so
                // those rows are taken in ascending date order. Each write passes true as the last
                // WriteDataRec argument, as elsewhere in this class.
                if (prevSecInfo.szSymbol == null || prevSecInfo.szSymbol.Length == 0 || prevSecInfo.szSymbol != sa.prevSymbol)
                {
                    // previous symbol doesnt exist so use the Data from the post database for the previous symbol
                    List<Stock> stockData = Utils.getStockDataBySymbol(db, sa.prevSymbol);
                    try
                    {

                        result = MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                        if (result >= 0)
                        {
                            foreach (Stock stk in stockData)
                            {
                                // pfff earlier than the date exit
                                if (stk.date >= sa.date)
                                {
                                    break;
                                }
                                record = new MSFLPriceRecord();
                                record.lDate = Convert.ToInt32(stk.date.ToString("yyyyMMdd"));
                                record.fOpen = (float)stk.open;
                                record.fHigh = (float)stk.high;
                                record.fLow = (float)stk.low;
                                record.fClose = (float)stk.close;
                                record.fVolume = (float)stk.volume;
                                result = MSFL.MSFL2.WriteDataRec(secInfo.hSecurity, ref record, true);
                            }
                        }
                    }
                    finally
                    {
                        MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
                    }

                }
                else
                {
                    // Write data directly from the previous symbol
                    try
                    {
                        result = MSFL.MSFL1.LockSecurity(prevSecInfo.hSecurity, LockTypes.READ_ONLY);
                        result = MSFL.MSFL1.SeekBeginData(prevSecInfo.hSecurity);
                        try
                        {

                            result = MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                            if (result >= 0)
                            {
                                // Copying from the old security starts at its first record and
                                // writes each record before the date check, so the first record on
                                // or after the change date is copied too. With records on the
                                // Friday before and the Tuesday after a Monday change, both are
                                // written and then the loop stops. The source holds a read-only
                                // lock and the target a normal lock.
                                while (MSFL.MSFL1.ReadDataRec(prevSecInfo.hSecurity, ref record) >= 0)
                                {
                                    DateTime tempDate = Utils.getDateTime(record.lDate.ToString(), "yyyyMMdd");
                                    result = MSFL.MSFL2.WriteDataRec(secInfo.hSecurity, ref record, true);
                                    if (tempDate >= sa.date)
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                        finally
                        {
                            MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
                        }
                    }
                    finally
                    {
                        MSFL.MSFL1.UnlockSecurity(prevSecInfo.hSecurity);
                    }


                }


                // When the last lock or write returned 0, the previous security's latest day with
                // volume is read before the directories close. The security is deleted only if
                // that day is on or before the change date. Otherwise both directories are simply
                // closed.
                if (result == 0)
                {
                    // only rremove the change didnt merge  
                    DateTime latestDate = getLatestDateWithVolume(prevSecInfo.hSecurity);

                    //Delete security and Index file
                    MSFL.MSFL1.CloseDirectory(prevCDirNumber);
                    MSFL.MSFL1.CloseDirectory(newCDirNumber);
                    //There are bugs when leaving symbols that has never merged. So need to remove empty symbols manually later
                    if (latestDate <= sa.date)
                    {
                        DeleteSecurity(prevSymDbFullPath, sa.prevSymbol);
                    }
                }
                else
                {
                    MSFL.MSFL1.CloseDirectory(prevCDirNumber);
                    MSFL.MSFL1.CloseDirectory(newCDirNumber);
                }
            }
            return result;
        }



        /// <summary>
        /// symPath must be the first-letter folder of sa.symbol. The change date is passed as
        /// AdjustDataRecord's lastDate, so only records up to the day before it are scaled.
        /// </summary>
        public static int ApplyDilutionFactor(string symPath, StockAdjustment sa)
        {
            return AdjustDataRecord(symPath, sa.symbol, sa.date, sa.dilutionFactor);
        }

        /// <summary>
        /// Reads Data_Chains rows from the db's SQLite database whose Change_Date is after
        /// lastDate, passed as "yyyy-MM-dd HH:mm:ss" text, in Change_Date order. Rows dated after
        /// the newest local MetaStock date are held back, and a later call picks them up, since
        /// LastAdjustmentDate is set only from applied rows. A missing table or a null connection
        /// gives an empty list. getLatestDateForDb opens the MetaStock folders to find that newest
        /// date.
        /// </summary>
        public static List<StockAdjustment> getStockAdjustmentList(string db, DateTime lastDate)
        {
            List<StockAdjustment> sal = new List<StockAdjustment>();
            if (DataUpdater.TableExists(db, "Data_Chains"))
            {
                DateTime latestDate = getLatestDateForDb(db);
                string sql = @"select * from Data_Chains
where Change_Date > @lastDate
Order by Change_date";
                StockAdjustment sa;
                using (SQLiteConnection conn = DataUpdater.CreateConnection(db))
                {
                    if (conn == null)
                    {
                        return sal;
                    }
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                    {
                        command.Parameters.AddWithValue("@lastDate", lastDate.ToString("yyyy-MM-dd HH:mm:ss"));
                        using (SQLiteDataReader sqlDataReader = command.ExecuteReader())
                        {
                            while (sqlDataReader.Read())
                            {

                                sa = new StockAdjustment();
                                sa.dilutionFactor = (float)sqlDataReader.GetDecimal(sqlDataReader.GetOrdinal("Dilution_Factor"));
                                sa.symbol = sqlDataReader["Symbol"].ToString();
                                sa.prevSymbol = sqlDataReader["Data_Symbol"].ToString();
                                sa.desc = sqlDataReader["Description"].ToString();
                                sa.date = sqlDataReader.GetDateTime(sqlDataReader.GetOrdinal("Change_Date"));
                                if (sa.date > latestDate) // the downloaded and updated eod data is not reflected dilutionfactor.
                                {
                                    continue;
                                }
                                sal.Add(sa);
                            }
                        }
                    }
                }
            }

            return sal;
        }



        /// <summary>
        /// AdjustDataRecord Modals
        /// 1. symbol: COH
        /// 2. path: Path that conatins the file with the symbol provided     
        /// 3. lastDate: Last date before the dilution factor is changed
        /// 4. dilutionFactor: Multiplier of the Close Price
        ///  
        /// sample usage 
        /// MSFL.MSFL1.LockSecurity(secInfo.hSecurity, MSFL.LockTypes.NORMAL);
        /// MSFL.MSFL2.AdjustData(secInfo.hSecurity, ref firstSecDate, ref lastSecDate, ref AdjPrice);
        /// MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
        /// </summary>
        /// <param name="path"></param>
        /// <param name="symbol"></param>
        /// <param name="lastDate"></param>
        /// <param name="dilutionFactor"></param>
        /// <returns></returns>
        public static int AdjustDataRecord(string path, string symbol, DateTime lastDate, float dilutionFactor)
        {

            // For a found security, reads the first record and then scales every record from that
            // one through the day before lastDate. Prices are multiplied and volume divided by the
            // factor: with 0.2, a close of 10 becomes 2 and a volume of 1000 becomes 5000. The
            // scaling runs only when the security's most recent adjustment date is before
            // lastDate. If the symbol is not found, the open status is returned and nothing
            // changes.
            int result = -1;

            // get symbol directory
            sbyte cDirNumber = 0;
            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
            try
            {
                result = OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);

                secInfo = getSecInfoBySymbol(cDirNumber, symbol);

                #region verify symbol is for the adjustment 
                if (secInfo.szSymbol == symbol)
                {
                    DateTime latestAdjDate = Utils.getDateTime(secInfo.lMostRecentAdjDate, "yyyyMMdd");

                    #endregion

                    #region Get first date
                    // last date that is not adjusted
                    // data trecord should be ordered by last
                    MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                    result = MSFL.MSFL1.SeekBeginData(secInfo.hSecurity);
                    MSFLPriceRecord record = new MSFLPriceRecord();
                    result = MSFL.MSFL1.ReadDataRec(secInfo.hSecurity, ref record);
                    if (result >= 0)
                    {
                        DateTime firstSecDate = Utils.getDateTime(record.lDate, "yyyyMMdd");
                        #endregion

                        #region Adjust close price
                        MSFL.MSFLAdjustPrice AdjPrice = new MSFL.MSFLAdjustPrice();
                        AdjPrice.cCloseOperator = 42; // *
                        AdjPrice.cHighOperator = AdjPrice.cCloseOperator; // *
                        AdjPrice.cLowOperator = AdjPrice.cCloseOperator; // *
                        AdjPrice.cOpenOperator = AdjPrice.cCloseOperator; // *
                        AdjPrice.cVolumeOperator = 47; // /
                        AdjPrice.fCloseAdjValue = dilutionFactor;
                        AdjPrice.fOpenAdjValue = AdjPrice.fCloseAdjValue;
                        AdjPrice.fLowAdjValue = AdjPrice.fCloseAdjValue;
                        AdjPrice.fHighAdjValue = AdjPrice.fCloseAdjValue;
                        AdjPrice.fVolumeAdjValue = AdjPrice.fCloseAdjValue;
                        #endregion

                        if(latestAdjDate < lastDate)
                        {
                            MSFL.MSFLDateTime firstSecDateTime = new MSFLDateTime(record.lDate, record.lTime);
                            MSFL.MSFLDateTime lastSecDateTime = getMSFLDateTime(lastDate.AddDays(-1));
                            result = MSFL.MSFL2.AdjustData(secInfo.hSecurity, ref firstSecDateTime, ref lastSecDateTime, ref AdjPrice);
                         }
                    }
                    MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
                    #region notify data chain version
                    // After a successful read or adjustment, the adjustment date is set to
                    // lastDate, so a second pass of the same chain is skipped by the check above;
                    // this also happens when no scaling ran. UpdateSecurity opens the same folder
                    // by path while this method still holds it, and its status becomes the return
                    // value.
                    if (result >= 0)
                    {
                        Dictionary<string, string> dictionary = new Dictionary<string, string>();
                        dictionary.Add("adjdate", lastDate.ToString("yyyyMMdd"));
                        result = UpdateSecurity(path, symbol, dictionary);
                    }
                    #endregion
                }

            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }

            return result;
        }

        /// <summary>
        /// Splits a DateTime into a yyyyMMdd integer and an HHmmss integer: 14:05:30 gives time
        /// 140530. AdjustDataRecord passes a midnight date, so the time part there is 0.
        /// </summary>
        public static MSFLDateTime getMSFLDateTime(DateTime dt)
        {
            return new MSFLDateTime(Utils.getInt(dt.ToString("yyyyMMdd")), Utils.getInt(dt.ToString("HHmmss")));
        }

        /// <summary>
        /// Opens the folder read-only, takes its first and last securities, and sorts that range
        /// through MSFL. Only the last lookup's status decides whether sorting runs, and the
        /// directory is closed in every case.
        /// </summary>
        public static int SortSecurities(string path)
        {
            int result = -1;

            sbyte cDirNumber = 0;
            MSFL.MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
            MSFL.MSFLSecurityInfo prevLastSecInfo = new MSFLSecurityInfo();
            try
            {
                result = OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_READONLY);

                result = MSFL.MSFL1.GetFirstSecurityInfo(cDirNumber, ref secInfo);
                result = MSFL.MSFL1.GetLastSecurityInfo(cDirNumber, ref prevLastSecInfo);

                if (result >= 0)
                {
                    result = MSFL.MSFL2.SortSecurities(secInfo.hSecurity, prevLastSecInfo.hSecurity);
                }
            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }

            return result;
        }

        /// <summary>
        /// Deletes the symbol's security from its letter folder when that folder exists. The return
        /// value is false in every case, and an empty symbol makes Substring throw.
        /// </summary>
        public static bool DeleteSymbolWithDb(string db, string symbol)
        {
            string fStr = symbol.Substring(0, 1);
            string dbFullPath = MetastockPath + db + "\\" + fStr;
            if (Directory.Exists(dbFullPath))
            {
                DeleteSecurity(dbFullPath, symbol);
            }
            return false;
        }

        /// <summary>
        /// An 8-character firstDate is used as the start; anything else, such as "", starts at the
        /// security's own first date. Records are deleted only when the start is numerically before
        /// lastDate, with both ends located by FIND_EXACT; equal start and end delete nothing.
        /// Returns the delete status, or the open status when the symbol is missing or the range is
        /// empty.
        /// </summary>
        public static int DeleteRecordByDate(string path, string symbol, string firstDate, string lastDate)
        {
            int result = -1;

            // get symbol directory
            sbyte cDirNumber = 0;
            try
            {
                result = OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);


                MSFL.MSFLSecurityInfo secInfo = getSecInfoBySymbol(cDirNumber, symbol);
                if (secInfo.szSymbol == symbol)
                {
                    MSFLDateTime firstDateTime = new MSFLDateTime(secInfo.lFirstDate, secInfo.lFirstTime);

                    if (firstDate.Length == 8)
                    {
                        firstDateTime = new MSFLDateTime(Utils.getInt(firstDate), 0);
                    }
                    else
                    {
                        firstDate = secInfo.lFirstDate.ToString();
                    }

                    MSFLDateTime lastDateTime = new MSFLDateTime(Utils.getInt(lastDate), 0);
                    if (Utils.getInt(firstDate) < Utils.getInt(lastDate))
                    {
                        result = MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                        result = MSFL.MSFL2.DeleteMultipleRecsByDates(secInfo.hSecurity, ref firstDateTime, FindModes.FIND_EXACT, ref lastDateTime, FindModes.FIND_EXACT);
                        MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
                    }
                }
            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }
            return result;
        }

        /// <summary>
        /// Removes the whole security, passing true to MSFL DeleteSecurity. When the symbol is not
        /// in the folder, nothing is removed and the open status is returned. The directory is
        /// closed in every case.
        /// </summary>
        public static int DeleteSecurity(string path, string symbol)
        {
            int result = -1;

            // get symbol directory
            sbyte cDirNumber = 0;
            try
            {
	            result = OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);
	            MSFLSecurityInfo secInfo = getSecInfoBySymbol(cDirNumber, symbol);
	            if (secInfo.szSymbol == symbol)
	            {
	                result = MSFL.MSFL1.DeleteSecurity(secInfo.hSecurity, true);
	            }
            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }
            return result;
        }

        /// <summary>
        /// update securities
        /// </summary>
        /// <param name="path"></param>
        /// <param name="symbol"></param>
        /// <param name="updateDict"></param>
        /// <returns></returns>
        public static int UpdateSecurity(string path, string symbol, Dictionary<string, string> updateDict)
        {
            // Only two keys are understood, matched case-insensitively: "name" sets a new name,
            // and "adjdate" sets a most recent adjustment date parsed as a yyyyMMdd integer. Other
            // keys are ignored. The update runs under a STRUCTURE lock and only for a symbol found
            // in the folder; otherwise the open status is returned and nothing changes.
            int result = -1;

            // get symbol directory
            sbyte cDirNumber = 0;
            try
            {
	            result = OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);
	            MSFLSecurityInfo secInfo = getSecInfoBySymbol(cDirNumber, symbol);
	            if (secInfo.szSymbol == symbol)
	            {
	                MSFLSecurityUpdate sec = new MSFLSecurityUpdate();
	                foreach (var key in updateDict)
	                {
	                    switch (key.Key.ToLower())
	                    {
	                        case "name":
	                            sec.szNewName = key.Value;
	                            sec.bUpdateName = 1;
	                            break;
                            case "adjdate":
                                sec.lNewMostRecentAdjDate = Utils.getInt(key.Value);
                                sec.bUpdateAdjDate = 1;
                                break;
	                    }

	                }
	                MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.STRUCTURE);
	                result = MSFL.MSFL1.UpdateSecurity(secInfo.hSecurity, ref sec);
	                MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
                }
            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }
            
            return result;
        }
        /// <summary>
        /// Walks the open directory from its first security until the symbol matches or a call
        /// fails. On no match the last security read is returned, not an empty one, and an empty
        /// directory gives a default struct with a null symbol. Callers therefore compare szSymbol
        /// before using the result. The walk is linear in the number of securities.
        /// </summary>
        public static MSFLSecurityInfo getSecInfoBySymbol(sbyte dirID, string symbol)
        {
            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
            int result = MSFL.MSFL1.GetFirstSecurityInfo(dirID, ref secInfo);
            while (result >= 0)
            {

                if (secInfo.szSymbol == symbol)
                {
                    break;
                }
                result = MSFL.MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
            }
            return secInfo;
        }



        /// <summary>
        /// Opens the folder, finds the symbol, and closes the folder again before returning, so the
        /// returned handle belongs to a closed directory. processDataChains reads only
        /// lMostRecentAdjDate from it.
        /// </summary>
        public static MSFLSecurityInfo getSecInfoBySymbol(string path, string symbol)
        {

            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
            sbyte cDirNumber = 0;
            try
            {
                OpenDirectory(path, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);
                secInfo = getSecInfoBySymbol(cDirNumber, symbol);
            }
            finally
            {
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }
            return secInfo;
        }

        /// <summary>
        /// Matches the upper-cased db against the pipe-wrapped config list, so "asx" and "ASX" both
        /// match "ASX|NZX", while a list written in lower case matches nothing. The db folder must
        /// also exist under the MetaStock root.
        /// </summary>
        public static bool DbIsSelected(string db)
        {
            string dbPath = MetastockPath + db;
            string checkedDbs = "|" + (Config.settings.ContainsKey("MetastockCheckedDbs") ? Config.settings["MetastockCheckedDbs"] : "") + "|" ;
            bool isSelected = false;
            if ((checkedDbs.IndexOf("|"+db.ToUpper()+"|")) > -1 && Directory.Exists(MetastockPath + db))
            {
                isSelected = true;
            }

            return isSelected;
        }

        /// <summary>
        /// ev Event handler to 
        /// to tell Downloader UI
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="ev"></param>
        public static void UpdateMetastockDB(string db, XmlDocument data, DownloadNotificationEventHandler ev)
        {

            // Writes one day's price rows from the XML into the db's letter folders. Rows come
            // from /data[@type='<db>.eod']/row with the attributes d, s, o, h, l, c and vol. The
            // date format, yyyyMMdd or yyyyMMddHHmmss, is taken from the first row whose d has 8
            // or 14 characters. If the parsed first date is DateTime.MinValue, nothing is written.
            // Progress goes to ev when it is given, otherwise to parentForm.
            if (!DbIsSelected(db))
            {
                return;
            }
            if (db.Length == 0)
            {
                db = "asx";
            }

            XmlNodeList eodList = data.SelectNodes("/data[@type='" + db.ToLower() + ".eod']/row");
            int i = 0;

            string date = "";
            DateTime eodDate;
            string symbol = "";
            bool getDbPath = true;
            string firstLetter = "";
            string nextLetter = "";
            string dbFullPath = "";
            bool addNewData = false;
            decimal progressPercentage;
            MSFLPriceRecord record = new MSFLPriceRecord();

            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();

            bool loadDirFromFile = false;
            int result = 0;
            BelbeNix.MetaStock.Helpers.InitMetaStock();

            sbyte cDirNumber = 0;

            // Get the first date
            Dictionary<string, MSFLSecurityInfo> metastockDbList = new Dictionary<string, MSFLSecurityInfo>();

            // get the first node and get the expected date time format
            string strDateFormat = "";
            foreach (XmlNode node in eodList)
            {
                date = node.Attributes["d"].Value;
                if (date.Length == 8)
                {
                    break;
                }
                else if (date.Length == 14)
                {
                    break;
                }
            }
            strDateFormat = "yyyyMMdd";
            if (date.Length == 14)
            {
                strDateFormat += "HHmmss";
            }
            DateTime firstDate = Utils.getDateTime(date, strDateFormat);
            if (firstDate == DateTime.MinValue)
            {
                return;
            }
            using (Timing timing = new Timing("REPORT Metastock " + db + ": Update EOD for " + firstDate.ToString("dd/MM/yyyy"), true))
            {
                foreach (XmlNode node in eodList)
                {
                    // The shared canceled flag is cleared here as it stops the loop, so the next
                    // call starts fresh. The later check before a write breaks without clearing
                    // it.
                    if (canceled)
                    {
                        canceled = false;
                        break;
                    }
                    addNewData = false;
                    i++;
                    date = node.Attributes["d"].Value;
                    // A date longer than 8 characters is parsed with its time, but only the
                    // yyyyMMdd part goes into the record. A 14-character date and an 8-character
                    // date on the same day therefore get the same record date.
                    if (date.Length > 8)
                    {
                        eodDate = DateTime.ParseExact(node.Attributes["d"].Value, "yyyyMMddHHmmss", null);
                    }
                    else
                    {
                        eodDate = DateTime.ParseExact(node.Attributes["d"].Value, "yyyyMMdd", null);
                    }
                    symbol = node.Attributes["s"].Value;

                    progressPercentage = ((decimal)i / (decimal)eodList.Count) * 100M;

                    if (ev != null)
                    {
                        ev(db + " Metastock: Date[" + eodDate.ToString("yyyyMMdd") + "] is currently being updated...", Convert.ToInt32(Math.Round(progressPercentage)), false, DownloadNotificationEventStatus.INFO, string.Empty);
                    }
                    else
                    {
                        parentForm.InvokeUpdateLblProgressBarMetastock(db + " Metastock: Date[" + eodDate.ToString("yyyyMMdd") + "] is currently being updated...");
                        parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                    }

                    record = new MSFLPriceRecord();
                    record.lDate = Convert.ToInt32(eodDate.ToString("yyyyMMdd"));
                    record.fOpen = (float)Utils.getDecimal(node.Attributes["o"].Value);
                    record.fHigh = (float)Utils.getDecimal(node.Attributes["h"].Value);
                    record.fLow = (float)Utils.getDecimal(node.Attributes["l"].Value);
                    record.fClose = (float)Utils.getDecimal(node.Attributes["c"].Value);
                    record.fVolume = (float)Utils.getDecimal(node.Attributes["vol"].Value);

                    // skip nodes without a close price
                    if (record.fClose == 0)
                    {
                        continue;
                    }
                    if (getDbPath)
                    {
                        getDbPath = false;
                        // Only the first row that passes the close-price check is tested for
                        // "|||". Its symbol is cut at the first pipe, so "ABC|||X" becomes "ABC".
                        if (symbol.IndexOf("|||") > -1)
                        {
                            symbol = symbol.Substring(0, symbol.IndexOf("|"));
                        }
                    }

                    nextLetter = symbol.Substring(0, 1);
                    // A folder is opened only when the first letter changes from the previous
                    // row's. Rows grouped by letter open each folder once; rows with alternating
                    // letters reopen and reload it every time. On a switch, the previous directory
                    // is closed, the new folder is created if needed, and its securities are
                    // loaded into metastockDbList by symbol. If opening fails,
                    // BuildMetaStockDirectory runs instead.
                    if (nextLetter != firstLetter)
                    {
                        dbFullPath = MetastockPath + db + "\\" + nextLetter;// Always a letter or pipe '|'

                        bool justCreatedDbDirectory = false;
                        if (!Directory.Exists(dbFullPath))
                        {
                            Directory.CreateDirectory(dbFullPath);
                            justCreatedDbDirectory = true;
                        }

                        if (firstLetter.Length > 0)
                        {
                            MSFL.MSFL1.CloseDirectory(cDirNumber);
                        }

                        result = OpenDirectory(dbFullPath, out cDirNumber, MSFL.OpenDirFlags.OPEN_NORMAL);
                        // For a folder created just now, the branch below is chosen by
                        // GetFirstSecurityInfo's status rather than by the open status.
                        if (justCreatedDbDirectory)
                        {
                            result = MSFL.MSFL1.GetFirstSecurityInfo(cDirNumber, ref secInfo);
                        }
                        // directory already exist get all the securities
                        if (result >= 0)
                        {
                            metastockDbList = getAllMetaStockSecurities(cDirNumber);
                        }
                        else
                        {
                            // build directory dir is empty;
                            result = MSFL.MSFL1.BuildMetaStockDirectory(cDirNumber);
                        }
                    }

                    // Symbols not yet in the folder are created, and this row's price is then
                    // written to the new security when the add succeeds.
                    if (!metastockDbList.ContainsKey(symbol))
                    {
                        // The name is cut to 45 characters, and the fixed field values match those
                        // ApplyClassChange uses. If AddSecurity returns anything other than 0, the
                        // row is dropped without a write.
                        string name = Utils.getNameBySymbol(db, symbol);
                        if (name.Length > 45)
                        {
                            name = name.Substring(0, 45);
                        }
                        secInfo = new MSFLSecurityInfo();
                        secInfo.szSymbol = symbol;
                        secInfo.szName = name;
                        secInfo.cPeriodicity = 68;//Convert.ToSByte("D");
                        secInfo.dwTotalSize = 44;
                        secInfo.lFirstDate = 18000101;
                        secInfo.lLastDate = 18000101;
                        secInfo.wDataAvailable = 127; // all data enabled
                        result = MSFL.MSFL1.AddSecurity(cDirNumber, ref secInfo, IntPtr.Zero);
                        if (result == 0)
                        {
                            // Immediately save symol to the metastock dictionary
                            metastockDbList.Add(secInfo.szSymbol, secInfo);
                            addNewData = true;
                        }
                    }
                    else
                    {
                        // A symbol already loaded for this folder is written using the info cached
                        // when the folder was opened, without a new lookup.
                        secInfo = metastockDbList[symbol];
                        addNewData = true;
                    }

                    if (addNewData)
                    {
                        if (canceled)
                        {
                            break;
                        }
                        try
                        {
                            // loadDirFromFile is false throughout this method, so each write takes
                            // its own NORMAL lock. The finally unlocks even if the write throws.
                            if (!loadDirFromFile)// if the loaddirFromFile was done already then no need to load again
                            {
                                result = MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                            }
                            result = MSFL.MSFL2.WriteDataRec(secInfo.hSecurity, ref record, true);

                        }
                        finally
                        {
                            MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);

                        }
                    }
                    firstLetter = nextLetter;
                }

                // Closes the directory of the last letter once all rows are handled or a cancel
                // has broken the loop.
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }

        }

        /// <summary>
        /// Writes one record to the security under a NORMAL lock, with the same final WriteDataRec
        /// argument that UpdateMetastockDB uses.
        /// </summary>
        public static void UpdateData(sbyte dirID, MSFLSecurityInfo secInfo, MSFLPriceRecord record)
        {
            DateTime lastSecDate = Utils.getDateTime(secInfo.lLastDate, "yyyyMMdd");
            DateTime newSecDate = Utils.getDateTime(record.lDate, "yyyyMMdd");
            MSFLDateTime secDate = new MSFLDateTime(record.lDate, record.lTime);
            MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
            MSFL.MSFL2.WriteDataRec(secInfo.hSecurity, ref record, true);
            MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);

        }

        /// <summary>
        /// Maps each symbol in the open directory to its security info, walking from the first
        /// security through the next ones until a call fails. Dictionary.Add throws
        /// ArgumentException if two securities share a symbol, and that exception leaves
        /// UpdateMetastockDB.
        /// </summary>
        public static Dictionary<string, MSFLSecurityInfo> getAllMetaStockSecurities(sbyte dirID)
        {
            Dictionary<string, MSFLSecurityInfo> data = new Dictionary<string, MSFLSecurityInfo>();
            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
            int result = MSFL.MSFL1.GetFirstSecurityInfo(dirID, ref secInfo);
            if (result >= 0)
            {
                data.Add(secInfo.szSymbol, secInfo);
            }


            while (result >= 0)
            {
                result = MSFL.MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
                if (result >= 0)
                {
                    data.Add(secInfo.szSymbol, secInfo);
                }

            }
            return data;
        }

        /// <summary>
        /// file can be corrupted with random dates so there should be a check the latest date found e.g
        /// if there is 100 days of date sequentiallyn but one of the dates is out of wack then rely on 
        /// the last 
        /// Return the latest available file in the metastock directory
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static DateTime getLatestDateForDb(string db)
        {
            //Each Db Has their own directories or single letters 
            string[] dbFolders = Directory.GetDirectories(MetastockPath + db);
            // Estimates the newest local price date from the last dates of securities, sampling
            // only the first two letter folders that Directory.GetDirectories returns. The counter
            // i grows once per security step and is checked only before opening the next folder,
            // so the second folder is read only when the first took fewer than 120 steps.
            // latestDate starts from the first folder's first security. A missing db folder makes
            // GetDirectories throw.
            DateTime latestDate = DateTime.MinValue;
            int index = 0;

            DateTime secondLatestDate = DateTime.MinValue;
            DateTime anotherDate;
            sbyte cDirNumber = 0;
            int result = 0;
            int firstCurrentDate = 0;
            int i = 0;
            MSFLSecurityInfo secInfo = new MSFLSecurityInfo();

            for (; index < 2 && index < dbFolders.Length && i < 120; index++)
            {
                result = OpenDirectory(dbFolders[index], out cDirNumber, MSFL.OpenDirFlags.OPEN_READONLY);
                int count = 0;

                // This call is essential before GetSecurityInfo can be invoked
                result = MSFL.MSFL1.GetSecurityCount(cDirNumber, out count);
                result = MSFL.MSFL1.GetFirstSecurityInfo(cDirNumber, ref secInfo);

                if (latestDate == DateTime.MinValue)
                {
                    latestDate = Utils.getDateTime(secInfo.lLastDate, "yyyyMMdd");
                }
                while (result >= 0)
                {
                    result = MSFL.MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
                    if (result >= 0)
                    {
                        anotherDate = Utils.getDateTime(secInfo.lLastDate, "yyyyMMdd");
                        if (secondLatestDate > anotherDate && anotherDate < latestDate)
                        {
                            secondLatestDate = anotherDate;

                        }
                        // When a newer date arrives, the old latest drops to second place.
                        // Securities ending on Friday and then Monday leave Monday as latest and
                        // Friday as second.
                        if (anotherDate > latestDate)
                        {

                            secondLatestDate = latestDate;
                            latestDate = anotherDate;

                        }
                        else
                        {
                            // do a shortened version for non-asx dbs
                            if (Utils.exchangeContainingToday.IndexOf("," + db + ",") > -1)
                            {

                                // For exchanges in the today list, a date strictly between second
                                // and latest raises second. Otherwise, a gap from second to latest
                                // wider than one day, or three days when latest is a Monday,
                                // triggers a read of one record of this security dated between the
                                // day before latest and latest. A date found there replaces second
                                // only if it lies strictly between them. Example: latest
                                // Wednesday, second the previous Friday: 5 days exceeds 1, so the
                                // read runs.
                                if (anotherDate > secondLatestDate && anotherDate < latestDate)
                                {
                                    secondLatestDate = anotherDate;
                                }
                                else
                                {
                                    int noOfDaysAccount = 1; // allow one date. If three dates are the same then that must mean there's a missing day
                                    if (latestDate.DayOfWeek == DayOfWeek.Monday)
                                    {
                                        noOfDaysAccount = 3; // weekends
                                    }

                                    if ((latestDate - secondLatestDate).TotalDays > noOfDaysAccount)
                                    {
                                        //different day
                                        DateTime date = getPreviousDate(secInfo, latestDate);
                                        if (date > secondLatestDate && date < latestDate)
                                        {
                                            secondLatestDate = date;
                                        }

                                    }
                                }
                            }
                        }
                    }
                    i++;
                }
                MSFL.MSFL1.CloseDirectory(cDirNumber);
            }

            // For exchanges in the today list, the second-newest date is returned instead of the
            // newest in two cases. The first is when no previousDate is stored. The second is when
            // the stored one is within 5×365 days of now and is either before the second-newest
            // date or the newest date is today. checkForEODData then fetches the newest local day
            // again. Example: newest Monday, second Friday, no stored key: Friday is returned.
            if (Utils.exchangeContainingToday.IndexOf("," + db + ",") > -1)
            {
                bool getSecondLatestDate = false;

                string prevDateKey = db + "previousDate";
                if (!Config.settings.ContainsKey(prevDateKey))
                {
                    getSecondLatestDate = true;
                }
                else
                {
                    DateTime prevDate = Utils.getDateTime(Config.settings[prevDateKey], "yyyyMMdd");
                    if ((DateTime.Now - prevDate).TotalDays < (365 * 5))
                    {
                        if (prevDate < secondLatestDate || latestDate.ToString("yyyyMMdd") == DateTime.Today.ToString("yyyyMMdd"))
                        {
                            getSecondLatestDate = true;
                        }
                    }
                }
                if (getSecondLatestDate)
                {
                    latestDate = secondLatestDate;
                }
            }


            return latestDate;
        }

        /// <summary>
        /// Reads up to 9999 records over the whole stored range and scans from the newest back to
        /// the first one with volume above 0. DateTime.MinValue means no record had volume or there
        /// were no records. GetRawData throws when its lock or info call fails.
        /// </summary>
        public static DateTime getLatestDateWithVolume(IntPtr hSec)
        {
            MSFLSecurityInfo secInfoPtr;
            List<MSFLPriceRecord> data = new List<MSFLPriceRecord>();
            GetRawData(hSec, out data, out secInfoPtr, DateTime.MinValue, DateTime.MaxValue, 9999);

            for (int i = data.Count - 1; i >= 0; i--)
            {
                MSFLPriceRecord record = data[i];
                if (record.fVolume > 0)
                {
                    return Utils.getDateTime(record.lDate, "yyyyMMdd");
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Locks the whole file, clamps the range to the security's stored first and last dates,
        /// positions the reader, and then reads by dates into an array of count slots; count comes
        /// back as the number read. A failed lock throws before the try, so no unlock follows it. A
        /// failed read returns an empty list. The checked failures before the read throw
        /// MetaStockApiException, and the finally still unlocks.
        /// </summary>
        public static void GetRawData(IntPtr hSec, out List<MSFLPriceRecord> data, out MSFLSecurityInfo secInfo, DateTime minDate, DateTime maxDate, int maxRecords)
        {
            data = null;
            secInfo = new MSFLSecurityInfo();
            int result = MSFL.MSFL1.LockSecurity(hSec, LockTypes.FILE);

            if (result < 0)
            {
                throw new MetaStockApiException(result);
            }

            try
            {
                result = MSFL.MSFL1.GetSecurityInfo(hSec, ref secInfo);
                if (result < 0)
                {
                    throw new MetaStockApiException(result);
                }
                MSFLDateTime minDateTime = new MSFLDateTime(secInfo.lFirstDate, secInfo.lFirstTime);

                MSFLDateTime maxDateTime = new MSFLDateTime(secInfo.lLastDate, secInfo.lLastTime);


                if (minDate > minDateTime.DateTime)
                {
                    minDateTime.DateTime = minDate;
                }
                if (maxDate < maxDateTime.DateTime)
                {
                    maxDateTime.DateTime = maxDate;
                }

                Int16 count = -1;

                // Optimization:
                if (maxRecords != Int32.MaxValue)
                {
                    // With a record cap, count starts as the cap cast to Int16. With no upper
                    // date, the end index and count are the stored record count. The start
                    // position is index - cap + 1, clamped to 1..recordCount: 500 records with the
                    // 9999 cap give 500 - 9999 + 1, so position 1 is used and all 500 are read. A
                    // lower date seeks there instead when its index lies past that position.
                    Int32 index = 0;
                    Int16 recordCount = 0;
                    result = MSFL.MSFL1.GetDataRecordCount(hSec, ref recordCount);

                    count = (Int16)maxRecords;


                    if (maxDate < DateTime.MaxValue)
                    {
                        result = MSFL.MSFL1.FindDataDate(hSec, ref maxDateTime, ref index, MSFL.FindModes.FIND_EXACT);
                    }
                    else
                    {
                        index = recordCount;
                        count = recordCount;
                    }



                    Int16 pos = (Int16)(index - maxRecords + 1);
                    if (pos < 1)
                    {
                        pos = 1;
                    }
                    if (pos > recordCount)
                    {
                        pos = recordCount;
                    }

                    bool useFind = false;
                    if (minDate != DateTime.MinValue)
                    {
                        result = MSFL.MSFL1.FindDataDate(hSec, ref minDateTime, ref index, MSFL.FindModes.FIND_NEXT);
                        if (index > pos)
                        {
                            useFind = true;
                        }
                    }

                    if (!useFind && pos > 1)
                    {
                        result = MSFL.MSFL1.FindDataRec(hSec, pos, ref minDateTime);
                    }
                }


                if (result < 0)
                {
                    throw new MetaStockApiException(result);
                }

                // Without a cap, count is the day span of the range, or the stored record count
                // when the span exceeds 10000 days. A 30-day range allocates 30 slots.
                if (count == -1)
                {
                    int difference = (maxDateTime.DateTime - minDateTime.DateTime).Days;
                    if (difference > 10000)
                    {
                        Int16 recordCount = 0;
                        result = MSFL.MSFL1.GetDataRecordCount(hSec, ref recordCount);
                        if (result < 0)
                        {
                            throw new MetaStockApiException(result);
                        }
                        count = recordCount;
                    }
                    else
                    {
                        count = (Int16)difference;
                    }
                }

                MSFLPriceRecord[] records = new MSFLPriceRecord[count];

                result = MSFL.MSFL2.ReadMultipleRecsByDates(hSec, records, ref minDateTime, ref maxDateTime, ref count, MSFL.FindModes.FIND_NEXT);

                data = new List<MSFLPriceRecord>();
                if (result < 0)
                {
                    return;
                }
                for (int i = 0; i < count; i++)
                {
                    data.Add(records[i]);
                }
            }
            finally
            {
                MSFL.MSFL1.UnlockSecurity(hSec);
            }
        }

        /// <summary>
        /// Reads at most one record dated from the day before lastestDate through lastestDate,
        /// using FIND_EXACT, under a NORMAL lock that the finally releases.
        /// </summary>
        public static DateTime getPreviousDate(MSFLSecurityInfo secInfo, DateTime lastestDate)
        {
            Int16 recordCount = 1;
            MSFLDateTime prevMSFDateTime = getMSFLDateTime(lastestDate.AddDays(-1));
            MSFLDateTime lastMSFDateTime = getMSFLDateTime(lastestDate);

            MSFLPriceRecord[] prices = new MSFLPriceRecord[recordCount];
            try
            {

                MSFL.MSFL1.LockSecurity(secInfo.hSecurity, LockTypes.NORMAL);
                MSFL.MSFL2.ReadMultipleRecsByDates(secInfo.hSecurity, prices, ref prevMSFDateTime, ref lastMSFDateTime, ref recordCount, FindModes.FIND_EXACT);
                if (prices.Length > 0)
                {
                    return Utils.getDateTime(prices[0].lDate, "yyyyMMdd");
                }
            }
            finally
            {
                MSFL.MSFL1.UnlockSecurity(secInfo.hSecurity);
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// One data-chain change. symbol is the code after the change and prevSymbol the code it
        /// came from. desc, "Adjustment" or "Class Change", decides the action, and date is the
        /// change date; adjustments cover records before it. Being a struct, it is copied on
        /// assignment.
        /// </summary>
        public struct StockAdjustment
        {
            public string symbol;
            public string prevSymbol;
            public DateTime date;
            public float dilutionFactor;
            public string desc;
        }

        /// <summary>
        /// Overrides the configured MetaStock root when it is non-empty; MetastockPath reads it.
        /// </summary>
        private static string _metastockPath = "";
        /// <summary>
        /// Shared stop flag read by the EOD write loop, the zip streaming loop and the extraction
        /// handler. UpdateMetastockDB and DownloadMetastockDataFromServer clear it.
        /// </summary>
        public static bool canceled = false;
        /// <summary>
        /// Last version handed back by GetLatestAvailableDownloadDate through its out parameter in
        /// checkForEODData.
        /// </summary>
        public static long dataVersion = 0;

        /// <summary>
        /// Download root taken from the "MetastockServerUrl" app setting, with a built-in fallback.
        /// It must end with "/" because paths are appended directly, as in serverUrl +
        /// "Download/MetastockData/ASX_M.zip".
        /// </summary>
        public static string serverUrl = System.Configuration.ConfigurationManager.AppSettings["MetastockServerUrl"] ?? "https://datahost.example/";
        /// <summary>
        /// Name of the db being downloaded. downloadMetastockDb sets it, and CallResponse and
        /// unzipFile read it for labels and folder moves. Being a single static, it holds one
        /// download's name at a time.
        /// </summary>
        private static string _DB = "";
        private static bool downloading = false;

        /// <summary>
        /// Builds the address of "&lt;db&gt;_M.zip" and logs in with the stored user id and
        /// password, so the login cookies go on the request. It then streams and unpacks the zip on
        /// the calling thread. A login failure throws out of FillCredentials, since that call is
        /// not inside CallResponse's catch.
        /// </summary>
        public static void downloadMetastockDb(string db)
        {
            Settings s = Settings.Instance;

            ResourceLocation rl = new ResourceLocation();
            rl.Login = s.UserID;
            rl.Password = s.Password;
            rl.Authenticate = true;

            rl.URL = serverUrl + "Download/MetastockData/" + db + "_M.zip";

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(rl.URL);

            _DB = db;

            FillCredentials(request, rl);

            CallResponse(request);
            return;
        }

        /// <summary>
        /// Streams the response in 1024-byte blocks into temp_M.zip at the MetastockPath root.
        /// Progress needs a Content-Length header: a missing or unparsable one leaves fileSize at 0
        /// and the bar untouched, while with 2048000 bytes, 1024000 received shows 50. Cancel is
        /// checked after each read, and a cancelled file is left on disk without unzipping.
        /// Exceptions end the method without being rethrown.
        /// </summary>
        private static void CallResponse(HttpWebRequest request)
        {
            int progress = 0;

            parentForm.InvokeUpdateLblProgressBarMetastock("Downloading " + _DB + "...");
            try
            {
            
                using (WebResponse webResponse = request.GetResponse())
                {
                    HttpWebResponse response = (HttpWebResponse)webResponse;
                    int fileSize;
                    int.TryParse(response.Headers.Get("Content-Length"), out fileSize);
                    byte[] buffer = new byte[1024];
                    decimal progressPercentage;
                    FileStream localFileStream = System.IO.File.Create(MetastockPath + "temp_M.zip");
                    Stream stream = response.GetResponseStream();
                    try
                    {
                        int currentDataSize = stream.Read(buffer, 0, buffer.Length);
                        while (currentDataSize > 0)
                        {
                            localFileStream.Write(buffer, 0, currentDataSize);
                            progress += currentDataSize;
                            if (fileSize > 0)
                            {
                                progressPercentage = ((decimal)progress / fileSize) * 100M;
                                parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                            }
                            currentDataSize = stream.Read(buffer, 0, buffer.Length);
                            if (canceled)
                            {
                                break;
                            }
                        }
                    }
                    finally
                    {
                        stream.Close();
                    }
                    localFileStream.Flush();
                    localFileStream.Close();
                    downloading = false;

                    if (canceled == false)
                    {
                        unzipFile(MetastockPath + "temp_M.zip");

                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Extracts into a temp folder under the root, overwriting existing files, and deletes the
        /// zip. An existing db folder is then emptied and removed, and temp\&lt;db&gt; is moved
        /// into its place. Loose files in temp move to the root, replacing same-named ones, and
        /// temp is deleted. Directory.Delete without recursion throws if temp still holds a folder,
        /// so this last step succeeds only when the archive held no other folder. Errors are
        /// logged, not rethrown.
        /// </summary>
        public static void unzipFile(string path)
        {
            try
            {
                parentForm.InvokeUpdateLblProgressBarMetastock("Extracting " + _DB + "...");
                using (ZipFile zippy = ZipFile.Read(path))
                {
                    zippy.Password = "ZIP_PASSWORD_PLACEHOLDER";
                    zippy.ExtractProgress += zippy_ExtractProgress;
                    zippy.ExtractAll(MetastockPath + "//temp//", ExtractExistingFileAction.OverwriteSilently);
                }

                File.Delete(path);

                // Copy the directories
                if (Directory.Exists(MetastockPath + _DB)) // Overwrite
                {
                    Utils.Empty(new System.IO.DirectoryInfo(MetastockPath + _DB));
                    Directory.Delete(MetastockPath + _DB);
                }

                Directory.Move(MetastockPath + "temp\\" + _DB, MetastockPath + _DB);

                foreach (string file in Directory.GetFiles(MetastockPath + "temp\\"))
                {
                    if (File.Exists(MetastockPath + Path.GetFileName(file)))
                    {
                        File.Delete(MetastockPath + Path.GetFileName(file));
                    }
                    File.Move(file, MetastockPath + Path.GetFileName(file));
                }

                Directory.Delete(MetastockPath + "temp");
            }
            catch (Exception ex)
            {
                Logger.LogInfo(ex.ToString());
                Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Extraction progress is entries extracted over the total: 3 of 12 shows 25. When canceled
        /// is set, e.Cancel asks the zip library to stop extracting.
        /// </summary>
        private static void zippy_ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {

            decimal progressPercentage;
            if (e.EntriesTotal > 0)
            {
                progressPercentage = ((decimal)e.EntriesExtracted / (decimal)e.EntriesTotal) * 100M;
                {
                    parentForm.InvokeUpdateProgressBarMetastock(Convert.ToInt32(Math.Round(progressPercentage)));
                }
            }
            if (canceled)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Logs in by posting username and password as a form body to the RemoteLogin page under
        /// serverUrl. Each value is escaped with Uri.EscapeDataString, and a null is sent as empty.
        /// Nothing happens when Authenticate is false. string.Format with no arguments returns the
        /// text unchanged, and the response body is read to its end before the cookies are taken.
        /// </summary>
        public static void FillCredentials(HttpWebRequest request, ResourceLocation rl)
        {
            if (rl.Authenticate)
            {
                string login = rl.Login;
                string password = rl.Password;

                string URL = serverUrl + "Account/RemoteLogin.aspx?url=";

                URL = string.Format(URL);
                string postData = "username={0}&password={1}";
                postData = string.Format(postData, Uri.EscapeDataString(login ?? ""), Uri.EscapeDataString(password ?? ""));

                byte[] data = System.Text.Encoding.ASCII.GetBytes(postData);

                // Prepare web request...
                HttpWebRequest myRequest =
                  (HttpWebRequest)WebRequest.Create(URL);
                myRequest.CookieContainer = new CookieContainer();
                myRequest.Method = "POST";
                myRequest.ContentType = "application/x-www-form-urlencoded";
                myRequest.ContentLength = data.Length;
                using (Stream newStream = myRequest.GetRequestStream())
                {
                    // Send the data.
                    newStream.Write(data, 0, data.Length);
                }

                HttpWebResponse response = (HttpWebResponse)myRequest.GetResponse();

                StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string responseString = reader.ReadToEnd();
                reader.Close();
                CookieContainer cookies;
                cookies = new CookieContainer();
                // Each response cookie is registered for the login URL's host. The request's
                // container is then replaced, so any cookies set on it earlier are dropped and it
                // carries only the login's cookies.
                for (int i = 0; i < response.Cookies.Count; i++)
                {
                    Cookie c = response.Cookies[i];
                    cookies.Add(new Uri(URL), c);
                }
                request.CookieContainer = cookies;
            }
        }

    }
}
