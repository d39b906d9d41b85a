using System;
using System.Collections;
using BelbeNix.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
    /// <summary>
    /// This class combines two charts together using the intelligent rules.
    /// </summary>
    public sealed class IntelliChartsCombiner
    {
        private IntelliChartsCombiner()
        {}

		/// <summary>
		/// Combines one chart with another chart template using the intelligent rules,
		/// </summary>
		/// <param name="template">The template chart to combine the intelli chart with.</param>
		/// <param name="intelli">The chart with the intellichart information</param>
		/// <param name="useTemplate">True if the will be used as a template and the result will
		/// be normalized with the IntelliInfo</param>
		/// <returns>A combined chart</returns>
		public static Chart Combine(Chart template, Chart intelli, bool useTemplate,bool withoutEvent)
        {
            Chart chart = template;
            // Every pane is processed while ApplyingIntelliChart is set; the status is set back to
            // Normal after the last one.
            chart.Status = ChartStatus.ApplyingIntelliChart;
           
            foreach (ChartPane destPane in intelli.ChartPanes)
            {
                Plot primaryIntelliPlot = null;
                Plot primaryChartPlot = null;
                ChartPane primaryChartPane = null;
               
                if (destPane == intelli.PricePane)
                {
                    primaryIntelliPlot = intelli.PrimaryPricePlot;
                    primaryChartPlot = chart.PrimaryPricePlot;
                    primaryChartPane = chart.PricePane;
                    
                }
                else if (destPane == intelli.VolumePane && chart.VolumePlot != null) // Only use the volume if the template has it.
                {
                    primaryIntelliPlot = intelli.VolumePlot;
                    primaryChartPlot = chart.VolumePlot;
                    primaryChartPane = chart.VolumePane;
                   
                    }

                foreach (Widget widget in destPane.Widgets)
                {
                    if (widget == null)
                        continue;
                    
                    // Only security-specific non-plot widgets and indicators scaled on the intelli
                    // primary axis are moved directly into the template pane.
                    if (primaryIntelliPlot != null && (!(widget is Plot) || widget.SecuritySpecific))
                        if (!(widget is TipViewerWidget) && !(widget is TrainingBarWidget) && widget.SecuritySpecific && widget.ValueAxis == primaryIntelliPlot.ValueAxis)
                        {
                            if ((widget is IndicatorPlot) && chart.PrimaryDataSet is IntervalDataSet) // A new indicator so insert it.
                            {
                                InsertIntelliIndicator((IndicatorPlot)widget, template, primaryChartPane);
                            }
                            else // Insert the widget.
                            {
                                // The widget's position in the source pane is kept where possible,
                                // and it is appended when that position is past the end.
                                int oldIndex = destPane.Widgets.IndexOf(widget);
                                if (oldIndex >= primaryChartPane.Widgets.Count)
                                    primaryChartPane.Widgets.Add(widget);
                                else
                                {
                                    primaryChartPane.Widgets.WithoutEvent = withoutEvent;
                                    primaryChartPane.Widgets.Insert(oldIndex, widget);
                                    primaryChartPane.Widgets.WithoutEvent = false;
                                }

                                // Widgets that were scaled to the intelli primary plot are
                                // rescaled to the template's primary plot. Any other widget loses
                                // its scale parent but still uses the primary axis.
                                if (widget.ScaleParent == primaryIntelliPlot)
                                {
                                    widget.ScaleParent = primaryChartPlot;
                                    widget.ValueAxis = primaryChartPlot.ValueAxis;
                                }
                                else
                                {
                                    widget.ScaleParent = null;
                                    widget.ValueAxis = primaryChartPlot.ValueAxis;
                                }

                            }
                            continue;
                        }
                    if (!widget.SecuritySpecific)
                        continue;
                    if (widget is IndicatorPlot)
                        InsertIntelliIndicator((IndicatorPlot)widget, template,null);
                    else
                        AddIntelliWidget(intelli,widget);
                }
            }
            chart.Status = ChartStatus.Normal;

            // Check each indicator to see if they have intelli widgets,  if they do put them into the sorted list.
            foreach (ChartPane pane in chart.ChartPanes)
            {
                foreach (Plot indicator in pane.Widgets.Plots)
                {
                    if (indicator == chart.PrimaryPricePlot || indicator == chart.VolumePlot)
                        continue;

                    CheckIndicatorForIntelliWidgets(indicator, intelli);
                }
            }

            // Entries still unplaced in intelli replace any entry with the same key on the chart.
            foreach (DictionaryEntry de in intelli.IntelliWidgets)
            {
                if (chart.IntelliWidgets[de.Key] != null)
                    chart.IntelliWidgets.Remove(de.Key);
                chart.IntelliWidgets.Add(de.Key, de.Value);
            }

            if (!useTemplate) // if we are going to be saving the template then replace the intelli info at the end otherwise leave the template the same
            {
                if (!intelli.TimeAxis.UseDefaultRightPadding)
                {
                    template.TimeAxis.UseDefaultRightPadding = false;
                    template.TimeAxis.RightPadding = intelli.TimeAxis.RightPadding;
                }
                else
                    template.TimeAxis.RightPadding = Preferences.SpaceToRight;
            }

            return chart;
        }

        /// <summary>
        /// Inserts the Indicator into the sorted intelli indicator list.  If we are not in a chart then it will be inserted
        /// at the end.  This is when saving a chart template when changing symbols.  The formula is stored in this case.
        /// </summary>
        /// <param name="plot">The plot or indicator to insert into the list.</param>
        /// <param name="chart">The chart we are going to be inserting into.</param>
        /// <param name="pane">In this case the pane will always be null as we aren't inserting a chart into another so
        /// therefor we don't have a pane we are inserting into.</param>
        private static void InsertIntelliIndicator(Plot plot,Chart chart,ChartPane pane)
        {
            // Without a chart control the indicator is queued on the chart to be inserted later.
            if (chart.ChartControl == null)
            {
                chart.AddToIntelliIndicatorList(plot, pane);
                return;
            }
            // A null pane with a chart control present adds nothing.
            if (pane != null)
            {
                IndicatorPlot indic = (IndicatorPlot)plot;
                indic.Chart = chart;
                indic.Pane = pane;
                indic.FormulaDataSet.IntervalDataSet = (IntervalDataSet)chart.PrimaryDataSet;
                chart.ChartControl.SetDataSetStatus(indic.FormulaDataSet, null, null);
                chart.AddIndicator(indic);
            }
        }

        /// <summary>
        /// Inserts the item into the sorted list of items.
        /// </summary>
        /// <param name="chart">The chart to insert into.</param>
        /// <param name="w">The widget to insert.</param>
        private static void AddIntelliWidget(Chart chart,Widget w)
        {
            if (w is Plot || w is TipViewerWidget || w is TrainingBarWidget)
                return;

			// Widgets whose scale parent is not a Plot have no key and are dropped.
			object key = CreateKey(w.ScaleParent);
            if(key == null)
                return;

            IList list;
            if (chart.IntelliWidgets.Contains(key))
                list = (IList)chart.IntelliWidgets[key];
            else
            {
                list = new ArrayList();
                chart.IntelliWidgets.Add(key,list);
            }
          
            // Detached because the old data set and indicator information do not apply to the new
            // chart.
            w.DetatchEverything(); // Make sure it doesnt contain the old data set or indicator infos because that won't be valid.
            list.Add(w);
        }

		/// <summary>
		/// Creates a key from the specified object.  This is used when inserting into the sorted list.
		/// </summary>
		/// <param name="parent">The object to create the key from.</param>
		/// <returns>The key.</returns>
		public static object CreateKey(object parent)
		{
            if (parent is Plot)
                return ((Plot)parent).CreateIntelliChartsKey();
            return null;
        }

        /// <summary>
        /// Checks the indicator  for any widgets done in intelli mode.  These are inserted in the
        /// plots pane then.
        /// </summary>
        /// <param name="plot">The plot to check</param>
        public static void CheckIndicatorForIntelliWidgets(Plot plot,Chart intelli)
        {
			object key = CreateKey(plot);
            if(key == null)
                return;
            if (!intelli.IntelliWidgets.Contains(key))
                return;
            IList list = (IList)intelli.IntelliWidgets[key];
            foreach (Widget w in list)
            {
                if (w is Plot || w is TipViewerWidget || w is TrainingBarWidget)
                    continue;
                // The index is taken from the stored list, so each widget keeps its order relative
                // to the others in that list.
                int index = list.IndexOf(w);
                if (index >= plot.Pane.Widgets.Count)
                    plot.Pane.Widgets.Add(w);
                else
                    plot.Pane.Widgets.Insert(index, w);
                w.ScaleParent = plot;
            }
            // The entry is removed so that the later copy into chart.IntelliWidgets does not add
            // these widgets again.
            intelli.IntelliWidgets.Remove(key);
        }

        /// <summary>
        /// Determines if the intelli chart still has widgets in widgets to be inserted into a chart or
        /// if it has specific information about the off sets.
        /// </summary>
        /// <param name="chart">What to check</param>
        /// <returns>True if it has any of the abojve conditions.</returns>
        public static bool HasIntelliInformation(Chart chart)
        {
			// A non-default right padding or any security-specific widget also counts as intelli
			// information.
			if (chart.IntelliWidgets.Count>0 || !chart.TimeAxis.UseDefaultRightPadding)
                return true;
            foreach (ChartPane pane in chart.ChartPanes)
            {
                foreach (Widget widget in pane.Widgets)
                {
                    if (widget.SecuritySpecific)
                        return true;
                }
            }
            return false;
        }
    }
}
