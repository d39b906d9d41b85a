using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.Common;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// Backup and restore as the main window's menu opens them, on the running main window of
    /// ManagerJobsFixture (a database folder with BullUser.sqlite, BullStore.sqlite and WatchLists).
    /// </summary>
    [Collection("BelbeNixCore")]
    public class BackupJobsTests : IClassFixture<ManagerJobsFixture>
    {
        private readonly ManagerJobsFixture _app;

        public BackupJobsTests(ManagerJobsFixture app)
        {
            _app = app;
        }

        static object Scalar(string db, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, db)))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Opens the dialog from the main window's menu item, keeps the named rows checked, presses
        /// its OK button and answers the message boxes it raises (Yes to the restore question, then OK).
        /// </summary>
        void Run(string item, string folder, params string[] rows)
        {
            string[] checkedRows = null;
            Timer answer = new Timer { Interval = 300 };
            answer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                FormBackup form = Application.OpenForms.OfType<FormBackup>().FirstOrDefault(f => f.Visible);
                if (box != null)
                    box.Controls.OfType<Button>().First(b => b.Text == "Yes" || b.Text == "OK").PerformClick();
                else if (form != null && checkedRows == null)
                {
                    ListView list = (ListView)form.Controls.Find("lstFiles", true)[0];
                    if (folder != null)
                        form.Controls.Find("txtDirectory", true)[0].Text = folder;
                    foreach (ListViewItem row in list.Items)
                        row.Checked = rows.Contains(row.Text);
                    checkedRows = list.CheckedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    form.BeginInvoke((MethodInvoker)((Button)form.Controls.Find("cmdOk", true)[0]).PerformClick);
                }
            };
            answer.Start();
            // Mono starts regedit.exe from the current folder: the program's, as when started from there.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(FormBackup).Assembly.Location);
            _app.Click(item);
            Environment.CurrentDirectory = cwd;
            answer.Dispose();
            Assert.Equal(rows, checkedRows);
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++)
                ManagerJobsFixture.Pump(100);
        }

        [Fact]
        public void BackupThenRestoreBringsBackTheDatabasesWatchlistsAndRegistryKeys()
        {
            string target = _app.Folder + "target";
            string watchlist = Path.Combine(_app.Folder + "WatchLists", "Banks", "Big4.wl");
            Directory.CreateDirectory(Path.GetDirectoryName(watchlist));
            File.WriteAllText(watchlist, "CBA");
            string[] stores = { "BullStore", "BullUser" };
            foreach (string db in stores)
                Scalar(db, "CREATE TABLE Kept (Name TEXT); INSERT INTO Kept VALUES ('mine')");
            string[] rows = { "WatchList", "Registry Keys", "Stock Database", "BullUser Database" };
            // An indicator's saved defaults: a subkey, which the test process reads afresh once deleted
            // (Mono keeps each key it opened in memory, so a value changed by regedit in the key itself stays unseen here).
            string defaults = @"Software\CydeTo\BullCharts\IndDefaults\MA";
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(defaults))
                key.SetValue("Periods", "21");
            Run("MdiBackup", target, rows);

            string backup = Path.Combine(target, "BullCharts Backup");
            // regedit runs on its own: the restore lists the registry row once its file is there.
            WaitFor(() => File.Exists(Path.Combine(backup, "BullCharts.reg")));
            Assert.True(File.Exists(Path.Combine(backup, "BullStore.sqlite")));
            Assert.True(File.Exists(Path.Combine(backup, "BullUser.sqlite")));
            Assert.True(File.Exists(Path.Combine(backup, "WatchLists", "Banks", "Big4.wl")));

            // The live copies changed, then the restore from the folder the backup left as last.
            File.Delete(watchlist);
            foreach (string db in stores)
                Scalar(db, "DROP TABLE Kept");
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(defaults);
            // A stock database is restored only with every chart closed.
            _app.Click("MdiCloseWorkspace");
            Run("MdiRestore", null, rows);
            // The restore ends the program: its main window closes as at an exit, keeping its tool bar layout.
            Assert.True(File.Exists(_app.Folder + "ToolbarLayout.dnb"));

            WaitFor(() => System.Diagnostics.Process.GetProcessesByName("regedit").Length == 0);
            Assert.Equal("CBA", File.ReadAllText(watchlist));
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(defaults))
                Assert.Equal("21", key.GetValue("Periods"));
            foreach (string db in stores)
                Assert.Equal("mine", Scalar(db, "SELECT Name FROM Kept"));
        }
    }
}
