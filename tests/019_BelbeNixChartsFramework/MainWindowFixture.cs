using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Core.Tests;
using Microsoft.Win32;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window started offline on a database folder of its own: BullUser.sqlite and
    /// BullStore.sqlite from the shipped schemas as the README sets it up, the last workspace and tool bar layout kept in
    /// that folder and the agent not connecting at start. A fixture fills the store, then calls Start.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bc-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        public FormMDI Window;

        public MainWindowFixture()
        {
            Directory.CreateDirectory(Folder);
            BullStoreFixture.FromSchema(Folder, "BullUser");
            BullStoreFixture.FromSchema(Folder, "BullStore");
            DButils.DB_Directory = Folder;
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
            {
                key.SetValue("DbDirectory", Folder);
                key.SetValue("LastWorkspacePath", Folder + "LastWorkspace.bw");
                key.SetValue("ToolbarLayoutPath", Folder + "ToolbarLayout.dnb");
            }
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\DataAgent.NET"))
                key.SetValue("ConnectOnStartup", 0);
            Preferences.SetRegistryPath("CydeTo", "BullCharts");
        }

        public string Store
        {
            get { return DButils.DataSource(false, "BullStore"); }
        }

        // A start of the program: no data source chosen, so no downloader is looked for.
        public void Start()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
                key.SetValue("DataSource", "");
            Window = new FormMDI();
            Window.Show();
            Pump(3000);
        }

        /// <summary>
        /// Runs sql on the database; parameters come as name, value pairs.
        /// </summary>
        public static void Sql(string connection, string sql, params object[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connection))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i < parameters.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The value of a private field of owner, declared in its class or one below it.
        /// </summary>
        public static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return field.GetValue(owner);
            }
            return null;
        }

        public static void Pump(int milliseconds)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
        }

        public virtual void Dispose()
        {
            if (!Window.IsDisposed)
            {
                Window.Close();
                Pump(500);
                Window.Dispose();
            }
            foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                form.Dispose();
            AppRoot.Root = null;
            BelbeNix.Common.Utils.AppRoot = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
