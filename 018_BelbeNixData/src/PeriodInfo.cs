using System;
using BelbeNix.Collections;
using System.Globalization;

namespace BelbeNix.Data
{
	/// <summary>
	/// Simple class for turning <see cref="Period"/> enums into seconds, string, <see cref="TimeSpan"/>'s etc.
	/// </summary>
	public class PeriodInfo
	{
		#region Disallowed methodss

		/// <summary>
		/// Private so the class is used only through its static members and is never instantiated.
		/// </summary>
		private PeriodInfo()
		{
		}

		#endregion

		/// <summary>
		/// The daily period, the border between intraday and interday data.
		/// </summary>
		public const Period IntDaily = Period.Day1;

		#region Public methods

		/// <summary>
		/// Returns true if the unit/quantity combination is valid.
		/// </summary>
		/// <param name="unit">Unit.</param>
		/// <param name="quantity">Quantity.</param>
		public static bool IsValid(PeriodUnit unit, int quantity)
		{
			// Zero and negative quantities are rejected for every unit before the per-unit lists
			// are checked.
			if (quantity < 1)
				return false;

			switch (unit)
			{
				case PeriodUnit.Second:
					{
						// Second and minute quantities are exactly the divisors of 60 below 60, so
						// bars tile a minute or an hour evenly.
						return (quantity == 1 ||
								quantity == 2 ||
								quantity == 3 ||
								quantity == 4 ||
								quantity == 5 ||
								quantity == 6 ||
								quantity == 10 ||
								quantity == 12 ||
								quantity == 15 ||
								quantity == 20 ||
								quantity == 30);
					}
				case PeriodUnit.Minute:
					{
						return (quantity == 1 ||
								quantity == 2 ||
								quantity == 3 ||
								quantity == 4 ||
								quantity == 5 ||
								quantity == 6 ||
								quantity == 10 ||
								quantity == 12 ||
								quantity == 15 ||
								quantity == 20 ||
								quantity == 30);
					}
				case PeriodUnit.Hour:
					return (quantity == 1 ||
							quantity == 2);

				case PeriodUnit.Day:
					return (quantity == 1);

				case PeriodUnit.Week:
					return (quantity == 1);

				// Month quantities are the divisors of 12 below 12, so bars tile a year evenly.
				case PeriodUnit.Month:
					return (quantity == 1 ||
							quantity == 2 ||
							quantity == 3 ||
							quantity == 4 ||
							quantity == 6);

				case PeriodUnit.Year:
					return (quantity == 1);

				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true if the specified <see cref="Period"/> is an intra-day period.
		/// </summary>
		/// <param name="period">Period.</param>
		public static bool IsIntraDay(Period period)
		{
			// A Period value is its length in seconds, so the enum can be compared and divided as
			// a number.
			int seconds = (int)period;

			// Zero-second periods are excluded, so a period is intra-day only when it is positive
			// and shorter than a day.
			return (seconds > 0 && seconds < Seconds(Period.Day1));
		}

		/// <summary>
		/// Returns the <see cref="Period"/> for the specified units and quantity.
		/// </summary>
		/// <param name="unit">Unit.</param>
		/// <param name="quantity">Quantity.</param>
		public static Period GetPeriod(PeriodUnit unit, int quantity)
		{
			if (!IsValid(unit, quantity))
				throw new ArgumentOutOfRangeException("Unit/quantity combination is not a valid Period.");

			// The enum is built as unit seconds times quantity, e.g. Minute with 5 gives 300,
			// which must match a defined Period member.
			return (Period)((int)unit * quantity);
		}

		/// <summary>
		/// Returns the units that make the specified <see cref="Period"/> enum value.
		/// </summary>
		/// <param name="period">Period.</param>
		public static PeriodUnit GetUnit(Period period)
		{
			int seconds = (int)period;

			// Zero seconds counts as one second; this check runs before the Empty check, so a
			// zero-valued Empty never reaches it.
			if (seconds == 0)
				return PeriodUnit.Second;
			if (period == Period.Empty)
				return PeriodUnit.Empty;
			// The thresholds must stay in ascending order, since each test assumes the earlier,
			// smaller units have already failed.
			if (seconds < (int)PeriodUnit.Minute)
				return PeriodUnit.Second;
			if (seconds < (int)PeriodUnit.Hour)
				return PeriodUnit.Minute;
			if (seconds < (int)PeriodUnit.Day)
				return PeriodUnit.Hour;
			if (seconds < (int)PeriodUnit.Week)
				return PeriodUnit.Day;
			if (seconds < (int)PeriodUnit.Month)
				return PeriodUnit.Week;
			if (seconds < (int)PeriodUnit.Year)
				return PeriodUnit.Month;

			return PeriodUnit.Year;
		}

		/// <summary>
		/// Returns the quantity that make the specified <see cref="Period"/> enum value.
		/// </summary>
		/// <param name="period">Period.</param>
		public static int GetQuantity(Period period)
		{
			int seconds = (int)period;

			if (seconds == 0)
				return 1;
			if (period == Period.Empty)
				return 0;

			PeriodUnit unit = GetUnit(period);
			// Integer division, e.g. 7200 seconds under Hour (3600) gives 2.
			return seconds / (int)unit;
		}

		/// <summary>
		/// Returns the quantity that make the specified <see cref="Period"/> enum value, given that you already know the <see cref="PeriodUnit"/>.
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="units">Units.</param>
		private static int GetQuantity(Period period, PeriodUnit units)
		{
			int seconds = (int)period;

			if (seconds == 0)
				return 1;
			if (period == Period.Empty)
				return 0;

			// Same as the public overload but skips GetUnit when the caller already has the unit.
			return seconds / (int)units;
		}

		/// <summary>
		/// Returns the standard reporting string for the specified <see cref="Period"/> enum value.
		/// </summary>
		/// <param name="period">Period.</param>
		public static string ToString(Period period)
		{
			return ToString(period, "l");
		}

		/// <summary>
		/// Returns the string for the specifeid format for the specified <see cref="Period"/> enum value.
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="format">Format.</param>
		public static string ToString(Period period, string format)
		{
			#region Universal Period (UPeriod)

			// "U" gives single letters for the common periods and otherwise a quantity and
			// lower-case unit, e.g. 5 minutes gives "5min".
			if (format == "U")
			{
				switch (period)
				{
					case Period.Day1:
						return "d";

					case Period.Week1:
						return "w";

					case Period.Month1:
						return "m";

					case Period.Month3:
						return "q";

					case Period.Year1:
						return "y";

					default:
						PeriodUnit pu = GetUnit(period);
						int pq = GetQuantity(period, pu);
						return string.Format("{0}{1}", pq, ToShortString(pu).ToLower());
				}
			}

			#endregion

			#region Titled Period (TPeriod)

			// "t" drops the quantity when it is 1, e.g. "Min" rather than "1 Min".
			if (format == "t")
			{
				PeriodUnit tPeriodUnit = GetUnit(period);
				int tPeriodQuantity = GetQuantity(period, tPeriodUnit);

				if (tPeriodQuantity > 1)
					return string.Format("{0} {1}", tPeriodQuantity, ToShortString(tPeriodUnit));
				else
					return ToShortString(tPeriodUnit);
			}

			#endregion

			#region Preset

			// Named periods return fixed words whatever the format, except "U" and "t", which
			// return earlier.
			switch (period)
			{
				case Period.Empty:
					return "";
				case Period.Live:
					return "Live";
				case Period.Hour1:
					return "Hourly";
				case Period.Day1:
					return "Daily";
				case Period.Week1:
					return "Weekly";
				case Period.Month1:
					return "Monthly";
				case Period.Month3:
					return "Quarterly";
				case Period.Year1:
					return "Yearly";
			}

			#endregion

			PeriodUnit unit = GetUnit(period);
			int quantity = GetQuantity(period, unit);

			#region Short format

			// Short format always keeps the quantity, e.g. "10 Min" or "1 Hr".
			if (format == "s")
				return string.Format("{0} {1}", quantity, ToShortString(unit));

			#endregion

			// default 'long' format (e.g. 10 minutes or just 1 minute)
			if (quantity == 1)
				return string.Format("1 {0}", unit);
			else
				return string.Format("{0} {1}s", quantity, unit);
		}

		private static string ToShortString(PeriodUnit unit)
		{
			switch (unit)
			{
				case PeriodUnit.Empty: return "";
				case PeriodUnit.Second: return "Sec";
				case PeriodUnit.Minute: return "Min";
				case PeriodUnit.Hour: return "Hr";
				case PeriodUnit.Day: return "Day";
				case PeriodUnit.Week: return "Wk";
				case PeriodUnit.Month: return "Mth";
				case PeriodUnit.Year: return "Yr";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Adds the specified period to the specified date.
		/// </summary>
		/// <param name="dateTime">Date and time to add period to.</param>
		/// <param name="period">Period to add.</param>
		/// <returns>Date time plus period.</returns>
		public static DateTime AddPeriod(DateTime dateTime, Period period)
		{
			return AddPeriod(dateTime, period, 1);
		}

		/// <summary>
		/// Adds the specified period to the specified date.
		/// </summary>
		/// <param name="dateTime">Date and time to add period to.</param>
		/// <param name="period">Period to add.</param>
		/// <param name="multiplier">Quantity of periods to add.</param>
		/// <returns>Date time plus period.</returns>
		public static DateTime AddPeriod(DateTime dateTime, Period period, int multiplier)
		{
			if (period == Period.Empty)
				throw new ArgumentOutOfRangeException("Must pass a physical period in (Empty disallowed).");

			// Live has no length of its own, so each multiplier step adds one second.
			if (period == Period.Live)	// 1 tick ahead (arbitrary)
				return dateTime.AddSeconds(multiplier);

			PeriodUnit unit = GetUnit(period);

			// Units below Month have a fixed length in seconds; months and years vary and need
			// calendar arithmetic.
			if (unit >= PeriodUnit.Second && unit < PeriodUnit.Month)
				return (dateTime.AddSeconds(multiplier * (int)period));

			switch (unit)
			{
				case PeriodUnit.Month:
					// A negative multiplier steps backwards, e.g. Month3 with -1 subtracts three
					// months.
					return (dateTime.AddMonths(multiplier * GetQuantity(period)));
				case PeriodUnit.Year:
					return (dateTime.AddYears(multiplier * GetQuantity(period)));
				default:
					throw new ApplicationException("Internal error. Period not implemented.");
			}
		}

		/// <summary>
		/// Returns a <see cref="TimeSpan"/> object for at least the specified period.
		/// </summary>
		/// <param name="period">Period.</param>
		/// <returns>A time span for at least the specified period.</returns>
		public static TimeSpan TimeSpan(Period period)
		{
			return TimeSpan(period, 1);
		}

		/// <summary>
		/// Returns a <see cref="TimeSpan"/> object for at least the specified period.
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="multiplier">Quantity of periods.</param>
		/// <returns>A time span for at least the specified period.</returns>
		public static TimeSpan TimeSpan(Period period, int multiplier)
		{
			// Empty and Live have no duration and give a zero span instead of throwing.
			if (period == Period.Empty || period == Period.Live)
				return new TimeSpan(0);

			PeriodUnit unit = GetUnit(period);

			if (unit >= PeriodUnit.Second && unit < PeriodUnit.Month)
				return new TimeSpan(0, 0, multiplier * (int)period);

			switch (unit)
			{
				case PeriodUnit.Month:
					// Months count as 31 days and years as 365 days, so the span is at least the
					// real calendar length.
					return new TimeSpan(31 * (multiplier * GetQuantity(period)), 0, 0, 0);
				case PeriodUnit.Year:
					return new TimeSpan(365 * (multiplier * GetQuantity(period)), 0, 0, 0);
				default:
					throw new ApplicationException("Internal error. Period not implemented.");
			}
		}

		/// <summary>
		/// Returns the closest date\time at or before the given datetime that falls to the start of this period.
		/// Truncating the datetime to the nearest period.
		/// </summary>
		/// <param name="val">Date and time to floor.</param>
		/// <param name="period">Period to floor against.</param>
		/// <example>
		/// 09h24 (30 minutes) => 09h00
		/// 1:10pm (2 Hours) => 12:00noon (Feb 10 2004)
		/// 15:04:30 +1 day +1 month (1 year) => 2003
		/// 01/01/2004 (1 week) => 28/12/2003
		/// 15:04:49 (1 minute) => 15:04:00
		/// 15:04:49 (10 minute) => 15:00:00
		/// </example>
		public static DateTime RoundDown(DateTime val, Period period)
		{
			// Day1 takes the calendar date directly instead of going through the per-unit steps
			// below.
			if (period == Period.Day1)
				return val.Date; // only java thinks Period.Day1 == 86,400 seconds. Its a day - drop the time component

			DateTime dt = val;
			// Each part is truncated separately below; parts below the period's unit reset to
			// their minimum.
			int year = dt.Year, month = dt.Month, day = dt.Day, hour = dt.Hour, minute = dt.Minute, second = dt.Second;

			PeriodUnit pu = GetUnit(period);
			int pq = GetQuantity(period, pu);

			if (pu > PeriodUnit.Year)
				year -= (year + pq - 1) % year;

			// Month periods beyond one snap to a block starting at January, e.g. May with Month3
			// gives 5 - (5+2)%3 = 4, April.
			if (pu > PeriodUnit.Month)
				month = 1;
			else if (period > Period.Month1)
				month -= (month + pq - 1) % pq;

			if (pu > PeriodUnit.Week)
				day = 1;
			else if (period == Period.Week1)
			{
				// Moves back to Monday: DayOfWeek has Sunday as 0, so (d+6)%7 is the number of
				// days since Monday, e.g. Sunday gives 6.
				dt = dt.AddDays(-(((int)dt.DayOfWeek + 6) % 7));
				year = dt.Year;
				month = dt.Month;
				day = dt.Day;
			}

			if (pu > PeriodUnit.Hour)
				hour = 0;
			else if (period > Period.Hour1)
				hour -= hour % pq;

			if (pu > PeriodUnit.Minute)
				minute = 0;
			else if (period > Period.Minute1)
				minute -= minute % pq;

			if (pu > PeriodUnit.Second)
				second = 0;
			else if (period > Period.Second1)
				second -= second % pq;

			// Milliseconds are always dropped, and the result kind is Unspecified whatever the
			// kind of the input.
			return new DateTime(year, month, day, hour, minute, second);
		}

		/// <summary>
		/// Returns the number of seconds (of the day) for the specified <see cref="Period"/>.
		/// </summary>
		/// <param name="period">Period.</param>
		public static int Seconds(Period period)
		{
			return (int)period;
		}

		/// <summary>
		/// Returns true if the date\time fall in the same period.
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="date1">Date and time.</param>
		/// <param name="date2">Date and time.</param>
		public static bool SamePeriod(Period period, DateTime date1, DateTime date2)
		{
			// Two times are in the same period when both round down to the same start.
			return RoundDown(date1, period) == RoundDown(date2, period);
		}

		/// <summary>
		/// Returns a <see cref="Period"/> based on the specified string representation.
		/// </summary>
		/// <remarks>
		/// Supports 'standard' string representation.
		/// </remarks>
		/// <example>
		/// 1min => Minute1
		/// 2mins => Minute2
		/// 5mins => Minute5
		/// 10mins => Minute10
		/// 30mins => Minute30
		/// hourly => Hour1
		/// 2hourly => Hour2
		/// daily => Day1
		/// weekly => Week1
		/// monthly => Month1
		/// quarterly => Month3
		/// yearly => Year1
		/// </example>
		/// <param name="value">Period</param>
		public static Period Parse(string value)
		{
			// Null and any unrecognised text give Empty rather than throwing; matching ignores
			// case.
			if (value == null)
				return Period.Empty;

			switch (value.ToLower())
			{
				case "1min": return Period.Minute1;
				case "2mins": return Period.Minute2;
				case "5mins": return Period.Minute5;
				case "10mins": return Period.Minute10;
				case "15mins": return Period.Minute15;
				case "30mins": return Period.Minute30;
				case "hourly": return Period.Hour1;
				case "2hourly": return Period.Hour2;
				case "daily": return Period.Day1;
				case "weekly": return Period.Week1;
				case "monthly": return Period.Month1;
				case "quarterly": return Period.Month3;
				case "yearly": return Period.Year1;
				case "1 minute": return Period.Minute1;
				case "2 minutes": return Period.Minute2;
				case "5 minutes": return Period.Minute5;
				case "10 minutes": return Period.Minute10;
				case "15 minutes": return Period.Minute15;
				case "30 minutes": return Period.Minute30;
				case "2 hours": return Period.Hour2;
				default: return Period.Empty;
			}
		}

		/// <summary>
		/// Returns the ASP.NET date-picker representation for this period.
		/// </summary>
		public static string DatePickerFormat(Period period)
		{
			// Day periods and longer need only the date, so no pattern is returned for them.
			if (period >= Period.Day1)
				return "";

			// Hourly periods show minutes as a fixed "00", and only sub-minute periods show
			// seconds.
			string minutes = (period < Period.Hour1) ? "mm" : "00";
			string seconds = (period < Period.Minute1) ? ":ss" : "";

			return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:" + minutes + seconds;
		}

		/// <summary>
		/// Returns true if the smaller period divides evenly into the larger period.
		/// </summary>
		/// <param name="smaller">The smaller period.</param>
		/// <param name="larger">The larger period.</param>
		/// <example>
		/// One minute and two minutes divide evenly.
		/// Two minutes and one minute do not.
		/// Two minutes and two minutes do.
		/// </example>
		public static bool DividesEvenly(Period smaller, Period larger)
		{
			if (smaller == larger)
				return true;

			// Works on raw seconds, so month and year periods are compared by their enum values,
			// not by calendar length.
			int smallerSeconds = (int)smaller;
			int largerSeconds = (int)larger;

			if (smallerSeconds > largerSeconds)
				return false;

			// e.g. Minute5 (300) into Hour1 (3600) leaves no remainder, so it divides evenly.
			return (largerSeconds % smallerSeconds == 0);
		}

		#endregion

		/// <summary>
		/// The daily period, as the charts compare against it (030 ChartControl).
		/// </summary>
		public const Period OneDay = Period.Day1;
	}
}
