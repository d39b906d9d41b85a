using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Data;
using Tests.BelbeNixBullScan;
using Xunit;
using Preferences = BelbeNix.BullAlert.Preferences;

namespace Tests.BelbeNixBullAlert
{
    /// <summary>
    /// The BullCharts data source as the alert scan reads it: the local store's securities, its
    /// daily range and trading days (the main window's source asks BullStore the same).
    /// </summary>
    class StoreSource : IDataSource, IUniqueIdProvider, ISecurityInfoProvider
    {
        int _id;
        public DateTime Latest;
        public void Init() { }
        public void ShutDown() { }
        public string GetAboutText() { return ""; }
        public void OnStatusIconClicked() { }
        public SecurityList AllSecurities { get { return new SecurityList(); } }
        public Security GetSecurity(string symbol) { return new StoreSecurity(symbol); }
        public Security CreateGenericSecurity(string symbol) { return new StoreSecurity(symbol); }
        public string GetSecurityName(string symbol) { return symbol; }
        public ISecurityGroup DefaultSecurityGroup { get { return null; } }
        public SecurityList SearchSecurityByName(string term, SearchColumn searchColumn) { return new SecurityList(); }
        public SecurityList SearchSecurityBySymbolList(string symList) { return new SecurityList(); }
        public IntervalRequest CreateIntervalRequest() { return new SmartIntervalRequest(); }
        public bool SupportsIntradayIntervals { get { return false; } }
        public MarketIntervalRequest CreateMarketIntervalRequest() { return new BullStoreMarketIntervalRequest(); }
        public MarketIntervalRequest CreateMarketIntervalRequest(string name) { return new BullStoreMarketIntervalRequest(); }
        public DateRange DailyDataRange(string symbol = "") { return BullStore.DailyDataRange(symbol); }
        public StringCollection GetDateList(DateTime startDate, DateTime endDate) { return BullStore.GetDateList(startDate, endDate); }
        public DateTime GetSnapshotTime() { return DateTime.MinValue; }
        public int GetNextId() { return ++_id; }
        public object GetPriceFieldInfo(Security security, PriceField field) { return null; }
        public object GetPriceFieldInfo2(Security security, PriceField field, bool wait) { return null; }
        public object GetPriceFieldInfoByDate(Security security, PriceField field, DateTime date) { return null; }
        public DateTime LatestDateInDB { get { return Latest; } }
        public void Clear() { }
    }

    [Collection("BelbeNixCore")]
    public class AlertTests : IClassFixture<ScanStore>, IDisposable
    {
        readonly ScanStore _store;
        readonly StoreSource _source = new StoreSource();
        readonly string _aside;

        public AlertTests(ScanStore store)
        {
            _store = store;
            store.Use();
            // The alerts were last scanned three trading days before the store's last day.
            _source.Latest = store.LastDay.AddDays(-3);
            Preferences.Instance.DataSource = _source;
            Preferences.Instance.IdProvider = _source;
            Preferences.Instance.PriceInfoProvider = _source;
            Preferences.Instance.TriggeredHistory = new AlertHistory();
            // The alerts folder sits beside the runner; one left by an earlier run is put aside meanwhile.
            if (Directory.Exists(Preferences.BullAlertPath))
            {
                _aside = Preferences.BullAlertPath + "-" + Guid.NewGuid().ToString("N");
                Directory.Move(Preferences.BullAlertPath, _aside);
            }
            Directory.CreateDirectory(Preferences.BullAlertPath);
        }

        public void Dispose()
        {
            Directory.Delete(Preferences.BullAlertPath, true);
            if (_aside != null)
                Directory.Move(_aside, Preferences.BullAlertPath);
        }

        // A new alert as the alert editor makes it, saved as the alert controller adds it.
        static Alert NewAlert(string symbol, double target)
        {
            Alert alert = Alert.BuildDefaultAlert(symbol, target);
            alert.AttachBasicCriteria(PriceField.Last, ConditionType.GreaterThan, target);
            alert.CurrentAlertMethod = AlertMethod.Toolbar;
            alert.Serialize();
            return alert;
        }

        // Runs the alert scan as the main window's alert controller does, recording what triggers.
        static AlertHistory Scan(AlertList alerts)
        {
            AlertHistory history = Preferences.Instance.TriggeredHistory;
            AlertScanRunner runner = new AlertScanRunner(alerts, Preferences.Instance.DataSource);
            ManualResetEvent done = new ManualResetEvent(false);
            runner.UpdateComplete += (s, e) => done.Set();
            runner.AlertTriggered += (s, e) =>
            {
                e.TriggeredAlert.Trigger(DateTime.Now, e.TriggeredValue);
                e.TriggeredAlert.Serialize();
                AlertHistoryItem item = new AlertHistoryItem(e.TriggeredAlert);
                item.TriggeredDataTime = e.TriggeredAlert.LastScannedDataTime;
                item.TriggeredValue = e.TriggeredAlert.TriggeredValue;
                history.Add(item);
            };
            runner.StartUpdate();
            Assert.True(done.WaitOne(60000));
            return history;
        }

        // Over the three days since the last scan, RISE's close (the bar's own, as Last reads it)
        // passes 38.5 on the second: the once-only alert triggers, leaves one history entry and is
        // disabled; FALL never reaches 100 and only records its last value.
        [Fact]
        public void AnAlertTriggersOnceOverTheDaysSinceTheLastScanAndPersists()
        {
            Alert rise = NewAlert("RISE", 38.5);
            Alert fall = NewAlert("FALL", 100);
            AlertList alerts = new AlertList();
            alerts.Add(rise);
            alerts.Add(fall);

            AlertHistory history = Scan(alerts);

            AlertHistoryItem item = Assert.Single(history);
            Assert.Equal("RISE", item.Symbol);
            Assert.Equal(_store.LastDay.AddDays(-1), item.TriggeredDataTime);
            Assert.Equal(39, item.TriggeredValue);
            Assert.True(rise.Triggered);
            Assert.False(rise.Enabled);
            Assert.False(fall.Triggered);
            Assert.Equal(_store.LastDay, fall.LastScannedDataTime);
            Assert.Equal(20, fall.LastScanValue);

            Alert riseBack = Alert.Deserialize(rise.FileName);
            Assert.True(riseBack.Triggered);
            Assert.False(riseBack.Enabled);
            Assert.Equal(38.5, riseBack.AlertTargetValue);
            Assert.Equal(rise.TriggeredValue, riseBack.TriggeredValue);
            Alert fallBack = Alert.Deserialize(fall.FileName);
            Assert.False(fallBack.Triggered);
            Assert.True(fallBack.Enabled);
            Assert.Equal(20, fallBack.LastScanValue);
            Assert.Equal(Path.Combine(Preferences.BullAlertPath, "FALL0.al"), fall.FileName);
            Assert.Single(AlertHistory.Deserialize());
        }

        // The alert's properties list only its own triggers; the history file keeps those of
        // every alert.
        [Fact]
        public void AnAlertsOwnHistoryLeavesTheOtherAlertsInTheHistoryFile()
        {
            Alert rise = NewAlert("RISE", 38.5);
            Alert fall = NewAlert("FALL", 100);
            AlertHistory history = Preferences.Instance.TriggeredHistory;
            history.Add(new AlertHistoryItem(rise));
            history.Add(new AlertHistoryItem(fall));

            AlertHistory own = history.GetAlertHistory(rise);

            Assert.Equal("RISE", Assert.Single(own).Symbol);
            Assert.Equal(2, AlertHistory.Deserialize().Count);
        }

        // The lists picked out of the alerts (for a scan, by scan type, by symbol, a copy) are let
        // go once used: the alerts do not keep them.
        [Fact]
        public void ListsPickedOutOfTheAlertsAreNotKeptByThem()
        {
            AlertList alerts = new AlertList();
            alerts.Add(NewAlert("RISE", 38.5));
            WeakReference[] picked = PickOut(alerts);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.All(picked, p => Assert.False(p.IsAlive));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WeakReference[] PickOut(AlertList alerts)
        {
            return new[] { new WeakReference(alerts.GetAlertForScan(DateTime.Today)), new WeakReference(alerts.GetAlertList(AlertScanType.All)),
                new WeakReference(alerts.GetAlertList("RISE")), new WeakReference(alerts.Copy()) };
        }

        // An alert saved and loaded under a culture with a decimal comma (German) keeps its
        // triggered value.
        [Fact]
        public void AnAlertKeepsItsTriggeredValueUnderACommaCulture()
        {
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Alert rise = NewAlert("RISE", 38.5);
                rise.Trigger(DateTime.Now, 39.25);
                rise.Serialize();

                Alert back = Alert.Deserialize(rise.FileName);
                Assert.Equal(39.25, back.TriggeredValue);
                Assert.Equal(39.25, back.LastScanValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // An alert saved under a bare file name is written to the current folder; a new alert that
        // finds every RISE file name taken cannot be saved, and the user is told.
        [Fact]
        public void AnAlertIsSavedUnderABareNameAndAFailedSaveIsShown()
        {
            Alert rise = NewAlert("RISE", 38.5);
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Preferences.BullAlertPath;
            try
            {
                rise.FileName = "BARE.al";
                rise.Serialize();
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
            Assert.True(File.Exists(Path.Combine(Preferences.BullAlertPath, "BARE.al")));

            for (int i = 0; i < Preferences.MaxAlertNumber; i++)
                File.WriteAllText(Path.Combine(Preferences.BullAlertPath, "RISE" + i + ".al"), "");
            string shown = null;
            using (System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 })
            {
                user.Tick += delegate
                {
                    foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                        if (form.Visible) { shown = form.Text; form.Close(); break; }
                };
                user.Start();
                NewAlert("RISE", 40);
            }
            Assert.Equal("BullAlert", shown);
        }
    }
}
