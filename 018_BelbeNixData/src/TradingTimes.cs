using System;
using System.Collections;

namespace BelbeNix.Data
{
	/// <summary>
	/// Provides various methods to navigate the boundries of a market or security's trading times.
	/// </summary>
	/// <remarks>
	/// Use a concrete instance of TradingTimes to clamp a price series effectively.
	/// </remarks>
	[Serializable]
	public abstract class TradingTimes : ICloneable
	{
        /// <inheritdoc/>
        public abstract object Clone();

		/// <summary>
		/// Returns true if the given date and time is a valid trading time (for the specified periodicity)
		/// </summary>
		/// <param name="value">Date and time value to check.</param>
		/// <param name="period">Periodicity of element.</param>
		/// <returns>True if value is a valid trading time (for the specified periodicity), false otherwise.</returns>
		public abstract bool IsTradingTime(DateTime value, Period period);

		/// <summary>
		/// Returns true represents if the value is valid trading day.
		/// </summary>
		/// <param name="value">Date and time value to check.</param>
		public abstract bool IsTradingDay(DateTime value);

		/// <summary>
		/// Returns the next tick for the specified time and periodicity.
		/// </summary>
		/// <param name="value">Date and time value to check against.</param>
		/// <param name="period">Periodicity of element.</param>
		public abstract DateTime NextTick(DateTime value, Period period);

		/// <summary>
		/// Returns the tick at or before the specified time for the specified periodicity.
		/// </summary>
		/// <param name="value">Date and time value to check against.</param>
		/// <param name="period">Periodicity of element.</param>
		public abstract DateTime Floor(DateTime value, Period period);

		/// <summary>
		/// Returns the previous tick for the specified time and periodicity.
		/// In contrast to <see cref="Floor"/> where it will remain at the current time
		/// if the supplied date/time falls on a matching period, this method will always
		/// return the tick before the specified date/time.
		/// </summary>
		/// <param name="value">Date and time value to check against.</param>
		/// <param name="period">Periodicity of element.</param>
		public virtual DateTime PrevTick(DateTime value, Period period)
		{
			// Steps back one whole period, then falls back to Floor when that lands outside
			// trading hours.
			DateTime tick = PeriodInfo.AddPeriod(value, period, -1);

			// if we're outside trading hours, get the 'floor' and return
			if (!IsTradingTime(tick, period))
				return Floor(tick, period); // return the close
			else
				return tick;
		}

		/// <summary>
		/// Adds or substracts (depending on the sign of ticks) the specified number of ticks from the date.
		/// </summary>
		/// <param name="value">Date and time value to add to.</param>
		/// <param name="ticks">Number of ticks (bars) to add the date.</param>
		/// <param name="period">Periodicity of element.</param>
		public virtual DateTime AddTicks(DateTime value, int ticks, Period period)
		{
			// Rounds down first so that the stepping starts from the start of a period.
			DateTime result = PeriodInfo.RoundDown(value, period);

			if (ticks == 0)
				return result;			   

			// For weekly and longer periods, plain calendar arithmetic is used and trading days
			// are not checked.
			if (period >= Period.Week1)
				return PeriodInfo.AddPeriod(result, period, ticks);			   

			// One NextTick or PrevTick call per tick, so the cost grows with the number of ticks.
			if (ticks > 0)
				for (int i = 0; i < ticks; i++)
					result = NextTick(result, period);

			else
				for (int i = 0; i < -ticks; i++)
					result = PrevTick(result, period);

			return result;
		}

		/// <summary>
		/// Returns the number of ticks (bars) between the specified dates.
		/// </summary>
		/// <param name="first">Date and time value to compare.</param>
		/// <param name="second">Date and time value to compare.</param>
		/// <param name="period">Periodicity of element.</param>
		/// <returns>The number of ticks (bars) between first and second date and time.</returns>
		/// <example>
		/// DateTime result1 = StockTradingTimes.Default.TicksBetween( new DateTime(2004, 8, 31, 17, 0, 0), new DateTime(2004, 9, 1, 10, 0, 0), Period.Day1 ) -&gt; 1 /&gt;
		/// DateTime result2 = StockTradingTimes.Default.TicksBetween( new DateTime(2004, 9, 1, 10, 0, 0), new DateTime(2004, 8, 31, 17, 0, 0), Period.Day1 ) -&gt; -1 /&gt;
		/// DateTime result3 = StockTradingTimes.Default.TicksBetween( new DateTime(2004, 9, 1, 10, 0, 0), new DateTime(2004, 9, 1, 17, 0, 0), Period.Day1 ) -&gt; 0 /&gt;
		/// </example>
		public virtual int TicksBetween(DateTime first, DateTime second, Period period)
		{
			if (first == second)
				return 0; // trivial

			// Rounding both first makes times within the same bar count as zero apart.
			DateTime f = PeriodInfo.RoundDown(first,  period);
			DateTime s = PeriodInfo.RoundDown(second, period);

			if (f == s)
				return 0;

			int ticks = 0;

			// The loop ends once f reaches or passes s, so a partial gap still counts as a whole
			// tick.
			if (f < s)
				while (f < s)
				{
					f = NextTick(f, period);
					ticks++;
				}
			else
				while (f > s)
				{
					// move the later date so we end up with positive quantity
					s = NextTick(s, period);
					// Counting backwards gives a negative result when first is later than second.
					ticks--;
				}

			return ticks;
		}

		/// <summary>
		/// Returns the 'next' tick for the specified time and periodicity if the value is not a trading time.
		/// Unlike <see cref="Floor"/> the azimuth of the supplied value is taken into account where the returned
		/// tick is expected to be &gt;= the supplied value.
		/// </summary>
		/// <param name="value">The date and time value to check against.</param>
		/// <param name="period">The periodicity of elements.</param>
		public virtual DateTime Ceiling(DateTime value, Period period)
		{
			DateTime floor = Floor(value, period);
			// Values already on a tick are returned unchanged.
			if (value == floor)
				return value;
			return NextTick(floor, period);
		}

		internal IList GetSimplePadding(decimal prevClose, DateTime startTime, DateTime endTime, Period period)
		{
			DateTime dt = startTime;

			ArrayList list = new ArrayList();

			// One bar per tick from startTime up to but not including endTime, each filled with
			// the previous close.
			for (; dt < endTime; dt = NextTick(dt, period))
			{
				Interval I = new Interval(dt, PeriodInfo.AddPeriod(dt, period), prevClose);
				list.Add(I);
			}

			return list;
		}
	}
}
