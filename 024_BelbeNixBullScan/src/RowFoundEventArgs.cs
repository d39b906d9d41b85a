/*
 * Wraps a found row with its infeasible flag, verdict and the script's function info, all fixed at
 * construction, while handlers may set Cancel. Invalid symbols and the bar counter are read
 * through the function info.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace BelbeNix.BullScan
{
	public delegate void RowFoundEventHandler(object sender, RowFoundEventArgs e);

	/// <summary>
	/// Arguments for RowFound event
	/// </summary>
	public class RowFoundEventArgs:EventArgs
	{
		private DataRow _row;
		private bool _infeasible;
		private string _verdict;
		private BullScript.FunctionInfo _bsInfo;
		private bool _cancel;

		// Constructor
		public RowFoundEventArgs (DataRow row, bool infeasible, string verdict, BullScript.FunctionInfo bsInfo)
		{
			_row = row;
			_infeasible = infeasible;
			_verdict = verdict;
			_bsInfo = bsInfo;
		}

		// Access
		public DataRow Row					{get {return _row;}}
		public ArrayList InvalidSymbols
		{
			get
			{
				// Returns null, never an empty list, when the info or its list is missing or
				// empty.
				if ((_bsInfo != null) && (_bsInfo.InvalidSymbols != null) && (_bsInfo.InvalidSymbols.Count > 0))
					return _bsInfo.InvalidSymbols;
				else
					return null;
			}
		}

		public bool Cancel					{get {return _cancel;} set {_cancel = value;}}
		public bool Infeasible				{get {return _infeasible;}}
		public string Verdict				{get {return _verdict;}}
		public int BarCounter
		{
			// No null check here, so a null info throws on read.
			get {return _bsInfo.BarCounter;}
		}
	}
}
