namespace BelbeNix.Common
{
	/// <summary>
	/// Label steps of the time axis, as periods in seconds (TimeAxisPane.BuildCache); the calendar
	/// steps are the longest month, quarter and year.
	/// </summary>
	internal static class Period
	{
		public const BelbeNix.Data.Period CalendarYear		= (BelbeNix.Data.Period)32140800;
		public const BelbeNix.Data.Period CalendarQuarter	= (BelbeNix.Data.Period)8035200;
		public const BelbeNix.Data.Period CalendarMonth		= (BelbeNix.Data.Period)2678400;
		public const BelbeNix.Data.Period TimeWeek			= (BelbeNix.Data.Period)604800;
		public const BelbeNix.Data.Period TimeDay			= (BelbeNix.Data.Period)86400;
		public const BelbeNix.Data.Period Time2Hours		= (BelbeNix.Data.Period)7200;
		public const BelbeNix.Data.Period TimeHour			= (BelbeNix.Data.Period)3600;
		public const BelbeNix.Data.Period Time15Minutes		= (BelbeNix.Data.Period)900;
		public const BelbeNix.Data.Period Time10Minutes		= (BelbeNix.Data.Period)600;
	}
}
