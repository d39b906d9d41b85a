/*
 * Declares the RejectFound handler delegate and a class of public fields: rejected count, verdict,
 * script text, bar count and invalid symbols.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScan
{
	public delegate void RejectFoundEventHandler(object sender, RejectFoundEventArgs e);

	/// <summary>
	/// Arguments for RejectFound event
	/// </summary>
	public class RejectFoundEventArgs:EventArgs
	{
		public int Rejected;
		public string Verdict;
		public string BullScript;
		public int BarCount;
		public ArrayList InvalidSymbols;
	}
}
