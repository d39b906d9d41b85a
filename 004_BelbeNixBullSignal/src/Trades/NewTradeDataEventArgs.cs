using System;
using BelbeNix.Data.ASX;

namespace BelbeNix.BullSignal.Trades
{
	/// <summary>
	/// Event payload carrying a batch of trades; the collection is passed as given, not copied.
	/// </summary>
	public class NewTradeDataEventArgs : EventArgs
	{
		private TradeCollection tradeCollection;

		/// <summary>
		/// Initializes a new instance of the <see cref="NewTradeDataEventArgs"/> class.
		/// </summary>
		/// <param name="tradeCollection">The trade collection.</param>
		public NewTradeDataEventArgs(TradeCollection tradeCollection)
		{
			this.tradeCollection = tradeCollection;
		}

		/// <summary>
		/// Gets the trade collection.
		/// </summary>
		/// <value>The trade collection.</value>
		public TradeCollection TradeCollection
		{
			get { return tradeCollection; }
		}
	}
}
