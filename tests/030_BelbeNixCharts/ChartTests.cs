using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal.Interval;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.Data;
using Xunit;

namespace Tests.BelbeNixCharts
{
    // A security whose bars come from a FauxIntervalRequest, as a data source hands them to a chart.
    [Serializable]
    public class BarSecurity : Security
    {
        private readonly string _symbol;
        public BarSecurity(string symbol) { _symbol = symbol; }
        public override string Symbol { get { return _symbol; } }
        public override string Name { get { return _symbol + " Ltd"; } }
        public override string SerializeAsString() { return _symbol; }
        public override bool SupportsIntradayIntervals { get { return false; } }
        public override IntervalRequest CreateIntervalRequest()
        {
            FauxIntervalRequest request = new FauxIntervalRequest();
            request.RunAsync = false;
            request.Result = ChartTests.Bars(_symbol);
            return request;
        }
        public override BelbeNix.BullSignal.MarketInterval.MarketIntervalRequest CreateMarketIntervalRequest(SecurityList securities)
        {
            throw new NotSupportedException();
        }
    }

    public class ChartTests
    {
        public const int N = 60;
        public static readonly DateTime First = new DateTime(2024, 1, 1);   // a Monday

        // Weekday bars: each week three rising and two falling candles, prices climbing overall.
        public static IntervalCollection Bars(string symbol)
        {
            IntervalCollection bars = new IntervalCollection(symbol, Period.Day1);
            DateTime day = First;
            for (int i = 0; i < N; i++)
            {
                decimal open = 20 + i * 0.2m;
                decimal close = i % 5 < 3 ? open + 1 : open - 1;
                bars.Add(new Interval(day, day.AddDays(1), open, Math.Max(open, close) + 0.5m, Math.Min(open, close) - 0.5m, close, (ulong)(1000 + 100 * (i % 7)), 0, 0, 0));
                day = day.AddDays(day.DayOfWeek == DayOfWeek.Friday ? 3 : 1);
            }
            return bars;
        }

        public static ChartControl NewChart(Form form)
        {
            ChartControl ctl = new ChartControl();
            ctl.Size = new Size(900, 600);
            form.Controls.Add(ctl);
            Chart chart = Chart.CreateDefault();
            chart.SetChartSecurity(new BarSecurity("TST"));
            ctl.Chart = chart;
            ctl.Chart.TimeAxis.SetRange(First.AddDays(-1), First.AddDays(90));
            return ctl;
        }

        // The chart painted as the window paints it (formulas are calculated on that paint), then
        // captured as the exported image.
        public static Bitmap Paint(ChartControl ctl)
        {
            using (Bitmap screen = new Bitmap(ctl.Width, ctl.Height))
            using (Graphics g = Graphics.FromImage(screen))
                for (int i = 0; i < 40 && (i == 0 || ctl.CalculatingItems); i++)
                {
                    ctl.PaintGraphic(new DrawInfo(g));
                    System.Threading.Thread.Sleep(50);
                }
            return ctl.GetBitmap(false);
        }

        public static void Mouse(Control c, string name, MouseButtons button, Point p)
        {
            typeof(Control).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, p.X, p.Y, 0) });
        }

        private static Point At(Chart chart, int bar, double price)
        {
            return new Point(chart.TimeAxis.TransformTime(((Interval)Bars("TST")[bar]).StartTime),
                chart.PrimaryPricePlot.ValueAxis.TransformValue(price));
        }

        private static int Dark(Bitmap bmp, Rectangle r)
        {
            int n = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                        n++;
            return n;
        }

        // Candles: a falling bar's body is filled in the pen colour, a rising one is hollow; volume
        // bars stand in the volume pane and the time axis carries its labels. Then OHLC, line and
        // Kagi draw, Kagi through the non-linear time axis.
        [Fact]
        public void DrawsPriceChartInEachStyle()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                chart.PrimaryPricePlot.PlotStyle = PlotStyle.Candle;
                Bitmap candle = Paint(ctl);
                Point down = At(chart, 13, 22.6);     // bar 13 opens 22.6, closes 21.6
                Point up = At(chart, 10, 22.5);       // bar 10 opens 22, closes 23
                Assert.Equal(Color.Black.ToArgb(), candle.GetPixel(down.X, down.Y).ToArgb());
                Assert.Equal(Color.White.ToArgb(), candle.GetPixel(up.X, up.Y).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), candle.GetPixel(up.X, chart.PrimaryPricePlot.ValueAxis.TransformValue(23.4)).ToArgb());

                Rectangle volume = chart.VolumePane.DrawArea;
                Assert.Equal(Color.Blue.ToArgb(), candle.GetPixel(up.X, volume.Bottom - 5).ToArgb());
                Rectangle time = chart.TimePane.DrawArea;
                Assert.True(Dark(candle, new Rectangle(time.Left, time.Top + 2, time.Width, 26)) > 100);
                // Weekends are hidden: Friday and Monday stand one bar apart.
                Assert.InRange(At(chart, 5, 20).X - At(chart, 4, 20).X - (At(chart, 4, 20).X - At(chart, 3, 20).X), -1, 1);

                Rectangle price = chart.PricePane.DrawArea;
                foreach (PlotStyle style in new[] { PlotStyle.OHLC, PlotStyle.SolidLine, PlotStyle.Kagi })
                {
                    chart.PrimaryPricePlot.PlotStyle = style;
                    Assert.True(Dark(Paint(ctl), price) > 200, style.ToString());
                }
                Assert.True(chart.PrimaryPricePlot.IsNonLinear);
                Assert.Same(chart.PrimaryPricePlot, chart.TimeAxis.NonLinearProvider);
            }
        }

        private static IndicatorPlot AddAverage(ChartControl ctl)
        {
            ctl.Parser = BelbeNix.BullScript.Parser.Instance;
            BelbeNix.BullScript.Formula formula = ctl.Parser["Five Bar Average"] ?? ctl.Parser.ParseFormula("Five Bar Average", "ma(C,5)");
            IndicatorPlot indicator = IndicatorBuilder.BuildIndicator(formula, ctl.Parser, ctl.Chart);
            ctl.Chart.AddIndicator(indicator);
            return indicator;
        }

        // An indicator from a formula gets its own pane, its plot holds the formula's values
        // (the 5-bar average of the close) and it is drawn.
        [Fact]
        public void AddsIndicatorFromFormula()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                IndicatorPlot indicator = AddAverage(ctl);
                Bitmap bmp = Paint(ctl);

                BelbeNix.Charts.Data.DataSet values = indicator.FormulaDataSet;
                IntervalCollection bars = Bars("TST");
                Assert.Equal(N, values.Count);
                Assert.Null(values[3, 1]);
                for (int i = 4; i < N; i++)
                {
                    decimal sum = 0;
                    for (int j = i - 4; j <= i; j++)
                        sum += bars[j].Close;
                    Assert.Equal((double)sum / 5, Convert.ToDouble(values[i, 1]), 9);
                }
                Pane pane = indicator.Pane;
                Assert.NotSame(ctl.Chart.PricePane, pane);
                Point p = new Point(ctl.Chart.TimeAxis.TransformTime(bars[30].StartTime),
                    ((Plot)indicator.Plots[0]).ValueAxis.TransformValue(Convert.ToDouble(values[30, 1])));
                Assert.True(Blue(bmp, new Rectangle(p.X - 1, p.Y - 1, 3, 3)));
            }
        }

        // The trend line and the Fibonacci retracement are placed as the toolbar places them: the
        // tool is dropped on the chart, then pressed, dragged and released over the price pane.
        [Fact]
        public void DrawsTrendLineAndFibonacciByMouse()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                Paint(ctl);
                LineWidget line = new LineWidget();
                PriceRetracementWidget fib = new PriceRetracementWidget("Fibonacci Retracement", "Fibonacci",
                    new LevelCollection(LevelCollection.FibLevels, true));
                Drag(ctl, line, At(chart, 7, 21), At(chart, 40, 30));
                Drag(ctl, fib, At(chart, 2, 19), At(chart, 30, 28));

                Assert.True(chart.PricePane.Widgets.Contains(line));
                Assert.True(chart.PricePane.Widgets.Contains(fib));
                Bitmap bmp = Paint(ctl);
                Point a = At(chart, 7, 21), b = At(chart, 40, 30);
                Point mid = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                Assert.True(Blue(bmp, new Rectangle(mid.X - 2, mid.Y - 2, 5, 5)));
                // The 50 % level lies halfway between the two prices the drag snapped to.
                double half = (fib.End.Y + fib.Start.Y) / 2;
                int y = chart.PrimaryPricePlot.ValueAxis.TransformValue(half);
                Assert.True(Blue(bmp, new Rectangle(At(chart, 20, 0).X, y - 1, 3, 3)));
            }
        }

        // Cycle lines placed right to left (the second point five bars before the first) still
        // count forward: the line five bars after the start shows that bar's date and offset 5.
        [Fact]
        public void BackwardCycleLinesShowForwardOffset()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                Paint(ctl);
                CycleLinesWidget cycle = new CycleLinesWidget();
                Drag(ctl, cycle, At(chart, 30, 25), At(chart, 25, 25));
                string tip = cycle.ToolTip(At(chart, 35, 25));
                Assert.Contains("Date: " + ((Interval)Bars("TST")[35]).StartTime.ToString(chart.TimeAxis.FormatString), tip);
                Assert.EndsWith("Offset: 5", tip);
            }
        }

        // A linear regression drawn over bars 44 to 46 (closes 27.8, 30.0, 30.2) fits
        // y = 1.2 * bar - 24.67, whose intercept at bar 0 is negative: the line runs from 28.13 to
        // 30.53 and is drawn through 29.33 at bar 45.
        [Fact]
        public void LinearRegressionFitsRangeWithNegativeIntercept()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                Paint(ctl);
                LinearRegressionWidget fit = new LinearRegressionWidget(LinearRegressionWidget.ChannelType.Linear);
                Drag(ctl, fit, At(chart, 44, 28), At(chart, 46, 30));
                Bitmap bmp = Paint(ctl);

                Assert.Equal(28.1333, fit.HandleVirtualPos(0).Y, 3);
                Assert.Equal(30.5333, fit.HandleVirtualPos(1).Y, 3);
                Point mid = At(chart, 45, 29.3333);
                Assert.True(Blue(bmp, new Rectangle(mid.X - 1, mid.Y - 2, 3, 5)));
            }
        }

        // A time retracement dragged from right to left (its End before its Start) is hit on the
        // 50 % level it draws halfway between the two dates.
        [Fact]
        public void TimeRetracementDrawnLeftwardsIsHitOnItsLevels()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                Paint(ctl);
                TimeExtensionWidget tool = new TimeExtensionWidget(LevelStyle.Time, "Quadrants",
                    new LevelCollection(LevelCollection.QuadLevels, true));
                Drag(ctl, tool, At(chart, 40, 30), At(chart, 20, 25));
                Bitmap bmp = Paint(ctl);

                DateTime start = tool.HandleVirtualPos(0).X, end = tool.HandleVirtualPos(1).X;
                Assert.True(end < start);
                Point half = new Point((chart.TimeAxis.TransformTime(start) + chart.TimeAxis.TransformTime(end)) / 2,
                    chart.PrimaryPricePlot.ValueAxis.TransformValue(27.5));
                Assert.True(Blue(bmp, new Rectangle(half.X - 1, half.Y - 10, 3, 21)));
                Assert.Equal(2, tool.HitTestIndex(half, Widget.DefaultHitRadius, false));
            }
        }

        private static void Drag(ChartControl ctl, Widget widget, Point from, Point to)
        {
            ctl.DropNewWidget(widget);
            Mouse(ctl, "OnMouseMove", MouseButtons.None, from);
            Mouse(ctl, "OnMouseDown", MouseButtons.Left, from);
            Mouse(ctl, "OnMouseMove", MouseButtons.Left, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse(ctl, "OnMouseMove", MouseButtons.Left, to);
            Mouse(ctl, "OnMouseUp", MouseButtons.Left, to);
        }

        private static bool Blue(Bitmap bmp, Rectangle r)
        {
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.B > 120 && c.R < 120 && c.G < 120)
                        return true;
                }
            return false;
        }

        // A saved chart (BinaryFormatter, as the window saves it) loads back with its security,
        // period, indicator and widgets, and its indicator is calculated again.
        [Fact]
        public void SavesAndLoadsChart()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "chart-test.bc");
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                chart.PrimaryPricePlot.PlotStyle = PlotStyle.Candle;
                AddAverage(ctl);
                Paint(ctl);
                Drag(ctl, new LineWidget(), At(chart, 7, 21), At(chart, 40, 30));
                chart.SaveChart(file, SaveChartType.Normal);
            }

            Chart loaded;
            using (System.IO.Stream stream = System.IO.File.OpenRead(file))
                loaded = (Chart)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            using (Form form = new Form())
            {
                ChartControl ctl = new ChartControl();
                ctl.Size = new Size(900, 600);
                form.Controls.Add(ctl);
                ctl.Parser = BelbeNix.BullScript.Parser.Instance;
                ctl.Chart = loaded;
                Paint(ctl);

                Assert.Equal("TST", loaded.Security.Symbol);
                Assert.Equal(Period.Day1, loaded.Period);
                Assert.Equal(N, loaded.PrimaryDataSet.Count);
                Assert.Equal(PlotStyle.Candle, loaded.PrimaryPricePlot.PlotStyle);
                IndicatorPlot indicator = null;
                LineWidget line = null;
                foreach (Pane pane in loaded.Panes)
                    if (pane is ChartPane)
                        foreach (Widget w in ((ChartPane)pane).Widgets)
                        {
                            if (w is IndicatorPlot) indicator = (IndicatorPlot)w;
                            if (w is LineWidget) line = (LineWidget)w;
                        }
                Assert.Equal("Five Bar Average", indicator.FormulaDataSet.Formula.Name);
                Assert.Equal(20.6, Convert.ToDouble(indicator.FormulaDataSet[4, 1]), 9);
                Assert.Equal(((Interval)Bars("TST")[7]).StartTime.Date, line.Start.X.Date);
            }
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        // Runs the action on the dialog of type T as soon as it is open (the test stands in for
        // the user's clicks).
        private static void WhenOpen<T>(Action<T> act) where T : Form
        {
            WhenOpen(f => f is T, f => act((T)f));
        }

        // Runs the action on the first open form that matches, as soon as there is one.
        private static void WhenOpen(Func<Form, bool> matches, Action<Form> act)
        {
            EventHandler handler = null;
            handler = delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (matches(f) && f.Visible)
                    {
                        Application.Idle -= handler;
                        act(f);
                        return;
                    }
            };
            Application.Idle += handler;
        }

        // The chart properties dialog shows the left scale and the pane properties dialog sets a
        // pane colour, each applied with OK.
        [Fact]
        public void PropertiesDialogsApplyChange()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                Assert.False(chart.LeftMargin.Visible);
                WhenOpen<ChartProperties>(dlg =>
                {
                    Field<CheckBox>(dlg, "chkShowLeftScale").Checked = true;
                    Field<Button>(dlg, "cmdOk").PerformClick();
                });
                Assert.Equal(DialogResult.OK, chart.ShowProperties(form));
                Assert.True(chart.LeftMargin.Visible);
                Assert.True(chart.TimeAxis.PhysicalLeft > 0);

                WhenOpen<PaneProperties>(dlg =>
                {
                    Field<BelbeNix.Controls.ColorBox>(dlg, "colorBackground").Color = Color.LightYellow;
                    Field<Button>(dlg, "cmdOk").PerformClick();
                });
                Assert.Equal(DialogResult.OK, chart.PricePane.ShowProperties(form));
                Assert.Equal(Color.LightYellow, chart.PricePane.BackColor);
                WhenOpen<TimeAxisProperties>(dlg =>
                {
                    Field<CheckBox>(dlg, "chkHideWeekends").Checked = false;
                    Field<Button>(dlg, "cmdOk").PerformClick();
                });
                Assert.Equal(DialogResult.OK, chart.TimeAxis.ShowProperties(form));
                Assert.True(chart.TimeAxis.ShowWeekends);

                Bitmap bmp = Paint(ctl);
                Point empty = At(chart, 50, 20);
                Assert.Equal(Color.LightYellow.ToArgb(), bmp.GetPixel(empty.X + 3, empty.Y + 3).ToArgb());
            }
        }

        // An indicator pane's title runs on past the indicator's name with its last value; with the
        // values turned off it ends after the name, whether or not plot colours are used.
        [Fact]
        public void TitleBarValuesTurnOff()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                PaneTitleBar bar = ((ChartPane)AddAverage(ctl).Pane).TitleBar;
                int shown = TitleEnd(ctl, bar);
                bar.ShowValues = false;
                int hidden = TitleEnd(ctl, bar);
                bar.UsePlotColor = false;
                Assert.Equal(TitleEnd(ctl, bar), hidden);
                Assert.True(hidden < shown);
            }
        }

        private static int TitleEnd(ChartControl ctl, PaneTitleBar bar)
        {
            Paint(ctl);
            int x = ctl.Width;
            while (x > 0 && bar.HitTest(new Point(x, bar.Pane.Top + 5)) == null)
                x--;
            return x;
        }

        // Candles coloured by the high/low trend rule keep the inside and outside colours the user
        // set (they are saved with the chart); custom colouring chosen with no indicator picked
        // paints the candles in the pen colour.
        [Fact]
        public void CandleColouringKeepsUserColoursAndPaints()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = CandleChart(form);
                StyledPlot plot = ctl.Chart.PrimaryPricePlot;
                IntervalColorInfo colors = ((ColoredStyle)plot.Style).ColorInfo;
                colors.Inside = Color.Orange;
                colors.Outside = Color.Purple;
                colors.Method = IntervalColorMethod.HighLowTrend;
                Paint(ctl);
                Assert.Equal(Color.Orange, colors.Inside);
                Assert.Equal(Color.Purple, colors.Outside);

                colors.Method = IntervalColorMethod.CustomColoring;
                Point down = At(ctl.Chart, 13, 22.6);
                Assert.Equal(plot.Pen.Color.ToArgb(), Paint(ctl).GetPixel(down.X, down.Y).ToArgb());
            }
        }

        // With the view running to the newest bar, as a chart opens, a stepped price plot and a
        // filled indicator are hit where they are drawn, so a click selects them.
        [Fact]
        public void SteppedAndFilledPlotsAreHitUpToLastBar()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Chart chart = ctl.Chart;
                chart.PrimaryPricePlot.PlotStyle = PlotStyle.SolidStep;
                ctl.Parser = BelbeNix.BullScript.Parser.Instance;
                IndicatorPlot band = IndicatorBuilder.BuildIndicator(
                    ctl.Parser.ParseFormula("Average Band", "[linestyle=fill]\nma(C,3);\nma(C,8);"), ctl.Parser, chart);
                chart.AddIndicator(band);
                Paint(ctl);

                int x = (At(chart, 30, 0).X + At(chart, 31, 0).X) / 2;
                Point step = new Point(x, chart.PrimaryPricePlot.ValueAxis.TransformValue((double)Bars("TST")[30].Close));
                Assert.True(chart.PricePane.ClosestWidgets(step, new BelbeNix.Collections.Set()).Contains(chart.PrimaryPricePlot));

                BelbeNix.Charts.Data.DataSet values = band.FormulaDataSet;
                double mid = (Convert.ToDouble(values[30, 1]) + Convert.ToDouble(values[30, 2])
                    + Convert.ToDouble(values[31, 1]) + Convert.ToDouble(values[31, 2])) / 4;
                Point fill = new Point(x, ((Plot)band.Plots[0]).ValueAxis.TransformValue(mid));
                Assert.True(((ChartPane)band.Pane).ClosestWidgets(fill, new BelbeNix.Collections.Set()).Contains(band));
            }
        }

        // A line at 45 degrees that falls on the chart (x and y growing together) is hit at its
        // middle, and not at a point far above it.
        [Fact]
        public void FallingDiagonalLineIsHitOnlyNearIt()
        {
            Assert.True(Geometry.PointNearLine(new Point(100, 100), new Point(200, 200), new Point(150, 150), 4, false, false));
            Assert.False(Geometry.PointNearLine(new Point(100, 100), new Point(200, 200), new Point(150, 50), 4, false, false));
            Assert.True(Geometry.PointNearLine(new PointF(100, 100), new PointF(200, 200), new Point(150, 150), 4, false, false));
            Assert.False(Geometry.PointNearLine(new PointF(100, 100), new PointF(200, 200), new Point(150, 50), 4, false, false));
        }

        // A style named as the style box shows it parses back to that style.
        [Fact]
        public void PlotStyleNamesParseBack()
        {
            foreach (PlotStyle style in new[] { PlotStyle.OHLC, PlotStyle.HLC, PlotStyle.VertMarker, PlotStyle.PointAndFigure })
                Assert.Equal(style, PlotStyleInfo.Parse(PlotStyleInfo.ToString(style)));
        }

        // The price plot's data saves as CSV (the chart menu's "save as CSV"), one row a bar.
        [Fact]
        public void ExportsPlotDataAsCsv()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                Paint(ctl);
                System.IO.StringWriter csv = new System.IO.StringWriter();
                ctl.Chart.PrimaryPricePlot.WriteCsvData(csv, ",");
                string[] lines = csv.ToString().Trim().Split('\n');
                Assert.Equal(N + 1, lines.Length);
                Assert.Equal("TST,20240102,20.2,21.7,19.7,21.2,1100", lines[2].Trim());
            }
        }

        private static ChartControl CandleChart(Form form)
        {
            ChartControl ctl = NewChart(form);
            ctl.Chart.PrimaryPricePlot.PlotStyle = PlotStyle.Candle;
            Paint(ctl);
            return ctl;
        }

        // The chart saved as an image as the window's "save as image" does it (GetBitmap with the
        // copyright line, saved as PNG) reads back as the chart: its width, candles and copyright line.
        [Fact]
        public void ExportsChartAsImage()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = CandleChart(form);
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "chart-test.png");
                using (Bitmap bitmap = ctl.GetBitmap(true))
                    bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                using (Bitmap png = new Bitmap(file))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, png.RawFormat.Guid);
                    Assert.Equal(ctl.Width + 2, png.Width);
                    int bottom = png.Height - 10;
                    Assert.InRange(bottom, ctl.Chart.VolumePane.DrawArea.Bottom, ctl.Height);
                    // A week of candles: the falling ones filled, the rising ones hollow.
                    IntervalCollection bars = Bars("TST");
                    for (int i = 10; i < 15; i++)
                    {
                        Point body = At(ctl.Chart, i, (double)(bars[i].Open + bars[i].Close) / 2);
                        Assert.Equal((bars[i].Close < bars[i].Open ? Color.Black : Color.White).ToArgb(), png.GetPixel(body.X, body.Y).ToArgb());
                    }
                    Assert.True(Dark(png, new Rectangle(ctl.Width / 2, bottom, ctl.Width / 2, 10)) > 30);
                }
            }
        }

        // The print preview (as the window's print preview opens it on the chart's PrintDocument)
        // renders one page holding the chart with its candles.
        [Fact]
        public void PrintPreviewRendersChartPage()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = CandleChart(form);
                System.Drawing.Printing.PreviewPageInfo[] pages = null;
                Bitmap page = null;
                using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                {
                    WhenOpen<PrintPreviewDialog>(d =>
                    {
                        d.PrintPreviewControl.Refresh();
                        pages = Field<System.Drawing.Printing.PreviewPageInfo[]>(d.PrintPreviewControl, "page_infos");
                        page = new Bitmap(pages[0].Image);
                        d.Close();
                    });
                    dlg.Document = ctl.PrintDocument;
                    dlg.ShowDialog();
                }
                Assert.Single(pages);
                // A filled (falling) candle body: eight side by side columns, each dark over 20 pixels.
                int wide = 0, widest = 0;
                using (page)
                    for (int x = 0; x < page.Width; x++)
                    {
                        int run = 0, longest = 0;
                        for (int y = 0; y < page.Height; y++)
                            longest = Math.Max(longest, run = page.GetPixel(x, y).GetBrightness() < 0.5f ? run + 1 : 0);
                        widest = Math.Max(widest, wide = longest >= 20 ? wide + 1 : 0);
                    }
                Assert.InRange(widest, 8, 40);
            }
        }

        // A three-line-break chart of closes that fall from the first bar on draws a line for
        // each new low, filled in the down colour.
        [Fact]
        public void ThreeLineBreakDrawsFallingCloses()
        {
            using (Form form = new Form())
            {
                ChartControl ctl = NewChart(form);
                IntervalCollection rising = Bars("TST"), falling = new IntervalCollection("TST", Period.Day1);
                for (int i = 0; i < N; i++)
                {
                    decimal close = 40 - i * 0.2m;
                    falling.Add(new Interval(rising[i].StartTime, rising[i].EndTime, close + 0.1m, close + 0.5m, close - 0.5m, close, 1000, 0, 0, 0));
                }
                FauxIntervalRequest request = new FauxIntervalRequest();
                request.RunAsync = false;
                request.Result = falling;
                ((BelbeNix.Charts.Data.IntervalDataSet)ctl.Chart.PrimaryDataSet).RunRequestExplicit(request);
                ctl.Chart.PrimaryPricePlot.PlotStyle = PlotStyle.ThreeLineBreak;
                Bitmap bmp = Paint(ctl);
                // Bar 30 closes at 34 after 34.2, so its line spans 34 to 34.2.
                Point line = At(ctl.Chart, 30, 34.1);
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(line.X, line.Y).ToArgb());
            }
        }

        // A box size of zero or below typed in the Point & Figure or Renko panel is not taken by
        // the style as it is typed (its boxes could then never be built); a positive one is.
        [Fact]
        public void BoxPanelsTakeOnlyPositiveBoxSizes()
        {
            PointAndFigureStyle pf = new PointAndFigureStyle();
            RenkoStyle renko = new RenkoStyle();
            TextBox pfBox = Field<TextBox>(pf.CreateParamPropertyEditor(), "txtBoxSize");
            TextBox renkoBox = Field<TextBox>(renko.CreateParamPropertyEditor(), "txtBoxSize");
            double pfBefore = pf.BoxSize, renkoBefore = renko.BoxSize;
            foreach (string typed in new[] { "-1", "0" })
            {
                pfBox.Text = renkoBox.Text = typed;
                Assert.Equal(pfBefore, pf.BoxSize);
                Assert.Equal(renkoBefore, renko.BoxSize);
            }
            pfBox.Text = renkoBox.Text = "2";
            Assert.Equal(2, pf.BoxSize);
            Assert.Equal(2, renko.BoxSize);
        }

        // A two-colour style (Renko: up and down boxes) keeps both its colours when the plot
        // properties open its colour page.
        [Fact]
        public void PairColourPageKeepsStyleColours()
        {
            RenkoStyle style = new RenkoStyle();
            style.FirstColor = Color.Green;
            style.SecondColor = Color.Red;
            using (BaseProps page = style.CreateColorPropertyEditor())
            {
                Assert.Equal(Color.Green, style.FirstColor);
                Assert.Equal(Color.Red, style.SecondColor);
            }
        }

        // Presses OK on the message box that opens next, as the user would.
        private static void WhenMessageShown()
        {
            WhenOpen(f => f.GetType().Name == "MessageBoxForm", f => f.Close());
        }

        // Renaming a level template in the template manager to a name that cannot be saved (the
        // slash names a missing folder), or to the name of another template, loses no template:
        // both stay on disk with their own levels.
        [Fact]
        public void LevelTemplateRenameLosesNoTemplate()
        {
            string levelPath = Preferences.LevelPath;
            Preferences.LevelPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            try
            {
                LevelTemplates.SaveTemplate("Fibonacci", LevelCategory.Percent, new LevelCollection(LevelCollection.FibLevels, true));
                LevelTemplates.SaveTemplate("Thirds", LevelCategory.Percent, new LevelCollection(LevelCollection.SRLevels, false));
                using (LevelTemplateManager manager = new LevelTemplateManager(LevelCategory.Percent))
                {
                    WhenOpen<LevelTemplateManager>(dlg =>
                    {
                        foreach (string name in new[] { "1/2 Fibonacci", "Thirds" })
                        {
                            Field<ListBox>(dlg, "lstTemplates").SelectedItem = "Fibonacci";
                            WhenOpen<FormLevelTemplateName>(d =>
                            {
                                d.TemplateName = name;
                                Field<Button>(d, "cmdOk").PerformClick();
                            });
                            WhenMessageShown();
                            Field<Button>(dlg, "cmdRename").PerformClick();
                        }
                        dlg.Close();
                    });
                    manager.ShowDialog();
                }
                LevelTemplates templates = LevelTemplates.LoadTemplates(LevelCategory.Percent);
                Assert.Equal(2, templates.Count);
                Assert.Equal(LevelCollection.FibLevels.Length, templates["Fibonacci"].Count);
                Assert.Equal(LevelCollection.SRLevels.Length, templates["Thirds"].Count);
            }
            finally
            {
                Preferences.LevelPath = levelPath;
            }
        }
    }
}
