/*
 * Reads interval data for a set of securities from a SQLite store, raising OnNewIntervalData once
 * per symbol and then OnSnapshotComplete, or OnFail. RunRequest picks a path from SnapshotOnly and
 * Period. Snapshots come from one Live_Snapshot query. Daily bars are read in batches on a reader
 * thread that fills dailyQueue while a second thread drains it, adds live bars and Data_Chains
 * adjustments, and trims to MaxRecords. Other periods split the symbol list over numberOfThread
 * worker threads, each running a BullStoreIntervalRequest per symbol. _conn, _cmd and the
 * symbol-to-security _lookup are shared by all paths.
 */
namespace BelbeNix.BullSignal.MarketInterval
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SQLite;
	using System.Threading;
	using BelbeNix.Data;
	using BelbeNix.BullSignal;
	using BelbeNix.BullSignal.Interval;
	using BelbeNix.Common;
	using BelbeNix.Server;


	public class BullStoreMarketIntervalRequest : MarketIntervalRequest
	{		
		/// <summary>
		/// Main connection. Each run path opens and closes it, and getDailyData replaces it with a
		/// new one after more than 50 symbols.
		/// </summary>
		private IDbConnection _conn;
		/// <summary>
		/// Command now executing, kept so Cancel can cancel it; each builder call overwrites it.
		/// </summary>
		private IDbCommand _cmd;
		/// <summary>
		/// Symbol-to-ISecurity map rebuilt by RunRequest, keyed by the symbol exactly as given,
		/// prefix included.
		/// </summary>
		private Hashtable _lookup;
		/// <summary>
		/// Set before the daily reader thread starts and cleared by that thread when it ends; the
		/// processing thread keeps polling while it is set or the queue is non-empty.
		/// </summary>
		private bool DailyRequestRunning=false;
		/// <summary>
		/// Error caught on the daily reader thread, handed over for the processing thread to
		/// report.
		/// </summary>
		private Exception dailyError = null;
		/// <summary>
		/// Symbols read since _conn was last created; being a field, it carries over from one
		/// request to the next.
		/// </summary>
		private int dbAccessCount=0;
		/// <summary>
		/// Worker threads that have finished; completion is raised when this reaches
		/// numberOfThread. The minute and inter-day paths share it.
		/// </summary>
		private int runningInterDayDataRequest = 0;
		/// <summary>
		/// Name given to BullStore.CreateConnection when getDailyData recreates _conn; empty with
		/// the default constructor.
		/// </summary>
		private string dbName = "";

		/// <summary>
		/// Per-symbol collections passed from the reader thread to the processing thread; Enqueue
		/// and Dequeue lock the queue itself.
		/// </summary>
		private Queue<IntervalCollection> dailyQueue = new Queue<IntervalCollection>();
		/// <summary>
		/// Worker count for the minute and inter-day paths, and the finished count that triggers
		/// completion.
		/// </summary>
		private int numberOfThread = 1;

		/// <summary>
		/// Guards the increment of runningInterDayDataRequest, which several worker threads
		/// perform.
		/// </summary>
		private object lockKey = new object();

		/// <summary>
		/// Constructor expecting no arguments and isA default constructor
		/// </summary>
		public BullStoreMarketIntervalRequest()
		{
			_conn=BullStore.CreateConnection("");
		}
		public BullStoreMarketIntervalRequest(string name)
		{
			dbName = name;
			_conn = BullStore.CreateConnection(name);
		}
		
		/// <summary>
		/// Connection
		/// </summary>
		public IDbConnection Connection
		{
			get { return _conn; }
			set
			{
				// CheckNotStarted runs first, so the connection can only be replaced before the
				// request starts; null is rejected after that.
				CheckNotStarted("Connection");
				if (value == null)
				{
					throw new NullReferenceException("Connection cannot be null.");
				}
				this._conn = value;
			}
		}
		
		#region Run Request
		
		/// <summary>
		/// Initiate the requested historic interval data retrieval.
		/// </summary>
		protected override void RunRequest()
		{
			if( _conn == null )
			{
				throw new InvalidOperationException("Database connection not created.");
			}
			
			// Duplicate symbols in Securities make Hashtable.Add throw here, before any data is
			// read.
			_lookup = new Hashtable();
			if( Securities != null )
			{
				foreach(ISecurity security in Securities )
				{
					_lookup.Add(security.Symbol, security);
				}
			}

			// SnapshotOnly takes precedence over Period; otherwise exactly one Day goes to the
			// daily path, longer periods to the inter-day path and shorter ones to the minute
			// path.
			if(this.SnapshotOnly)
			{
				this.RunSnapshotRequest();
			}
			else if( this.Period == (Period)PeriodUnit.Day )
			{
				this.RunDailyRequest();
			}
			else if( this.Period > (Period)PeriodUnit.Day )
			{
				this.RunInterDayRequest();
			}
			else if( this.Period < (Period)PeriodUnit.Day )
			{
				this.RunMinuteRequest();
			}
			else
			{
				throw new InvalidOperationException(
					PeriodInfo.ToString(this.Period) + 
					" market requests are not supported database.");
			}
		}
		
		/// <summary>
		/// Method for estimating result size
		/// </summary>
		/// <returns>Returns an estimation of the result size</returns>
		public override int EstimateResultSize()
		{
			// With a security list, the estimate is its count and the database is not touched;
			// without one, it counts distinct symbols in Hist_Daily.
			if( this.Securities != null )
			{
				return this.Securities.Count;
			}
			
			if( _conn == null )
			{
				throw new InvalidOperationException("Database connection not created.");
			}
			try
			{
				this._conn.Open();
				this._cmd = this.BuildDailyEstimateCommand();
				return Convert.ToInt32(_cmd.ExecuteScalar());
			}
			finally
			{
				// _cmd is cleared afterwards, so a later Cancel finds no command to cancel.
				this._cmd.Dispose();
				this._conn.Close();
				this._cmd = null;
			}
		}
		#endregion
		
		#region Cancel
		
		/// <summary>
		/// Cancels current processing if possible.
		/// </summary>
		public override void Cancel()
		{
			// The base call sets Cancelled, which every read loop checks. Cancelling the running
			// command also stops a long query, and any error from that call is ignored.
			base.Cancel();
			if( this._cmd != null )
			{
				try{this._cmd.Cancel();}catch{}
			}
		}

		#endregion Cancel

		#region Daily Data
		/// <summary>
		/// Runs on the daily reader thread and passes quoted symbols to getDailyData_DB in
		/// comma-joined batches. Batch size shrinks so batch × 3 × MaxRecords stays within 5000.
		/// MaxRecords 10 gives 30 × 100 = 3000, so 100 symbols per batch. MaxRecords 100 gives
		/// 30000, so 5000 / 300 = 16. MaxRecords 2000 gives 0, raised to 1.
		/// </summary>
		private void getDailyData(String[] symbolArray, Hashtable names, Hashtable securities)
		{
			
			try
			{
				DailyRequestRunning = true;

				// Each run starts from a fresh, empty queue.
				dailyQueue = new Queue<IntervalCollection>();
				int stockLimitPerBatch = 100;
				
				int dailyRecordCount = (int)Math.Ceiling(this.MaxRecords * 3.0);
				string symbolList = "";
				int dbAccessLimit = 50;
				
				//To avoid SQL "too many SQL variables" error when running request
				int total = dailyRecordCount * stockLimitPerBatch;
				int max = 5000;
				if (total > max) {
					stockLimitPerBatch = max / dailyRecordCount;
					if (stockLimitPerBatch < 1) {
						stockLimitPerBatch = 1;
					}
				}
				int count = 0;
				foreach (String symbol in symbolArray) {
					// The counter rises once per symbol, so the connection is disposed and
					// recreated with dbName after 51 symbols, and again every 51 after that.
					if (dbAccessCount > dbAccessLimit) { // to stop possible disk fault caused by constant database access
						_conn.Dispose();
						_conn = BullStore.CreateConnection(dbName);
						dbAccessCount = 0;
					}
					dbAccessCount++;
					

					if (Cancelled) {
						DailyRequestRunning = false;
						break;
					}
					// Empty entries are skipped. The entries are already quoted, so joining them
					// with commas forms an SQL IN list.
					if (symbol.Length > 0) {
						if (symbolList.Length > 0) {
							symbolList += ",";
						}
						symbolList += symbol;
						count++;
					}
					// A full batch is queried at once; the partial batch left at the end is
					// queried after the loop.
					if (count >= stockLimitPerBatch) {
						
						getDailyData_DB(symbolList, names, securities);
						count = 0;
						symbolList = "";
					} 
				}
				if (count > 0) { // Left over
					getDailyData_DB(symbolList, names, securities);
				}
				
				if (Cancelled) {
					return;
				}

				DailyRequestRunning = false;
				return;
			}
			catch (Exception e)
			{
				// Set before the flag is cleared, so the processing thread reports it in place of
				// completion. The error a Cancel causes in a running query is not reported.
				if (!Cancelled)
				{
					dailyError = e;
				}
				DailyRequestRunning = false;
				return;
			}
			finally
			{
				
				// Runs on success, failure and cancel alike, releasing the last batch's command
				// and closing _conn.
				if (_cmd != null) {
					_cmd.Dispose();
				}
				if (_conn != null)
				{
					_conn.Close();
				}
			}
		}


		/// <summary>
		/// Runs one batch query and fills a DataTable. Rows are turned into SymbolIntervals, and
		/// consecutive rows with the same symbol are grouped into one IntervalCollection. Each
		/// collection is enqueued when the symbol changes, and the last one after the loop, so rows
		/// of one symbol must be adjacent.
		/// </summary>
		private void getDailyData_DB(String symbols, Hashtable names, Hashtable securities)
		{
			IntervalCollection ic = null;
			string lastSymbol = null;
			try
			{
				this._cmd = this.BuildDailyCommand(symbols);
				
				// The command is cast to SQLiteCommand, so _conn must be a SQLite connection.
				SQLiteDataAdapter da = new SQLiteDataAdapter();
				da.SelectCommand = (SQLiteCommand)this._cmd;
				
				DataTable table = new DataTable();
				da.Fill(table);

				DataRow row;
				string prefix = "";
				// The prefix comes from whichever _lookup key the Hashtable yields first and is
				// applied to every row. Prefix P gives "P." + symbol.
				foreach (object symbol in _lookup.Keys) {
					prefix = DButils.getPrefixSymbol(symbol.ToString());
					if (prefix.Length > 0) {
						prefix += ".";
					}
					break;
				}

				for (int i = 0; i < table.Rows.Count; ++i) {

					

					// On cancel the rows already grouped are still enqueued after the loop.
					if (Cancelled) {
						DailyRequestRunning = false;
						break;
					}
					row = table.Rows[i];

					// Rows that fail to convert come back null and are skipped.
					SymbolInterval interval = getIntervalFromDataRow(row);
					if (interval != null)
					{

						string symbol = interval.Symbol;
						if (symbol != lastSymbol) {
							if (ic != null) {
								// Locked because the processing thread dequeues at the same time.
								lock (dailyQueue) {
									dailyQueue.Enqueue(ic);
								}
							}
							ic = new IntervalCollection(symbol);
							// Hist_Daily symbols were queried without the prefix
							// (SymbolList(true)), so it is added back to find the security. The
							// names and securities maps are keyed by the bare symbol.
							if (_lookup.Contains(prefix + symbol))
							{
								ic.Security = (ISecurity)_lookup[prefix + symbol];
							}
							if (names.Contains(symbol))
							{
								ic.Description = names[symbol] as string;
							}
							if (securities.Contains(symbol))
							{
								ic.SecurityData = securities[symbol] as IDictionary;
							}
							lastSymbol = symbol;
						}
						ic.Add(interval);
					}
				}
				if (ic != null)
				{
					lock (dailyQueue) {
						dailyQueue.Enqueue(ic);
					}
				}
			}
			catch (Exception)
			{
				// Passed on to getDailyData, so the request fails instead of dropping this batch.
				throw;
			}
			
		}

		/// <summary>
		/// Runs on the processing thread, polling dailyQueue and passing each collection to
		/// ProcessAndReturnResults. It stops when the reader has cleared DailyRequestRunning and
		/// the queue is empty, or on cancel. Afterwards it raises OnFail with the reader's error,
		/// or otherwise OnSnapshotComplete, which is also raised after a cancel.
		/// </summary>
		private void processDailyInterval(Hashtable adjustments, IDbConnection sharedConn, Hashtable liveData)
		{
		
			IntervalCollection ic = null;
			try
			{
				// When the queue is empty but the reader is still running, the loop spins without
				// waiting.
				while (((!Cancelled && DailyRequestRunning) || dailyQueue.Count>0) ) { // Process Interval till it done;
					if (Cancelled) {
						break;
					} else {
						// This is the only place that dequeues, so a positive count seen here is
						// consumed only by this thread.
						if (dailyQueue.Count > 0) {
							lock(dailyQueue) {
								ic = dailyQueue.Dequeue();
							}
							if (ic != null) {
								ProcessAndReturnResults(ic, adjustments, sharedConn, liveData);
							}
							ic = null;
						}
					}
				}
				// Completion, or the reader's failure, is raised here, from the processing thread,
				// after the whole queue has been drained.
				DailyRequestRunning = false;
				if (dailyError != null)
				{
					this.OnFail(new ExceptionFailEventArgs(dailyError));
				}
				else
				{
					this.OnSnapshotComplete(EventArgs.Empty);
				}
			}
			catch (Exception e)
			{
				String str = e.ToString();
			}
			finally
			{
				// Disposes the connection RunDailyRequest created, only after all fallback
				// requests that use it have finished.
				if (sharedConn != null)
				{
					sharedConn.Dispose();
				}
			}
		}

		#endregion Daily Data




		#region Minute Interval

		/// <summary>
		/// Starts the worker threads and returns; the last worker to finish raises completion
		/// through endRunInterDayParallely. The liveData passed is empty, so no live bar is
		/// appended on this path.
		/// </summary>
		private void RunMinuteRequest()
		{
			
			Hashtable liveData = new Hashtable();
			IList list = this.Securities;
			if (list == null)
			{
				// With no security list, as in RunInterDayRequest, every symbol in Hist_Daily is
				// requested.
				list = new ArrayList();
				try
				{
					this._conn.Open();
					using (IDbCommand cmd = _conn.CreateCommand())
					{
						cmd.CommandTimeout = 300;
						cmd.CommandText = "SELECT DISTINCT [Symbol] AS [Symbol] FROM Hist_Daily ORDER BY [Symbol]";
						using (IDataReader reader = cmd.ExecuteReader())
						{
							while (!Cancelled && reader.Read())
							{
								list.Add(new SymbolSecurity(reader.GetString(0).TrimEnd()));
							}
						}
					}
				}
				finally
				{
					this._conn.Close();
				}
			}

			bool liveSnapshot = this.LiveSnapshot;
 
			int numberOfStocks = list.Count;
			// 250 symbols on 1 thread gives 250/1 + 1 = 251, so thread 0 covers them all. On 2
			// threads it gives 127 each: indexes 0–126 and 127–249, the range clipped at the list
			// end.
			int numberOfStocksPerThread = (numberOfStocks / numberOfThread) + numberOfThread;


			this.runningInterDayDataRequest = 0;
			for (int i = 0; i < numberOfThread; i++) {
				// i is copied so each lambda captures its own index rather than the loop variable.
				int threadIndex = i;
				Thread intervalRequestThread = new Thread(() => runMinuteParallely(threadIndex, threadIndex * numberOfStocksPerThread, numberOfStocksPerThread, list, liveData));
				intervalRequestThread.Start();
				// Thread starts are spaced 500 ms apart.
				Thread.Sleep(500);
			}


		}


		#endregion


		#region Daily Interval
		



		/// <summary>
		/// Run a request for data from the Hist_Daily table
		/// </summary>
		
		private void RunDailyRequest()
		{
			// Quoted list with the prefix stripped, e.g. 'A','B', or null when there is no
			// security list.
			string symbols = this.SymbolList(true);

			// Passed to the processing thread for per-symbol fallback requests and disposed there.
			IDbConnection sharedConn = BullStore.CreateConnection("");

			try
			{
				this._conn.Open();

				Hashtable names = new Hashtable();
				Hashtable securities = new Hashtable();
				// The names, live-snapshot and adjustment loads all run on _conn before either
				// thread starts; getDailyData's finally closes it.
				this.LoadSecurityDetails(symbols, names, securities);

				if (Cancelled)
				{
					return;
				}

				Hashtable liveData = null;
				if (this.LiveSnapshot)
				{
					liveData = this.LoadLiveSnapshot(symbols);
				}

				Hashtable adjustments = new Hashtable();
				// Loaded if either flag is set: ApplyAdjustments checks chain symbols only when
				// ChainSymbols is set and scales bars only when AdjustData is set.
				if (this.AdjustData || this.ChainSymbols)
				{
					this.LoadAdjustments(symbols, adjustments);
				}

				DateTime start = System.DateTime.Now;
				
				if (Cancelled)
				{
					return;
				}
				string[] symbolArray;
				if (symbols != null)
				{
					symbolArray = symbols.Split(',');
				}
				else
				{
					// With no security list, as in RunInterDayRequest, every symbol in Hist_Daily
					// is loaded, quoted as SymbolList quotes them.
					using (IDbCommand cmd = _conn.CreateCommand())
					{
						cmd.CommandTimeout = 300;
						cmd.CommandText = "SELECT group_concat(quote([Symbol])) FROM (SELECT DISTINCT [Symbol] FROM Hist_Daily ORDER BY [Symbol])";
						symbolArray = Convert.ToString(cmd.ExecuteScalar()).Split(',');
					}
				}
				// Set before the threads start; otherwise the processing thread could see the flag
				// clear and the queue empty, and finish at once.
				DailyRequestRunning = true;

				Thread t = new Thread(() => getDailyData(symbolArray, names, securities));
				t.Start();

				Thread processThread = new Thread(() => processDailyInterval(adjustments, sharedConn, liveData));
				processThread.Start();
			}
			catch (Exception e)
			{
				// Failures before the threads start are reported here; later ones are reported by
				// processDailyInterval.
				this.OnFail(new ExceptionFailEventArgs(e));
			}
		}
		
		/// <summary>
		/// One Data_Chains row: the date a change applies, the symbol whose data backs it, and a
		/// price multiplier (a stored 0 is read as 1).
		/// </summary>
		public class Adjustment
		{
			public DateTime		ChangeDate;
			public string		DataSymbol;
			public decimal		Dilution;
		}

		/// <summary>
		/// Appends the live bar if it is newer than the last stored bar, then applies adjustments.
		/// When they are rejected, the symbol is fetched again by a single request that raises its
		/// own event. Otherwise the first Count − MaxRecords items are removed before raising
		/// OnNewIntervalData; for 110 bars and MaxRecords 100, the first 10 go.
		/// </summary>
		private void ProcessAndReturnResults(IntervalCollection ics, Hashtable adjustments, IDbConnection sharedConn, Hashtable liveData)
		{
			try
			{
				if (liveData != null && liveData.Contains(ics.Symbol) && ics.Count > 0)
				{
					SymbolInterval item = (SymbolInterval)liveData[ics.Symbol];
					if (ics[ics.Count - 1].StartTime < item.StartTime)
					{
						ics.Add(item);
					}
				}

				bool success = true;
				if (adjustments.Contains(ics.Symbol))
				{
					success = this.ApplyAdjustments(ics, (ArrayList)adjustments[ics.Symbol]);
				}
				
				if (!success)
				{
					this.RunSingleIntervalRequest(ics.Symbol, sharedConn, liveData);
				}
				else
				{
					if (ics.Count > this.MaxRecords)
					{
						ics.RemoveRange(0, ics.Count - this.MaxRecords);
					}

					ArrayList intervals = new ArrayList();
					intervals.Add(ics);
					this.OnNewIntervalData(new NewMarketIntervalDataEventArgs(intervals));
				}
				
			}
			catch (Exception e)
			{
				e.ToString();
			}
		}
		
		/// <summary>
		/// Returns false only when ChainSymbols is set and an adjustment names another data symbol;
		/// every other outcome returns true. Bars are walked from the last item back, with
		/// adjustments taken in the order read (newest change first). Each adjustment dated after a
		/// bar's end multiplies mult before that bar is scaled.
		/// </summary>
		private bool ApplyAdjustments(IntervalCollection intervals, ArrayList adjustments)
		{
			try
			{
				if (intervals.Count == 0 || adjustments.Count == 0)
				{
					return true;
				}
				if (this.ChainSymbols)
				{
					foreach (Adjustment adjustment in adjustments)
					{
						if (adjustment.DataSymbol != intervals.Symbol)
						{
							return false;
						}
					}
				}

				if (!this.AdjustData)
				{
					return true;
				}

				// With 0.5 at D2 and 0.8 at an earlier D1, bars on or after D2 keep mult 1. Bars
				// from D1 up to D2 use 0.5 (price 10 → 5, volume 1000 → 2000), and bars before D1
				// use 0.4.
				decimal mult = 1;
				int currentInterval = intervals.Count - 1;
				int currentAdjusment = 0;
				Adjustment adjust = (Adjustment)adjustments[currentAdjusment++];
				DateTime adjustDate = adjust.ChangeDate;

				while (currentInterval >= 0)
				{
					DateTime intervalDate = intervals[currentInterval].EndTime;
					while (adjustDate > intervalDate)
					{
						mult *= adjust.Dilution;
						if (currentAdjusment == adjustments.Count)
						{
							// Once all adjustments are used, MinValue keeps the inner loop from
							// running again, and mult stays at its final product.
							adjustDate = DateTime.MinValue;
						}
						else
						{
							adjust = (Adjustment)adjustments[currentAdjusment++];
							adjustDate = adjust.ChangeDate;
						}
					}
					Interval interval = intervals[currentInterval];
					interval.Open = Dilute(interval.Open, mult);
					interval.High = Dilute(interval.High, mult);
					interval.Low = Dilute(interval.Low, mult);
					interval.Close = Dilute(interval.Close, mult);
					// Prices are multiplied but volume and trades are divided, so value traded
					// stays about the same; the casts to ulong and uint drop fractions.
					interval.Volume = (ulong)((decimal)interval.Volume / mult);
					interval.Trades = (uint)(interval.Trades/ mult);
					currentInterval--;
				}
			}
			catch (Exception e)
			{
				e.ToString();
			}
			return true;
		}

		/// <summary>
		/// Multiplies and rounds to 4 decimal places, e.g. 10.12345 × 0.5 = 5.061725 → 5.0617.
		/// </summary>
		private decimal Dilute(decimal data, decimal dilution)
		{
			return Math.Round((data * dilution),4);
		}

		/// <summary>
		/// Needs _conn already open. In both query forms, column 0 is read as the symbol and column
		/// 1 as the name. With GetSecurityData, every column is also copied into a case-insensitive
		/// table keyed by column name. A symbol returned twice makes Add throw.
		/// </summary>
		private void LoadSecurityDetails(string symbols, Hashtable names, Hashtable secDetails)
		{
			this._cmd = this.BuildSecurityDataCommand(symbols);
			try
			{
				using (IDataReader reader = this._cmd.ExecuteReader())
				{
					while (!this.Cancelled && reader.Read())
					{
						string symbol = reader.GetString(0).TrimEnd();
						names.Add(symbol, reader.GetString(1).TrimEnd());
						if (this.GetSecurityData)
						{
							Hashtable listingDetails = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
							for (int i = 0; i<reader.FieldCount; ++i) {
								String name = reader.GetName(i);
								object value = reader.GetValue(i);
								listingDetails.Add(reader.GetName(i), reader.GetValue(i));
							}
							secDetails.Add(symbol, listingDetails);
						}
					}
				}
			}
			finally
			{
				if (this._cmd != null)
				{
					this._cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Reads one live bar per symbol from Live_Snapshot, keyed by the bar's Symbol; a repeated
		/// symbol makes Add throw, and on cancel the table is partial.
		/// </summary>
		private Hashtable LoadLiveSnapshot(string symbols)
		{
			Hashtable liveData = new Hashtable();

			this._cmd = this.BuildLiveSnapshotCommand(symbols);
			try
			{
				using (IDataReader reader = this._cmd.ExecuteReader())
				{
					while (!this.Cancelled && reader.Read())
					{
						SymbolInterval symbolinterval = this.ReadInterval(reader);
						liveData.Add(symbolinterval.Symbol, symbolinterval);
					}
				}
			}
			finally
			{
				if (this._cmd != null)
				{
					this._cmd.Dispose();
				}
			}
			return liveData;
		}

		/// <summary>
		/// Builds one newest-first ArrayList of Adjustments per symbol. Grouping relies on the
		/// query's ORDER BY Symbol, because a symbol reappearing later would be added twice. Any
		/// failure ends the load with whatever chains were read so far.
		/// </summary>
		private void LoadAdjustments(string symbols, Hashtable adjustments)
		{
			adjustments.Clear();
			try
			{
				this._cmd = this.BuildDataChainCommand(symbols);
				try
				{
					using (IDataReader reader = this._cmd.ExecuteReader())
					{
						string current = null;
						ArrayList chain = null;
						while (!this.Cancelled && reader.Read())
						{
							Adjustment adjustment = new Adjustment();
							string symbol = reader.GetString(0);
							adjustment.ChangeDate = reader.GetDateTime(1);
							adjustment.DataSymbol = reader.GetString(2);
							adjustment.Dilution = reader.GetDecimal(3);
							// A zero factor becomes 1, meaning no price change.
							if (adjustment.Dilution == (decimal)0)
							{
								adjustment.Dilution = (decimal)1;
							}
							if (symbol != current)
							{
								chain = new ArrayList();
								adjustments.Add(symbol, chain);
								current = symbol;
							}
							chain.Add(adjustment);
						}
					}
				}
				finally
				{
					if (this._cmd != null)
					{
						this._cmd.Dispose();
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps columns by position from BuildDailyCommand's select. The date is used as both start
		/// and end. Negative volume becomes 0 and null volume, value, trades or open interest
		/// become 0. Any conversion error returns null.
		/// </summary>
		private SymbolInterval getIntervalFromDataRow(DataRow row)
		{
			try
			{
				SymbolInterval interval = new SymbolInterval(
					row["Symbol"].ToString().Trim(),
					(DateTime)row[1],
					(DateTime)row[1],
					(decimal)row[2],
					(decimal)row[3],
					(decimal)row[4],
					(decimal)row[5],
					(row[6] != DBNull.Value) ? ((((decimal)row[6] < (decimal)0) ? 0 : (ulong)(decimal)row[6])) : ((ulong)0),
					(row[7] != DBNull.Value) ? ((decimal)row[7]) : ((decimal)0),
					(row[8] != DBNull.Value) ? ((uint)(decimal)row[8]) : ((uint)0),
					(row[9] != DBNull.Value) ? ((uint)(decimal)row[9]) : ((uint)0)
				);
				return interval;
			}
			catch (Exception e)
			{
				String exceptionString = e.ToString();
				return null;
			}
		}


		/// <summary>
		/// Same column layout as getIntervalFromDataRow, read from a live reader; a conversion
		/// error propagates to the caller.
		/// </summary>
		private SymbolInterval ReadInterval(IDataReader reader)
		{
			return new SymbolInterval(
				reader.GetString(0).Trim(),
				reader.GetDateTime(1),
				reader.GetDateTime(1),
				reader.GetDecimal(2),
				reader.GetDecimal(3),
				reader.GetDecimal(4),
				reader.GetDecimal(5),
				(reader.IsDBNull(6) ? ((ulong)0) :
					((ulong)reader.GetDecimal(6))),
				(reader.IsDBNull(7) ? ((decimal)0) :
					reader.GetDecimal(7)),
				(reader.IsDBNull(8) ? ((uint)0) :
					((uint)reader.GetDecimal(8))),
				(reader.IsDBNull(9) ? ((uint)0) :
					((uint)reader.GetDecimal(9)))
			);
		}

		#endregion Daily Interval 
				



		#region Inter Interval 
		/// <summary>
		/// Loads the symbol list (all of Hist_Daily if there are no Securities) and any live bars,
		/// closes _conn, then starts the worker threads, which open their own connections.
		/// </summary>
		private void RunInterDayRequest()
		{
			using (IDbConnection conn = BullStore.CreateConnection(""))
			{
				IList list = null;
				Hashtable liveData = null;

				try
				{	
					this._conn.Open();
					
					if (this.Securities != null)
					{
						list = this.Securities;
					}
					else
					{
						list = new ArrayList();
						using (IDbCommand cmd = _conn.CreateCommand())
						{
							cmd.CommandTimeout = 300;
							cmd.CommandText = "SELECT DISTINCT [Symbol] AS [Symbol] FROM Hist_Daily ORDER BY [Symbol]";
							using (IDataReader reader = cmd.ExecuteReader())
							{
								// A cancel at this point returns before any worker starts, so no
								// completion is raised.
								if (Cancelled)
								{
									return;
								}
								while (!Cancelled && reader.Read())
								{
									list.Add(new SymbolSecurity(reader.GetString(0).TrimEnd()));
								}
							}
						}
					}

					if (this.LiveSnapshot)
					{
						// Prefixes are kept here, unlike the daily path; null loads every
						// Live_Snapshot row.
						string symbols = this.SymbolList(false);
						liveData = this.LoadLiveSnapshot(symbols);
					}
				}
				finally
				{
					this._conn.Close();
				}
				int numberOfStocks = list.Count;
				// Same split as RunMinuteRequest.
				int numberOfStocksPerThread = (numberOfStocks / numberOfThread)+ numberOfThread;
				

				this.runningInterDayDataRequest = 0;
				for (int i = 0; i < numberOfThread; i++) {
					int threadIndex = i;
					Thread intervalRequestThread = new Thread(() => runInterDayParallely(threadIndex, threadIndex * numberOfStocksPerThread, numberOfStocksPerThread, list, liveData));
					intervalRequestThread.Start();
					Thread.Sleep(500);
				}
				
			}

		}

		/// <summary>
		/// Requests list[startIndex] up to startIndex + length − 1, clipped to the list end. The
		/// connection is replaced whenever its connection string lacks the name DButils.getDbName
		/// gives for the symbol. A thread whose start is past the end still counts as finished, so
		/// completion can still be reached.
		/// </summary>
		private void runInterDayParallely(int threadNum, int startIndex, int length, IList list, Hashtable liveData)
		{

			if (list.Count > startIndex) {

				int count=0;
				int i = startIndex;

				ISecurity security = null;
				

				IDbConnection dbconn = BullStore.CreateConnection("");
				try {

					while (count < length && list.Count>i)
					{

						if (Cancelled)
						{
							break;
						}
						security = (ISecurity)list[i];
						if (dbconn.ConnectionString.IndexOf(DButils.getDbName(security.Symbol)) == -1) {
							dbconn.Close();
							dbconn = BullStore.CreateConnection(security.Symbol);
						}
						this.RunSingleIntervalRequest(security.Symbol, dbconn, liveData);
						count++;
						i++;
					}
				}
				finally{
					dbconn.Close();
					dbconn.Dispose();
				}
			}
			lock(lockKey) {
				runningInterDayDataRequest++;
			}
			this.endRunInterDayParallely();
		}
		/// <summary>
		/// Same range and completion counting as runInterDayParallely, but one connection serves
		/// every symbol.
		/// </summary>
		private void runMinuteParallely(int threadNum, int startIndex, int length, IList list, Hashtable liveData)
		{

			if (list.Count > startIndex)
			{

				int count = 0;
				int i = startIndex;

				ISecurity security = null;


				using (IDbConnection dbconn = BullStore.CreateConnection(""))
				{

					while (count < length && list.Count > i)
					{

						if (Cancelled)
						{
							break;
						}
						security = (ISecurity)list[i];

						this.RunSingleIntervalRequest(security.Symbol, dbconn, liveData);

						count++;
						i++;
					}
				}
			}
			lock (lockKey)
			{
				runningInterDayDataRequest++;
			}
			this.endRunInterDayParallely();
		}

		/// <summary>
		/// Raises completion when the finished count equals numberOfThread; with one thread, the
		/// first finisher raises it.
		/// </summary>
		private void endRunInterDayParallely()
		{
			if (this.runningInterDayDataRequest == this.numberOfThread) {
				this.OnSnapshotComplete(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs a non-async BullStoreIntervalRequest for one symbol on the given connection,
		/// copying this request's settings and passing any live bar as AppendInterval. Results come
		/// back through intervalRequest_NewIntervalData.
		/// </summary>
		private void RunSingleIntervalRequest(string symbol, IDbConnection conn, Hashtable liveData)
		{
			BullStoreIntervalRequest intervalRequest = new BullStoreIntervalRequest(symbol);
			
			intervalRequest.Symbol = symbol;
			intervalRequest.Connection = conn;
			intervalRequest.AdjustData = this.AdjustData;
			intervalRequest.ChainSymbols = this.ChainSymbols;
			intervalRequest.CheckServerIfNotFound = false;
			intervalRequest.MaxDate = this.MaxDate;
			intervalRequest.MinDate = this.MinDate;
			intervalRequest.MaxRecords = this.MaxRecords;
			intervalRequest.Period = this.Period;
			intervalRequest.RunAsync = false;
			intervalRequest.Subscribe = false;
			intervalRequest.RollingPeriod = this.RollingPeriod;
			intervalRequest.GetSecurityData = this.GetSecurityData;

			if (liveData != null && liveData.Contains(symbol))
			{
				intervalRequest.AppendInterval = (SymbolInterval)liveData[symbol];
			}
			intervalRequest.NewIntervalData += new NewIntervalDataEventHandler(intervalRequest_NewIntervalData);
			
			intervalRequest.Start();
		}



		private void RunSingleMinuteIntervalRequest(string symbol, IDbConnection conn, Hashtable liveData)
		{
			BullStoreIntervalRequest intervalRequest = new BullStoreIntervalRequest(symbol);

			intervalRequest.Symbol = symbol;
			intervalRequest.Connection = conn;
			intervalRequest.AdjustData = this.AdjustData;
			intervalRequest.ChainSymbols = this.ChainSymbols;
			intervalRequest.CheckServerIfNotFound = false;
			intervalRequest.MaxDate = this.MaxDate;
			intervalRequest.MinDate = this.MinDate;
			intervalRequest.MaxRecords = this.MaxRecords;
			intervalRequest.Period = this.Period;
			intervalRequest.RunAsync = false;
			intervalRequest.Subscribe = false;
			intervalRequest.RollingPeriod = this.RollingPeriod;
			intervalRequest.GetSecurityData = this.GetSecurityData;

			if (liveData != null && liveData.Contains(symbol))
			{
				intervalRequest.AppendInterval = (SymbolInterval)liveData[symbol];
			}
			intervalRequest.NewIntervalData += new NewIntervalDataEventHandler(intervalRequest_NewIntervalData);

			intervalRequest.Start();
		}



		/// <summary>
		/// Attaches the ISecurity only on an exact symbol match in _lookup, then raises the event
		/// on this request.
		/// </summary>
		private void intervalRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			ArrayList intervals = new ArrayList();
			IntervalCollection ic = e.IntervalCollection;
			intervals.Add(ic);
			if (_lookup.Contains(ic.Symbol))
			{
				ic.Security = (ISecurity)_lookup[ic.Symbol];
			}
			this.OnNewIntervalData(new NewMarketIntervalDataEventArgs(intervals));
		}
		#endregion Inter Interval

		#region Snapshot
		/// <summary>
		/// Reads live bars with prefixes kept and raises one event per row, then completion. A
		/// cancel stops reading but still raises completion; any failure raises OnFail instead.
		/// </summary>
		private void RunSnapshotRequest()
		{
			string symbols = this.SymbolList(false);

			try
			{
				this._conn.Open();
				this._cmd = this.BuildLiveSnapshotCommand(symbols);
				try
				{
					using (IDataReader reader = this._cmd.ExecuteReader())
					{
						while (!this.Cancelled && reader.Read())
						{
							this.SnapshotRequest_NewIntervalData(this.ReadInterval(reader));
						}
					}
				}
				finally
				{
					if (this._cmd != null)
					{
						this._cmd.Dispose();
					}
				}
				this.OnSnapshotComplete(EventArgs.Empty);
			}
			catch (Exception e)
			{
				this.OnFail(new ExceptionFailEventArgs(e));
			}
			finally
			{
				if (this._conn != null)
				{
					this._conn.Close();
				}
			}
		}

		private void SnapshotRequest_NewIntervalData(SymbolInterval interval)
		{
			ArrayList intervals = new ArrayList();
			IntervalCollection ic = new IntervalCollection(interval.Symbol);
			ic.Add(interval);
			intervals.Add(ic);
			if (this._lookup.Contains(ic.Symbol))
			{
				ic.Security = (ISecurity)this._lookup[ic.Symbol];
			}
			this.OnNewIntervalData(new NewMarketIntervalDataEventArgs(intervals));
		}
		#endregion

		
		private IDbCommand BuildLiveSnapshotCommand(string symbols)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT Symbol, ");
			sb.Append("[AsxDate] AS [Date], ");
			sb.Append("[Open], [High], [Low], [Close], [Volume], [Value], [Trades], [Open_Interest], [Dilution_Factor] ");
			sb.Append("FROM Live_Snapshot");
			// The symbols text is inserted directly into the IN clause, so it must already be
			// quoted, as SymbolList does.
			if (symbols != null)
			{
				sb.Append(" WHERE Symbol IN (");
				sb.Append(symbols);
				sb.Append(")");
			}
			IDbCommand cmd = this._conn.CreateCommand();
			cmd.CommandText = sb.ToString();
			cmd.CommandType = CommandType.Text;
			cmd.CommandTimeout = 300;
			return cmd;
		}

		/// <summary>
		/// Symbol then newest Change_Date first: LoadAdjustments groups by symbol, and
		/// ApplyAdjustments walks each chain newest-first.
		/// </summary>
		private IDbCommand BuildDataChainCommand(string symbols)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT Symbol, Change_Date, Data_Symbol, Dilution_Factor FROM Data_Chains");
			if (symbols != null)
			{
				sb.Append(" WHERE Symbol IN (");
				sb.Append(symbols);
				sb.Append(")");
			}
			sb.Append(" ORDER BY Symbol, Change_Date DESC");
			IDbCommand cmd = this._conn.CreateCommand();
			cmd.CommandText = sb.ToString();
			cmd.CommandType = CommandType.Text;
			cmd.CommandTimeout = 300;
			return cmd;
		}

		private IDbCommand BuildSecurityDataCommand(string symbols)
		{
			StringBuilder sb = new StringBuilder();
			// Adds sector, industry-group, industry and sub-industry names, matched on the first
			// 2, 4 and 6 characters of IndustryID and on the full id.
			if (this.GetSecurityData)
			{
				sb.Append("SELECT s.*,");
				sb.Append("(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,2)) AS [Sector],");
				sb.Append("(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,4)) AS [Industry_Group],");
				sb.Append("(SELECT [Name] FROM Industry_Groups WHERE IndustryID=substr(s.IndustryID,1,6)) AS [Industry],");
				sb.Append("(SELECT [Name] FROM Industry_Groups WHERE IndustryID=s.IndustryID) AS [Sub_Industry]");
				sb.Append("FROM Securities AS s");
			} else {
				sb.Append("SELECT [Symbol],[Description] ");
				sb.Append("FROM [Securities]"); 
	
			}
			if (symbols != null)
			{
				sb.Append(" WHERE [Symbol] IN (");
				sb.Append(symbols);
				sb.Append(")");
			}
			IDbCommand cmd = _conn.CreateCommand();
			cmd.CommandText = sb.ToString();
			cmd.CommandTimeout = 300;
			
			return cmd;
		}

		private IDbCommand BuildDailyCommand(string symbols)
		{
			DateTime minDate = this.MinDate; // not used: the query needs no low date limit

			// Each symbol's bars are numbered from its own newest, so the limit applies per symbol
			// and a symbol whose data ends earlier than the others still gets its bars.
			string sql = @"
Select [Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades],[Open_Interest] from 
(
select *, ROW_NUMBER() OVER (PARTITION BY [Symbol] Order by [Date] desc) AS [Bar_Number] from Hist_Daily 
where Symbol in ({0})
{1}
)
as t 
where [Bar_Number] <= @recordCountPerStock
order by Symbol
";

			string maxDateStr= @" AND [Date] <= '{0}' ";
			// MaxDate is written into the SQL text in DButils.dbDateFormat, while the per-symbol
			// row limit is bound as a parameter.
			maxDateStr = string.Format(maxDateStr, this.MaxDate.ToString(DButils.dbDateFormat));


			// For example, MaxRecords 100 gives up to 110 rows for each symbol.
			long recordCountPerStock = (long)Math.Ceiling(this.MaxRecords*1.1);


			sql = string.Format(sql, symbols, maxDateStr);
			StringBuilder builder = new StringBuilder();
			builder.Append(sql);

			IDbCommand cmd = this._conn.CreateCommand();
			cmd.CommandTimeout = 20*60;
			cmd.CommandText = builder.ToString();
			BullStore.AddParam(cmd, "@recordCountPerStock", DbType.Int64, recordCountPerStock);
			return cmd;
		}


		/// <summary>
		/// With bounded MaxRecords, finds the MaxRecords-th most recent distinct date on or before
		/// MaxDate and counts symbols with any bar from that date to MaxDate. With MaxRecords 5,
		/// that window covers the last 5 dates in Hist_Daily. Otherwise it counts symbols between
		/// MinDate and MaxDate, formatted in the sortable "s" pattern.
		/// </summary>
		private IDbCommand BuildDailyEstimateCommand()
		{
			IDbCommand cmd = this._conn.CreateCommand();
			cmd.CommandTimeout = 10 * 60;
			if (this.MaxRecords != int.MaxValue)
			{
				cmd.CommandText = "SELECT COUNT(DISTINCT Symbol) FROM Hist_Daily AS h WHERE [Date] BETWEEN " +
					"   ( SELECT Min([Date]) FROM " +
					"   ( SELECT [Date] FROM Hist_Daily GROUP BY [Date] HAVING [Date] <= @maxDate ORDER BY [Date] DESC LIMIT " + this.MaxRecords.ToString() + " ) AS t " +
					"   ) " +
					"   AND @maxDate";
				BullStore.AddParam(cmd, "@maxDate", DbType.DateTime, this.MaxDate);
			}
			else
			{
				cmd.CommandText = string.Format("SELECT COUNT(DISTINCT Symbol) FROM Hist_Daily WHERE [Date] BETWEEN '{0}' AND '{1}' ORDER BY [Symbol]", this.MinDate.ToString("s"), this.MaxDate.ToString("s"));
			}
			return cmd;
		}

		/// <summary>
		/// Returns null without Securities, which callers treat as all symbols; otherwise a quoted
		/// list like 'A','B', with embedded quotes doubled. An empty list gives ''.
		/// </summary>
		private string SymbolList(bool removePrefix)
		{
			if (this.Securities == null)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			bool complete = true;
			builder.Append("'");
			String prefix = "";
			int prefixLength = 0;
			// The prefix is taken from the first security. Prefix "X" gives prefixLength 2, so
			// "X.ABC" becomes "ABC"; symbols of that length or shorter are kept whole.
			if (removePrefix && this.Securities.Count>0) {
				prefix = DButils.getPrefixSymbol(((ISecurity)this.Securities[0]).Symbol);
				if (prefix.Length >0 ) {
					prefixLength = prefix.Length + 1;
				}
			}
			
			string symbol = "";
			foreach (ISecurity security in Securities)
			{
				// The flag marks the first item, so separators go only between items.
				if (complete)
				{
					complete = false;
				}
				else
				{
					builder.Append("','");
				}
				if (removePrefix && prefix.Length > 0) {
					if (security.Symbol.Length > prefixLength) {
						symbol = security.Symbol.Substring(prefixLength);
					} else {
						symbol = security.Symbol;
					}
				}
				else
				{
					symbol = security.Symbol;
				}
				if (symbol != null)
				{
					symbol = symbol.Replace("'", "''");
				}
				builder.Append(symbol);
			}
			builder.Append("'");
			return builder.ToString();
		}
	}
}
