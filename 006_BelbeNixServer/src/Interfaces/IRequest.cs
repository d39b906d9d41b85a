/*
 * REQUESTTYPE lists the request kinds, with NONE (-1) marking an unset kind, and IRequest lists
 * the members every request exposes.
 */
using System;

namespace BelbeNix.Server.Interfaces
{
	[Serializable]
	public enum REQUESTTYPE
	{
		NONE= -1,
		INTERVAL = 0x0,
		TRADE = 0x1,
		MARKET = 0x2,
		SIGNALE = 0x3,
		SIGNALO = 0x4,
		TABLE = 0x5
	}
	
	public interface IRequest
	{
		Guid RequestID{get;set;}
		Guid SessionID{get;set;}
		bool Canceled{get;set;}
		bool Subscription { get; set; }
		REQUESTTYPE RequestType{get;set;}
	}
}
