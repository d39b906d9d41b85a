/*
 * Answers whether a pane shows data for exactly one stock and, if so, returns that stock's
 * Security. HasSingleStock decides by pane type: tab strip panes never qualify, ribbon panes
 * always do, and chart panes qualify when their price and indicator plots share one symbol.
 * StockInPane calls HasSingleStock first, then reads the Security from the ribbon's formula data
 * set or from the first plot it finds. The two methods must therefore agree on which widgets
 * count.
 */
using System;
using System.Collections.Specialized;

using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.BullCharts.Common;
using BelbeNix.Collections;

// Indicators

// FormulaEngines


namespace BelbeNix.Charts
{
    /// <summary>
    /// Summary description for PaneHelper.
    /// </summary>
    public class PaneHelper
    {
        //============================================================
        // PaneHelper Constructor
        //============================================================
        private PaneHelper()
        {
        }

        //============================================================
        // HasSingleStock
        //============================================================
        public static Boolean HasSingleStock(Pane pane)
        {
            // Null and tab strip panes are rejected before any type-specific test.
            if (pane == null || pane is TabStripPane)
                return false;

            //--------------------
            // Ribbonpane
            //--------------------

            if (pane is RibbonPane)
                return true;

            //--------------------
            // Chartpane
            //--------------------

            if (pane is ChartPane)
            {
                // Distinct symbols are gathered from price and indicator plots only; other widgets
                // are ignored.
                StringCollection symbols = new StringCollection();
                foreach (Widget widget in ((ChartPane)pane).Widgets)
                {
                    if (widget is PricePlot && !symbols.Contains(((PricePlot)widget).DataSet.Symbol))
                    {
                        symbols.Add(((PricePlot)widget).DataSet.Symbol);
                    }
                    else
                        if (widget is IndicatorPlot && !symbols.Contains(((IndicatorPlot)widget).DataSet.Symbol))
                        {
                            symbols.Add(((IndicatorPlot)widget).DataSet.Symbol);
                        }
                }
                // A chart pane with no plots gives a count of 0 and returns false; two price plots
                // and an indicator, all on one symbol, give 1 and return true.
                return symbols.Count == 1;
            }

            //--------------------
            // Not a supported pane
            //--------------------

            return false;
        }

        //============================================================
        // StockInPane
        //============================================================
        public static Security StockInPane(Pane pane)
        {
            // Passing HasSingleStock guarantees that the first plot found below carries the pane's
            // only symbol.
            if (pane == null || !HasSingleStock(pane))
                return null;

            //--------------------
            // Ribbonpane
            //--------------------

            if (pane is RibbonPane)
                return ((RibbonPane)pane).FormulaDataSet.Security;

            //--------------------
            // Chartpane
            //--------------------

            if (pane is ChartPane)
            {
                foreach (Widget widget in ((ChartPane)pane).Widgets)
                {
                    if (widget is PricePlot)
                    {
                        return ((PricePlot)widget).DataSet.Security;
                    }
                    else
                        if (widget is IndicatorPlot)
                        {
                            // A chart pane that passed the check had at least one plot counted, so
                            // this loop returns before the final null.
                            return ((IndicatorPlot)widget).DataSet.Security;
                        }
                }
            }

            //--------------------
            // Not a supported pane
            //--------------------

            return null;
        }
    }
}
