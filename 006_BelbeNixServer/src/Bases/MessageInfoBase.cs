/*
 * Serializable holder that pairs a message text with a STATUSCODE, with plain get and set and no
 * checks.
 */
using System;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class MessageInfoBase
	{		
		private string _message;
		private STATUSCODE _statusCode;

		public string Message{get{ return _message; } set{ _message = value; }}
		public STATUSCODE StatusCode{get{ return _statusCode; } set{_statusCode = value; }}
	}
}
