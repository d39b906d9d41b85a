using System;

namespace BelbeNix.Agent
{
	/// <summary>
	/// A request was made while the agent is not connected to the server.
	/// </summary>
	public class NotConnectedException : ApplicationException
	{
		public NotConnectedException() : base("DataAgent.NET is not connected to the server.") { }
	}

	/// <summary>
	/// The server could not be given a request; the cause is the inner exception.
	/// </summary>
	public class RequestFailedException : ApplicationException
	{
		public RequestFailedException(Exception innerException)
			: base("The request could not be sent to the server.", innerException) { }
	}
}
