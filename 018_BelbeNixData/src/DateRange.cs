using System;

namespace BelbeNix.Data
{
	/// <summary>
	/// The first and last dates of a span of data.
	/// </summary>
	[Serializable]
	public struct DateRange
	{
		public DateTime Start;
		public DateTime End;
	}
}
