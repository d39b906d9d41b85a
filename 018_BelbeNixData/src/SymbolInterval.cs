using System;

namespace BelbeNix.Data
{
	/// <summary>
	/// An aggregating <i>bar chart</i> of a symbol over a fixed date and time range.
	/// </summary>
	/// <remarks>
	/// A SymbolInterval is a standard <see cref="Interval"/> (i.e. open, close, high, low, volume and value) that is associated with a specific symbol (or ASX security code).
	/// </remarks>
	[Serializable]
	public class SymbolInterval : Interval
	{
		/// <summary>
		/// An ASX stock code.
		/// </summary>
		public string Symbol;

		/// <summary>
		/// Initializes a new SymbolInterval.
		/// </summary>
		public SymbolInterval() : base()
		{
			// A default instance has no symbol until one is assigned.
			Symbol		= null;
		}

		/// <summary>
		/// Initializes a new SymbolInterval.
		/// </summary>
		/// <param name="interval">An interval to copy.</param>
		public SymbolInterval(SymbolInterval interval) : base(interval)
		{
			// Copy constructor; the symbol string is shared.
			Symbol		= interval.Symbol;
		}

		/// <summary>
		/// Initializes a new SymbolInterval.
		/// </summary>
		/// <param name="symbol">A symbol to associate with interval.</param>
		/// <param name="interval">An interval to 'decorate' with the specified symbol (does not copy)</param>
		public SymbolInterval(string symbol, Interval interval) : base(interval)
		{
			Symbol		= symbol;
		}

		/// <summary>
		/// Initializes a new SymbolInterval.
		/// </summary>
		public SymbolInterval(string symbol, DateTime startTime, DateTime endTime, decimal open, decimal high, decimal low, decimal close, ulong volume, decimal value, uint trades, uint openInterest) : base(startTime, endTime, open, high, low, close, volume, value, trades, openInterest)
		{
			Symbol		= symbol;
		}

		/// <summary>
		/// Returns a string similar to the following &lt;i&gt;INTCBA,10:30:00AM,5.060,407760&lt;/i&gt;
		/// </summary>
		/// <returns>A string similar to the following &lt;i&gt;INTCBA,10:30:00AM,5.060,407760&lt;/i&gt;</returns>
		public override string ToString()
		{
			// Uses current-culture formats: general date and time, close to three decimals, and
			// volume with group separators.
			return string.Format("{0},{1:g},{2:N3},{3:N0}", Symbol, StartTime, Close, Volume);
		}

		/// <inheritdoc />
		public override object Clone()
		{
			// Goes through the copy constructor so the clone stays a SymbolInterval.
			return new SymbolInterval(this);
		}
	}
}
