/*
 * Values each portfolio holding at a date and at six earlier lookbacks, and reports the change
 * since each lookback. GetMarketValuations first passes every holding's symbol and the date to
 * BullStoreHelper.getPerformanceFromApi. It then builds one valuation per transaction from the
 * price dictionary returned by BullStoreHelper.GetValuationPrices. The movement properties
 * subtract each stored lookback value from the current value.
 */
namespace PortfolioManager.Core.Model {
	using System;
	using System.Collections.ObjectModel;
	using System.Data.SQLite;

	[Serializable]
	public class MarketValuation {
		public string Symbol;
		public TRANSACTION_TYPE Type;
		public TRANSACTION_POSITION Position;
		public decimal Quantity;
		public decimal LastPrice;
		public decimal MarketValueOneDayBehind;
		public decimal MarketValueOneWeekBehind;
		public decimal MarketValueFourWeekBehind;
		public decimal MarketValueThreeMonthsBehind;
		public decimal MarketValueOneYearBehind;
		public decimal MarketValueThreeYearsBehind;

		/// <summary>
		/// Quantity times the current price. Example: 100 shares at 2.10 gives 210.
		/// </summary>
		public decimal MarketValue {
			get { return LastPrice*Quantity; }
		}

		/// <summary>
		/// A lookback value left at zero, as happens when its price key is absent, gives a movement
		/// of 0 rather than the full current value. Example: 210 now against 200 a day earlier
		/// gives 10.
		/// </summary>
		public decimal MarketValueMovementOneDayBehind {
			get {
				if (MarketValueOneDayBehind == decimal.Zero)
					return decimal.Zero;
				return (MarketValue - MarketValueOneDayBehind);
			}
		}

		public decimal MarketValueMovementOneWeekBehind {
			get {
				if (MarketValueOneWeekBehind == decimal.Zero)
					return decimal.Zero;
				return (MarketValue - MarketValueOneWeekBehind);
			}
		}

		public decimal MarketValueMovementFourWeeksBehind {
			get {
				if (MarketValueFourWeekBehind == decimal.Zero)
					return decimal.Zero;
				return (MarketValue - MarketValueFourWeekBehind);
			}
		}

		public decimal MarketValueMovementThreeMonthsBehind {
			get {
				if (MarketValueThreeMonthsBehind == decimal.Zero)
					return decimal.Zero;
				return (MarketValue - MarketValueThreeMonthsBehind);
			}
		}

		public decimal MarketValueMovementOneYearBehind {
			get {
				if (MarketValueOneYearBehind == decimal.Zero) {
					return decimal.Zero;
				}
				return (MarketValue - MarketValueOneYearBehind);
			}
		}

		public decimal MarketValueMovementThreeYearsBehind {
			get {
				if (MarketValueThreeYearsBehind == decimal.Zero)
					return decimal.Zero;
				return (MarketValue - MarketValueThreeYearsBehind);
			}
		}

		/// <summary>
		/// Returns null when the price dictionary lacks the current-price key "0_d". The lookbacks
		/// nest, so each is read only if every shorter one was found. For example, a missing "1_w"
		/// leaves the 1_w, 4_w, 3_m, 1_y and 3_y values at zero even if their prices exist.
		/// </summary>
		public static MarketValuation GetMarketValuation(String symbol, TRANSACTION_TYPE type, TRANSACTION_POSITION position, int quantity, DateTime timePoint) {
			MarketValuation avr = null;
			var r = BullStoreHelper.GetValuationPrices(symbol, timePoint);
			var key = "0_d";

			if (r.ContainsKey(key)) {
				avr = new MarketValuation();
				avr.Symbol = symbol;
				avr.Type = type;
				avr.Position = position;
				avr.Quantity = quantity;
				avr.LastPrice = r[key];

				key = "1_d";
				if (r.ContainsKey(key)) {
					avr.MarketValueOneDayBehind = quantity*r[key];

					key = "1_w";
					if (r.ContainsKey(key)) {
						avr.MarketValueOneWeekBehind = quantity*r[key];

						key = "4_w";
						if (r.ContainsKey(key)) {
							avr.MarketValueFourWeekBehind = quantity*r[key];

							key = "3_m";
							if (r.ContainsKey(key)) {
								avr.MarketValueThreeMonthsBehind = quantity*r[key];

								key = "1_y";
								if (r.ContainsKey(key)) {
									avr.MarketValueOneYearBehind = quantity*r[key];

									key = "3_y";
									if (r.ContainsKey(key)) {
										avr.MarketValueThreeYearsBehind = quantity*r[key];
									}
								}
							}
						}
					}
				}
			}

			return avr;
		}

		/// <summary>
		/// Joins the symbols with commas in transaction order, without spaces and keeping repeats.
		/// An empty collection gives an empty string.
		/// </summary>
		public static String getAllSymbols(Collection<Transaction> transactions) {
			String symbols = "";
			foreach (var transaction in transactions) {
				if (symbols.Length > 0) {
					symbols += ",";
				}

				symbols += transaction.Symbol;
			}
			return symbols;
		}

		public static Collection<MarketValuation> GetMarketValuations(int portfolioid, DateTime timePoint) {
			var list = new Collection<MarketValuation>();

			var transactions = Transaction.RetriveAllTransactions(portfolioid, timePoint);
			// The date is passed as an eight-digit yyyyMMdd string, for example 20240131 for 31
			// January 2024.
			BullStoreHelper.getPerformanceFromApi(getAllSymbols(transactions), timePoint.ToString("yyyyMMdd"));

			foreach(var transaction in transactions) {
				// Quantity.Value throws if a transaction has no quantity. A transaction whose
				// symbol has no current price is skipped.
				var avr = GetMarketValuation(transaction.Symbol, transaction.Type, transaction.Position, transaction.Quantity.Value, timePoint);
				if(avr!=null) {
					list.Add(avr);
				}
			}

			return list;
		}
	}
}
