/*
 * Adds to the common response the INTERVALTYPE it answers, which starts as NONE until a
 * constructor sets it.
 */
using System;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Interfaces
{
	public interface IIntervalResponse: IResponse
	{
		INTERVALTYPE ResponseToIntervalType{get;set;}
	}
}

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class IntervalResponseBase : ResponseBase,IIntervalResponse
	{
		protected INTERVALTYPE _responseToIntervalType = INTERVALTYPE.NONE;

		public INTERVALTYPE ResponseToIntervalType{ get{ return _responseToIntervalType; } set{ _responseToIntervalType = value; } }

		protected IntervalResponseBase():base()
		{
		}
	}
}
