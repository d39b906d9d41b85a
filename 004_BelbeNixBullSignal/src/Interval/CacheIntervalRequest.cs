/*
 * Supplies interval data for a symbol by reading stored bars first and then, optionally, running
 * an inner request for newer data that is written back into the cache. RunRequest performs the
 * cache lookup. For intraday periods this may first build bars from one-minute rows in an intraday
 * SQLite database, then append cached bars starting where those end. It then either completes the
 * snapshot or starts the inner request. The connection field is shared by the lookup and by
 * inserts, and is locked around each use. _cacheUntil, set by the lookup, moves the inner
 * request's start forward so that it asks only for data past the cache.
 */
using System;
using System.Data;
using System.Data.SQLite;
using BelbeNix.Data;
using BelbeNix.Common;

namespace BelbeNix.BullSignal.Interval
{
	using Interval = BelbeNix.Data.Interval;

	/// <summary>
	/// An IntervalRequest that loads data from the BullStore cache
	/// and optionally makes an inner request for more up-to-date
	/// data.
	/// </summary>
	public class CacheIntervalRequest : IntervalRequest
	{
		/// <summary>
		/// Cache connection, created for the BullCache store by every constructor; it also serves
		/// as the lock for cache reads and inserts.
		/// </summary>
		private IDbConnection _conn;
		/// <summary>
		/// Held while the cache select runs so that Cancel can abort it.
		/// </summary>
		private IDbCommand _cmd;
		private IntervalRequest _innerRequest;
		/// <summary>
		/// Set once cache or inner-request data has been delivered; it turns a later inner-request
		/// failure into a normal completion.
		/// </summary>
		private bool _anyDataFound = false;
		/// <summary>
		/// End time of the last cached bar with a positive close; it stays MinValue when the lookup
		/// found nothing, which leaves the inner request's start unchanged.
		/// </summary>
		private DateTime _cacheUntil = DateTime.MinValue;

        /// <summary>
        /// Holiday dates as yyyyMMdd text, searched with IndexOf when skipping to the next trading
        /// day; fetched once per instance while still empty.
        /// </summary>
        string holidays = "";

        /// <summary>
        /// Start date for the next cache select when intraday rows were found;
        /// BuildCacheSelectCommand consumes and resets it.
        /// </summary>
        DateTime cacheStartDate = DateTime.MinValue;

		public CacheIntervalRequest()
		{
            _conn = BullStore.CreateConnection("BullCache");
		}

		public CacheIntervalRequest(IntervalRequest template)
			: base(template)
		{
            _conn = BullStore.CreateConnection("BullCache");
		}

		public CacheIntervalRequest(IntervalRequest template, IntervalRequest innerRequest)
			: base(template)
		{
			_innerRequest = innerRequest;
            _conn = BullStore.CreateConnection("BullCache");
		}

		public IDbConnection Connection
		{
			get { return _conn; }
			set
			{
				CheckNotStarted("Connection");
				// Null is rejected because every cache step locks and opens this connection.
				if (value == null)
				{
					throw new NullReferenceException("Connection cannot be null.");
				}
				_conn = value;
			}
		}

		public IntervalRequest InnerRequest
		{
			get { return _innerRequest; }
			set
			{
				CheckNotStarted("InnerRequest");
				_innerRequest = value;
			}
		}

		protected override void RunRequest()
		{
			// When an inner request exists, completion comes from its SnapshotComplete or Fail
			// handlers rather than from here.
			StartCacheLookup();
			if (InnerRequest != null)
			{
				StartInnerRequest();
				return;
			}

			OnSnapshotComplete(EventArgs.Empty);
		}

        Interval getLastValidInterval(IntervalCollection ic) 
        {
            // Walks back from the newest bar to the first with a positive close, skipping trailing
            // bars whose close is zero, such as slots no minute row reached. If none has one, the
            // newest bar is returned. Callers pass only non-empty collections.
            for (int i = ic.Count - 1; i >= 0; i --) 
            {
                Interval interval = ic[i];
                if (interval.Close > 0) 
                    return interval;
            }

            return ic[ic.Count - 1];

        }

		private void StartCacheLookup()
		{
			if (Cancelled)
			{
				return;
			}
			if (_conn == null)
			{
				throw new InvalidOperationException(
					"Connection is not available");
			}

			IntervalCollection ic = new IntervalCollection(this.Symbol, this.Period);

            //in this part we read from Intraday database using Sqlite
            if (DButils.IntradayDbExists())
            {
                if (Cancelled)
                    return;

                // Intraday bars are built from the minute database only when it exists and the
                // period is shorter than a day; an empty result ends the lookup before the cache
                // is queried.
                if (Period < Period.Day)
                {
                    // When rows were found, the cache select then starts at the end of the last
                    // bar with a positive close, so cached bars follow the intraday ones.
                    getDataFromIntradayDB(ic);
                    if (ic.Count == 0)
                    {
                        return;
                    }

                    //ic not empty
                    cacheStartDate = getLastValidInterval(ic).EndTime;
                }
            }
            IDataReader reader = null;
			// The shared connection is locked so that the lookup does not interleave with
			// InsertDataInCache.
			lock (_conn)
			{
				_conn.Open();
				try
				{
					_cmd = BuildCacheSelectCommand();
					reader = _cmd.ExecuteReader();
					// The SQLite select gives StartDate and EndDate before the prices; the other
					// gives one Date, taken as start and end alike, and SecOfDay after them.
					int open = reader.GetOrdinal("Open");

					while (reader.Read() && !Cancelled)
					{
						// Volume, value and trades are read as decimals and cast. For the SQLite
						// select, Open is ordinal 2, so volume, value and trades are ordinals 6, 7
						// and 8.
						Interval interval =
							new Interval(
								reader.GetDateTime(0),
								reader.GetDateTime(open - 1),
								reader.GetDecimal(open),
								reader.GetDecimal(open + 1),
								reader.GetDecimal(open + 2),
								reader.GetDecimal(open + 3),
								(ulong)reader.GetDecimal(open + 4),
								reader.GetDecimal(open + 5),
								(uint)reader.GetDecimal(open + 6),
								0);
						ic.Add(interval);
					}
					reader.Close();
					_cmd.Dispose();
                
					if (Cancelled)
					{
						return;
					}

                    // The description comes from the Securities table through a separate SQLite
                    // connection, and only its first row is used.
                    using (SQLiteConnection connection = BullStore.CreateLiteConnection(""))
                    using (IDbCommand command = BuildDescriptionCommand(connection))
                    {
                        connection.Open();

                        using (IDataReader descriptionReader = command.ExecuteReader())
                        {
                            if (descriptionReader.Read())
                            {
                                ic.Description = descriptionReader.GetString(0);
                            }
                        }
                    }

                    reader.Close();
					_cmd.Dispose();
                
					if (ic.Count > 0)
					{
						_anyDataFound = true;
						// Records where usable cache data ends, so StartInnerRequest can avoid
						// fetching it again.
						_cacheUntil = getLastValidInterval(ic).EndTime;
                    
						if (PadIntraday && PeriodInfo.IsIntraDay(Period))
						{
							ic.PadIntervals(PadInfo, false);
						}
						// Intraday and cached bars are raised together as one collection.
						OnNewIntervalData(new NewIntervalDataEventArgs(ic));
					}
				}
				finally
				{
					// The connection is closed whether the lookup returns early on cancel,
					// succeeds or throws.
					if (reader != null)
					{
						reader.Dispose();
					}
					if (_cmd != null)
					{
						_cmd.Dispose();
					}
					if (_conn != null)
					{
						_conn.Close();
					}
				}
			}
		}

        /// <summary>
        /// New Function to get the date from IntradayDB and covert data for generic displays
        /// </summary>
        /// <param name="ic"></param>
        private void getDataFromIntradayDB(IntervalCollection ic)
        {
            // Builds bars of the requested period from one-minute rows. Every slot is pre-created
            // first, then each minute row is folded into the slot that contains it; a row at or
            // after a day's close is folded into that day's last slot.
            DataSet dataSet = new DataSet();
            int mins;
            
            using (SQLiteConnection conn = new 
                SQLiteConnection(DButils.DataSource(false, "BC_Intraday")))
            {
                // Selects minute rows for the symbol in date order; when MinDate is set, the extra
                // clause limits rows to the MinDate to MaxDate range.
                string intraSql = @"select [Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades] from hist_minute
WHERE [Symbol] = @symbol {0} 
order by [Date]
";

                string extraWhere = "";
                if (MinDate > DateTime.MinValue)
                { 
                    extraWhere = " AND [Date] Between '" + MinDate.ToString(DButils.dbDateFormat) + "' AND '" + MaxDate.ToString(DButils.dbDateFormat) + "'";
                }

                intraSql = String.Format(intraSql, extraWhere);
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(intraSql, conn))
                {
                    cmd.Parameters.AddWithValue("@symbol", Symbol);
                    SQLiteDataAdapter adap = new SQLiteDataAdapter(cmd);
                    adap.Fill(dataSet);
                }
            }

            //Now we have daily dataset (bar by bar) from IntradayDB, 
            //next convert to whichever interval as SDK is requesting 
            mins = 0;
            // Maps the requested period to a slot length in minutes, for example Minute15 gives 15
            // and Hour2 gives 120; other periods keep 0.
            switch (Period)
            {
                case Period.Minute:
                    mins = 1;
                    break;
                case Period.Minute2:
                    mins = 2;
                    break;
                case Period.Minute5:
                    mins = 5;
                    break;
                case Period.Minute10:
                    mins = 10;
                    break;
                case Period.Minute15:
                    mins = 15;
                    break;
                case Period.Minute30:
                    mins = 30;
                    break;
                case Period.Hour:
                    mins = 60;
                    break;
                case Period.Hour2: 
                    mins = 120;
                    break;
            
            }
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                DateTime date = (DateTime)dataSet.Tables[0].Rows[0]["Date"];
                // Slots start at 10:00 on the first row's day and run through the last row's day.
                DateTime startdt = new DateTime(date.Year, date.Month, date.Day, 10, 0, 0);
                DateTime enddt = (DateTime)dataSet.Tables[0].Rows[dataSet.Tables[0].Rows.Count - 1]["Date"];

                initialPopulateIntervals(ic, startdt, enddt, mins);
                Interval barintv = new Interval();
                decimal lastclose = 0;
                // If trading did not start at 10:00, the same day's close from the daily table
                // seeds the price used to flatten slots before the first row.
                if (date.ToString("HHmm")!="1000")
                {
                    lastclose = lastPriceByDate(date.Date);
                }

                Int32 cnt;
                decimal open, high, low, close, value;
                ulong volume;
                uint trades;
                cnt = 0;

                // Each row's values are folded into slot cnt by adjustIntervalValues; cnt only
                // moves forward, which relies on the rows being ordered by date.
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    date = (DateTime)row["Date"];

                    open = DButils.getDecimal(row["Open"]);
                    high = DButils.getDecimal(row["High"]);
                    low = DButils.getDecimal(row["Low"]);
                    close = DButils.getDecimal(row["Close"]);
                    volume = (UInt64)DButils.getDecimal(row["Volume"]);
                    value = DButils.getDecimal(row["Value"]);
                    trades = (UInt32)DButils.getDecimal(row["Trades"]);

                    barintv = ic[cnt];
                    // Skips slots that ended before this row, flattening each to lastclose with
                    // zero volume. It stops at the day's last slot, so after-close rows land
                    // there. Example with 5-minute slots: a 10:12 row after a 10:03 row moves past
                    // 10:05–10:10, which is flattened at the 10:03 close, into 10:10–10:15.
                    while (barintv.EndTime < date && cnt + 1 < ic.Count && ic[cnt + 1].StartTime.Date <= date.Date)
                    {
                        adjustIntervalValues(barintv, lastclose, lastclose, lastclose, lastclose, 0, 0, 0);
                        cnt += 1;
                        barintv = ic[cnt];
                    }

                    // A row stamped exactly at a slot's end time goes into the next slot of its day,
                    // and the slot passed is flattened as above. So with 5-minute bars, the 10:05 row
                    // belongs to 10:05–10:10, and the 16:00 row to 15:55–16:00.
                    if (barintv.EndTime == date && cnt + 1 < ic.Count && ic[cnt + 1].StartTime.Date <= date.Date)
                    {
                        adjustIntervalValues(barintv, lastclose, lastclose, lastclose, lastclose, 0, 0, 0);
                        cnt += 1;
                        barintv = ic[cnt];
                    }

                    // Folding example for a 10:00–10:05 slot fed rows from 10:00 to 10:04: the
                    // open comes from the first row, high and low are the extremes, the close
                    // comes from the last row, and volume, value and trades are summed.
                    adjustIntervalValues(barintv, open, high, low, close, volume, value, trades);
                    lastclose = close;
                }
            }
        }
        /// <summary>
        /// Loops between two dates and uses interval for the collection timeframe is correct
        /// Populates interval collection with timeframe specified.
        /// Call adjustintervalvalues when retrieving data form sqlite db
        /// </summary>
        /// <param name="ic"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="minInterval"></param>
        private void initialPopulateIntervals(IntervalCollection ic, DateTime start, DateTime end, int minInterval)
        {
            DateTime date = start;
            if (holidays.Length == 0)
            {
                holidays = DButils.getHolidays(start);
            }

            // Creates consecutive slots of minInterval from start, jumping to 10:00 on the next
            // trading day once a slot would end after 16:00; with 5-minute slots a day runs from
            // 10:00–10:05 through 15:55–16:00.
            while(date.Date <= end.Date)
            {
                // Slots begin with all values zero, so adjustIntervalValues treats their open and
                // low as unset.
                createNewInterval(ic, date, date.AddMinutes(minInterval),0m,0,0,0,0,0,0,0);
                date = date.AddMinutes(minInterval);
                date = checkEndDateTimeReachesMarketClosingTime(date, minInterval);
            }

        }



        private void adjustIntervalValues(Interval inv,decimal open, decimal high, decimal low, decimal close, ulong volume, decimal value, uint trades)
        {
  
            // A zero low or open in the slot means unset, so the first folded value is taken;
            // close is always overwritten, and volume, value and trades accumulate.
            if (inv.High < high) //adjust max value
            {
                inv.High = high;
            }
            
            if (inv.Low > low || inv.Low ==0) //adjust min value
            {
                inv.Low = low;
            }
            if (inv.Open == 0)
            {
                inv.Open = open;
            }
          

            inv.Close = close;
            inv.Volume += volume;
            inv.Value += value;
            inv.Trades += trades;
        }

  
        private DateTime checkEndDateTimeReachesMarketClosingTime(DateTime dt, int minInterval)
        {
            DateTime retVal = dt;
            // Compares the next slot's end as an HHmm integer. From 16:00 with 5-minute slots,
            // 16:05 gives 1605, which is past 1600, so the day ends; a slot ending exactly at
            // 16:00 is still allowed.
            if (Convert.ToInt32(dt.AddMinutes(minInterval).ToString("HHmm"))>1600)
            {
               retVal= getNextTradingDay(dt);
            }

            return retVal;
        }

        private DateTime getNextTradingDay(DateTime dt)
        {
            dt =dt.AddDays(1);

            // Steps past weekends and any day whose yyyyMMdd text appears in holidays.
            while (dt.DayOfWeek == DayOfWeek.Saturday | dt.DayOfWeek == DayOfWeek.Sunday | holidays.IndexOf(dt.ToString("yyyyMMdd")) > -1)
            {
                dt = dt.AddDays(1);
            }
            // The next day's first slot opens at 10:00.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, 10, 0, 0);  
            return dt;
        }
        

        private Interval createNewInterval(IntervalCollection ic, DateTime startDate, DateTime endDate, decimal open, decimal high, decimal low, decimal close, ulong volume, decimal value, uint trades, uint openInterest)
        {
            Interval interval =
                new Interval(
                startDate,
                endDate,
                open,
                high,
                low,
                close,
                volume,

                value,
                trades,
                openInterest);
            ic.Add(interval);
            return interval;
            

        }
        private decimal lastPriceByDate(DateTime dt)
        {
            // Returns the symbol's daily close for the given date from Hist_Daily in BullStore, or
            // 0 when no row exists.
            decimal retval = 0m;
            string sql = @"
SELECT [Close] FROM Hist_Daily WHERE [Symbol] = @symbol AND [DATE] = '{0}';
";
            sql = String.Format(sql, dt.Date.ToString(DButils.dbDateFormat));
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@symbol", Symbol);
                    using (SQLiteDataReader sqldr = cmd.ExecuteReader())
                    {
                        if (sqldr.Read())
                        {
                            retval = sqldr.GetDecimal(sqldr.GetOrdinal("Close"));
                        }
                    }
                }
            }
            return retval;
        }



		private void StartInnerRequest()
		{
			// Handlers are attached before the inner request starts, so none of its events is
			// missed.
			_innerRequest.SnapshotComplete += InnerRequest_SnapshotComplete;
			_innerRequest.Fail += InnerRequest_Fail;
			_innerRequest.NewIntervalData += InnerRequest_NewIntervalData;

			Period period = _innerRequest.Period;
			// Intraday inner requests look back only a set window, shorter for finer periods; this
			// relies on finer Period values ordering lower. Example: Minute5 gives 14 days back,
			// Minute2 or finer gives 7 days, Minute15 gives one month, and other intraday periods
			// give two months.
			if (period < Period.Day)
			{
				DateTime cutoff = DateTime.Today.AddMonths(-2);
				if (period <= Period.Minute15)
				{
					cutoff = DateTime.Today.AddMonths(-1);
				}
				if (period <= Period.Minute5)
				{
					cutoff = DateTime.Today.AddDays(-14);
				}
				if (period <= Period.Minute2)
				{
					cutoff = DateTime.Today.AddDays(-7);
				}
				// A later MinDate on this request narrows the window further.
				if (MinDate > cutoff)
				{
					cutoff = MinDate;
				}
				_innerRequest.MinDate = cutoff;
			}
			else
			{
				_innerRequest.MinDate = MinDate;
			}

			// Bars already cached are not fetched again: the inner start moves up to _cacheUntil,
			// rounded by PeriodInfo.RoundDown for this request's period.
			if (_innerRequest.MinDate < _cacheUntil)
			{
				_innerRequest.MinDate = PeriodInfo.RoundDown(_cacheUntil, this.Period);
			}

			_innerRequest.Start();
		}

		public override void Cancel()
		{
			base.Cancel();
			// Also stops a running cache select; errors from cancelling the command are ignored.
			if (_cmd != null)
			{
				try
				{
					_cmd.Cancel();
				}
				catch
				{
					// Intentional
				}
			}
			if (_innerRequest != null)
			{
				_innerRequest.Cancel();
			}
		}

		private void InnerRequest_SnapshotComplete(object sender, EventArgs e)
		{
			OnSnapshotComplete(e);
		}

		private void InnerRequest_Fail(object sender, FailEventArgs e)
		{
			// A failure after data was delivered still completes the snapshot, so consumers keep
			// the bars already raised.
			if (_anyDataFound)
			{
				OnSnapshotComplete(EventArgs.Empty);
				return;
			}
			OnFail(e);
		}

		private void InnerRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			_anyDataFound = true;
			IntervalCollection ic = new IntervalCollection(e.IntervalCollection);
			// Subscribers see the new data before it is written to the cache.
			OnNewIntervalData(e);
			InsertDataInCache(ic);
		}

		private void InsertDataInCache(IntervalCollection ic)
		{
			lock (_conn)
			{
				try
				{
					_conn.Open();

					SqlCommandBuffer buffer = new SqlCommandBuffer(_conn);

					// One command deletes any row with the same start date, symbol and interval
					// and then inserts, so re-saving a bar replaces it; all rows go in one
					// transaction.
					IDbCommand cmd = BuildCacheInsertCommand();
					IDbTransaction transaction = _conn.BeginTransaction();
					cmd.Transaction = transaction;
					foreach (Interval interval in ic)
					{
						// Only save finalized intervals.
						if (!interval.Finalized)
						{
							continue;
						}
						((IDbDataParameter)cmd.Parameters["@startDate"]).Value =
							interval.StartTime;
						((IDbDataParameter)cmd.Parameters["@endDate"]).Value =
							interval.EndTime;
						((IDbDataParameter)cmd.Parameters["@open"]).Value =
							interval.Open;
						((IDbDataParameter)cmd.Parameters["@high"]).Value =
							interval.High;
						((IDbDataParameter)cmd.Parameters["@low"]).Value =
							interval.Low;
						((IDbDataParameter)cmd.Parameters["@close"]).Value =
							interval.Close;
						((IDbDataParameter)cmd.Parameters["@volume"]).Value =
							interval.Volume;
						((IDbDataParameter)cmd.Parameters["@value"]).Value =
							interval.Value;
						((IDbDataParameter)cmd.Parameters["@trades"]).Value =
							interval.Trades;
						buffer.Execute(cmd);
					}
					// Pending buffered commands are flushed before the commit.
					buffer.Flush();
					transaction.Commit();
				}
				catch (Exception ex)
				{
					ex.ToString();
				}
				finally
				{
					_conn.Close();
				}
			}
		}

		private IDbCommand BuildCacheSelectCommand()
		{
			IDbCommand cmd = _conn.CreateCommand();
			// A connection string naming BullStore or BullCache selects the SQLite schema keyed by
			// interval length in seconds; otherwise a schema with one Date column and no interval
			// filter is queried.
			if (_conn.ConnectionString.IndexOf("BullStore") > -1 || _conn.ConnectionString.IndexOf("BullCache") > -1)//using sqlite
			{
				var tempstartDate = this.MinDate;
				// cacheStartDate overrides MinDate for this one select and is reset, so later
				// selects use MinDate again.
				if (cacheStartDate>DateTime.MinValue)
				{
					tempstartDate = cacheStartDate;
					cacheStartDate = DateTime.MinValue;
				}

                cmd.CommandText = "SELECT [StartDate],[EndDate],[Open],[High],[Low],[Close],[Volume],[Value],[Trades] FROM Cache_Intervals WHERE Symbol=@symbol AND [Interval]=@interval AND [StartDate] BETWEEN @startDate AND @endDate ORDER BY [StartDate]";
                cmd.CommandType = CommandType.Text;
                
                AddParam(cmd, "@symbol", DbType.String, this.Symbol);
                AddParam(cmd, "@interval", DbType.Int32, PeriodInfo.Seconds(Period));
                AddParam(cmd, "@startDate", DbType.DateTime, TruncSqlDate(tempstartDate));
                AddParam(cmd, "@endDate", DbType.DateTime, TruncSqlDate(MaxDate));
            }
            else
            {
                cmd.CommandText = "SELECT [Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades],[SecOfDay] FROM Cache_Intervals WHERE Symbol=@symbol AND [Date] BETWEEN @startDate AND @endDate ORDER BY [Date]";
                cmd.CommandType = CommandType.Text;

                AddParam(cmd, "@symbol", DbType.String, this.Symbol);
                AddParam(cmd, "@startDate", DbType.DateTime, TruncSqlDate(MinDate));
                AddParam(cmd, "@endDate", DbType.DateTime, TruncSqlDate(MaxDate));
            }

			return cmd;
		}

		private IDbCommand BuildCacheInsertCommand()
		{
			IDbCommand cmd = _conn.CreateCommand();
			cmd.CommandText =
				@"DELETE FROM Cache_Intervals WHERE [StartDate]=@startDate AND [Symbol]=@symbol AND [Interval]=@interval; " +
				@"INSERT INTO Cache_Intervals ([Interval],[Symbol],[StartDate],[EndDate],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) VALUES (@interval,@symbol,@startDate,@endDate,@open,@high,@low,@close,@volume,@value,@trades); ";
			// Symbol and interval are fixed for the command; the other parameters are filled per
			// bar in InsertDataInCache.
			AddParam(cmd, "@interval", DbType.Int32, PeriodInfo.Seconds(Period));
			AddParam(cmd, "@symbol", DbType.String, this.Symbol);
			AddParam(cmd, "@startDate", DbType.DateTime);
			AddParam(cmd, "@endDate", DbType.DateTime);
			AddParam(cmd, "@open", DbType.Decimal);
			AddParam(cmd, "@high", DbType.Decimal);
			AddParam(cmd, "@low", DbType.Decimal);
			AddParam(cmd, "@close", DbType.Decimal);
			AddParam(cmd, "@volume", DbType.Decimal);
			AddParam(cmd, "@value", DbType.Decimal);
			AddParam(cmd, "@trades", DbType.Decimal);
			return cmd;
		}

		private IDbCommand BuildDescriptionCommand(SQLiteConnection conn)
		{
            IDbCommand cmd;
            //without a SQLite connection the command is created on _conn
            if (conn != null)
            {
                cmd = conn.CreateCommand();
            }
            else
            {
                cmd = _conn.CreateCommand();
            }
            cmd.CommandText = "SELECT Description FROM Securities WHERE Symbol=@symbol";
            cmd.CommandType = CommandType.Text;
            AddParam(cmd, "@symbol", DbType.String, this.Symbol);
			return cmd;
		}

		/// <summary>
		/// Adds a parameter with no value, for commands whose values are set before each execution.
		/// </summary>
		private static void AddParam(IDbCommand cmd, string paramName, DbType type)
		{
			IDbDataParameter parameter = cmd.CreateParameter();
			parameter.DbType = type;
			parameter.ParameterName = paramName;
			cmd.Parameters.Add(parameter);
		}

		private static void AddParam(
			IDbCommand cmd, string paramName, DbType type, object value)
		{
			IDbDataParameter parameter = cmd.CreateParameter();
			parameter.DbType = type;
			parameter.ParameterName = paramName;
			parameter.Value = value;
			cmd.Parameters.Add(parameter);
		}

		// Truncate invalid SqlDateTimes.
		private DateTime TruncSqlDate(DateTime value)
		{
			// Clamps to the range 1900-01-01 through 2100-01-01, for example DateTime.MinValue
			// becomes 1900-01-01.
			if (value < new DateTime(1900, 1, 1))
			{
				return new DateTime(1900, 1, 1);
			}
			if (value > new DateTime(2100, 1, 1))
			{
				return new DateTime(2100, 1, 1);
			}
			return value;
		}
	}
}
