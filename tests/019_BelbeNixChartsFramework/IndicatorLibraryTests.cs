using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullScript;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using Microsoft.Win32;
using Xunit;
using ChartTests = Tests.BelbeNixCharts.ChartTests;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The indicator library shipped beside the program, as the insert-indicator dialog lists it
    /// and a chart applies one of it.
    /// </summary>
    public class IndicatorLibraryTests
    {
        [Fact]
        public void TheDialogListsTheShippedIndicatorsAndTheRsiIsAppliedToAChart()
        {
            // The parser reads the library from the folder the settings name: the one shipped beside these tests.
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "Indicators");
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(BelbeNix.BullScript.Preferences.RegistryPath))
                key.SetValue("IndicatorPath", folder);
            try
            {
                Parser parser = Parser.Instance;
                parser.RefreshIndicatorsAndSignals();

                // The dialog with no chart open (builder mode), "All Indicators": the library names the default favourites tool bar opens.
                using (FormInsertIndicator dialog = new FormInsertIndicator(new AppRoot(null), FormInsertIndicator.InsertIndicatorMode.BuilderMode))
                {
                    ListBox list = (ListBox)typeof(FormInsertIndicator).GetField("lstIndicator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    string[] listed = list.Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    Assert.Subset(listed.ToHashSet(), new[] { "Moving Average", "Relative Strength Index", "MACD", "Bollinger Bands", "Momentum", "Parabolic SAR", "On Balance Volume", "Stochastic Oscillator" }.ToHashSet());
                }

                // The RSI with its default 14 bars, built as the dialog's insert path builds it and added as the chart window adds it.
                using (Form form = new Form())
                {
                    ChartControl ctl = ChartTests.NewChart(form);
                    ctl.Parser = parser;
                    Formula rsi = parser["Relative Strength Index"];
                    IndicatorPlot indicator = IndicatorBuilder.BuildIndicator(rsi, rsi.GetDefaultArguments(), parser, ctl.Chart, null, Color.Blue);
                    ctl.Chart.AddIndicator(indicator);
                    ChartTests.Paint(ctl);

                    // Wilder's averages of the up and down moves, seeded with the mean of the first 14 moves.
                    double up = 0, dn = 0;
                    for (int i = 1; i < ChartTests.N; i++)
                    {
                        double change = (double)(ChartTests.Bars("TST")[i].Close - ChartTests.Bars("TST")[i - 1].Close);
                        double u = Math.Max(change, 0), d = Math.Max(-change, 0);
                        up = i <= 14 ? up + u / 14 : (u + 13 * up) / 14;
                        dn = i <= 14 ? dn + d / 14 : (d + 13 * dn) / 14;
                        if (i < 14)
                            Assert.Null(indicator.FormulaDataSet[i, 1]);
                        else
                            Assert.Equal(100 - 100 / (1 + up / dn), Convert.ToDouble(indicator.FormulaDataSet[i, 1]), 9);
                    }
                }
            }
            finally
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(BelbeNix.BullScript.Preferences.RegistryPath))
                    key.DeleteValue("IndicatorPath", false);
            }
        }
    }
}
