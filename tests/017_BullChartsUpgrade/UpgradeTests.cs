using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests.BullChartsUpgrade
{
    // The wizard runs from a copy of the folder it is built in, beside a BullCharts.exe of version
    // 4.1, in an application domain of its own; from Application.Idle the user clicks one button
    // and, when the work is done, Finish. The database folder is the user's setting.
    public class UpgradeTests
    {
        static readonly string Bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../019_BelbeNixChartsFramework/bin/Debug");

        static AppDomain Start(string install, string button)
        {
            // The domain's base is the program's folder, where this test assembly is copied for PlayUser.
            File.Copy(typeof(UpgradeTests).Assembly.Location, Path.Combine(install, "Tests.dll"), true);
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = install, ConfigurationFile = Path.Combine(install, "BullChartsUpgrade.exe.config") };
            AppDomain domain = AppDomain.CreateDomain("BullChartsUpgrade", null, setup);
            domain.SetData("button", button);
            domain.DoCallBack(PlayUser);
            domain.ExecuteAssembly(Path.Combine(install, "BullChartsUpgrade.exe"));
            return domain;
        }

        static void PlayUser()
        {
            bool clicked = false;
            Application.Idle += delegate
            {
                foreach (Form form in System.Linq.Enumerable.Cast<Form>(Application.OpenForms))
                {
                    Func<string, Control> find = name => form.Controls.Find(name, true)[0];
                    if (!form.Visible) continue;
                    if (!clicked)
                    {
                        CheckBox migrate = (CheckBox)find("migrateBCUserDataChkBx");
                        AppDomain.CurrentDomain.SetData("migrate", migrate.Visible && migrate.Checked);
                        ((Button)find((string)AppDomain.CurrentDomain.GetData("button"))).PerformClick();
                        clicked = true;
                    }
                    else if (find("CancelBtn").Text == "Finish")
                    {
                        AppDomain.CurrentDomain.SetData("label", find("ProcessLbl").Text);
                        ((Button)find("CancelBtn")).PerformClick();
                    }
                    return;
                }
            };
        }

        // SQLite is read in the program's domain (a second domain in the process must not load it
        // again), as the main window's portfolio opens BullUser.
        static void ReadBullUser()
        {
            using (SQLiteConnection conn = new SQLiteConnection(BelbeNix.Common.DButils.DataSource(false, "BullUser")))
            {
                conn.Open();
                AppDomain.CurrentDomain.SetData("bullUser", new SQLiteCommand("SELECT P_Activity_Type_Desc FROM P_Activity_Types WHERE P_Activity_Type_ID = 3", conn).ExecuteScalar()
                    + " " + new SQLiteCommand("SELECT COUNT(*) FROM P_Transaction_Types", conn).ExecuteScalar());
            }
        }

        [Fact]
        public void UpgradeMigratesIntoBullUserAndRollbackTakesItBack()
        {
            // MONO_IOMAP maps the backslashes of file paths but not of folder names, which splits the
            // wizard's fixed backup folder C:\BullChartsBackup\N; this test then reruns in a runner without it.
            if (Environment.GetEnvironmentVariable("MONO_IOMAP") != null)
            {
                ProcessStartInfo rerun = new ProcessStartInfo("mono", String.Format("\"{0}\" \"{1}\" -noshadow -method {2}.{3}",
                    Environment.GetCommandLineArgs()[0], new Uri(typeof(UpgradeTests).Assembly.CodeBase).LocalPath, typeof(UpgradeTests).FullName, MethodBase.GetCurrentMethod().Name))
                    { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath() };
                rerun.EnvironmentVariables.Remove("MONO_IOMAP");
                using (Process runner = Process.Start(rerun))
                {
                    string output = runner.StandardOutput.ReadToEnd();
                    runner.WaitForExit();
                    Assert.True(output.Contains("Total: 1, Errors: 0, Failed: 0"), output);
                }
                return;
            }
            string install = Path.Combine(Path.GetTempPath(), "bcupgrade-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Bin, "*", SearchOption.AllDirectories))
            {
                string copy = install + file.Substring(Bin.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            AssemblyBuilder bullCharts = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("BullCharts"), AssemblyBuilderAccess.Save, install);
            bullCharts.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "4.1.0.0" }));
            bullCharts.DefineVersionInfoResource();
            bullCharts.DefineDynamicModule("BullCharts.exe", "BullCharts.exe");
            bullCharts.Save("BullCharts.exe");
            string database = Path.Combine(Path.GetTempPath(), "bcdatabase-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(database);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
                key.SetValue("DbDirectory", database);
            string bullUser = Path.Combine(database, "BullUser.sqlite");

            AppDomain upgrade = Start(install, "UpgradeBtn");
            Assert.True((bool)upgrade.GetData("migrate"));
            // The lookup types are written from the code; the portfolio rows come only from the
            // SQL Server database BullUserData, which is not to be had here.
            Assert.StartsWith("Upgrade failed:", (string)upgrade.GetData("label"));
            upgrade.DoCallBack(ReadBullUser);
            Assert.Equal("Bonus Issues 5", upgrade.GetData("bullUser"));
            AppDomain.Unload(upgrade);
            Assert.Contains("Backup completed. Upgrading BullCharts to version 4.2", File.ReadAllText(Path.Combine(install, "BullChartsUpgrade.log")));

            AppDomain rollback = Start(install, "RollbackBtn");
            Assert.Equal("Rollback completed.", rollback.GetData("label"));
            AppDomain.Unload(rollback);
            Assert.False(File.Exists(bullUser));
        }
    }
}
