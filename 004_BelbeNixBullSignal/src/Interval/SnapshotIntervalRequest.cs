/*
 * Loads daily rows for one symbol from the Live_Snapshot table of the local store, from MinDate
 * onward, and delivers them as one block. RunRequest reads synchronously. It raises new data only
 * when at least one row was kept, then raises snapshot completion. A read that finds nothing, or
 * that throws inside the try, therefore ends with completion and no data.
 */
using System;
using System.Data;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// Reads daily snapshot intervals from the local store.
	/// </summary>
	public class SnapshotIntervalRequest : IntervalRequest
	{
		private IDbConnection _connection;


		public SnapshotIntervalRequest()
		{
			// The connection is created once per instance, then opened and closed around each
			// load.
			_connection = BullStore.CreateConnection("");
		}

		public SnapshotIntervalRequest(IntervalRequest rq)
			: base(rq)
		{
			_connection = BullStore.CreateConnection("");
		}

		protected override void RunRequest()
		{
			IntervalCollection data = LoadData();

			if (data.Count > 0)
			{
				OnNewIntervalData(new NewIntervalDataEventArgs(data));
			}

			OnSnapshotComplete(EventArgs.Empty);
		}

		public override void Cancel()
		{
			base.Cancel();
		}

		#region Data loading
		/// <summary>
		/// Reads all the data from the snap shot data files
		/// </summary>
		/// <returns></returns>
		private IntervalCollection LoadData()
		{
			IDataReader dataReader = null;
			IntervalCollection intervalCollection = new IntervalCollection(Symbol, Period.OneDay);

			// An empty symbol returns the empty collection without querying the store.
			if (Symbol == "") return intervalCollection;

			try
			{
				_connection.Open();

				using (dataReader = BuildSqlCommand(Symbol).ExecuteReader())
				{

					// A cancelled request yields an empty collection.
					if (Cancelled) return intervalCollection;

					while (dataReader.Read() && !Cancelled)
					{
						// The column indexes follow the SELECT order. Volume and trades come back
						// as decimals and are cast to integer types.
						BelbeNix.Data.Interval interval = new SymbolInterval(Symbol,
							dataReader.GetDateTime(0),
							dataReader.GetDateTime(1),
							dataReader.GetDecimal(2),
							dataReader.GetDecimal(3),
							dataReader.GetDecimal(4),
							dataReader.GetDecimal(5),
							(ulong)dataReader.GetDecimal(6),
							dataReader.GetDecimal(7),
							(uint)dataReader.GetDecimal(8),
							(uint)0
							);

						// A row whose close is 0 is skipped, so a table of only such rows yields
						// no data event.
						if (interval.Close != 0) //Do not add records with zero close
							intervalCollection.Add(interval);
					}
				}
			}
			catch
			{
			
			}
			finally
			{
				// Runs even after a cancel returns early or a read error is swallowed, so the
				// connection never stays open.
				_connection.Close();
			}

			return intervalCollection;
		}
		#endregion


		private IDbCommand BuildSqlCommand(string symbol)
		{
			IDbCommand cmd = _connection.CreateCommand();

			// Both date columns come from AsxDate, so each interval starts and ends on the same
			// date. Only a lower date bound is applied.
			cmd.CommandText = "SELECT AsxDate AS Start_Date, AsxDate AS End_Date, \r\n" +
				"\t\t\t\t\t\t\t\t[Open], [High], [Low], [Close], [Volume], [Value], [Trades], [Open_Interest]\r\n" +
				"\t\t\t\t\t\t\t\tFROM Live_Snapshot\r\n" +
				"\t\t\t\t\t\t\t\tWHERE Symbol = @symbol and AsxDate >= @date";

			BullStore.AddParam(cmd, "@symbol", DbType.String, symbol);
			BullStore.AddParam(cmd, "@date", DbType.DateTime, MinDate);

			return cmd;
		}
	}
}
