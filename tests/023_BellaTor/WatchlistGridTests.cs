/*
 * Tests the watchlist grid window against its own temporary BullStore. The constructor sets TZDIR
 * and writes the quote service's URL to the DynamicServer registry value. It then points DButils
 * at a new folder and stores two daily bars plus a Securities row for each of three codes. Open
 * builds and shows the window, Raise invokes the grid's and menu's protected event methods by
 * reflection, and Click builds the mouse arguments for them. Dispose disposes the service, deletes
 * the registry value, releases pooled connections and deletes the folder.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using TradePlanner.Core.Tests;
using Tests.BelbeNixBullScan;
using Xunit;

namespace BellaTor.Tests
{
    /// <summary>
    /// The dynamic watchlist as the main window opens it on a watchlist. The quote web service is
    /// the stand-in on this machine, which refuses the sign-in, so the prices come from a BullStore
    /// of its own: three securities with closes on two days. The main window, the grid's parent,
    /// is asked for its methods by name on clicks only, so a plain object stands for it; the poll
    /// thread finds the Sydney time zone in the zoneinfo folder beside the tests.
    /// </summary>
    public class WatchlistGridTests : IDisposable
    {
        /// <summary>
        /// The folder path ends with the directory separator.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "watchlist" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private const string BullChartsKey = @"HKEY_CURRENT_USER\Software\CydeTo\BullCharts";
        /// <summary>
        /// The quote service listens on a free port, and its URL is written to the registry in the
        /// constructor.
        /// </summary>
        private readonly DynamicService.DynamicService quoteService = new DynamicService.DynamicService(DownloadServer.Server.FreePort());

        public WatchlistGridTests()
        {
            Environment.SetEnvironmentVariable("TZDIR", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zoneinfo"));
            Microsoft.Win32.Registry.SetValue(BullChartsKey, "DynamicServer", quoteService.Url);
            Directory.CreateDirectory(dir);
            DButils.DB_Directory = dir;
            BelbeNix.Core.Tests.BullStoreFixture.FromSchema(dir, "BullStore");
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                string[] symbols = { "BHP", "CBA", "NAB" };
                // The closes are taken two per code in symbol order, at index i * 2 + day. For CBA
                // (i = 1) the second day (day 1) reads index 3, which is 102.25, its last close in
                // the grid.
                decimal[] closes = { 40.10m, 41.50m, 101.00m, 102.25m, 30.00m, 29.75m };
                for (int i = 0; i < symbols.Length; i++)
                {
                    for (int day = 0; day < 2; day++)
                    {
                        // Open, high, low and close all take the same value, and the two bars are
                        // on the base date and the day after.
                        using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades) VALUES (@s, @d, @c, @c, @c, @c, 1000, 0, 10)", conn))
                        {
                            cmd.Parameters.AddWithValue("@s", symbols[i]);
                            cmd.Parameters.AddWithValue("@d", new DateTime(2024, 6, 27).AddDays(day));
                            cmd.Parameters.AddWithValue("@c", closes[i * 2 + day]);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // The Description is set to the code itself.
                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Securities (Symbol, Description) VALUES (@s, @s)", conn))
                    {
                        cmd.Parameters.AddWithValue("@s", symbols[i]);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public void Dispose()
        {
            quoteService.Dispose();
            // Passing false means a missing value does not throw.
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\CydeTo\BullCharts", true).DeleteValue("DynamicServer", false);
            SQLiteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        // The grid window on NAB, BHP and CBA, shown.
        static WatchlistGridView Open()
        {
            // The list is given NAB first, but the grid test expects the rows in code order.
            SecurityList securities = new ListGroup("NAB", "BHP", "CBA").GetSecurities();
            // The parent is a plain object, and the data source and security info provider are
            // fakes.
            WatchlistGridView form = new WatchlistGridView("Test list", securities, new object(), false, "", Fake<IDataSource>.Create(), Fake<ISecurityInfoProvider>.Create(), null);
            form.Show();
            return form;
        }

        [Fact]
        public void TheGridShowsTheWatchlistsSecuritiesWithTheirLastClose()
        {
            using (WatchlistGridView form = Open())
            {
                DataGridView grid = (DataGridView)form.Controls.Find("watchlistGrid", true)[0];
                string[] rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                    .Select(r => r.Cells["Code"].Value + " " + r.Cells["Last"].FormattedValue + " " + r.Cells["Status"].Value).ToArray();
                // Last is the second day's close formatted to three places, and every row has the
                // status EOD.
                Assert.Equal(new[] { "BHP 41.500 EOD", "CBA 102.250 EOD", "NAB 29.750 EOD" }, rows);
            }
        }

        /// <summary>
        /// These flags reach the protected and private members used below.
        /// </summary>
        const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;

        static void Raise(object control, Type type, string name, EventArgs e)
        {
            // The protected On... method is called with the given arguments, as the mouse or menu
            // would trigger it.
            type.GetMethod(name, Own).Invoke(control, new object[] { e });
        }

        static DataGridViewCellMouseEventArgs Click(int row, MouseButtons button)
        {
            // The arguments describe one click on column 0 of the given row, at 5,5 inside the
            // cell.
            return new DataGridViewCellMouseEventArgs(0, row, 5, 5, new MouseEventArgs(button, 1, 5, 5, 0));
        }

        // BHP clicked, then NAB deleted from its right-click menu: the grid still has BHP updated.
        [Fact]
        public void DeletingAnotherRowKeepsTheClickedStockUpdated()
        {
            using (WatchlistGridView form = Open())
            {
                DataGridView grid = (DataGridView)form.Controls.Find("watchlistGrid", true)[0];
                // With the rows in code order, row 0 is BHP and row 2 is NAB.
                Raise(grid, typeof(DataGridView), "OnCellMouseClick", Click(0, MouseButtons.Left));
                Raise(grid, typeof(DataGridView), "OnCellClick", new DataGridViewCellEventArgs(0, 0));
                Raise(grid, typeof(DataGridView), "OnCellMouseClick", Click(2, MouseButtons.Right));
                ContextMenuStrip menu = (ContextMenuStrip)typeof(WatchlistGridView).GetField("mnu", Own).GetValue(form);
                // The DeleteItem click acts on NAB, the row that was right-clicked.
                Raise(menu, typeof(ToolStrip), "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items["DeleteItem"]));
                Assert.Equal(new[] { "BHP", "CBA" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Code"].Value));
                // gridID is private and keys the static dictionary of comma-joined codes for this
                // grid. The codes are sorted because their order there is not fixed by the test.
                string gridID = (string)typeof(WatchlistGridView).GetField("gridID", Own).GetValue(form);
                Assert.Equal(new[] { "BHP", "CBA" }, WatchlistDataRequester.gridDetailsDict[gridID].Split(',').OrderBy(c => c));
            }
        }
    }
}
