/*
 * Trade records one transaction with its sequence number, symbol, price, quantity, time and
 * condition codes. A nonzero CancelledTSNumber marks it as cancelled. Trades order by TSNumber
 * through CompareTo and are copied through the copy constructor that Clone uses. TradeCollection
 * wraps SortedArray with members typed to Trade.
 */
using System;

namespace BelbeNix.Data.ASX
{
	/// <summary>
	/// Transaction between buyer and seller.
	/// </summary>
	[Serializable]
	public class Trade : ICloneable, IComparable
	{
		public int TSNumber;
		public string Symbol;
		public decimal Price;
		public int Quantity;
		public DateTime TradeTime;
		public string ConditionCodes;
		public int CancelledTSNumber;

		public Trade(int tsNumber, string symbol, decimal price, int quantity, DateTime tradeTime, string conditionCodes)
		{
			this.TSNumber = tsNumber;
			this.Symbol = symbol;
			this.Price = price;
			this.Quantity = quantity;
			this.TradeTime = tradeTime;
			this.ConditionCodes = conditionCodes;
			// Trades built with this constructor are never cancelled, since IsCancelled tests for
			// a nonzero value.
			this.CancelledTSNumber = 0;
		}

		public Trade(
			int tsNumber,
			string symbol,
			decimal price,
			int quantity,
			DateTime tradeTime,
			string conditionCodes,
			int cancelledTSNumber)
		{
			this.TSNumber = tsNumber;
			this.Symbol = symbol;
			this.Price = price;
			this.Quantity = quantity;
			this.TradeTime = tradeTime;
			this.ConditionCodes = conditionCodes;
			this.CancelledTSNumber = cancelledTSNumber;
		}

		public Trade(Trade trade)
		{
			this.TSNumber = trade.TSNumber;
			this.Symbol = trade.Symbol;
			this.Price = trade.Price;
			this.Quantity = trade.Quantity;
			this.TradeTime = trade.TradeTime;
			this.ConditionCodes = trade.ConditionCodes;
			this.CancelledTSNumber = trade.CancelledTSNumber;
		}

		public decimal Value
		{
			get
			{
				// Quantity times price, e.g. 1000 at 2.35 gives 2350.00.
				return (decimal) Quantity * Price;
			}
		}

		public bool IsCancelled
		{
			get
			{
				return CancelledTSNumber != 0;
			}
		}

		public DateTime TradeDate
		{
			get
			{
				return TradeTime.Date;
			}
		}

		public bool OnMarket
		{
			get
			{
				// The ASX qualifier is needed because the field ConditionCodes would otherwise be
				// found instead of the type.
				return ASX.ConditionCodes.OnMarket(this.ConditionCodes);
			}
		}

		public virtual int CompareTo(object obj) 
		{
			// A null or non-Trade argument throws ArgumentException; trades compare by TSNumber
			// alone, so two trades with the same number compare equal.
			if (!(obj is Trade))
			{
				throw new ArgumentException();
			}
			return TSNumber.CompareTo(((Trade)obj).TSNumber);
		}

		public override string ToString()
		{
			// Arguments are placed out of order so the symbol follows the sequence number, as in
			// "TSN:12 BHP T:... P:2.35 Q:1000 C:0 Cond:...".
			return string.Format("TSN:{0} {2} T:{1} P:{3} Q:{4} C:{5} Cond:{6}", 
				TSNumber, TradeTime, Symbol, Price, Quantity, CancelledTSNumber, ConditionCodes);
		}

		#region ICloneable implementation.

		public virtual object Clone()
		{
			// All fields are value types or strings, so the copy shares no mutable state with the
			// original.
			return new Trade(this);
		}
		#endregion
	}

	/// <summary>
	/// Collection of trades.
	/// </summary>
	public class TradeCollection : BelbeNix.Collections.SortedArray
	{
		public TradeCollection() :base(false)
		{
		}

		public Trade this[int index] 
		{
			get
			{
				return (Trade) base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		public int Add(Trade value)
		{
			return base.Add(value);
		}

		public void AddRange(TradeCollection data)
		{
			base.AddRange(data);
		}

		public void Insert(int index, Trade value)
		{
			base.Insert(index, value);
		}

		public int IndexOf(Trade value)
		{
			return base.IndexOf(value);
		}

		public void Remove(Trade value)
		{
			base.Remove(value);
		}

		public bool Contains (Trade value)
		{
			return base.Contains(value);
		}
	}
}
