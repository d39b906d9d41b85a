/*
 * Loads daily-or-longer price intervals for a symbol from a local SQLite store, then may hand off
 * to server requests for newer or live data. Intraday periods go straight to a cached remoting
 * request. For daily and longer periods it runs a fixed sequence. It walks the data chains
 * backwards to find symbol renames and cumulative dilution. It queries daily rows per chain
 * segment, scales them, and fills gap days with previous-close bars. It then attaches security
 * details and converts the period before raising NewIntervalData. RunRequest then picks one
 * follow-up (remoting, snapshot, or plain completion) from `_lastFromBullStore` and the flags.
 * Inner request events are relayed, and `_lastInterval` is shared so incoming daily updates can be
 * merged into the newest bar.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections;

using BelbeNix.Common;
using BelbeNix.Data;
using PeriodInfo = BelbeNix.Data.PeriodInfo;

namespace BelbeNix.BullSignal.Interval
{
	using Interval = BelbeNix.Data.Interval;

	public class BullStoreIntervalRequest : IntervalRequest
	{
		/// <summary>
		/// Stays MinValue until RunBullStoreRequest emits data, so RunRequest reads MinValue as
		/// "the store had nothing" when choosing its follow-up request.
		/// </summary>
		private DateTime				_lastFromBullStore				= DateTime.MinValue;	// this is also the StartTime of the Interval we'll expect to receive that's unclosed (might not be 0) (it's combined with what we get in the response so we won't know where it came from
		/// <summary>
		/// When set and the store yields no rows, no Fail is raised from the store path; a remoting
		/// request runs instead.
		/// </summary>
		private bool					_checkServerIfNotFound;
        /// <summary>
        /// Holds the SQLite command currently reading chains or daily rows; `_curCmd` holds the
        /// security-details command that Cancel aborts.
        /// </summary>
        private SQLiteCommand			_liteCurCmd;
		private IDbConnection			_conn;
		private IDbCommand				_curCmd;
		/// <summary>
		/// Follow-up request (cached remoting or snapshot) whose events are relayed; replaced by
		/// `_interdayRequest` when a longer-period subscription switches to daily updates.
		/// </summary>
		private IntervalRequest			_innerRequest;
		private IntervalRequest			_interdayRequest;
		/// <summary>
		/// Newest interval seen from the store or the inner request; the base that interday updates
		/// are combined with.
		/// </summary>
		private Interval				_lastInterval;
		/// <summary>
		/// Set once store data has been emitted, after which an inner failure is reported as
		/// completion instead of Fail.
		/// </summary>
		private bool					_anyDataFound;
		/// <summary>
		/// Extra interval added after the stored daily rows, only when it starts later than the
		/// last stored row.
		/// </summary>
		private Interval				_appendInterval;

		/// <summary>
		/// The connection comes from the store for this symbol and is opened and closed per store
		/// request, not here.
		/// </summary>
		public BullStoreIntervalRequest(string symbol) : base()
		{
			_conn			= BullStore.CreateConnection(symbol);
		}

		/// <summary>
		/// Copies settings from `rq` through the base constructor and opens no connection yet.
		/// </summary>
		public BullStoreIntervalRequest(IntervalRequest rq) : base(rq)
		{
			_conn			= BullStore.CreateConnection(rq.Symbol);
		}

		public IDbConnection Connection
		{
			get { return _conn; }
			set 
			{ 
				// Like the other setters, this must run before the request starts; a null value is
				// rejected with NullReferenceException.
				CheckNotStarted("Connection");
				if (value == null)
					throw new NullReferenceException("Connection cannot be null.");
				_conn = value; 
			}
		}

		public bool CheckServerIfNotFound
		{
			get { return _checkServerIfNotFound; }
			set 
			{
				CheckNotStarted("CheckServerIfNotFound");
				_checkServerIfNotFound = value; 
			}
		}

		internal Interval AppendInterval
		{
			get { return _appendInterval; }
			set 
			{
				CheckNotStarted("AppendInterval");
				_appendInterval = value;
			}
		}

        /// <summary>
        /// Branch order for daily and longer periods: subscription with stored data resumes from
        /// the last stored date, no stored data with CheckServerIfNotFound asks the server,
        /// snapshot inclusion without subscription fetches a snapshot, anything else completes at
        /// once. A subscription with no stored data and CheckServerIfNotFound off therefore just
        /// completes.
        /// </summary>
        protected override void RunRequest()
        {
            if (Period < PeriodInfo.IntDaily)
            {
                RunRemotingRequest();
            }
            else if (Period >= PeriodInfo.IntDaily)
            {
                RunBullStoreRequest();

                // This check runs after RunBullStoreRequest has already emitted its data.
                if (AppendInterval != null && Subscribe)
                    throw new InvalidOperationException("Can not provide appended intervals to a subscription request.");

                if (Subscribe && _lastFromBullStore != DateTime.MinValue)
                    RunRemotingRequest();
                else if (_checkServerIfNotFound && _lastFromBullStore == DateTime.MinValue)
                    RunRemotingRequest();
                else if (_includeSnapshotData && !Subscribe)
                    RunSnapshotRequest();
                else
                    OnSnapshotComplete(EventArgs.Empty);
            }       
        }

		/// <summary>
		/// Errors from the provider while aborting the running command are swallowed, so Cancel
		/// always reaches the inner requests.
		/// </summary>
		public override void Cancel()
		{
			base.Cancel ();
			if (_curCmd != null)
			{
				try
				{
					_curCmd.Cancel();
				}
				catch {}
			}
			if (_innerRequest != null)
				_innerRequest.Cancel ();
			if (_interdayRequest != null)
				_interdayRequest.Cancel ();
		}

		/// <summary>
		/// Selects Data_Chains rows for the symbol, newest Change_Date first, limited to dates at
		/// or before maxDate. DateTime.MaxValue drops the date filter, which the first pass of
		/// LoadDataChains relies on.
		/// </summary>
		private SQLiteCommand BuildDataChainCommand(string symbol, DateTime maxDate) 
		{
			SQLiteCommand curCmd = (SQLiteCommand)_conn.CreateCommand();

			string sqlText			= "SELECT Change_Date, Data_Symbol, Dilution_Factor,Description FROM Data_Chains WHERE Symbol like @symbol";
			if (maxDate != DateTime.MaxValue)
			{
				sqlText				+= " AND Change_Date <= @maxDate";
				BullStore.AddParam(curCmd, "@maxDate", DbType.DateTime, maxDate);
			}

			curCmd.CommandText		= sqlText + " ORDER BY Change_Date DESC";
			curCmd.CommandType		= CommandType.Text;
			string addSymbol = "";
			if (_conn.ConnectionString.ToLower().IndexOf("BullStore.sqlite".ToLower())>-1)
			{
				addSymbol = "";
			}
			BullStore.AddParam(curCmd, "@symbol", DbType.String, symbol + addSymbol);
			return curCmd;
		}
		/// <summary>
		/// Same query, but appending "%" makes LIKE match every symbol starting with the given
		/// text.
		/// </summary>
		private SQLiteCommand LiteBuildDataChainCommand(string symbol, DateTime maxDate)
		{
			SQLiteCommand curCmd = (SQLiteCommand)_conn.CreateCommand();

			string sqlText			= "SELECT Change_Date, Data_Symbol, Dilution_Factor,Description FROM Data_Chains WHERE Symbol like @symbol";
			if (maxDate != DateTime.MaxValue)
			{
				sqlText				+= " AND Change_Date <= @maxDate";
				BullStore.AddParam(curCmd, "@maxDate", DbType.DateTime, maxDate);
			}

			curCmd.CommandText		= sqlText + " ORDER BY Change_Date DESC";
			curCmd.CommandType		= CommandType.Text;
			BullStore.AddParam(curCmd, "@symbol", DbType.String, symbol + "%");
			return curCmd;
		}
		private SQLiteCommand LiteBuildDailyChainCommand(string symbol, DateTime startDate, DateTime endDate) 
		{
			if (MaxDate < endDate)
				endDate = MaxDate;
			if (MinDate > startDate)
				startDate = MinDate;
			if (startDate > endDate)
				return null;

			SQLiteCommand cmd			= (SQLiteCommand)_conn.CreateCommand();
			cmd.CommandText = @"
SELECT
	[Date] AS [Start_Date],
	[Date] AS [End_Date],
	[Open]	* (CASE WHEN @adjustData='Y' THEN [Dilution_Factor] ELSE 1 END) AS [Open],
	[High]	* (CASE WHEN @adjustData='Y' THEN [Dilution_Factor] ELSE 1 END) AS [High],
	[Low]	* (CASE WHEN @adjustData='Y' THEN [Dilution_Factor] ELSE 1 END) AS [Low],
	[Close]	* (CASE WHEN @adjustData='Y' THEN [Dilution_Factor] ELSE 1 END) AS [Close],
	[Volume] / (CASE WHEN @adjustData='Y' THEN [Dilution_Factor] ELSE 1 END) AS [Volume],
	[Value],
	[Trades]

	FROM [Hist_Daily]
	WHERE [Symbol] = @symbol
		AND [Date] BETWEEN @firstDate AND @lastDate
	
	ORDER BY 
		CASE @order WHEN 'DESC' THEN [Date] END DESC,
		CASE @order WHEN 'ASC' THEN [Date] END
";

			// Open ends become 1900 and 2100 so BETWEEN always has both bounds; after this the two
			// checks below always add their parameters.
			if (startDate == DateTime.MinValue)
				startDate = new DateTime(1900, 01, 01);
			if (endDate == DateTime.MaxValue)
				endDate = new DateTime(2100, 01, 01);
			BullStore.LiteAddParam(cmd, "@symbol", DbType.String, symbol);
			BullStore.LiteAddParam(cmd, "@order", DbType.String, "ASC");
			BullStore.LiteAddParam(cmd, "@adjustData", DbType.String, "N");
			if (startDate != DateTime.MinValue)
				BullStore.AddParam(cmd, "@firstDate", DbType.DateTime, startDate);
			if (endDate != DateTime.MaxValue)
				BullStore.AddParam(cmd, "@lastDate", DbType.DateTime, endDate);
			return cmd;
		}
		/// <summary>
		/// Stored-procedure form of the daily query with the same clamping; open ends are left out
		/// rather than replaced.
		/// </summary>
		private IDbCommand BuildDailyChainCommand(string symbol, DateTime startDate, DateTime endDate) 
		{
			if (MaxDate < endDate)
				endDate = MaxDate;
			if (MinDate > startDate)
				startDate = MinDate;
			if (startDate > endDate)
				return null;

			IDbCommand cmd			= _conn.CreateCommand();
			cmd.CommandText			= "Interval_Daily";
			cmd.CommandType			= CommandType.StoredProcedure;
			BullStore.AddParam(cmd, "@symbol", DbType.String, symbol);
			BullStore.AddParam(cmd, "@order", DbType.String, "ASC");
			BullStore.AddParam(cmd, "@multiplier", DbType.Int32, 1);
			BullStore.AddParam(cmd, "@adjustData", DbType.String, "N");
			if (startDate != DateTime.MinValue)
				BullStore.AddParam(cmd, "@firstDate", DbType.DateTime, startDate);
			if (endDate != DateTime.MaxValue)
				BullStore.AddParam(cmd, "@lastDate", DbType.DateTime, endDate);
			return cmd;
		}

		/// <summary>
		/// Returns the Securities row plus names for the first 2, 4 and 6 characters of IndustryID
		/// and for the full IndustryID. It uses the full Symbol, not the stripped one used for
		/// chains.
		/// </summary>
		private IDbCommand BuildSecurityDataCommand() 
		{
			IDbCommand curCmd = _conn.CreateCommand();
			curCmd.CommandText = @"SELECT s.*,
					(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,2)) AS [Sector],
					(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,4)) AS [Industry_Group],
					(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,6)) AS [Industry],
					(SELECT [Name] FROM Industry_Groups WHERE IndustryID=s.IndustryID) AS [Sub_Industry]
					FROM Securities AS s WHERE Symbol=@symbol";
			curCmd.CommandType = CommandType.Text;
			BullStore.AddParam(curCmd, "@symbol", DbType.String, Symbol);
			return curCmd;
		}

		/// <summary>
		/// The connection is opened here and closed in finally, so the early returns on
		/// cancellation also close it. Callers check Cancelled rather than rely on any result.
		/// </summary>
		private void RunBullStoreRequest()
		{
			if (Cancelled)
				return;
			if (_conn == null)
				throw new InvalidOperationException("connection is not available");
			_conn.Open();
			try
			{
                #region Load Data Chains
				ArrayList chains		= LoadDataChains();
				if (Cancelled)
					return;
                #endregion

                #region Load Daily Data
				IntervalCollection q	= LoadDailyData(chains);
				if (Cancelled)
					return;
                #endregion


                // An empty result raises Fail unless CheckServerIfNotFound hands the case to the
                // remoting request that RunRequest starts next.
                if (q.Count > 0)
				{
                    #region Load Security data if found
					LoadSecurityDetails(q);
					if (Cancelled)
						return;
                    #endregion


                    #region Append Data

					// Append data if exists and isn't already appended
					if (AppendInterval != null && AppendInterval.StartTime > q[q.Count - 1].StartTime)
						q.Add(AppendInterval);

                    #endregion


                    #region Convert to a different periodicity

					// Convert pattern if need to be
					if (Period != PeriodInfo.IntDaily)
					{
						try
						{
							// Conversion from daily to Period, with RollingPeriod, also covers an
							// appended interval; any error is wrapped in BullSignalException.
							q = IntervalCollection.ConvertPeriod(q, Period, RollingPeriod, false);
						}
						catch (Exception ex)
						{
							throw new BullSignalException("Period could not be converted", ex);
						}
					}

                    #endregion


                    #region transfer to an ArrayList for use

					// Keeps only the newest MaxRecords bars, e.g. 500 bars with MaxRecords 200
					// removes the first 300.
					if (MaxRecords < q.Count)
						q.RemoveRange(0, q.Count - MaxRecords);
					_lastInterval		= q[q.Count - 1];
					
					// This EndTime becomes the lower bound for any remoting or snapshot request
					// that follows.
					_lastFromBullStore	= _lastInterval.EndTime;

					OnNewIntervalData(new NewIntervalDataEventArgs(q));
					_anyDataFound		= true;

					#endregion
				}
				else
				{
					if (!_checkServerIfNotFound)
						OnFail(new SymbolFailEventArgs(Symbol));
				}
			}
			finally
			{
				if (_conn != null)
					_conn.Close();
			}
		}

		/// <summary>
		/// Starts with the link (MaxValue, symbol, 1) and queries backwards. Each row moves maxDate
		/// to its Change_Date and may add a link carrying the product of dilutions so far. Take
		/// symbol B with one row (date D, A, 2): this gives [(Max,B,1),(D,A,2)], reversed to
		/// [(D,A,2),(Max,B,1)]. LoadDailyData then reads A before D scaled by 2, and B from D on.
		/// </summary>
		private ArrayList LoadDataChains()
		{
			/* Data Chains
			 * 
			 *  To load timeseries data properly we need to track changes through time.
			 *  We do that in BullStore for each symbol by recording a list of
			 *  symbol changes.  This list indicates what dilution factor the data has.
			 *  Dates are increasing, Diluttion Factors are cumulative and increasing.
			 *  
			 *  We take one run of information and start at the beginning.  The first
			 *  date request we use "null" as the date and work backwards.  What each request
			 *  does is gather a list of symbols and dilution factors.  This is the first 'run'
			 *  of requests.  When the request has a 'null' symbol we've reached the end
			 *  and send out the requests in order with correct execution of data.  We also build
			 *  up the cumulating dilution factors along the way, making two passes important.
			 *  Price data done this way doesn't matter our results are the same.
			 * 
			 *  BullTrader stores price data AS RECORDED.  So when normalization occurs
			 *  price data is also affected.  This isn't a problem as BullTrader's methods
			 *  are intelligent enough to figure out what the effect is. 
			 * 
			 */
			string symbol			= DButils.getOnlySymbol(Symbol);
			// this will get the data chains table which will say the date when a Symbol changed to Data Symbol
			ArrayList chains		= new ArrayList();
			ChainLink chain			= new ChainLink(DateTime.MaxValue, symbol, 1);
			chains.Add(chain);

			// With neither option set, only the single current-symbol link is returned and no
			// query runs.
			if (ChainSymbols || AdjustData)
			{
				decimal cumDilution		= 1;
				string anySymbol		= symbol;
				DateTime maxDate		= DateTime.MaxValue;
				string nextSymbol		= anySymbol;
				bool loopDone			= false;

				while(!loopDone)
				{
					bool addRecordFlag		= true;
					SQLiteCommand curCmd	= _liteCurCmd= BuildDataChainCommand(anySymbol, maxDate);
					try
					{
						using (SQLiteDataReader rdr = curCmd.ExecuteReader())
						{
							// A null result on cancellation is never used, because
							// RunBullStoreRequest checks Cancelled first.
							if (Cancelled)
								return null;

							nextSymbol = anySymbol;
							while(rdr.Read() && !Cancelled)
							{
								addRecordFlag = true;
								maxDate = rdr.GetDateTime(0);
								if (rdr.GetString(1) != anySymbol)
									nextSymbol = rdr.GetString(1);

								decimal dilution	= rdr.GetDecimal(2);
								string descr		= rdr["Description"].ToString();

								// A zero factor counts as 1, and with AdjustData off every factor
								// is 1, so only symbol changes and class changes create links.
								if (dilution == 0 || !AdjustData)
									dilution		= 1;
								if (!ChainSymbols)
									nextSymbol		= anySymbol;

								if (dilution != 1 || nextSymbol != anySymbol || descr.IndexOf("Class Change") > -1)
								{
									cumDilution		*= dilution;
									ChainLink newChain= new ChainLink(maxDate, nextSymbol, cumDilution);
									// For an exact "Class Change" the link is skipped if its
									// symbol is already chained and the previous link's symbol has
									// three characters. Skipping also ends the outer loop; adding
									// it stops reading further rows.
									if (descr == "Class Change")
									{
										ChainLink pervChain = (ChainLink)chains[chains.Count - 1];
										foreach (object o in chains)
											if (((ChainLink)o).DataSymbol == newChain.DataSymbol && pervChain.DataSymbol.Length == 3)
											{
												addRecordFlag = false;
												break;
											}
									}
									if (addRecordFlag)
									{
										chains.Add(newChain);
										if (descr == "Class Change")
											break;
									}
								}
							}
						}
					}
					finally
					{
						curCmd?.Dispose ();
					}
					// The walk ends when no row pointed to another symbol; otherwise the next pass
					// queries the new symbol below the last date read.
					if (nextSymbol == anySymbol)
						loopDone		= true;
					else
						anySymbol		= nextSymbol;

					if (addRecordFlag == false)
						loopDone = true;
				}
				// Oldest link first, with the MaxValue link last, as LoadDailyData expects.
				chains.Reverse();
			}
			return chains;
		}

		/// <summary>
		/// Sets Description from the first row. With GetSecurityData it copies each column into a
		/// case-insensitive table; a column whose read or Add throws, such as a repeated name, is
		/// skipped.
		/// </summary>
		private void LoadSecurityDetails(IntervalCollection ic)
		{
			if (Cancelled)
				return;
			/*
			 * Securities
			 *  Other information related to securities that don't define
			 *  a time series can be kept here if needed. Works the same as
			 *  data chains.  Note that symbols are kept in a hash table by key
			 *  (property) lookup thus it will be confusing when two symbols have
			 *  entries at the same key value.
			 * 
			 */
			IDbCommand curCmd	= _curCmd = BuildSecurityDataCommand();
			try
			{
				using (IDataReader rdr = curCmd.ExecuteReader())
				{
					if (Cancelled)
						return;
					if (rdr.Read())
						ic.Description = rdr.GetString(rdr.GetOrdinal("Description"));
					if (GetSecurityData)
					{
						ic.SecurityData = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
						for (int i = 0; i < rdr.FieldCount; i++)
						{
							try 
							{
								ic.SecurityData.Add(rdr.GetName(i), rdr.GetValue(i)); 
							}
							catch {}
						}
					}
				}
			}
			finally
			{
				curCmd?.Dispose ();
			}
		}

		/// <summary>
		/// Each chain link covers the dates from the previous link's ChangeDate up to the day
		/// before its own. Rows are read with that link's data symbol and cumulative dilution and
		/// appended in order.
		/// </summary>
		private IntervalCollection LoadDailyData(ArrayList chains)
		{
			IntervalCollection output = new IntervalCollection(Symbol, PeriodInfo.IntDaily);
			string dbName = "";
			// A dotted Symbol yields a database name that prefixes each bar's symbol; holiday
			// filtering below applies only when there is no such prefix.
			if (Symbol.IndexOf(".") > -1)
				dbName = BelbeNix.Common.DButils.getDbName(Symbol);
			if (dbName.Length > 0)
				dbName += ".";			
			DateTime last			= DateTime.MinValue;	// this is our daily elements start date
			foreach(ChainLink chain in chains)
			{
				DateTime next		= chain.ChangeDate;
				if (next != DateTime.MaxValue)
					next			= next.AddDays(-1);
				_liteCurCmd			= LiteBuildDailyChainCommand(chain.DataSymbol, last, next);
				// A segment that is out of range is skipped without advancing `last`; the next
				// segment's start is still raised to MinDate by the clamp.
				if (_liteCurCmd != null)
				{
					string holidaysForSymbol = "";
					// Holidays are fetched once per segment, keyed from the segment start.
					if (!BelbeNix.Common.Utils.ShowHolidays && dbName.Length == 0)
						holidaysForSymbol = DButils.getHolidays(last);
					using (_liteCurCmd)
					{
						using (SQLiteDataReader rdr = _liteCurCmd.ExecuteReader())
						{
							// (!!! remember if another read is processing then we're not done here
							// so we need to cancel the other processes before we exit this (or request) method
							if (Cancelled)
								return null;

							// Prices are multiplied by the cumulative dilution and rounded, volume
							// and trades are divided by it, and Value is left unscaled.
							decimal dilution		= chain.CumulativeDilution;
							DateTime curDate		= DateTime.MinValue;
							DateTime compareCurDate = DateTime.MinValue;
							Interval si				= null;
                            
                            bool showHolidays = true;

							while(rdr.Read() && !Cancelled)
							{
                                curDate = rdr.GetDateTime(0);
                                if (curDate > MaxDate)
                                    break;
                                               
                                // After the first bar, each date produced by getNextWeekDay after
                                // the previous row and before the current one gets a flat bar at
                                // `si`'s close. With ShowHolidays off, `showHolidays` turns false
                                // and no gap bars are added for the rest of the segment.
                                if (compareCurDate > DateTime.MinValue && si !=null)
                                {
                                    compareCurDate = BelbeNix.Common.Utils.getNextWeekDay(compareCurDate);
                                    while (curDate > compareCurDate)
                                    {
                                        // if there are new dates in the middle of the interval, fill them in
                                        if (!BelbeNix.Common.Utils.ShowHolidays)
                                            showHolidays = false;
                                        if (showHolidays)
                                        {
                                            output.Add(this.createDailyIntervalWithPreviousClose(si, compareCurDate));
                                        }
                                        compareCurDate = BelbeNix.Common.Utils.getNextWeekDay(compareCurDate);
                                    }
                                }
                                else
                                    compareCurDate = curDate;

								// Saturday and Sunday rows are dropped, as are rows whose yyyyMMdd
								// date appears in the holiday string.
								if (curDate.DayOfWeek != DayOfWeek.Sunday && curDate.DayOfWeek != DayOfWeek.Saturday)
                                {
                                    if (holidaysForSymbol.Length == 0 || (holidaysForSymbol.Length > 0 && holidaysForSymbol.IndexOf(curDate.ToString("yyyyMMdd")) == -1)) 
                                    {
                                        si				= new SymbolInterval(dbName + chain.DataSymbol, curDate,
													rdr.GetDateTime(1),
													Dilute(rdr.GetDecimal(2), dilution),
													Dilute(rdr.GetDecimal(3), dilution),
													Dilute(rdr.GetDecimal(4), dilution),
													Dilute(rdr.GetDecimal(5), dilution),
													(ulong)(rdr.GetDecimal(6)/dilution),
													rdr.GetDecimal(7),
													(uint)(rdr.GetDecimal(8) / dilution),
													0);
                                        // A zero-close bar is not output but remains `si`, the
                                        // base for later gap bars.
                                        if (si.Close != 0) //bad data close can be 0
                                            output.Add(si);
                                    }
                                }
							}
							// Runs after each segment, so trailing holiday bars can be added per
							// segment.
							fillRightMostDataIfHolidayForDailyData(output);
						}
					}
					// The next segment starts on this link's change date.
					last				= chain.ChangeDate;
				}
			}
			return output;
		}
        /// <summary>
        /// Only with ShowHolidays on, it appends flat previous-close bars for following dates that
        /// are before today and listed as holidays. It stops at the first date that is not a
        /// holiday, and the list is fetched once, keyed to the first such date.
        /// </summary>
        private void fillRightMostDataIfHolidayForDailyData(IntervalCollection ic)
        {
            if (!BelbeNix.Common.Utils.ShowHolidays)
                return;
            if (ic.Count == 0)
                return;

            DateTime todayDateTime = DateTime.Today;
            Interval lastInterval = ic[ic.Count - 1];
            TimeSpan dateDiff = todayDateTime.Subtract(lastInterval.StartTime);
            if (dateDiff.TotalDays > 0)
            {
                DateTime lastIntervalStartTimeDateTime = BelbeNix.Common.Utils.getNextWeekDay(lastInterval.StartTime);
                string holidaysForSymbol = DButils.getHolidays(lastIntervalStartTimeDateTime);
                dateDiff = todayDateTime.Subtract(lastIntervalStartTimeDateTime);
                while (dateDiff.TotalDays > 0 && holidaysForSymbol.IndexOf(lastIntervalStartTimeDateTime.ToString("yyyyMMdd"))>-1)
                {
                    ic.Add(createDailyIntervalWithPreviousClose(lastInterval, lastIntervalStartTimeDateTime));
                    lastIntervalStartTimeDateTime = BelbeNix.Common.Utils.getNextWeekDay(lastIntervalStartTimeDateTime);
                    dateDiff = todayDateTime.Subtract(lastIntervalStartTimeDateTime);
                }
            }
        }
        /// <summary>
        /// Open, high, low and close all equal the previous close, volume, value and trades are
        /// zero, and start equals end. The previous interval must be a SymbolInterval for the cast.
        /// </summary>
        private Interval createDailyIntervalWithPreviousClose(Interval prevInterval, DateTime curDate)
        {
            return new SymbolInterval(((SymbolInterval)prevInterval).Symbol, curDate, curDate,
                prevInterval.Close,
                prevInterval.Close,
                prevInterval.Close,
                prevInterval.Close,
                0,
                0,
                0,
                0);
        }
		/// <summary>
		/// E.g. 10.12345 × 0.5 = 5.061725, rounded with Math.Round's default to-even rule at 4
		/// places gives 5.0617.
		/// </summary>
		private decimal Dilute(decimal data, decimal dilution)
		{
			return Math.Round(data * dilution, 4);
		}

		private void RunRemotingRequest()
		{
			// start server request from earlier than or equal to 2 days before the last seen date
			DateTime lastFetched	= MinDate > _lastFromBullStore	? MinDate : _lastFromBullStore;
			// For periods longer than daily the start is rounded down to the period start, so the
			// partial period is fetched whole.
			if ((Period > PeriodInfo.IntDaily) && (lastFetched > DateTime.MinValue))
				lastFetched			= PeriodInfo.RoundDown(lastFetched, Period);
	
			_innerRequest			= new CacheIntervalRequest(this, new RemotingIntervalRequest(this));
			_innerRequest.NewIntervalData += new NewIntervalDataEventHandler(_innerRequest_NewIntervalData);
			_innerRequest.Fail		+= new FailEventHandler(_innerRequest_Fail);
			_innerRequest.SnapshotComplete += new EventHandler(_innerRequest_SnapshotComplete);
			_innerRequest.MinDate	= lastFetched;
			// IT maybe that bullstoreintervalrequest to many types of cached data was already created from _lastFromBullStore so minimizing the overall time used for this request
			// Then it handles all daily data type.
			_innerRequest.Subscribe	= Subscribe && !(Period > PeriodInfo.IntDaily);
			_innerRequest.Period	= Period;
			_innerRequest.Start();
		}

		/// <summary>
		/// Cancels the inner request and subscribes to daily updates from today; each update is
		/// merged into the current bar by `_interdayRequest_NewIntervalData`.
		/// </summary>
		private void RunInterdaySubscribeRequest()
		{
			_innerRequest.NewIntervalData -= new NewIntervalDataEventHandler(_interdayRequest_NewIntervalData);
			_innerRequest.Fail		-= new FailEventHandler(_innerRequest_Fail);
			_innerRequest.SnapshotComplete -= new EventHandler(_innerRequest_SnapshotComplete);
			_innerRequest.Cancel();
			_innerRequest = null;

			_interdayRequest		= new RemotingIntervalRequest(this);
			_interdayRequest.NewIntervalData += new NewIntervalDataEventHandler(_interdayRequest_NewIntervalData);
			_interdayRequest.Fail	+= new FailEventHandler(_innerRequest_Fail);
			_interdayRequest.MinDate= DateTime.Today;
			_interdayRequest.Subscribe= true;
			_interdayRequest.Period	= PeriodInfo.IntDaily;
			_interdayRequest.Start();
		}

		private void RunSnapshotRequest()
		{
			DateTime lastFetched	= MinDate > _lastFromBullStore	? MinDate : _lastFromBullStore;

			// Starts at midnight of the day after the later of MinDate and the last stored
			// EndTime, so stored days are not fetched again.
			lastFetched				= lastFetched.Date.AddDays(1);

			_innerRequest			= new SnapshotIntervalRequest(this);

			_innerRequest.NewIntervalData += new NewIntervalDataEventHandler(_interdayRequest_NewIntervalData);
			_innerRequest.Fail		+= new FailEventHandler(_innerRequest_Fail);
			_innerRequest.SnapshotComplete += new EventHandler(_innerRequest_SnapshotComplete);
			_innerRequest.MinDate	= lastFetched;
			// IT maybe that bullstoreintervalrequest to many types of cached data was already created from _lastFromBullStore so minimizing the overall time used for this request
			// Then it handles all daily data type.
			_innerRequest.Subscribe	= false;
			_innerRequest.Period	= PeriodInfo.IntDaily;
			_innerRequest.Start();
		}

		/// <summary>
		/// For periods longer than daily with a subscription, completion of the catch-up request
		/// starts the daily subscription.
		/// </summary>
		private void _innerRequest_SnapshotComplete(object sender, EventArgs e)
		{
			OnSnapshotComplete(e);
			if ((Period > PeriodInfo.IntDaily) && Subscribe)
				RunInterdaySubscribeRequest();
		}

		private void _innerRequest_Fail(object sender, FailEventArgs e)
		{
			// Once store data has been emitted, an inner failure becomes plain completion so that
			// data stands.
			if (_anyDataFound)
				OnSnapshotComplete(EventArgs.Empty);
			else
				OnFail(e);
		}

		/// <summary>
		/// Relays the data and keeps `_lastInterval` at the latest EndTime seen, for later merging.
		/// </summary>
		private void _innerRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			OnNewIntervalData(e);
			if (e.IntervalCollection.Count > 0)
			{
				Interval last		= e.IntervalCollection[e.IntervalCollection.Count - 1];
				if (_lastInterval == null || last.EndTime > _lastInterval.EndTime)
					_lastInterval	= last;
			}
		}

		/// <summary>
		/// Takes the last incoming daily bar. If it falls in the same Period as `_lastInterval`, a
		/// clone of `_lastInterval` is combined with it and emitted, so each update builds on the
		/// unchanged base rather than on earlier updates. Otherwise the daily bar is emitted alone,
		/// labelled with Period.
		/// </summary>
		private void _interdayRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			if (e.IntervalCollection.Count > 0)
			{
				IntervalCollection ic	= new IntervalCollection();
				ic.Symbol				= e.IntervalCollection.Symbol;
				ic.Description			= e.IntervalCollection.Description;

				Interval priorInterval	= e.IntervalCollection[e.IntervalCollection.Count - 1];
				Interval merged;
				if (_lastInterval != null)
					merged					= (Interval)_lastInterval.Clone();
				else
					merged					= priorInterval;

				if (PeriodInfo.SamePeriod(Period, merged.StartTime, priorInterval.StartTime))
				{
					if (merged.EndTime != priorInterval.StartTime)
						merged.Combine(priorInterval);
					ic.Add(merged);
				}
				else
					ic.Add(priorInterval);

				ic.Period				= Period;


				e						= new NewIntervalDataEventArgs(ic);
				OnNewIntervalData(e);
			}
		}

		/// <summary>
		/// ChangeDate is the first date not served by DataSymbol, MaxValue for the current symbol.
		/// CumulativeDilution is the product of factors from the present back to this link.
		/// </summary>
		public class ChainLink
		{
			public DateTime ChangeDate;
			public string DataSymbol;
			public decimal CumulativeDilution;

			public ChainLink(DateTime changeDate, string dataSymbol, decimal cumDilution)
			{
				ChangeDate = changeDate;
				DataSymbol = dataSymbol;
				CumulativeDilution = cumDilution;
			}
		}
	}
}
