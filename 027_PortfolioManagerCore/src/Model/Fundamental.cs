/*
 * Loads per-symbol price and company data from the market store as of a date, and derives
 * valuation ratios from it. GetFundamental takes the latest daily close on or before the date,
 * joined to the security's details. GetFundamentals repeats that lookup for each symbol the
 * portfolio holds at that date. For a delisted holding it adds a bare marker instead of querying.
 */
namespace PortfolioManager.Core.Model {
	using System;
	using System.Collections.ObjectModel;
	using System.Data.SQLite;

	[Serializable]
	public class Fundamental {
		public string Symbol;
		public decimal LastPrice;
		public decimal EarningPerShare;
		public bool IsDelisted;
		public decimal DivPerShare;
		public DateTime DivPayDate;
		public DateTime ExDate;

		/// <summary>
		/// Returns 0 when earnings per share is zero instead of dividing by zero; negative earnings
		/// give a negative ratio. Example: price 10 and EPS 0.5 give 20.
		/// </summary>
		public decimal PERatio {
			get {
				var ratio = 0.0m;
				if (EarningPerShare != decimal.Zero) {
					ratio = LastPrice / EarningPerShare;
				}

				return ratio;
			}
		}

		/// <summary>
		/// Gives a percentage, or 0 when the price is not positive. Example: dividend 0.5 on price
		/// 10 gives 5.
		/// </summary>
		public decimal DivYieldPercent {
			get {
				var yield = 0.0m;
				if (LastPrice > decimal.Zero) {
					yield = (DivPerShare * 100) / LastPrice;
				}

				return yield;
			}
		}

		public decimal TotalClassIssue;

		public decimal MarketCap {
			get {
				return this.LastPrice*this.TotalClassIssue;
			}
		}

		public static Fundamental GetFundamental(String symbol, DateTime timePoint) {
			Fundamental f = null;

			using(var sqlite = new SQLiteConnection(PortfolioManager.Core.Settings.BullStoreDSN)) {
				sqlite.Open();
				// The LEFT JOIN keeps the price row even when the symbol has no Securities entry;
				// the s.* columns then come back NULL and the checks below leave their fields at
				// defaults.
				using(var command = new SQLiteCommand(@"SELECT h.Symbol as [H_Symbol], h.[Close], s.* FROM Hist_Daily h LEFT JOIN Securities s ON s.Symbol = h.Symbol WHERE h.Symbol = @Symbol and Date <= @Date order by date desc Limit 1;", sqlite)) {
					command.Parameters.AddWithValue("@Symbol", symbol);
					command.Parameters.AddWithValue("@Date", timePoint);
					using(var dataReader = command.ExecuteReader()) {
						if(dataReader.Read()) {
							var g = -1;

							f = new Fundamental();
							f.Symbol = dataReader.GetString(dataReader.GetOrdinal("H_Symbol"));
							f.LastPrice = dataReader.GetDecimal(dataReader.GetOrdinal("Close"));

							// Each optional column is copied only when not NULL, so absent values
							// stay 0 or DateTime.MinValue.
							g = dataReader.GetOrdinal("Total_Class_Issue");
							if(!dataReader.IsDBNull(g)) {
								f.TotalClassIssue = dataReader.GetDecimal(g);
							}

							g = dataReader.GetOrdinal("Dividend_Payable_Date");
							if(!dataReader.IsDBNull(g)) {
								f.DivPayDate = dataReader.GetDateTime(g);
							}

							g = dataReader.GetOrdinal("Dividend_Rate_Per_Share");
							if(!dataReader.IsDBNull(g)) {
								f.DivPerShare = dataReader.GetDecimal(g);
							}

							g = dataReader.GetOrdinal("Earnings_Rate_Per_Share");
							if(!dataReader.IsDBNull(g)) {
								f.EarningPerShare = dataReader.GetDecimal(g);
							}

							g = dataReader.GetOrdinal("Ex_Date");
							if (!dataReader.IsDBNull(g)) {
								f.ExDate = dataReader.GetDateTime(g);
							}
						}
					}
				}
			}
			return f;
		}

		public static Collection<Fundamental> GetFundamentals(int portfolioid, DateTime timePoint) {
			var list = new Collection<Fundamental>();
			var ps = Transaction.GetPortfolioSymbolList(portfolioid, timePoint);
				
			foreach (var p in ps) {
				Fundamental f;

				// A delisted holding gets only Symbol and the flag, so its price, ratios and
				// market cap are all zero.
				if (p.IsDelisted) {
					f = new Fundamental();
					f.Symbol = p.Symbol;
					f.IsDelisted = true;
				}
				else {
					f = GetFundamental(p.Symbol, timePoint);
				}

				// A symbol with no close on or before timePoint yields null and is left out.
				if (f != null) {
					list.Add(f);
				}
			}
			return list;
		}
	}
}
