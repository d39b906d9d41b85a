/*
 * Exercises the BullCharts tools window by invoking its private button handlers through
 * reflection. SQLite stores sit in a per-test temporary folder, and the per-user registry values
 * the tools change are saved in the constructor and put back in Dispose. Press runs one handler on
 * the test thread while a timer reads and closes any message box, collecting its text in
 * _messages. PressInBullTools instead runs inside a separate application domain that executes
 * BullTools.exe; it presses handlers once the window shows and hands results back through the
 * domain's data slots.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using BelbeNix.Common;
using BullCharts.BullTools;
using Microsoft.Win32;
using Xunit;

namespace BullCharts.BullTools.Tests
{
    /// <summary>
    /// The tools window's actions, its buttons pressed in code; message boxes it raises are closed
    /// and their texts kept. The stores are in a temporary folder.
    /// </summary>
    [Collection("BelbeNixCore")]
    public class BullToolsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder of stores.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bulltools-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _messages = new List<string>();
        // The registry values the tools change.
        private static readonly string[][] Settings =
        {
            new[] { @"Software\CydeTo\BullCharts", "LastWorkspacePath" }, new[] { @"Software\CydeTo\BullCharts", "Symbol000" },
            new[] { @"Software\CydeTo\BullCharts", "AntiAlias" }, new[] { @"Software\CydeTo\BullCharts", "PdfReader" },
            new[] { @"Software\CydeTo\BullCharts", "TrimCache" }, new[] { @"Software\CydeTo\DataAgent.NET", "HeartBeat" },
            new[] { @"Software\CydeTo\DataAgent.NET", "ConnectOnStartup" }
        };
        /// <summary>
        /// Parallel to Settings: _saved[i] holds the value named by Settings[i] before the test, or
        /// null where it was absent.
        /// </summary>
        private readonly object[] _saved = new object[Settings.Length];

        public BullToolsTests()
        {
            Directory.CreateDirectory(_folder);
            // DB_Directory is static, so this redirects every store opened in the process; the
            // shared collection keeps these tests from running alongside the others in it.
            DButils.DB_Directory = _folder;
            Keep(false);
        }

        public void Dispose()
        {
            Keep(true);
            // Pooled SQLite connections can hold the store files open, so the pools are cleared
            // before the folder is deleted; a failed delete does not fail the test.
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// Keeps the registry values found before the test, or puts them back.
        /// </summary>
        void Keep(bool restore)
        {
            // On restore, a value absent before the test is deleted (false: no error if it is
            // already gone); any other value is written back as it was.
            for (int i = 0; i < Settings.Length; i++)
                using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Settings[i][0]))
                    if (!restore) _saved[i] = key.GetValue(Settings[i][1]);
                    else if (_saved[i] == null) key.DeleteValue(Settings[i][1], false);
                    else key.SetValue(Settings[i][1], _saved[i]);
        }

        /// <summary>
        /// Presses the form's button handler; a message box it shows is read and closed.
        /// </summary>
        void Press(FormTools tools, string handler)
        {
            // The timer ticks every 300 ms through the message loop that a handler's message box
            // runs, so the box is read and closed and the handler can return.
            using (Timer closer = new Timer())
            {
                closer.Interval = 300;
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in new List<Form>(FormsOpen()))
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            // When the private text field is not found, the box's caption is
                            // recorded instead.
                            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            _messages.Add(form.GetType().Name + ": " + (text != null ? text.GetValue(form) : form.Text));
                            form.Close();
                        }
                };
                closer.Start();
                // Invoked with a null sender and EventArgs.Empty, matching the signature of a
                // Click handler.
                typeof(FormTools).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tools, new object[] { null, EventArgs.Empty });
            }
        }

        /// <summary>
        /// Application.OpenForms is non-generic; yielding typed forms lets callers copy them into a
        /// List before forms close during iteration.
        /// </summary>
        static IEnumerable<Form> FormsOpen()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        // BullTools.exe started as its users start it, beside BullCharts.exe, in an application domain
        // of its own (so it is the entry assembly): the handlers are pressed once its window shows,
        // each message box is read and closed, then the window; the recent symbol is read there.
        static void PressInBullTools()
        {
            List<string> shown = new List<string>();
            // Results leave this domain only through SetData, and the test reads "shown" and
            // "symbol" once ExecuteAssembly returns.
            AppDomain.CurrentDomain.SetData("shown", shown);
            bool pressed = false;
            // Idle fires each time the message loop runs dry, so this runs repeatedly: any visible
            // message box is recorded and closed first, one per pass, and the handlers are pressed
            // only on a pass when no box is open.
            Application.Idle += delegate
            {
                foreach (Form form in new List<Form>(FormsOpen()))
                    if (form.Visible && form.GetType().Name == "MessageBoxForm")
                    {
                        shown.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.Close();
                        // Returning after one box makes the next pass rebuild the form list before
                        // looking again.
                        return;
                    }
                foreach (Form tools in new List<Form>(FormsOpen()))
                    if (tools.Visible && tools.GetType().Name == "FormTools" && !pressed)
                    {
                        // Set before invoking, so an Idle raised while a handler's own message box
                        // is open cannot press the handlers a second time.
                        pressed = true;
                        foreach (string handler in (string[])AppDomain.CurrentDomain.GetData("handlers"))
                            tools.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tools, new object[] { null, EventArgs.Empty });
                        // Read inside BullTools' domain after the handlers ran, although BHP was
                        // saved beforehand; the test expects an empty string, not the "unset"
                        // default.
                        AppDomain.CurrentDomain.SetData("symbol", BelbeNix.ChartsFramework.Registry.GetSetting("Symbol000", "unset"));
                        tools.Close();
                    }
            };
        }

        [Fact]
        public void ResetTemplateAndDeleteLastWorkspaceKeepCopiesOfTheMainWindowsFiles()
        {
            // The main window keeps them in the user folder of its company and product.
            string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../019_BelbeNixChartsFramework/bin/Debug");
            // The user folder is built from BullCharts.exe's version info, giving
            // ApplicationData/company/product.
            FileVersionInfo main = FileVersionInfo.GetVersionInfo(Path.Combine(bin, "BullCharts.exe"));
            string user = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), main.CompanyName, main.ProductName);
            Directory.CreateDirectory(user);
            File.WriteAllText(Path.Combine(user, "DefaultTemplate.bct"), "user layout");
            File.WriteAllText(Path.Combine(user, "LastWorkspace.bw"), "workspace");
            BelbeNix.ChartsFramework.Registry.SaveSetting("Symbol000", "BHP");

            // Reuses this domain's setup information, so BullTools.exe resolves assemblies from
            // the same base directory.
            AppDomain domain = AppDomain.CreateDomain("BullTools", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("handlers", new[] { "btnResetDefaultTemplate_Click", "btnCopyLastworkspace_Click" });
            // PressInBullTools is static so DoCallBack can run it in the new domain, attaching its
            // Idle handler before BullTools.exe starts there.
            domain.DoCallBack(PressInBullTools);
            domain.ExecuteAssembly(Path.Combine(bin, "BullTools.exe"));
            List<string> shown = (List<string>)domain.GetData("shown");
            Assert.Equal("", domain.GetData("symbol"));
            AppDomain.Unload(domain);

            Assert.False(File.Exists(Path.Combine(user, "DefaultTemplate.bct")));
            // The old file is kept under a " (2)" name before the extension rather than lost.
            Assert.Equal("user layout", File.ReadAllText(Path.Combine(user, "DefaultTemplate (2).bct")));
            // Both reports arrive in one box, shown[0]: the missing factory template and then the
            // deletion of the user's template.
            Assert.Contains("Factory default template can not be found", shown[0]);
            Assert.Contains("Delete default template " + Path.Combine(user, "DefaultTemplate.bct") + " successfully.", shown[0]);
            Assert.False(File.Exists(Path.Combine(user, "LastWorkspace.bw")));
            Assert.Equal("workspace", File.ReadAllText(Path.Combine(user, "LastWorkspace (2).bw")));
        }

        [Fact]
        public void TheRegistryTogglesFlipTheirValuesAndTheTrimCacheDaysAreSaved()
        {
            BelbeNix.ChartsFramework.Registry.SaveSetting("AntiAlias", true);
            BelbeNix.ChartsFramework.Registry.SaveSetting("PdfReader", false);
            RegistryKey agent = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BelbeNix.Agent.Preferences.RegistryPath);
            // Each start value is the opposite of what its toggle should produce: HeartBeat 0→1,
            // ConnectOnStartup 1→0, AntiAlias true→false, PdfReader false→true.
            agent.SetValue("HeartBeat", 0);
            agent.SetValue("ConnectOnStartup", 1);
            using (FormTools tools = new FormTools())
            {
                Press(tools, "antiAliasBtn_Click");
                Press(tools, "heartbeatBtn_Click");
                Press(tools, "OpenPdfByReaderButton_Click");
                Press(tools, "disableConnectStartupBtn_Click");
                Assert.False(BelbeNix.ChartsFramework.Registry.GetSetting("AntiAlias", true));
                Assert.Equal("1", agent.GetValue("HeartBeat").ToString());
                Assert.True(BelbeNix.ChartsFramework.Registry.GetSetting("PdfReader", false));
                Assert.Equal("0", agent.GetValue("ConnectOnStartup").ToString());

                // A second press turns HeartBeat from 1 back to 0, so the button toggles rather
                // than sets a fixed value.
                Press(tools, "heartbeatBtn_Click");
                Assert.Equal("0", agent.GetValue("HeartBeat").ToString());

                ((TextBox)typeof(FormTools).GetField("TrimCacheTxt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tools)).Text = "30";
                Press(tools, "applyBtn_Click");
                Assert.Equal(30, BelbeNix.ChartsFramework.Registry.GetSetting("TrimCache", 65));
            }
        }

        [Fact]
        public void FixTablesFindsTheCacheColumnThatDiffersOnSQLite()
        {
            // Pairs of store name and CREATE TABLE text, read two entries at a time below.
            string[] ddl = {
                "BullStore", "CREATE TABLE Hist_Daily (Symbol varchar(20) NOT NULL, [Date] smalldatetime NOT NULL, [Open] decimal(9,3) NOT NULL, Dilution_Factor decimal(18,9) NOT NULL)",
                "BullStore", "CREATE TABLE Live_Snapshot (Symbol varchar(20) NOT NULL, AsxDate smalldatetime NOT NULL, Volume decimal(24,0) NOT NULL)",
                "BullCache", "CREATE TABLE Cache_Intervals ([Interval] int NOT NULL, Symbol varchar(10) NOT NULL, [Open] decimal(9,3) NOT NULL)" };
            for (int i = 0; i < ddl.Length; i += 2)
                using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, ddl[i])))
                {
                    conn.Open();
                    // Each table is created by hand in its store so the structure update has
                    // existing columns to compare.
                    new SQLiteCommand(ddl[i + 1], conn).ExecuteNonQuery();
                }
            BullStore.DatabaseAvailable("OTHER.X");
            using (FormTools tools = new FormTools())
                Press(tools, "btnUpdateTableStructure_Click");

            // Only the cache's Symbol column differs. SQLite has no ALTER COLUMN, so altering it ends
            // in the updater's own error box (the time the attempt took), then the error is reported.
            Assert.Equal(2, _messages.Count);
            // The first box holds the elapsed time of the attempt; 00:00: means it took under a
            // minute.
            Assert.StartsWith("MessageBoxForm: 00:00:", _messages[0]);
            Assert.StartsWith("MessageBoxForm: SQL logic error", _messages[1]);
        }
    }
}
