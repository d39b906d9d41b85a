/*
 * Concrete interval response tagged REQUESTTYPE.INTERVAL that records which interval kind it
 * answers. The two-argument form defaults that kind to PERSYMBOL.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Interval
{
	[Serializable]
	public class IntervalResponse : IntervalResponseBase
	{
		public IntervalResponse(Guid responseToRequestID, object dataObj, INTERVALTYPE intervalType):base()
		{
			ResponseToRequestType = REQUESTTYPE.INTERVAL;
			ResponseToRequestID = responseToRequestID;
			DataObj=dataObj;
			ResponseToIntervalType = intervalType;
		}

		public IntervalResponse(Guid responseToRequestID, object dataObj):this(responseToRequestID,dataObj,INTERVALTYPE.PERSYMBOL)
		{
		}
	}
}
