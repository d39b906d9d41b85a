/*
 * Stores whole-market daily bars from a market interval request in Hist_Daily, and writes bar
 * collections for other callers such as LiveSnapshotUpdater, which fills Live_Snapshot. Each data
 * event passes its bars to WriteIntervals, adds the rows written to _recordCount, counts the day
 * in _daysDone and sets _statusText. When an event is flagged End, or _cancelled is set, the
 * handler builds the report from the running total and calls OnUpdateComplete. WriteIntervals
 * opens its own connection and writes all the bars of one call in a single transaction.
 */
using System;
using System.Collections;
using System.Data;

using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
    public partial class DataUpdater
    {
        /// <summary>
        /// Writes one day of the whole market into Hist_Daily, replacing rows of the same symbol
        /// and date. The last day, a cancel or an error ends the update.
        /// </summary>
        private void MIR_NewMarketIntervalData(object sender, NewMarketIntervalDataEventArgs e)
        {
            // On an error the message becomes the report and is raised as an ApplicationException.
            // The handler then returns before writing anything and without calling
            // OnUpdateComplete.
            if (e.Error)
            {
                _report = e.ErrorMessage;
                if (ExceptionThrown != null)
                    ExceptionThrown(this, new ExceptionEventArgs(new ApplicationException(e.ErrorMessage)));
                return;
            }
            try
            {
                // With clearFirst false, rows from earlier days stay in the table. The total grows
                // by the number of bars in this day.
                _recordCount += WriteIntervals(e.Intervals, "Hist_Daily", "Date", false);
                _daysDone++;
                _statusText = string.Format("Updated EOD '{0}' Data...", e.Date.ToString("yyyyMMdd"));
                SetThisPerc(0);
            }
            catch (Exception ex)
            {
                if (ExceptionThrown != null)
                    ExceptionThrown(this, new ExceptionEventArgs(ex));
                return;
            }
            // Cancellation is checked only after the day has been written, so the day in flight is
            // kept and counted.
            if (e.End || _cancelled)
            {
                // For example, a total of 1 gives "1 EOD record updated." and a total of 0 gives
                // "0 EOD records updated."
                _report = string.Format("{0} EOD record{1} updated.", _recordCount, _recordCount != 1 ? "s" : "");
                OnUpdateComplete(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inserts or replaces the bars in one transaction, the first emptying the table when
        /// clearFirst is set; returns the number of rows written.
        /// </summary>
        internal static int WriteIntervals(ICollection intervals, string table, string dateColumn, bool clearFirst)
        {
            int count = 0;
            // If any statement throws, Commit is not reached, so none of this call's rows are
            // committed and the exception passes to the caller.
            using (IDbConnection conn = BullStore.CreateConnection(""))
            {
                conn.Open();
                IDbTransaction tran = conn.BeginTransaction();
                IDbCommand cmd = conn.CreateCommand();
                cmd.Transaction = tran;
                if (clearFirst)
                {
                    // The delete runs in the same transaction as the inserts, so it is committed
                    // only together with them.
                    cmd.CommandText = "DELETE FROM [" + table + "]";
                    cmd.ExecuteNonQuery();
                }
                // One command is built once and reused for every bar; only its parameters change.
                cmd.CommandText = "INSERT OR REPLACE INTO [" + table + "] ([Symbol],[" + dateColumn + "],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) " +
                    "VALUES (@Symbol,@Date,@Open,@High,@Low,@Close,@Volume,@Value,@Trades)";
                // foreach casts each element to SymbolInterval, so any other element type throws
                // InvalidCastException.
                foreach (SymbolInterval si in intervals)
                {
                    // Clearing is needed because the same command is reused; without it each bar
                    // would add a second set of parameters with the same names.
                    cmd.Parameters.Clear();
                    BullStore.AddParam(cmd, "@Symbol", DbType.String, si.Symbol);
                    BullStore.AddParam(cmd, "@Date", DbType.String, si.StartTime.ToString(BullStore.SQLiteDateFormats));
                    BullStore.AddParam(cmd, "@Open", DbType.Decimal, si.Open);
                    BullStore.AddParam(cmd, "@High", DbType.Decimal, si.High);
                    BullStore.AddParam(cmd, "@Low", DbType.Decimal, si.Low);
                    BullStore.AddParam(cmd, "@Close", DbType.Decimal, si.Close);
                    // Volume and Trades are cast so that their values match the declared DbTypes.
                    BullStore.AddParam(cmd, "@Volume", DbType.Decimal, (decimal)si.Volume);
                    BullStore.AddParam(cmd, "@Value", DbType.Decimal, si.Value);
                    BullStore.AddParam(cmd, "@Trades", DbType.Int64, (long)si.Trades);
                    cmd.ExecuteNonQuery();
                    count++;
                }
                tran.Commit();
            }
            return count;
        }
    }
}
