/*
 * Declares a handler delegate and a plain argument class whose public fields hold three
 * hashtables, request and status flags, and a send time.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScan
{
	public delegate void DictArrayEventHandler(object sender, DictArrayEventArgs e);

	/// <summary>
	/// Arguments for DictArray event
	/// </summary>
	public class DictArrayEventArgs:EventArgs
	{
		public Hashtable Dict;
		public Hashtable DictArray;
		public Hashtable DictArraySent;
		public bool Request;
		public bool Status;
		public DateTime TimeSent;
	}
}
