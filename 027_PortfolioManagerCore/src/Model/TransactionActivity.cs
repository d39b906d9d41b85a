/*
 * Models one row of a trade's activity (an entry, an exit, or an entry parcel split off by an
 * exit) and holds the static SQLite code that creates, reads, updates, deletes and exits rows of
 * P_Transaction_Activities. Each static method opens its own connection from
 * Settings.PortfolioDSN, and the readers map rows of the view P_Transaction_Activities_Vw, which
 * also supplies Position_Type_ID and Total_Cost. Rows link through Parent_Record_ID and
 * Parent_Exit_Record_ID: ExitTransactionActivity writes an exit row and a split entry row under
 * the entry, and DeleteTransactionActivity reads those links to pick what to remove and restore.
 * The create, update and exit paths also refresh the owning transaction's modified date.
 */
using System;
using System.Text;
using System.Data.SQLite;
using System.Collections.ObjectModel;
using System.Data.Common;

namespace PortfolioManager.Core.Model
{
    /// <summary>
    /// Instances are plain data holders; most properties mirror a column of
    /// P_Transaction_Activities, while Symbol comes from the joined transaction row and Position
    /// and TotalCost come from the view. The static methods below also read and set the protected
    /// fields directly when they copy or build instances.
    /// </summary>
    [Serializable]
    public class TransactionActivity
    {
        /// <summary>
        /// Starts as an empty string and is filled only by RetriveTransacttionActivitiesByDate,
        /// which joins P_Transactions; objects from the other readers and from
        /// CreateTransactionActivity keep the empty value.
        /// </summary>
        private string symbol = "";

        //Display parcel number: 22, /22, \22
        public string Parcel
        {
            // The prefix comes from the two parent links: no parent gives none, a parent without
            // an exit link gives a slash, and both links give a backslash. For parcel 22 that
            // yields 22 for a root entry, /22 for a row such as the exit row
            // ExitTransactionActivity writes, and a backslash before 22 for the split entry row it
            // writes. A null parcel number leaves only the prefix.
            get { return (parentRecordId == null? "" : (parentExitRecordId == null? "/" : "\\")) + parcelNumber; }
        }

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        /// <summary>
        /// Holds Record_ID; it stays null on a new object until CreateTransactionActivity or a
        /// reader fills it, and UpdateTransactionActivity uses it as the WHERE key, so a null Id
        /// updates no row.
        /// </summary>
        protected int? id;
        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Key of the owning row in P_Transactions; UpdateTransactionActivity refreshes that
        /// transaction's modified date only when this is set.
        /// </summary>
        protected int? transctionId;
        public int? Transaction_ID
        {
            get { return transctionId; }
            set { transctionId = value; }
        }

        /// <summary>
        /// UpdateTransactionActivity reads ActivityDate.Value, so the date must be set before an
        /// update or that call throws InvalidOperationException before any SQL runs.
        /// </summary>
        protected DateTime? activityDate;
        public DateTime? ActivityDate
        {
            get { return activityDate; }
            set { activityDate = value; }
        }

        /// <summary>
        /// Groups an entry with the rows split from it: ExitTransactionActivity writes the entry's
        /// parcel number into both rows it inserts, and CreateTransactionActivity asks
        /// BullStoreHelper for a new number when none is passed.
        /// </summary>
        protected int? parcelNumber;
        public int? ParcelNumber
        {
            get { return parcelNumber; }
            set { parcelNumber = value; }
        }

        /// <summary>
        /// Stored as the integer Activity_Type_ID. GetTotalCost treats EXIT on its own and prices
        /// every other type as an entry.
        /// </summary>
        protected TRANSACTION_ACTIVITY activityType;
        public TRANSACTION_ACTIVITY ActivityType
        {
            get { return activityType; }
            set { activityType = value; }
        }

        /// <summary>
        /// For an entry this is the amount still held: ExitTransactionActivity subtracts the exited
        /// quantity from it and divides by it to get the cost ratio, so a null or zero entry
        /// quantity makes an exit fail before any SQL runs.
        /// </summary>
        protected int? quantity;
        public int? Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        /// <summary>
        /// Multiplies quantity times price in every total-cost formula; for instance 10 units at
        /// 2.00 with a multiplier of 100 give 2000 before costs.
        /// </summary>
        protected int? sharesMultiplier;
        public int? SharesMultiplier
        {
            get { return sharesMultiplier; }
            set { sharesMultiplier = value; }
        }

        
        protected decimal? price;
        public decimal? Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Fees, GST and other expenses are the per-row costs added to or taken from the gross
        /// amount in GetTotalCost; on an exit the entry's costs are split between the remaining
        /// entry and the new split row by the exited share.
        /// </summary>
        protected decimal? fees;
        public decimal? Fees
        {
            get { return fees; }
            set { fees = value; }
        }

        protected decimal? gst;
        public decimal? Gst
        {
            get { return gst; }
            set { gst = value; }
        }

        protected decimal? otherExpenses;
        public decimal? OtherExpenses
        {
            get { return otherExpenses; }
            set { otherExpenses = value; }
        }

        protected DateTime? timestamp;

        /// <summary>
        /// Computes the signed cash amount of one activity as quantity times price times
        /// multiplier, with fees, GST and other expenses added when cash goes out and subtracted
        /// when it comes in. A null in any operand makes the whole result null through lifted
        /// nullable arithmetic, and a position other than Long or Short leaves the result null.
        /// </summary>
        public static decimal? GetTotalCost(TRANSACTION_ACTIVITY activityType,
                                            TRANSACTION_POSITION position, int? quantity,
                                            decimal? price, int? sharesMultiplier,
                                            decimal? fees, decimal? gst, decimal? otherExpenses)
        {
            decimal? totalCost = null;
            switch (activityType)
            {
                case (TRANSACTION_ACTIVITY.EXIT):
                    switch (position)
                    {
                        case (TRANSACTION_POSITION.Long):
                            // A long exit is a sale, so costs reduce the proceeds: 100 at 3.00
                            // with multiplier 1, fees 10, GST 1 and no other expenses gives 300 -
                            // 11 = 289.
                            totalCost = (decimal?)quantity * price * (decimal?)sharesMultiplier - fees - gst - otherExpenses;
                            break;

                        case (TRANSACTION_POSITION.Short):
                            // Closing a short is a buy, so its costs raise the amount paid.
                            totalCost = (decimal?)quantity * price * (decimal?)sharesMultiplier + fees + gst + otherExpenses;
                            break;
                    }
                    break;

                // Every activity type other than EXIT falls here and is priced as an entry.
                default:
                    switch (position)
                    {
                        case (TRANSACTION_POSITION.Long):
                            // A long entry is a purchase: 100 at 2.50 with multiplier 1, fees 10,
                            // GST 1 and other expenses 0 gives 250 + 11 = 261.
                            totalCost = (decimal?)quantity * price * (decimal?)sharesMultiplier + fees + gst + otherExpenses;
                            break;

                        case (TRANSACTION_POSITION.Short):
                            // A short entry is a sale, so its costs are taken off the proceeds.
                            totalCost = (decimal?)quantity * price * (decimal?)sharesMultiplier - fees - gst - otherExpenses;
                            break;
                    }
                    break;
            }

            return totalCost;
        }

        /// <summary>
        /// The private setter means only code in this class fills it: the readers from the view's
        /// Total_Cost and CreateTransactionActivity from BullStoreHelper.getTotalCost. No INSERT or
        /// UPDATE in this class writes a Total_Cost column.
        /// </summary>
        private decimal? totalCost = null;
        public decimal? TotalCost
        {
            get { return totalCost; }
            private set { totalCost = value; }
        }

        /// <summary>
        /// ExitTransactionActivity stores the computed gain or loss of an exit in this column of
        /// the exit row; readers map a NULL column to null.
        /// </summary>
        protected decimal? profit;
        public virtual Nullable<decimal> Profit
        {
            get { return profit; }
            set { profit = value; }
        }

        protected string tradeNote = null;
        public string TradeNote
        {
            get { return tradeNote; }
            set { tradeNote = value; }
        }

        
        /// <summary>
        /// Not written to the base table by this class: readers take it from the view's
        /// Position_Type_ID, and CreateTransactionActivity looks the position up for its cost
        /// calculation but leaves this property at its default on the object it returns.
        /// </summary>
        protected TRANSACTION_POSITION position;
        public TRANSACTION_POSITION Position
        {
            get { return position; }
            set { position = value; }
        }

        protected DateTime? expiryDate;
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }

        protected decimal? marginLending = null;
        public decimal? MarginLending
        {
            get { return marginLending; }
            set { marginLending = value; }
        }

        //information for Broker
        protected string statementNumber = null;
        /// <summary>
        /// Because the readers map a NULL in these columns to an empty string, an object that is
        /// read and then passed to UpdateTransactionActivity stores empty strings where these
        /// columns held NULL.
        /// </summary>
        public string StatementNumber
        {
            get { return statementNumber; }
            set { statementNumber = value; }
        }

        protected string srn = null;
        public string Srn
        {
            get { return srn; }
            set { srn = value; }
        }

        protected string hin = null;
        public string Hin
        {
            get { return hin; }
            set { hin = value; }
        }

        //information for exit transaction for retrive or relationship keys
        protected int? parentRecordId = null;
        /// <summary>
        /// Points from an exit or split row to the entry row it came from; it is null for root
        /// entries, which RetriveAllFirstEnterTransacttionActivities selects, and
        /// DeleteTransactionActivity branches on it first.
        /// </summary>
        public int? ParentRecordId
        {
            get { return parentRecordId; }
            set { parentRecordId = value; }
        }

        protected int? parentExitRecordId = null;
        /// <summary>
        /// Set only on the split entry row that ExitTransactionActivity writes, where it holds the
        /// id of the exit row inserted just before it; DeleteTransactionActivity uses it to remove
        /// that pair together.
        /// </summary>
        public int? ParentExitRecordId
        {
            get { return parentExitRecordId; }
            set { parentExitRecordId = value; }
        }









        //SQL statement
        public static TransactionActivity CreateTransactionActivity(int transactionId, int? expectedParcelNumber, TRANSACTION_ACTIVITY activityType,
                                                                     DateTime? activityDate, DateTime? expiryDate, decimal? price, decimal? marginLending,
                                                                     int? quantity, decimal? fees, decimal? gst, decimal? otherExpenses, decimal? profit,
                                                                     string statementNumber, string srn, string hin,
                                                                     int? sharesMultiplier, int? parentRecordId, int? parentExitRecordId,
                                                                     string tradeNote)
        {
            // Inserts one row and returns an object built from the same arguments plus the
            // assigned Record_ID, the resolved parcel number and the computed total; nothing is
            // re-read from the view, so Total_Cost on this object comes from the helper, not the
            // database.
            int? Id = null;
            int? createdParcelNumber = null;
            decimal? totalCost = null;

            // One local timestamp taken at the call becomes the new row's Last_Modified_Date.
            DateTime modifiedDate = DateTime.Now;

            // Record_ID is not listed, so the database assigns it, and Total_Cost is not among the
            // inserted columns.
            string sql = @"
INSERT INTO P_Transaction_Activities
(
    Transaction_ID, Parcel_Number, Activity_Type_ID, Activity_Date, Expiry_Date,
    Price, Margin_Lending, Quantity, Fees, GST, Other_Expenses, Profit,
    Statement_Number, SRN, HIN, Shares_Multiplier, Parent_Record_ID, Parent_Exit_Record_ID,
	Last_Modified_Date, Note
)
VALUES
(
    @transaction_id, @parcel_number, @activity_type_id, @activity_date, @expiry_date,
	@price, @margin_lending, @quantity, @fees, @gst, @other_expenses, @profit,
	@statement_number, @srn, @hin, @shares_multiplier, @parent_record_id, @parent_exit_record_id,
	@last_modified_date, @note
)
";
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                //Get new parcel number
                if (expectedParcelNumber == null) { expectedParcelNumber = BullStoreHelper.getNewParcelNumber(transactionId); }

                // The command is built after the parcel number is resolved, so the @parcel_number
                // binding below carries the helper's new number when none was passed, instead of
                // NULL.
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    foreach (SQLiteParameter param in new SQLiteParameter[]
                    {
                        new SQLiteParameter("@transaction_id", transactionId),
                        new SQLiteParameter("@activity_type_id", (int)activityType),
                        new SQLiteParameter("@activity_date", activityDate),
                        new SQLiteParameter("@expiry_date", expiryDate),
                        new SQLiteParameter("@price", price),
                        new SQLiteParameter("@margin_lending", marginLending),
                        new SQLiteParameter("@quantity", quantity),
                        new SQLiteParameter("@fees", fees),
                        new SQLiteParameter("@gst", gst),
                        new SQLiteParameter("@other_expenses", otherExpenses),
                        new SQLiteParameter("@profit", profit),
                        new SQLiteParameter("@statement_number", statementNumber),
                        new SQLiteParameter("@srn", srn),
                        new SQLiteParameter("@hin", hin),
                        new SQLiteParameter("@shares_multiplier", sharesMultiplier),
                        new SQLiteParameter("@parent_record_id", parentRecordId),
                        new SQLiteParameter("@parent_exit_record_id", parentExitRecordId),
                        new SQLiteParameter("@last_modified_date", modifiedDate),
                        new SQLiteParameter("@parcel_number", expectedParcelNumber),
                        new SQLiteParameter("@note", tradeNote)
                    }) { cmd.Parameters.Add(param); }

                    // The position is looked up so the total cost can be computed for the
                    // returned object. The nullable amounts are cast to plain types here, so a
                    // null quantity, price, multiplier, fees, GST or other expenses throws
                    // InvalidOperationException before the row is written.
                    int positionId = BullStoreHelper.getPositionId(transactionId);
                    totalCost = BullStoreHelper.getTotalCost((int)activityType, positionId, (int)quantity, (decimal)price, (int)sharesMultiplier, (decimal)fees, (decimal)gst, (decimal)otherExpenses);

                    cmd.ExecuteNonQuery();

                    // The new record id is read back through a helper after the insert.
                    Id = BullStoreHelper.getLatestID("P_Transaction_Activities", "record_id");
                    // The parcel number is read back from the bound parameter, which holds the
                    // resolved expectedParcelNumber; it is unboxed to int, so that value must not
                    // be null.
                    createdParcelNumber = (int)cmd.Parameters["@parcel_number"].Value;
                }
            }

            // Runs on its own after the insert's connection is disposed, so the transaction's
            // modified date is refreshed outside the insert.
            Transaction.UpdateModifiedDate(transactionId);

            // The returned object mirrors the arguments; Position and Symbol keep their defaults,
            // and the note is set through the tradeNote field.
            return new TransactionActivity()
            {
                Id = Id,
                Transaction_ID = transactionId,
                ParcelNumber = createdParcelNumber,
                ActivityType = activityType,
                ActivityDate = activityDate,
                ExpiryDate = expiryDate,
                Price = price,
                MarginLending = marginLending,
                Quantity = quantity,
                Fees = fees,
                Gst = gst,
                OtherExpenses = otherExpenses,
                Profit = profit,
                StatementNumber = statementNumber,
                Srn = srn,
                Hin = hin,
                SharesMultiplier = sharesMultiplier,
                ParentRecordId = parentRecordId,
                ParentExitRecordId = parentExitRecordId,
                TotalCost = totalCost,
                tradeNote = tradeNote,
            };
        }

        /// <summary>
        /// Removes an activity and the rows tied to it, picking one of three scripts from the row's
        /// parent links, and for linked rows first writes restored quantity and costs back into the
        /// parent entry. The scripts match the shapes ExitTransactionActivity writes: an exit row
        /// has only Parent_Record_ID, its split entry row has both links, and a root entry has
        /// neither.
        /// </summary>
        public static void DeleteTransactionActivity(int recordId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                // Used for a row with a parent but no exit link, such as an exit row: the parent
                // gets the restored values, then the row and any split row whose
                // Parent_Exit_Record_ID points at it are deleted.
                string sqlFirstEnter = @"
UPDATE P_Transaction_Activities
SET Quantity = @quantity,
	Fees = @fees,
	GST = @gst,
	Other_Expenses = @other_expenses
Where Record_ID = @parent_record_id;

DELETE FROM P_Transaction_Activities
WHERE Record_ID = @record_id OR
	Parent_Exit_Record_ID = @record_id;	
";

                // Used for a row with both links, such as a split entry row: the parent is
                // restored, then the row and the exit row it points to are deleted.
                string sqlExist = @"
UPDATE P_Transaction_Activities
SET Quantity = @quantity,
	Fees = @fees,
	GST = @gst,
	Other_Expenses = @other_expenses
Where Record_ID = @parent_record_id;

DELETE FROM P_Transaction_Activities
WHERE Record_ID IN (@record_id, @parent_exit_record_id);
";

                // Used for a root entry: it and every row whose Parent_Record_ID equals it are
                // deleted, with no parent to restore.
                string sqlNotExist = @"
DELETE FROM P_Transaction_Activities
WHERE Record_ID = @record_id OR
	Parent_Record_ID = @record_id;
";
                string sql = "";


                // These start null and stay null for a root entry, so in that case the parent and
                // value parameters bind as NULL.
                int? parentRecordId = null;
                int? parentExitRecordId = null;

                int? quantity = null;
                decimal? fees = null;
                decimal? gst = null;
                decimal? otherExpenses = null;

                // The links are read before anything else because the choice of script below
                // depends only on them.
                BullStoreHelper.getTransActRecordIds(recordId, out parentRecordId, out parentExitRecordId);

                if (parentRecordId != null)
                {
                    if (parentExitRecordId == null)
                    {
                        // The quantity and costs written back into the parent come from
                        // BullStoreHelper, keyed by this record and the script kind.
                        BullStoreHelper.getValuesForDeleteTransactionActivity(TRANSACTION_ACTIVITIES_TYPE.FirstEnter,
                                                                              recordId,
                                                                              out quantity, out fees, out gst, out otherExpenses);
                        sql = sqlFirstEnter;
                    }
                    else
                    {
                        BullStoreHelper.getValuesForDeleteTransactionActivity(TRANSACTION_ACTIVITIES_TYPE.Exist,
                                                                              recordId,
                                                                              out quantity, out fees, out gst, out otherExpenses);
                        sql = sqlExist;
                    }
                }
                else
                {
                    sql = sqlNotExist;
                }


                // Wrapping the chosen script makes the parent update and the deletes commit
                // together in one SQLite transaction.
                sql = "BEGIN TRANSACTION;" +
                      sql +
                      "COMMIT TRANSACTION;";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // Every parameter is bound whichever script was chosen, so one binding list
                    // serves all three.
                    foreach (SQLiteParameter param in new SQLiteParameter[]
                    {
                        new SQLiteParameter("@record_id", recordId),
                        new SQLiteParameter("@parent_exit_record_id", parentExitRecordId),
                        new SQLiteParameter("@parent_record_id", parentRecordId),

                        new SQLiteParameter("@fees", fees),
                        new SQLiteParameter("@gst", gst),
                        new SQLiteParameter("@other_expenses", otherExpenses),
                        new SQLiteParameter("@quantity", quantity)
                    })
                    {
                        cmd.Parameters.Add(param);
                    }


                    // One ExecuteNonQuery runs the whole multi-statement script.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Overwrites every editable column of the row whose Record_ID is the object's Id with the
        /// object's values, nulls included; Transaction_ID and Parcel_Number are not changed. A
        /// null Id matches no row, because Record_ID = NULL is never true in SQL.
        /// </summary>
        public static void UpdateTransactionActivity(TransactionActivity transactionActivity)
        {
            // Local time of the call, written as the row's Last_Modified_Date.
            Nullable<DateTime> modifiedDate = DateTime.Now;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                //Update P_Transaction_Activities
                string sql = @"
BEGIN TRANSACTION;

	UPDATE P_Transaction_Activities
	SET
		Activity_Type_ID = @activity_type_id,
		Activity_Date = @activity_date,
		Expiry_Date = @expiry_date,
		Price = @price,
		Margin_Lending = @margin_lending,
		Quantity = @quantity,
		Fees = @fees,
		GST = @gst,
		Other_Expenses = @other_expenses,
		Profit = @profit,
		Statement_Number = @statement_number,
		SRN = @srn,
		HIN = @hin,
		Shares_Multiplier = @shares_multiplier,
		Parent_Record_ID = @parent_record_id,
		Parent_Exit_Record_ID = @parent_exit_record_id,
		Last_Modified_Date = @last_modified_date,
		Note = @note
	WHERE Record_ID = @record_id;
	
	UPDATE P_Transactions
	SET Last_Modified_Date = last_modified_date
	WHERE Transaction_ID = (SELECT Transaction_ID FROM P_Transaction_Activities
	                        WHERE Record_ID = @record_id);

COMMIT TRANSACTION;
";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // ActivityDate.Value is read while building this list, so a null date fails
                    // here before the script runs.
                    foreach (SQLiteParameter param in new SQLiteParameter[]
                    {
                        new SQLiteParameter("@record_id", transactionActivity.Id),
                        new SQLiteParameter("@activity_type_id", (int)transactionActivity.ActivityType),
                        new SQLiteParameter("@activity_date", transactionActivity.ActivityDate.Value),
                        new SQLiteParameter("@expiry_date", transactionActivity.ExpiryDate),
                        new SQLiteParameter("@price", transactionActivity.Price),
                        new SQLiteParameter("@margin_lending", transactionActivity.MarginLending),
                        new SQLiteParameter("@quantity", transactionActivity.Quantity),
                        new SQLiteParameter("@fees", transactionActivity.Fees),
                        new SQLiteParameter("@gst", transactionActivity.Gst),
                        new SQLiteParameter("@other_expenses", transactionActivity.OtherExpenses),
                        new SQLiteParameter("@profit", transactionActivity.Profit),
                        new SQLiteParameter("@statement_number", transactionActivity.StatementNumber),
                        new SQLiteParameter("@srn", transactionActivity.Srn),
                        new SQLiteParameter("@hin", transactionActivity.Hin),
                        new SQLiteParameter("@shares_multiplier", transactionActivity.SharesMultiplier),
                        new SQLiteParameter("@parent_record_id", transactionActivity.ParentRecordId),
                        new SQLiteParameter("@parent_exit_record_id", transactionActivity.ParentExitRecordId),
                        new SQLiteParameter("@last_modified_date", modifiedDate),
                        new SQLiteParameter("@note", transactionActivity.tradeNote)
                    })
                    {
                        cmd.Parameters.Add(param);
                    }

                    cmd.ExecuteNonQuery();
                }
            }

            // The owning transaction's modified date is refreshed after the connection closes, and
            // only when the object carries a Transaction_ID.
            if (transactionActivity.Transaction_ID != null)
            {
                Transaction.UpdateModifiedDate((int)transactionActivity.Transaction_ID);
            }

        }

        /// <summary>
        /// Loads every activity of one transaction from the view into new objects; an unknown id
        /// gives an empty collection, not null.
        /// </summary>
        public static Collection<TransactionActivity> RetriveAllTransacttionActivities(int transactionId)
        {
            Collection<TransactionActivity> transactionActivities = new Collection<TransactionActivity>();

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                // Rows come highest parcel number first, then by Record_ID within a parcel: parcel
                // 3 rows precede parcel 2 rows, and in parcel 2 record 10 precedes record 14.
                string sql = @"SELECT * FROM P_Transaction_Activities_Vw WHERE Transaction_ID = @transaction_id ORDER BY Parcel_Number DESC, RECORD_ID ASC;";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@transaction_id", transactionId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Reused as a scratch index for the columns that may be NULL.
                        int ordinal = -1;
                        while (reader.Read())
                        {
                            TransactionActivity transactionActivity = new TransactionActivity();

                            // Columns read with GetInt32, GetDecimal or GetDateTime and no
                            // IsDBNull check must hold a value in the view; only Expiry_Date,
                            // Margin_Lending, Profit, the two parent links and Note are tested for
                            // NULL, and the broker strings go through ToString.
                            transactionActivity.Id = reader.GetInt32(reader.GetOrdinal("Record_ID"));
                            transactionActivity.Transaction_ID = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transactionActivity.ParcelNumber = reader.GetInt32(reader.GetOrdinal("Parcel_Number"));
                            transactionActivity.ActivityType = (TRANSACTION_ACTIVITY)reader.GetInt32(reader.GetOrdinal("Activity_Type_ID"));
                            transactionActivity.ActivityDate = reader.GetDateTime(reader.GetOrdinal("Activity_Date"));

                            ordinal = reader.GetOrdinal("Expiry_Date");
                            transactionActivity.ExpiryDate = reader.IsDBNull(ordinal) ? null : (Nullable<DateTime>)reader.GetDateTime(ordinal);

                            transactionActivity.Price = reader.GetDecimal(reader.GetOrdinal("Price"));

                            ordinal = reader.GetOrdinal("Margin_Lending");
                            transactionActivity.MarginLending = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                            // Only this reader rounds Fees, to three decimal places with
                            // Math.Round's default midpoint-to-even rule, so 12.34567 reads as
                            // 12.346 here but in full from the other readers.
                            transactionActivity.Fees = Math.Round(reader.GetDecimal(reader.GetOrdinal("Fees")), 3);
                            transactionActivity.Gst = reader.GetDecimal(reader.GetOrdinal("GST"));
                            transactionActivity.OtherExpenses = reader.GetDecimal(reader.GetOrdinal("Other_Expenses"));

                            ordinal = reader.GetOrdinal("Profit");
                            transactionActivity.Profit = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.StatementNumber = reader["Statement_Number"].ToString();
                            transactionActivity.Srn = reader["Srn"].ToString();
                            transactionActivity.Hin = reader["Hin"].ToString();
                            transactionActivity.SharesMultiplier = reader.GetInt32(reader.GetOrdinal("Shares_Multiplier"));

                            ordinal = reader.GetOrdinal("Parent_Record_ID");
                            transactionActivity.ParentRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            ordinal = reader.GetOrdinal("Parent_Exit_Record_ID");
                            transactionActivity.ParentExitRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            // Neither position nor total cost is written by the inserts in this
                            // class; both are taken from the view.
                            transactionActivity.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transactionActivity.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));

                            ordinal = reader.GetOrdinal("Note");
                            // Unlike the broker strings, a NULL note stays null.
                            transactionActivity.TradeNote = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);

                            transactionActivities.Add(transactionActivity);
                        }
                    }
                }
            }

            return transactionActivities;
        }

        public static Collection<TransactionActivity> RetriveTransactionActivitiesHistory(int totalNum)
        {
            Collection<TransactionActivity> exitTransactionActivities = new Collection<TransactionActivity>();

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                string sql = @"
SELECT TOP {0} * FROM P_Transaction_Activities
Order by Activity_Date DESC
";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                }
            }

            return exitTransactionActivities;
        }

        /// <summary>
        /// Loads only the rows of a transaction with no Parent_Record_ID, which leaves out the exit
        /// and split rows ExitTransactionActivity writes; the query has no ORDER BY, so rows come
        /// in whatever order SQLite returns.
        /// </summary>
        public static Collection<TransactionActivity> RetriveAllFirstEnterTransacttionActivities(int transactionId)
        {
            Collection<TransactionActivity> transactionActivities = new Collection<TransactionActivity>();

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                string sql = @"SELECT * FROM P_Transaction_Activities_Vw WHERE Transaction_ID = @transaction_id AND Parent_Record_ID is NULL";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@transaction_id", transactionId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        int ordinal = -1;
                        while (reader.Read())
                        {
                            TransactionActivity transactionActivity = new TransactionActivity();

                            transactionActivity.Id = reader.GetInt32(reader.GetOrdinal("Record_ID"));
                            transactionActivity.Transaction_ID = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transactionActivity.ParcelNumber = reader.GetInt32(reader.GetOrdinal("Parcel_Number"));
                            transactionActivity.ActivityType = (TRANSACTION_ACTIVITY)reader.GetInt32(reader.GetOrdinal("Activity_Type_ID"));
                            transactionActivity.ActivityDate = reader.GetDateTime(reader.GetOrdinal("Activity_Date"));

                            ordinal = reader.GetOrdinal("Expiry_Date");
                            transactionActivity.ExpiryDate = reader.IsDBNull(ordinal) ? null : (Nullable<DateTime>)reader.GetDateTime(ordinal);

                            transactionActivity.Price = reader.GetDecimal(reader.GetOrdinal("Price"));

                            ordinal = reader.GetOrdinal("Margin_Lending");
                            transactionActivity.MarginLending = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                            // Fees are taken unrounded here, unlike in
                            // RetriveAllTransacttionActivities.
                            transactionActivity.Fees = reader.GetDecimal(reader.GetOrdinal("Fees"));
                            transactionActivity.Gst = reader.GetDecimal(reader.GetOrdinal("GST"));
                            transactionActivity.OtherExpenses = reader.GetDecimal(reader.GetOrdinal("Other_Expenses"));

                            ordinal = reader.GetOrdinal("Profit");
                            transactionActivity.Profit = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.StatementNumber = reader["Statement_Number"].ToString();
                            transactionActivity.Srn = reader["Srn"].ToString();
                            transactionActivity.Hin = reader["Hin"].ToString();
                            transactionActivity.SharesMultiplier = reader.GetInt32(reader.GetOrdinal("Shares_Multiplier"));

                            ordinal = reader.GetOrdinal("Parent_Record_ID");
                            transactionActivity.ParentRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            ordinal = reader.GetOrdinal("Parent_Exit_Record_ID");
                            transactionActivity.ParentExitRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            transactionActivity.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transactionActivity.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));

                            ordinal = reader.GetOrdinal("Note");
                            transactionActivity.TradeNote = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);

                            transactionActivities.Add(transactionActivity);
                        }
                    }
                }
            }

            return transactionActivities;
        }

        /// <summary>
        /// Loads the activities of one portfolio on one day, joining P_Transactions to filter by
        /// Portfolio_ID and to read the symbol.
        /// </summary>
        public static Collection<TransactionActivity> RetriveTransacttionActivitiesByDate(int portID, DateTime dateTime)
        {
            // The day is bound as a DateTime, the form the activities are written in, so the
            // activities of that day match.
            DateTime activityDate = dateTime.Date;
            Collection<TransactionActivity> transactionActivities = new Collection<TransactionActivity>();

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                // Because the Portfolio_ID test sits in the WHERE clause, an activity with no
                // matching transaction row is dropped despite the left join, as its NULL
                // Portfolio_ID never equals the bound id.
                string sql = @"SELECT * FROM P_Transaction_Activities_Vw as a left join P_Transactions as t on a.Transaction_ID = t.Transaction_ID WHERE Activity_Date = @activityDate AND Portfolio_ID = @portID";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@activityDate", activityDate);
                    cmd.Parameters.AddWithValue("@portID", portID);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        int ordinal = -1;
                        while (reader.Read())
                        {
                            TransactionActivity transactionActivity = new TransactionActivity();

                            // Only this reader fills Symbol; it is read with GetString and no NULL
                            // check, so the joined row needs a symbol.
                            transactionActivity.Symbol = reader.GetString(reader.GetOrdinal("Symbol"));
                            transactionActivity.Id = reader.GetInt32(reader.GetOrdinal("Record_ID"));
                            transactionActivity.Transaction_ID = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transactionActivity.ParcelNumber = reader.GetInt32(reader.GetOrdinal("Parcel_Number"));
                            transactionActivity.ActivityType = (TRANSACTION_ACTIVITY)reader.GetInt32(reader.GetOrdinal("Activity_Type_ID"));
                            transactionActivity.ActivityDate = reader.GetDateTime(reader.GetOrdinal("Activity_Date"));

                            ordinal = reader.GetOrdinal("Expiry_Date");
                            transactionActivity.ExpiryDate = reader.IsDBNull(ordinal) ? null : (Nullable<DateTime>)reader.GetDateTime(ordinal);

                            transactionActivity.Price = reader.GetDecimal(reader.GetOrdinal("Price"));

                            ordinal = reader.GetOrdinal("Margin_Lending");
                            transactionActivity.MarginLending = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                            transactionActivity.Fees = reader.GetDecimal(reader.GetOrdinal("Fees"));
                            transactionActivity.Gst = reader.GetDecimal(reader.GetOrdinal("GST"));
                            transactionActivity.OtherExpenses = reader.GetDecimal(reader.GetOrdinal("Other_Expenses"));

                            ordinal = reader.GetOrdinal("Profit");
                            transactionActivity.Profit = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            // As in the other readers, a NULL statement number, SRN or HIN gives
                            // an empty string.
                            transactionActivity.StatementNumber = reader["Statement_Number"].ToString();
                            transactionActivity.Srn = reader["Srn"].ToString();
                            transactionActivity.Hin = reader["Hin"].ToString();
                            transactionActivity.SharesMultiplier = reader.GetInt32(reader.GetOrdinal("Shares_Multiplier"));

                            ordinal = reader.GetOrdinal("Parent_Record_ID");
                            transactionActivity.ParentRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            ordinal = reader.GetOrdinal("Parent_Exit_Record_ID");
                            transactionActivity.ParentExitRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            transactionActivity.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transactionActivity.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));

                            ordinal = reader.GetOrdinal("Note");
                            transactionActivity.TradeNote = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);

                            transactionActivities.Add(transactionActivity);
                        }
                    }
                }
            }

            return transactionActivities;
        }

        /// <summary>
        /// Loads one activity by Record_ID from the view and returns null when no row matches.
        /// </summary>
        public static TransactionActivity RetriveTransacttionActivity(int recordId)
        {
            TransactionActivity transactionActivity = null;

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();

                string sql = @"SELECT * FROM P_Transaction_Activities_Vw WHERE Record_ID = @record_id;";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@record_id", recordId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        int ordinal = -1;
                        // Only the first row is read; any further match is ignored.
                        if (reader.Read())
                        {
                            transactionActivity = new TransactionActivity();

                            transactionActivity.Id = reader.GetInt32(reader.GetOrdinal("Record_ID"));
                            transactionActivity.Transaction_ID = reader.GetInt32(reader.GetOrdinal("Transaction_ID"));
                            transactionActivity.ParcelNumber = reader.GetInt32(reader.GetOrdinal("Parcel_Number"));
                            transactionActivity.ActivityType = (TRANSACTION_ACTIVITY)reader.GetInt32(reader.GetOrdinal("Activity_Type_ID"));
                            transactionActivity.ActivityDate = reader.GetDateTime(reader.GetOrdinal("Activity_Date"));

                            ordinal = reader.GetOrdinal("Expiry_Date");
                            transactionActivity.ExpiryDate = reader.IsDBNull(ordinal) ? null : (Nullable<DateTime>)reader.GetDateTime(ordinal);

                            transactionActivity.Price = reader.GetDecimal(reader.GetOrdinal("Price"));

                            ordinal = reader.GetOrdinal("Margin_Lending");
                            transactionActivity.MarginLending = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.Quantity = reader.GetInt32(reader.GetOrdinal("Quantity"));
                            transactionActivity.Fees = reader.GetDecimal(reader.GetOrdinal("Fees"));
                            transactionActivity.Gst = reader.GetDecimal(reader.GetOrdinal("GST"));
                            transactionActivity.OtherExpenses = reader.GetDecimal(reader.GetOrdinal("Other_Expenses"));

                            ordinal = reader.GetOrdinal("Profit");
                            transactionActivity.Profit = reader.IsDBNull(ordinal) ? null : (Nullable<decimal>)reader.GetDecimal(ordinal);

                            transactionActivity.StatementNumber = reader["Statement_Number"].ToString();
                            transactionActivity.Srn = reader["Srn"].ToString();
                            transactionActivity.Hin = reader["Hin"].ToString();
                            transactionActivity.SharesMultiplier = reader.GetInt32(reader.GetOrdinal("Shares_Multiplier"));

                            ordinal = reader.GetOrdinal("Parent_Record_ID");
                            transactionActivity.ParentRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            ordinal = reader.GetOrdinal("Parent_Exit_Record_ID");
                            transactionActivity.ParentExitRecordId = reader.IsDBNull(ordinal) ? null : (Nullable<int>)reader.GetInt32(ordinal);

                            transactionActivity.Position = (TRANSACTION_POSITION)reader.GetInt32(reader.GetOrdinal("Position_Type_ID"));
                            transactionActivity.TotalCost = reader.GetDecimal(reader.GetOrdinal("Total_Cost"));

                            ordinal = reader.GetOrdinal("Note");
                            transactionActivity.TradeNote = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
                        }
                    }
                }
            }

            return transactionActivity;
        }

        /// <summary>
        /// Closes part or all of an entry: in one SQLite transaction it inserts an exit row,
        /// inserts a split entry row for the exited quantity, shrinks the original entry, and
        /// touches the transaction's modified date. The profit stored on the exit row is the exit
        /// total minus the matching share of the entry total, negated for shorts.
        /// </summary>
        public static void ExitTransactionActivity(int enterRecordId, DateTime exitDate, decimal exitPrice, int quantity,
                                            decimal fees, decimal gst, decimal otherExpenses, int sharesMultiplier,
                                            string statementNumber, string srn, string hin, string tradeNote)
        {
            // The entry is loaded through BullStoreHelper before this connection exists, so it is
            // read outside the transaction below; its fields supply the parcel number, type,
            // position and costs for the split.
            TransactionActivity enterActivity = BullStoreHelper.getTransactionActivity(enterRecordId);

            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                // Order matters: the split row's Parent_Exit_Record_ID is last_insert_rowid(), so
                // its insert must directly follow the exit insert to point at that row. The stamps
                // here use SQLite's datetime('now'), which is UTC, while the other writers bind
                // DateTime.Now.
                string sql = @"
BEGIN TRANSACTION;

	INSERT INTO P_Transaction_Activities(Record_ID,Transaction_ID, Parcel_Number, Activity_Type_ID, Activity_Date,
		Price, Quantity, Fees, Gst, Other_Expenses, Profit, Statement_Number, Srn, Hin,
		Shares_Multiplier, Parent_Record_ID, Last_Modified_Date, Note)
	VALUES(NULL,@transaction_id, @parcel_number, 5, @exit_date, @exit_price, @quantity, @fees, @gst,
		@other_expenses, @profit, @statement_number, @srn, @hin, @shares_multiplier,
		@enter_record_id, datetime('now'), @note);	 


	INSERT INTO P_Transaction_Activities(Record_ID,Transaction_ID, Parcel_Number, Activity_Type_ID, Activity_Date,
		Expiry_Date, Price, Quantity, Fees, Gst, Other_Expenses, Statement_Number, Srn, Hin,
		Shares_Multiplier, Parent_Record_ID, Parent_Exit_Record_ID, Last_Modified_Date)
	VALUES(NULL,@transaction_id, @parcel_number, @activity_type_id, @enter_date, @enter_expiry_date,
		@enter_price, @quantity, @ratio * @enter_fees, @ratio * @enter_gst, @ratio * @enter_other_expenses,
		@enter_statement_number, @enter_srn, @enter_hin, @enter_multiplier, @enter_record_id,
		(SELECT last_insert_rowid()), datetime('now'));
			

	UPDATE P_Transaction_Activities
	SET Quantity = Quantity-@quantity,
		Gst = @enter_gst-(@ratio*@enter_gst),
		Fees = @enter_fees-(@ratio*@enter_fees),
		Other_Expenses = @enter_other_expenses-(@ratio*@enter_other_expenses),
		Last_Modified_Date = datetime('now')
	WHERE Record_ID = @enter_record_id;

	UPDATE P_Transactions
	SET	Last_Modified_Date = datetime('now')
	WHERE Transaction_ID = @transaction_id;
COMMIT TRANSACTION;
";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // Share of the entry being exited: exiting 400 of 1000 gives 0.4, so entry
                    // fees of 20 become 8 on the split row and 12 kept on the entry, whose
                    // quantity drops to 600. A null entry quantity throws on the cast and zero
                    // throws DivideByZeroException, both before the connection opens.
                    decimal ratio = (decimal)quantity / (decimal)enterActivity.Quantity;

                    // Exit side of the profit: the exited quantity at the exit price and
                    // multiplier with the exit's own costs, priced as EXIT under the entry's
                    // position.
                    decimal totalCost = BullStoreHelper.getTotalCost((int)TRANSACTION_ACTIVITY.EXIT,
                                                                              (int)enterActivity.position,
                                                                              quantity, exitPrice,
                                                                              sharesMultiplier, fees, gst, otherExpenses);

                    // Entry side for the same quantity, at the entry's price and multiplier with
                    // the ratio's share of its costs; the casts throw if any of those entry fields
                    // is null.
                    totalCost = totalCost - BullStoreHelper.getTotalCost((int)enterActivity.activityType,
                                                                                  (int)enterActivity.position,
                                                                                  quantity, (decimal)enterActivity.price, (int)enterActivity.sharesMultiplier,
                                                                                  ratio * (decimal)enterActivity.fees, ratio * (decimal)enterActivity.gst, ratio * (decimal)enterActivity.otherExpenses);

                    // For a short position the exit-minus-entry difference is negated before it
                    // becomes the exit row's Profit; a long stores it as computed.
                    if (enterActivity.position == TRANSACTION_POSITION.Short)
                    {
                        totalCost = -totalCost;
                    }
                    // The split row takes the entry's type through @activity_type_id and its date,
                    // expiry, price, broker references and multiplier through the @enter_ values,
                    // while the exit row uses the method's arguments.
                    foreach (SQLiteParameter param in new SQLiteParameter[]
                    {
                        new SQLiteParameter("@transaction_id", enterActivity.Transaction_ID),
                        new SQLiteParameter("@activity_type_id", enterActivity.activityType),
                        new SQLiteParameter("@parcel_number", enterActivity.parcelNumber),
                        new SQLiteParameter("@profit", totalCost),
                        new SQLiteParameter("@ratio", ratio),

                        new SQLiteParameter("@enter_record_id", enterRecordId),
                        new SQLiteParameter("@enter_date", enterActivity.activityDate),
                        new SQLiteParameter("@enter_expiry_date", enterActivity.expiryDate),
                        new SQLiteParameter("@enter_price", enterActivity.price),
                        new SQLiteParameter("@enter_fees", enterActivity.fees),
                        new SQLiteParameter("@enter_gst", enterActivity.gst),
                        new SQLiteParameter("@enter_other_expenses", enterActivity.otherExpenses),

                        new SQLiteParameter("@enter_statement_number", enterActivity.statementNumber),
                        new SQLiteParameter("@enter_srn", enterActivity.srn),
                        new SQLiteParameter("@enter_hin", enterActivity.hin),
                        new SQLiteParameter("@enter_multiplier", enterActivity.sharesMultiplier),


                        new SQLiteParameter("@exit_date", exitDate),
                        new SQLiteParameter("@exit_price", exitPrice),
                        new SQLiteParameter("@quantity", quantity),
                        new SQLiteParameter("@fees", fees),
                        new SQLiteParameter("@gst", gst),
                        new SQLiteParameter("@other_expenses", otherExpenses),

                        new SQLiteParameter("@shares_multiplier", sharesMultiplier),

                        new SQLiteParameter("@statement_number", statementNumber),
                        new SQLiteParameter("@srn", srn),
                        new SQLiteParameter("@hin", hin),

                        new SQLiteParameter("@note", tradeNote)
                    })
                    {
                        cmd.Parameters.Add(param);
                    }

                    // The connection opens only after every lookup and calculation, right before
                    // the single script runs.
                    conn.Open();

                    // All four statements run as one script between BEGIN and COMMIT.
                    cmd.ExecuteNonQuery();
                }
            }
        }

    }
}
