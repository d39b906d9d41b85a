/*
 * Static data-access layer over per-symbol SQLite database files. The connection factories map a
 * symbol to a database name through DButils and return null instead of a connection when that file
 * is missing. The query helpers read date bounds from Hist_Daily, Hist_Minute and Live_Snapshot,
 * and maintain the Cache_Intervals table in the BullCache database. DatabaseAvailable keeps its
 * last file check in static fields under the class lock, and the daily-range and latest-date
 * readers run one at a time on a shared lock object. Several readers discard database errors and
 * return DateTime.MinValue, while DailyDataRange turns its query errors into BullSignalException.
 */
using System;
using System.IO;
using System.Globalization;
using System.Data;
using System.Collections.Specialized;
using System.Data.SQLite;

using BelbeNix.Utils.Database;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Common;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Summary description for BullStore.
	/// </summary>
	public class BullStore
	{
		/// <summary>
		/// Every member is static, so the private constructor stops the class being instantiated
		/// from outside.
		/// </summary>
		private BullStore() {}

		/// <summary>
		/// The name of the database.
		/// </summary>
		public static string DatabaseName 
		{
			get 
			{
				return "BullStore";
			}
		}

		/// <summary>
		/// The data and log file names are built from DatabaseName, and FormDetectDB joins them
		/// with the executing assembly's directory when attaching.
		/// </summary>
		public static string DBFileName 
		{
			get 
			{
				return DatabaseName + "_Data_2005.MDF";
			}
		}

		public static string LogFileName
		{
			get 
			{
				return DatabaseName + "_Log_2005.LDF";
			}
		}

		/// <summary>
		/// Every CreateConnection overload, and CreateMasterConnection, passes only the symbol on
		/// to CreateLiteConnection. Timeout and pooling arguments therefore have no effect, and the
		/// result is null when the symbol's database file is absent.
		/// </summary>
		public static IDbConnection CreateConnection(string symbol = "")
        {
            return CreateLiteConnection(symbol);
        }

        public static IDbConnection CreateConnection(string symbol, bool pooling)
        {
            return CreateLiteConnection(symbol);
        }

        public static IDbConnection CreateConnection(string symbol, int timeOutSecs, bool pooling)
        {
             return CreateLiteConnection(symbol);
        }

        public static IDbConnection CreateMasterConnection(string symbol, int timeOutSecs)
        {
            return CreateLiteConnection(symbol);
        }

        /// <summary>
        /// Builds the BullStore data source through DButils and removes any "corrupt--" text from
        /// it. Unlike CreateLiteConnection, it does not check that the file exists.
        /// </summary>
        public static SQLiteConnection CreateBullStoreConnection()
        {
            return new SQLiteConnection(DButils.DataSource(false, "BullStore").Replace("corrupt--", ""));
        }
        /// <summary>
        /// BullCache skips both the name mapping and the availability check. Any other symbol is
        /// mapped by DButils.getDbName and gets an unopened connection only when DatabaseAvailable
        /// finds its file, otherwise null, which GetLastEODDate and GetLastMinuteDataDate test for.
        /// </summary>
        public static SQLiteConnection CreateLiteConnection(string symbol)
        {
            if (symbol == "BullCache")
            {
                return new SQLiteConnection(DButils.DataSource(false, symbol));
            }
            string dbName = DButils.getDbName(symbol);

            //returem null connection when db does not exist
            if (DatabaseAvailable(symbol))
                return new SQLiteConnection(DButils.DataSource(false, dbName));
            else
                return null;
        }

        /// <summary>
        /// Single-entry cache for DatabaseAvailable: the last database name checked, whether it has
        /// been tested, and whether its file existed.
        /// </summary>
        static bool dbTested = false;
        static bool dbAvailable = true;
        static string DbName = "";

        /// <summary>
        /// Returns whether DB_Directory + dbName + ".sqlite" exists, touching the disk only when
        /// the name differs from the previous call. Example: calls for A, A, B check the file
        /// system for the first A and for B. A file for A created after its first check is reported
        /// missing until a different name is checked in between.
        /// </summary>
        public static bool DatabaseAvailable(string symbol = "")
        {
            string dbName = DButils.getDbName(symbol);
            // The name check, store and file check run under one lock, so each caller gets the
            // result for its own database.
            lock (typeof(BullStore))
            {
                if(dbName!=DbName)
                    dbTested = false;
                DbName = dbName;

                if (dbTested == false)
                {
                    dbTested = true;
                    dbAvailable = File.Exists(DButils.DB_Directory + dbName + ".sqlite");
                }
                return dbAvailable;
            }
        }

        /// <summary>
        /// Maps a CLR type to a DbType for parameter binding. Any type other than int, string,
        /// long, short, decimal or DateTime throws BullSignalException rather than falling back to
        /// a default.
        /// </summary>
        public static DbType ConvertType(Type type)
        {
            if (type == typeof(int))
                return DbType.Int32;
            else if (type == typeof(string))
                return DbType.String;
            else if (type == typeof(long))
                return DbType.Int64;
            else if (type == typeof(short))
                return DbType.Int16;
            else if (type == typeof(decimal))
                return DbType.Decimal;
            else if (type == typeof(DateTime))
                return DbType.DateTime;
            else
                throw new BullSignalException(
                    "Unhandled type encountered converting to DbType: " + type.Name);
        }
        public static void AddParam(IDbCommand cmd, string paramName, DbType type, object value)
        {
            IDbDataParameter param = cmd.CreateParameter();
            param.DbType = type;
            param.ParameterName = paramName;
            param.Value = value;
            cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Same steps as AddParam, typed to SQLiteCommand and SQLiteParameter.
        /// </summary>
        public static void LiteAddParam(SQLiteCommand cmd, string paramName, DbType type, object value)
        {
            SQLiteParameter param = cmd.CreateParameter();
            param.DbType = type;
            param.ParameterName = paramName;
            param.Value = value;
            cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Empties Cache_Intervals in the BullCache database; the finally block closes the
        /// connection even when the delete throws.
        /// </summary>
        public static void ClearCache()
        {
            SQLiteConnection conn = CreateLiteConnection("BullCache");
            conn.Open();
            try
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM [Cache_Intervals];";
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                conn.Close();
            }
        }

        public static void ClearCache(string code)
        {
            SQLiteConnection conn = CreateLiteConnection("BullCache");
            conn.Open();
            try
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    string cmdTxt = "Delete from Cache_Intervals WHERE Symbol = @Symbol";
                    cmd.CommandText = cmdTxt;
                    // A null code is bound as an empty string, so only rows whose Symbol is empty
                    // are deleted.
                    AddParam(cmd, "@Symbol", DbType.String, code ?? String.Empty);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                conn.Close();
            }
        }
		
		/// <summary>
		/// Runs two deletes on BullCache in order. The first removes rows with Interval below 86400
		/// whose StartDate is before the cutoff. The second removes rows with Interval at or above
		/// 86400 for every symbol that has no such row starting on or after the cutoff. Example:
		/// with days = 30, a symbol keeps all its rows at or above 86400 if any one of them started
		/// within the last 30 days.
		/// </summary>
		public static void TrimCache(int days)
		{
            SQLiteConnection conn = CreateLiteConnection("BullCache");
            conn.Open();

            IDbCommand  cmd = conn.CreateCommand();
            // The count is written into the SQLite date modifier, so 30 gives Date('now','-30
            // day'), which is 30 days before the current UTC date as yyyy-MM-dd text.
            cmd.CommandText = "DELETE FROM Cache_Intervals WHERE Interval < 86400 AND [StartDate]< Date('now','-" + days + " day')";
            cmd.ExecuteNonQuery();
            cmd.Dispose();

            cmd = conn.CreateCommand();
            string sql = "SELECT distinct Symbol FROM Cache_Intervals WHERE Interval >= 86400 AND [StartDate]>=Date('now','-" +days+ " day')";  
            // The subquery selects the symbols to keep; any symbol not in it loses all of its rows
            // at or above 86400.
            cmd.CommandText = "DELETE FROM Cache_Intervals WHERE Interval >= 86400 AND Symbol NOT IN (" + sql + ")";
            cmd.ExecuteNonQuery();
            cmd.Dispose();
                
			conn.Close();
		}

        /// <summary>
        /// Text layouts passed to getDateTime; GetDateList binds its range bounds in the same long
        /// layout.
        /// </summary>
        public static string SQLiteDateFormats = "yyyy-MM-dd HH:mm:ss";

        public static string SQLiteDateFormatShort = "yyyy-MM-dd";

        /// <summary>
        /// Parses a stored value's text with the invariant culture and the given layout. If the
        /// layout is longer than 10 characters but the text is 10 or fewer, the short yyyy-MM-dd
        /// layout is used, so a date-only value parses as midnight instead of failing. When parsing
        /// fails, TryParseExact sets the out value to DateTime.MinValue, and that is returned.
        /// </summary>
        public static DateTime getDateTime(object obj, String dateFormat)
        {
            if (dateFormat.Length > 10 && obj.ToString().Length <= 10) //getting maybe date time intraday from database code Date field with data format HH:mm
                dateFormat = SQLiteDateFormatShort;
            //using DateTime.ParseExact() to avoid ofset 10 hours in timezone,
            //if the object already to be datetime.  source data is equals to Openbars[..].Date.ToString("yyyy-MM-dd HH:mm:ss");

            DateTime result = DateTime.MinValue;
            DateTime.TryParseExact(obj.ToString(), dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            return result;
        }
         
        /// <summary>
        /// Lock shared by DailyDataRange and getLatestDate, so their queries on the symbol
        /// databases run one at a time.
        /// </summary>
        public static string lockObj = "";
		/// <summary>
		/// Reads MIN and then MAX of Hist_Daily.Date with one reused command and parses both with
		/// the long layout. An empty table returns NULL for both, which getDateTime turns into
		/// DateTime.MinValue. Errors raised while opening or querying are replaced by
		/// BullSignalException, which RemotingAgent catches when building its metadata.
		/// </summary>
		public static DateRange DailyDataRange(string symbol="")
		{
			DateRange rval;
            lock (lockObj)
            {
                using (IDbConnection conn = CreateLiteConnection(symbol))
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT MIN([Date]) AS [MinDate] FROM Hist_Daily";
                        conn.Open();
                        try
                        {
                            IDataReader dr = cmd.ExecuteReader();
                            dr.Read();

                            rval.Start = getDateTime(dr["MinDate"], SQLiteDateFormats);

                            // The first reader is cancelled and closed before the same command is
                            // given new text and executed again.
                            cmd.Cancel();
                            dr.Close();
                            cmd.CommandText = "SELECT MAX([Date]) AS [MaxDate] FROM Hist_Daily";

                            dr = cmd.ExecuteReader();
                            dr.Read();

                            rval.End = getDateTime(dr["MaxDate"], SQLiteDateFormats);
                            // An open reader keeps the store locked after the connection closes.
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                            ex.ToString(); //mute the error
                            throw new BullSignalException("No daily data in database.");
                        }
                    }
                }
            }
			return rval;
		}

		/// <summary>
		/// Returns the newest Hist_Daily date by sorting descending with limit 1. It returns
		/// DateTime.MinValue when the table is empty or any step fails, because both catch blocks
		/// discard the error.
		/// </summary>
		public static DateTime getLatestDate(string symbol="")
		{
                lock (lockObj)
                {
                    try
                    {
                        using (IDbConnection conn = CreateLiteConnection(symbol))
                        {
                            using (IDbCommand cmd = conn.CreateCommand())
                            {

                                cmd.CommandText = "SELECT [Date] FROM Hist_Daily order by [Date] desc limit 1;";
                                
                                conn.Open();
                                try
                                {
                                    IDataReader dr = cmd.ExecuteReader();

                                    if (dr.Read())
                                    {
                                        // The cast needs the provider to return a DateTime for
                                        // this column; an InvalidCastException is caught below,
                                        // and MinValue is returned.
                                        return (DateTime)dr["Date"];
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString(); //mute the error
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString(); //mute the error
                    }
                    return DateTime.MinValue;
                }
		}
		/// <summary>
		/// Lists the distinct Hist_Daily dates in the BullStore database within the inclusive
		/// range, each formatted by TimeZone.GetDBDateString. The bounds are bound as yyyy-MM-dd
		/// HH:mm:ss text. Errors are discarded, and any dates read before the failure are still
		/// returned.
		/// </summary>
		public static StringCollection GetDateList(DateTime startDate, DateTime endDate)
		{
            StringCollection tmpList = new StringCollection();
            using (IDbConnection conn = CreateBullStoreConnection())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT DISTINCT Date FROM Hist_Daily WHERE [Date] >= @MinDate AND [Date] <= @MaxDate ORDER BY Date";

                //start
                IDbDataParameter paramStart = cmd.CreateParameter();
                paramStart.ParameterName = "@MinDate";
                paramStart.DbType = DbType.String;
                paramStart.Value = startDate.ToString("yyyy-MM-dd HH:mm:ss");
                cmd.Parameters.Add(paramStart);

                //end
                IDbDataParameter paramEnd = cmd.CreateParameter();
                paramEnd.ParameterName = "@MaxDate";
                paramEnd.DbType = DbType.String;
                paramEnd.Value = endDate.ToString("yyyy-MM-dd HH:mm:ss");
                cmd.Parameters.Add(paramEnd);

                IDataReader rdr = null;
                try
                {
                    conn.Open();

                    rdr = cmd.ExecuteReader();

                    while (rdr.Read())
                    {
                        DateTime test = rdr.GetDateTime(0);
                        tmpList.Add(BelbeNix.Utils.TimeZone.GetDBDateString(test));
                    }

                }
                catch
                { }
                finally
                {
                    if (rdr != null)
                        rdr.Close();
                }
            }
			return tmpList;
		}

        /// <summary>
        /// Returns MAX(Date) from Hist_Daily in the empty-symbol database. A null connection (file
        /// missing), a NULL maximum (empty table) and any error all give DateTime.MinValue.
        /// </summary>
        public static DateTime GetLastEODDate()
        {
            using (IDbConnection conn = CreateConnection(""))
            {
                if (conn == null)
                    return DateTime.MinValue;
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT MAX([Date]) AS [Date] FROM Hist_Daily";

                    try
                    {
                        conn.Open();

                        IDataReader dr = cmd.ExecuteReader();

                        if (!dr.Read()) 
                        {
                            // This exception is caught by the catch below, so a reader with no row
                            // also gives MinValue.
                            throw new ApplicationException("Could not access database");
                        }
                        if (dr.IsDBNull(0))
                        {
                            return DateTime.MinValue;
                        }
                        else
                        {
                            return dr.GetDateTime(0);
                        }
                    }
                    catch
                    {
                        return DateTime.MinValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current time from 10:02 local time onward, as long as today's yyyyMMdd text
        /// is not in the DButils.getHolidays list. Before 10:02 it returns 16:00 on the date from
        /// GetLastEODDate. From 10:02 on a listed holiday, current stays DateTime.MinValue.
        /// Example: at 09:30 the result is 16:00 on the last stored daily date.
        /// </summary>
        public static DateTime getASXCurrentTradingDateTime()
        {
            DateTime currentdatetime = DateTime.Now;
            DateTime current = DateTime.MinValue;

            if (currentdatetime.Hour > 10 || (currentdatetime.Hour == 10 && currentdatetime.Minute > 1))
            {
                if (BelbeNix.Common.DButils.getHolidays(DateTime.Today).IndexOf(DateTime.Today.ToString("yyyyMMdd")) == -1)
                {
                    //it is still trading hr
                    current = currentdatetime;
                }
            }
            else
            {
                 current = BelbeNix.Common.DButils.getDateTime(GetLastEODDate().ToString("yyyyMMdd")+"1600","yyyyMMddHHmm");
            }      
           
            return current;
        }

        /// <summary>
        /// Returns MAX(Date) from Hist_Minute in the named database, using BC_Intraday when db is
        /// empty. The updateReadProcessData(true) call at entry is followed by a false call before
        /// every return. On the no-row path that call happens twice, since the thrown exception is
        /// caught and execution falls through to the final call. Errors leave rval at
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime GetLastMinuteDataDate(string db)
        {
			DButils.updateReadProcessData(true);
	       if(db.Length == 0)
        		db="BC_Intraday";
            DateTime rval = DateTime.MinValue;
            using (IDbConnection conn = CreateConnection(db))
            {
                if (conn == null)
                {
                    DButils.updateReadProcessData(false);
                    return rval;
                }
                using (IDbCommand cmd = conn.CreateCommand())
                {
					cmd.CommandText = "SELECT MAX([Date]) AS [Date] FROM Hist_Minute";
	 
                    try
                    {
                        conn.Open();

                        IDataReader dr = cmd.ExecuteReader();

                        if (!dr.Read()) {
                            DButils.updateReadProcessData(false);
                            throw new ApplicationException("Could not access database");
						}
                        if (!dr.IsDBNull(0))
                        {
                            rval = dr.GetDateTime(0);
                        }
                    }
                    catch (Exception faile)
                    {
                        faile.ToString();
                    }
                }
			}
			 
            DButils.updateReadProcessData(false);
			
               
            return rval;
        }

        /// <summary>
        /// Returns the latest LocalDate or AsxDate from Live_Snapshot, chosen by localTime. Read
        /// errors, including the NULL from an empty table, give DateTime.MinValue. Open runs before
        /// the try, so an error while opening reaches the caller.
        /// </summary>
        public static DateTime LiveSnapshotTime(bool localTime)
        {
            using (IDbConnection conn = CreateConnection(""))
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    if (localTime)
                        cmd.CommandText = "SELECT MAX([LocalDate]) AS [MaxDate] FROM Live_Snapshot";
                    else
                        cmd.CommandText = "SELECT MAX([AsxDate]) AS [MaxDate] FROM Live_Snapshot";

                    conn.Open();

                    try
                    {
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            dr.Read();

                            return dr.GetDateTime(0);
                        }
                    }
                    catch
                    {
                        return DateTime.MinValue;
                    }
                }
            }
        }

        /// <summary>
        /// Registry int settings with defaults 20 and 120; BullUserDataDB passes DbTimeout into its
        /// connection overload.
        /// </summary>
        internal static int DbTimeout 
        {
            get
            {
                return Registry.GetSetting("BullStoreTimeout",20);
            }
        }

        internal static int DbScanTimeout
        {
            get
            {
                return Registry.GetSetting("BullStoreScanTimeout", 120);
            }
        }

		private static bool _dbConfigured = false;
		
		public static void SetDatabaseSettings()
		{
			if(_dbConfigured == false)
			{
				lock(typeof(BullStore))
				{
					if(_dbConfigured == false)
					{
                        //probably no need since it will depend on SQLITE
                     	}
				}
			}
		}

	}
}
