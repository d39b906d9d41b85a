/*
 * Reports how a scan ended, completed or cancelled, together with its integer scan time. Both
 * values are fixed by the constructor and cannot be changed afterwards.
 */
using System;

namespace BelbeNix.BullScan
{
	public delegate void ScanCompleteEventHandler(object sender, ScanCompleteEventArgs e);

	public enum ScanCompleteReason
	{
		Completed		=	0,
		Cancelled		=	1
	}

	/// <summary>
	/// Arguments for ScanComplete event
	/// </summary>
	public class ScanCompleteEventArgs:EventArgs
	{
		private ScanCompleteReason _reason;
		private int _scanTime;

		// Constructor
		public ScanCompleteEventArgs (ScanCompleteReason reason, int scanTime)
		{
			_reason		= reason;
			_scanTime	= scanTime;
		}

		// Access
		public ScanCompleteReason Reason	{get {return _reason;}}
		public int ScanTime					{get {return _scanTime;}}
	}
}
