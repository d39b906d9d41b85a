using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Common;
using BelbeNix.Data;
using Xunit;

namespace Tests.BelbeNixBullScan
{
    /// <summary>
    /// A security of the local BullStore, as the main window's securities of the BullCharts source
    /// ask the store for the bars of a list of them.
    /// </summary>
    public class StoreSecurity : Security
    {
        readonly string _symbol;
        public StoreSecurity(string symbol) { _symbol = symbol; }
        public override string Symbol { get { return _symbol; } }
        public override string Name { get { return _symbol; } }
        public override string SerializeAsString() { return _symbol; }
        public override IntervalRequest CreateIntervalRequest() { return new SmartIntervalRequest(); }
        public override MarketIntervalRequest CreateMarketIntervalRequest(SecurityList securities)
        {
            MarketIntervalRequest req = new BullStoreMarketIntervalRequest();
            req.Securities = new ArrayList(securities);
            return req;
        }
        public override bool SupportsIntradayIntervals { get { return false; } }
        public override Security Clone() { return new StoreSecurity(_symbol); }
    }

    /// <summary>A watchlist of store securities (the main window's watchlists are such groups).</summary>
    public class ListGroup : SecurityGroup
    {
        readonly string[] _symbols;
        public ListGroup(params string[] symbols) { _symbols = symbols; }
        public override string Name { get { return "Test list"; } }
        public override int ImageIndex { get { return 0; } }
        public override bool SupportsCurrentSource { get { return true; } }
        public override SecurityList GetSecurities()
        {
            SecurityList list = new SecurityList();
            foreach (string s in _symbols)
                list.Add(new StoreSecurity(s));
            return list;
        }
        public override void OnExpandNode(TreeNode node) { }
        public override bool CanDoAction(string action, object data) { return false; }
        public override void DoAction(TreeNode node, string action, object data) { }
        public override void Serialize(XmlWriter writer) { writer.WriteElementString("List", string.Join(",", _symbols)); }
        public override bool Equivalent(SecurityGroup group) { return false; }
    }

    /// <summary>
    /// A BullStore made from the shipped schema as the README sets it up, with 30 weekdays of bars:
    /// RISE climbs, FALL drops, and NEW has only its last 5 days (too few for a 10-bar average).
    /// </summary>
    public class ScanStore : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "scanstore-" + Guid.NewGuid().ToString("N"));
        public static readonly DateTime FirstDay = new DateTime(2024, 3, 4);
        public DateTime LastDay;

        public ScanStore()
        {
            Directory.CreateDirectory(Folder);
            Use();
            BelbeNix.Core.Tests.BullStoreFixture.FromSchema(Folder, "BullStore");
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                int n = 0;
                for (DateTime d = FirstDay; n < 30; d = d.AddDays(1))
                {
                    if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday)
                        continue;
                    n++;
                    Bar(conn, "RISE", d, 10m + n);
                    Bar(conn, "FALL", d, 50m - n);
                    if (n > 25)
                        Bar(conn, "NEW", d, 20m + n);
                    LastDay = d;
                }
            }
        }

        public void Use()
        {
            DButils.DB_Directory = Folder;
            BullStore.DatabaseAvailable("OTHER.X");
        }

        public static void Bar(SQLiteConnection conn, string symbol, DateTime day, decimal close)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                "VALUES (@s, @d, @c, @c, @c, @c, 1000, 1000, 10, 1)", conn))
            {
                cmd.Parameters.AddWithValue("@s", symbol);
                cmd.Parameters.AddWithValue("@d", day);
                cmd.Parameters.AddWithValue("@c", close);
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch { }
        }
    }

    [Collection("BelbeNixCore")]
    public class ScanTests : IClassFixture<ScanStore>
    {
        readonly ScanStore _store;

        public ScanTests(ScanStore store)
        {
            _store = store;
            store.Use();
        }

        // Runs the scan in the results control as the scan results window does, and waits for it.
        ScanResults Run(Scan scan)
        {
            scan.SymbolGroups.Add(new ListGroup("RISE", "FALL", "NEW"));
            scan.ScanDate = _store.LastDay;
            ScanResults results = new ScanResults();
            results.CreateControl();
            IntPtr handle = results.Handle;
            results.Parser = Parser.Instance;
            results.Scan = scan;
            results.BarsToLoad = scan.EffectiveBarsToLoad(Parser.Instance);
            results.ScanDate = scan.EffectiveScanDate;
            bool complete = false;
            results.ScanComplete += (s, e) => complete = true;
            Assert.True(results.StartScan());
            DateTime until = DateTime.Now.AddSeconds(30);
            while (!complete && DateTime.Now < until)
                Application.DoEvents();
            Assert.True(complete);
            return results;
        }

        static string[] Symbols(SecurityList list)
        {
            ArrayList symbols = new ArrayList();
            foreach (Security s in list)
                symbols.Add(s.Symbol);
            symbols.Sort();
            return (string[])symbols.ToArray(typeof(string));
        }

        // The rows of a result or reject table as CSV, without its heading, in symbol order.
        static string[] Rows(ScanResults results, bool rejects)
        {
            string[] lines = results.GetResultString(rejects, false, true).Trim().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] rows = new string[lines.Length - 1];
            Array.Copy(lines, 1, rows, 0, rows.Length);
            Array.Sort(rows);
            return rows;
        }

        static BasicScan CloseAboveAverage()
        {
            BasicScan scan = new BasicScan();
            scan.Name = "Close above average";
            BasicCriteria criteria = new BasicCriteria();
            criteria.FirstValue = new PriceValue { Field = PriceField.Last };
            criteria.Condition = ConditionType.Greater;
            criteria.SecondValue = new BullScriptValue { Name = "Average", UserBullScript = "ma(C,10)" };
            scan.Criteria.Add(criteria);
            return scan;
        }

        // Criteria scan: close above its 10-bar average holds for the rising security only; the
        // falling one fails the filter and the new one has too few bars.
        [Fact]
        public void CriteriaScanFindsTheMatchingSecurities()
        {
            ScanResults results = Run(CloseAboveAverage());

            Assert.Equal(new[] { "RISE" }, Symbols(results.GetSecurities(false)));
            string[] rejects = Rows(results, true);
            Assert.Equal(2, rejects.Length);
            Assert.StartsWith("FALL,Rejected by filter.", rejects[0]);
            Assert.StartsWith("NEW,Insufficient data or undefined filter result.", rejects[1]);
        }

        // BullScript scan with a column; its results go out as CSV with the column's value.
        [Fact]
        public void BullScriptScanFindsTheMatchingSecuritiesAndExportsThemAsCsv()
        {
            BullScriptScan scan = new BullScriptScan();
            scan.Name = "Falling";
            scan.Mode = BullScriptMode.Complete;
            scan.BullScript = "C < ref(C,-1);\r\n[name=\"Last\"; dp=2] C;";
            ScanResults results = Run(scan);

            Assert.Equal(new[] { "FALL" }, Symbols(results.GetSecurities(false)));
            Assert.Equal("Symbol,Name,Last", results.GetResultString(false, false, true).Split('\r', '\n')[0]);
            Assert.Equal(new[] { "FALL,Fall,20.00" }, Rows(results, false));
        }

        // FALL's filter is undefined, so it is rejected without data before NEW matches; RISE then
        // fails the filter with its data. The scan completes with each in its table.
        [Fact]
        public void ARejectWithoutDataBeforeTheFirstMatchStaysWithTheRejects()
        {
            ScanResults results = Run(new BullScriptScan { Mode = BullScriptMode.Complete, BullScript = "if(C > 30, C > 45, undefined);\r\n[name=\"Last\"] C;" });

            Assert.Equal(new[] { "NEW,NEW,50.000" }, Rows(results, false));
            Assert.Equal(new[] { "FALL,Insufficient data or undefined filter result.,", "RISE,Rejected by filter.,40.000" }, Rows(results, true));
        }

        // The BullStore mark in BullState (the table the main window makes at start) is 1 while a scan holds the store.
        static long StoreInUse()
        {
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullState")))
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT inUse FROM BC_DB WHERE DB_Type = 'BullStore'", conn))
            {
                conn.Open();
                return (long)cmd.ExecuteScalar();
            }
        }

        // Starts the scan on RISE, which is refused.
        void StartIsRefused(BullScriptScan scan)
        {
            DButils.CheckIfNewTableExists("BC_DB");
            scan.SymbolGroups.Add(new ListGroup("RISE"));
            ScanResults results = new ScanResults();
            results.CreateControl();
            results.Parser = Parser.Instance;
            results.Scan = scan;
            results.ScanDate = _store.LastDay;
            Assert.False(results.StartScan());
        }

        // A scan whose script does not parse is refused with a message and leaves the store free.
        [Fact]
        public void AScanThatDoesNotParseLeavesTheStoreFree()
        {
            EventHandler ok = null;
            ok = delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Visible && f.GetType().Name == "MessageBoxForm") { Application.Idle -= ok; f.Close(); return; }
            };
            Application.Idle += ok;
            StartIsRefused(new BullScriptScan { Mode = BullScriptMode.Complete, BullScript = "C > (" });
            Assert.Equal(0L, StoreInUse());
        }

        // A scan that parses but that the scanner refuses to start (its only output is hidden, so
        // there is no filter) leaves the store free.
        [Fact]
        public void AScanTheScannerRefusesLeavesTheStoreFree()
        {
            StartIsRefused(new BullScriptScan { Mode = BullScriptMode.Complete, BullScript = "[visible=no] C > 1;" });
            Assert.Equal(0L, StoreInUse());
        }

        // A formula that fails while it runs (int of a date) puts every security in the rejects with the reason.
        [Fact]
        public void AFormulaThatFailsPutsEachSecurityInTheRejects()
        {
            BullScriptScan scan = new BullScriptScan();
            scan.Mode = BullScriptMode.Complete;
            scan.BullScript = "int(Now) > 0";
            ScanResults results = Run(scan);

            Assert.Empty(results.GetSecurities(false));
            string[] rejects = Rows(results, true);
            Assert.Equal(3, rejects.Length);
            Assert.StartsWith("FALL,BullScript: ", rejects[0]);
            Assert.StartsWith("NEW,BullScript: ", rejects[1]);
            Assert.StartsWith("RISE,BullScript: ", rejects[2]);
        }

        // Under a culture with a decimal comma (German) a criteria scan still writes its numbers
        // into the script with a decimal point: the target, the change of a value and the
        // Within distance.
        [Fact]
        public void ACriteriaScriptKeepsItsDecimalPointsUnderACommaCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                BasicCriteria criteria = new BasicCriteria();
                criteria.FirstValue = new PriceValue { Field = PriceField.Last, ChangeType = ChangeType.Plus, ChangeAmount = 0.5 };
                criteria.Condition = ConditionType.Within;
                criteria.Parameter = 0.25;
                criteria.SecondValue = new NumberValue { Number = 38.5 };

                Assert.Equal("38.5", criteria.SecondValue.BullScript);
                Assert.EndsWith("+0.5)", criteria.FirstValue.BullScript);
                Assert.EndsWith("<=0.25", criteria.MakeBoolBullScript());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // A copy of a BullScript scan, as the scan library's Copy makes it, is edited on its own:
        // changing the copy's column leaves the original's column as it was.
        [Fact]
        public void EditingTheColumnsOfACopiedBullScriptScanLeavesTheOriginal()
        {
            BullScriptScan scan = new BullScriptScan();
            scan.Mode = BullScriptMode.Columns;
            BullScriptScan.Column column = new BullScriptScan.Column();
            column.Name = "Last";
            column.BullScript = "C";
            scan.Columns.Add(column);

            BullScriptScan copy = (BullScriptScan)scan.Clone();
            ((BullScriptScan.Column)copy.Columns[0]).BullScript = "O";
            copy.Columns.Add(new BullScriptScan.Column());

            Assert.Single(scan.Columns);
            Assert.Equal("C", ((BullScriptScan.Column)scan.Columns[0]).BullScript);
        }

        // Without the TradeSim plug-in in the external function folder a TradeSim scan is refused.
        [Fact]
        public void ATradeSimScanIsRefusedWithoutThePlugIn()
        {
            string refusal = new BelbeNix.BullScan.TradeSim.TradeSimScan().ValidateScan(Parser.Instance);
            Assert.StartsWith("The TradeSim DLL could not be found.", refusal);
        }

        // A scan saved by the scan library goes to its .sc file and loads back the same scan.
        [Fact]
        public void AScanIsSavedToItsFileAndLoadedBack()
        {
            string custom = Path.Combine(_store.Folder, "CustomScans");
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\CydeTo\BullScan");
            key.SetValue("CustomScans", custom);
            key.SetValue("DefaultScans", Path.Combine(_store.Folder, "DefaultScans"));
            try
            {
                BasicScan scan = CloseAboveAverage();
                ScanCollection.Scans.Add(scan);
                string file = Path.Combine(custom, "Close above average.sc");
                Assert.True(File.Exists(file));

                ScanCollection loaded = new ScanCollection();
                loaded.LoadAllScans();
                BasicScan back = Assert.IsType<BasicScan>(Assert.Single(loaded));
                Assert.Equal("Close above average", back.Name);
                Assert.Equal(scan.GetBullScript(), back.GetBullScript());
            }
            finally
            {
                key.DeleteValue("CustomScans");
                key.DeleteValue("DefaultScans");
            }
        }
    }
}
