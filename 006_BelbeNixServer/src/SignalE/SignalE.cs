/*
 * Concrete request and response tagged SIGNALE. The request asks for SIGNALE_COMPRESSED_MINI
 * without subscribing, and the response stores its payload in DataObj.
 */
using System;

namespace BelbeNix.Server.SignalE
{
	[Serializable]
	public class SignalERequest : SignalERequestBase
	{
		public SignalERequest(Guid sessionID)
		{
			RequestType = Interfaces.REQUESTTYPE.SIGNALE;
			SignalEType = SIGNALETYPE.SIGNALE_COMPRESSED_MINI;
			SessionID=sessionID;
			Subscription = false;
		}
	}

	[Serializable]
	public class SignalEResponse : SignalEResponseBase
	{
		/// <summary>
		/// ResponseToSignalEType is not assigned by this constructor.
		/// </summary>
		public SignalEResponse(Guid responseToRequestID, object dataObj)
		{
			ResponseToRequestType = Interfaces.REQUESTTYPE.SIGNALE;
			ResponseToRequestID = responseToRequestID;
			DataObj=dataObj;
		}
	}
}
