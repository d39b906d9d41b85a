/*
 * Declares the failure event signature and the contract the remoting agent uses to drive remote
 * requests and deliver their results.
 */
using System;

namespace BelbeNix.BullSignal
{
	#region Event Delegates

	public delegate void FailEventHandler(object sender, FailEventArgs e);

	#endregion

	#region Interfaces
	public interface IRemotingRequest
	{
		Guid RequestID { get; }
		bool AddToRemoteAgent { get; set; }
		void OnServerUp();
		void OnServerDown();
		void ProcessResult(object result);
		void ProcessError(object result);
	}
	#endregion
}
