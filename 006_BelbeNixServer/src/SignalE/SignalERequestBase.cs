/*
 * Adds a last date and a SIGNALETYPE to the common request. The base constructor presets the type
 * to SIGNALE and the kind to SIGNALE_COMPRESSED_MINI, so subclasses need to set only what differs.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.SignalE
{
	public enum SIGNALETYPE
	{
		NONE					= -1,
		SIGNALE_COMPRESSED_MINI	= 0x11,
		MYSIGNALE_LIST			= 0x12,
	}

	public interface ISignalERequest : IRequest
	{
		DateTime LastDate{get;set;}
		SIGNALETYPE SignalEType{get;set;}
	}

	[Serializable]
	public abstract class SignalERequestBase : RequestBase, ISignalERequest
	{
		/// <summary>
		/// No constructor sets this field, so it stays DateTime.MinValue until assigned.
		/// </summary>
		protected DateTime _lastDate;
		protected SIGNALETYPE _signalEType;

		public DateTime LastDate{ get{ return _lastDate; } set{ _lastDate = value; } }
		public SIGNALETYPE SignalEType{ get{ return _signalEType; } set{ _signalEType = value; } }

		protected SignalERequestBase() : base()
		{
			RequestType = REQUESTTYPE.SIGNALE;
			SignalEType = SIGNALETYPE.SIGNALE_COMPRESSED_MINI;
		}
	}
}
