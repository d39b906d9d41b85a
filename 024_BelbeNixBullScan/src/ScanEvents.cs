using System;
using System.Collections.Specialized;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	#region SymbolChangedEventArgs
	/// <summary>
	/// Args for symbol changed events
	/// </summary>
	public partial class SymbolChangedEventArgs : System.EventArgs
	{
		private Security _security;

		/// <summary>
		/// Holds the security that changed. The args cannot be altered after construction.
		/// </summary>
		public SymbolChangedEventArgs(Security security)
		{
			_security = security;
		}

		public Security Security
		{
			get {return _security;}
		}
	}
	#endregion

	public delegate void CellContextMenuEventHandler(object sender, CellContextMenuEventArgs e);

	#region CellContextMenuEventArgs
	/// <summary>
	/// Args for cell context menu events
	/// </summary>
	public class CellContextMenuEventArgs : System.EventArgs
	{
		#region Member Variables
		private string _symbol;
		private string _cellText;
		private int _row, _column;
		#endregion

		#region Construction
		/// <summary>
		/// All four values are fixed at construction, since there are no setters.
		/// </summary>
		public CellContextMenuEventArgs(string symbol, string cellText, int row, int column)
		{
			_symbol = symbol;
			_cellText = cellText;
			_row = row;
			_column = column;
		}
		#endregion

		#region Properties
		public string Symbol
		{
			get {return _symbol;}
		}

		public string CellText
		{
			get {return _cellText;}
		}

		public int Row
		{
			get {return _row;}
		}
		public int Column
		{
			get {return _column;}
		}
		#endregion
	}
	#endregion

	public delegate void DictArrayEventHandler(object sender, DictArrayEventArgs e);

	#region DictArrayEventArgs
	/// <summary>
	/// A simple eventargs to pass an array of dictionaries
	/// </summary>
	public class DictArrayEventArgs : System.EventArgs
	{
		/// <summary>
		/// This is a plain public field, not read-only. Any handler can replace the array that
		/// later handlers on the same args object see.
		/// </summary>
		public StringDictionary[] Data;
		public DictArrayEventArgs(StringDictionary[] data)
		{
			this.Data = data;
		}
	}
	#endregion

	public delegate void RowFoundEventHandler(object sender, RowFoundEventArgs e);

	#region RowFoundEventArgs
	/// <summary>
	/// Used when an event is signalled to indicate that a row (symbol) has been found.
	/// </summary>
	public class RowFoundEventArgs : System.EventArgs
	{
		#region Member Variables
		/// <summary>
		/// The Symbol for the event.
		/// </summary>
		public readonly Security Symbol;			//Symbol member variable (read only)
		/// <summary>
		/// readonly stops the field being reassigned, but not changes to the array's elements. The
		/// raiser and every handler share those elements.
		/// </summary>
		public readonly object[] Data;				//Data member variable (read only)
		#endregion
		#region Constructors
		/// <summary>
		/// Initilises a new instance of the <see cref="RowFoundEventArgs"></see> class.
		/// </summary>
		/// <param name="symbol">The symbol for the event.</param>
		/// <param name="data">An array of data.</param>
		public RowFoundEventArgs(Security symbol, object[] data)
		{
			Symbol = symbol;
			Data = data;
		}
		#endregion
	}
	#endregion

	public delegate void RejectFoundEventHandler(object sender, RejectFoundEventArgs e);

	#region RejectFoundEventArgs
	/// <summary>
	/// Used when an event is signalled to indicate that a row (symbol) has been rejected.
	/// </summary>
	public class RejectFoundEventArgs : System.EventArgs
	{
		#region Member variables
		/// <summary>
		/// The symbol that has been returned
		/// </summary>
		public readonly Security Symbol;					//Symbol member variable (read only)
		/// <summary>
		/// This is null when the args are created through the three-argument constructor.
		/// </summary>
		public readonly object[] Data;						//Data member variable (read only)
		/// <summary>
		/// The reason for the rejection.
		/// </summary>
		public readonly string Reason;						//Reason member variable (read only)
		/// <summary>
		/// Any exceptions raised during the rejection process
		/// </summary>
		public readonly Exception Exception;				//Exception member variable (read only)
		#endregion
		#region Constructors
		/// <summary>
		/// Initilises a new instance of the <see cref="RejectFoundEventArgs"></see> class.
		/// </summary>
		/// <param name="symbol">The symbol (returned by the scan) that has been rejected.</param>
		/// <param name="reason">The reason for the rejection.</param>
		/// <param name="exception">Exception (if any) raised during the rejection process</param>
		public RejectFoundEventArgs(Security symbol, string reason, Exception exception) : this (symbol, reason, exception, null)
		{
		}
		/// <summary>
		/// Initilises a new instance of the <see cref="RejectFoundEventArgs"></see> class.
		/// </summary>
		/// <param name="symbol">The symbol (returned by the scan) that has been rejected.</param>
		/// <param name="reason">The reason for the rejection.</param>
		/// <param name="exception">Exception (if any) raised during the rejection process</param>
		/// <param name="data">An array of data.</param>
		public RejectFoundEventArgs(Security symbol, string reason, Exception exception, object[] data)
		{
			// The exception is stored as passed and may be null when no exception was raised.
			Symbol = symbol;
			Data = data;
			Reason = reason;
			Exception = exception;
		}
		#endregion
	}
	#endregion

	public delegate void ScanProgressEventHandler(object sender, ProgressEventArgs e);

	#region ProgressEventArgs
	/// <summary>
	/// The EventArgs class for reporting progress
	/// </summary>
	public class ProgressEventArgs : System.EventArgs
	{
		#region Member Variables
		/// <summary>
		/// Maximum value on the progressbar
		/// </summary>
		public readonly int Maximum;
		/// <summary>
		/// Minimum value on the progressbar
		/// </summary>
		public readonly int Minimum;
		/// <summary>
		/// Current value for the progressbar
		/// </summary>
		public readonly int CurrentValue;
		/// <summary>
		/// Is the progressbar visible
		/// </summary>
		public readonly bool ProgressBarVisible;
		#endregion

		#region Constructors
		/// <summary>
		/// Initilises a new instance of the <b>ProgressEventArgs</b> class.
		/// </summary>
		/// <param name="max">Maximum value on the progressbar</param>
		/// <param name="min">Minimum value on the progressbar</param>
		/// <param name="current">Current value for the progressbar</param>
		/// <param name="visible">Is the progressbar visible?</param>
		public ProgressEventArgs(int max, int min, int current, bool visible)
		{
			// The values are stored unchecked, so nothing enforces Minimum <= CurrentValue <=
			// Maximum. The constructor takes max before min.
			Maximum = max;
			Minimum = min;
			CurrentValue = current;
			ProgressBarVisible = visible;
		}
		#endregion
	}
	#endregion

	public delegate void ProcessScanEventHandler(object sender, ProcessScanEventArgs e);

	#region ProcessScanEventArgs
	/// <summary>
	///  The event args for starting a scan
	/// </summary>
	public class ProcessScanEventArgs : EventArgs
	{
		#region Member Variables
		/// <summary>
		///  The scan to run
		/// </summary>
		public readonly Scan scan;					//Scan object
		/// <summary>
		/// Whether to run the scan or not
		/// </summary>
		public readonly bool run;					//Bool to run a scan
		#endregion

		#region Constructors
		/// <summary>
		/// Initilises a new instance of the <b>ProcessScanEventArgs</b> class.
		/// </summary>
		/// <param name="scan"></param>
		/// <param name="run"></param>
		public ProcessScanEventArgs(Scan scan, bool run)
		{
			// These public fields are lower-case, so callers read e.scan and e.run.
			this.scan = scan;
			this.run = run;
		}
		#endregion
	}
	#endregion

	public delegate void ScanCompleteEventHandler(object sender, ScanCompleteEventArgs e);

	/// <summary>
	/// UserCancelled is another name for Cancelled and has the same value, 1. A switch cannot list
	/// both, and ToString on that value may return either name.
	/// </summary>
	public enum ScanCompleteReason
	{
		Completed		=	0,
		Cancelled		=	1,
		UserCancelled	=	Cancelled
	}

	#region ScanCompleteEventArgs
	/// <summary>
	/// The eventargs class passed after a scan is complete
	/// </summary>
	public class ScanCompleteEventArgs : EventArgs
	{
		#region Member Variables
		/// <summary>
		/// The reason for the <b>ScanComplete</b> being called. 
		/// </summary>
		public readonly ScanCompleteReason Reason;		//ScanCompleteReason object - holds the reaason for the scan being terminated
		public readonly SecurityList SecList;
		#endregion

		#region Constructors
		/// <summary>
		/// Initilises a new instance of the <b>ScanCompleteEventArgs</b> class.
		/// </summary>
		/// <param name="reason">The reason the scan was completed.</param>
		public ScanCompleteEventArgs(ScanCompleteReason reason, SecurityList securityList)
		{
			this.Reason = reason;
			this.SecList = securityList;
		}
		#endregion
	}
	#endregion
}
