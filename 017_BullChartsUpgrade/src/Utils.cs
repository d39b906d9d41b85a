using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace BullChartsUpgrade
{
    /// <summary>
    /// The work BullChartsUpgradeForm runs on its worker thread, and the helpers DBUtils builds its
    /// scripts with. BullCharts is the program in the folder this upgrade runs from; BullUser.sqlite
    /// is the one it opens, in its database folder. An upgrade backs up BullUser.sqlite into the
    /// next free C:\BullChartsBackup\N and then migrates the BullUser data when asked; a rollback
    /// puts back what the last backup holds.
    /// </summary>
    public static class Utils
    {
        public static String BackupSuccessLogMessage = "Backup completed. Upgrading BullCharts to version ";

        /// <summary>
        /// Ends with a separator, as DBUtils appends file names to it.
        /// </summary>
        public static String _bullChartsPath = Path.GetDirectoryName(typeof(Utils).Assembly.Location) + Path.DirectorySeparatorChar;

        /// <summary>
        /// The database folder of BullCharts (registry DbDirectory), ending with a separator.
        /// </summary>
        public static String _bullUserPath = BelbeNix.Common.DButils.DB_Directory;

        public static SQLiteConnection BullUserSqliteConn;

        private const String BackupFolder = @"C:\BullChartsBackup\";
        private const String BullUserFile = "BullUser.sqlite";

        public static String getBullChartsPath()
        {
            return _bullChartsPath;
        }

        public static Boolean BullChartsExists()
        {
            return File.Exists(_bullChartsPath + "BullCharts.exe");
        }

        /// <summary>
        /// BullCharts holds the named mutex BelbeNix.BullCharts.Instance while it runs.
        /// </summary>
        public static Boolean IsBullChartsRunning()
        {
            Boolean createdNew;
            using (Mutex instance = new Mutex(false, "BelbeNix.BullCharts.Instance", out createdNew))
            {
                return !createdNew;
            }
        }

        /// <summary>
        /// The file version of BullCharts.exe, or "" when there is none.
        /// </summary>
        public static String getBullChartsCurrentVersion()
        {
            if (!BullChartsExists()) return "";
            return FileVersionInfo.GetVersionInfo(_bullChartsPath + "BullCharts.exe").FileVersion ?? "";
        }

        public static void RunUpgradeProcess(Object form)
        {
            BullChartsUpgradeForm upgradeForm = (BullChartsUpgradeForm)form;
            Boolean populateOnly = upgradeForm.Text.ToLower().IndexOf("population") > -1;
            try
            {
                if (!populateOnly)
                {
                    upgradeForm.InvokeUpdateProcessLbl("Backing up BCUserData...");
                    String backup = BackupFolder + NextBackupNumber();
                    Directory.CreateDirectory(backup);
                    if (DBUtils.FileExists(BullUserFile))
                        File.Copy(_bullUserPath + BullUserFile, Path.Combine(backup, BullUserFile));
                    log(BackupSuccessLogMessage + " (backup " + backup + ")");
                }
                upgradeForm.InvokeUpdateProcessBar(30);
                if (populateOnly || upgradeForm.MigrateBCUserDataChecked())
                {
                    upgradeForm.InvokeUpdateProcessLbl("Migrating BCUserData (Portfolio Database)...");
                    // The tables are made first where BullUser.sqlite is new; the schema ships beside this program.
                    using (SQLiteConnection conn = new SQLiteConnection("data source=\"" + _bullUserPath + BullUserFile + "\""))
                    {
                        runQuery(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Utils).Assembly.Location), "BullUser.sql")), conn);
                    }
                    DBUtils.populateBullUserData();
                }
                upgradeForm.InvokeUpdateProcessBar(100);
                upgradeForm.InvokeUpdateProcessLbl("Upgrade completed.");
                log("Upgrade completed");
            }
            catch (Exception e)
            {
                log("Upgrade failed: " + e);
                upgradeForm.InvokeUpdateProcessLbl("Upgrade failed: " + e.Message);
            }
            finally
            {
                if (BullUserSqliteConn != null) BullUserSqliteConn.Close();
                upgradeForm.InvokeUpdateButtonsWhenFinish();
            }
        }

        /// <summary>
        /// Puts back BullUser.sqlite as the last backup holds it (removing it where the backup has
        /// none), then drops that backup.
        /// </summary>
        public static void RunRollbackProcess(Object form)
        {
            BullChartsUpgradeForm upgradeForm = (BullChartsUpgradeForm)form;
            try
            {
                String backup = BackupFolder + (NextBackupNumber() - 1);
                upgradeForm.InvokeUpdateProcessLbl("Rolling back from " + backup + "...");
                String saved = Path.Combine(backup, BullUserFile);
                if (File.Exists(saved)) File.Copy(saved, _bullUserPath + BullUserFile, true);
                else if (DBUtils.FileExists(BullUserFile)) File.Delete(_bullUserPath + BullUserFile);
                Directory.Delete(backup, true);
                upgradeForm.InvokeUpdateProcessBar(100);
                upgradeForm.InvokeUpdateProcessLbl("Rollback completed.");
                log("Rollback from " + backup + " completed");
            }
            catch (Exception e)
            {
                log("Rollback failed: " + e);
                upgradeForm.InvokeUpdateProcessLbl("Rollback failed: " + e.Message);
            }
            finally
            {
                upgradeForm.InvokeUpdateButtonsWhenFinish();
            }
        }

        private static int NextBackupNumber()
        {
            int n = 1;
            while (Directory.Exists(BackupFolder + n)) n++;
            return n;
        }

        public static void log(String message)
        {
            File.AppendAllText(_bullChartsPath + "BullChartsUpgrade.log",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }

        public static void runQuery(String sql, SQLiteConnection conn)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The value as an SQL literal: NULL, a quoted string when isText, else the bare number.
        /// </summary>
        public static String checkValue(Object value, Boolean isText)
        {
            if (value == null || value == DBNull.Value) return "NULL";
            if (isText) return "'" + value.ToString().Replace("'", "''") + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date column as a quoted SQLite date text, or NULL.
        /// </summary>
        public static String getDateTime(IDataRecord rdr, String column)
        {
            Object value = rdr[column];
            if (value == DBNull.Value) return "NULL";
            return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }
    }
}
