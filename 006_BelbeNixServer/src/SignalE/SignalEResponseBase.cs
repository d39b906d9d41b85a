/*
 * Adds to the common response which SIGNALETYPE it answers. The constructor sets nothing, so that
 * field keeps its default until assigned.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.SignalE
{
	public interface ISignalEResponse : IResponse
	{
		SIGNALETYPE ResponseToSignalEType{get;set;}
	}

	[Serializable]
	public abstract class SignalEResponseBase : ResponseBase, ISignalEResponse
	{
		protected SIGNALETYPE _responseToSignalEType;

		public SIGNALETYPE ResponseToSignalEType{ get{ return _responseToSignalEType; } set{ _responseToSignalEType = value; } }

		protected SignalEResponseBase() : base()
		{
		}
	}
}
