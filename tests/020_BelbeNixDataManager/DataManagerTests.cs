/*
 * Tests the data manager's update, backup, cache and snapshot jobs against a BullStore built in a
 * fresh temporary folder. ServerTable writes each table the server is to hand over as an XML file
 * in the server fixture's folder, and LogIn connects the shared agent. Each job then runs through
 * RunInProgressDialog or MessagesWhile, and Scalar reads the result back from the store by SQL.
 * DButils' directory and password are static, so the constructor sets them for every test and
 * Dispose resets them. Because the tests share those statics, the xUnit collection runs them one
 * at a time with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.DataManager;
using BelbeNix.DataManager.TableDefinitionManagement;
using BelbeNix.Stubs.DataServer.Tests;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
    /// <summary>
    /// The data manager's jobs on a BullStore made from the shipped schema in a temporary DB folder,
    /// as the README sets it up; table updates come from the data server stand-in.
    /// </summary>
    [Collection("BelbeNixCore")]
    public class DataManagerTests : IClassFixture<ServerFixture>, IDisposable
    {
        private readonly ServerFixture _server;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and store.
        /// </summary>
        private readonly string _db = Path.Combine(Path.GetTempPath(), "datamanager-" + Guid.NewGuid().ToString("N"));

        public DataManagerTests(ServerFixture server)
        {
            _server = server;
            Directory.CreateDirectory(_db);
            // These DButils settings are global, so any store the code under test opens lands in
            // this test's folder.
            DButils.DB_Directory = _db;
            DButils.DbPassword = "";
            BelbeNix.Core.Tests.BullStoreFixture.FromSchema(_db, "BullStore");
            // BullStore keeps the last store's existence answer until another store is asked for.
            BullStore.DatabaseAvailable("OTHER.X");
        }

        public void Dispose()
        {
            // The password is reset so the encrypted-store test's password does not reach the next
            // test.
            DButils.DbPassword = "";
            // Pooled connections keep the SQLite files open, so they are released before the
            // delete; a failed delete is ignored so cleanup never fails a test.
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(_db, true); } catch { }
        }

        /// <summary>
        /// A table the server hands over: the columns given as "name:type", then HistAction.
        /// </summary>
        void ServerTable(string name, string columns, params object[][] rows)
        {
            // Each column spec splits into a name and a System type, so "Security_Type:Int32"
            // gives an Int32 column. HistAction is appended last, so the last value of every row
            // array is its HistAction, as in { "BHP", "BHP Group", "1510", 1, 0 }.
            DataTable table = new DataTable(name);
            foreach (string column in columns.Split(','))
                table.Columns.Add(column.Split(':')[0], Type.GetType("System." + column.Split(':')[1]));
            table.Columns.Add("HistAction", typeof(int));
            foreach (object[] row in rows)
                table.Rows.Add(row);
            // The file is named after the table and overwrites any earlier one, and the first test
            // reads this file's write time as the expected data version. Writing the schema keeps
            // the column types.
            string file = Path.Combine(_server.Folder, name + ".xml");
            table.WriteXml(file, XmlWriteMode.WriteSchema);
        }

        object Scalar(string sql)
        {
            // Scalar opens a new connection for each query and returns the raw value, so counts
            // come back as long (2L, not 2).
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// As the Collect button runs it: the progress dialog over the tables' updater.
        /// </summary>
        static string RunInProgressDialog(IUpdateTask task, string closingMessage = "Update complete!")
        {
            // ShowDialog runs a modal message loop, so the WinForms timer can still tick while the
            // task runs.
            using (FormProgress dialog = new FormProgress())
            using (System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer())
            {
                // The returned message is read back from this same property after the dialog
                // closes.
                dialog.ClosingMessage = closingMessage;
                dialog.UpdateTask = task;
                // An error box or a task that never ends must fail the test, not hang it.
                watchdog.Interval = 30000;
                watchdog.Tick += (s, e) =>
                {
                    // OpenForms is copied first because closing a form changes the collection
                    // while it is being walked. Closing every form ends ShowDialog after 30
                    // seconds.
                    foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                        form.Close();
                };
                watchdog.Start();
                string error = null;
                // The handler is attached before the dialog starts, so an exception thrown during
                // the run is captured. It is returned only when ClosingMessage is null.
                task.ExceptionThrown += (s, e) => error = e.Exception.ToString();
                dialog.ShowDialog();
                return dialog.ClosingMessage ?? error;
            }
        }

        /// <summary>
        /// Runs the action; the message boxes it shows are read and closed.
        /// </summary>
        static List<string> MessagesWhile(Action action)
        {
            // The timer ticks every 300 ms on the UI thread while the action's modal loops run.
            // Each box is found by its form's type name, its text is read from a private field,
            // and it is closed, so the list keeps the order the boxes were shown in.
            List<string> shown = new List<string>();
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer())
            {
                closer.Interval = 300;
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            shown.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                            form.Close();
                        }
                };
                closer.Start();
                action();
            }
            return shown;
        }

        void LogIn()
        {
            // The agent is shared: it may still be logged in to another test's server.
            var agent = _server.Agent("ann", "secret");
            // The agent is disconnected and restarted so it logs in to this fixture's server. The
            // loop waits up to 200 × 50 ms = 10 seconds.
            agent.Disconnect();
            agent.Start();
            for (int i = 0; i < 200 && !agent.LoggedIn; i++)
                Thread.Sleep(50);
            Assert.True(agent.LoggedIn);
        }

        [Fact]
        public void TheReferenceTablesAreSyncedFromTheServerAndLaterChangesApplied()
        {
            ServerTable("Securities", "Symbol:String,Description:String,IndustryID:String,Security_Type:Int32",
                new object[] { "BHP", "BHP Group", "1510", 1, 0 }, new object[] { "CBA", "Commonwealth Bank", "4010", 1, 0 });
            ServerTable("Industry_Groups", "IndustryID:String,Name:String,Short_Name:String",
                new object[] { "1510", "Materials", "MAT", 0 });
            ServerTable("Security_Types", "Security_Type:Int32,Name:String,Plural:String",
                new object[] { 1, "Ordinary", "Ords", 0 });
            ServerTable("Index_Composition", "Index:String,Symbol:String",
                new object[] { "XJO", "BHP", 0 }, new object[] { "XJO", "CBA", 0 });
            ServerTable("Data_Chains", "Symbol:String,Change_Date:DateTime,Data_Symbol:String,Dilution_Factor:Decimal,Description:String",
                new object[] { "BHP", new DateTime(2022, 6, 1), "BLT", 1m, "Name change", 0 });
            // The data version is the Securities file's write time as the 14 digits
            // yyyyMMddHHmmss, read as a long, down to the second.
            long version = long.Parse(File.GetLastWriteTime(Path.Combine(_server.Folder, "Securities.xml")).ToString("yyyyMMddHHmmss"));
            LogIn();

            // One MultiTaskUpdater pass syncs all five tables written above.
            string message = RunInProgressDialog(new MultiTaskUpdater(null, true, false));

            // The two Securities rows make 2 changes for Security Info, and the single Data_Chains
            // row is reported under Corporate Actions.
            Assert.Contains("Updated 2 changes for Security Info.", message);
            Assert.Contains("Updated 1 change for Corporate Actions.", message);
            Assert.Equal("Commonwealth Bank", Scalar("SELECT Description FROM Securities WHERE Symbol='CBA'"));
            Assert.Equal("Materials", Scalar("SELECT Name FROM Industry_Groups WHERE IndustryID='1510'"));
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM Index_Composition WHERE [Index]='XJO'"));
            Assert.Equal("Ords", Scalar("SELECT Plural FROM Security_Types"));
            Assert.Equal(new DateTime(2022, 6, 1), Scalar("SELECT Change_Date FROM Data_Chains WHERE Symbol='BHP'"));
            // Each of the five synced tables ends with one version row.
            Assert.Equal(5L, Scalar("SELECT COUNT(*) FROM Table_Versions"));
            Assert.Equal(version, Scalar("SELECT Data_Version FROM Table_Versions WHERE Table_Name='Securities'"));

            // A later delta: CBA deleted (HistAction 1), BHP renamed; an unchanged table reports so.
            Thread.Sleep(1100);
            // The pause before this rewrite moves its write time into a later second, so its
            // version, kept to the second, differs from the one now stored.
            ServerTable("Securities", "Symbol:String,Description:String,IndustryID:String,Security_Type:Int32",
                new object[] { "CBA", "", "", 0, 1 }, new object[] { "BHP", "BHP Billiton", "1510", 1, 0 });
            // Only Securities.xml has been rewritten; the other files are left as they were, and
            // the assertions expect Industry Groups to report no updates.
            message = RunInProgressDialog(new MultiTaskUpdater(null, true, false));

            Assert.Contains("Updated 2 changes for Security Info.", message);
            Assert.Contains("No updates made to Industry Groups", message);
            // The CBA row with HistAction 1 removes CBA and the BHP row changes its description,
            // which gives the 2 changes and leaves one row.
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM Securities"));
            Assert.Equal("BHP Billiton", Scalar("SELECT Description FROM Securities WHERE Symbol='BHP'"));
        }

        // A change the store refuses (a corporate action without its date) is reported, and the
        // table keeps its data version, so the server sends the change again next time.
        [Fact]
        public void ARefusedChangeIsReportedAndKeepsTheTablesDataVersion()
        {
            // The CBA row has a DBNull Change_Date, which is the change the store refuses.
            ServerTable("Data_Chains", "Symbol:String,Change_Date:DateTime,Data_Symbol:String,Dilution_Factor:Decimal,Description:String",
                new object[] { "BHP", new DateTime(2022, 6, 1), "BLT", 1m, "Name change", 0 },
                new object[] { "CBA", DBNull.Value, "CBA", 1m, "No date", 0 });
            LogIn();

            // Only the Data_Chains updater runs, and the error appears as a message box, so
            // MessagesWhile captures it; the dialog's returned message is not used.
            List<string> shown = MessagesWhile(() => RunInProgressDialog(new BullStoreTableUpdater(new DataChains())));

            Assert.Equal(new[] { "Error processing updates for Corporate Actions table" }, shown);
            // The version row still reads 0 rather than the file's time.
            Assert.Equal(0L, Scalar("SELECT Data_Version FROM Table_Versions WHERE Table_Name='Data_Chains'"));
        }

        [Fact]
        public void AnEncryptedStoreIsBackedUpAndRestoredWithItsPassword()
        {
            // The password is set before Portfolio is first opened, so the store is created with
            // it. This is why the password-less connection below fails.
            DButils.DbPassword = "store-password";
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "Portfolio")))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE P (Name TEXT); INSERT INTO P VALUES ('kept');", conn))
                    cmd.ExecuteNonQuery();
            }
            string backup = Path.Combine(_db, "backup", "Portfolio.sqlite");
            // The backup subfolder has to exist before the backup task writes into it.
            Directory.CreateDirectory(Path.GetDirectoryName(backup));

            MultiTaskUpdater job = new MultiTaskUpdater();
            job.AddTask(new SqlDBBackupRestore(DButils.DB_Directory, "Portfolio", backup, BackupRestore.Backup, "Backing up..."), 10);
            Assert.Contains("Portfolio Database backed up.", RunInProgressDialog(job));

            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "Portfolio")))
            {
                conn.Open();
                // The rows are deleted after the backup, so only a working restore can bring
                // 'kept' back.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM P", conn))
                    cmd.ExecuteNonQuery();
            }
            // Pooled Portfolio connections are released before the backup is opened and the store
            // file is restored.
            SQLiteConnection.ClearAllPools();
            // Opening and querying the backup without the password throws, which shows the copy
            // stays encrypted.
            Assert.Throws<SQLiteException>(() =>
            {
                using (SQLiteConnection plain = new SQLiteConnection("Data Source=\"" + backup + "\";"))
                {
                    plain.Open();
                    new SQLiteCommand("SELECT COUNT(*) FROM P", plain).ExecuteScalar();
                }
            });

            job = new MultiTaskUpdater();
            job.AddTask(new SqlDBBackupRestore(DButils.DB_Directory, "Portfolio", backup, BackupRestore.Restore, "Restoring..."), 10);
            Assert.Contains("Portfolio Database restored.", RunInProgressDialog(job));
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "Portfolio")))
            {
                conn.Open();
                Assert.Equal("kept", new SQLiteCommand("SELECT Name FROM P", conn).ExecuteScalar());
            }
        }

        [Fact]
        public void ClearingTheCacheEmptiesTheIntradayCacheStore()
        {
            // This runs first so the insert into BullCache below finds Cache_Intervals.
            DButils.CheckIfNewTableExists("Cache_Intervals");
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullCache")))
            {
                conn.Open();
                new SQLiteCommand("INSERT INTO Cache_Intervals (Interval, Symbol, StartDate) VALUES (300, 'BHP', '2024-03-13 10:00:00')", conn).ExecuteNonQuery();
            }

            // After ClearCache the table still exists, since the count query succeeds, but it has
            // no rows.
            CacheManager.ClearCache();

            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullCache")))
            {
                conn.Open();
                Assert.Equal(0L, new SQLiteCommand("SELECT COUNT(*) FROM Cache_Intervals", conn).ExecuteScalar());
            }
        }
            [Fact]
        public void TheTableStructureCheckReadsTheCacheStoresColumnsOnSQLite()
        {
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullCache")))
            {
                conn.Open();
                // The table is created directly, with Symbol as varchar(10).
                new SQLiteCommand("CREATE TABLE Cache_Intervals ([Interval] int NOT NULL, [Symbol] varchar(10) NOT NULL, [Open] decimal(9, 3) NOT NULL)", conn).ExecuteNonQuery();
            }
            List<ColumnDefinition> matching = new List<ColumnDefinition>();
            matching.Add(new ColumnDefinition("Interval", "int", 10, 0, false));
            matching.Add(new ColumnDefinition("Symbol", "varchar", 10, -1, false));
            matching.Add(new ColumnDefinition("Open", "decimal", 9, 3, false));
            MultiTaskUpdater fix = new MultiTaskUpdater();
            fix.AddTask(new TableDefinitionUpdater("Cache_Intervals", matching), 30);
            // The definitions match the table, and the returned text equals the closing message
            // that was passed in, meaning ClosingMessage was left as given.
            Assert.Equal("Update table definition", RunInProgressDialog(fix, "Update table definition"));

            // The list is copied before Symbol is replaced, so matching stays as it was.
            List<ColumnDefinition> wider = new List<ColumnDefinition>(matching);
            wider[1] = new ColumnDefinition("Symbol", "varchar", 20, -1, false);
            TableDefinitionUpdater check = new TableDefinitionUpdater("Cache_Intervals", wider);
            check.CheckDiff();
            // CheckDiff stores its result in the private _diff field, which is read by reflection.
            List<ColumnDefinition> diff = (List<ColumnDefinition>)typeof(TableDefinitionUpdater).GetField("_diff", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(check);
            // Only Symbol differs, 20 against the created 10.
            Assert.Equal("Symbol", Assert.Single(diff).COLUMN_NAME);
        }
    

        [Fact]
        public void TheHostsCollectButtonBringsTheTablesAndTheMissingDaysIntoTheStore()
        {
            // Securities carries only Symbol and Description here. The other four tables are
            // written with no rows.
            ServerTable("Securities", "Symbol:String,Description:String",
                new object[] { "BHP", "BHP Group", 0 }, new object[] { "CBA", "Commonwealth Bank", 0 });
            ServerTable("Industry_Groups", "IndustryID:String,Name:String,Short_Name:String");
            ServerTable("Security_Types", "Security_Type:Int32,Name:String,Plural:String");
            ServerTable("Index_Composition", "Index:String,Symbol:String");
            ServerTable("Data_Chains", "Symbol:String,Change_Date:DateTime");
            LogIn();
            List<string> shown;
            using (FormDataManager manager = new FormDataManager())
            {
                manager.Show();
                ((CheckBox)typeof(FormDataManager).GetField("chkAdditionalTables", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager)).Checked = true;
                // The private click handler is invoked directly, and the single summary box it
                // shows is captured.
                shown = MessagesWhile(() => typeof(FormDataManager).GetMethod("cmdCollect_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { null, EventArgs.Empty }));
            }

            string message = Assert.Single(shown);
            Assert.Contains("Updated 2 changes for Security Info.", message);
            Assert.Contains("4 EOD records updated.", message);
            Assert.Equal("Commonwealth Bank", Scalar("SELECT Description FROM Securities WHERE Symbol='CBA'"));
            // The close of 103 for CBA comes from the server fixture's end-of-day data.
            Assert.Equal(103.0, Convert.ToDouble(Scalar("SELECT [Close] FROM Hist_Daily WHERE Symbol='CBA' AND [Date]='2024-03-13 00:00:00'")));
        }
    

        [Fact]
        public void TheLiveSnapshotReplacesTheStoredOne()
        {
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                // The OLD row is stored first so the test can see that a new snapshot replaces it.
                new SQLiteCommand("INSERT INTO Live_Snapshot (Symbol, AsxDate, [Close]) VALUES ('OLD', '2024-03-13 16:00:00', 1)", conn).ExecuteNonQuery();
            }
            LogIn();

            // CollectLiveSnapshot returns true and shows one summary box.
            List<string> shown = MessagesWhile(() => Assert.True(FormDataManager.CollectLiveSnapshot(false)));

            Assert.Contains("2 snapshot records updated.", Assert.Single(shown));
            // Two rows remain after collection, so the OLD row is gone.
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM Live_Snapshot"));
            Assert.Equal(103.5, Convert.ToDouble(Scalar("SELECT [Close] FROM Live_Snapshot WHERE Symbol='CBA' AND AsxDate='2024-03-14 11:30:00'")));
        }

        // The shipped store has no version row for Live_Snapshot, so the table updater builds the
        // table anew; the snapshot is then collected into it.
        [Fact]
        public void TheLiveSnapshotTableIsRebuiltOnSQLiteAndTakesTheSnapshot()
        {
            // The rebuild runs without showing any message box.
            List<string> shown = MessagesWhile(() => RunInProgressDialog(new BullStoreTableUpdater(new LiveSnapshot())));
            Assert.Empty(shown);
            // The rebuilt table's version row records schema version 2.
            Assert.Equal(2L, Scalar("SELECT Schema_Version FROM Table_Versions WHERE Table_Name='Live_Snapshot'"));
            LogIn();

            shown = MessagesWhile(() => Assert.True(FormDataManager.CollectLiveSnapshot(false)));

            Assert.Contains("2 snapshot records updated.", Assert.Single(shown));
            Assert.Equal(1.0, Convert.ToDouble(Scalar("SELECT Dilution_Factor FROM Live_Snapshot WHERE Symbol='CBA'")));
        }
    }
}
