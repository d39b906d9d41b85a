using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
	public enum AxisSide
	{
		Left,
		Right
	}

	/// <summary>
	/// Kinds of change reported through ChartObjectChangedEventHandler.
	/// </summary>
	public enum ChartObjectChangedAction
	{
		UnKnown,
		NewWidget,
		NewIndicator,
		NewPane,
		DeleteWidget,
		DeleteIndicator,
		DeletePane,
		WidgetPropChange,
		PaneOrderChange,
		ChartChange,
		PeriodChange,
		SelectionChange
	}

	public enum ScaleSelect
	{
		Unspecified,
		ReplaceLeft,
		ReplaceRight,
		MergeLeft,
		MergeRight,
		Overlay
	}

	public enum TimeDelta
	{
		Bars,
		Calendar,
		Month
	}

	/// <summary>
	/// How a date lookup resolves when no bar sits exactly at the requested time.
	/// </summary>
	public enum FindMode
	{
		AtOrBefore,
		Exact,
		AtOrAfter,
		Before,
		After
	}

	public enum YesNoEither
	{
		Yes,
		No,
		Either
	}

	public enum DragMode
	{
		TranslateScale,
		ZoomScale,
		DropNewWidget,
		DragSelection,
		DragHandle,
		DragSplitter,
		DrawContinueWidget,
	}

	/// <summary>
	/// Values are pixel edge lengths for each icon size.
	/// </summary>
	public enum IconSize
	{
		Undefined = 0,
		Tiny = 11,
		Small = 13,
		Medium = 16,
		Large = 19
	}

	public enum IndicatorViewMode
	{
		Tiled,
		Stacked
	}

	public enum MovePosition
	{
		Before, After
	}

	public enum NonLinGap
	{
		Left,
		Right
	}

	public enum ChartStatus
	{
		Normal, ChangingSecurity, ApplyingIntelliChart
	}

	public enum SaveChartType
	{
		AsIntelliChart,
		AsTemplate,
		Normal
	}

	public enum TargetScale
	{
		MergeLeft, MergeRight, NewLeft, NewRight, Overlay
	}
}
