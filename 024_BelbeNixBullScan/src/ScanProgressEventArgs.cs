using System;

namespace BelbeNix.BullScan
{
	public delegate void ScanProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	/// Arguments for ScanProgress event
	/// </summary>
	public class ProgressEventArgs:EventArgs
	{
		// Members
		public int Size;
	}
}
