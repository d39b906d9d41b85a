/*
 * State shared by every request: request and session IDs, cancel and subscription flags, and the
 * REQUESTTYPE. The fields are protected, so subclass constructors can assign them directly.
 */
using System;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class RequestBase : IRequest
	{		
		/// <summary>
		/// Starts as NONE, and each concrete request constructor assigns its own type.
		/// </summary>
		protected REQUESTTYPE _requestType = REQUESTTYPE.NONE;		
		protected Guid _requestID;
		protected Guid _sessionID;
		protected bool _canceled=false;
		protected bool _subscription;

		public Guid RequestID{get{ return _requestID; }	set{ _requestID= value; }}
		public Guid SessionID{get{ return _sessionID; }	set{_sessionID= value; }}
		public bool Canceled{get{ return _canceled; } set{ _canceled = value; } }
		public bool Subscription { get { return _subscription; } set {_subscription = value;}}
		public REQUESTTYPE RequestType {get{ return _requestType; } set{ _requestType = value; } }
	}	
}
