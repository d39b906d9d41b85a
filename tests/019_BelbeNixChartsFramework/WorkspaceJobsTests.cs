using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using Microsoft.Win32;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window started offline on a database folder of its own (BullUser.sqlite from the
    /// shipped schema, a BullStore with BHP's daily bars), its last workspace kept in that folder.
    /// </summary>
    public class WorkspaceJobsFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "bc-ws-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        public readonly List<DateTime> Days = new List<DateTime>();
        public FormMDI Mdi;

        public WorkspaceJobsFixture()
        {
            Directory.CreateDirectory(Dir);
            string sql = Path.Combine(Path.GetDirectoryName(new Uri(typeof(WorkspaceJobsFixture).Assembly.CodeBase).LocalPath), "BullUser.sql");
            Run("Data Source=\"" + Dir + "BullUser.sqlite\"", File.ReadAllText(sql), null);
            DButils.DB_Directory = Dir;
            DButils.CheckIfNewTableExists("Securities");
            DButils.CheckIfNewTableExists("Hist_Daily");
            string store = DButils.DataSource(false, "BullStore");
            Run(store, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('BHP', 'BHP Group', '1510')", null);
            for (DateTime d = new DateTime(2024, 1, 1); Days.Count < 120; d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                {
                    Days.Add(d);
                    Run(store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                        "VALUES ('BHP', @d, @p, @p + 2, @p - 2, @p + 1, 5000, 0, 5, 1)", new object[] { d, 50m + Days.Count % 10 });
                }
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
            {
                key.SetValue("DbDirectory", Dir);
                key.SetValue("LastWorkspacePath", Dir + "LastWorkspace.bw");
                key.SetValue("ToolbarLayoutPath", Dir + "ToolbarLayout.dnb");
            }
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\DataAgent.NET"))
                key.SetValue("ConnectOnStartup", 0);
            Preferences.SetRegistryPath("CydeTo", "BullCharts");
            Start();
        }

        static void Run(string connection, string sql, object[] values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connection))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                if (values != null)
                {
                    cmd.Parameters.AddWithValue("@d", values[0]);
                    cmd.Parameters.AddWithValue("@p", values[1]);
                }
                cmd.ExecuteNonQuery();
            }
        }

        // A start of the program: no data source chosen (so no downloader is looked for).
        public void Start()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
                key.SetValue("DataSource", "");
            Mdi = new FormMDI();
            Mdi.Show();
            Wait(3000);
        }

        public static void Wait(int ms)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
        }

        public void Dispose()
        {
            if (!Mdi.IsDisposed)
            {
                Mdi.Close();
                Wait(500);
                Mdi.Dispose();
            }
            foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                f.Dispose();
            AppRoot.Root = null;
            BelbeNix.Common.Utils.AppRoot = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    public class WorkspaceJobsTests : IClassFixture<WorkspaceJobsFixture>
    {
        private readonly WorkspaceJobsFixture _app;

        public WorkspaceJobsTests(WorkspaceJobsFixture app)
        {
            _app = app;
        }

        void Click(string item)
        {
            _app.Mdi.DotNetBar.GetItem(item).RaiseClick();
            WorkspaceJobsFixture.Wait(300);
        }

        static void Mouse(Control c, string name, MouseButtons button, Point p)
        {
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, p.X, p.Y, 0) });
        }

        static void Drag(Control c, Point from, Point to)
        {
            Mouse(c, "OnMouseMove", MouseButtons.None, from);
            Mouse(c, "OnMouseDown", MouseButtons.Left, from);
            Mouse(c, "OnMouseMove", MouseButtons.Left, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse(c, "OnMouseMove", MouseButtons.Left, to);
            Mouse(c, "OnMouseUp", MouseButtons.Left, to);
        }

        Point At(Chart chart, int day, double price)
        {
            return new Point(chart.TimeAxis.TransformTime(_app.Days[day]), chart.PrimaryPricePlot.ValueAxis.TransformValue(price));
        }

        static List<LineWidget> Lines(Chart chart)
        {
            List<LineWidget> lines = new List<LineWidget>();
            foreach (Widget w in chart.PricePane.Widgets)
                if (w is LineWidget)
                    lines.Add((LineWidget)w);
            return lines;
        }

        FormChart OpenBhp()
        {
            FormChart form = _app.Mdi.NewChartWindow(null, new GenericSecurity("BHP"));
            WorkspaceJobsFixture.Wait(2000);
            return form;
        }

        // A trend line from the line-studies bar, drawn by the mouse; moved by its body, deleted,
        // and each step undone.
        [Fact]
        public void TrendLineFromTheBarIsMovedDeletedAndUndone()
        {
            FormChart form = OpenBhp();
            Chart chart = form.Chart;
            ChartControl ctl = form.ChartControl;
            List<LineWidget> before = Lines(chart);
            Click("WidgetLineInterval");
            Drag(ctl, At(chart, 90, 49), At(chart, 110, 57));
            Click("WidgetSelectArrow");
            List<LineWidget> lines = Lines(chart);
            lines.RemoveAll(before.Contains);
            LineWidget line = Assert.Single(lines);
            DateTime start = line.Start.X;

            Point mid = new Point((chart.TimeAxis.TransformTime(line.Start.X) + chart.TimeAxis.TransformTime(line.End.X)) / 2,
                chart.PrimaryPricePlot.ValueAxis.TransformValue((line.Start.Y + line.End.Y) / 2));
            Drag(ctl, mid, new Point(mid.X - 60, mid.Y));
            Assert.True(line.Start.X < start);
            Click("FormUndo");
            Assert.Equal(start, line.Start.X);

            ctl.SelectedWidgets.Clear();
            ctl.SelectedWidgets.Add(line);
            Click("GlobalDelete");
            Assert.DoesNotContain(line, Lines(chart));
            Click("FormUndo");
            Assert.Contains(line, Lines(chart));
        }

        // Answers the file dialog with the path as soon as it shows (the user's typing and Save).
        static void Answer(object owner, string dialog, string path)
        {
            FileDialog dlg = (FileDialog)owner.GetType().GetField(dialog, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            EventHandler handler = null;
            handler = delegate
            {
                Form f = (Form)typeof(CommonDialog).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                if (f == null || !f.Visible)
                    return;
                Application.Idle -= handler;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Text = path;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
            };
            Application.Idle += handler;
        }

        // A weekly BHP chart saved and opened again; its bar style saved as a template that another
        // chart takes on; the windows saved as a workspace and opened again; and after an exit the next start
        // brings the last workspace back.
        [Fact]
        public void ChartTemplateAndWorkspaceSavedAndOpenedAndTheLastWorkspaceComesBack()
        {
            FormChart weekly = OpenBhp();
            Click("ChartBarPeriodWeek");
            weekly.FileName = _app.Dir + "bhp.bc";
            Click("FormSave");
            _app.Mdi.OpenFile(_app.Dir + "bhp.bc", false);
            WorkspaceJobsFixture.Wait(2000);
            FormChart opened = AppRoot.Root.SelectedChartForm;
            Assert.NotSame(weekly, opened);
            Assert.Equal("BHP", opened.Chart.Symbol);
            Assert.Equal(BelbeNix.Data.Period.Week1, opened.Chart.Period);

            opened.Chart.PrimaryPricePlot.PlotStyle = PlotStyle.Candle;
            Answer(opened, "saveChartDialog", _app.Dir + "bars.bct");
            Click("ChartSaveAsTemplate");
            Assert.True(File.Exists(_app.Dir + "bars.bct"));
            FormChart other = OpenBhp();
            Assert.NotEqual(PlotStyle.Candle, other.Chart.PrimaryPricePlot.PlotStyle);
            Answer(other, "openFileDialog", _app.Dir + "bars.bct");
            Click("ChartApplyTemplate");
            WorkspaceJobsFixture.Wait(2000);
            Assert.Equal(PlotStyle.Candle, other.Chart.PrimaryPricePlot.PlotStyle);
            Assert.Equal("BHP", other.Chart.Symbol);

            int windows = _app.Mdi.MdiChildrenEx.Count;
            _app.Mdi.SaveWorkspace(_app.Dir + "three.bw", true);
            Assert.True(_app.Mdi.CloseAllWindows(false));
            WorkspaceJobsFixture.Wait(500);
            Assert.Empty(_app.Mdi.MdiChildrenEx);
            _app.Mdi.OpenFile(_app.Dir + "three.bw", false);
            WorkspaceJobsFixture.Wait(2000);
            Assert.Equal(windows, _app.Mdi.MdiChildrenEx.Count);

            _app.Mdi.Close();
            WorkspaceJobsFixture.Wait(500);
            _app.Mdi.Dispose();
            _app.Start();
            Assert.Equal(windows, _app.Mdi.MdiChildrenEx.Count);
            foreach (FormChart chart in _app.Mdi.MdiChildrenEx)
                Assert.Equal("BHP", chart.Chart.Symbol);
        }
    }
}
