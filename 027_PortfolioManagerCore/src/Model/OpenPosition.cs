/*
 * Represents one open holding read from the P_Open_Positions_Vw view and derives valuation and tax
 * figures from it. GetOpenPositions fills every field except LastPrice from the reader, so a
 * caller must assign LastPrice before MarketValue and the properties built on it give values. The
 * derived properties chain together: MarketValue feeds Profit, and Profit feeds Return,
 * TaxiableLiability and TaxRule. IsDelisted is set per row from whether the symbol appears in the
 * latest security list.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace PortfolioManager.Core.Model
{
    [Serializable]
    public class OpenPosition
    {
		private string symbol;
		private TRANSACTION_TYPE type;
		private TRANSACTION_POSITION position;
		private DateTime entryDate;
		private int? daysHeld;
		private int? quantity;
		private decimal? holdingCost;
		private decimal? lastPrice;
		private int? monthsHeld;
		private bool isDelisted = false;

		public bool IsDelisted
		{
			get { return isDelisted; }
			set { isDelisted = value; }
		}

		public string Symbol
		{
			get { return symbol; }
			set { symbol = value; }
		}

		public TRANSACTION_TYPE Type
		{
			get { return type; }
			set { type = value; }
		}

		public TRANSACTION_POSITION Position
		{
			get { return position; }
			set { position = value; }
		}

		public DateTime EntryDate
		{
			get { return entryDate; }
			set { entryDate = value; }
		}

		public int? DaysHeld
		{
			get { return daysHeld; }
			set { daysHeld = value; }
		}

		public int? Quantity
		{
			get { return quantity; }
			set { quantity = value; }
		}

		public decimal? HoldingCost
		{
			get { return holdingCost; }
			set { holdingCost = value; }
		}

		public decimal? LastPrice
		{
			get { return lastPrice; }
			set { lastPrice = value; }
		}
		/// <summary>
		/// Null when either quantity or price is missing; for example, 100 units at 2.50 give 250.
		/// </summary>
		public decimal? MarketValue
		{
			get
			{
				if (quantity == null || lastPrice == null)
					return null;
		
				return quantity * lastPrice;
			}
		}

		/// <summary>
		/// With a market value of 250 and a holding cost of 200 this gives 50; a missing value or
		/// cost gives null.
		/// </summary>
		public decimal? Profit
		{
			get
			{
				if (MarketValue == null || holdingCost == null)
					return null;

				return MarketValue - holdingCost;
			}
		}

		/// <summary>
		/// Percentage return: a profit of 50 on a cost of 200 gives 50*100/200 = 25. A zero cost
		/// returns null instead of dividing, and a null cost or profit carries null through the
		/// lifted arithmetic.
		/// </summary>
		public decimal? Return
		{
			get
			{
				if (HoldingCost == 0)
					return null;

				return (Profit * 100) / HoldingCost;
			}
		}

		/// <summary>
		/// Raises market value over cost to the power daysHeld/365, subtracts 1 and scales by 100:
		/// 250/200 = 1.25 with 730 days gives 1.25^2 = 1.5625, so 56.25. Market value, holding cost
		/// and daysHeld must all be non-null because .Value is read. Math.Pow works in double, so
		/// the result has double precision.
		/// </summary>
		public decimal? AnnualReturn
		{
			get
			{
				int totalDays = 365;
				int minusTerm = 1;
				var v1 = MarketValue / holdingCost;
				var v2 = daysHeld / (decimal)totalDays;
				
				v1 = (decimal)Math.Pow((double)v1.Value, (double)v2.Value);
				decimal multiplier = 100;
				v2 = v1 - ((decimal)minusTerm);
				return multiplier * v2;

			}
		}
		public int? MonthsHeld
		{
			get { return monthsHeld; }
			set { monthsHeld = value; }
		}
		/// <summary>
		/// A profit of zero or less owes 0. Up to 12 months held owes the full profit; otherwise
		/// half is owed, so a profit of 50 held 18 months gives 25. A null MonthsHeld fails the
		/// &lt;= test and falls to the half rate.
		/// </summary>
		public decimal? TaxiableLiability
		{
			get
			{
				if (Profit <= 0)
					return 0;
				else if (MonthsHeld <= 12)
					return Profit;
				else
				{
					decimal multiplier = 0.50m;
					return Profit * multiplier;
				}
			}
		}

		/// <summary>
		/// Uses the same branches as TaxiableLiability, but a zero profit is not below 0, so it is
		/// labelled by the month rule here while the liability is still 0.
		/// </summary>
		public string TaxRule
		{
			get
			{

				if (Profit == null)
				{
					return "-";
				}
				else if (Profit < 0)
				{
					return "Made a Loss";
				}
				else if (MonthsHeld <= 12)
				{
					return "12 Month Rule";
				}
				else
				{
					return "50%";
				}
			}
		}
		/// <summary>
		/// Rows come sorted by symbol, then transaction type, then position type, and each row
		/// becomes one OpenPosition.
		/// </summary>
		public static Collection<OpenPosition> GetOpenPositions(int portfolioid)
        {

            string sql = @"SELECT * FROM P_Open_Positions_Vw 
                                WHERE Portfolio_ID = @portfolio_id
                                ORDER BY Symbol, Transaction_Type_ID, Position_Type_ID";
            Collection<OpenPosition> oc = new Collection<OpenPosition>();
            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                cnn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(sql, cnn))
                {
                    cmd.Parameters.AddWithValue("@portfolio_id", portfolioid);

					using (var rdr = cmd.ExecuteReader())
					{	
						while (rdr.Read())
						{
							OpenPosition openPosition = new OpenPosition();
							openPosition.Symbol = rdr.GetString(rdr.GetOrdinal("Symbol"));
							openPosition.Type = (TRANSACTION_TYPE)rdr.GetInt32(rdr.GetOrdinal("Transaction_Type_ID"));
							openPosition.Position = (TRANSACTION_POSITION)rdr.GetInt32(rdr.GetOrdinal("Position_Type_ID"));
							openPosition.EntryDate = rdr.GetDateTime(rdr.GetOrdinal("Entry_Date"));
							// Days_Held and Months_Held go through BullStoreHelper.getInt instead
							// of GetInt32, which the other numeric columns use directly.
							openPosition.DaysHeld = BullStoreHelper.getInt(rdr[rdr.GetOrdinal("Days_Held")]);
							openPosition.Quantity = rdr.GetInt32(rdr.GetOrdinal("Quantity"));
							openPosition.HoldingCost = rdr.GetDecimal(rdr.GetOrdinal("Holding_Cost"));
							openPosition.MonthsHeld = BullStoreHelper.getInt(rdr[rdr.GetOrdinal("Months_Held")]);
							// The position is flagged as delisted when its symbol is absent from
							// the latest security list; this check runs once for each row read.
							openPosition.IsDelisted = !BullStoreHelper.SymbolExistsInTheLastestSecurityList
								(openPosition.Symbol);
							oc.Add(openPosition);
						}
					}
				}
            }

            return oc;

        }

    }
}
