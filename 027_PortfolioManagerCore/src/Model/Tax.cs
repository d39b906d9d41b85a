using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Data.SQLite;

namespace PortfolioManager.Core.Model
{
	/// <summary>
	/// This class encapsulates tax and is used various places in PortfolioManager
	/// </summary>
	[Serializable()]
	public class Tax
	{
		#region Private Variables
		private string symbol;
		private TRANSACTION_TYPE type;
		private TRANSACTION_POSITION position;
		private DateTime entryDate;
		private DateTime exitDate;
		private int daysHeld;
		private int exitQuantity;
		private decimal entryValue;
		private decimal exitValue;
		private decimal profit;
		private decimal ret;
		private decimal annualRet;
		private int monthsHeld;
		private decimal brokerage;
		private decimal gst;
		#endregion

		#region Public Properties
		public string Symbol { get => symbol; set => symbol = value; }
		public TRANSACTION_TYPE Type { get => type; set => type = value; }
		public TRANSACTION_POSITION Position { get => position; set => position = value; }
		public DateTime EntryDate { get => entryDate; set => entryDate = value; }
		public DateTime ExitDate { get => exitDate; set => exitDate = value; }
		public int DaysHeld { get => daysHeld; set => daysHeld = value; }
		public int ExitQuantity { get => exitQuantity; set => exitQuantity = value; }
		public decimal EntryValue { get => entryValue; set => entryValue = value; }
		public decimal ExitValue { get => exitValue; set => exitValue = value; }
		public decimal Profit { get => profit; set => profit = value; }
		public decimal Return { get => ret; set => ret = value; }
		public decimal AnnualReturn { get => annualRet; set => annualRet = value; }
		public int MonthsHeld { get => monthsHeld; set => monthsHeld = value; }
		public decimal Gst { get => gst; set => gst = value; }
		public decimal Brokerage { get => brokerage; set => brokerage = value; }

		/// <summary>
		/// The taxable amount the investor has made based on the tax rules.
		/// </summary>
		/// <returns>
		/// In 1999, the Australian Treasury Government of the day introduced a tax break for investors who have held shares for more than 12 months. The investor now gets to keep 50% of the profit made earlier. The 50% rule applies if the investor has held the shares for more than 12 months, and where it has been held from before 30 September 1999. In late 1999, the Australian Federal Government legislated that if an investor has bought (and sold) shares after 01-10-1999, then regardless of the holding period (greater or less than 12 months) the tax break applies.
		/// </returns>
		public decimal TaxableAmount
		{
			get
			{
				// Zero and negative profit are both untaxed, so a break-even position returns 0
				// here even though TaxRule reports it under the later rules.
				if (profit <= 0)
					return 0;

				// Exactly 12 months does not qualify; only 13 or more months held reach the
				// discount checks below.
				if (monthsHeld <= 12)
					return profit;

				// A holding entered on or before 30 Sep 1999 and exited after it gets half the
				// profit, e.g. profit 1000 over 14 months gives 500.
				if ((entryDate.Date <= DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture)) && (exitDate.Date > DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture)))
				{
					return 0.5m * profit;
				}
				else if (entryDate.Date > DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture))
				{
					// Any entry after 30 Sep 1999 held over 12 months also gets half, so only
					// positions both entered and exited on or before the cutoff fall through to
					// full profit.
					return 0.5m * profit;
				}

				return profit;
			}		
		}

		/// <summary>
		/// The taxation rule applied to this investment depending on the input parameters (profit, months held, entry and exit date).
		/// </summary>
		public string TaxRule
		{
			get
			{
				// Only a strictly negative profit is a loss; zero profit goes on to the month
				// checks, so the branches here must stay in step with TaxableAmount apart from
				// that edge.
				if (profit < 0)
					return "Made a Loss";
				else if (monthsHeld <= 12)
					return "12 Month Rule";
				else if ((entryDate.Date <= DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture)) && (exitDate.Date > DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture)))
				{
					return "50% Rule";
				}
				else if (entryDate.Date > DateTime.ParseExact("1999/09/30", "yyyy/MM/dd", CultureInfo.InvariantCulture))
				{
					return "50% Rule";
				}
				else
				{
					return "Other";
				}
			}
		}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Gets tax report based on the input parameters and returns a collection of Tax.
		/// </summary>
		/// <param name="portfolioid">The portfolio id</param>
		/// <param name="startDateTime">The start date time</param>
		/// <param name="endDateTime">The end date time</param>
		/// <returns>
		/// A collection of Tax
		/// </returns>
		public static Collection<Tax> GetTaxReport(int portfolioid, DateTime startDateTime, DateTime endDateTime)
		{
			// Both ends of the range are inclusive on Exit_Date, and the sort keeps each symbol's
			// rows grouped by transaction and position type.
			string sql = string.Format("SELECT * FROM P_Tax_Report_Vw WHERE Portfolio_ID = @portfolio_id AND Exit_Date >= @startDate AND Exit_Date <= @endDate ORDER BY Symbol, Transaction_Type_ID, Position_Type_ID", portfolioid);
			Collection<Tax> list = new Collection<Tax>();

			// The connection, command and reader are disposed on exit, even if a read throws
			// partway through.
			using (var dbCon = new SQLiteConnection(Settings.PortfolioDSN))
			{
				dbCon.Open();

				using (var dbCmd = new SQLiteCommand(sql, dbCon))
				{
					dbCmd.Parameters.AddWithValue("@portfolio_id", portfolioid);
					dbCmd.Parameters.AddWithValue("@startDate", startDateTime);
					dbCmd.Parameters.AddWithValue("@endDate", endDateTime);

					using (var reader = dbCmd.ExecuteReader())
					{
						while (reader.Read())
						{
							Tax tax = new Tax();
							// Each typed getter throws if its column is NULL in the view, so every
							// listed column must be non-null for a row to load.
							tax.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
							tax.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
							tax.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
							tax.EntryDate = reader.GetDateTime(reader.GetOrdinal("Entry_Date"));
							tax.ExitDate = reader.GetDateTime(reader.GetOrdinal("Exit_Date"));
							tax.DaysHeld = reader.GetInt32(reader.GetOrdinal("Days_Held"));
							tax.ExitQuantity = reader.GetInt32(reader.GetOrdinal("Exit_Quantity"));
							tax.EntryValue = reader.GetDecimal(reader.GetOrdinal("Entry_Value"));
							tax.ExitValue = reader.GetDecimal(reader.GetOrdinal("Exit_Value"));
							tax.Profit = reader.GetDecimal(reader.GetOrdinal("Profit"));
							tax.Return = reader.GetDecimal(reader.GetOrdinal("Return"));
							tax.AnnualReturn = reader.GetDecimal(reader.GetOrdinal("Annual_Return"));
							tax.MonthsHeld = reader.GetInt32(reader.GetOrdinal("Months_Held"));
							tax.Brokerage = reader.GetDecimal(reader.GetOrdinal("Brokerage"));
							tax.Gst = reader.GetDecimal(reader.GetOrdinal("GST"));

							list.Add(tax);
						}
					}
				}
			}

			// An empty collection is returned when no exits fall in the range.
			return list;
		}
		#endregion
	}
}
