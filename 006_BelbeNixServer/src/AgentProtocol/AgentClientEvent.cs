/*
 * Declares the delegate types and argument classes for five agent events: new data, error, server
 * message, server up and server down. Every argument class except NewDataEventArgs derives from
 * MessageEventArgs, which holds only a settable Message string. The data and error arguments also
 * carry a request Guid, so a handler can link them to a request. The ServerDownEventArgs
 * constructors chain, and each overload adds one field to the one before it.
 */
using System;
using  BelbeNix.Server.Interfaces;
using BelbeNix.Server.Base;

namespace BelbeNix.Server.AgentProtocol
{	
	public delegate void ErrorEventHandler(object sender,ErrorEventArgs e);
	public delegate void NewDataEventHandler(object sender,NewDataEventArgs e);
	public delegate void ServerDownEventHandler(object sender,ServerDownEventArgs e);
	public delegate void ServerMessageEventHandler(object sender,ServerMessageEventArgs e);
	public delegate void ServerUpEventHandler(object sender,ServerUpEventArgs e);
	#region Event Arguments
		
	/// <summary>
	/// Data is typed as object, so a handler must cast it to the payload type before using it.
	/// </summary>
	public class NewDataEventArgs : EventArgs
	{
		private Guid _requestID;
		private object _data;

		public NewDataEventArgs(Guid requestID,object data)
		{
			RequestID=requestID;
			Data=data;
		}

		public Guid RequestID
		{
			get{return _requestID;}
			set{_requestID= value;}
		}

		public object Data
		{
			get{ return _data; }
			set{ _data = value; }
		}
	}

	public class MessageEventArgs : EventArgs
	{
		private string _message;
		public string Message
		{
			get{return _message;}
			set{_message = value;}
		}
	}

	public class ServerDownEventArgs : MessageEventArgs
	{
		private bool _forcedDisconnect = false;
		private CONNECTIONSTATUS _status;
		private DISCONNECT_REASON _reason = DISCONNECT_REASON.NONE;

		/// <summary>
		/// The chain runs (message) to (message, false), then to the three- and four-argument
		/// forms, which add Status and then Reason. For example, new ServerDownEventArgs("x")
		/// leaves ForcedDisconnect false, Reason NONE and Status at its enum default.
		/// </summary>
		public ServerDownEventArgs(string message):this(message,false) 
		{						
		}

		public ServerDownEventArgs(string message,bool forcedDisconnect)
		{
			Message = message;
			_forcedDisconnect= forcedDisconnect;
		}

		public ServerDownEventArgs(string message,bool forcedDisconnect, CONNECTIONSTATUS status):this(message,forcedDisconnect)
		{
			_status = status;
		}

		public ServerDownEventArgs(string message,bool forcedDisconnect, CONNECTIONSTATUS status, DISCONNECT_REASON reason):this(message,forcedDisconnect,status)
		{
			_reason = reason;
		}
		/// <summary>
		/// These three properties are read-only, so only the constructors can set them.
		/// </summary>
		public bool ForcedDisconnect{get{ return _forcedDisconnect; }}
		public CONNECTIONSTATUS Status { get { return _status;} }
		public DISCONNECT_REASON Reason { get { return _reason; } }
	}

	public class ServerUpEventArgs : MessageEventArgs
	{
		public ServerUpEventArgs(string message)
		{
			Message = message;
		}	
	}

	public class ErrorEventArgs : MessageEventArgs
	{
		private Guid _requestID;
		private ERRORCODE _errorCode;
		public ErrorEventArgs(Guid requestID,string message, ERRORCODE errorCode)
		{
			RequestID = requestID;
			Message = message;
			ErrorCode =errorCode;
		}
		
		public Guid RequestID
		{
			get{return _requestID;}
			set{_requestID = value;}
		}

		public ERRORCODE ErrorCode
		{
			get{return _errorCode; }
			set {_errorCode = value; }
		}
	}

	public class ServerMessageEventArgs : MessageEventArgs
	{
		private STATUSCODE _statusCode;

		public ServerMessageEventArgs(string message, STATUSCODE statusCode)
		{
			Message = message;
			StatusCode = statusCode;
		}

		public STATUSCODE StatusCode
		{
			get{return _statusCode;}
			set{_statusCode=value;}
		}
	}
	
	#endregion
}
