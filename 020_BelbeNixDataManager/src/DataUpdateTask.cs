/*
 * Works out which end-of-day trading dates are missing from the local store and downloads them
 * through a remote market-interval request, reporting progress through events. UseLatestDates
 * compares the server's date list with stored dates, records the missing ones and derives MinDate
 * and MaxDate. If the server list cannot be fetched or is empty, it falls back to
 * UseLatestDates_Old, which uses the newest stored date and the server's latest date. StartUpdate
 * builds its request from MinDate, MaxDate and MissDates, so the dates must be set first.
 * CancelUpdate shares a lock with StartUpdate.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Controls;
using BelbeNix.Utils;
using TimeZone = BelbeNix.Utils.TimeZone;

namespace BelbeNix.DataManager
{
    public class UserInterruptException : Exception
    {
        public UserInterruptException(){}
    }

    /// <summary>
    /// Thrown inside UseLatestDates_Old when the store already reaches the server's latest date,
    /// and caught there to leave the method early.
    /// </summary>
    public class NoDataAvailableException : Exception
    {
        public NoDataAvailableException(){}
    }

    public partial class DataUpdater : IUpdateTask
    {
        public event EventHandler UpdateComplete;
        public event EventHandler StatusChanged;
        public event ExceptionEventHandler ExceptionThrown;
        private int _percentComplete;
        private string _report;
        string _statusText = "Not started";
        private DateTime _minDate;
        private DateTime _maxDate;
        private bool _cancelled;
        private MarketIntervalRequest _dataRequest;
        private int _recordCount;

        /// <summary>
        /// Progress counters: _daysTotal is how many days the request covers and _daysDone how many
        /// have finished; SetThisPerc combines them into a percentage.
        /// </summary>
        private int _daysDone;
        private int _daysTotal;

        /// <summary>
        /// _serverDateList holds the dates reported by the server; _missDateIds holds indexes into
        /// that list, not dates, for entries the local store lacks.
        /// </summary>
        private IList _serverDateList = new ArrayList();
        private IList _missDateIds = new ArrayList();

        private bool _useDiscreteDates;
        private bool _isDataUpToDate;

        public DataUpdater()
        {
        }

        public DateTime MinDate
        {
            get { return _minDate; }
            set { _minDate = value; }
        }
        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { _maxDate = value; }
        }
        public int RecordsUpdated
        {
            get { return _recordCount; }
        }

        public bool IsDataUpToDate
        {
            get { return _isDataUpToDate; }
        }

        public string StatusText
        {
            get { return _statusText; }
        }

        public int PercentComplete
        {
            get { return _percentComplete; }
        }
        public string Report
        {
            get { return _report; }
        }

        public bool CanBeCancelled
        {
            get { return true; }
        }

        public bool CancelButWaitTilFinish
        {
            get { return false; }
        }

        /// <summary>
        /// Maps each stored index back to its server date, building a new list on every call.
        /// </summary>
        public IList MissDates
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (int id in _missDateIds)
                {
                    list.Add(_serverDateList[id]);
                }
                return list;
            }
        }

        /// <summary>
        /// True whenever any missing index is left; after UseLatestDates these are dates outside
        /// the MinDate..MaxDate range.
        /// </summary>
        public bool HasGap
        {
            get { return _missDateIds.Count > 0; }
        }

        public bool UseDiscreteDates
        {
            get { return _useDiscreteDates; }
            set { _useDiscreteDates = value; }
        }

        public bool PerformStartupChecks()
        {
            return false;
        }

        /// <summary>
        /// Builds a throwaway updater just to run the date comparison; without a database it
        /// reports no new data rather than querying.
        /// </summary>
        public static bool IsNewDataAvailable()
        {
            if ( !BullStore.DatabaseAvailable() )
                return false;

            DataUpdater du = new DataUpdater();
            du.UseLatestDates();
            return !du.IsDataUpToDate;
        }

        public void UseLatestDates()
        {
            // Fetches the server's trading-date list synchronously, because the result is used
            // straight away; a failed or empty reply switches to the single-date approach.
            RemotingMarketRequestDateList rmreq = new RemotingMarketRequestDateList();
            rmreq.RunAsync = false;
            rmreq.Start();
            if (!rmreq.IsOK || rmreq.DateList.Count == 0)
            {
                UseLatestDates_Old();
                return;
            }

            // Stored dates within the server's range come back as database-format strings, which
            // is why each server date goes through GetDBDateString before the Contains check.
            StringCollection oldDateList = BullStore.GetDateList(rmreq.MinDate, rmreq.MaxDate);
            if (oldDateList.Count == 0)
                UseLatestDates_Old();

            try
            {
                if (rmreq.IsOK)
                {
                    // Records every server date and the position of each one the store lacks, so
                    // MissDates can later map positions back to dates.
                    for (int i = 0; i < rmreq.DateList.Count; i++)
                    {
                        _serverDateList.Add(rmreq.DateList[i]);
                        if (!oldDateList.Contains(TimeZone.GetDBDateString((DateTime)rmreq.DateList[i])))
                            _missDateIds.Add(i);
                    }
                }
                else    // network is down
                {
                    DateTime tmp = TimeZone.GetSydneyTime();
                    if (tmp.Hour < 19 || (tmp.Hour == 19 && tmp.Minute < 30))
                        tmp = tmp.AddDays(-1);
                    while (tmp.DayOfWeek == DayOfWeek.Saturday || tmp.DayOfWeek == DayOfWeek.Sunday)
                        tmp = tmp.AddDays(-1);

                    DateTime latest = (oldDateList.Count == 0) ? tmp.AddDays(-8) :
                        DateTime.Parse(oldDateList[oldDateList.Count - 1]);

                    while (latest.CompareTo(tmp) < 0)           // memorize the missing dates
                    {
                        _serverDateList.Add(latest);
                        latest.AddDays(1);
                    }

                    for (int i = 0; i < _serverDateList.Count; i++)
                        _missDateIds.Add(i);
                }
            }
            catch
            {
                UseLatestDates_Old();
            }

            // Up to date only when no server date is missing.
            _isDataUpToDate = _missDateIds.Count == 0;
            // When nothing is missing, or the newest server date is not among the missing ones,
            // MinDate and MaxDate both collapse to that newest date.
            if ( _missDateIds.Count == 0 || (int)_missDateIds[_missDateIds.Count - 1] != _serverDateList.Count - 1 )
            {
                _minDate = _maxDate = (DateTime)_serverDateList[_serverDateList.Count - 1];
            }
            else
            {
                _maxDate = (DateTime)_serverDateList[(int)_missDateIds[_missDateIds.Count - 1]];
                int curId = (int)_missDateIds[_missDateIds.Count - 1];
                // Walks back through consecutive missing indexes to find where the trailing run
                // starts: with five server dates and missing indexes 1, 3, 4, curId moves from 4
                // to 3 and stops at 1, so MinDate is date 3.
                for (int i = _missDateIds.Count - 2; i >= 0; i--)
                {
                    if ((int)_missDateIds[i] + 1 != curId)
                        break;
                    curId = (int)_missDateIds[i];
                }
                _minDate = (DateTime)_serverDateList[curId];
            }

            // Only when a trailing run was found are its entries removed below; other missing
            // dates stay listed.
            if (_missDateIds.Count <= 0 || (int)_missDateIds[_missDateIds.Count - 1] != _serverDateList.Count - 1)
                return;

            // Iterates backwards so RemoveAt does not shift indexes still to be visited; in the
            // example above indexes 4 and 3 go, leaving 1, whose date falls before MinDate.
            for (int i = _missDateIds.Count - 1; i >= 0; i--)
            {
                if ((DateTime)_serverDateList[(int)_missDateIds[i]] < _minDate)
                    continue;

                _missDateIds.RemoveAt(i);
            }
        }

        public void UseLatestDates_Old()
        {
            // Asks the server only for its latest available date.
            RemotingMarketRequestDate rmreq = new RemotingMarketRequestDate();
            rmreq.RunAsync = false;
            rmreq.Start();

            IDbConnection conn = BullStore.CreateConnection();
            IDataReader rdr = null;

            try
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                // The newest date already stored; NULL means an empty table, and the range then
                // starts eight days before today.
                cmd.CommandText = "SELECT MAX([Date]) AS [Date] FROM Hist_Daily";
                rdr = cmd.ExecuteReader();
                if (!rdr.Read())
                    throw new ApplicationException("Could not access database");

                if (rdr.IsDBNull(0))
                {
                    _minDate = DateTime.Today.AddDays(-8);
                }
                else
                {
                    // Starts from the day after the newest stored date and skips weekends, so a
                    // stored Friday gives a Monday MinDate.
                    _minDate = rdr.GetDateTime(0);
                    _minDate = _minDate.AddDays(1);
                    while (_minDate.DayOfWeek == DayOfWeek.Saturday || _minDate.DayOfWeek == DayOfWeek.Sunday)
                        _minDate = _minDate.AddDays(1);
                }
                    

                if (rmreq.IsOK)
                {
                    _maxDate = rmreq.Date;
                    // The server has nothing newer than the store: the data is flagged up to date
                    // and the exception jumps to its empty handler below.
                    if (_minDate > _maxDate)
                    {
                        _isDataUpToDate = true;
                        throw new NoDataAvailableException();
                    }
                }
                else
                {
                    // Without a server answer MaxDate is estimated from Sydney time: before 19:30
                    // the previous day is taken, weekends step back to Friday, and the result is
                    // never left earlier than MinDate.
                    DateTime sydneyTime = TimeZone.GetSydneyTime();
                    _maxDate = sydneyTime.Date;
                    if (sydneyTime.Hour < 19 || (sydneyTime.Hour == 19 && sydneyTime.Minute < 30))
                        _maxDate = _maxDate.AddDays(-1);

                    while (_maxDate.DayOfWeek == DayOfWeek.Saturday || _maxDate.DayOfWeek == DayOfWeek.Sunday)
                        _maxDate = _maxDate.AddDays(-1);

                    if (_maxDate < _minDate)
                        _maxDate = _minDate;
                }
            }
            catch (NoDataAvailableException) {}
            catch {}
            finally
            {
                // Closes the reader and connection whether or not the query or server call failed.
                if (rdr != null)
                    rdr.Close();
                conn.Close();
                conn.Dispose();
                conn = null;
            }
        }

        public void StartUpdate()
        {
            try
            {
                // Resets the outcome of any previous run so the same updater can be started again.
                _report = "";
                _recordCount = 0;
                _percentComplete = 0;
                _cancelled = false;

                // Held while the request is built and started, so CancelUpdate cannot act on a
                // half-configured request.
                lock (this)
                {
                    _dataRequest = new RemotingMarketIntervalRequest();
                    _dataRequest.MinDate = MinDate;
                    _dataRequest.MaxDate = MaxDate;
                    ((RemotingMarketIntervalRequest)_dataRequest).DownLoadDates = new ArrayList(MissDates);
                    ((RemotingMarketIntervalRequest)_dataRequest).UseDiscreteDates = _useDiscreteDates;
                    _dataRequest.NewMarketIntervalData += new NewMarketIntervalDataEventHandler(MIR_NewMarketIntervalData);
                    _daysDone = 0;
                    if (_useDiscreteDates)
                    {
                        // In discrete mode only the missing dates count, and the status names the
                        // first of them, so an empty MissDates throws here and is reported through
                        // ExceptionThrown.
                        _daysTotal = MissDates.Count;
                        _statusText = string.Format("Requesting EOD '{0}' Data...", ((DateTime)MissDates[0]).ToString("yyyyMMdd"));
                    }
                    else
                    {
                        // Otherwise every calendar day in the range counts, inclusive: a Monday to
                        // the following Friday gives 1 + 4 = 5.
                        _daysTotal = 1 + (MaxDate - MinDate).Days;
                        _statusText = string.Format("Requesting EOD '{0}' Data...", MinDate.ToString("yyyyMMdd"));
                    }
                    SetThisPerc( 0 );
                    _dataRequest.Start();
                }
            }
            catch (Exception ex)
            {
                // Setup failures are not rethrown; listeners learn of them only through
                // ExceptionThrown.
                ExceptionEventArgs eex = new ExceptionEventArgs(ex);
                if (ExceptionThrown != null)
                    ExceptionThrown(this, eex);
            }
        }

        public void CancelUpdate()
        {
            lock (this)
            {
                // Sets the flag and cancels any request already started; before StartUpdate there
                // is no request, so only the flag changes.
                _cancelled = true;
                if (_dataRequest != null)
                    _dataRequest.Cancel();
            }
        }

        private void ExecDBCommand(IDbConnection conn, IDbTransaction tran, string spName, DataSet ds)
        {
            // The whole DataSet, schema included, is serialised to XML and passed as one string
            // parameter to the stored procedure, inside the caller's transaction.
            StringBuilder sb = new StringBuilder(4000);
            StringWriter sw = new StringWriter(sb);
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);

            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = spName;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = tran;
            BullStore.AddParam(cmd, "@data", DbType.String, sb.ToString());
            cmd.ExecuteNonQuery();
        }

        private StringCollection GetUpdateSymbols(DateTime date)
        {
            // Collects the distinct symbols stored for one day, trimmed, with the date passed as a
            // yyyyMMdd string parameter.
            StringCollection sc = new StringCollection();
            using (IDbConnection conn = BullStore.CreateConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select distinct symbol from hist_daily where date = @date";
                BullStore.AddParam(cmd, "@date", DbType.String, date.ToString("yyyyMMdd"));
                IDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                    sc.Add(rdr.GetValue(0).ToString().Trim());
                rdr.Close();
                conn.Close();
            }
            
            return sc;
        }

        private void SetThisPerc(int subPerc)
        {
            // A zero total would divide by zero, so it counts as finished. Otherwise subPerc is
            // progress within the current day: with 2 of 5 days done and the third half done, (200
            // + 50) / 5 = 50 percent.
            if (_daysTotal == 0)
                _percentComplete = 100;
            else
                _percentComplete = (100 * _daysDone + subPerc) / _daysTotal;
            OnStatusChanged(EventArgs.Empty);
        }

        private void AddParam(IDbCommand cmd, string paramName, DbType type)
        {
            // Declares a typed, named parameter without a value; the value has to be set before
            // the command runs.
            IDbDataParameter param = cmd.CreateParameter();
            param.DbType = type;
            param.ParameterName = paramName;
            cmd.Parameters.Add(param);
        }

        protected void OnStatusChanged(EventArgs e)
        {
            if (StatusChanged != null)
                StatusChanged(this, e);
        }

        protected void OnUpdateComplete(EventArgs e)
        {
            if (UpdateComplete != null)
                UpdateComplete(this, e);
        }
    }
}
