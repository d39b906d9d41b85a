/*
 * Concrete interval request with two groups of constructors. The per-symbol forms all lead into
 * one full constructor, and the all-market forms take only dates. Every form tags the request as
 * INTERVAL.
 */
using System;
using BelbeNix.Data;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Interval
{
	[Serializable]
	public class IntervalRequest : IntervalRequestBase
	{		
		public DateTime LastDate
		{
			set{this.lastDate = value;}
			get{return this.lastDate;}
		}
		/// <summary>
		/// No constructor assigns this field, so it stays MinValue until a caller sets LastDate.
		/// </summary>
		private DateTime lastDate = DateTime.MinValue;

		/// <summary>
		/// Subscription is set to the inverse of snapshot, so passing snapshot = false gives
		/// Subscription = true.
		/// </summary>
		public IntervalRequest(Guid sessionID,string symbol, Period period, DateTime startDate, DateTime endDate, bool snapshot):base()
		{
			_requestType = REQUESTTYPE.INTERVAL;
			IntervalType = INTERVALTYPE.PERSYMBOL;
			SessionID=sessionID;
			Symbol =symbol;
			Period = period;
			FromDate=startDate;
			ToDate=endDate;
			Subscription = !snapshot;
		}

		public IntervalRequest(Guid sessionID, string symbol, Period period, DateTime startDate, DateTime endDate)
			: this(sessionID, symbol, period, startDate, endDate,false)
		{
		}

		/// <summary>
		/// Leaving out the end date sets ToDate to DateTime.MaxValue. For example, (sid, sym, p, d,
		/// true) gives ToDate = MaxValue and Subscription = false.
		/// </summary>
		public IntervalRequest(Guid sessionID, string symbol, Period period, DateTime startDate, bool snapshot)
			: this(sessionID, symbol, period, startDate, DateTime.MaxValue,snapshot)
		{
		}

		/// <summary>
		/// Uses both defaults, ToDate = MaxValue and snapshot = false, so the request subscribes.
		/// </summary>
		public IntervalRequest(Guid sessionID, string symbol, Period period, DateTime startDate)
			: this(sessionID, symbol, period, startDate, DateTime.MaxValue,false)
		{
		}

		/// <summary>
		/// All-market request; it is an interval request like the per-symbol form,
		/// and it never subscribes.
		/// </summary>
		public IntervalRequest(Guid sessionID, DateTime startDate, DateTime endDate):base()
		{
			_requestType = REQUESTTYPE.INTERVAL;
			IntervalType = INTERVALTYPE.ALLMARKET;
			SessionID = sessionID;
			FromDate = startDate;
			ToDate = endDate;
			// Symbol and Period are left unset in this form.
			Subscription = false;
		}

		/// <summary>
		/// Single-day form: FromDate and ToDate are both set to date.
		/// </summary>
		public IntervalRequest(Guid sessionID, DateTime date):this(sessionID,date,date)
		{
		}
	}
}
