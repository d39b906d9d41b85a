using System;
using BelbeNix.Utils;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A long job run with progress reports: copy, backup, data update or alert scan.
	/// </summary>
	public interface IUpdateTask
	{
		event EventHandler StatusChanged;
		event EventHandler UpdateComplete;
		event ExceptionEventHandler ExceptionThrown;

		bool PerformStartupChecks();
		void StartUpdate();
		void CancelUpdate();
		bool CanBeCancelled { get; }
		bool CancelButWaitTilFinish { get; }
		int PercentComplete { get; }
		string StatusText { get; }
		string Report { get; }
	}
}
