/*
 * Serializable holder that pairs an error description with an ERRORCODE, with plain get and set
 * only.
 */
using System;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class ErrorInfoBase
	{
		private string _description;
		private ERRORCODE _errorCode;

		public string Description {get{ return _description;}	set{ _description = value; } }
		public ERRORCODE ErrorCode {get{ return _errorCode;}	set{ _errorCode = value; } }
	}
}
