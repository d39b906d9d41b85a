/*
 * Integration tests for the portfolio manager, run against real SQLite files and real WinForms
 * dialogs. The constructor gives each test a fresh database folder and writes the local quote
 * service's URL to the registry, and Dispose undoes both. Tests build portfolios, holdings and
 * parcels through the model's static methods. They then refresh a view for chosen dates and read
 * its grid cells, or drive a dialog whose buttons are pressed as a user would. Timer callbacks
 * registered before a click fill in and confirm the dialog the click opens. ClickAt first checks
 * that the button is really the control under its own centre.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using PortfolioManager.Core.Model;
using PortfolioManager.Core.View;
using TradePlanner.Core.Tests;
using Xceed.Grid;
using Xunit;

namespace PortfolioManager.Core.Tests
{
    /// <summary>
    /// Each test gets a database folder of its own: BullUser.sqlite made from the shipped schema and a
    /// BullStore.sqlite holding one close for BHP (3.10 on 28 June 2024); the quote web service is
    /// the stand-in on this machine.
    /// </summary>
    public class PortfolioTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder.
        /// The trailing separator matters because ExportHoldings appends a file name to this path
        /// with plain concatenation.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "portfolio" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// 1 July 2024 is a Monday, so the latest stored close on or before it is Friday 28 June's
        /// 3.10.
        /// </summary>
        private static readonly DateTime AsOf = new DateTime(2024, 7, 1);
        /// <summary>
        /// Dispose opens this same path under CurrentUser to remove the value, so the two paths
        /// must stay in step.
        /// </summary>
        private const string BullChartsKey = @"HKEY_CURRENT_USER\Software\CydeTo\BullCharts";
        /// <summary>
        /// The service listens on a port found free at construction, so parallel runs do not
        /// collide on a fixed port.
        /// </summary>
        private readonly DynamicService.DynamicService quoteService = new DynamicService.DynamicService(DownloadServer.Server.FreePort());

        public PortfolioTests()
        {
            // The quote service URL is written before any model code runs, so the views pick up
            // this service.
            Microsoft.Win32.Registry.SetValue(BullChartsKey, "DynamicServer", quoteService.Url);
            Directory.CreateDirectory(dir);
            // The directory is created and assigned before the first Run, so both schemas are
            // built inside this test's folder.
            DButils.DB_Directory = dir;
            // BullUser.sql is read from the test output directory and runs as a single
            // multi-statement command.
            Run(Settings.PortfolioDSN, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BullUser.sql")));
            BelbeNix.Core.Tests.BullStoreFixture.FromSchema(dir, "BullStore");
            // The date is stored as 'yyyy-MM-dd HH:mm:ss' text, in the same form as the extra
            // closes inserted by the valuation test.
            Run(Settings.BullStoreDSN, "INSERT INTO Securities(Symbol) VALUES('BHP'); INSERT INTO Hist_Daily(Symbol, Date, Close) VALUES('BHP', '2024-06-28 00:00:00', 3.10);");
        }

        public void Dispose()
        {
            // DeleteValue with false does not throw if the value is already gone.
            quoteService.Dispose();
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\CydeTo\BullCharts", true))
            {
                key.DeleteValue("DynamicServer", false);
            }
            // Pooled connections keep the SQLite files open, and Directory.Delete would fail on
            // files still in use.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Each call opens and closes its own connection, so nothing is left open between the setup
        /// steps.
        /// </summary>
        static void Run(string dsn, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(dsn))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// What the Enter dialog stores for a new holding: the holding and its first parcel.
        /// </summary>
        static Transaction Buy(int portfolioId, int quantity, decimal price, decimal fees, DateTime date)
        {
            // Every holding made here is long BHP shares on the ASX, and the same date is passed
            // for both date arguments.
            return Transaction.CreateTransaction(portfolioId, "BHP", TRANSACTION_TYPE.Shares, TRANSACTION_POSITION.Long, EXCHANGE_TYPE.ASX, "",
                TRANSACTION_ACTIVITY.ENTER, date, date, price, null, quantity, fees, 0m, 0m, "", "", "", 1, "");
        }

        /// <summary>
        /// A view as the portfolio window shows it, refreshed for the given dates; returns its grid.
        /// </summary>
        static GridControl Show(BaseView view, DateTime asOf, DateTime from, DateTime to)
        {
            // Empty fakes take the place of the window's data source and security info provider,
            // and the third argument is left null.
            view.SetDataSourceParameters(Fake<IDataSource>.Create(), Fake<ISecurityInfoProvider>.Create(), null);
            view.AsOfDateTime = asOf;
            view.StartDateTime = from;
            view.EndDateTime = to;
            // RefreshView must come after all three dates are set, since the grid is only rebuilt
            // here.
            view.RefreshView();
            // The field is looked up on the view's runtime type, so every view passed in must
            // declare a non-public instance field named "grid".
            return (GridControl)view.GetType().GetField("grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        static object Cell(GridControl grid, int row, string field)
        {
            // The value comes back boxed, so each assertion must use the cell's own type: 715 is
            // an int, while 1450m is a decimal.
            return grid.DataRows[row].Cells[field].Value;
        }

        [Fact]
        public void Portfolio_CreateRenameDelete()
        {
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Assert.Contains(Portfolio.GetAllPortfolios(true), p => p.Id == portfolio.Id && p.Name == "Growth");
            Assert.Empty(Portfolio.GetAllPortfolios(false));                 // MetaStock portfolios are listed apart

            portfolio.Name = "Income";
            Portfolio.UpdatePortfolio(portfolio);
            Assert.Equal("Income", Portfolio.GetPortfolio(portfolio.Id).Name);

            Transaction holding = Buy(portfolio.Id, 100, 2m, 10m, new DateTime(2024, 1, 2));
            // The income is attached to the holding, so the delete below must remove it as well as
            // the holding.
            Income.CreateIncome(holding.Id, new DateTime(2024, 2, 1), 5m);
            Portfolio.DeletePortfolio(portfolio.Id);
            Assert.Null(Portfolio.GetPortfolio(portfolio.Id));
            Assert.Null(Transaction.RetriveTransaction(holding.Id));          // its holdings go with it
            Assert.Empty(Income.GetAllIncomesByTransactionId(holding.Id));
        }

        [Fact]
        public void EnterExitIncomeReinvest_ViewsShowTheNumbers()
        {
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Transaction holding = Buy(portfolio.Id, 1000, 2.00m, 20m, new DateTime(2023, 1, 10));     // costs 2020
            // Entering the holding creates exactly one parcel activity; Single throws if there is
            // any other count.
            int parcel = TransactionActivity.RetriveAllTransacttionActivities(holding.Id).Single().Id.Value;
            // Sells 300 at 2.50 less 10 brokerage: 740 for 300 shares that cost 606 (600 + 30% of the fees).
            TransactionActivity.ExitTransactionActivity(parcel, new DateTime(2024, 3, 1), 2.50m, 300, 10m, 0m, 0m, 1, "", "", "", "");
            // Income is recorded but left out of Profit: the holdings row below shows market gain
            // only.
            Income.CreateIncome(holding.Id, new DateTime(2024, 2, 1), 35.50m);
            // The dividend reinvestment adds 15 shares at 2.40, a 36 cost, and becomes a parcel of
            // its own.
            TransactionActivity.CreateTransactionActivity(holding.Id, null, TRANSACTION_ACTIVITY.DIVIDEND_REINVESTMENT, new DateTime(2024, 2, 1),
                new DateTime(2024, 2, 1), 2.40m, null, 15, 0m, 0m, 0m, null, "", "", "", 1, null, null, "");

            GridControl holdings = Show(new TransactioinView(portfolio.Id, true), AsOf, AsOf, AsOf);
            Assert.Equal(1, holdings.DataRows.Count);
            Assert.Equal(715, Cell(holdings, 0, "Quantity"));                 // 700 left of the parcel + 15 reinvested
            Assert.Equal(1450m, Cell(holdings, 0, "Total Cost"));             // 1414 + 36
            Assert.Equal(3.10m, Cell(holdings, 0, "Last Price"));             // the latest close on or before the as-of date
            // Profit is 715 × 3.10 = 2216.50, less the 1450 total cost.
            Assert.Equal(766.50m, Cell(holdings, 0, "Profit"));
            Assert.Equal(766.50m, holdings.FixedFooterRows[0].Cells["Profit"].Value);  // the total row sums it

            GridControl open = Show(new OpenPositionsView(portfolio.Id), AsOf, AsOf, AsOf);
            // The parcels come back in no fixed order, so quantities are sorted descending before
            // comparing.
            Assert.Equal(new[] { 700, 15 }, open.DataRows.Select(r => (int)r.Cells["Quantity"].Value).OrderByDescending(q => q));
            // 1414 is 2020 less the 606 sold, and 36 is 15 × 2.40.
            Assert.Equal(new[] { 1414m, 36m }, open.DataRows.Select(r => (decimal)r.Cells["Holding Cost"].Value).OrderByDescending(c => c));

            // The as-of date is the exit day, so the exit is the first history row, and its price
            // shows under "Entry Price".
            GridControl history = Show(new TransactionHistoryView(portfolio.Id), new DateTime(2024, 3, 1), AsOf, AsOf);
            Assert.Equal("Exit", Cell(history, 0, "Activity"));
            Assert.Equal(2.50m, Cell(history, 0, "Entry Price"));

            // The report covers the financial year 1 July 2023 to 30 June 2024, which contains the
            // March exit.
            GridControl tax = Show(new TaxReportView(portfolio.Id), AsOf, new DateTime(2023, 7, 1), new DateTime(2024, 6, 30));
            Assert.Equal(1, tax.DataRows.Count);
            // 740 proceeds less 606 cost base gives 134.
            Assert.Equal(134m, Cell(tax, 0, "Profit"));
            Assert.Equal(67m, Cell(tax, 0, "Taxable Amount"));               // held over 12 months: half is taxed
            Assert.Equal("50% Rule", Cell(tax, 0, "Tax Rule"));

            GridControl incomes = Show(new IncomeView(portfolio.Id), AsOf, new DateTime(2024, 1, 1), AsOf);
            Assert.Equal(35.50m, Cell(incomes, 0, "Amount"));
        }

        [Fact]
        public void ExportCsv_WritesTheVisibleColumnsOfEachRow()
        {
            string[] lines = ExportHoldings(20m);
            List<string> header = lines[0].Split(',').ToList();
            string[] row = lines[1].Split(',');
            Assert.Equal(2, lines.Length);
            // Text fields are written in quotes and numbers are not.
            Assert.Equal("\"BHP\"", row[header.IndexOf("Symbol")]);
            Assert.Equal("1000", row[header.IndexOf("Quantity")]);
            Assert.Equal("2020.00", row[header.IndexOf("Total Cost")]);        // formatted as shown, thousands comma dropped
        }

        [Fact]
        public void MarketValuation_ShowsTheMovesSinceOneWeekFourWeeksAndThreeMonthsBack()
        {
            // The closes on or before a week (24 June), four weeks (3 June) and three months (1 April) back.
            Run(Settings.BullStoreDSN, "INSERT INTO Hist_Daily(Symbol, Date, Close) VALUES('BHP', '2024-06-21 00:00:00', 3.00), " +
                "('BHP', '2024-05-31 00:00:00', 2.80), ('BHP', '2024-03-28 00:00:00', 2.50);");
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Buy(portfolio.Id, 1000, 2.00m, 20m, new DateTime(2023, 1, 10));

            GridControl valuation = Show(new MarketValuationView(portfolio.Id), AsOf, AsOf, AsOf);
            // 1000 × 3.10; the moves are 3100 − 3000, 3100 − 2800 and 3100 − 2500.
            Assert.Equal(3100m, Cell(valuation, 0, "Market Value"));
            Assert.Equal(100m, Cell(valuation, 0, "MV +/- (1wk)"));
            Assert.Equal(300m, Cell(valuation, 0, "MV +/- (4wks)"));
            Assert.Equal(600m, Cell(valuation, 0, "MV +/- (3mths)"));
        }

        [Fact]
        public void PositionDialog_EntersAndExitsWithItsButtons()
        {
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Transaction holding = Buy(portfolio.Id, 1000, 2.00m, 20m, new DateTime(2023, 1, 10));
            using (TransactionActivityDialog dialog = new TransactionActivityDialog(holding.Id, "BHP", TRANSACTION_TYPE.Shares,
                TRANSACTION_POSITION.Long, AsOf, new global::Tests.BelbeNixBullAlert.StoreSource()))
            {
                // Show, not ShowDialog, lets the test go on, and DoEvents lets the form lay out
                // before ClickAt checks positions.
                dialog.Show();
                Application.DoEvents();
                // Enter: a second parcel of 500 at 2.50, dated the store's last day.
                WhenShown<EnterTransactionDialog>(d => { Find(d, "quantityBox").Text = "500"; Find(d, "entryPriceBox").Text = "2.50"; });
                ClickAt(dialog, "enterBt");
                // Exit All: both parcels, 1500, at 3.00.
                WhenShown<ExitTransactionDialog>(d => Find(d, "exitPriceBox").Text = "3.00");
                ClickAt(dialog, "exitAllBt");
            }
            List<TransactionActivity> activities = TransactionActivity.RetriveAllTransacttionActivities(holding.Id).ToList();
            Assert.Contains(activities, a => a.ActivityType == TRANSACTION_ACTIVITY.ENTER && a.Quantity == 500 && a.Price == 2.50m
                && a.ActivityDate == new DateTime(2024, 6, 28));
            // The exit quantities are summed because Exit All may write one exit per parcel: 1000
            // + 500.
            Assert.Equal(1500, activities.Where(a => a.ActivityType == TRANSACTION_ACTIVITY.EXIT && a.Price == 3.00m).Sum(a => a.Quantity));
            // After Exit All the holding itself holds nothing.
            Assert.Equal(0, Transaction.RetriveTransaction(holding.Id).Quantity);
        }

        [Fact]
        public void TransactionHistory_ShowsTheQuantityOfEachActivity()
        {
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Buy(portfolio.Id, 1000, 2.00m, 20m, new DateTime(2024, 1, 10));

            GridControl history = Show(new TransactionHistoryView(portfolio.Id), new DateTime(2024, 1, 10), AsOf, AsOf);
            Assert.Equal(1000, Cell(history, 0, "Quantity"));
            // The footer total is a decimal 1000m, while the row cell above is an int.
            Assert.Equal(1000m, history.FixedFooterRows[0].Cells["Quantity"].Value);
        }

        [Fact]
        public void EnterDialog_TakesAndKeepsAFutureExpiry()
        {
            // The expiry is set relative to today, so it stays in the future whenever the test
            // runs.
            DateTime expiry = DateTime.Today.AddMonths(6);
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Transaction holding = Transaction.CreateTransaction(portfolio.Id, "BHP", TRANSACTION_TYPE.Options, TRANSACTION_POSITION.Long, EXCHANGE_TYPE.ASX, "",
                TRANSACTION_ACTIVITY.ENTER, new DateTime(2024, 1, 2), expiry, 0.05m, null, 2, 10m, 1m, 0m, "", "", "", 1000, "");
            IDataSource store = new global::Tests.BelbeNixBullAlert.StoreSource();
            // A second parcel of the same options, its expiry picked in the dialog.
            using (EnterTransactionDialog dialog = new EnterTransactionDialog(portfolio.Id, holding.Id, "BHP", TRANSACTION_TYPE.Options, TRANSACTION_POSITION.Long, store))
            {
                dialog.Show();
                Find(dialog, "quantityBox").Text = "3";
                Find(dialog, "entryPriceBox").Text = "0.06";
                ((DateTimePicker)Find(dialog, "expiryDateBox")).Value = expiry;
                ClickAt(dialog, "okBt");
            }
            // The first parcel has quantity 2, so quantity 3 picks the one made in the dialog.
            TransactionActivity parcel = TransactionActivity.RetriveAllTransacttionActivities(holding.Id).Single(a => a.Quantity == 3);
            Assert.Equal(expiry, parcel.ExpiryDate);

            // Edited and saved with OK, the parcel keeps its expiry.
            using (EnterTransactionDialog dialog = new EnterTransactionDialog(portfolio.Id, parcel.Id.Value, store))
            {
                dialog.Show();
                // OK is pressed with no changes, so the expiry read back must equal the stored
                // one.
                ClickAt(dialog, "okBt");
            }
            Assert.Equal(expiry, TransactionActivity.RetriveTransacttionActivity(parcel.Id.Value).ExpiryDate);
        }

        [Fact]
        public void ExportCsv_UnderGermanRegionalSettings_KeepsTheDecimalPoint()
        {
            // The thread's culture is saved here and restored in finally, so later tests on this
            // thread run under their own culture.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // With 20.50 in fees the total is 2020.50; under de-DE a decimal comma would also
                // split the field in the comma-separated line.
                string[] lines = ExportHoldings(20.50m);
                Assert.Equal("2020.50", lines[1].Split(',')[lines[0].Split(',').ToList().IndexOf("Total Cost")]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Clicks the middle of a button as the mouse does: the control under that point of the
        /// window must be the button, so one outside the window or hidden by another is missed.
        /// </summary>
        static void ClickAt(Form form, string name)
        {
            Button button = (Button)Find(form, name);
            // The button's centre is taken in screen coordinates, so it can be mapped into any
            // control's client area.
            Point point = button.PointToScreen(new Point(button.Width / 2, button.Height / 2));
            Control under = form;
            // Each step maps the screen point into the current control and takes its visible child
            // there, ending at the deepest control under the point.
            for (Control child = form; child != null; child = under.GetChildAtPoint(under.PointToClient(point), GetChildAtPointSkip.Invisible))
            {
                under = child;
            }
            // Fails if another control covers the centre or the centre lies outside the form.
            Assert.Same(button, under);
            button.PerformClick();
        }

        /// <summary>
        /// Fills the next dialog of the given kind once it shows and presses its OK.
        /// </summary>
        static void WhenShown<T>(Action<T> fill) where T : Form
        {
            // A WinForms timer ticks on the UI thread, so it also runs inside a modal dialog's
            // message loop, and it polls every 100 ms until a match appears.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Only a visible form counts, so a form of the same type that is open but hidden
                // is passed over.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog != null)
                {
                    // The timer is stopped before fill runs, so a dialog is never handled twice.
                    timer.Stop();
                    fill(dialog);
                    ClickAt(dialog, "okBt");
                }
            };
            timer.Start();
        }

        static Control Find(Control parent, string name)
        {
            // Searches the whole control tree depth-first, and First throws if no control has that
            // name.
            return Controls(parent).First(c => c.Name == name);
        }

        /// <summary>
        /// Types the file name into the next Save As dialog and presses Save, as the user does.
        /// </summary>
        /// <summary>Buys 1000 BHP at 2.00 with the given fees, then exports the holdings view as CSV.</summary>
        string[] ExportHoldings(decimal fees)
        {
            Portfolio portfolio = Portfolio.CreatePortfolio("Growth", "B");
            Buy(portfolio.Id, 1000, 2.00m, fees, new DateTime(2023, 1, 10));
            TransactioinView view = new TransactioinView(portfolio.Id, true);
            Show(view, AsOf, AsOf, AsOf);

            // The file sits in the test's folder and is removed with it in Dispose.
            string file = dir + "holdings.csv";
            // The answer is set up before ExportCSV, which shows the Save As dialog and waits on
            // it.
            AnswerSaveDialog(file);
            view.ExportCSV("Portfolio - Growth - Holdings View");
            return File.ReadAllLines(file);
        }

        static void AnswerSaveDialog(string file)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // The dialog is recognised by having both an editable combo box for the file
                    // name and a button labelled "Save".
                    ComboBox name = Controls(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button save = Controls(form).OfType<Button>().FirstOrDefault(b => b.Text == "Save");
                    if (name != null && save != null)
                    {
                        timer.Stop();
                        // The full path is typed into the name box, so the dialog's current folder
                        // does not matter.
                        name.Text = file;
                        save.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Walks lazily, yielding each control before its descendants, at any depth.
        /// </summary>
        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
