/*
 * Defines the interval request contract, the INTERVALTYPE kinds, and an abstract base that stores
 * the request's values. IntervalRequestBase adds a symbol, a Period, from and to dates and an
 * interval kind to RequestBase's fields. Apart from the NONE default for IntervalType, it assigns
 * nothing itself, so concrete constructors such as IntervalRequest must fill these values in.
 */
using System;
using BelbeNix.Data;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Interfaces
{
	public interface IIntervalRequest : IRequest
	{
		INTERVALTYPE IntervalType{get;set;}
		string Symbol{get;set;}
		Period Period{get;set;}
		DateTime FromDate{get;set;}
		DateTime ToDate{get;set;}
	}

	public enum INTERVALTYPE
	{
		NONE					= -1,
		PERSYMBOL				= 0x0,		
		ALLMARKET				= 0x1,
		PERSYMBOL_LIVEINTRADAY	= 0x2,
		INTRADAY_SNAPSHOT       = 0x3,
		ALLMARKET_DATE          = 0x4,

		ALLMARKET_COMPRESSED_DATASET  = 0x10,
		ALLMARKET_COMPRESSED_NORMAL   = 0x20,
		ALLMARKET_DATELIST            = 0x40,

		INTRADAY_SNAPSHOT_DELAY	 = 0x64,
		INTRADAY_SNAPSHOT_INQUIRY= 0x65,

		// Names the agent uses for the kinds above.
		SNAPSHOT				= INTRADAY_SNAPSHOT,
		/// <summary>
		/// Each alias has the same numeric value as the kind it names, so comparing by value treats
		/// the two names as one. Converting such a value back to a name can produce either name.
		/// </summary>
		SNAPSHOT_DELAY			= INTRADAY_SNAPSHOT_DELAY,
		SNAPSHOT_INQUIRY		= INTRADAY_SNAPSHOT_INQUIRY,
		ALLMARKETDATE			= ALLMARKET_DATE,
		ALLMARKETDATELIST		= ALLMARKET_DATELIST,
		COMPRESSED_ALLMARKET	= ALLMARKET_COMPRESSED_NORMAL,
	}	
}

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class IntervalRequestBase : RequestBase, IIntervalRequest
	{
		protected  string _symbol;
		protected  Period _period;
		protected DateTime _fromDate;
		protected DateTime _toDate;
		/// <summary>
		/// Starts as NONE until a constructor chooses a kind.
		/// </summary>
		protected INTERVALTYPE _intervalType = INTERVALTYPE.NONE;

		public INTERVALTYPE IntervalType{get{ return _intervalType; } set{ _intervalType= value; } }
		public string Symbol{get{ return _symbol; } set{ _symbol= value; } }
		public Period Period{get{ return _period; } set{ _period = value; }}
		public DateTime FromDate{get{ return _fromDate; } set{ _fromDate= value; }}
		public DateTime ToDate{get{ return _toDate; } set{ _toDate= value; }}

		protected IntervalRequestBase():base()
		{}		
	}	
}
