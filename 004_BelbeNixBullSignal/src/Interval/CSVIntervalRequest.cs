/*
 * Loads bars from a CSV file with CsvParser, converts them to the requested period, and raises
 * them as new data followed by snapshot completion.
 */
using System;
using System.IO;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// An IntervalRequest that loads data from a CSV file.
	/// </summary>
	public class CsvIntervalRequest : IntervalRequest
	{
		private string _path;

		public string Path
		{
			get { return _path; }
			set
			{
				CheckNotStarted("Path");
				_path = value;
			}
		}

		protected override void RunRequest()
		{
			IntervalCollection ic = null;
			try
			{
				CsvParser p = new CsvParser();
				p.FileName = Path;
				ic = p.LoadData();
			}
			catch (Exception e)
			{
				// File or parse errors end the request here through OnFail, with no
				// snapshot-complete event.
				OnFail(new ExceptionFailEventArgs(e));
				return;
			}

			if (ic != null)
			{
				try
				{
					ic = IntervalCollection.ConvertPeriod(
						ic, this.Period, this.RollingPeriod, false);
				}
				catch (Exception e)
				{
					throw new BullSignalException("Period could not be converted", e);
				}
				OnNewIntervalData(new NewIntervalDataEventArgs(ic));
			}
			OnSnapshotComplete(EventArgs.Empty);
		}
	}
}
