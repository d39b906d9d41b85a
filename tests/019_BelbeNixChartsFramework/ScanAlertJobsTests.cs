using System;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.Common;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with five securities of 80 daily bars: flat, then on the last
    /// two days UPA 12, 12; FLT 9, 12; XOV 8, 9.5 (8 before); DIP 12, 9; DNB falls throughout. On
    /// the last day UPA, FLT and XOV close above their 10-bar average; the close before that is
    /// above it for UPA and DIP.
    /// </summary>
    public class ScanAlertJobsFixture : MainWindowFixture
    {
        public static readonly string[] Symbols = { "UPA", "FLT", "XOV", "DIP", "DNB" };
        public DateTime Day = new DateTime(2024, 1, 1);

        public ScanAlertJobsFixture()
        {
            foreach (string symbol in Symbols)
                Sql(Store, "INSERT INTO Securities (Symbol, Description, IndustryID, Security_Type) VALUES (@s, @s, '1510', 1)", "@s", symbol);
            // The table's version row, as in a store the program keeps: without it the start rebuilds the table empty.
            Sql(Store, "INSERT INTO Table_Versions (Table_Name, Schema_Version, Data_Version) VALUES ('Securities', 2, 1)");
            for (int n = 1; n <= 80; n++)
                AddDay(n == 79 ? new double[] { 12, 9, 8, 12, 100 - n } : n == 80 ? new double[] { 12, 12, 9.5, 9, 100 - n } : new double[] { 10, 10, 8, 10, 100 - n });
            Start();
        }

        // The next weekday's bars of the five securities, as the downloader stores them.
        public void AddDay(double[] closes)
        {
            do Day = Day.AddDays(1); while (Day.DayOfWeek == DayOfWeek.Saturday || Day.DayOfWeek == DayOfWeek.Sunday);
            for (int i = 0; i < Symbols.Length; i++)
                Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                    "VALUES (@s, @d, @c, @c, @c, @c, 1000, 0, 3, 1)", "@s", Symbols[i], "@d", Day, "@c", closes[i]);
        }

        /// <summary>
        /// Clicks a main-window item, then runs the next step on each dialog that comes on top.
        /// </summary>
        public void Click(string item, params Action<Form>[] steps)
        {
            int step = 0;
            Form last = null;
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (open != null && open != last && step < steps.Length)
                {
                    last = open;
                    Action<Form> act = steps[step++];
                    open.BeginInvoke((MethodInvoker)delegate { act(open); });
                }
            };
            timer.Start();
            Window.ItemClick(item);
            timer.Dispose();
            Pump(1000);
        }

        public static void Press(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
                if (c is Button && c.Text == text)
                    ((Button)c).PerformClick();
                else if (!(c is Button))
                    Press(c, text);
        }
    }

    [Collection("BelbeNixCore")]
    public class ScanAlertJobsTests : IClassFixture<ScanAlertJobsFixture>
    {
        private readonly ScanAlertJobsFixture _app;

        public ScanAlertJobsTests(ScanAlertJobsFixture app)
        {
            _app = app;
        }

        // A new market scan: "Last is greater than ma(C,10)" from the criteria editor's lists, then Apply and Run;
        // its results e-mailed.
        [Fact]
        public void CriteriaScanOnTheBarsOwnCloseFindsThoseAboveTheirAverage()
        {
            _app.Click("MdiMarketScan",
                props =>
                {
                    ((TabControl)ScanAlertJobsFixture.Field(props, "tabControl")).SelectedIndex = 1;
                    ScanAlertJobsFixture.Press(props, "&New...");
                },
                editor =>
                {
                    ValueEditor first = (ValueEditor)ScanAlertJobsFixture.Field(editor, "valFirst");
                    first.ValueType = BelbeNix.BullScan.ValueType.Price;
                    ((ComboBox)first.Controls.Find("cmbValue", true)[0]).SelectedItem = "Last";
                    ValueEditor second = (ValueEditor)ScanAlertJobsFixture.Field(editor, "valSecond");
                    second.ValueType = BelbeNix.BullScan.ValueType.BullScript;
                    second.Controls.Find("txtBullScriptValue", true)[0].Text = "ma(C,10)";
                    ScanAlertJobsFixture.Press(editor, "OK");
                },
                props => ScanAlertJobsFixture.Press(props, "Apply and &Run"));
            FormScanResults results = _app.Window.MdiChildrenEx.Cast<Form>().OfType<FormScanResults>().Single();
            for (DateTime until = DateTime.Now.AddSeconds(30); ScanExecuter.ScanRunning && DateTime.Now < until; )
                MainWindowFixture.Pump(200);
            ScanResults grid = (ScanResults)ScanAlertJobsFixture.Field(results, "scanResults");
            string[] found = grid.GetSecurities(false).Cast<Security>().Select(s => s.Symbol).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "FLT", "UPA", "XOV" }, found);

            // Scan > Email Results with the one row the grid selects: the attachment holds all three.
            Assert.Equal(1, grid.ResultGridSelectedRowCount);
            _app.Click("ScanEmailResults", box => box.Close());
            string sent = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath()).GetFiles("*.bc").OrderBy(f => f.LastWriteTime).Last().FullName;
            Assert.Equal(4, System.IO.File.ReadAllLines(sent).Length);
        }
    }

    // The main window of its own, since its alert test adds days to the store.
    public class AlertJobsFixture : ScanAlertJobsFixture
    {
    }

    [Collection("BelbeNixCore")]
    public class AlertJobsTests : IClassFixture<AlertJobsFixture>
    {
        private readonly AlertJobsFixture _app;

        public AlertJobsTests(AlertJobsFixture app)
        {
            _app = app;
        }

        // "XOV Last crosses above 9" set on XOV's chart; of three new days XOV closes 8, 9.5, 9.6:
        // the alert scan triggers it on the second, with 9.5.
        [Fact]
        public void PriceAlertTriggersOnTheDayItsConditionFirstHolds()
        {
            FormMDI mdi = _app.Window;
            mdi.NewChartWindow(null, new BelbeNix.ChartsFramework.Data.GenericSecurity("XOV"));
            MainWindowFixture.Pump(2000);
            _app.Click("MdiAlertSetAlert", props =>
            {
                ((ComboBox)ScanAlertJobsFixture.Field(props, "cmbField")).SelectedItem = "Last";
                ((ComboBox)ScanAlertJobsFixture.Field(props, "cmbCondition")).SelectedItem = EnumUtils.GetConditionSymbol(ConditionType.CrossesAbove);
                ((TextBox)ScanAlertJobsFixture.Field(props, "txtTarget")).Text = "9";
                ScanAlertJobsFixture.Press(props, "OK");
            });
            _app.AddDay(new double[] { 10, 10, 8, 10, 10 });
            _app.AddDay(new double[] { 10, 10, 9.5, 10, 10 });
            DateTime crossed = _app.Day;
            _app.AddDay(new double[] { 10, 10, 9.6, 10, 10 });

            _app.Window.ItemClick("MdiAlertScan");
            // The scan is done once the alert has been scanned on the last day.
            for (DateTime until = DateTime.Now.AddSeconds(60); mdi.AlController.AlertList[0].LastScannedDataTime != _app.Day && DateTime.Now < until; )
                MainWindowFixture.Pump(200);
            MainWindowFixture.Pump(1000);
            AlertHistoryItem item = Assert.Single(mdi.AlController.TriggeredHistory.Cast<AlertHistoryItem>());
            Assert.Equal("XOV", item.Symbol);
            Assert.Equal(crossed, item.TriggeredDataTime);
            Assert.Equal(9.5, item.TriggeredValue);
        }
    }
}
