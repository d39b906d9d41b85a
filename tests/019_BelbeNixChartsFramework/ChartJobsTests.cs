using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using DevComponents.DotNetBar;
using Microsoft.Win32;
using Xunit;
using Period = BelbeNix.Data.Period;
using PeriodInfo = BelbeNix.Data.PeriodInfo;
using Timer = System.Windows.Forms.Timer;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with 250 daily bars of BHP (closes 40 + n % 20).
    /// </summary>
    public class ChartJobsFixture : MainWindowFixture
    {
        public ChartJobsFixture()
        {
            Sql(Store, "INSERT INTO Securities (Symbol, Description) VALUES ('BHP', 'BHP Group')");
            // The table's version row, as in a store the program keeps: without it the start rebuilds the table empty.
            Sql(Store, "INSERT INTO Table_Versions (Table_Name, Schema_Version, Data_Version) VALUES ('Securities', 2, 1)");
            DateTime day = new DateTime(2024, 1, 1);
            for (int n = 0; n < 250; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                        "VALUES ('BHP', @d, @c - 1, @c + 1, @c - 2, @c, 1000, 0, 10, 1)", "@c", 40m + ++n % 20, "@d", day);
            Start();
        }
    }

    /// <summary>
    /// The chart jobs of the main window through its tool bars and dialogs.
    /// </summary>
    public class ChartJobsTests : IClassFixture<ChartJobsFixture>
    {
        private readonly ChartJobsFixture _app;

        public ChartJobsTests(ChartJobsFixture app)
        {
            _app = app;
        }

        private FormChart OpenBHP()
        {
            FormChart form = _app.Window.NewChartWindow(null, new GenericSecurity("BHP"));
            ChartJobsFixture.Pump(3000);
            return form;
        }

        private void Click(string item)
        {
            _app.Window.DotNetBar.GetItem(item).RaiseClick();
            ChartJobsFixture.Pump(300);
        }

        private Control Box(string item)
        {
            return ((ControlContainerItem)_app.Window.DotNetBar.GetItem(item)).Control;
        }

        private static void ClickButton(object form, string name)
        {
            form.GetType().GetMethod(name + "_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        // The user's clicks in a modal dialog: the step runs once a dialog of its type shows.
        private static void WhenShown<T>(Timer timer, Action<T> step) where T : Form
        {
            EventHandler tick = null;
            tick = delegate
            {
                foreach (Form open in Application.OpenForms)
                    if (open is T && open.Visible)
                    {
                        timer.Tick -= tick;
                        open.BeginInvoke(step, open);
                        return;
                    }
            };
            timer.Tick += tick;
        }

        [Fact]
        public void ChartFromTheLocalStoreZoomScrollPeriodAndStyle()
        {
            Chart chart = OpenBHP().Chart;
            TimeAxis axis = chart.TimeAxis;
            Assert.Equal(250, chart.PrimaryDataSet.Count);

            TimeSpan shown = axis.EndTime - axis.StartTime;
            Click("ChartZoomTimeIn");
            Assert.True(axis.EndTime - axis.StartTime < shown);
            Click("ChartGotoStart");
            Assert.True(axis.StartTime <= new DateTime(2024, 1, 1));
            DateTime start = axis.StartTime;
            Click("ChartMoveRight");
            Assert.True(axis.StartTime > start);

            // The period box of the chart bar: monthly bars of the same store rows.
            ComboBox period = (ComboBox)Box("ChartPeriod").Controls[0];
            period.SelectedIndex = period.FindStringExact(PeriodInfo.ToString(Period.Month1));
            ChartJobsFixture.Pump(2000);
            Assert.Equal(Period.Month1, chart.Period);
            Assert.Equal(12, chart.PrimaryDataSet.Count);

            Assert.NotEqual(PlotStyle.SolidLine, chart.PrimaryPricePlot.PlotStyle);
            ((PlotStyleBox)Box("ChartStyle")).PlotStyle = PlotStyle.SolidLine;
            ChartJobsFixture.Pump(300);
            Assert.Equal(PlotStyle.SolidLine, chart.PrimaryPricePlot.PlotStyle);
        }

        // A code typed in the tool bar's symbol box and Return: a chart of it opens.
        [Fact]
        public void CodeTypedInTheSymbolBoxWithReturnOpensItsChart()
        {
            Assert.True(_app.Window.CloseAllWindows(false));
            Control box = Box("MdiSymbol");
            // The user clicks into the box on the bar, types and presses Return.
            Assert.True(box.Focus());
            box.Text = "BHP";
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
            ChartJobsFixture.Pump(2000);
            FormChart chart = (FormChart)Assert.Single(_app.Window.MdiChildrenEx);
            Assert.Equal("BHP", chart.Chart.Symbol);
        }

        // File > New > Chart with a code not in the store: its message shows on the window's thread
        // and the window goes on, a known code then opening its chart.
        [Fact]
        public void NewChartOfAnUnknownCodeShowsItsMessageAndTheWindowGoesOn()
        {
            System.Collections.Generic.List<string> said = new System.Collections.Generic.List<string>();
            foreach (string code in new[] { "QQQ", "BHP" })
                using (Timer timer = new Timer { Interval = 200 })
                {
                    timer.Tick += delegate
                    {
                        foreach (Form open in Application.OpenForms)
                            if (open.Visible && open.GetType().Name == "MessageBoxForm")
                            {
                                said.Add(open.InvokeRequired ? "shown on another thread" : (string)ChartJobsFixture.Field(open, "msgbox_text"));
                                open.BeginInvoke((MethodInvoker)open.Close);
                            }
                    };
                    WhenShown<SymbolDialog>(timer, d => { ((TextBox)ChartJobsFixture.Field(d, "txtSymbol")).Text = code; ClickButton(d, "cmdOk"); });
                    timer.Start();
                    Click("MdiNewChartPrompt");
                    ChartJobsFixture.Pump(3000);
                }
            Assert.All(said, text => Assert.EndsWith("No data could be found for the symbol 'QQQ'.", text));
            Assert.NotEmpty(said);
            Assert.Equal("BHP", AppRoot.Root.SelectedChart.Symbol);
            Assert.Equal(250, AppRoot.Root.SelectedChart.PrimaryDataSet.Count);
        }

        // A dialog the steps never close (a message box, a step that failed) is closed after a
        // minute, so the test fails instead of hanging.
        static void CloseDialogsAfterAMinute(Timer timer)
        {
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            timer.Tick += delegate
            {
                if (DateTime.Now > giveUp)
                    foreach (Form open in Application.OpenForms)
                        if (open.Modal)
                            open.DialogResult = DialogResult.Cancel;
            };
        }

        // Insert > Security in a style without colours (Kagi): OK puts the symbol on the chart in that style.
        [Fact]
        public void SecurityInsertedInAKagiStyleGoesOnTheChart()
        {
            Chart chart = OpenBHP().Chart;
            using (Timer timer = new Timer { Interval = 200 })
            {
                CloseDialogsAfterAMinute(timer);
                WhenShown<FormInsertSymbol>(timer, d =>
                {
                    ((TextBox)ChartJobsFixture.Field(d, "txtSymbol")).Text = "BHP";
                    ((PlotStyleBox)ChartJobsFixture.Field(d, "plotStyleBox")).PlotStyle = PlotStyle.Kagi;
                    ClickButton(d, "cmdOk");
                });
                timer.Start();
                Click("ChartInsertSecurity");
            }
            ChartJobsFixture.Pump(1000);

            Assert.Contains(chart.Panes.OfType<ChartPane>().SelectMany(pane => pane.Widgets.OfType<PricePlot>()), p => p != chart.PrimaryPricePlot && p.PlotStyle == PlotStyle.Kagi);
        }

        [Fact]
        public void CustomFormulaWrittenInTheInsertIndicatorDialogIsApplied()
        {
            Chart chart = OpenBHP().Chart;

            FormInsertIndicator dialog = null;
            using (Timer timer = new Timer { Interval = 200 })
            {
                CloseDialogsAfterAMinute(timer);
                WhenShown<FormInsertIndicator>(timer, d => { dialog = d; ClickButton(d, "cmdNew"); });
                WhenShown<BelbeNix.BullScript.ScriptHelper>(timer, s =>
                {
                    s.ScriptName = "Daily Change";
                    s.Script = "C - hist(C,1)";
                    ClickButton(s, "cmdOK");
                    WhenShown<FormInsertIndicator>(timer, d => ClickButton(d, "cmdFinish"));
                });
                timer.Start();
                Click("ChartInsertIndicator");
            }

            // Saved in the custom indicator folder beside the program, which the parser loads at start.
            Assert.True(File.Exists(Path.Combine(BelbeNix.BullScript.Parser.CustomIndicatorPath, "Daily Change.bss")));
            IndicatorPlot indicator = dialog.IndicatorPlot;
            Assert.Equal("Daily Change", indicator.FormulaDataSet.Formula.Name);
            Assert.Same(chart, indicator.Pane.Chart);
            // Each day's change of the closes is 1, or -19 where 40 + n % 20 wraps.
            Assert.Null(indicator.FormulaDataSet[0, 1]);
            Assert.Equal(1.0, Convert.ToDouble(indicator.FormulaDataSet[1, 1]), 9);
            Assert.Equal(-19.0, Convert.ToDouble(indicator.FormulaDataSet[19, 1]), 9);
        }
    }
}
