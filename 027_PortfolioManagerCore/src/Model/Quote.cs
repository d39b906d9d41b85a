/*
 * Builds a daily price quote for a symbol at a time point. It first looks in
 * BullStoreHelper.quoteDataDict under the yyyyMMdd day key, and only when that lookup yields
 * nothing queries the Hist_Daily table at Settings.BullStoreDSN. The dictionary path copies every
 * field, including the movement values. The database path takes the latest row on or before the
 * date and derives Movement and MovementPercent from the close of the row before it.
 */
using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using BelbeNix.Common;

namespace PortfolioManager.Core.Model
{	
	[Serializable]	
    public class Quote
    {

		public DateTime Date;
		public string Symbol;
		public decimal Open;
		public decimal High;
		public decimal Low;
		public decimal Close;
		public decimal Volume;
		public decimal Value;
		public decimal Trades;
		public decimal Movement;
		public decimal MovementPercent;


		/// <summary>
		/// Returns null when the dictionary has no entry for the symbol and day. Each numeric entry
		/// is unboxed with a (decimal) cast, so it must hold a boxed decimal for the cast to
		/// succeed.
		/// </summary>
		private static Quote getQuoteFromQuoteDict(string symbol, DateTime timePoint)
		{
			Quote quote = null;

			var dayData = BullStoreHelper.getDataFromDict(
				BullStoreHelper.quoteDataDict,
				symbol,
				timePoint.ToString("yyyyMMdd"));
			if (dayData != null)
			{
				quote = new Quote();
				quote.Date = DButils.getDateTime(dayData["date"], "yyyyMMdd");
				quote.Symbol = dayData["symbol"].ToString();
				quote.Open = (decimal)dayData["open"];
				quote.High = (decimal)dayData["high"];
				quote.Low = (decimal)dayData["low"];
				quote.Close = (decimal)dayData["close"];
				quote.Value = (decimal)dayData["value"];
				quote.Volume = (decimal)dayData["volume"];
				quote.Movement = (decimal)dayData["movement"];
				quote.MovementPercent = (decimal)dayData["movementPercent"];
				quote.Trades = (decimal)dayData["trades"];

				
			}

			return quote;

		}
        public static Quote GetQuote(string symbol, DateTime timePoint)
        {
			var quoteFomQuoteDict = getQuoteFromQuoteDict(symbol, timePoint); ;
			if (quoteFomQuoteDict != null)
				return quoteFomQuoteDict;

            Quote quote = null;
			// The database is queried only for symbols that BullStoreHelper.SymbolExists accepts;
			// for any other symbol the result is null.
			if (BullStoreHelper.SymbolExists(symbol))
			{
				using (SQLiteConnection cnn = new SQLiteConnection(Settings.BullStoreDSN))
				{
					cnn.Open();

					// DESC with Limit 2 returns the quote day first and the previous stored row
					// second. For example, a close of 10.50 after 10.00 gives a Movement of 0.50
					// and a MovementPercent of 5.
					using (SQLiteCommand cmd = new SQLiteCommand(
						@"SELECT * FROM Hist_Daily WHERE Symbol = @Symbol AND Date <= @Date ORDER BY Date DESC Limit 2;",
						cnn))
					{
						cmd.Parameters.AddWithValue("@Symbol", symbol);
						cmd.Parameters.AddWithValue("@Date", timePoint);

						using (var rdr = cmd.ExecuteReader())
						{	
							if (rdr.Read())
							{
								quote = new Quote();
								quote.Date = rdr.GetDateTime(rdr.GetOrdinal("Date"));
								quote.Symbol = rdr.GetString(rdr.GetOrdinal("Symbol"));
								quote.Open = rdr.GetDecimal(rdr.GetOrdinal("Open"));
								quote.High = rdr.GetDecimal(rdr.GetOrdinal("High"));
								quote.Low = rdr.GetDecimal(rdr.GetOrdinal("Low"));
								quote.Close = rdr.GetDecimal(rdr.GetOrdinal("Close"));
								quote.Volume = rdr.GetDecimal(rdr.GetOrdinal("Volume"));
								quote.Value = rdr.GetDecimal(rdr.GetOrdinal("Value"));
								quote.Trades = rdr.GetDecimal(rdr.GetOrdinal("Trades"));								
							}

							// With only one row, Movement and MovementPercent stay 0. With no
							// rows, both reads fail and null is returned. A previous close of 0
							// leaves MovementPercent at 0 instead of dividing.
							if (rdr.Read())
							{
								decimal prevClose = rdr.GetDecimal(rdr.GetOrdinal("Close"));
								quote.Movement = quote.Close - prevClose;
								if (prevClose != 0)
									quote.MovementPercent = (quote.Movement * 100) / prevClose;
							}
						}
					}
				}
			}
            return quote;
        }
    }
}
