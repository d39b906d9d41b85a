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
		SelectionChange,
		// Names the chart framework uses: a pane removed rebuilds its layer tree, a pane reorder
		// repopulates it, a new security or rebuilt studies change the whole chart.
		SelectionChanged = SelectionChange,
		IndexChanged = PaneOrderChange,
		Removed = DeletePane,
		SecurityChanged = ChartChange,
		Refresh = ChartChange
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
		After,
		// Name the chart framework uses; the index is Count when no bar lies at or after the time.
		Nearest = AtOrAfter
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
		// Names the chart framework uses: the select arrow is the plain translate mode, the zoom box
		// button the box zoom.
		None = TranslateScale,
		Pointer = TranslateScale,
		ZoomBox = ZoomScale,
		NewWidget = DropNewWidget,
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
		Stacked,
		// Name the chart framework uses.
		Multi = Stacked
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
		Normal, ChangingSecurity, ApplyingIntelliChart,
		// Names the chart framework uses for the two states in which the chart is being rebuilt.
		Loading = ChangingSecurity, Loaded = ApplyingIntelliChart
	}

	public enum SaveChartType
	{
		AsIntelliChart,
		AsTemplate,
		Normal,
		// Names the chart framework uses.
		IntelliChart = AsIntelliChart,
		Template = AsTemplate,
		PromptSaveTemplateOption = AsTemplate,
		PromptSaveChartOption = Normal
	}

	public enum TargetScale
	{
		MergeLeft, MergeRight, NewLeft, NewRight, Overlay,
		// Names the chart framework uses: Left and Right put a plot on the axis that side already
		// shows.
		New = NewLeft, Left = MergeLeft, Right = MergeRight
	}
}
