using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with 60 daily bars each of BHP and RIO.
    /// </summary>
    public class ToolJobsFixture : MainWindowFixture
    {
        public ToolJobsFixture()
        {
            Sql(Store, "INSERT INTO Securities (Symbol, Description) VALUES ('BHP', 'BHP Group'), ('RIO', 'Rio Tinto')");
            foreach (string symbol in new[] { "BHP", "RIO" })
                for (int n = 0; n < 60; n++)
                    Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                        "VALUES (@s, @d, @c - 1, @c + 1, @c - 2, @c, 1000, 0, 10, 1)", "@s", symbol, "@c", 40m + n % 7, "@d", new DateTime(2024, 1, 1).AddDays(n));
            Start();
        }

        // Lets go of the window and of the controls its tool bars host, which Mono does not
        // dispose with it (left to the finalizer, they fail once the display is gone).
        public void Release()
        {
            Pump(500);
            foreach (DevComponents.DotNetBar.Bar bar in Window.DotNetBar.Bars)
                Release(bar.Items);
            Release(Window);
            Window.Dispose();
        }

        // The same for the controls the window's tool strips host.
        private static void Release(Control control)
        {
            ToolStrip strip = control as ToolStrip ?? control.ContextMenuStrip;
            if (strip != null)
                foreach (ToolStripItem item in new System.Collections.ArrayList(strip.Items))
                    if (item is ToolStripControlHost)
                        item.Dispose();
            foreach (Control child in control.Controls)
                Release(child);
        }

        private static void Release(DevComponents.DotNetBar.SubItemsCollection items)
        {
            foreach (DevComponents.DotNetBar.BaseItem item in items)
            {
                DevComponents.DotNetBar.ControlContainerItem host = item as DevComponents.DotNetBar.ControlContainerItem;
                if (host != null && host.Control != null)
                {
                    Release(host.Control);
                    host.Control.Dispose();
                }
                Release(item.SubItems);
            }
        }

        public override void Dispose()
        {
            Release();
            base.Dispose();
        }
    }

    /// <summary>
    /// The tool jobs of the main window through its menu items and their dialogs.
    /// </summary>
    public class ToolJobsTests : IClassFixture<ToolJobsFixture>
    {
        private readonly ToolJobsFixture _app;

        public ToolJobsTests(ToolJobsFixture app)
        {
            _app = app;
        }

        private FormChart OpenBHP()
        {
            FormChart form = _app.Window.NewChartWindow(null, new GenericSecurity("BHP"));
            ToolJobsFixture.Pump(2000);
            return form;
        }

        // Clicks a menu item; the step runs on the first shown form it accepts (a modal dialog).
        private void Click(string item, Func<Form, bool> step)
        {
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    timer.Stop();
                    foreach (Form open in new System.Collections.ArrayList(Application.OpenForms))
                        if (open.Visible && step(open))
                            return;
                    timer.Start();
                };
                if (step != null)
                    timer.Start();
                _app.Window.DotNetBar.GetItem(item).RaiseClick();
                ToolJobsFixture.Pump(500);
            }
        }

        // Mono's save dialog: the file name is typed and Save pressed.
        private static Func<Form, bool> SaveAs(FileDialog dialog, string file)
        {
            return open =>
            {
                if (ToolJobsFixture.Field(dialog, "form") != open)
                    return false;
                ((ComboBox)ToolJobsFixture.Field(dialog, "fileNameComboBox")).Text = file;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                return true;
            };
        }

        [Fact]
        public void PreferencesChangedInTheDialogAreKept()
        {
            int recent = Preferences.RecentFiles == 7 ? 8 : 7;
            Click("MdiPreferences", open =>
            {
                if (!(open is FormPreferences))
                    return false;
                ((NumericUpDown)ToolJobsFixture.Field(open, "numRecentFiles")).Value = recent;
                ((Button)ToolJobsFixture.Field(open, "cmdOk")).PerformClick();
                return true;
            });
            Assert.Equal(recent, Preferences.RecentFiles);
        }

        [Fact]
        public void PrintPreviewDrawsTheChartsPage()
        {
            FormChart chart = OpenBHP();
            int pages = 0;
            chart.PrintDocument.PrintPage += delegate { pages++; };
            Click("FormPrintPreview", open =>
            {
                if (!(open is PrintPreviewDialog))
                    return false;
                ToolJobsFixture.Pump(1000);
                open.Close();
                return true;
            });
            Assert.True(pages > 0);
            chart.Close();
        }

        [Fact]
        public void ChartExportsItsBarsAsCsvAndItsImageAsPng()
        {
            FormChart chart = OpenBHP();
            string csv = _app.Folder + "bhp.csv", png = _app.Folder + "bhp.png";
            Click("GlobalSaveAsCSV", SaveAs((FileDialog)ToolJobsFixture.Field(chart, "saveCsvDialog"), csv));
            Assert.Equal(chart.Chart.PrimaryDataSet.Count + 1, File.ReadAllLines(csv).Length);
            Click("ChartSaveAsImage", SaveAs((FileDialog)ToolJobsFixture.Field(chart, "saveImageDialog"), png));
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(png))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
            chart.Close();
        }

        [Fact]
        public void LayerManagerShowsTheSelectedChartsLayers()
        {
            FormChart chart = OpenBHP();
            Click("MdiLayerManager", null);
            LayerManager layers = _app.Window.LayerManager;
            Assert.True(layers.Visible);
            Assert.Same(chart, layers.CurrentFormChart);
            Assert.NotEmpty(layers.LastDisplayLeafNodes);
            chart.Close();
        }

        // The watchlist report of the chart's security, sorted by a click on a column header: a
        // colour then picked for a row from its menu shows in the grid.
        [Fact]
        public void WatchlistReportSortedByAHeaderShowsAColourPickedForARow()
        {
            foreach (string name in new[] { "Report A", "Report B" })
            {
                SecurityList list = new SecurityList();
                list.Add(new GenericSecurity("BHP"));
                WatchListGroup.WriteWatchListFile(Path.Combine(Preferences.WatchListPath, name + ".wl"), list, BelbeNix.BullCharts.Common.SortRule.BySymbol);
            }
            FormChart chart = OpenBHP();
            Click("ChartWatchListReportWindow", null);
            // The report's rows come from a search of the watchlists folder in the background.
            DataGridView grid = (DataGridView)ToolJobsFixture.Field(_app.Window.WatchListReportWindow, "gridWatchlist");
            for (DateTime giveUp = DateTime.Now.AddSeconds(30); grid.Rows.Count < 2 && DateTime.Now < giveUp; )
                ToolJobsFixture.Pump(500);
            Assert.True(grid.Rows.Count >= 2);

            Mouse(grid, "OnColumnHeaderMouseClick", 1, -1);
            grid.CurrentCell = grid.Rows[1].Cells[0];
            // The menu's third item is the second colour, stored as 1.
            ((ToolStripMenuItem)grid.ContextMenuStrip.Items[0]).DropDownItems[2].PerformClick();
            ToolJobsFixture.Pump(300);
            Assert.Equal(1, grid.Rows[1].Cells[3].Value);
            Click("ChartWatchListReportWindow", null);
            chart.Close();
        }

        // The report refilled for another symbol while sorted by a header shows the rows in the
        // header's order, not in the order their watchlists were found: a row picked is remembered
        // with its own watchlist. RIO's comment orders the rows; the sub-folder's list is found first.
        [Fact]
        public void WatchlistReportRowPickedAfterASortedRefillIsRememberedWithItsWatchlist()
        {
            Directory.CreateDirectory(Path.Combine(Preferences.WatchListPath, "Sub"));
            foreach (string name in new[] { "Rio 1", "Rio 3", Path.Combine("Sub", "Rio 2") })
            {
                SecurityList list = new SecurityList();
                list.Add(new GenericSecurity("RIO") { Comment = name.Substring(name.Length - 1) });
                WatchListGroup.WriteWatchListFile(Path.Combine(Preferences.WatchListPath, name + ".wl"), list, BelbeNix.BullCharts.Common.SortRule.BySymbol);
            }
            DataGridViewRow row = ReportRow(true, r => "2".Equals(r.Cells[1].Value));
            // A click on the row picks it.
            Mouse(row.DataGridView, "OnCellMouseDown", 0, row.Index);
            row.DataGridView.CurrentCell = row.Cells[0];
            Assert.Equal(Path.Combine(Preferences.WatchListPath, "Sub", "Rio 2.wl"), ((Dictionary<string, string>)ToolJobsFixture.Field(_app.Window.WatchListReportWindow, "settings"))["RIO"]);
            CloseReport();
        }

        // Watchlists of the user's holding RIO, one with no colour or comment for it and one with a
        // colour one past the colour list: the second shows with no colour, and a colour picked for
        // the first is written to its file.
        [Fact]
        public void WatchlistReportColoursAWatchlistEntryThatHadNone()
        {
            string bare = Path.Combine(Preferences.WatchListPath, "Rio bare.wl"), past = Path.Combine(Preferences.WatchListPath, "Rio past.wl");
            File.WriteAllText(bare, "<WatchList><Securities><Security symbol=\"RIO\" /></Securities></WatchList>");
            File.WriteAllText(past, "<WatchList><Securities><Security symbol=\"RIO\" color=\"" + AppRoot.Root.ColorList.Count + "\" comment=\"\" /></Securities></WatchList>");
            DataGridViewRow row = ReportRow(false, r => past.Equals(r.Cells[2].Value));
            Assert.Equal(row.DataGridView.DefaultCellStyle.BackColor, row.Cells[1].Style.BackColor);
            row = row.DataGridView.Rows.Cast<DataGridViewRow>().Single(r => bare.Equals(r.Cells[2].Value));
            row.DataGridView.CurrentCell = row.Cells[0];
            ((ToolStripMenuItem)row.DataGridView.ContextMenuStrip.Items[0]).DropDownItems[2].PerformClick();
            Assert.Contains("color=\"1\"", File.ReadAllText(bare));
            CloseReport();
        }

        // Watchlists of RIO with comments, the report sorted by clicks on the comment header: after
        // each click the rows are in the order the header's glyph shows.
        [Fact]
        public void WatchlistReportSortedByClicksOnAHeaderShowsTheOrderOfItsGlyph()
        {
            foreach (string comment in new[] { "c2", "c1", "c3" })
                File.WriteAllText(Path.Combine(Preferences.WatchListPath, "Rio " + comment + ".wl"), "<WatchList><Securities><Security symbol=\"RIO\" comment=\"" + comment + "\" /></Securities></WatchList>");
            DataGridView grid = ReportRow(false, r => "c3".Equals(r.Cells[1].Value)).DataGridView;
            bool[] inGlyphOrder = new bool[3];
            for (int click = 0; click < 3; click++)
            {
                Mouse(grid, "OnColumnHeaderMouseClick", 1, -1);
                List<object> comments = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value).ToList();
                inGlyphOrder[click] = (grid.Columns[1].HeaderCell.SortGlyphDirection == SortOrder.Ascending) == (comments.IndexOf("c1") < comments.IndexOf("c3"));
            }
            CloseReport();
            Assert.Equal(new[] { true, true, true }, inGlyphOrder);
        }

        // Watchlists of both RIO and BHP, the report on RIO sorted ascending by clicks on the name
        // header and then refilled for BHP: the header shows BHP's count, and a click on it sorts the
        // rows in the order its glyph shows.
        [Fact]
        public void WatchlistReportNameHeaderClickedAfterARefillSortsInTheOrderOfItsGlyph()
        {
            foreach (string name in new[] { "Both 2", "Both 1" })
                File.WriteAllText(Path.Combine(Preferences.WatchListPath, name + ".wl"), "<WatchList><Securities><Security symbol=\"RIO\" /><Security symbol=\"BHP\" /></Securities></WatchList>");
            DataGridView grid = ReportRow(false, r => ((string)r.Cells[0].Value).EndsWith("Both 1")).DataGridView;
            try
            {
                do
                    Mouse(grid, "OnColumnHeaderMouseClick", 0, -1);
                while (grid.Columns[0].HeaderCell.SortGlyphDirection != SortOrder.Ascending);
                _app.Window.SetSymbol(new GenericSecurity("BHP"));
                for (DateTime giveUp = DateTime.Now.AddSeconds(30); grid.Columns[0].HeaderText != "BHP in " + grid.Rows.Count + " watchlists" && DateTime.Now < giveUp; )
                    ToolJobsFixture.Pump(500);
                Assert.Equal("BHP in " + grid.Rows.Count + " watchlists", grid.Columns[0].HeaderText);
                Mouse(grid, "OnColumnHeaderMouseClick", 0, -1);
                List<string> names = grid.Rows.Cast<DataGridViewRow>().Select(r => Path.GetFileName((string)r.Cells[0].Value)).ToList();
                Assert.Equal(grid.Columns[0].HeaderCell.SortGlyphDirection == SortOrder.Ascending, names.IndexOf("Both 1") < names.IndexOf("Both 2"));
            }
            finally
            {
                CloseReport();
            }
        }

        // The report on a BHP chart switched to RIO, sorted first by a click on the comment header if
        // sorted is set; gives the first row that shows matches, once there is one.
        private DataGridViewRow ReportRow(bool sorted, Func<DataGridViewRow, bool> shows)
        {
            OpenBHP();
            Click("ChartWatchListReportWindow", null);
            DataGridView grid = (DataGridView)ToolJobsFixture.Field(_app.Window.WatchListReportWindow, "gridWatchlist");
            if (sorted)
                Mouse(grid, "OnColumnHeaderMouseClick", 1, -1);
            _app.Window.SetSymbol(new GenericSecurity("RIO"));
            // The report's rows come from a search of the watchlists folder in the background.
            for (DateTime giveUp = DateTime.Now.AddSeconds(30); DateTime.Now < giveUp; ToolJobsFixture.Pump(500))
                foreach (DataGridViewRow row in grid.Rows)
                    if (shows(row))
                        return row;
            throw new TimeoutException("no such row in the report");
        }

        // Closes the report and puts the chart back on BHP; the report searches again when it opens.
        private void CloseReport()
        {
            Click("ChartWatchListReportWindow", null);
            _app.Window.SetSymbol(new GenericSecurity("BHP"));
            _app.Window.ActiveMdiChild.Close();
        }

        // A left-button mouse event on a cell of grid or, with row -1, on a column header.
        private static void Mouse(DataGridView grid, string method, int column, int row)
        {
            typeof(DataGridView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(column, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
            ToolJobsFixture.Pump(300);
        }

        [Fact]
        public void FullScreenHidesTheBarsAndComesBack()
        {
            int shown = VisibleBars();
            Click("MdiFullScreen", null);
            Assert.True(VisibleBars() < shown);
            Click("MdiFullScreen", null);
            Assert.Equal(shown, VisibleBars());
        }

        private int VisibleBars()
        {
            int n = 0;
            foreach (DevComponents.DotNetBar.Bar bar in _app.Window.DotNetBar.Bars)
                if (bar.Visible)
                    n++;
            return n;
        }

        [Fact]
        public void ExitSavesTheWorkspaceWithItsChart()
        {
            OpenBHP();
            string last = _app.Folder + "LastWorkspace.bw";
            File.Delete(last);
            Click("MdiExit", null);
            ToolJobsFixture.Pump(1000);
            Assert.True(_app.Window.IsDisposed || !_app.Window.Visible);
            Assert.Contains("BHP", File.ReadAllText(last));
            _app.Release();
            _app.Start();
        }
    }
}
