namespace BelbeNix.Charts
{
	using System;
	using System.Drawing;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	using BelbeNix.Data;

	/// <summary>
	/// ScreenTimeAxis converts between screen (logical)
	/// positions and time values over a fixed one day range.
	/// </summary>
	[Serializable] 
	public class ScreenTimeAxis : ITimeAxis
	{
        #region Private Attributes

		/// <summary>
		/// The axis always covers this fixed one-day span, whatever the data shown; only the
		/// difference Right minus Left, 86400 seconds, enters the scaling.
		/// </summary>
		private static DateTime Left = new DateTime(2000,01,01);
        private static DateTime Right = new DateTime(2000,01,02);
		
		/// <summary>
		/// One tick is a fixed pixel step, so tick arithmetic ignores the requested TimeDelta.
		/// </summary>
		private const int PixelsPerTick = 10;
		
		private TimeAxis _timeAxis;

        #endregion Private Attributes

        #region Constructors

		/// <summary>
		/// Initializes a new instance of the ScreenTimeAxis class using
		/// the supplied time axis.
		/// </summary>
		/// <param name="timeAxis">
		/// Time Axis
		/// </param>
		public ScreenTimeAxis(TimeAxis timeAxis)
		{
			_timeAxis = timeAxis;
		}

		#endregion Constructors


        #region Serialization
        /// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ScreenTimeAxis(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(ScreenTimeAxis)); 
		}

        /// <summary>
        /// Serialization function.
        /// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)] 
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Utils.Serialization.Serialize(this, info, context, typeof(ScreenTimeAxis));
        }

        #endregion Serialization

        #region Public Members

        /// <summary>
        /// The referenced time axis
        /// </summary>
		public TimeAxis TimeAxis
		{
			get
			{
				return(_timeAxis);
			}
		}


		/// <summary>
		/// Approximate width of a single time axis interval.
		/// </summary>
		public float ApproxIntervalWidth
		{
			get
			{
				return(1);
			}
		}


		/// <summary>
		/// Time period of the time axis.
		/// </summary>
		public Period Period
		{
			get
			{
				return(_timeAxis.Period);
			}
		}


		/// <summary>
		/// Time format string used to draw the tags.
		/// </summary>
		public string FormatString
		{
			get
			{
				return(_timeAxis.FormatString);
			}
		}


		/// <summary>
		/// Minimum x-axis coordinate (in pixels).
		/// </summary>
		public int PhysicalLeft
		{
			get
			{
				return(_timeAxis.PhysicalLeft);
			}
		}


		/// <summary>
		/// Maximum x-axis coordinate (in pixels).
		/// </summary>
		public int PhysicalRight
		{
			get
			{
				return(_timeAxis.PhysicalRight);
			}
		}


		/// <summary>
		/// X-axis width (in pixels).
		/// </summary>
		public int PhysicalWidth
		{
			get
			{
				return(_timeAxis.PhysicalWidth);
			}
		}


		/// <summary>
		/// X-axis pixel position of the non-linear start
		/// boundary.
		/// </summary>
		public int PhysicalNonLinStart()
		{
			return(0);
		}


		/// <summary>
		/// X-axis pixel position of the non-linear end
		/// boundary.
		/// </summary>
		public int PhysicalNonLinEnd()
		{
			return(0);
		}


		/// <summary>
		/// Draws nothing for this axis.
		/// </summary>
		public void DrawTag(DrawInfo di, DateTime time, Color col)
		{
		}


		/// <summary>
		/// Start of the fixed time range.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return(Left);
			}
		}


		/// <summary>
		/// End of the fixed time range.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				return(Right);
			}
		}


		/// <summary>
		/// Given a date & time, calculate the screen position (in logical
		/// coordinates) of the bar.
		/// </summary>
		/// <param name="val">The date & time to transform to screen
		/// coordinates.</param>
		/// <returns>The logical x position of the given date/time.</returns>
		public int TransformTime(DateTime val)
		{
			double tickSecs = (val - Left).TotalSeconds;
			double interval = (Right - Left).TotalSeconds;
			// Linear map of the day onto the physical width, truncated toward zero. Example: width
			// 864, left 10, noon gives 43200 * 864 / 86400 = 432, plus 10 = 442.
			return (int)(tickSecs * PhysicalWidth / interval) + PhysicalLeft;
		}


		/// <summary>
		/// Given a logical x position, calculate the tick position (date &
		/// time) of the bar.
		/// </summary>
		/// <param name="position">The logical x position to transform to
		///  date & time coordinates.</param>
		/// <returns>The date/time value of the given x position.</returns>
		public DateTime TransformPosition(int position)
		{
			position -= this.PhysicalLeft;
			// Inverse of TransformTime without truncation; a zero PhysicalWidth gives an infinite
			// or NaN offset, and AddSeconds then throws.
			double interval = (Right - Left).TotalSeconds * position / PhysicalWidth;
			return(Left.AddSeconds(interval));
		}


		/// <summary>
		/// Return a new date which is the result of adding number ticks to
		/// the supplied date.
		/// </summary>
		/// <param name="val">The starting date/time.</param>
		/// <param name="number">The number of ticks to add.</param>
		/// <param name="tickType">Period size of a tick.</param>
		/// <returns>A new date.</returns>
		public DateTime AddTicks(DateTime val, int number, TimeDelta tickType)
		{
			// Goes through pixel space, so the result is rounded to the pixel grid. Example: 3
			// ticks adds 30 pixels before converting back.
			int pos = TransformTime(val) + number * ScreenTimeAxis.PixelsPerTick;
			return(TransformPosition(pos));
		}

		/// <summary>
		/// Returns the number of ticks between the first and second dates.
		/// </summary>
		/// <param name="first">The first date.</param>
		/// <param name="second">The second date.</param>
		/// <param name="tickType">Period size of a tick.</param>
		/// <returns>Number of ticks between the first and second dates</returns>
		public int TicksBetween(DateTime first, DateTime second, TimeDelta tickType)
		{
			int pos = TransformTime(first);
			// Integer division truncates toward zero, so partial ticks are dropped in either
			// direction; a reversed order gives a negative count.
			return (TransformTime(second) - pos) / ScreenTimeAxis.PixelsPerTick;
		}

		/// <summary>
		/// Given a period retreives the equivalent approximate time width
		/// </summary>
		/// <param name="period">Period to retrieve width for.</param>
		/// <returns>Approximate width that a period will occupy on the time axis.</returns>
		public float GetApproxIntervalWidth(Period period)
		{
			return(1);
		}


		/// <summary>
		/// Given a time & date calculate the position within the time axis.
		/// </summary>
		/// <param name="val">Date to determine position of.</param>
		/// <param name="period">period to use</param>
		/// <returns>Position of the supplied date/time.</returns>
		public int TransformTime(DateTime val, Period period)
		{
			// The period is ignored because the mapping depends only on the fixed day range.
			return (TransformTime(val));
		}


		/// <summary>
		/// Does nothing for this axis.
		/// </summary>
		/// <param name="period">Additional time period to display.</param>
		public void AddPeriod(Period period)
		{
		}


		/// <summary>
		/// Given a position a position within the time axis calculate the
		/// date & time in the period.
		/// </summary>
		/// <param name="position">Position within the time axis to determine
		/// the date/time of. </param>
		/// <param name="period">period to use</param>
		/// <returns>Date corresponding to the supplied position within the time axis.</returns>
		public DateTime TransformPosition(int position, Period period)
		{
			// The period is ignored, as in the TransformTime overload.
			return(TransformPosition(position));
		}

		/// <summary>
		/// Given a period retreives the equivalent format string
		/// </summary>
		/// <param name="period">Period to retrieve format string for.</param>
		/// <returns>Format string corresponding to the supplied period.</returns>
		public string GetFormatString(Period period)
		{
			return("");
		}

		/// <summary>
		/// Get minimum interval width supported by the time axis.
		/// </summary>
		/// <returns>Get minimum interval width supported by the time axis.</returns>
		public float GetMinIntervalWidth()
		{
			return(1);
		}

        #endregion Public Members
	}
}
