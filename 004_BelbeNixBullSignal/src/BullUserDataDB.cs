/*
 * Static connection factory for the BullUser SQLite database, whose data source string comes from
 * DButils. Every CreateConnection overload ends in a new, unopened SQLiteConnection on
 * BullUserDSN, and the timeout and pooling values passed along do not change it. FormDetectDB uses
 * the name properties to locate the files it attaches.
 */
using System.Data;
using BelbeNix.Common;
using System.Data.SQLite;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Summary description for BullStore.
	/// </summary>
    public class BullUserDataDB
    {
        private BullUserDataDB() { }

        /// <summary>
        /// The name of the database.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                return "BullUser";
            }
        }

        public static string DBFileName
        {
            get
            {
                return "BullUser.sqlite";
            }
        }

        public static string LogFileName
        {
            get
            {
                return "BullUserData_Log.LDF";
            }
        }

        public static IDbConnection CreateConnection()
        {
            return CreateConnection(false);
        }

        public static string BullUserDSN
        {
            get
            {
                return DButils.DataSource(false, "BullUser");

            }
        }
        public static IDbConnection CreateConnection(bool pooling)
        {
            return CreateConnection(BullStore.DbTimeout, pooling);
        }

        public static IDbConnection CreateConnection(int timeOutSecs, bool pooling)
        {
            return new SQLiteConnection(BullUserDSN);
        }
 
    }
}
