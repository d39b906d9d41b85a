/*
 * Hands a scan's result table to ProcessScan handlers. The table is fixed at construction and is
 * read-only, while Cancel starts false and any handler may set it.
 */
using System;
using System.Data;

namespace BelbeNix.BullScan
{
	public delegate void ProcessScanEventHandler(object sender, ProcessScanEventArgs e);

	/// <summary>
	/// Arguments for ProcessScan event
	/// </summary>
	public class ProcessScanEventArgs:EventArgs
	{
		private DataTable _scanResults;
		private bool _Cancel;

		// Constructor
		public ProcessScanEventArgs (DataTable scanResults)
		{
			_scanResults = scanResults;
		}


		// Access
		public DataTable ScanResults	{get {return _scanResults;}}
		public bool Cancel				{get {return _Cancel;} set {_Cancel = value;}}
	}
}
