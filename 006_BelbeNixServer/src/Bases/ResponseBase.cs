/*
 * State shared by every response: the request ID, session ID and request type it answers, plus an
 * untyped DataObj payload. Every member is virtual.
 */
using System;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class ResponseBase : IResponse
	{
		protected Guid _responseToRequestID;
		protected Guid _responseToSessionID;
		/// <summary>
		/// Starts as NONE until a concrete response constructor names the request type it answers.
		/// </summary>
		protected REQUESTTYPE _responseToRequestType = REQUESTTYPE.NONE;
		protected object _dataObj;

		public virtual Guid ResponseToRequestID {get{ return _responseToRequestID; } set{ _responseToRequestID = value; } }
		public virtual Guid ResponseToSessionID {get{ return _responseToSessionID; } set{ _responseToSessionID = value; } }
		public virtual REQUESTTYPE ResponseToRequestType{ get{ return _responseToRequestType; } set{ _responseToRequestType = value; } }
		public virtual object DataObj{ get{ return _dataObj; } set{ _dataObj = value; } }
	}	
}
