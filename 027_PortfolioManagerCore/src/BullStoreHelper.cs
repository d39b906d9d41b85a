/*
 * Looks up share prices and portfolio transaction data for a portfolio manager. Closing prices
 * come from the SQLite history store (Settings.BullStoreDSN), and transaction activity rows come
 * from the portfolio database (Settings.PortfolioDSN). Quotes and multi-period performance prices
 * fetched from a web API are cached in two static nested dictionaries keyed by date ("yyyyMMdd"),
 * then symbol, then field. getQuotesFromApi and getPerformanceFromApi fill these caches for a
 * date; GetPrice and GetValuationPrices read them and fall back to the Hist_Daily table when
 * nothing is cached. The caches are shared process-wide and are cleared entirely once they hold
 * more than 150 dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using System.Data.SQLite;
using PortfolioManager.Core.Model;
using BelbeNix.Common;

namespace PortfolioManager.Core
{
	public static class BullStoreHelper
	{
		/// <summary>
		/// Comma-separated period keys. They are sent to the performance API as the timeRange
		/// parameter, used as keys in the performance cache, and returned as keys by
		/// GetValuationPrices.
		/// </summary>
		public const string TimeRanges = "0_d,1_d,1_w,4_w,3_m,1_y,3_y";

		/// <summary>
		/// Returns the closing price per TimeRanges key as of timePoint. The cache is read first:
		/// if it holds any of the keys for that date and symbol, only those cached keys are
		/// returned, even if some periods are missing. Otherwise every period is read from
		/// Hist_Daily, and a period with no earlier data simply has no key.
		/// </summary>
		public static Dictionary<string,decimal> GetValuationPrices(string symbol, DateTime timePoint)
		{
			var ret = new Dictionary<string, decimal>();

            var dataDict = getDataFromDict(performanceDataDict, symbol, timePoint.ToString("yyyyMMdd"));
            if (dataDict != null)
            {
                foreach (var key in TimeRanges.Split(','))
                {
                    if (dataDict.ContainsKey(key))
                    {
                        // Cached values are whatever the performance API supplied as price, stored
                        // as object, so they are converted here.
                        ret[key] = Utils.getDecimal(dataDict[key]);
                    }
                }
                // An empty result means the cached entry had none of the period keys, so the
                // database is queried instead.
                if (ret.Count > 0)
                {
                    return ret;
                }
            }
            
            // Each UNION arm takes the latest trading day on or before timePoint shifted by its
            // offset. For example, with @DATE 2020-03-10, the '1_w' arm keeps rows dated up to
            // 2020-03-03 and returns the newest one, so a holiday or weekend rolls back to the
            // previous trading day.
            var sql = @"
                SELECT Date(@DATE,'0 day') as DELTA_DT,'0_d' as name,  [Close] as Close, [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= @DATE ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-1 day')  as DELTA_DT,'1_d' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-1 day') ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-7 day')  as DELTA_DT,'1_w' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-7 day')  ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-28 day')  as DELTA_DT,'1_m' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-28 day') ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-3 month')  as DELTA_DT,'3_m' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-3 month') ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-1 year')  as DELTA_DT,'1_y' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-1 year') ORDER BY [DATE] DESC LIMIT 1)
                UNION
                SELECT Date(@DATE,'-3 year')  as DELTA_DT,'3_y' as name, [Close], [Date] FROM Hist_Daily WHERE [Symbol] = @SYMBOL AND [Date] IN (SELECT  [Date] FROM Hist_Daily a WHERE Symbol = @SYMBOL AND Date <= Date(@DATE,'-3 year') ORDER BY [DATE] DESC LIMIT 1)
                ORDER BY DELTA_DT DESC
            ";

            using (SQLiteConnection conn = new SQLiteConnection(Settings.BullStoreDSN))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                {
                    command.Parameters.AddWithValue("@SYMBOL", symbol);
                    // Sent as text; SQLite's Date() with a modifier keeps only the date part for
                    // the shifted arms, while the '0_d' arm compares against this full timestamp
                    // string.
                    command.Parameters.AddWithValue("@DATE", timePoint.ToString("yyyy-MM-dd HH:mm:ss"));
                    using (SQLiteDataReader r = command.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            DateTime delta_dt = r.GetDateTime(r.GetOrdinal("DELTA_DT"));
                            var name = r["name"].ToString();
                            decimal close = r.GetDecimal(r.GetOrdinal("Close"));
                            // Names come from the SQL labels; its 28-day row, labelled '1_m',
                            // is the TimeRanges key "4_w" that callers look for.
                            ret[name == "1_m" ? "4_w" : name] = close;
                        }
                    }
                }
            }
            return ret;
		}

		/// <summary>
		/// Returns the largest value in idColumn of tableName in the portfolio database, or 0 when
		/// the table is empty or the value is not an integer. Table and column names cannot be
		/// bound as parameters, so they are formatted into the SQL text.
		/// </summary>
		public static int getLatestID(string tableName, string idColumn)
		{
			int id = 0;
			string sql = @"
SELECT {1} FROM {0}
ORDER By {1} DESC
LIMIT 1
";
			sql = string.Format(sql, tableName, idColumn);
			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							id = getInt(r[0]);
						}
					}
				}
				conn.Close();
				conn.Dispose();
			}
			return id;
		}

		/// <summary>
		/// Computes the signed cash amount of a trade: gross value is quantity × price ×
		/// multiplier, and fees, GST and other expenses are added when cash goes out (entering
		/// long, exiting short) and subtracted when cash comes in. Example: entering long 100 at
		/// 2.50, multiplier 1, fees 10, gst 1, other 0 gives 250 + 11 = 261; exiting that same long
		/// gives 250 − 11 = 239. Any position type other than Long or Short returns 0.
		/// </summary>
		public static decimal getTotalCost(int activityType, int positionType, int quantity, decimal price, int sharesMultiplier,
											decimal fees, decimal gst, decimal otherExpenses)
		{
			if (activityType == (int)TRANSACTION_ACTIVITY.EXIT)
			{
				if (positionType == (int)TRANSACTION_POSITION.Long)
				{
					return (quantity * price * sharesMultiplier) - fees - gst - otherExpenses;
				}
				else if (positionType == (int)TRANSACTION_POSITION.Short)
				{
					return (quantity * price * sharesMultiplier) + fees + gst + otherExpenses;
				}
			}
			else
			{
				if (positionType == (int)TRANSACTION_POSITION.Long)
				{
					return (quantity * price * sharesMultiplier) + fees + gst + otherExpenses;
				}
				else if (positionType == (int)TRANSACTION_POSITION.Short)
				{
					return (quantity * price * sharesMultiplier) - fees - gst - otherExpenses;
				}
			}
			return 0;
		}

		/// <summary>
		/// Reads the parent entry and parent exit record ids of one activity row. Both outputs stay
		/// null when the row is missing or the column is NULL, because a DBNull value converts to
		/// an empty string.
		/// </summary>
		public static void getTransActRecordIds(int recordId, out int? parentRecordId, out int? parentExitRecordId)
		{
			string sql = @"
SELECT Parent_Record_ID,Parent_Exit_Record_ID
FROM P_Transaction_Activities
WHERE Record_ID = @record_id;
";
			parentExitRecordId = null;
			parentRecordId = null;
			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					var ps = new SQLiteParameter[]
					{
						new SQLiteParameter("@record_id", recordId)
					};
					foreach (var p in ps)
					{
						cmd.Parameters.Add(p);
					}
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							if (r["Parent_Record_ID"].ToString().Length > 0)
							{
								parentRecordId = getInt(r["Parent_Record_ID"]);
							}
							if (r["Parent_Exit_Record_ID"].ToString().Length > 0)
							{
								parentExitRecordId = getInt(r["Parent_Exit_Record_ID"]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Next parcel number for a transaction: the highest existing parcel number plus one, or 1
		/// when the transaction has no activities yet because coalesce turns the NULL max into 0.
		/// Example: parcels 1, 2 and 3 exist, so the result is 4.
		/// </summary>
		public static int getNewParcelNumber(int transactionId)
		{
			int parcelNumber = 1;
			string sql = @"
SELECT  coalesce(max(parcel_number),0)+1
		FROM P_Transaction_Activities
		WHERE Transaction_ID = @transaction_id;
";

			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					var ps = new SQLiteParameter[]
					{
						new SQLiteParameter("@transaction_id", transactionId)
					};
					foreach (var p in ps)
					{
						cmd.Parameters.Add(p);
					}
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							parcelNumber = getInt(r[0]);
						}
					}
				}
			}
			return parcelNumber;
		}

		/// <summary>
		/// Loads one activity from the view into a new TransactionActivity; when no row matches,
		/// the object is returned with default field values.
		/// </summary>
		public static TransactionActivity getTransactionActivity(int recordId)
		{
			TransactionActivity ret = new TransactionActivity();
			string sql = @"
SELECT Quantity, Activity_Type_ID, Position_Type_ID,
			Price, Shares_Multiplier, Transaction_ID, 
			Parcel_Number, Activity_Date, Statement_Number,
			Srn, Hin, Expiry_Date,Fees,
			Gst, Other_Expenses
		FROM P_Transaction_Activities_Vw
		WHERE Record_ID = @recordId;
";
			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					var ps = new SQLiteParameter[]
					{
						new SQLiteParameter("@recordId", recordId)
					};
					foreach (var p in ps)
					{
						cmd.Parameters.Add(p);
					}
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							ret.Quantity = getInt(r["Quantity"]);
							ret.ActivityType = (TRANSACTION_ACTIVITY)getInt(r["Activity_Type_ID"]);
							ret.Position = (TRANSACTION_POSITION)getInt(r["Position_Type_ID"]);
							ret.Price = getDecimal(r["Price"]);
							ret.SharesMultiplier = getInt(r["Shares_Multiplier"]);
							ret.Transaction_ID = getInt(r["Transaction_ID"]);
							ret.ParcelNumber = getInt(r["Parcel_Number"]);
							ret.ActivityDate = r.GetDateTime(r.GetOrdinal("Activity_Date"));
							ret.StatementNumber = r["Statement_Number"].ToString();
							ret.Srn = r["Srn"].ToString();
							ret.Hin = r["Hin"].ToString();
							ret.ExpiryDate = r.GetDateTime(r.GetOrdinal("Expiry_Date")); 
							// getNullableDecimal keeps NULL cost columns as null instead of 0.
							ret.Fees = getNullableDecimal(r["Fees"]);
							ret.Gst = getNullableDecimal(r["Gst"]);
							ret.OtherExpenses = getNullableDecimal(r["Other_Expenses"]);
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the combined quantity and costs of an activity row and its parent row (joined
		/// via Parent_Record_ID). This is used when deleting the row so the parent can absorb them
		/// again. Quantity defaults to 0 and costs to null when no row matches. In SQLite, adding
		/// NULL yields NULL, so a cost is null if either row lacks it.
		/// </summary>
		public static void getValuesForDeleteTransactionActivity(int condition, int recordId,
										out int? quantity, out decimal? fees, out decimal? gst, out decimal? otherExpense)
		{
			quantity = 0;
			fees = gst = otherExpense = null;
			var sql = @"
Select  a.Quantity + b.Quantity as quantity,
	 a.Fees + b.Fees as fees,
	 a.GST + b.GST as GST,
	 a.Other_Expenses + b.Other_Expenses as Other_Expenses
FROM P_Transaction_Activities a
INNER JOIN
(
	SELECT * FROM P_Transaction_Activities
	WHERE Record_ID =@record_id
) b
ON a.Record_ID =b.Parent_Record_ID
WHERE b.Record_ID = @record_id;
";
			//In second Case Update Values for Closing Parcel
			if (condition == TRANSACTION_ACTIVITIES_TYPE.FirstEnter)
			{
				// For FirstEnter, recordId names an exit record: rows whose Parent_Exit_Record_ID
				// points to it are found, and each is combined with its own parent; only the first
				// result row is read.
				sql = @"
Select  a.Quantity + b.Quantity as quantity,
	 a.Fees + b.Fees as fees,
	 a.GST + b.GST as GST,
	 a.Other_Expenses + b.Other_Expenses as Other_Expenses
FROM P_Transaction_Activities a
INNER JOIN
(
	SELECT inner_a.Record_ID as Exit_Record_ID, inner_b.*
	FROM P_Transaction_Activities inner_a 
	INNER JOIN P_Transaction_Activities inner_b
	ON inner_a.Record_ID = inner_b.Parent_Exit_Record_ID
	WHERE inner_a.Record_ID = @record_id
) b
ON a.Record_ID = b.Parent_Record_ID
WHERE b.Exit_Record_ID = @record_id;
";
			}
			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					var ps = new SQLiteParameter[]
					{
						new SQLiteParameter("@record_id", recordId)
					};
					foreach (var p in ps)
					{
						cmd.Parameters.Add(p);
					}
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							quantity = getInt(r["quantity"]);
							fees = getNullableDecimal(r["fees"]);
							gst = getNullableDecimal(r["GST"]);
							otherExpense = getNullableDecimal(r["Other_Expenses"]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the comma-separated subset of symbols that still need fetching for date. When
		/// the date is not cached at all, the input is returned unchanged. Example: with ABC and
		/// DEF.X both cached for a past date the result is empty; for today before 17:00 it is
		/// "ABC", because symbols without a dot are refetched until that hour.
		/// </summary>
		static string getMissingSymbol(Dictionary<string, Dictionary<string, Dictionary<string, object>>> dict, string symbols, string date)
        {
			var ret = "";
			if (dict.ContainsKey(date))
			{
				// A date on or after today counts as today; from 17:00 local time it no longer
				// does, so cached symbols without a dot stop being refetched.
				var isToday = DButils.getDateTime(date,"yyyyMMdd") >= DateTime.Today;
				if (isToday)
				{
					if (DateTime.Now.Hour >= 17)
					{
						isToday = false;
					}
				}
				var perfDict = dict[date];
				foreach (var symbol in symbols.Split(','))
				{
					if (!perfDict.ContainsKey(symbol) || (isToday && symbol.IndexOf(".")==-1))
					{
						if (ret.Length > 0)
						{
							ret += ",";
						}
						ret += symbol;
					}
				}
				return ret;
			}
			return symbols;
		}

        /// <summary>
        /// Merges one API performance item into the cache for date, copying the price of each
        /// TimeRanges period into the symbol's entry and overwriting earlier values.
        /// </summary>
        private static void addPerformanceDict(dynamic performance, string date)
        {
			var datePerfDict = getDateDict_DataDict(performanceDataDict, date); //make sure this date is in the performanceDict
			var symbol = (string)performance["symbol"];

			var timeRanges = TimeRanges.Split(',');
			var addToPerfDict = false;
			Dictionary<string, object> perfDict;
			if (datePerfDict.ContainsKey(symbol))
			{
				perfDict = datePerfDict[symbol];
			}
			else
			{
				perfDict = new Dictionary<string, object>();
				addToPerfDict = true;
			}

			foreach (var tr in timeRanges)
			{
				// Reading a period the item lacks throws on the dynamic object; the empty catch
				// skips that period so the others are still stored.
				try
				{
					var trDict = performance[tr];
					if (perfDict.ContainsKey(tr))
					{
						perfDict[tr] = trDict.price;
					}
					else
					{
						perfDict.Add(tr, trDict.price);
					}
				}
				catch { }
			}

			if (addToPerfDict)
			{
				// A newly seen symbol is cached only if at least one period was found, so an empty
				// entry never hides it from getMissingSymbol.
				if (perfDict.Count > 0)
				{
					datePerfDict.Add(symbol, perfDict);
				}
			}
		}
		/// <summary>
		/// Stores one API quote under date and symbol, with all numeric fields converted to decimal
		/// so later casts such as (decimal)dict["close"] succeed.
		/// </summary>
		private static void add_quoteDataDict(dynamic quote, string date)
        {
			var quoteDict = getDateDict_DataDict(quoteDataDict, date); //make sure this date is in the quoteDataDict
			var symbol = (string)quote["symbol"];
			var quoteDate = (string)quote["date"];
			decimal open = getDecimal(quote["open"]);
			decimal high = getDecimal(quote["high"]);
			decimal low = getDecimal(quote["low"]);
			decimal close = getDecimal(quote["close"]);
			decimal volume = getDecimal(quote["volume"]);
			decimal movement = getDecimal(quote["movement"]);
			decimal movementPercent = getDecimal(quote["movementPercent"]);
			decimal value = getDecimal(quote["value"]);
			decimal trades = getDecimal(quote["trades"]);
			if (quoteDict.ContainsKey(symbol))
			{
				var symQuoteDict = quoteDict[symbol];
				// When the entry already exists, the "date" field keeps the value it was created
				// with and is not rewritten here.
				symQuoteDict["symbol"] = symbol;
				symQuoteDict["open"] = open;
				symQuoteDict["high"] = high;
				symQuoteDict["low"] = low;
				symQuoteDict["close"] = close;
				symQuoteDict["volume"] = volume;
				symQuoteDict["movement"] = movement;
				symQuoteDict["movementPercent"] = movementPercent;
				symQuoteDict["value"] = value;
				symQuoteDict["trades"] = trades;
			}
			else
			{
				var symQuoteDict = new Dictionary<string, object>();
				symQuoteDict.Add("symbol", symbol);
				symQuoteDict.Add("date", quoteDate);
				symQuoteDict.Add("open", open);
				symQuoteDict.Add("high", high);
				symQuoteDict.Add("low", low);
				symQuoteDict.Add("close", close);
				symQuoteDict.Add("volume", volume);
				symQuoteDict.Add("movement", movement);
				symQuoteDict.Add("movementPercent", movementPercent);
				symQuoteDict.Add("value", value);
				symQuoteDict.Add("trades", trades);

				quoteDict.Add(symbol, symQuoteDict);
			}
		}
		/// <summary>
		/// Gets the symbol map for date, creating and registering an empty one first if the date is
		/// absent.
		/// </summary>
		private static Dictionary<string, Dictionary<string, object>> getDateDict_DataDict(Dictionary<string, 
						Dictionary<string, Dictionary<string, object>>> dict, string date)
        {
			Dictionary<string,Dictionary<string,object>> dateDict;
			if (dict.ContainsKey(date))
			{
				dateDict = dict[date];
			}
			else
			{
				dateDict = new Dictionary<string, Dictionary<string, object>>();
				dict.Add(date, dateDict);
			}
			return dateDict;
		}
		private static void removeOldDataDict()
        {
			// clear the in-memory caches once they hold more than 150 days
			if (quoteDataDict.Count > 150)
			{
				// Clearing happens just before a fetch, so the newly requested date is repopulated
				// straight after.
				quoteDataDict.Clear();
			}
			if (performanceDataDict.Count > 150)
			{
				performanceDataDict.Clear();
			}
		}
		/// <summary>
		/// Fetches quotes only for symbols not already cached for date and caches each result under
		/// the requested date. Each quote's own trading date is kept inside its entry.
		/// </summary>
		public static void getQuotesFromApi(string symbols, string date)
        {
			Logger.Log("Getting Quotes Data from API for : " + date+" : "+symbols);
			DynamicDataApiClient.AccessWebServices("", "");

			var missingSymbols = getMissingSymbol(quoteDataDict, symbols, date);

			if (missingSymbols.Length > 0)
			{
				removeOldDataDict();

				var apiCallParms = "symbols=" + missingSymbols + "&date=" + date;
				dynamic results = DynamicDataApiClient.RequestDataFromApi("getQuotes",apiCallParms);
				if (results != null)
				{
					foreach (var item in results)
					{
						// cache the results in memory
						add_quoteDataDict(item, date);
					}
				}

			}
		}

		/// <summary>
		/// Same flow as getQuotesFromApi, but for multi-period performance prices across all
		/// TimeRanges.
		/// </summary>
		public static void getPerformanceFromApi(string symbols, string date)
        {
			DynamicDataApiClient.AccessWebServices("", "");

			var missingSymbols = getMissingSymbol(performanceDataDict, symbols, date);

			if (missingSymbols.Length > 0)
			{
				removeOldDataDict();

				var apiCallParms = "symbols=" + missingSymbols + "&timeRange=" + TimeRanges + "&date=" + date;
				dynamic results = DynamicDataApiClient.RequestDataFromApi("getPerformance", apiCallParms);
				if (results != null)
				{
					foreach (var item in results)
					{
						addPerformanceDict(item, date);
					}
				}
			}
		}
        /// <summary>
        /// Returns the cached close for symbol on date, or -1 when not cached. On a hit, date is
        /// replaced by the quote's own trading date.
        /// </summary>
        private static decimal getPriceFromQuoteDict(string symbol, ref DateTime date)
        {
            var ret = -1m;
            var dict = getDataFromDict(quoteDataDict, symbol, date.ToString("yyyyMMdd"));
            if (dict != null)
            {
				date = DButils.getDateTime(dict["date"], "yyyyMMdd");
				return (decimal)dict["close"];
            }	
			return ret;
        }

        /// <summary>
        /// Walks date then symbol in a cache; returns null when either level is missing.
        /// </summary>
        public static Dictionary<string, object> getDataFromDict(Dictionary<string, Dictionary<string, Dictionary<string, object>>> dict, string symbol, string date)
        {
		    var symbolDict = dict.ContainsKey(date) ? dict[date] : null;
            if (symbolDict != null)
            {
                var dataDict = symbolDict.ContainsKey(symbol) ? symbolDict[symbol] : null;
                if (dataDict != null)
                {
                    return dataDict;
                }
               
            }
            return null;
        }

		/// <summary>
		/// Returns the Position_Type_ID of the first activity row for the transaction, or 1 when it
		/// has none.
		/// </summary>
		public static int getPositionId(int transactionId)
		{
			int positionType = 1;
			string sql = @"
SELECT Position_Type_ID
	FROM P_Transaction_Activities_Vw
	WHERE Transaction_ID = @transaction_id;
";

			using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
			{
				conn.Open();
				using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
				{
					var ps = new SQLiteParameter[]
					{
						new SQLiteParameter("@transaction_id", transactionId)
					};
					foreach (var p in ps)
					{
						cmd.Parameters.Add(p);
					}
					using (SQLiteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							positionType = getInt(r[0]);
						}
					}
				}
			}
			return positionType;
		}

		/// <summary>
		/// Returns a close price and moves timePoint to the date the price belongs to. A cached
		/// quote above zero wins; otherwise the latest Hist_Daily close on or before timePoint's
		/// date is used. Example: asking for a Saturday returns Friday's close and sets timePoint
		/// to Friday. Returns null when the symbol has no history or no row that early.
		/// </summary>
		public static decimal? GetPrice(string symbol, ref DateTime timePoint)
		{
            decimal? ret = null;

            // first try and lookup from the cached dictionary
            var price = getPriceFromQuoteDict(symbol, ref timePoint);
            if (price > 0)
            {
                return price;
            }
            else
            {
				if (SymbolExists(symbol))
				{
					// Dropping the time of day makes the whole requested day match.
					timePoint = timePoint.Date;
					using (SQLiteConnection conn = new SQLiteConnection(Settings.BullStoreDSN))
					{
						conn.Open();
						using (SQLiteCommand command = new SQLiteCommand("SELECT [Close], [Date] FROM Hist_Daily a WHERE Symbol = @Symbol AND Date <= @Date ORDER BY Date DESC Limit 1", conn))
						{
							command.Parameters.AddWithValue("@Symbol", symbol);
							command.Parameters.AddWithValue("@Date", timePoint);
							using (SQLiteDataReader r = command.ExecuteReader())
							{
								if (r.Read())
								{
									ret = r.GetDecimal(r.GetOrdinal("Close"));
									timePoint = r.GetDateTime(r.GetOrdinal("Date"));
								}
							}
						}
					}
				}
			}
            return ret;
		}

		/// <summary>
		/// Current close for symbol from the supplied data source, or null when the security is
		/// unknown to it.
		/// </summary>
		public static decimal? GetLastPrice(string symbol, IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
		{
			var security = dataSource.GetSecurity(symbol);
			if (security != null)
			{
				// The Close field is turned into text and parsed back before being passed to the
				// info provider.
				PriceField field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Close));
				return (decimal?)securityInfoProvider.GetPriceFieldInfo(security, field);
			}
			return null;
		}

		/// <summary>
		/// Same as GetLastPrice but asks the provider for the close on a given date.
		/// </summary>
		public static decimal? GetPriceByDate(string symbol, IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider, DateTime date)
		{
			var security = dataSource.GetSecurity(symbol);
			if (security != null)
			{
				PriceField field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Close));
				return (decimal?)securityInfoProvider.GetPriceFieldInfoByDate(security, field, date);
			}
			return null;
		}

		/// <summary>
		/// True when Hist_Daily has at least one row for the symbol.
		/// </summary>
		public static bool SymbolExists(string symbol)
		{
			using (SQLiteConnection conn = new SQLiteConnection(Settings.BullStoreDSN))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand("SELECT Symbol FROM Hist_Daily WHERE Symbol = @Symbol", conn))
				{
					command.Parameters.AddWithValue("@Symbol", symbol);
					using (SQLiteDataReader r = command.ExecuteReader())
					{
						return r.Read();
					}
				}
			}
		}

		/// <summary>
		/// True when the Securities table lists the symbol.
		/// </summary>
		public static bool SymbolExistsInTheLastestSecurityList(string symbol)
		{
			using (SQLiteConnection conn = new SQLiteConnection(Settings.BullStoreDSN))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand("SELECT Symbol FROM Securities WHERE Symbol = @Symbol", conn))
				{
					command.Parameters.AddWithValue("@Symbol", symbol);
					using (SQLiteDataReader r = command.ExecuteReader())
					{
						return r.Read();
					}
				}
			}
		}

		/// <summary>
		/// Asks the API for the time of its latest quote, parsed as "yyyyMMddHHmmss". Returns
		/// DateTime.MinValue when the API gives no result, which callers treat as the signal to
		/// fall back. Also trims the caches first.
		/// </summary>
		public static DateTime getAsOfDateFromApi()
		{
			DynamicDataApiClient.AccessWebServices("", "");

			removeOldDataDict();

			var apiCallParms = "";
			dynamic results = DynamicDataApiClient.RequestDataFromApi("getLastQuoteDateTime", apiCallParms);
			if (results != null)
			{
				DateTime lastQuoteDateTime = DButils.getDateTime(results.lastQuoteDateTime, "yyyyMMddHHmmss");
				Logger.Log(": " + lastQuoteDateTime);
				return lastQuoteDateTime; 
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// As-of date from the API, falling back to the end of the data source's daily range.
		/// </summary>
		public static DateTime GetAsOfDate(IDataSource dataSource)
		{
            var ret = DateTime.MinValue;

            // AS OFF Date from API
            ret = getAsOfDateFromApi();
            if (ret > DateTime.MinValue)
            {
				return ret;
            }

			ret = dataSource.DailyDataRange("").End;

			return ret;
		}

		/// <summary>
		/// Parses any value's text as int; failed parses, including DBNull, give 0.
		/// </summary>
		public static int getInt(object obj)
		{
			int val = 0;
			int.TryParse(obj.ToString(), out val);
			return val;
		}
		/// <summary>
		/// Parses any value's text as decimal; failed parses give 0.
		/// </summary>
		public static decimal getDecimal(object obj)
		{
			decimal val = 0;
			decimal.TryParse(obj.ToString(), out val);
			return val;
		}

		/// <summary>
		/// Like getDecimal, but an unparsable value, such as DBNull's empty text, gives null
		/// instead of 0.
		/// </summary>
		public static decimal? getNullableDecimal(object obj)
		{
			decimal val = 0;
			if (decimal.TryParse(obj.ToString(), out val))
			{
				return val;
			}
			return null;
		}
        
		/// <summary>
		/// As-of date from the API, falling back to the newest date in Hist_Daily.
		/// </summary>
		public static DateTime GetAsOfDate()
		{
			var ret = DateTime.MinValue;

			// AS OFF Date from API
			ret = getAsOfDateFromApi();
			if (ret > DateTime.MinValue)
			{
				return ret;
			}

			Logger.Log("Getting AsOfDate from BullStore");

			using (SQLiteConnection conn = new SQLiteConnection(Settings.BullStoreDSN))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand("SELECT max(Date) as AsOfDate FROM Hist_Daily;", conn))
				{
					using (SQLiteDataReader r = command.ExecuteReader())
					{
						if (r.Read())
						{
							// max(Date) is NULL on an empty table; GetDateTime then throws, and
							// the result stays DateTime.MinValue.
							try
							{
								ret = r.GetDateTime(r.GetOrdinal("AsOfDate"));
							}
							catch
							{
								ret = DateTime.MinValue;
							}
						}
					}
				}
			}

			Logger.Log(": " + ret);
			return ret;
		}

		
		// structures to cache quotes and performance items from the API service
		public static Dictionary<string, Dictionary<string, Dictionary<string, object>>> quoteDataDict = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        /// <summary>
        /// Cache of API performance prices keyed by date ("yyyyMMdd"), then symbol, then TimeRanges
        /// key; filled by addPerformanceDict and read by GetValuationPrices.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, object>>> performanceDataDict = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
    }
}
