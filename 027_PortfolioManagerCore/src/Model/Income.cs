/*
 * Reads and writes dividend income records tied to transactions in the portfolio database. Writes
 * go to the P_Incomes table. Reads come from the P_Incomes_Vw view, which also supplies the
 * symbol, transaction type and position. Each method opens and disposes its own connection, so
 * calls share no state.
 */
namespace PortfolioManager.Core.Model {
	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Data.SQLite;
	using BelbeNix.Data;

	public class Income {
		public int Id;
		public DateTime Date;
		public decimal Amount;
		public int TransactionId;
		public string Symbol;
		public TRANSACTION_POSITION Position;
		public TRANSACTION_TYPE Type;

		/// <summary>
		/// Inserts a row whose Income_ID is passed as NULL, then fills the returned object using
		/// the ID reported by BullStoreHelper.getLatestID for P_Incomes. Symbol, Type and Position
		/// stay at their defaults in the returned object. Read the income back with GetIncome to
		/// get them.
		/// </summary>
		public static Income CreateIncome(int transactionId, DateTime paymentDate, decimal? paymentAmount) {
			Income i = null;

			using(var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				using(var command = new SQLiteCommand(@"
INSERT INTO P_Incomes (Income_ID,Transaction_ID, Payment_Date, Dividend_Amount)
VALUES(NULL,@transaction_id, @payment_date, @payment_amount);
", sqlite)) {
					var parameters = new SQLiteParameter[] {
						new SQLiteParameter("@transaction_id", transactionId),
						new SQLiteParameter("@payment_date", paymentDate),
						new SQLiteParameter("@payment_amount", paymentAmount),
						new SQLiteParameter("@Id", SqlDbType.Int),
					};

					foreach(var parameter in parameters) {
						command.Parameters.Add(parameter);
					}

					command.ExecuteNonQuery();

					var id = BullStoreHelper.getLatestID("P_Incomes", "Income_ID");
					i = new Income();
					i.Id = id;
					i.TransactionId = transactionId;
					i.Date = paymentDate;
					// If paymentAmount is null, .Value throws InvalidOperationException here,
					// after the insert has already run.
					i.Amount = paymentAmount.Value;
				}
				sqlite.Close();
			}
			return i;
		}

		/// <summary>
		/// Overwrites only the date and amount of the row matching income.Id, leaving its
		/// transaction link unchanged. If no row has that ID, no rows change and no error is
		/// raised.
		/// </summary>
		public static void UpdateIncome(Income income) {
			using(var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				using (var command = new SQLiteCommand(@"
UPDATE P_Incomes SET
		Payment_Date = @payment_date,
		Dividend_Amount = @payment_amount
	WHERE Income_ID = @income_id;
", sqlite)) {
					var parameters = new SQLiteParameter[] {
						new SQLiteParameter("@income_id", income.Id),
						new SQLiteParameter("@payment_date", income.Date),
						new SQLiteParameter("@payment_amount", income.Amount),
					};

					foreach (var parameter in parameters) {
						command.Parameters.Add(parameter);
					}

					command.ExecuteNonQuery();

				}
			}

		}

		/// <summary>
		/// Returns null when the view has no row with this ID.
		/// </summary>
		public static Income GetIncome(int incomeId) {
			Income i = null;
			
			using(var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				using(var command = new SQLiteCommand(@"SELECT * FROM P_Incomes_Vw WHERE Income_ID = @income_id;", sqlite)) {
					command.Parameters.AddWithValue("@income_id",incomeId);

					var reader = command.ExecuteReader();
					
					if(reader.Read()) {
						i = new Income();
						i.Id = reader.GetInt32(reader.GetOrdinal("Income_ID"));
						i.Date = reader.GetDateTime(reader.GetOrdinal("Payment_Date"));
						i.Amount = reader.GetDecimal(reader.GetOrdinal("Dividend_Amount"));
						i.TransactionId = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
						i.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
						i.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
						i.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
					}
				}
			}

			return i;
		}

		/// <summary>
		/// Returns an empty collection when the transaction has no incomes.
		/// </summary>
		public static Collection<Income> GetAllIncomesByTransactionId(int transactionId) {
			var list = new Collection<Income>();

			using(var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				// All three query methods map view columns to fields the same way. A NULL in
				// Symbol or any numeric column makes the typed getter throw.
				using(var command = new SQLiteCommand(@"SELECT * FROM P_Incomes_Vw WHERE Transaction_ID = @transaction_id;", sqlite)) {
					command.Parameters.AddWithValue("@transaction_id", transactionId);

					using (var reader = command.ExecuteReader()) {
						while (reader.Read()) {
							var i = new Income();
							i.Id = reader.GetInt32(reader.GetOrdinal("Income_ID"));
							i.Date = reader.GetDateTime(reader.GetOrdinal("Payment_Date"));
							i.Amount = reader.GetDecimal(reader.GetOrdinal("Dividend_Amount"));
							i.TransactionId = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
							i.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
							i.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
							i.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
							list.Add(i);
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Both date bounds are inclusive; only the given portfolio's incomes are returned.
		/// </summary>
		public static Collection<Income> GetAllIncomes(int portfolioid, DateTime startDate, DateTime stopDate) {
			String statement = "SELECT * FROM P_Incomes_Vw WHERE Payment_Date >= @startDate AND Payment_Date <= @stopDate AND Portfolio_ID = @portfolio_id";
			var list = new Collection<Income>();

			using (var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				using (var command = new SQLiteCommand(String.Format(statement,portfolioid), sqlite)) {
					command.Parameters.AddWithValue("@startDate",startDate);
					command.Parameters.AddWithValue("@stopDate",stopDate);
					command.Parameters.AddWithValue("@portfolio_id", portfolioid);

					using (var reader = command.ExecuteReader()) {
						// Rows come back in whatever order the view yields; no ORDER BY is
						// applied.
						while (reader.Read()) {
							var i = new Income();

							i.Id = reader.GetInt32(reader.GetOrdinal("Income_ID"));
							i.Date = reader.GetDateTime(reader.GetOrdinal("Payment_Date"));
							i.Amount = reader.GetDecimal(reader.GetOrdinal("Dividend_Amount"));
							i.TransactionId = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
							i.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
							i.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
							i.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
							list.Add(i);
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Deleting an ID that does not exist affects no rows and raises no error.
		/// </summary>
		public static void DeleteIncome(int incomeId) {
			using(var sqlite = new SQLiteConnection(Settings.PortfolioDSN)) {
				sqlite.Open();

				using(var command = new SQLiteCommand(@"DELETE FROM P_Incomes WHERE Income_ID = @income_id;", sqlite)) {
					var parameters = new SQLiteParameter[] {
						new SQLiteParameter("@income_id", incomeId),
					};

					foreach(var parameter in parameters) {
						command.Parameters.Add(parameter);
					}

					command.ExecuteNonQuery();
				}
			}
		}
	}
}
