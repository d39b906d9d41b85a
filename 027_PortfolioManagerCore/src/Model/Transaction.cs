/*
 * Keeps one security holding of a portfolio in memory and stores and loads it through the SQLite
 * tables P_Transactions and P_Transaction_Activities and the views built on them. The static
 * methods each open their own connection from Settings.PortfolioDSN, run one statement or batch,
 * and close it again, so no connection is shared between calls. CreateTransaction and the Retrive
 * methods are the only places that build instances, and they fill the cost and quantity figures
 * that the read-only totals such as AverageCost and Profit are computed from. LastPrice is never
 * read from the database and has to be set by the caller before MarketValue or Profit can give a
 * value.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using BelbeNix.Common;
using PortfolioManager.Core.Exception;

namespace PortfolioManager.Core.Model
{
    [Serializable]
    public class Transaction
    {
        /// <summary>
        /// Database key of the P_Transactions row; it is zero until the row is created or loaded.
        /// </summary>
        protected int id;
        protected string symbol;
        protected TRANSACTION_TYPE type;
        protected TRANSACTION_POSITION position;
        protected EXCHANGE_TYPE exchage;
        protected DateTime lastModified;
        protected string comment;

        /// <summary>
        /// The cost and quantity figures stay null until CreateTransaction or a Retrive method
        /// fills them, and every derived total below passes that null on.
        /// </summary>
        protected decimal? totalCost = null;
        protected int? quantity = null;
        /// <summary>
        /// TotalEntry and TotalExit are only loaded by RetriveTransaction; RetriveAllTransactions
        /// and CreateTransaction leave them null.
        /// </summary>
        protected int? totalEntry = null;
        protected int? totalExit = null;

        /// <summary>
        /// Not loaded by any method here, so MarketValue and Profit stay null until a caller sets a
        /// price.
        /// </summary>
        protected decimal? lastPrice = null;

        /// <summary>
        /// Private, so instances can only come from the static methods of this class.
        /// </summary>
        private Transaction()
        {

        }

        public int Id
        {
            get { return id; }
            set { id = value; }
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
        public EXCHANGE_TYPE Exchange
        {
            get { return exchage; }
            set { exchage = value; }
        }
        public DateTime LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public int? Quantity
        {
            get { return quantity; }
            // The cost and count setters are private so that only the loading code here can change
            // them, which keeps them matching the stored rows.
            private set { quantity = value; }
        }
        public decimal? TotalCost
        {
            get { return totalCost; }
            private set { totalCost = value; }
        }
        public int? TotalEntry
        {
            get { return totalEntry; }
            private set { totalEntry = value; }
        }
        public int? TotalExit
        {
            get { return totalExit; }
            private set { totalExit = value; }
        }

        public decimal? LastPrice
        {
            get
            {
                return lastPrice;
            }
            set
            {
                lastPrice = value;
            }
        }
        /// <summary>
        /// Lifted decimal multiplication gives null if either the price or the quantity is null;
        /// for example, a price of 2.50 and a quantity of 400 give 1000.00.
        /// </summary>
        public decimal? MarketValue
        {
            get
            {
                return LastPrice * Quantity;
            }
        }

        public decimal? AverageCost
        {
            get
            {
                // A null Quantity compares as false, so both a null and a zero or negative
                // quantity give 0 instead of dividing by zero; for example, a TotalCost of 1000
                // and a Quantity of 400 give 2.5.
                if (Quantity > 0)
                {
                    return TotalCost / Quantity;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal? Profit
        {
            get
            {
                // Null while LastPrice is unset; for example, a MarketValue of 1200 and a
                // TotalCost of 1000 give a profit of 200.
                return MarketValue - TotalCost;
            }
        }

        /// <summary>
        /// Returns each symbol of the portfolio that has at least one activity dated on or before
        /// the given day, in symbol order and without duplicates.
        /// </summary>
        public static Collection<PortfolioSecurity> GetPortfolioSymbolList(int portfolioid, DateTime asOfDate)
        {
            string sql = @"SELECT DISTINCT Symbol FROM P_Transactions PT INNER JOIN P_Transaction_Activities PTA
                                ON PT.Transaction_ID = PTA.Transaction_ID
                                WHERE Portfolio_ID = @portfolio_id AND PTA.Activity_Date <= @as_of_date ORDER BY Symbol";

            Collection<PortfolioSecurity> list = new Collection<PortfolioSecurity>();

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();


                using (SQLiteCommand cmd = new SQLiteCommand(string.Format(sql, portfolioid), conn))
                {
                    cmd.Parameters.AddWithValue("@portfolio_id", portfolioid);
                    // Only the date part is bound, so a time of day on asOfDate has no effect on
                    // which activities match.
                    cmd.Parameters.AddWithValue("@as_of_date", asOfDate.Date);

                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        string symbol = reader.GetString(0);
                        // A symbol is flagged as delisted when the helper does not find it in the
                        // latest security list.
                        bool bDelisted = !BullStoreHelper.SymbolExistsInTheLastestSecurityList(symbol);

                        list.Add(new PortfolioSecurity(symbol, bDelisted));
                    }
                }
            }

            return list;
        }


        #region "Methods for setting claiming and completing transaction result entry"
        /// <summary>
        /// Writes a new holding row and its first activity row in one SQL batch, then returns an
        /// instance that holds the stored header fields and the computed cost and quantity.
        /// </summary>
        public static Transaction CreateTransaction(int protfolio_id, string symbol, TRANSACTION_TYPE type, TRANSACTION_POSITION position,
            EXCHANGE_TYPE exchange, string comment, TRANSACTION_ACTIVITY activityType,
            DateTime? activityDate, DateTime? expiryDate, decimal? price, decimal? marginLending, int? quantity,
            decimal? fees, decimal? gst, decimal? otherExpenses, string statementNumber, string srn, 
            string hin, int? sharesMultiplier, string tradeNote)
        {
            int transactionId = 0;
            decimal totalCost = 0;
            int quantityRecord = 0;
            // The same timestamp is written to both rows and set on the returned object, so they
            // agree.
            DateTime dtCreateTime = DateTime.Now;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                // The batch runs inside BEGIN/COMMIT so the holding row and its first activity are
                // committed together.
                using (SQLiteCommand cmd = new SQLiteCommand(@"
BEGIN TRANSACTION;
	-- Create a transaction record.
	INSERT INTO P_Transactions(Transaction_ID,Portfolio_ID, Symbol, Transaction_Type_ID, Position_Type_ID, Exchange_Type_ID, Last_Modified_Date, Comment)
	VALUES(NULL,@portfolio_id, @symbol, @transaction_type_id, @position_type_id, @exchange_type_id, @last_modified_date, @comment);	
	-- Return @transaction_Id
	INSERT INTO P_Transaction_Activities
	(
		Record_ID,Transaction_ID, Parcel_Number, Activity_Type_ID, Activity_Date, Expiry_Date,
		Price, Margin_Lending, Quantity, Fees, GST, Other_Expenses, Statement_Number,
		SRN, HIN, Shares_Multiplier, Last_Modified_Date, Note
	)
	VALUES
	(
		NULL,(SELECT last_insert_rowid()), @parcel_number, @activity_type_id, @activity_date, @expiry_date,
		@price, @margin_lending, @quantity, @fees, @gst, @other_expenses, @statement_number,
		@srn, @hin, @shares_multiplier, @last_modified_date, @note
	);
COMMIT TRANSACTION;
", conn))
                {
                    // The parcel number of the first activity is fixed at 1; the other nullable
                    // arguments are written to the database as they are.
                    foreach (SQLiteParameter param in new SQLiteParameter[]{
                            new SQLiteParameter("@portfolio_id", protfolio_id), 
                            new SQLiteParameter("@symbol", symbol), 
                            new SQLiteParameter("@transaction_type_id", (int)type), 
                            new SQLiteParameter("@position_type_id", (int)position), 
                            new SQLiteParameter("@exchange_type_id", (int)exchange), 
                            new SQLiteParameter("@comment", comment), 
                            new SQLiteParameter("@last_modified_date", dtCreateTime), 
                            new SQLiteParameter("@activity_type_id", (int)activityType), 
                            new SQLiteParameter("@activity_date", activityDate), 
                            new SQLiteParameter("@expiry_date", expiryDate), 
                            new SQLiteParameter("@price", price),
                            new SQLiteParameter("@margin_lending", marginLending),
                            new SQLiteParameter("@quantity", quantity), 
                            new SQLiteParameter("@fees", fees), 
                            new SQLiteParameter("@gst", gst),
                            new SQLiteParameter("@other_expenses", otherExpenses), 
                            new SQLiteParameter("@statement_number", statementNumber),
                            new SQLiteParameter("@srn", srn),
                            new SQLiteParameter("@hin", hin),
                            new SQLiteParameter("@shares_multiplier", sharesMultiplier),
                            new SQLiteParameter("@parcel_number", 1), 
                            new SQLiteParameter("@note", tradeNote)
                        })
                    {
                        cmd.Parameters.Add(param);

                    }
                    // Every nullable cost input is unwrapped with .Value here, so a null quantity,
                    // price, multiplier, fee, GST or other expense throws
                    // InvalidOperationException. This happens before the rows are written.
                    totalCost = BullStoreHelper.getTotalCost((int)activityType, (int)position, quantity.Value, price.Value, sharesMultiplier.Value, fees.Value, gst.Value, otherExpenses.Value);
                    // Since the line above has already read quantity.Value, quantity is known to
                    // be non-null by this point.
                    quantityRecord = quantity == null ? 0 : quantity.Value;
                    // A constraint error raised by SQLite is turned into UniqueKeyViolation, while
                    // any other SQLite error is rethrown with its original stack.
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException sqleex)
                    {
                        if (sqleex.ResultCode == SQLiteErrorCode.Constraint)
                        {
                            throw new UniqueKeyViolation();
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // The new ID is read back through a helper after the batch has run.
                    transactionId = BullStoreHelper.getLatestID("P_Transactions", "transaction_id");

                }//end of using commandstartatt

            }

            // The position field is set directly instead of through its property, which has the
            // same effect. TotalEntry, TotalExit and LastPrice are left null.
            return new Transaction
            {
                Id = transactionId,
                Symbol = symbol,
                Type = type,
                position = position,
                Exchange = exchange,
                LastModified = dtCreateTime,
                Comment = comment,
                TotalCost = totalCost,
                Quantity = quantityRecord
            };
        }

        /// <summary>
        /// Removes a holding together with all its incomes and activities in one transaction.
        /// </summary>
        public static void DeleteTransaction(int transaction_id)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                // The child rows in P_Incomes and P_Transaction_Activities are deleted before the
                // parent row, so no income or activity row is left pointing to a removed
                // transaction.
                using (SQLiteCommand cmd = new SQLiteCommand(@"
BEGIN TRANSACTION;
	DELETE FROM P_Incomes WHERE Transaction_ID = @transaction_id;
	DELETE FROM P_Transaction_Activities WHERE Transaction_ID = @transaction_id;
	DELETE FROM P_Transactions WHERE Transaction_ID = @transaction_id;
COMMIT TRANSACTION;
", conn))
                {
                    foreach (SQLiteParameter param in new SQLiteParameter[]{
                            new SQLiteParameter("@transaction_id", transaction_id)
                        })
                    {
                        cmd.Parameters.Add(param);

                    }
                    // An ID that matches no rows deletes nothing and raises no error.
                    cmd.ExecuteNonQuery();

                }//end of using commandstartatt

            }
        }

        /// <summary>
        /// Stamps the holding with the current local time, for callers that have changed its
        /// activities without touching the header row.
        /// </summary>
        public static void UpdateModifiedDate(int transactionId)
        {
            DateTime dt = DateTime.Now;
            var lastModifiedDate = (DateTime?)dt;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE P_Transactions SET Last_Modified_Date=@last_mod_date WHERE Transaction_ID=@transaction_id;", conn))
                {
                    cmd.Parameters.AddWithValue("@transaction_id", transactionId);
                    cmd.Parameters.AddWithValue("@last_mod_date", lastModifiedDate);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Overwrites the header columns of the row whose ID matches transaction.Id. The cost and
        /// quantity figures are not written here because they come from the activity rows.
        /// </summary>
        public static void UpdateTransaction(Transaction transaction)
        {
            DateTime dt = DateTime.Now;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(@"
UPDATE P_Transactions
	SET
		Symbol = @symbol,
		Transaction_Type_ID = @transaction_type_id,
		Position_Type_ID = @position_type_id,
		Exchange_Type_ID = @exchange_type_id,
		Last_Modified_Date = @last_modified_date,
		Comment = @comment
	WHERE Transaction_ID = @transaction_id;
", conn))
                {
                    foreach (SQLiteParameter param in new SQLiteParameter[]{
                            new SQLiteParameter("@transaction_id", transaction.Id), 
                            new SQLiteParameter("@symbol", transaction.Symbol), 
                            new SQLiteParameter("@transaction_type_id", (int)transaction.Type), 
                            new SQLiteParameter("@position_type_id", (int)transaction.Position), 
                            new SQLiteParameter("@exchange_type_id", (int)transaction.Exchange), 
                            new SQLiteParameter("@comment", transaction.Comment), 
                            new SQLiteParameter("@last_modified_date", transaction.LastModified), 
                        })
                    {
                        cmd.Parameters.Add(param);

                    }

                    cmd.ExecuteNonQuery();

                }//end of using commandstartatt

            }
        }

        /// <summary>
        /// Returns null when no row matches. Otherwise it fills every loaded field, including
        /// TotalEntry and TotalExit.
        /// </summary>
        public static Transaction RetriveTransaction(int transactionId)
        {
            Transaction transaction = null;
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM P_Transactions_Vw WHERE Transaction_ID=@transaction_id;", conn))
                {
                    cmd.Parameters.AddWithValue("@transaction_id", transactionId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            transaction = new Transaction();
                            // Columns are read with typed getters, so the view has to supply
                            // non-null values for these columns, or the read throws.
                            transaction.Id = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transaction.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
                            transaction.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
                            transaction.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transaction.Exchange = (EXCHANGE_TYPE)reader.GetInt32(reader.GetOrdinal("Exchange_Type_ID"));
                            transaction.LastModified = reader.GetDateTime(reader.GetOrdinal("Last_Modified_Date"));
                            // Reading Comment through the indexer and ToString turns a database
                            // NULL into an empty string instead of throwing.
                            transaction.Comment = reader[reader.GetOrdinal("Comment")].ToString();
                            transaction.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                            transaction.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));
                            transaction.TotalEntry = reader.GetInt32(reader.GetOrdinal("Total_Entry"));
                            transaction.TotalExit = reader.GetInt32(reader.GetOrdinal("Total_Exit"));
                        }
                    }
                }
            }
            return transaction;
        }

        /// <summary>
        /// Selects the symbols that have any activity on or before the given day, then returns
        /// every transaction row of those symbols in the portfolio, whatever its own dates are.
        /// </summary>
        public static Collection<Transaction> RetriveAllTransactions(int portfolioId, DateTime asOfDate)
        {
            Logger.Log($"Getting all Transactions for PortID: {portfolioId} date less than: {asOfDate}");
            // The date filter is only applied in the inner query, so a symbol that qualifies
            // brings all its rows with it; for example, a symbol bought before asOfDate and sold
            // after it still returns both rows.
            string sql = @"SELECT * FROM P_Transactions_Vw 
                                WHERE Symbol IN (
                                    SELECT DISTINCT Symbol FROM P_Transactions_Vw PT INNER JOIN P_Transaction_Activities PTA
                                    ON PT.Transaction_ID = PTA.Transaction_ID
                                    WHERE Portfolio_ID = @portfolio_id AND PTA.Activity_Date <= @as_of_date
                                ) AND Portfolio_ID = @portfolio_id 
                                ORDER BY Symbol";
            Collection<Transaction> transactions = new Collection<Transaction>();
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@portfolio_id", portfolioId);
                    // The time part of asOfDate is dropped, the same as in GetPortfolioSymbolList.
                    cmd.Parameters.AddWithValue("@as_of_date", asOfDate.Date);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Transaction transaction = new Transaction();
                            transaction.Id = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transaction.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
                            transaction.Type = (TRANSACTION_TYPE)reader.GetInt32(reader.GetOrdinal("Transaction_Type_ID"));
                            transaction.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transaction.Exchange = (EXCHANGE_TYPE)reader.GetInt32(reader.GetOrdinal("Exchange_Type_ID"));
                            transaction.LastModified = reader.GetDateTime(reader.GetOrdinal("Last_Modified_Date"));
                            transaction.Comment = reader[reader.GetOrdinal("Comment")].ToString();
                            // Unlike RetriveTransaction, this loop does not read TotalEntry or
                            // TotalExit, so they stay null on these instances.
                            transaction.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));

                            var dt = reader.GetDataTypeName(reader.GetOrdinal("Total_Cost"));

                            transaction.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));

                            transactions.Add(transaction);
                        }
                    }
                }
            }
            Logger.Log("Total Transactions: " + transactions.Count);
            return transactions;
        }
        /// <summary>
        /// Reads the Comment column of the holding row; an empty string is returned both when no
        /// row matches and when the column is NULL.
        /// </summary>
        public static string GetNote(int transactionId)
        {
            string note = string.Empty;
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM P_Transactions WHERE Transaction_ID = @TransactionID;", conn))
                {
                    cmd.Parameters.AddWithValue("@TransactionID", transactionId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                            note = reader[reader.GetOrdinal("Comment")].ToString();
                    }
                }
            }
            return note;
        }
        /// <summary>
        /// Writes into the same Comment column that UpdateTransaction sets, so the two methods
        /// overwrite each other's text.
        /// </summary>
        public static void SaveNote(int transactionId, string note)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE P_Transactions SET Comment = @Comment WHERE Transaction_ID = @TransactionID;", conn))
                {
                    cmd.Parameters.AddWithValue("@Comment", note);
                    cmd.Parameters.AddWithValue("@TransactionID", transactionId);

                    cmd.ExecuteNonQuery();
                }//end of using 
            }
        }

        /// <summary>
        /// Looks up a holding by portfolio, symbol, transaction type and position.
        /// </summary>
        public static int GetTransactionId(int portfolioid, string symbol, TRANSACTION_TYPE type, TRANSACTION_POSITION pos)
        {
            string sql = @"SELECT Transaction_ID FROM P_Transactions_Vw WHERE Portfolio_ID = @portfolio_id AND Symbol = @symbol AND Transaction_Type_ID = @transaction_type AND Position_Type_ID = @position_type;";

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@portfolio_id", portfolioid);
                    cmd.Parameters.AddWithValue("@symbol", symbol);
                    cmd.Parameters.AddWithValue("@transaction_type", (int)type);
                    cmd.Parameters.AddWithValue("@position_type", (int)pos);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is used, and -1 is returned when nothing
                        // matches.
                        if (reader.Read())
                        {
                            return reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                        }
                    }
                }//end of using cmd
            }//end of using conn
            return -1;
        }

        /// <summary>
        /// Removes one activity row of a holding and returns the number of rows deleted, which is 0
        /// when no parcel matches.
        /// </summary>
        public static int DeleteParcel(int transactionId, int parcelNumber)
        {
            string sql = "DELETE FROM P_Transaction_Activities WHERE Transaction_ID = @transactionId AND Parcel_Number = @parcelNumber;";

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@transactionId", transactionId);
                    cmd.Parameters.AddWithValue("@parcelNumber", parcelNumber);

                    return cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Returns the latest activity date of a holding, ignoring activities whose
        /// Activity_Type_ID is 5.
        /// </summary>
        public static DateTime GetTransactionActivityDate(int transactionId)
        {
            // DateTime.MinValue is returned when no qualifying activity date is found.
            DateTime dt = DateTime.MinValue;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX(Activity_Date) AS ActivityDate FROM P_Transaction_Activities_Vw WHERE Activity_Type_ID != 5 AND Transaction_ID = @TransactionID;", conn))
                {
                    cmd.Parameters.AddWithValue("@TransactionID", transactionId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read() && !reader.IsDBNull(reader.GetOrdinal("ActivityDate")))
                        {
                            // MAX over no matching rows still returns one row holding NULL, so
                            // that row is skipped and the default is kept.
                            dt = reader.GetDateTime(reader.GetOrdinal("ActivityDate"));
                        }
                    }
                }
            }
            return dt;
        }
        #endregion
    }
}
