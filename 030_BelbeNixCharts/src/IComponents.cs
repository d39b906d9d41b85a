using System;
using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Charts.Data;
using BelbeNix.Collections;
using System.Drawing;
using System.Collections;

namespace BelbeNix.Charts
{
	interface IPaintable
	{
		void Paint(DrawInfo drawInfo);
	}

	/// <summary>
	/// Supplies per-date offsets for an axis whose spacing is not uniform.
	/// </summary>
	public interface INonLinearProvider
	{
		/// <summary>
		/// Fills offsets for the given dates and may adjust the standard tick width in place; the
		/// return value reports success.
		/// </summary>
		bool BuildNonLinearOffsets(IList dates, IList offsets, ref double standardTickWidth);

		NonLinGap GapMode { get; }
	}

	/// <summary>
	/// Maps between dates and horizontal pixels for one chart; positions are screen pixels within
	/// PhysicalLeft to PhysicalRight.
	/// </summary>
	public interface ITimeAxis 
	{
		// Approximate width of each interval at current time range ("width" is the displayed space).
		float ApproxIntervalWidth { get; }
		//The period of the axis
		Period Period { get; }
		//The format date string
		string FormatString { get;}
		//The start time of visible area.
		DateTime StartTime {get;}
		//The end time of visible area.
		DateTime EndTime {get;}
		//The left most pixel of the drawable area.
		int PhysicalLeft { get; }
		//The right most pixel of the drawable area.
		int PhysicalRight {get;}
		//The total pixels available on the axis
		int PhysicalWidth { get; }
		//Return the horizontal screen position of given date.
		int TransformTime(DateTime val);
		//Return the date corresponding to given screen position.
		DateTime TransformPosition(int position);
		//Return the screen horizontal value where the nonlinear section start.
		int PhysicalNonLinStart();
		//Return the screen horizontal value where the nonlinear section end.
		int PhysicalNonLinEnd();
		//Return the date that is exactly "number" ticks later or earlier than given date "val".
		DateTime AddTicks(DateTime val, int number, TimeDelta tickType);
		//Return number of ticks between two dates.
		int TicksBetween(DateTime  first, DateTime  second, TimeDelta tickType);
		//Draw a vertical line at given time. This is used by some tools, 
		//e.g. VolumeBy, to indicate the target location.
		void DrawTag(DrawInfo di,DateTime time, Color col);
		//Get the format string based on the time format
		string GetFormatString(Period period);
		//Get the approximate interval width based on the time format
		float GetApproxIntervalWidth(Period period);
		//return the horizontal screen position for the datetime given the period and that periods Axis
		int TransformTime(DateTime val, Period period);
		//retuen the datetime given the horizontal screen position for the datetime given the period and that periods Axis
		DateTime TransformPosition(int position, Period period);
		//Given the periodd makes sure the axis supports that period
		void AddPeriod(Period period);
		//Minimum Width of a price bar
		float GetMinIntervalWidth();
	}

	/// <summary>
	/// Raised when the visible date range of a time axis changes.
	/// </summary>
	public delegate void TimeRangeChangedEventHandler 
		(object sender, TimeRangeChangedEventArgs e);

	/// <summary>
	/// Base price plot shapes; PlotStyle holds the wider set of drawing styles.
	/// </summary>
	public enum PlotType
	{
		Line,
		Candle,
		Stepped,
		OHLC,
		HLC,
	}

	public enum PlotStyle
	{
		Empty,
		SolidLine,
		DottedLine,
		DashLine,
		LongDashLine,
		Bars,
		GroundedBars,
		SolidStep,
		DottedStep,
		HorzStep,
		Points,
		Candle,
		OHLC,
		HLC,
		Marker,
		Special,
		FillLine,
		FillStep,
		FillBars,
		Text,
		Pretzel,
		EquiVolume,
		CandleVolume,
		PointAndFigure,
		ThreeLineBreak,
		Kagi,
		GannSwing,
		Renko,
		PriceColor,	
		VertMarker,
		Box,
		// Line style of a sector index line: a solid line with an arrow head at its last point.
		LineWithArrowHead,
		// Names the chart framework uses.
		None = Empty,
		Line = SolidLine,
		LinearRegression = SolidLine,
		Candlestick = Candle
	}
}
