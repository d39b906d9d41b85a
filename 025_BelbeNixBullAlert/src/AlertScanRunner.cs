/*
 * Runs alert scans as an update task on a background thread: first historical scans for each data
 * date since the last scan, then live scans against the latest data, weighted 70/30 in progress
 * when both run. Each scan is one ScanExecuter built by RunScan. The worker waits on the
 * _scanEnable AutoResetEvent before each scan and the executer's ScanComplete handler sets it, so
 * one scan runs at a time. Found rows raise AlertTriggered, while rejected rows record a
 * non-trigger on the alert and save it. Cancellation and completion flow through _scanCancelled,
 * _scanningLastAlert, StatusChanged and UpdateComplete, which the worker thread and the executer
 * callbacks share.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.Controls;
using BelbeNix.Data;

using TimeZone = BelbeNix.Utils.TimeZone;
using DataPeriod = BelbeNix.Data.Period;

namespace BelbeNix.BullAlert
{
	public class AlertScanRunner : IUpdateTask 
	{
		/// <summary>
		/// Starting value for RunScan's bar count, which each alert type then replaces.
		/// </summary>
		private int _barsToLoad = 1;
		private AlertScanType _scanType = AlertScanType.Both;
		private IDataSource _dataSource;
		private Parser _parser;
		private AlertList _alertList;

		private bool _scanCancelled;
		/// <summary>
		/// Gate between the worker and the scan callbacks: one Set lets one WaitOne pass.
		/// </summary>
		private AutoResetEvent _scanEnable;
		private Alert _currentAlert;
		/// <summary>
		/// True while the scan in progress is the final one of the run; ScanComplete then finishes
		/// the run.
		/// </summary>
		private bool _scanningLastAlert;
		private int _percentComplete;
		private string _statusText="";
		private string _report="";
		
		#region Events

		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event Utils.ExceptionEventHandler ExceptionThrown;
		public AlertTriggeredEventHandler AlertTriggered;

		#endregion

		#region Public Properties
		public AlertList AlertList { get { return _alertList; } set { _alertList = value; } }
		public bool ScanCancelled { get { return _scanCancelled; } }
		public BelbeNix.BullCharts.Common.AlertScanType ScanType { get { return _scanType; } set { _scanType = value; } }

		#endregion

		public AlertScanRunner(AlertList alertList, IDataSource dataSource) {
			_alertList = alertList;
			_parser = Parser.Instance;
			_dataSource = dataSource;
		}

		public void Run() {
			// A null or empty list finishes at once as completed, without starting a thread.
			if (_alertList == null || _alertList.Count == 0) {
				SetRunnerFinish(false);
				return;
			}
			
			this._scanCancelled = false;
			// Created unsignalled; the Set after Start lets the worker's first WaitOne through.
			_scanEnable = new AutoResetEvent(false);

			Thread runnerThread = new Thread(new ThreadStart(BatchScan));
			runnerThread.Name = "AlertScanner";
			// Background thread, so it does not keep the process alive.
			runnerThread.IsBackground = true;
			runnerThread.Start();
			_scanEnable.Set();
		}

		private void BatchScan() {
			_statusText = "Alert Scanning...";
			double rtPercentage=0;
			double histPercentage=0;
			AlertList rtList = _alertList.GetAlertList(BelbeNix.BullCharts.Common.AlertScanType.Live);
			AlertList histList = _alertList.GetAlertList(BelbeNix.BullCharts.Common.AlertScanType.Historical);
			if (ScanType == BelbeNix.BullCharts.Common.AlertScanType.Live) {
				rtPercentage = 1;
			} else if (ScanType == BelbeNix.BullCharts.Common.AlertScanType.Historical) {
				histPercentage = 1;
			} else if (ScanType == BelbeNix.BullCharts.Common.AlertScanType.Both) {
				// With Both, 3 dates and 10 alerts give 30 historical steps; after 15 steps
				// progress shows 15*100*0.7/30 = 35%.
				rtPercentage = 0.30; // Live scan weitage
				histPercentage = 1.0-rtPercentage; // Historical scan weitage
			}
			bool anyScans = false;
			
			if (ScanType == AlertScanType.Both || ScanType == AlertScanType.Historical) {
				StringCollection dateList = this.GetScanDateList();
				if (dateList.Count != 0) {
					// Counts every alert for each date, even alerts not due on that date; the
					// per-date jump below keeps the two counts in step.
					int totalAlert = dateList.Count * _alertList.Count;
					int scanedAlertNumber = 0;
					for (int i=0; i<dateList.Count; i++) {
						DateTime scanDateTime = TimeZone.GetDateFromDBDateString(dateList[i]);
						if (scanDateTime!=DateTime.MinValue) {
							AlertList aList = histList.GetAlertForScan(scanDateTime);
							for (int j=0; j<aList.Count; j++) {
								anyScans = true;
								
								// Blocks until the previous scan completes or fails to start.
								_scanEnable.WaitOne();
								if (_scanCancelled) {
									SetRunnerFinish(true);
									return;
								}

								_currentAlert = aList[j];
								bool lastOne = (i==dateList.Count - 1 && j==aList.Count-1);
								// The run is finished from ScanComplete only for the very last
								// scan: the final alert of the final date, with no live scans to
								// follow.
								_scanningLastAlert = lastOne && (ScanType == AlertScanType.Historical || (ScanType == AlertScanType.Both && rtList.Count==0));
								_statusText = "Alert:" + _currentAlert.Symbol + " on " + scanDateTime.ToString("dd MMM yyyy");
								// A scan that fails to start never raises ScanComplete, so the
								// worker releases the gate itself and, on the last scan, finishes
								// the run.
								if (!RunScan(_currentAlert, scanDateTime)) {
									if (_scanningLastAlert) {
										SetRunnerFinish(false);
									}
									_scanEnable.Set();
								}

								scanedAlertNumber ++;
								SetPerc((int)(scanedAlertNumber * 100 *histPercentage / totalAlert));
							}
						}
						
						// Alerts not due on this date count as done, so progress reaches the
						// date's full share.
						scanedAlertNumber = (i+1) * _alertList.Count;
						SetPerc((int)(scanedAlertNumber * 100 *histPercentage / totalAlert));
					}
				}
				// When the last scanned alert was not flagged as last, its completion is awaited
				// here before the run is finished.
				if (anyScans && !_scanningLastAlert && (ScanType == AlertScanType.Historical || rtList.Count==0)) {
					_scanEnable.WaitOne();
					SetRunnerFinish(_scanCancelled);
					return;
				}
			}

			if (ScanType == AlertScanType.Live || ScanType == AlertScanType.Both) {
				
				StringCollection dateList = this.GetScanDateList();
				// Live scans use the later of the data source's snapshot time and the last listed
				// date.
				DateTime lastEndDate = TimeZone.GetDateFromDBDateString(dateList[dateList.Count-1]);
				DateTime lastDbUpdate = _dataSource.GetSnapshotTime();
				if (lastDbUpdate < lastEndDate) {
					lastDbUpdate = lastEndDate;
				}
				bool dataAvailableFlag = true;
				for (int i=0; i<rtList.Count; i++) {
				
					anyScans = true;

					// Skipped after a disabled alert or a scan that did not start, because no
					// ScanComplete will set the gate.
					if (dataAvailableFlag){
						_scanEnable.WaitOne();
					}

					_currentAlert = rtList[i];
					// Disabled alerts are skipped; when it is the last one, the run is finished
					// here.
					if (!_currentAlert.Enabled) {
						dataAvailableFlag = false;
						if (i==rtList.Count-1) {
							SetRunnerFinish(_scanCancelled);
						}
						continue;
					}
					
					if (_scanCancelled) {
						SetRunnerFinish(true);
						return;
					}

					_scanningLastAlert = (i==rtList.Count-1);
					dataAvailableFlag = RunScan(_currentAlert, lastDbUpdate);
					if (!dataAvailableFlag && _scanningLastAlert) {
						SetRunnerFinish(false);
					}
					// The live share follows the historical share; with Both and 5 live alerts, i
					// = 2 gives 70 + 2*100*0.3/5 = 82%.
					SetPerc((int)(histPercentage*100) + (int)(i * 100 * rtPercentage / rtList.Count));
				}

				SetPerc(100);
			}
			// When nothing was scanned, the run is reported as cancelled.
			if (!anyScans) {
				SetRunnerFinish(true);
			}
		}

		private string ConvertToBullScriptDate(DateTime d) {
			// BullScript date arguments: year, two-digit month, two-digit day, so month 3 gives
			// 03.
			return d.Year + "," + getTwoDigit(d.Month) + "," + getTwoDigit(d.Day);
		}

		private string getTwoDigit(int num) {
			if (num>=10) {
				return num.ToString();
			}
			// Pads 0 to 9 with a leading zero: 7 gives 07.
			return "0"+num;
		}
	
		private bool RunScan(Alert alert, DateTime scanDate) {
			// Trend-line script: running turns 1 from StartDate on; result is StartVal on the
			// first running bar, adds Slope on each later bar, and is undefined before.
			const string scriptPattern = @"StartDate:=date({0});
StartVal:={1};
Slope:={2};
running:=if(OnOrSkipped(StartDate),1,prev);
result:=if(running = 1 and hist(running,1) =0,StartVal,if(running=1 and hist(running,1)=1,prev+Slope,undefined));
result;";
			
			int barsToLoad = _barsToLoad;

			// Recorded on the alert before any step that can fail, so a scan that does not start
			// still updates these.
			alert.LastScannedDataTime = scanDate;
			alert.LastScanTime = DateTime.Today;
			DataPeriod scanP = DataPeriod.Daily;
			// Any Period other than -1 marks a trend-line alert, whose criterion compares with the
			// projected line.
			if (alert.Period!=-1) {
				BasicCriteria bCriteria = (BasicCriteria)alert.Criteria[0];
				BullScriptValue bValue = new BullScriptValue();
                // Swaps the end points so the line always runs forward from StartDate.
                if (alert.StartDate > alert.EndDate)
                {
                    DateTime date = alert.EndDate;
                    double value = alert.EndValue;
                    alert.EndDate = alert.StartDate;
                    alert.EndValue = alert.StartValue;
                    alert.StartDate = date;
                    alert.StartValue = value;
                }
                // Formats to at most 4 and 10 decimals; in comma-decimal cultures the commas
                // become dots for the script.
                string startValue = alert.StartValue.ToString("#.####");
                string slopeValue = alert.Slope.ToString("#.##########");
                if(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(",")) {
                    startValue = startValue.Replace(",", ".");
                    slopeValue = slopeValue.Replace(",", ".");
                }
                // A zero slope formats as an empty string under this pattern, so it is written as
                // 0.
                if (slopeValue.Length==0) {
                    slopeValue = "0";
                }
                bValue.UserBullScript = string.Format(scriptPattern, ConvertToBullScriptDate(alert.StartDate), startValue, slopeValue);
				
				bCriteria.SecondValue = bValue;
				alert.Criteria[0] = bCriteria;
				// 1 to 4 pick weekly, monthly, quarterly and yearly; any other value stays daily.
				switch (alert.Period) {
					case 1 :
						scanP = DataPeriod.Weekly;
						break;
					case 2:
						scanP = DataPeriod.Monthly;
						break;
					case 3 :
						scanP = DataPeriod.Quarterly;
						break;
					case 4 :
						scanP = DataPeriod.Yearly;
						break;
				}
				// Bar count is the number of whole days since StartDate.
				barsToLoad = (DateTime.Now - alert.StartDate).Days;
			}

			Scan scan = alert.TransferToScan();
			scan.Period = scanP;
			// A price alert loads the bars its script reads: a cross compares with the bar before
			// (and a Close condition reads it), so one bar alone leaves it undefined.
			if (alert.Period == -1)
				barsToLoad = scan.EffectiveBarsToLoad(_parser);
			
			string bullScript = scan.GetBullScript();
            // In comma-decimal cultures all commas become dots, except in scripts containing
            // slope, where the trend script's date() arguments need their commas.
            if (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(",") && (bullScript.ToLower().IndexOf("slope") == -1))
            {
                bullScript = bullScript.Replace(",",".");
            }
			try
			{
				// A parse error is shown to the user, and the scan counts as not started.
				_parser.ParseFormula(bullScript);
			} 
			catch(Exception ex) {
				MessageBox.Show("There is a problem on " + alert.Symbol + " alert, please check.\r\n\r\nDetails:\r\n" + ex.Message, BelbeNix.BullScript.Preferences.AppName + " - Could not run alert scan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			ScanExecuter scanExecuter = new ScanExecuter(_parser, bullScript);
			scanExecuter.Scan = scan;
			scanExecuter.InvokeFrom = null;

			scanExecuter.ScanDate = scanDate;

			scanExecuter.BarsToLoad = barsToLoad;
			// The handlers below pass completion, found rows and rejected rows back to this
			// runner.
			scanExecuter.ScanComplete += new ScanCompleteEventHandler(this.AlertScan_ScanComplete);
			scanExecuter.LiveScanAvailable = (alert.CurrentAlertDataSource == AlertDataSource.Live);
			scanExecuter.ColumnsFound += new DictArrayEventHandler (this.AlertScan_ColumnsFound); 
			scanExecuter.RowFound+= new RowFoundEventHandler(this.AlertScan_RowFound);
			scanExecuter.RejectFound += new RejectFoundEventHandler(this.AlertScan_RejectFound);
			
			
			// False means no ScanComplete will follow, which BatchScan relies on.
			return scanExecuter.Run();
			
		}

		/// <summary>
		/// Sets the final status and 100%, then raises UpdateComplete; cancelled changes only the
		/// text.
		/// </summary>
		private void SetRunnerFinish(bool cancelled) {
			if (cancelled) {
				_statusText = "Alert Scan cancelled";
			} else {
				_statusText = "Alert Scan complete";
			}
			SetPerc(100);
			OnUpdateComplete(EventArgs.Empty);
		}

		private void AlertScan_ScanComplete(object sender, ScanCompleteEventArgs e)
		{
			// A cancel from the executer stops the worker before its next scan.
			if (e.Reason == ScanCompleteReason.Cancelled) {
				_scanCancelled = true;
			}
			if (_scanningLastAlert) {
				SetRunnerFinish(false);
			}
			if (_scanEnable != null) {
				// Releases the worker for the next scan; the field is null before the first Run.
				_scanEnable.Set();
			}
		}

		private void AlertScan_ScanProgressed(object sender, ProgressEventArgs e)
		{
		}

		private void AlertScan_StatusChanged(object sender, EventArgs e)
		{
		
		}

		private void AlertScan_ColumnsFound(object sender, DictArrayEventArgs e)
		{
		}

		public bool PerformStartupChecks() {
			return true;
		}
	
		public void StartUpdate() {
			this._percentComplete = 0;
			this._report = "";
			Run();
		}

		public void CancelUpdate() {
			// Only sets the flag; the worker sees it after its next WaitOne.
			_scanCancelled = true;
			_report = "Alert Scan cancelled. \r\n";
		}

		protected void OnStatusChanged(EventArgs e)
		{
			if (StatusChanged != null) {
				StatusChanged(this, e);
			}
		}

		protected void OnUpdateComplete(EventArgs e)
		{
			if (UpdateComplete != null) {
				UpdateComplete(this, e);
			}
		}

		private void AlertScan_RowFound(object sender, RowFoundEventArgs e)
		{
			if (_currentAlert == null) {
				return;
			}

			Alert alert = _currentAlert;
            // The last column holds the value used; for trend alerts it is the projected line
            // value, stored as target and fixed into the criterion, and the reported value comes
            // from the column before it.
            object latestData = e.Data[e.Data.Length - 1];
            string latestValue = latestData.ToString();
			double value;
			try {
				value = double.Parse(latestValue);
                if (alert.Period != -1)
                {
                    alert.AlertTargetValue = value;
                    BasicCriteria bCriteria = (BasicCriteria)alert.Criteria[0];
                    NumberValue nValue = new NumberValue();
                    nValue.Number = value;
                    bCriteria.SecondValue = nValue;
                    alert.Criteria[0] = bCriteria;
                    latestData = e.Data[e.Data.Length - 2];
                    latestValue = latestData.ToString();
                    value = double.Parse(latestValue);
                }
			}
			catch{
				// Rows whose value does not parse are dropped without an event.
				return;
			}
			
			if (AlertTriggered != null) {
				AlertTriggered(this, new AlertTriggeredEventArgs(alert, value));
			}			
		}

		private void AlertScan_RejectFound(object sender, RejectFoundEventArgs e)
		{
            if (_currentAlert == null || e.Data == null)
			        {
				return;
			}
			
			Alert alert = _currentAlert;
			object latestData = e.Data[e.Data.Length - 1];
            string latestValue = latestData.ToString();
			double value;
			try {
				value = double.Parse(latestValue);
                if (alert.Period != -1)
                {
                    alert.AlertTargetValue = value;
                    BasicCriteria bCriteria = (BasicCriteria)alert.Criteria[0];
                    NumberValue nValue = new NumberValue();
                    nValue.Number = value;
                    bCriteria.SecondValue = nValue;
                    alert.Criteria[0] = bCriteria;
                    latestData = e.Data[e.Data.Length - 2];
                    latestValue = latestData.ToString();
                    value = double.Parse(latestValue);
                }
			}
			catch{
				return;
			}
			
			// Records a non-trigger with the parsed value and saves the alert.
			alert.NotTrigger(value);
			alert.Serialize();
			return;
		}

		private StringCollection GetScanDateList() {
			if (_scanType == AlertScanType.Live || _scanType == AlertScanType.Watchlist) { // For now we only scan the most recent day.
				StringCollection strList = new StringCollection();
				strList.Add(TimeZone.GetDBDateString(DateTime.Today));
				return strList;
			}
			
			DateRange dateRange = _dataSource.DailyDataRange("");
			// Starts the day after the last scanned date, but not before the data starts.
			DateTime startDate = _alertList.GetLastScanDate().AddDays(1);
			DateTime fromDate = startDate < dateRange.Start ? dateRange.Start : startDate;
			StringCollection dateList = _dataSource.GetDateList(fromDate, dateRange.End);

			// With no new dates, the last data date is scanned, so the list is never empty; the
			// live path reads its last entry.
			if (dateList.Count == 0) {
				dateList.Add(TimeZone.GetDBDateString(dateRange.End));
			}
			return dateList;
		}

		/// <summary>
		/// Every progress change raises StatusChanged.
		/// </summary>
		private void SetPerc(int percentage)
		{
			_percentComplete = percentage;
			OnStatusChanged(EventArgs.Empty);
		}

		#region IUpdateTask Members

		public bool CanBeCancelled
		{
			get { return true; }
		}

		public bool CancelButWaitTilFinish
		{
			get { return false; }
		}

		public int PercentComplete
		{
			get { return _percentComplete; }
		}

		public string StatusText
		{
			get { return _statusText; }
		}

		public string Report
		{
			get { return _report; }
		}

		#endregion
	}
}
