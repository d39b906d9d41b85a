/*
 * A DataRow holding only a given time, serving as a binary-search key.
 */
using System;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
	public class TimeWrapperDataRow : DataRow
	{
		public TimeWrapperDataRow(DateTime time)
		{
			this.Time = time;
		}
	}
}
