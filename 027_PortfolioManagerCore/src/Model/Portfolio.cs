/*
 * Persists portfolios, each an id and a name, in the P_Portfolios table of the database at
 * Settings.PortfolioDSN, using static methods that open and dispose their own connection on every
 * call. Creating and renaming both turn a SQLite constraint failure into UniqueKeyViolation and
 * rethrow any other SQLite error unchanged. Listing filters rows by their data_source code, and
 * fetching by id returns null when no row has a name. Deleting removes the portfolio's dependent
 * income, activity and transaction rows before the portfolio row, in one SQL transaction.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using PortfolioManager.Core.Exception;

namespace PortfolioManager.Core.Model
{
    public class Portfolio
    { 
        private int _id;
        private string _name;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Portfolio(int id, string name)
        {
            _id = id;
            _name = name;
        }

        /// <summary>
        /// Inserts with Portfolio_ID set to NULL so SQLite assigns the key, and stamps both
        /// Creation_Date and Last_Modified with datetime('now'). The returned object then takes its
        /// id from BullStoreHelper.getLatestID on P_Portfolios, which runs after the insert has
        /// completed.
        /// </summary>
        public static Portfolio CreatePortfolio(string name, string dataSource)
        {
            Portfolio portfolio = null;

            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                cnn.Open();

                string sql = @"INSERT INTO P_Portfolios(Portfolio_ID,Portfolio_Name,Data_Source,Creation_Date,Last_Modified)
                                    VALUES(NULL,@portfolio_name,@data_source,datetime('now'),datetime('now'));";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, cnn))
                {
                    SQLiteParameter[] paramList = new SQLiteParameter[] {
                    new SQLiteParameter("@portfolio_name", name),
                    new SQLiteParameter("@portfolio_id", SqlDbType.Int),
                    new SQLiteParameter("@data_source", dataSource)
                    };

                    foreach (SQLiteParameter paramItem in paramList)
                    {
                        cmd.Parameters.Add(paramItem);
                    }

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException sx)
                    {
                        // Every error whose result code is Constraint becomes UniqueKeyViolation;
                        // for all other errors, the bare throw keeps the original exception and
                        // stack trace.
                        if (sx.ResultCode == SQLiteErrorCode.Constraint)
                        {
                            throw new UniqueKeyViolation();
                        }
                        else
                        {
                            throw;
                        }
                    }

                    portfolio = new Portfolio(BullStoreHelper.getLatestID("P_Portfolios", "portfolio_id"), name);
                }
            }
 

            return portfolio;
        }

        /// <summary>
        /// A true isBullSystem selects rows whose data_source is 'B' or NULL, and false selects
        /// only 'M' rows. Both queries sort by Portfolio_Name.
        /// </summary>
        public static Collection<Portfolio> GetAllPortfolios(bool isBullSystem)
        {
            Collection<Portfolio> portfolios = new Collection<Portfolio>();

            // A DSN string that contains "corrupt" (case-sensitive match) returns an empty
            // collection without opening the database.
            if (Settings.PortfolioDSN.IndexOf("corrupt") > -1)
            {
                return portfolios;
            }

            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                cnn.Open();
                string sql = "";
                if (isBullSystem == true)
                    sql = "SELECT * FROM P_Portfolios WHERE data_source = 'B' or data_source is null ORDER BY Portfolio_Name";
                else
                    sql = "SELECT * FROM P_Portfolios WHERE data_source = 'M' ORDER BY Portfolio_Name";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, cnn))
                {

					using (var rdr = cmd.ExecuteReader())
					{	
						while (rdr.Read())
						{
							// Portfolio_Name is read through ToString, so a DBNull name becomes an
							// empty string here.
							portfolios.Add(new Portfolio(
								BullStoreHelper.getInt(rdr["Portfolio_ID"]),
								rdr["Portfolio_Name"].ToString()
							));
						}
					}
					return portfolios;
                }

            }
        }

        /// <summary>
        /// When the query finds no row, name keeps its initial empty value and the method returns
        /// null instead of a Portfolio.
        /// </summary>
        public static Portfolio GetPortfolio(int id)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                string name = "";

                cnn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM P_Portfolios WHERE Portfolio_ID = @portfolio_id", cnn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@portfolio_id", id));

					using (var rdr = cmd.ExecuteReader())
					{	
						if (rdr.Read())
						{
							name = (string)rdr["Portfolio_Name"];
						}
					}
					return name == "" ? null : new Portfolio(id, name);
                }
            }
        }
        
        /// <summary>
        /// Changes only Portfolio_Name for the row matching portfolio.Id. The affected-row count
        /// from ExecuteNonQuery is ignored, so an id with no row completes without error.
        /// </summary>
        public static void UpdatePortfolio(Portfolio portfolio)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                cnn.Open();

                string sql = @"
UPDATE P_Portfolios
	SET Portfolio_Name = @portfolio_name
	WHERE Portfolio_ID = @portfolio_id;
";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, cnn))
                {
                    SQLiteParameter[] paramList = new SQLiteParameter[] {
                        new SQLiteParameter("@portfolio_id", portfolio.Id),
                        new SQLiteParameter("@portfolio_name", portfolio.Name)
                    };

                    foreach (SQLiteParameter paramItem in paramList)
                    {
                        cmd.Parameters.Add(paramItem);
                    }
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException sx)
                    {
                        // Constraint failures on the rename are mapped in the same way as in
                        // CreatePortfolio.
                        if (sx.ResultCode == SQLiteErrorCode.Constraint)
                        {
                            throw new UniqueKeyViolation();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every row belonging to the portfolio in one batch wrapped in BEGIN and COMMIT,
        /// so the four deletes are applied together.
        /// </summary>
        public static void DeletePortfolio(int id)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                cnn.Open();

                // The income and activity deletes find their rows through a subquery on
                // P_Transactions. They must therefore run before P_Transactions is cleared; run
                // afterwards, the subqueries would match nothing and those rows would stay.
                string sql = @"
BEGIN TRANSACTION;
    DELETE FROM P_Incomes WHERE Transaction_ID IN
	(
            SELECT 
			Transaction_ID 
            FROM P_Transactions 
            WHERE Portfolio_ID = @portfolio_id
    );
	DELETE FROM P_Transaction_Activities WHERE Transaction_ID IN
	(
            SELECT 
			Transaction_ID 
            FROM P_Transactions 
            WHERE Portfolio_ID = @portfolio_id
    );
	DELETE FROM P_Transactions WHERE Portfolio_ID = @portfolio_id;
	DELETE FROM P_Portfolios WHERE Portfolio_ID = @portfolio_id;
COMMIT TRANSACTION;
";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, cnn))
                {
                    // One parameter supplies all four uses of @portfolio_id in the batch.
                    SQLiteParameter[] paramList = new SQLiteParameter[] {
                        new SQLiteParameter("@portfolio_id", id)
                    };

                    foreach (SQLiteParameter paramItem in paramList)
                    {
                        cmd.Parameters.Add(paramItem);
                    }

                    cmd.ExecuteNonQuery();
                }
            }
        }
        
    }
}
