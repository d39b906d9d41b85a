using System;
using System.Collections.Generic;
using System.Data.SQLite;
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
    /// and their texts kept. The user folder and the stores are temporary folders.
    /// </summary>
    [Collection("BelbeNixCore")]
    public class BullToolsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bulltools-" + Guid.NewGuid().ToString("N"));
        private readonly FieldInfo _userAppData = typeof(BelbeNix.Utils.Path).GetField("_userAppDataPath", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object _oldUserAppData;
        private readonly List<string> _messages = new List<string>();
        // The registry values the tools change.
        private static readonly string[][] Settings =
        {
            new[] { @"Software\CydeTo\BullCharts", "LastWorkspacePath" }, new[] { @"Software\CydeTo\BullCharts", "Symbol000" },
            new[] { @"Software\CydeTo\BullCharts", "AntiAlias" }, new[] { @"Software\CydeTo\BullCharts", "PdfReader" },
            new[] { @"Software\CydeTo\BullCharts", "TrimCache" }, new[] { @"Software\CydeTo\DataAgent.NET", "HeartBeat" },
            new[] { @"Software\CydeTo\DataAgent.NET", "ConnectOnStartup" }
        };
        private readonly object[] _saved = new object[Settings.Length];

        public BullToolsTests()
        {
            Directory.CreateDirectory(_folder);
            _oldUserAppData = _userAppData.GetValue(null);
            _userAppData.SetValue(null, _folder);
            DButils.DB_Directory = _folder;
            Keep(false);
        }

        public void Dispose()
        {
            _userAppData.SetValue(null, _oldUserAppData);
            Keep(true);
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// Keeps the registry values found before the test, or puts them back.
        /// </summary>
        void Keep(bool restore)
        {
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
            using (Timer closer = new Timer())
            {
                closer.Interval = 300;
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in new List<Form>(FormsOpen()))
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            _messages.Add(form.GetType().Name + ": " + (text != null ? text.GetValue(form) : form.Text));
                            form.Close();
                        }
                };
                closer.Start();
                typeof(FormTools).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tools, new object[] { null, EventArgs.Empty });
            }
        }

        static IEnumerable<Form> FormsOpen()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        [Fact]
        public void ResetDefaultTemplateKeepsACopyAndRemovesTheUsersTemplateWhenNoFactoryOneShips()
        {
            string template = Path.Combine(_folder, "DefaultTemplate.bct");
            File.WriteAllText(template, "user layout");
            using (FormTools tools = new FormTools())
                Press(tools, "btnResetDefaultTemplate_Click");

            Assert.False(File.Exists(template));
            Assert.Equal("user layout", File.ReadAllText(Path.Combine(_folder, "DefaultTemplate (2).bct")));
            string shown = Assert.Single(_messages);
            Assert.Contains("Factory default template can not be found", shown);
            Assert.Contains("Delete default template " + template + " successfully.", shown);
        }

        [Fact]
        public void DeleteLastWorkspaceKeepsACopyAndClearsTheLatestRecentSymbol()
        {
            string workspace = Path.Combine(_folder, "Mine.bw");
            File.WriteAllText(workspace, "workspace");
            BelbeNix.ChartsFramework.Registry.SaveSetting("LastWorkspacePath", workspace);
            BelbeNix.ChartsFramework.Registry.SaveSetting("Symbol000", "BHP");
            using (FormTools tools = new FormTools())
                Press(tools, "btnCopyLastworkspace_Click");

            Assert.False(File.Exists(workspace));
            Assert.Equal("workspace", File.ReadAllText(Path.Combine(_folder, "Mine (2).bw")));
            Assert.Equal("", BelbeNix.ChartsFramework.Registry.GetSetting("Symbol000", "unset"));
        }

        [Fact]
        public void TheRegistryTogglesFlipTheirValuesAndTheTrimCacheDaysAreSaved()
        {
            BelbeNix.ChartsFramework.Registry.SaveSetting("AntiAlias", true);
            BelbeNix.ChartsFramework.Registry.SaveSetting("PdfReader", false);
            RegistryKey agent = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BelbeNix.Agent.Preferences.RegistryPath);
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
            string[] ddl = {
                "BullStore", "CREATE TABLE Hist_Daily (Symbol varchar(20) NOT NULL, [Date] smalldatetime NOT NULL, [Open] decimal(9,3) NOT NULL, Dilution_Factor decimal(18,9) NOT NULL)",
                "BullStore", "CREATE TABLE Live_Snapshot (Symbol varchar(20) NOT NULL, AsxDate smalldatetime NOT NULL, Volume decimal(24,0) NOT NULL)",
                "BullCache", "CREATE TABLE Cache_Intervals ([Interval] int NOT NULL, Symbol varchar(10) NOT NULL, [Open] decimal(9,3) NOT NULL)" };
            for (int i = 0; i < ddl.Length; i += 2)
                using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, ddl[i])))
                {
                    conn.Open();
                    new SQLiteCommand(ddl[i + 1], conn).ExecuteNonQuery();
                }
            BullStore.DatabaseAvailable("OTHER.X");
            using (FormTools tools = new FormTools())
                Press(tools, "btnUpdateTableStructure_Click");

            // Only the cache's Symbol column differs. SQLite has no ALTER COLUMN, so altering it ends
            // in the updater's own error box (the time the attempt took).
            Assert.StartsWith("MessageBoxForm: 00:00:", Assert.Single(_messages));
        }
    }
}
