/*
 * Turns a time range name into a ChartTimeRange and applies it to a chart when run() is called.
 * The constructor that takes a bar item also stores the name in Preferences.ChartRange. If a chart
 * form is selected, it sets that chart's time axis range and moves the check mark in the
 * "barTimeRange" bar to the matching item.
 */
using DevComponents.DotNetBar;
using BelbeNix.Charts;

namespace BelbeNix.ChartsFramework.Helpers
{
	public class BarTimeRangeProcess
	{
		FormMDI formMdi;
		BaseItem item;
		ChartTimeRange timeRange;
		Chart chart;

		public BarTimeRangeProcess(FormMDI form, BaseItem item)
		{
			this.formMdi = form;
			this.item = item;
			// An empty default range, kept when item is null, so run() still has a range to pass
			// on.
			this.timeRange = new ChartTimeRange("", 0);

			if (item != null)
			{
				this.timeRange = ChartRangeProcess.getTimeRangeFromName(item.Name);

				Preferences.ChartRange = item.Name;
				if (form.appRoot.SelectedChartForm != null)
				{
					form.appRoot.SelectedChartForm.Chart.TimeAxis.ChartRange = item.Name;
					form.setCheckOnBarItemByPath("", "barTimeRange", false);
					form.SetItemChecked(form.appRoot.SelectedChartForm.Chart.TimeAxis.ChartRange, true);
				}
			}
		}

		public BarTimeRangeProcess(FormMDI form, string name)
		{
			this.formMdi = form;
			this.timeRange = ChartRangeProcess.getTimeRangeFromName(name);
		}

		public BarTimeRangeProcess(Chart chart, string name)
		{
			this.chart = chart;
			this.timeRange = ChartRangeProcess.getTimeRangeFromName(name);
		}

		public void run()
		{
			// Prefers the chart given to the constructor and falls back to the form's selected
			// chart when none was given.
			Chart chart = this.chart;
			if (chart == null)
				chart = formMdi.appRoot.SelectedChart;

			ChartRangeProcess.processChartTimeRange(chart, timeRange);
		}
	}
}
