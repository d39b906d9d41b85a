/*
 * Period names spans as whole numbers of seconds, from one second up to ten years, plus Empty (-1)
 * for no period and Live (0). Many members are aliases that share a value with a base member.
 * Enum.Parse accepts any of them, but turning such a value back into a name may give any alias.
 * PeriodUnit uses the same seconds for each single unit, so casting between the two enums through
 * int keeps the span.
 */
using System;

namespace BelbeNix.Data
{
	/// <summary>
	/// Constants representing durations.
	/// </summary>
	[Serializable]
	public enum Period : int
	{
        // Time periods in seconds, designed to fit into 30 minutes, hour, day sequences:
		Empty = -1,
		Live = 0,
        Second1 = 1,
		Second2 = 2,
		Second3 = 3,
		Second4 = 4,
		Second5 = 5,
		Second6 = 6,
        Second10 = 10,
		Second12 = 12,
		Second15 = 15,
		Second20 = 20,
        Second30 = 30,
        Minute1 = 60,
		Minute2 = 120,
		Minute3 = 180,
		Minute4 = 240,
		Minute5 = 300,
		Minute6 = 360,
        Minute10 = 600,
		Minute12 = 720,
		Minute15 = 900,
		Minute20 = 1200,
        Minute30 = 1800,
        Hour1 = 3600,
		Hour2 = 7200,
		Hour3 = 10800,
		Hour4 = 14400,
		Hour6 = 21600,
		Hour8 = 28800,
        Hour12 = 43200,
        Day1 = 86400,          // 60 * 60 * 24
        Week1 = 604800,        // 60 * 60 * 24 * 7
        /// <summary>
        /// Months count as 31 days and years as 12 such months, so Year1 is 372 days and Month1 is
        /// never shorter than a calendar month.
        /// </summary>
        Month1 = 2678400,      // 60 * 60 * 24 * 31
        Month2 = 5356800,      // 60 * 60 * 24 * 31 * 2
        Month3 = 8035200,      // 60 * 60 * 24 * 31 * 3
        Month4 = 10713600,     // 60 * 60 * 24 * 31 * 4
        Month6 = 16070400,     // 60 * 60 * 24 * 31 * 6
        Year1 = 32140800,      // 60 * 60 * 24 * 31 * 12
        Year2 = 64281600,      // 60 * 60 * 24 * 31 * 12 * 2
        Year5 = 160704000,     // 60 * 60 * 24 * 31 * 12 * 5
        /// <summary>
        /// The largest value, 321408000, fits well inside the int base type.
        /// </summary>
        Year10 = 321408000,    // 60 * 60 * 24 * 31 * 12 * 10

        // Names callers use for the one-unit periods above.
        Second = Second1,
        /// <summary>
        /// Aliases compare equal to their base member, e.g. Period.Minute == Period.Minute1 is
        /// true.
        /// </summary>
        Minute = Minute1,
        Hour = Hour1,
        Day = Day1,
        OneDay = Day1,
        Week = Week1,
        Month = Month1,
        Year = Year1,

        // Further names the charts use (030), by their meaning; "no period" is Empty.
        Invalid = Empty,
        /// <summary>
        /// All these resolve to -1, so a switch cannot tell them apart and may hold only one of
        /// them as a case label.
        /// </summary>
        Unspecified = Empty,
        Unknown = Empty,
        UNKNOWN = Empty,
        None = Empty,
        Default = Empty,
        MINUTE = Minute1,
        Minutely = Minute1,
        MinuteOver2 = Minute2,
        Every2Minutes = Minute2,
        MinuteOver5 = Minute5,
        Every5Minutes = Minute5,
        MinuteOver10 = Minute10,
        Every10Minutes = Minute10,
        MinuteOver15 = Minute15,
        Every15Minutes = Minute15,
        MinuteOver30 = Minute30,
        Every30Minutes = Minute30,
        MinuteOver60 = Hour1,
        Every60Minutes = Hour1,
        Hourly = Hour1,
        MinuteOver120 = Hour2,
        Every2Hours = Hour2,
        TWOHOUR = Hour2,
        DAY = Day1,
        Daily = Day1,
        Days = Day1,
        EndOfDay = Day1,
        WEEK = Week1,
        Weekly = Week1,
        OneWeek = Week1,
        MONTH = Month1,
        Monthly = Month1,
        OneMonth = Month1,
        QUARTER = Month3,
        Quarter = Month3,
        Quarter1 = Month3,
        /// <summary>
        /// The quarter names resolve to Month3, three 31-day months or 8035200 seconds.
        /// </summary>
        Quarterly = Month3,
        OneMonth3 = Month3,
        YEAR = Year1,
        Yearly = Year1,
        OneMonth12 = Year1,
        // The names of the main window's period list.
        OneMinute = Minute1,
        TwoMinute = Minute2,
        FiveMinute = Minute5,
        TenMinute = Minute10,
        FifteenMinute = Minute15,
        ThirtyMinute = Minute30,
        TwoHourly = Hour2,
    }

    /// <summary>
    /// Constants representing time units.
    /// </summary>
    [Serializable]
    public enum PeriodUnit : int
    {
        Empty = -1,
        /// <summary>
        /// Each unit matches the one-unit Period member, e.g. 15 * (int)PeriodUnit.Minute = 900 =
        /// (int)Period.Minute15.
        /// </summary>
        Second = 1,
        Minute = 60,
        Hour = 3600,
        Day = 86400,
        Week = 604800,
        Month = 2678400,
        Year = 32140800,

        // Calendar names the charts use (030 SwingTrendBandWidget).
        CalWk = Week,
        CalMn = Month,
        CalYr = Year,
    }
}
