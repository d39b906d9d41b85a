/*
 * Captures a chart's security and period. Apply restores the security and, when
 * TemplatePreservePeriod is set, the period.
 */
namespace BelbeNix.Charts
{
	public class PreserveOverTemplateLoad
	{
		public BelbeNix.BullCharts.Common.Security Security;
		public BelbeNix.Data.Period Period;

		public PreserveOverTemplateLoad(Chart chart)
		{
			Security = chart.Security;
			Period = chart.Period;
		}

		public void Apply(Chart chart)
		{
			chart.SetChartSecurity(Security, ! chart.IsTemplate);
			if(Preferences.TemplatePreservePeriod)
				chart.Period = Period;
		}
	}
}
