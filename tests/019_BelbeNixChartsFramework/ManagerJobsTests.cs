using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using BelbeNix.Controls.Grid;
using Microsoft.Win32;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with BHP and CBA (forty days of bars each), and the watchlists folder.
    /// </summary>
    public class ManagerJobsFixture : MainWindowFixture
    {
        // The portfolio's quote web service stand-in (it refuses the sign-in, so prices come from the store).
        private readonly DynamicService.DynamicService _quotes = new DynamicService.DynamicService(DownloadServer.Server.FreePort());

        public ManagerJobsFixture()
        {
            // The dynamic watchlist's quote poll finds its Windows time zone in the folder beside the program.
            Environment.SetEnvironmentVariable("TZDIR", Path.Combine(Path.GetDirectoryName(typeof(ManagerJobsTests).Assembly.Location), "zoneinfo"));
            Sql(Store, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('BHP', 'BHP Group', '1510'), ('CBA', 'Commonwealth Bank', '4010')");
            // The table's version row, as in a store the program keeps: without it the start rebuilds the table empty.
            Sql(Store, "INSERT INTO Table_Versions (Table_Name, Schema_Version, Data_Version) VALUES ('Securities', 2, 1)");
            DateTime day = new DateTime(2024, 5, 1);
            for (int n = 0; n < 40; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                        "SELECT Symbol, @d, 20, 22, 19, 21 + @n, 800, 0, 3, 1 FROM Securities", "@d", day, "@n", ++n);
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
            {
                key.SetValue("WatchListPath", Folder + "WatchLists");
                key.SetValue("DynamicServer", _quotes.Url);
            }
            Start();
        }

        /// <summary>
        /// Clicks an item of the main window's menus, tool bars or context menus, as the user does.
        /// </summary>
        public void Click(string item)
        {
            if (Window.GetItem(item) != null)
                Window.ItemClick(item);
            else
                Window.ContextMenuBar.GetItem(item).RaiseClick();
            Pump(1000);
        }

        /// <summary>
        /// Clicks an item that opens a modal dialog of type T, fills in the named text box and
        /// presses the button of that text once the dialog shows; a message box it raises is answered OK.
        /// </summary>
        public T ClickThrough<T>(string item, string box, string text, string button) where T : Form
        {
            T dialog = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (open != null && open.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                    open.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                else if (dialog == null && open is T)
                {
                    dialog = (T)open;
                    if (box != null)
                        dialog.Controls.Find(box, true)[0].Text = text;
                    // Pressed after this tick, so the timer goes on while the button's handler runs.
                    Button press = Buttons(dialog).First(b => b.Text == button);
                    dialog.BeginInvoke((MethodInvoker)press.PerformClick);
                }
            };
            timer.Start();
            Click(item);
            timer.Dispose();
            return dialog;
        }

        static System.Collections.Generic.IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
                foreach (Button b in (c is Button ? new[] { (Button)c } : Buttons(c)))
                    yield return b;
        }

        public override void Dispose()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts"))
            {
                key.DeleteValue("WatchListPath", false);
                key.DeleteValue("DynamicServer", false);
            }
            base.Dispose();
            _quotes.Dispose();
        }
    }

    [Collection("BelbeNixCore")]
    public class ManagerJobsTests : IClassFixture<ManagerJobsFixture>
    {
        private readonly ManagerJobsFixture _app;

        public ManagerJobsTests(ManagerJobsFixture app)
        {
            _app = app;
        }

        string[] Symbols(WatchListGroup list)
        {
            return list.GetSecurities().Cast<Security>().Select(s => s.Symbol).ToArray();
        }

        [Fact]
        public void WatchlistFromTheMenuTakesSecuritiesLosesOneAndOpensAChart()
        {
            SymbolManager manager = _app.Window.SymbolManager;
            _app.Click("MdiWatchList");
            TreeNode node = manager.SymTreeView.SelectedNode;
            node.EndEdit(true);
            WatchListGroup list = Assert.IsType<WatchListGroup>(node.Tag);
            Assert.Equal(_app.Folder + "WatchLists" + Path.DirectorySeparatorChar + "New WatchList.wl", list.PhysicalPath);
            Assert.Empty(Symbols(list));

            // Two symbols pasted into the watchlist's grid.
            Grid grid = (Grid)typeof(SymbolManager).GetField("symbolGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            grid.Focus();
            Clipboard.SetText("BHP\r\nCBA\r\n");
            _app.Click("GlobalPaste_SymList_buttonItem");
            Assert.Equal(new[] { "BHP", "CBA" }, Symbols(list));

            // The first row deleted.
            grid.Selection = new Point(0, 0);
            _app.Click("MdiSymManDeleteSymbol");
            Assert.Equal(new[] { "CBA" }, Symbols(list));

            // A double click on the row left opens its chart.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { EventArgs.Empty });
            ManagerJobsFixture.Pump(2000);
            Assert.Equal("CBA", AppRoot.Root.SelectedChart.Symbol);
        }

        [Fact]
        public void QuickSearchFindsASecurityByPartOfItsName()
        {
            _app.Click("MdiQuickSearchManager");
            SearchManager search = _app.Window.SearchManager;
            TextBox box = (TextBox)search.Controls.Find("txtSearchTerm", true)[0];
            box.Text = "bank";
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
            SymbolGridData found = (SymbolGridData)typeof(SearchManager).GetField("_gridData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(search);
            Assert.Equal(new[] { "CBA" }, found.SymbolList.Cast<Security>().Select(s => s.Symbol).ToArray());
        }

        // A right-click on the first node of the security manager's tree, then of the workspace manager's, opens its menu.
        [Fact]
        public void RightClickOnAManagersTreeOpensItsMenu()
        {
            _app.Click("MdiWorkspaceManager");
            foreach (string[] manager in new[] { new[] { "SymbolManager", "PopupSymbolTree" }, new[] { "WorkspaceManager", "PopupWorkspaceList" } })
            {
                Control tree = _app.Window.Controls.Find(manager[0], true)[0].Controls.Find("treeView", true)[0];
                Rectangle node = ((TreeView)tree).Nodes[0].Bounds;
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, node.X + 5, node.Y + 5, 0) });
                Assert.True(_app.Window.ContextMenuBar.Items[manager[1]].Expanded, manager[1]);
            }
        }

        // A triggered alert in the history is still there after two more starts of the main window.
        [Fact]
        public void AlertHistoryOutlastsTheNextStarts()
        {
            _app.Window.AlController.TriggeredHistory.Add(new BelbeNix.BullAlert.AlertHistoryItem(new BelbeNix.BullAlert.Alert(1)));
            for (int start = 1; start <= 2; start++)
            {
                _app.Window.Close();
                ManagerJobsFixture.Pump(500);
                _app.Window.Dispose();
                _app.Start();
                Assert.Equal(1, _app.Window.AlController.TriggeredHistory.Count);
            }
        }

        // An alert set on BHP's chart shows in the Alert Manager's grid with its symbol drawn in the row.
        [Fact]
        public void AlertManagerDrawsTheAlertsText()
        {
            _app.Window.NewChartWindow(null, new BelbeNix.ChartsFramework.Data.GenericSecurity("BHP"));
            ManagerJobsFixture.Pump(2000);
            _app.ClickThrough<BelbeNix.BullAlert.FormAlertProps>("MdiAlertSetAlert", null, null, "OK");
            _app.Click("MdiAlertCentre");
            DataGridView grid = (DataGridView)_app.Window.MdiChildrenEx.Cast<Form>().OfType<FormAlertManager>().Last().Controls.Find("AlertGrid", true)[0];
            grid.ClearSelection();
            Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns["Symbol"].Index, 0, true);
            using (Bitmap shot = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(shot, new Rectangle(Point.Empty, grid.Size));
                Assert.Contains(Enumerable.Range(cell.Left, cell.Width), x => Enumerable.Range(cell.Top, cell.Height).Any(y => shot.GetPixel(x, y).GetBrightness() < 0.4));
            }
        }

        [Fact]
        public void ScanAlertPortfolioTradePlannerAndDynamicWatchlistOpenFromTheMainWindow()
        {
            FormMDI mdi = _app.Window;
            // A new market scan named and saved in its dialog (kept without criteria when asked)
            // joins "My Scans".
            string name = "Scan " + Guid.NewGuid().ToString("N");
            Assert.NotNull(_app.ClickThrough<FormScanProps>("MdiMarketScan", "txtScanName", name, "OK"));
            Assert.Contains(BelbeNix.BullScan.ScanCollection.Scans.Cast<BelbeNix.BullScan.Scan>(), s => s.Name == name && s.Category == "My Scans");

            // An alert set on the selected chart's security, then the alert centre.
            mdi.NewChartWindow(null, new BelbeNix.ChartsFramework.Data.GenericSecurity("BHP"));
            ManagerJobsFixture.Pump(2000);
            int alerts = mdi.AlController.AlertList.Count;
            Assert.NotNull(_app.ClickThrough<BelbeNix.BullAlert.FormAlertProps>("MdiAlertSetAlert", null, null, "OK"));
            Assert.Equal(alerts + 1, mdi.AlController.AlertList.Count);
            _app.Click("MdiAlertCentre");
            Assert.NotEmpty(mdi.MdiChildrenEx.Cast<Form>().OfType<FormAlertManager>());

            // A new portfolio in the portfolios folder, then the portfolio manager on it.
            mdi.SymbolManager.SymTreeView.SelectedNode = mdi.SymbolManager.PortfolioWatchListNode;
            _app.Click("MdiSymManNewPortfolio");
            mdi.SymbolManager.SymTreeView.SelectedNode.EndEdit(true);
            _app.Click("MdiPortfolioManager");
            Assert.NotEmpty(mdi.MdiChildrenEx.Cast<Form>().OfType<PortfolioManager.Core.View.PortfolioManager>());

            _app.Click("MdiTradePlanner");
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is TradePlanner.Core.View.TradeCalculator && f.Visible);

            // The dynamic watchlist of a watchlist saved into the folder (Banks, holding CBA), once
            // the folder is refreshed.
            SecurityList banks = new SecurityList();
            banks.Add(new BelbeNix.ChartsFramework.Data.GenericSecurity("CBA"));
            WatchListGroup.WriteWatchListFile(Path.Combine(_app.Folder + "WatchLists", "Banks.wl"), banks, SortRule.BySymbol);
            mdi.SymbolManager.SymTreeView.SelectedNode = mdi.SymbolManager.WatchListNode;
            _app.Click("MdiSymManRefresh");
            TreeNode group = mdi.SymbolManager.WatchListNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Banks");
            mdi.SymbolManager.SymTreeView.SelectedNode = group;
            _app.Click("MdiSymManViewWatchlistNode");
            Assert.Equal(group.Text, mdi.MdiChildrenEx.Cast<Form>().OfType<BellaTor.WatchlistGridView>().Single().watchlistName);
        }

        // A watchlist's grid with all its rows selected, the blank last line too, goes onto the open chart.
        [Fact]
        public void AllRowsOfAWatchlistSelectedGoOntoTheChart()
        {
            FormMDI mdi = _app.Window;
            TreeNode node = WatchList("Pair", new[] { "BHP", "CBA" });
            mdi.NewChartWindow(null, new BelbeNix.ChartsFramework.Data.GenericSecurity("BHP"));
            ManagerJobsFixture.Pump(2000);
            mdi.SymbolManager.SymTreeView.SelectedNode = node;
            ManagerJobsFixture.Pump(1000);
            Grid grid = (Grid)typeof(SymbolManager).GetField("symbolGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mdi.SymbolManager);
            grid.SelectAll();
            _app.Click("MdiSymManAddSymbolsToChartViaGrid");
            FormChart chart = (FormChart)AppRoot.Root.SelectedChartForm;
            Assert.True(chart.symbolExists(chart.Chart.PricePane, "CBA"));
        }

        // A watchlist file damaged between its entries: a symbol dropped on it leaves the file as it was.
        [Fact]
        public void SymbolDroppedOnADamagedWatchlistKeepsItsFile()
        {
            TreeNode node = WatchList("Damaged", new[] { "BHP", "CBA" });
            string file = ((WatchListGroup)node.Tag).PhysicalPath;
            string text = File.ReadAllText(file);
            File.WriteAllText(file, text.Insert(text.IndexOf("CBA"), "NAB\" <Security symbol=\""));
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
            answer.Tick += delegate
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (open != null && open.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                    open.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            answer.Start();
            ((WatchListGroup)node.Tag).DoAction(node, "DropSymbols", new BelbeNix.ChartsFramework.Data.GenericSecurity("ANZ"));
            answer.Dispose();
            Assert.Contains("CBA", File.ReadAllText(file));
        }

        // A watchlist file of these symbols saved into the watchlists folder, then its node once the folder is refreshed.
        TreeNode WatchList(string name, string[] symbols)
        {
            SecurityList list = new SecurityList();
            foreach (string symbol in symbols)
                list.Add(new BelbeNix.ChartsFramework.Data.GenericSecurity(symbol));
            WatchListGroup.WriteWatchListFile(Path.Combine(_app.Folder + "WatchLists", name + ".wl"), list, SortRule.BySymbol);
            SymbolManager manager = _app.Window.SymbolManager;
            manager.SymTreeView.SelectedNode = manager.WatchListNode;
            _app.Click("MdiSymManRefresh");
            return manager.WatchListNode.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
        }
    }
}
