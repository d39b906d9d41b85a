using System;

namespace BelbeNix.Data
{
	/// <summary>
	/// Provides tick sensitive methods to navigate the boundries of a market's/stock trading times.
	/// </summary>
    /// <remarks>
    /// For example, if the market trades from 10:00 to 16:00, Adding one Period1.Day to 10:00 results in 10:00 the next day.
    /// </remarks>
	[Serializable]
    public class StockTradingTimes : TradingTimes
	{
		/// <summary>
		/// The default <see cref="StockTradingTimes"/> for an equities market (e.g. ASX) where trading is from 10:00am to 4:00pm.
		/// </summary>
		public static readonly StockTradingTimes Default = new StockTradingTimes(new TimeSpan(10,0,0), new TimeSpan(16,0,0), null, false);

		private TimeSpan	marketOpen;
		private TimeSpan	marketClose;
		private DateTime[]	holidays;
		private bool		allowWeekends;

        /// <summary>
        /// Initializes a new intance of the <see cref="StockTradingTimes"/> with the specified times.
        /// </summary>
		public StockTradingTimes
			(
			TimeSpan marketOpen,
			TimeSpan marketClose,
			DateTime[] holidays,
			bool allowWeekends
			)
        {
			this.marketOpen		= marketOpen;
			this.marketClose	= marketClose;
			this.holidays		= holidays;
			this.allowWeekends	= allowWeekends;

			// Checked after the fields are set; equal times would leave no trading window.
			if (marketOpen == marketClose)
				throw new ArgumentException("Market open and market close can not be the same");
        }

        /// <summary>
        /// The market open time.
        /// </summary>
		public TimeSpan MarketOpen
		{
			get { return marketOpen; }
		}

        /// <summary>
        /// The market close time.
        /// </summary>
		public TimeSpan MarketClose
		{
			get { return marketClose; }
		}

        /// <summary>
        /// Occures when trading is allowed on weekends in this market.
        /// </summary>
		public bool AllowWeekends
		{
			get { return allowWeekends; }
		}

		/// <summary>
		/// Applies a floor function to the specified date based on the current market details and the specified periodicity.
		/// </summary>
		/// <param name="value">Date and time to floor.</param>
		/// <param name="period">Periodicity.</param>
		/// <remarks>
		/// At present, this method is unimplemented.
		/// </remarks>
		public override DateTime Floor(DateTime value, Period period)
		{
			// Returns the value unchanged, so Ceiling also returns its input and PrevTick takes
			// its fallback as is.
			return value;
		}

		/// <summary>
		/// Returns true if the specified date falls on a valid day of trading.
		/// </summary>
		/// <param name="value">Date and time to check.</param>
		/// <param name="period">Periodicity of element.</param>
		public override bool IsTradingTime(DateTime value, Period period)
		{
			TimeSpan time = value.TimeOfDay;

			// The open time is included and the close time excluded, so a bar starting at close is
			// not trading.
			if (time < marketOpen || time >= marketClose)
				return false;

			return IsTradingDay(value);
		} 

		/// <summary>
		/// Returns true if the specified date falls on a valid day of trading.
		/// </summary>
		/// <param name="value">Date and time to check.</param>
		public override bool IsTradingDay(DateTime value)
		{
			// Weekends (unless allowed) and listed holidays are non-trading days.
			if (!allowWeekends)
			{
				DayOfWeek day = value.DayOfWeek;

				if (day == DayOfWeek.Saturday || day == DayOfWeek.Sunday)
					return false;
			}

			if (holidays != null)
				foreach (DateTime holiday in holidays)
					if (holiday.Date == value.Date)
						return false;

			return true;
		}

		/// <summary>
		/// Returns the next day of trading relative to the specified date.
		/// </summary>
		/// <param name="value">Date and time to check.</param>
		/// <param name="period">Periodicity of element.</param>
		public override DateTime NextTick(DateTime value, Period period)
		{
			DateTime nextDt = PeriodInfo.AddPeriod(value, period);

			// Times at or past close roll to the next day's open, e.g. 15:30 plus one hour becomes
			// 10:00 the next day.
			if (nextDt.TimeOfDay >= marketClose)
			{
				nextDt = nextDt.Date + marketOpen;
				// A day is added only when close is later than open; for sessions that span
				// midnight the open on the same date is used.
				if (marketClose > marketOpen)
					nextDt = nextDt.AddDays(1);
			}

			// time portion will not change, so only bother checking for a change in the next date
			if (nextDt.Date > value.Date)
				while (!IsTradingDay(nextDt))
					nextDt = nextDt.AddDays(1);

			return nextDt;
		}

        /// <inheritdoc/>
        public override object Clone()
		{
			// MemberwiseClone shares the holiday array, so it is copied to keep the two instances
			// apart.
			var clone = (StockTradingTimes)MemberwiseClone();
			if (holidays != null) {
				clone.holidays = new DateTime[holidays.Length];
				holidays.CopyTo(clone.holidays, 0);
			}
            return clone;
		}
    }
}
