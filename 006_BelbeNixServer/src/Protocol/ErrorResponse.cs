/*
 * A response carrying an ErrorInfo. The constructor sets only that, so the request ID, session ID
 * and type keep their defaults until assigned.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class ErrorResponse : ResponseBase, IErrorResponse
	{		
		private ErrorInfo _errorInfo;

		public ErrorResponse(ErrorInfo errorInfo)
		{
			_errorInfo = errorInfo;
		}

		public ErrorInfo ErrorInfo
		{
			get
			{
				return _errorInfo;
			}
			set
			{
				_errorInfo = value;
			}
		}
	}
}
