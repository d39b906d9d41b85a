/*
 * Members every response exposes: what it answers, plus an untyped payload.
 */
using System;

namespace BelbeNix.Server.Interfaces
{
	public interface IResponse
	{
		Guid ResponseToRequestID{get;set;}
		Guid ResponseToSessionID{get;set;}
		REQUESTTYPE ResponseToRequestType{get;set;}
		object DataObj{get;set;}
	}
}
