using System;
using System.Drawing.Drawing2D;
using System.Security;
using System.Security.Permissions;
using BelbeNix.Charts;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Represents the serialization mode.
	/// </summary>
	public class SerializeMode
	{
		public SerializeMode()
		{ }

		/// <summary>
		/// Serializes in template mode.
		/// </summary>
		public static readonly object Template = 1;
		/// <summary>
		/// Serializes in dirty test mode.
		/// </summary>
		public static readonly object DirtyTest = 2;
	}

	/// <summary>
	/// Represents a range between two dates.
	/// </summary>
	internal class DateRange
	{
		/// <summary>
		/// The start date of the range.
		/// </summary>
		public DateTime StartDate;
		/// <summary>
		/// The end date of the range.
		/// </summary>
		public DateTime EndDate;

		/// <summary>
		/// Creates a new DateRange instance.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		public DateRange(DateTime startDate, DateTime endDate)
		{
			StartDate = startDate;
			EndDate = endDate;
		}
	}
}
