/*
 * Runs a BullScript filter over groups of securities and reports each one as a match or a reject.
 * Run parses the script, groups the securities into market-interval data requests, starts a
 * background scanner thread and starts the first request. Requests run one at a time. Each data
 * callback queues interval collections and wakes the scanner, and a fail or snapshot-complete
 * callback rejects securities that got no data and then starts the next request. The scanner
 * drains the queue, evaluates the formula at each security's last bar and reports completion once
 * every request has finished. A static flag lets only one scan run at a time across all instances.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using BelbeNix.BullScript;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using BelbeNix.Utils;
using BelbeNix.Data;

namespace BelbeNix.BullScan
{
	public class ScanExecuter
	{
		private const string StatusScanStarting = "Preparing to scan securities...";
		private const string StatusScanCancelled = "Scan Cancelled";
		private const string StatusScanCompleted = "Scan completed in {0}. Found {1} from {2}.";
		private const string StatusScanProgress = "Found {0} from {1}.";

		/// <summary>
		/// Reject reasons passed to RejectFound; the out-of-date text takes the last bar's date,
		/// and the request-failed prefix has the request's own reason appended.
		/// </summary>
		private const string RejectFailedFilter = "Rejected by filter.";
		private const string RejectFilterUndefined = "Insufficient data or undefined filter result.";
		private const string RejectDataOutOfDate = "Data is out of date. Last data was at {0:d}.";
		private const string RejectEmptyDataSet = "No bars were found in the scanned range.";
		private const string RejectNoDataResults = "Unknown symbol, or no data found.";
		private const string RejectRequestFailed = "Data error: ";

		#region Variables
		private Scan _scan;
		private DateTime _scanDate;
		
		private BelbeNix.BullScript.Formula   _formula;
		private BelbeNix.BullScript.Parser    _parser;
		private string       _bullScript;
		private bool         _cancelled;
		private int          _barsToLoad;
		private bool         _liveScanAvailable;
		private bool         _ignoreOutOfDateData;

		private ArrayList _requests;
		private MarketIntervalRequest _currentRequest;
		private int  _currentRequestNum;

		private Queue _queuedItems;
		private AutoResetEvent _dataReadyEvent;
		private ManualResetEvent _processorReadyEvent;

		private bool _allDataLoaded;
		private static ArrayList EmptyArgList = new ArrayList();
		private static bool _scanRunning = false;
		private ISynchronizeInvoke _invokeFrom;
		private SymbolProvider _symbolProvider;

		/// <summary>
		/// Maps result positions to formula output indexes: entry 0 is the filter condition, and
		/// entries 1 onward become the result columns after Symbol and Name.
		/// </summary>
		private int[] _resultMap;

		/// <summary>
		/// Securities of the current request that have not yet received interval data; whatever is
		/// left when the request fails or completes its snapshot is reported as rejected.
		/// </summary>
		private Hashtable _unreturnedSecurities = new Hashtable();
		private string _status;
		private int _percent;
		/// <summary>
		/// Count of all securities gathered when requests are built; used as the denominator for
		/// the percent-complete figure.
		/// </summary>
		private int _itemsEstTotal;
		private int _itemsScanned;
		private int _itemsMatched;
		private DateTime _startTime;
		public static readonly int DefaultBarsToLoad = 100;
		#endregion

		public event EventHandler StatusUpdated;
		public event ScanCompleteEventHandler ScanComplete;
		public event ScanProgressEventHandler ScanProgressed;
		public event DictArrayEventHandler ColumnsFound;
		public event RowFoundEventHandler RowFound;
		public event RejectFoundEventHandler RejectFound;
		public static event EventHandler ScanRunningChanged;

		private SecurityList _foundSecurityList = new SecurityList();

		/// <summary>
		/// The out-of-date preference is read once here, so changing it later does not affect this
		/// executer; BarsToLoad starts at 100 and becomes each request's MaxRecords.
		/// </summary>
		public ScanExecuter(BelbeNix.BullScript.Parser parser, string script)
		{
			_parser = parser;
			_bullScript = script;
			this.BarsToLoad = DefaultBarsToLoad;
			_ignoreOutOfDateData = Preferences.ScanIgnoreOutOfDateData;
		}

		public Scan Scan
		{
			get
			{
				return _scan;
			}
			set
			{
				_scan = value;
			}
		}

		public DateTime ScanDate
		{
			get
			{
				return _scanDate;
			}
			set
			{
				_scanDate = value;
			}
		}
		public int BarsToLoad
		{
			get
			{
				return _barsToLoad;
			}
			set
			{
				_barsToLoad = value;
			}
		}

		public bool LiveScanAvailable
		{
			get
			{
				return _liveScanAvailable;
			}
			set
			{
				_liveScanAvailable = value;
			}
		}


		public string Status
		{
			get 
			{ 
				return _status;
			}
			set 
			{ 
				// Locked with Cancel so that once cancellation is set, no later status from the
				// scanner or request threads overwrites the cancelled message.
				lock(this)
				{
					if (!_cancelled)
					{
						_status = value; 
						OnStatusUpdated(EventArgs.Empty);
					}
				}
			}
		}

		public ISynchronizeInvoke InvokeFrom
		{
			get 
			{ 
				return _invokeFrom;
			}
			set 
			{ 
				_invokeFrom = value;
			}
		}

		public int ItemsScanned
		{
			get 
			{ 
				return _itemsScanned;
			}
			set 
			{ 
				_itemsScanned = value;
			}
		}
		
		public int ItemsMatched
		{
			get 
			{ 
				return _itemsMatched;
			}
			set 
			{ 
				_itemsMatched = value;
			}
		}
		
		public int PercentComplete
		{
			get 
			{ 
				return _percent;
			}
			set 
			{ 
				// Status and progress are raised only when the value changes to a non-zero
				// percent, so resetting to 0 at the start stays silent.
				if(_percent != value)
				{
					_percent = value;
					if(_percent != 0)
						this.Status = string.Format(StatusScanProgress, _itemsMatched, _itemsScanned);

					if(_percent != 0)
						OnProgressUpdated(new ProgressEventArgs(_itemsEstTotal, 1, _itemsScanned, true));
				}
			}
		}

		public static bool ScanRunning
		{
			get { return _scanRunning; }
		}

		/// <summary>
		/// Static because the running flag is shared by every executer; the change event is raised
		/// with a null sender.
		/// </summary>
		private static void SetScanRunning(bool value)
		{
			if(_scanRunning != value)
			{
				_scanRunning = value;
				if(ScanRunningChanged != null)
					ScanRunningChanged(null, EventArgs.Empty);
			}
		}

		protected void OnColumnsFound(DictArrayEventArgs e)
		{
			if(ColumnsFound == null) return;
			// With no invoke target the handlers run synchronously on the raising thread, which
			// may be the scanner thread or a request callback thread; otherwise they are queued
			// asynchronously on the invoke target's thread.
			if(_invokeFrom == null)
				ColumnsFound(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(ColumnsFound, args);
				}
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}

		protected void OnRowFound(RowFoundEventArgs e)
		{
			// The symbol is recorded even when nobody listens, because this list is handed to
			// ScanComplete.
			_foundSecurityList.Add(e.Symbol);
            
			if(RowFound == null) return;
			if(_invokeFrom == null)
				RowFound(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(RowFound, args);
                }
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}

		protected void OnRejectFound(RejectFoundEventArgs e)
		{
			if(RejectFound == null) return;
			if(_invokeFrom == null)
				RejectFound(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(RejectFound, args);
				}
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}
		
		protected void OnScanComplete(ScanCompleteEventArgs e)
		{
			// Clears the global running flag before notifying, so a ScanComplete handler can start
			// another scan.
			SetScanRunning(false);

			if(ScanComplete == null) return;
			if(_invokeFrom == null)
				ScanComplete(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(ScanComplete, args);
                }
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}
		
		protected void OnStatusUpdated(EventArgs e)
		{
			if(StatusUpdated == null) return;
			if(_invokeFrom == null)
				StatusUpdated(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(StatusUpdated, args);
                }
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}

		protected void OnProgressUpdated(ProgressEventArgs e)
		{
			if(ScanProgressed == null) return;
			if(_invokeFrom == null)
				ScanProgressed(this, e);
			else
			{
				try
				{
					object[] args = {this, e};
					_invokeFrom.BeginInvoke(ScanProgressed, args);
                }
				catch(System.InvalidOperationException)
				{
					// Form must be closing...ignore exception and don't invoke.
				}
			}
		}

		/// <summary>
		/// Returns true once the scan has been started; the work then continues asynchronously and
		/// ends with ScanComplete. Returns false if another scan is already running or setup
		/// throws.
		/// </summary>
		public bool Run()
		{
			try
			{
				// Locks on the type so the check and the set of the static flag are atomic across
				// instances.
				lock(typeof(ScanExecuter))
				{
					if (ScanRunning)
						return false;

					SetScanRunning(true);
				}

				_cancelled = false;

				this.InitializeStatistics();
				this.ParseAndCheckFormula();
				this.ReportColumnInformation();
				this.PrepareDataRequests();
				
				// A Cancel during setup stops the scanner thread and requests from starting.
				if (!_cancelled)
				{
					this.StartScanProcessingThread();

					_currentRequestNum = 0;
					this.StartNextRequest();
				}

				return true;
			}
			catch(Exception e)
			{
				this.Status = "Error: " + e.Message;
				OnProgressUpdated(new ProgressEventArgs(1, 1, 1, false));
				SetScanRunning(false);
				return false;
			}
		}

		private void InitializeStatistics()
		{
			_startTime = System.DateTime.Now;
			this.Status = StatusScanStarting;
			OnProgressUpdated(new ProgressEventArgs(100, 0, 1, true));
			this.ItemsMatched = 0;
			this.ItemsScanned = 0;
			this.PercentComplete = 0;
		}
		
		private void ParseAndCheckFormula()
		{
			// Also called by the scanner thread after 100 items of one batch, which replaces the
			// formula, result map and symbol provider mid-scan.
			_formula = _parser.ParseFormula(_bullScript);
			
			ArrayList filterList = new ArrayList();
			// Keeps outputs whose "visible" attribute is absent or anything other than
			// no/false/off, ignoring case and surrounding spaces. Example: three outputs with
			// output 1 set to " Off " give a result map of {0, 2}.
			for(int i=0; i<_formula.Outputs; ++i)
			{
				bool outputable = true;
				string visibility = _formula.GetPlotAttributes(i)["visible"];
				if(visibility != null)
				{
					visibility = visibility.Trim().ToLower();
					if(visibility == "no" || visibility == "false" || visibility == "off")
					{
						outputable = false;
					}
				}
        
				if(outputable)
					filterList.Add(i);
			}

			// At least one visible output is required because entry 0 is read as the filter
			// result.
			if(filterList.Count == 0)
				throw new BelbeNix.BullScript.ParseException(
					BelbeNix.BullScript.ParseException.ErrorType.EmptyFormula,
					"The script contains no columns or conditions.");
			
			_resultMap = (int[]) filterList.ToArray(typeof(int));

			UserArgument[] args = _formula.GetArguments();

			// Scripts that declare user arguments are refused, since evaluation always passes an
			// empty argument list.
			if(args != null && args.Length != 0)
			{
                throw new ApplicationException("Params required");
            }
        
			_symbolProvider = new SymbolProvider(this.Scan.Period, this.Scan.InterdayMode == InterdayMode.Rolling);
		}

		private void ReportColumnInformation()
		{
			// One slot per result-map entry plus one, because entry 0 (the filter) has no column
			// while Symbol and Name take two. Example: map {0, 2, 3} gives Symbol, Name, then the
			// attributes of outputs 2 and 3.
			StringDictionary[] columnInfoDicts = new StringDictionary[_resultMap.Length + 1];

			columnInfoDicts[0] = new StringDictionary();
			columnInfoDicts[0].Add("name", "Symbol");
			columnInfoDicts[1] = new StringDictionary();
			columnInfoDicts[1].Add("name", "Name");
			for(int i=1; i < _resultMap.Length ; ++i)
			{
				columnInfoDicts[i+1] = _formula.GetPlotAttributes(_resultMap[i]);
			}

			OnColumnsFound(new DictArrayEventArgs(columnInfoDicts));
		}

		private void PrepareDataRequests()
		{
			_requests = new ArrayList();

			Hashtable groups = new Hashtable();

			// Works on a complete clone of the merged groups, so resetting display colours and
			// grouping do not touch the scan's own lists.
			SecurityList list = this.Scan.SymbolGroups.MergeGroups().CompleteClone();

			list.ResetSecurityDisplayColor();

			int totalSymbols = 0;
			// The flag is recomputed for every entry; only a GenericSecurity with a dotted symbol
			// sets it.
			bool keyByPrefix = false;
			string tmpSym = "";

			foreach(Security sec in list)
			{
				Type mytype = sec.GetType();
				keyByPrefix = false;

				// A GenericSecurity whose symbol contains a dot is grouped by the prefix from
				// DButils; every other security is grouped by its runtime type, so each group
				// becomes one request.
				if(mytype.FullName.IndexOf("GenericSecurity") > -1)
				{
					if(sec.Symbol.IndexOf(".") > -1)
						keyByPrefix = true;
					else
						keyByPrefix = false;
				}

				SecurityList slist;
				if(keyByPrefix) 
				{
					tmpSym = DButils.getPrefixSymbol(sec.Symbol);

				
					if(groups.Contains(tmpSym))
						slist = (SecurityList)groups[tmpSym];
					else 
					{
						slist = new SecurityList();
						groups.Add(tmpSym, slist);
					}
				} 
				else
				{
					if(groups.Contains(mytype))
						slist = (SecurityList)groups[mytype];
					else
					{
						slist = new SecurityList();
						groups.Add(mytype, slist);
					}
				}

				slist.Add(sec);

				totalSymbols++;
			}

			// The estimate counts every security, including any in prefix groups that are later
			// skipped for having no stored data.
			_itemsEstTotal = totalSymbols;
			// Hashtable enumeration order is unspecified, so requests run in no particular group
			// order.
			foreach(SecurityList slist in groups.Values)
			{
				tmpSym = "";

				// The first member decides the prefix; in a type-keyed group a GenericSecurity
				// first member has no dot, because dotted ones went to prefix groups, so tmpSym
				// stays empty.
				Security sec = slist[0];
				MarketIntervalRequest req = sec.CreateMarketIntervalRequest(slist);

				Type mytype = sec.GetType();
				
				if(sec.Symbol.IndexOf(".") > -1 && mytype.FullName.IndexOf("GenericSecurity") > -1)
					tmpSym = DButils.getPrefixSymbol(sec.Symbol);


				req.SnapshotOnly = this.Scan.SnapshotScanOnly;
				req.LiveSnapshot = this.Scan.LiveScan && LiveScanAvailable;
				req.MaxRecords = this.BarsToLoad;
				req.Period = this.Scan.Period;

				req.Fail += new FailEventHandler(Request_Fail);

                if (tmpSym.Length > 0)
				{
					// A prefix with no stored data (MinValue) gets no request at all. Otherwise
					// the request ends at the earlier of the scan date and the latest stored date,
					// so a scan date past the data is capped to the data.
					DateTime maxDate = DButils.getLatestDate(tmpSym);
					if (!(maxDate > DateTime.MinValue))
						continue;

					if (_scanDate > maxDate)
					{
						req.MaxDate = maxDate;
					}
					else
					{
						req.MaxDate = _scanDate;
					}
				}
                else
                {
                    req.MaxDate = _scanDate;                    
				}

                // Handlers are attached to every request, but only the current one is running,
                // because each finishing callback starts the next.
                req.NewMarketIntervalData += new NewMarketIntervalDataEventHandler(Request_NewMarketInterval);
                req.SnapshotComplete += new EventHandler(Request_SnapshotComplete);
                req.GetSecurityData = true;
				req.RollingPeriod = (this.Scan.InterdayMode == InterdayMode.Rolling);
                _requests.Add(req);
				
			}
		}

		private void StartScanProcessingThread()
		{
			// Event and queue fields are created before the thread starts, since ProcessScan uses
			// them at once.
			Thread processor = new Thread(ProcessScan);
			processor.Name = "Scanner";
			processor.IsBackground = true;
			
			_dataReadyEvent = new AutoResetEvent(false);
			_processorReadyEvent = new ManualResetEvent(false);
			_allDataLoaded = false;
			_queuedItems = Queue.Synchronized(new Queue());
			
			processor.Start();
			// Run blocks until the scanner has entered its loop, and only then starts the first
			// request; the priority is lowered after start.
			_processorReadyEvent.WaitOne();  // Wait for processor to initialize.
			processor.Priority = ThreadPriority.BelowNormal;
		}

		private void StartNextRequest()
		{
			// Fail and snapshot callbacks can arrive on other threads, so selecting and
			// incrementing the request index happens under the same type lock as Run.
			lock(typeof(ScanExecuter))  // Lock while executing when _currentRequestNum is incremented.
			{
				if(_currentRequestNum < _requests.Count)
				{ 
					_currentRequest = (MarketIntervalRequest)_requests[_currentRequestNum];
					_currentRequestNum++;
					
					// Resets the unreturned set to this request's securities before Start, so any
					// data callback finds them already listed.
					_unreturnedSecurities.Clear();
					if(_currentRequest.Securities != null)
					{
						foreach(Security sec in _currentRequest.Securities)
						{
							_unreturnedSecurities.Add(sec, null);
						}
					}

					_currentRequest.Start();
				}
				else
				{
					// With no requests left the scanner is told to exit its loop after draining
					// the queue; this also runs immediately when no request was built.
					_allDataLoaded = true;
					_dataReadyEvent.Set(); // Wake the processor up to finish.
				}
			}
		}

		public void Cancel()
		{
			// Stops the active request first so it sends no more data, then marks the scan
			// cancelled under the same lock used by the Status setter.
			if(_currentRequest != null)
				_currentRequest.Cancel();

			lock(this)
			{
				_cancelled = true;
				_dataReadyEvent.Set();  // Wake the processor up to clean-up. 
				
				// Writes the field directly because the Status setter ignores changes once
				// _cancelled is true.
				_status = StatusScanCancelled;
				OnStatusUpdated(EventArgs.Empty);
				OnProgressUpdated(new ProgressEventArgs(100, 1, 0, false));
				OnScanComplete(new ScanCompleteEventArgs(ScanCompleteReason.Cancelled, _foundSecurityList));
				DButils.updateBullstoreInUse(false);
			}
		}
		
		#region Event Handlers
		private void Request_Fail(object sender, FailEventArgs e)
		{
			Exception ex = null;
			if(e is ExceptionFailEventArgs)
			{
				ex = ((ExceptionFailEventArgs)e).Exception;
			}
            // Line breaks in the request's reason are flattened so the reject message fits on one
            // line; every security still unreturned gets the same message and exception.
            string message = RejectRequestFailed + e.Reason.Replace("\r\n", " ");

			foreach(Security sec in _unreturnedSecurities.Keys)
			{
				OnRejectFound(new RejectFoundEventArgs(sec, message, ex));
			}

			this.Status = message;
			OnProgressUpdated(new ProgressEventArgs(100, 0, 1, false));			
			StartNextRequest();
		}

		/// <summary>
		/// A completed snapshot means the request is done, so securities that received no intervals
		/// are rejected as unknown or without data before moving on.
		/// </summary>
		private void Request_SnapshotComplete(object sender, EventArgs e)
		{
			foreach(Security sec in _unreturnedSecurities.Keys)
			{
                OnRejectFound(new RejectFoundEventArgs(sec, RejectNoDataResults, null));
            }

			StartNextRequest();
		}

		private void Request_NewMarketInterval(object sender, NewMarketIntervalDataEventArgs e)
		{
			// Data arriving after Cancel is dropped and not queued.
			if(_cancelled) return;
			
			foreach(IntervalCollection intervals in e.Intervals)
			{
				// A security that receives data is taken off the unreturned set so it is not
				// rejected when the request finishes.
				if(_unreturnedSecurities.ContainsKey(intervals.Security))
				{
					_unreturnedSecurities.Remove(intervals.Security);
				}
				debugMessage("-------------------------------Add Symbol:" + intervals.Symbol);
				_queuedItems.Enqueue(intervals);
			}
			_dataReadyEvent.Set();
		}
		#endregion

		/// <summary>
		/// Scanner thread body. Each wake drains the whole queue; the outer loop ends only after
		/// StartNextRequest sets _allDataLoaded, so data queued before that flag is still
		/// processed.
		/// </summary>
		private void ProcessScan()
		{
			try
			{
				while(!_allDataLoaded)
				{
					// Set on every pass; only the first matters, releasing
					// StartScanProcessingThread.
					_processorReadyEvent.Set();  // Tell Run() that this thread is ready for data.
					_dataReadyEvent.WaitOne();   // Wait for _dataReadyEvent to be set.

					// Both counters restart on every wake, so the formula is re-parsed only when a
					// single batch holds 100 or more items: the 100th item of a batch triggers a
					// re-parse before it is evaluated.
					int cnt = 0;
					int totalCnt = 0;
					while(_queuedItems.Count > 0)
					{
						// Cancellation leaves straight away; the finally block still raises
						// ScanComplete.
						if(_cancelled) return;

						IntervalCollection data = (IntervalCollection)_queuedItems.Dequeue();
						cnt ++;
						totalCnt ++;
						
						if (cnt >= 100)
						{
							Log("*********************Reset Formula:" + totalCnt);
							cnt = 0;
							ParseAndCheckFormula();
						}
						ExecuteBullScript(data);
					}
				}

				TimeSpan sp = System.DateTime.Now - _startTime;
				string timeSpent = BelbeNix.BullSignal.BullStoreHelper.formatTime(sp.TotalMilliseconds);

				// Setting 100 here is the only way to reach it, since per-item progress is capped
				// at 99.
				this.PercentComplete = 100;
				this.Status = string.Format(StatusScanCompleted, timeSpent, _itemsMatched, _itemsScanned);
				OnProgressUpdated(new ProgressEventArgs(100, 0, 100, true));			
			} 
			catch(BelbeNix.BullScript.ParseException e)
			{
				this.Status = "Error: " + e.Message;
				OnProgressUpdated(new ProgressEventArgs(100, 0, 1, true));			
			}
			catch
			{
			}
			finally 
			{
				// Runs on every exit from the thread, including after cancellation or an error.
				OnScanComplete(new ScanCompleteEventArgs(ScanCompleteReason.Completed, _foundSecurityList));
			}
		}

		private void debugMessage(string txt){
			
		}

		/// <summary>
		/// Evaluates one security's intervals and raises exactly one row or reject event for it,
		/// unless cancelled or the exception paths apply.
		/// </summary>
		private void ExecuteBullScript(IntervalCollection data)
		{
			Security security = null;
			try
			{
				debugMessage("ExecuteBullScript:" + data.Symbol);
				// The security comes from the interval data when it is a Security; otherwise one
				// is created from the data's security symbol or, failing that, the data's own
				// symbol.
				if(data.Security is Security)
				{
					security = (Security)(data.Security);
				} 
				else if(data.Security != null)
				{
					security = SecurityFactory.Create(data.Security.Symbol);
				}
				else 
				{
					security = SecurityFactory.Create(data.Symbol);
				}

				if(data.Description.Length == 0)
					data.Description = security.Name;
			
				bool   filterComplete = true;

				// Counted as scanned before any reject, so empty and out-of-date data still
				// advance progress.
				++_itemsScanned;

				data.RemoveEmptyRows(false);
				if(data.Count == 0)
				{
					OnRejectFound(new RejectFoundEventArgs(security, RejectEmptyDataSet, null));
					filterComplete = false;
				}

				// The age check runs only when the preference is on and the scan is not
				// snapshot-only. Example: last bar on day 5 and scan day 7 gives 6 < 7, rejected;
				// scan day 6 gives 6 < 6, kept.
				if(filterComplete && _ignoreOutOfDateData)
				{
					DateTime lastDate = data[data.Count-1].EndTime.Date;

					if (!_scan.SnapshotScanOnly)
					{
						if(lastDate.AddDays(1) < ScanDate.Date)
						{
							OnRejectFound(new RejectFoundEventArgs(security, string.Format(RejectDataOutOfDate, lastDate), null));
							filterComplete = false;
						}
					}
				}
			
				if(filterComplete)
				{
					// A fresh cache for each security, so no cached values carry over between
					// securities.
					BullScriptHashCache cache = new BullScriptHashCache();

					// Evaluates a single bar, the last one (index Count-1); the result grid is
					// read at column 0 per output.
					object[,] results = _formula.Evaluate(
                        EmptyArgList, 
                        cache, 
						data, 
						_symbolProvider, 
						data.Count-1, 
						1,
						null); 

					object resultFilter = results[_resultMap[0], 0];

					// A true filter is a match; a null result means insufficient data; any other
					// value is a failed filter that still carries the column values.
					if(Expression.ObjectTrue(resultFilter))
					{
						++_itemsMatched;
						if(!_cancelled)
							OnRowFound(new RowFoundEventArgs(security, GenerateResultData(security.Symbol, data.Description, results)));
					}
					else if(resultFilter == null)
					{
						if(!_cancelled)
                            OnRejectFound(new RejectFoundEventArgs(security, RejectFilterUndefined, null));
					}
					else
					{
						if(!_cancelled)
							OnRejectFound(new RejectFoundEventArgs(security, RejectFailedFilter, null, 
																   GenerateResultData(security.Symbol, data.Description, results)));
					}
				}

				if(_itemsEstTotal > 0)
				{
					// Integer percent clamped to 0 to 99 so completion only shows from
					// ProcessScan. Example: 37 of 50 gives 74; 50 of 50 gives 100, shown as 99.
					int percent = 100 * _itemsScanned / _itemsEstTotal;
					percent = Math.Max(percent, 0);
					percent = Math.Min(percent, 99);
					this.PercentComplete = percent;
				}
			} 
			catch(RuntimeException e) 
			{
				if(!_cancelled)
					OnRejectFound(new RejectFoundEventArgs(security, "BullScript: " + e.Message, e));
			}
			catch(Exception err)
			{
                Log(data.Symbol + "\r\n" + err.Message + "\r\n" + err.StackTrace);
                if(!_cancelled)
                    OnRejectFound(new RejectFoundEventArgs(security, "Error: " + err.Message, err));
            }
		}

        private void Log(string message){
            
        }

        /// <summary>
        /// Builds a row in the same layout as ReportColumnInformation: symbol, description, then
        /// one value per result-map entry after the filter.
        /// </summary>
        private object[] GenerateResultData(string symbol, string description, object[,] results)
		{
			object[] data = new object[_resultMap.Length+1];
			data[0] = symbol;
			data[1] = description;
			// An all-uppercase description is converted with NiceCase using the symbol; mixed-case
			// text is kept as is.
			if (description != null && description == description.ToUpper())
				data[1] = StringTools.NiceCase(description, symbol);
			for(int i=1; i < _resultMap.Length ; ++i)
			{
				data[i+1] = results[_resultMap[i],0];
			}

			return data;
		}
	}

	/// <summary>
	/// Typed wrapper over CollectionBase so Scan objects can be added, inserted, removed, indexed
	/// and searched without casts.
	/// </summary>
	public class ScanList : System.Collections.CollectionBase
	{

		public int Add(Scan value)
		{
			return List.Add(value);
		}
		public void Insert(int index, Scan value)
		{
			List.Insert(index, value);
		}
		public void Remove(Scan value)
		{
			List.Remove(value);
		}
		public Scan this[int index]
		{
			get
			{
				return(Scan)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

        public bool Contains(Scan value)
        {
            return List.Contains(value);
        }

        public int IndexOf(Scan value)
        {
            return List.IndexOf(value);
        }
    }
}
