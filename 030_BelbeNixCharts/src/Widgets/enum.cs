using System;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Marked serializable so widgets storing this choice can be saved.
	/// </summary>
	[Serializable]
	public enum IntervalColorMethod
	{
		Simple,
		PriceChange,
		HighLowInsideOutside,
		HighLowTrend,
		CloseVsOpen,
		CustomColoring,
		Alternate,
		// Name the chart framework uses for the one pen colour of each inserted symbol.
		ByTime = Simple
	}

	/// <summary>
	/// To avoid further .cs files, simple things, that represent a non-serializable enum on widget.
	/// </summary>
	public enum LineFormat
	{
		/// <summary>
		/// NormalLine ends at both points, RayLine runs on past one, InfiniteLine runs on both
		/// ways.
		/// </summary>
		NormalLine, RayLine, InfiniteLine
	}

	public enum CountBackMethod
	{
		Long, Short, LongStop, ShortStop, AutoStop
	}

	public enum SelectionType
	{
		None, Plot, OtherWidget, Mixed
	}

	public enum SpiralDirection
	{
		Clockwise, AntiClockwise
	}

	public enum LevelCategory
	{
		Percent, Fixed, Ratio
	}

	public enum LevelStyle
	{
		Retracement, StaticExtension, FloatingExtension,
		// Names the chart framework uses for its Time Retracement and Time Extension tools.
		Time = Retracement, PriceTime = FloatingExtension
	}

	public enum PFMethod
	{
		Open, High, Low, Close, HighLow, Typical	
	}

	public enum KagiMethod
	{
		Points, Percent
	}
}
