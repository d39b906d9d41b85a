/*
 * Copies portfolio data from the BullUserData database on the local SQLEXPRESS instance into
 * BullUser.sqlite under Utils._bullUserPath. populateBullUserData stores the shared SQLite
 * connection in Utils.BullUserSqliteConn, then calls the fill methods in a fixed order: four
 * lookup tables with fixed rows, then incomes, portfolios, transactions and transaction
 * activities, each read row by row. Every row becomes an INSERT or REPLACE statement built with
 * String.Format. The statements are concatenated and sent through Utils.runQuery in batches.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Data.SqlClient;

namespace BullChartsUpgrade
{
    public static class DBUtils
    {
        /// <summary>
        /// The file name is appended directly to the database folder, so that path must
        /// already end with a separator.
        /// </summary>
        public static bool FileExists(String fileName)
        {
            string fullPath = Utils._bullUserPath + fileName;
            return File.Exists(fullPath);
        }

        public static void populateBullUserData()
        {
            String connStr;
            String destination;

            // This is the same BullUser.sqlite file that FileExists and the form check for.
            destination = Utils._bullUserPath + "BullUser.sqlite";
            connStr = "data source=\"" + destination + "\"";
            // Stored in a static field that every populate method reads, so those methods depend
            // on this assignment having run first. The connection is created but not opened here.
            Utils.BullUserSqliteConn = new SQLiteConnection(connStr);
            // Lookup tables are filled before the rows copied from SQL Server.
            populateBullUserExchange_Types();
            populateBullUserActivity_Types();
            populateBullUserPosition_Types();
            populateBullUserTransaction_Types();
            populateBullUserIncomes();
            populateBullUserPortfolios();
            populateBullUserTransactions();
            populateBullUserTransactionActivities();
        }


        public static void populateBullUserActivity_Types()
        {
            Utils.log( "Populating Activity_Types");

            // {1} sits unquoted in the template, so the string returned by Utils.checkValue must
            // already form a complete SQL literal. Throughout this class, true is passed for text
            // values and false for numeric ones.
            String sqlSqlite = @"
INSERT or Replace INTO [P_Activity_Types] ([P_Activity_Type_ID],[P_Activity_Type_Desc]) 
VALUES ({0},{1});
";
            String str;

            // The IDs 1 to 5 are fixed. INSERT or REPLACE replaces a row whose key already exists,
            // so rerunning leaves one row per ID, provided the ID column is the table's key.
            str = String.Format(sqlSqlite, 1, Utils.checkValue("Enter", true));
            str = str + String.Format(sqlSqlite, 2, Utils.checkValue("Dividend Reinvestment", true));
            str = str + String.Format(sqlSqlite, 3, Utils.checkValue("Bonus Issues", true));
            str = str + String.Format(sqlSqlite, 4, Utils.checkValue("Rights Issues", true));
            str = str + String.Format(sqlSqlite, 5, Utils.checkValue("Exit" , true));
            
            // All five statements go to SQLite as one string in a single runQuery call.
            Utils.runQuery(str, Utils.BullUserSqliteConn);

        }
        public static void populateBullUserExchange_Types()
        {
            Utils.log( "Populating Exchange_Types");

            String sqlSqlite = @"
INSERT or Replace INTO [P_Exchange_Types] ([P_Exchange_Type_ID],[P_Exchange_Desc]) 
VALUES ({0},{1});
";
            String str;

            // Only one exchange row is written, with ID 1.
            str = String.Format(sqlSqlite, 1, Utils.checkValue("ASX", true));
            
            Utils.runQuery(str, Utils.BullUserSqliteConn);
        }

        public static void populateBullUserPosition_Types()
        {
            Utils.log( "Populating Position_Types");

            String sqlSqlite = @"
INSERT or Replace INTO [P_Position_Types] ([P_Position_Type_ID],[P_Position_Type_Desc]) 
VALUES ({0},{1});
";
            string str;

            // Short gets ID 1 and Long gets ID 2.
            str = String.Format(sqlSqlite, 1, Utils.checkValue("Short" , true));
            str = str + String.Format(sqlSqlite, 2, Utils.checkValue("Long" , true));
      
            Utils.runQuery(str, Utils.BullUserSqliteConn);

        }

        /// <summary>
        /// Writes five fixed transaction types with IDs 1 to 5. Unlike the other lookup tables, the
        /// column names here carry no P_ prefix.
        /// </summary>
        public static void populateBullUserTransaction_Types()
        {
            Utils.log( "Populating Transaction_Types");

            String sqlSqlite = @"
INSERT or Replace INTO [P_Transaction_Types] ([Transaction_Type_ID],[Transaction_Type_Desc]) 
VALUES ({0},{1});
";
            string str;

            str = String.Format(sqlSqlite, 1, Utils.checkValue("Shares" , true));
            str = str + String.Format(sqlSqlite, 2, Utils.checkValue("Options" , true));
            str = str + String.Format(sqlSqlite, 3, Utils.checkValue("Warrants" , true));
            str = str + String.Format(sqlSqlite, 4, Utils.checkValue("CFD" , true));
            str = str + String.Format(sqlSqlite, 5, Utils.checkValue("Other", true));
 
            Utils.runQuery(str, Utils.BullUserSqliteConn);

        }

        /// <summary>
        /// Reads every row of P_Incomes from SQL Server and writes it to the SQLite table of the
        /// same name and columns, keeping the source IDs.
        /// </summary>
        public static void populateBullUserIncomes()
        {
            Utils.log("Populating Incomes");

            String sql = @"
SELECT [Income_ID],[Transaction_ID],[Payment_Date],[Dividend_Amount]  FROM [P_Incomes]
";
            string sqlSqlite = @"
Insert or Replace Into P_Incomes([Income_ID],[Transaction_ID],[Payment_Date],[Dividend_Amount])
Values({0},{1},{2},{3});
";
 
            // Uses Windows authentication against the local SQLEXPRESS instance. Each copy method
            // opens its own connection to the same database and closes it itself.
            SqlConnection bullDataCon = new SqlConnection("server=(local)\\SQLEXPRESS;database=BullUserData;Trusted_Connection=Yes;Max Pool Size=30;app=BullChartsUpgrade;");
            SqlCommand cmd = new SqlCommand(sql, bullDataCon);
            bullDataCon.Open();
            SqlDataReader rdr = cmd.ExecuteReader();
            StringBuilder strBuilder = new StringBuilder();
            int rowCount = 0;
            String str = "";
            while (rdr.Read())
            {
                // Payment_Date goes through Utils.getDateTime, which takes the reader and the
                // column name rather than the value alone.
                str = String.Format(sqlSqlite,
                    Utils.checkValue(rdr["Income_ID" ], false),
                    Utils.checkValue(rdr["Transaction_ID" ], false),
                    Utils.getDateTime(rdr, "Payment_Date"),
                    Utils.checkValue(rdr["Dividend_Amount" ], false)
                );
                strBuilder.Append(str);
                // Flushes when the counter passes 999. The counter is 0 on the first row, so the
                // first flush happens on the 1001st row. It is then reset and incremented to 1, so
                // each later flush carries 1000 rows.
                if (rowCount > 999)
                {
                    Utils.log("           inserting Incomes " + rowCount + " rows");
                    Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
                    rowCount = 0;
                    // A fresh builder keeps the statements already flushed from being sent a
                    // second time.
                    strBuilder = new StringBuilder();
                }
                rowCount++;
            }
           
            // The source connection is closed before the last batch, which needs only the SQLite
            // connection.
            bullDataCon.Close();
            bullDataCon.Dispose();
            
            // With no rows read, the counter stays 0 and no final query is sent.
            if (rowCount > 0) Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
        }


        /// <summary>
        /// Uses the same read, batch and flush pattern as populateBullUserIncomes, applied to
        /// P_Portfolios.
        /// </summary>
        public static void populateBullUserPortfolios()
        {
            Utils.log("Populating Portfolios");

            String sql = @"
SELECT [Portfolio_ID],[Portfolio_Name],[Creation_Date],[Last_Modified],[data_source]
  FROM [P_Portfolios]
";

            string sqlSqlite = @"
Insert or Replace Into P_Portfolios([Portfolio_ID],[Portfolio_Name],[Creation_Date],[Last_Modified],[data_source])
Values({0},{1},{2},{3},{4});
";

            SqlConnection bullDataCon = new SqlConnection("server=(local)\\SQLEXPRESS;database=BullUserData;Trusted_Connection=Yes;Max Pool Size=30;app=BullChartsUpgrade;");
            SqlCommand cmd = new SqlCommand(sql, bullDataCon);
            bullDataCon.Open();
            SqlDataReader rdr = cmd.ExecuteReader();
            StringBuilder strBuilder = new StringBuilder();
            int rowCount = 0;
            String str = "";
            while (rdr.Read())
            {
                // Name and data_source are passed as text; both dates go through getDateTime.
                str = String.Format(sqlSqlite,
                    Utils.checkValue( rdr["Portfolio_ID"], false),
                    Utils.checkValue( rdr["Portfolio_Name"], true),
                    Utils.getDateTime(rdr, "Creation_Date"),
                    Utils.getDateTime(rdr, "Last_Modified"),
                    Utils.checkValue( rdr["data_source"], true)
                );
                strBuilder.Append(str);
                if (rowCount > 999)
                {
                    Utils.log("           inserting Portfolios " + rowCount + " rows");
                    Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
                    rowCount = 0;
                    strBuilder = new StringBuilder();
                }
                rowCount++;
            }

            bullDataCon.Close();
            bullDataCon.Dispose();
            
            if (rowCount > 0) Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
        }

        /// <summary>
        /// Uses the same pattern for P_Transactions. Its three type ID columns are copied as
        /// numbers, unchanged.
        /// </summary>
        public static void populateBullUserTransactions()
        {
            Utils.log("Populating Transactions");

            String sql = @"
SELECT [Transaction_ID],[Symbol],[Transaction_Type_ID],[Position_Type_ID],[Exchange_Type_ID] ,[Last_Modified_Date],[Comment],[Portfolio_ID]
  FROM [P_Transactions]
";
            string sqlSqlite = @"
Insert or Replace Into P_Transactions([Transaction_ID],[Symbol],[Transaction_Type_ID],[Position_Type_ID],[Exchange_Type_ID] ,[Last_Modified_Date],[Comment],[Portfolio_ID])
Values({0},{1},{2},{3},{4},{5},{6},{7});
";

            SqlConnection bullDataCon = new SqlConnection("server=(local)\\SQLEXPRESS;database=BullUserData;Trusted_Connection=Yes;Max Pool Size=30;app=BullChartsUpgrade;");
            SqlCommand cmd = new SqlCommand(sql, bullDataCon);
            bullDataCon.Open();
            SqlDataReader rdr = cmd.ExecuteReader();
            StringBuilder strBuilder = new StringBuilder();
            int rowCount = 0;
            String str = "";
            while (rdr.Read())
            {
                // The argument order must match the column list in both the SELECT and the
                // template, placeholders {0} to {7}.
                str = String.Format(sqlSqlite,
                    Utils.checkValue(rdr["Transaction_ID"], false ),
                    Utils.checkValue(rdr["Symbol"], true),
                    Utils.checkValue(rdr["Transaction_Type_ID"], false),
                    Utils.checkValue(rdr["Position_Type_ID"], false),
                    Utils.checkValue(rdr["Exchange_Type_ID"], false ),
                    Utils.getDateTime(rdr, "Last_Modified_Date"),
                    Utils.checkValue(rdr["Comment"], true),
                    Utils.checkValue(rdr["Portfolio_ID"], false)
                );
                strBuilder.Append(str);
                if (rowCount > 999)
                {
                    Utils.log("           inserting Transactions " + rowCount + " rows");
                    Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
                    rowCount = 0;
                    strBuilder = new StringBuilder();
                }
                rowCount++;
            }
 
            bullDataCon.Close();
            bullDataCon.Dispose();
            
            if (rowCount > 0) Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
            
        }

        /// <summary>
        /// The widest copy: 21 columns per row, read from P_Transaction_Activities into the SQLite
        /// table of the same name.
        /// </summary>
        public static void populateBullUserTransactionActivities()
        {
            Utils.log("Populating TransactionActivities");

            String sql = @"
SELECT [Record_ID],[Transaction_ID],[Parcel_Number],[Activity_Type_ID],[Activity_Date],[Expiry_Date],[Price],[Margin_Lending],[Quantity],[Fees],[GST]
      ,[Other_Expenses],[Profit],[Last_Modified_Date],[Statement_Number],[SRN],[HIN],[Shares_Multiplier],[Parent_Record_ID],[Parent_Exit_Record_ID],[Note]
  FROM [P_Transaction_Activities]
";
            string sqlSqlite = @"
Insert or Replace Into P_Transaction_Activities([Record_ID],[Transaction_ID],[Parcel_Number],[Activity_Type_ID],[Activity_Date],[Expiry_Date],[Price],[Margin_Lending],[Quantity],[Fees],[GST]
      ,[Other_Expenses],[Profit],[Last_Modified_Date],[Statement_Number],[SRN],[HIN],[Shares_Multiplier],[Parent_Record_ID],[Parent_Exit_Record_ID],[Note])
Values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20});
";
            
            SqlConnection bullDataCon = new SqlConnection("server=(local)\\SQLEXPRESS;database=BullUserData;Trusted_Connection=Yes;Max Pool Size=30;app=BullChartsUpgrade;");
            SqlCommand cmd = new SqlCommand(sql, bullDataCon);
            bullDataCon.Open();
            SqlDataReader rdr = cmd.ExecuteReader();
            StringBuilder strBuilder = new StringBuilder();
            int rowCount = 0;
            String str = "";
            while (rdr.Read())
            {
                // Each of the 21 arguments fills the placeholder with its index, {0} to {20}.
                // Adding a column means changing the SELECT, the INSERT column list, the Values
                // list and this call together.
                str = String.Format(sqlSqlite,
                    Utils.checkValue(rdr["Record_ID"], false),
                    Utils.checkValue(rdr["Transaction_ID"], false),
                    Utils.checkValue(rdr["Parcel_Number"], false),
                    Utils.checkValue(rdr["Activity_Type_ID"], false),
                    Utils.getDateTime(rdr, "Activity_Date"),
                    Utils.getDateTime(rdr, "Expiry_Date"),
                    Utils.checkValue(rdr["Price"], false),
                    Utils.checkValue(rdr["Margin_Lending"], false),
                    Utils.checkValue(rdr["Quantity"], false),
                    Utils.checkValue(rdr["Fees"], false),
                    Utils.checkValue(rdr["GST"], false),
                    Utils.checkValue(rdr["Other_Expenses"], false),
                    Utils.checkValue(rdr["Profit"], false),
                    Utils.getDateTime(rdr, "Last_Modified_Date"),
                    Utils.checkValue(rdr["Statement_Number"], true),
                    Utils.checkValue(rdr["SRN"], true),
                    Utils.checkValue(rdr["HIN"], true),
                    Utils.checkValue(rdr["Shares_Multiplier"], false),
                    Utils.checkValue(rdr["Parent_Record_ID"], false),
                    Utils.checkValue(rdr["Parent_Exit_Record_ID"], false),
                    Utils.checkValue(rdr["Note"], true)    
                );
                strBuilder.Append(str);
                if (rowCount > 999)
                {
                    Utils.log("           inserting TransactionActivities " + rowCount + " rows");
                    Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
                    rowCount = 0;
                    strBuilder = new StringBuilder();
                }
                rowCount++;
            }
            // As in the other copies, the source connection is closed before the final batch is
            // sent.
            bullDataCon.Close();
            bullDataCon.Dispose();
            if (rowCount > 0) Utils.runQuery(strBuilder.ToString(), Utils.BullUserSqliteConn);
            
        }
        
    }
}
