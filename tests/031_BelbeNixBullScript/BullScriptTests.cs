using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelbeNix.BullScript;
using BelbeNix.BullScript.MSX;
using BelbeNix.Data;
using Tests.FormOrg;
using Xunit;

namespace Tests.BelbeNixBullScript
{
    public class BullScriptTests
    {
        private const int N = 30;
        private static readonly double[] O = new double[N], H = new double[N], L = new double[N], C = new double[N];

        // Daily bars that rise and fall, so crosses and new highs and lows happen.
        private static IntervalCollection Bars()
        {
            IntervalCollection bars = new IntervalCollection("TEST");
            for (int i = 0; i < N; i++)
            {
                C[i] = Math.Round(10 + 3 * Math.Sin(i * 0.7) + i * 0.1, 2);
                O[i] = Math.Round(C[i] - 0.5 * Math.Cos(i * 1.3), 2);
                H[i] = Math.Max(O[i], C[i]) + 0.25;
                L[i] = Math.Min(O[i], C[i]) - 0.5;
                DateTime day = new DateTime(2020, 1, 1).AddDays(i);
                bars.Add(new Interval(day, day.AddDays(1), (decimal)O[i], (decimal)H[i], (decimal)L[i], (decimal)C[i], 1000, 0, 0, 0));
            }
            return bars;
        }

        private static object[,] Run(string script)
        {
            IntervalCollection bars = Bars();
            return Parser.Instance.ParseFormula(script).Evaluate(null, null, bars, null, 0, bars.Count, null);
        }

        private static void AssertSeries(object[,] result, int output, int firstBar, Func<int, double> expected)
        {
            for (int i = 0; i < N; i++)
            {
                if (i < firstBar)
                    Assert.Null(result[output, i]);
                else
                    Assert.Equal(expected(i), Convert.ToDouble(result[output, i]), 9);
            }
        }

        private static double Avg(double[] x, int i, int n) { return x.Skip(i - n + 1).Take(n).Average(); }

        // A chart's 10-bar simple moving average of the close.
        [Fact]
        public void MovingAverageOfClose()
        {
            AssertSeries(Run("ma(C,10)"), 0, 9, i => Avg(C, i, 10));
        }

        // One formula, one output a function: the values each bar gets and where each output starts.
        [Fact]
        public void SeriesFunctionsGiveTheirValues()
        {
            object[,] r = Run("hhv(H,3); llv(L,3); hist(C,2); ref(C,-1); stdev(C,4); if(C > O, 1, -1); cross(C, ma(C,3))");

            AssertSeries(r, 0, 2, i => Math.Max(H[i], Math.Max(H[i - 1], H[i - 2])));
            AssertSeries(r, 1, 2, i => Math.Min(L[i], Math.Min(L[i - 1], L[i - 2])));
            AssertSeries(r, 2, 2, i => C[i - 2]);
            AssertSeries(r, 3, 1, i => C[i - 1]);
            AssertSeries(r, 4, 3, i =>
            {
                double m = Avg(C, i, 4);
                return Math.Sqrt(C.Skip(i - 3).Take(4).Sum(c => (c - m) * (c - m)) / 4);
            });
            AssertSeries(r, 5, 0, i => C[i] > O[i] ? 1 : -1);
            AssertSeries(r, 6, 3, i => C[i] > Avg(C, i, 3) && C[i - 1] <= Avg(C, i - 1, 3) ? 1 : 0);
            Assert.Contains(Enumerable.Range(3, N - 3), i => Convert.ToInt32(r[6, i]) == 1);
        }

        // round() is half away from zero, also past the 32-bit range and for negatives to places;
        // macd() is the 12-bar less the 26-bar exponential average of the close.
        [Fact]
        public void RoundAndMacdGiveTheirValues()
        {
            object[,] r = Run("round(C*1000000000); round(-C/3,2); macd(); ma(C,12,E) - ma(C,26,E)");

            AssertSeries(r, 0, 0, i => Math.Round(C[i] * 1000000000, MidpointRounding.AwayFromZero));
            AssertSeries(r, 1, 0, i => Math.Round(-C[i] / 3, 2, MidpointRounding.AwayFromZero));
            for (int i = 0; i < N; i++)
                Assert.Equal(Convert.ToDouble(r[3, i]), Convert.ToDouble(r[2, i]), 1e-4);
        }

        // Zigzag of a source that has no value on any bar, or only on the last one, as a long
        // average gives on a short chart: no line, or the one value, instead of an exception.
        [Fact]
        public void ZigzagOfShortSourceGivesItsValues()
        {
            object[,] r = Run("zigzag(ma(C,40),5,%); zigzag(ma(C,30),5,%)");

            AssertSeries(r, 0, N, i => 0);
            AssertSeries(r, 1, N - 1, i => Avg(C, i, N));
        }

        // Built-in formulas called by name: arguments bind to the called formula's inputs, and
        // previous() fills in the earlier bars of its statement.
        [Fact]
        public void FormulaCallsBindArguments()
        {
            object[,] r = Run("keltnertop(5); firstvalue(C); alert(C > O, 2)");

            AssertSeries(r, 0, 4, i =>
                Enumerable.Range(i - 4, 5).Average(j => (H[j] + L[j] + C[j]) / 3) + Enumerable.Range(i - 4, 5).Average(j => H[j] - L[j]));
            AssertSeries(r, 1, 0, i => C[0]);
            AssertSeries(r, 2, 1, i => C[i] > O[i] || C[i - 1] > O[i - 1] ? 1 : 0);
        }

        // An external function DLL built for this system and imported with FormOrg, as a user
        // installs one, works out ExtFml's values: each bar's close times 2.
        [Fact]
        public void ExtFmlCallsAnImportedFunctionDll()
        {
            string dlls = FormOrgTests.NewFolder("External Function DLLs");
            Process gcc = Process.Start(new ProcessStartInfo("gcc", "-shared -fPIC -o \"" + Path.Combine(dlls, "Scale.dll") + "\" \"" +
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scale.c") + "\"") { UseShellExecute = false });
            gcc.WaitForExit();
            Assert.Equal(0, gcc.ExitCode);

            FormOrgTests.Run(true, "/Import", Path.GetDirectoryName(dlls));
            try
            {
                AssertSeries(Run("ExtFml(\"Scale.Times\", C, 2)"), 0, 0, i => (float)C[i] * 2.0);
            }
            finally
            {
                File.Delete(Path.Combine(MsxDll.DllPath, "Scale.dll"));
            }
        }

        // Text compared with <> gives 1 or 0 as with =, so if() takes the right branch.
        [Fact]
        public void NotEqualComparesText()
        {
            object[,] r = Run("if(\"ASX\" <> \"NYSE\", C, O); \"ASX\" <> \"ASX\"");
            AssertSeries(r, 0, 0, i => C[i]);
            Assert.Equal(0, r[1, 0]);
        }

        // The test bars without their last 10, as another symbol whose data ends first.
        private class ShortSymbol : ISymbolProvider
        {
            public IntervalCollection LoadSymbol(string symbol)
            {
                IntervalCollection bars = Bars();
                while (bars.Count > 20) bars.RemoveAt(20);
                return bars;
            }
        }

        // loadsymbol lines another symbol's bars up with the chart's: after its last bar, the
        // chart's bars carry its last close.
        [Fact]
        public void LoadSymbolCarriesLastCloseAfterItsDataEnds()
        {
            IntervalCollection bars = Bars();
            object[,] r = Parser.Instance.ParseFormula("loadsymbol(\"SHORT\", C)").Evaluate(null, null, bars, new ShortSymbol(), 0, bars.Count, null);
            AssertSeries(r, 0, 0, i => C[Math.Min(i, 19)]);
        }

        // hullroad(AC before ignition, AC after, traded value before, traded value during): in a
        // steady fall where every bar trades less than the ongoing minimum, a bar after a signal
        // loses its own.
        [Fact]
        public void HullRoadDropsLowValueSignalsDuringIgnition()
        {
            IntervalCollection bars = new IntervalCollection("FALL");
            for (int i = 0; i < 70; i++)
            {
                decimal c = 100 - i * 0.7m - (decimal)Math.Pow(i / 10.0, 2);
                DateTime day = new DateTime(2020, 1, 1).AddDays(i);
                bars.Add(new Interval(day, day.AddDays(1), c + 0.3m, c + 0.5m, c - 0.5m, c, 1000, 0, 0, 0));
            }
            object[,] r = Parser.Instance.ParseFormula("hullroad(-10, -10, 0, 1000000000)").Evaluate(null, null, bars, null, 0, bars.Count, null);
            double[] road = Enumerable.Range(52, 18).Select(i => Convert.ToDouble(r[0, i])).ToArray();
            Assert.Contains(road, v => v < 0);
            Assert.DoesNotContain(Enumerable.Range(1, road.Length - 1), i => road[i] < 0 && road[i - 1] < 0);
        }

        // hullacttraderoar(AC, traded value before, traded value during): in a steady rise, a
        // pullback that stays inside the band of 1.414 ATRs (as a share of the mean close) below
        // roar keeps the signal on every bar.
        [Fact]
        public void HullActTradeRoarHoldsThroughPullbackInsideBand()
        {
            IntervalCollection bars = new IntervalCollection("RISE");
            for (int i = 0; i < 40; i++)
            {
                decimal c = 100 + i * 0.5m - (i >= 30 ? 5 : 0);
                DateTime day = new DateTime(2020, 1, 1).AddDays(i);
                bars.Add(new Interval(day, day.AddDays(1), c, c + 1, c - 1, c, 1000, 0, 0, 0));
            }
            object[,] r = Parser.Instance.ParseFormula("hullacttraderoar(0, 0, 0)").Evaluate(null, null, bars, null, 0, bars.Count, null);
            Assert.DoesNotContain(Enumerable.Range(22, 18), i => Convert.ToDouble(r[0, i]) <= 0);
        }

        // A script with a mistake is refused with the parser's own error and where it is.
        [Fact]
        public void ErrorsReportTheirPosition()
        {
            ParseException unknown = Assert.Throws<ParseException>(() => Parser.Instance.ParseFormula("C + nosuchfn(C)"));
            Assert.Equal(ParseException.ErrorType.UnknownFormula, unknown.ID);
            Assert.Equal(4, unknown.Begin);
            Assert.Equal(12, unknown.End);

            ParseException bracket = Assert.Throws<ParseException>(() => Parser.Instance.ParseFormula("ma(C,10"));
            Assert.Equal(ParseException.ErrorType.OpeningBracketNotMatched, bracket.ID);
            Assert.Equal(2, bracket.Begin);
        }
    }
}
