/*
 * Draws a glyph, and optionally a text label, at each row where a formula data set's condition
 * column holds a non-zero double. Each marker is anchored to a price taken either from the
 * interval data set's high or low or from the formula data set's column 1. Painting, hit testing
 * and value-range calculation each refresh a set of cached fields (the position and condition data
 * sets and columns, and the measured sizes), and MarkerAtIndex reads those fields, so they must be
 * set before it is called. Markers from earlier plots that share the pane, axis, side and anchor
 * are stacked, so later ones sit further from the price. MarkerPlotInfo holds an editable copy of
 * the marker settings, reads and writes them as XML, and copies them back to the plot in Apply.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;

using BelbeNix.Utils;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{

	/// <summary>
	/// Marker plot that keeps its condition column in the inherited _dataCol and draws each row in
	/// range whose condition is a non-zero double.
	/// </summary>
	[Serializable]
	public class MarkerPlot: Plot, ISerializable
	{
		/// <summary>
		/// Font family used for every glyph this class draws, including the preview in
		/// MarkerPlotInfo.DrawListItem; the character strings below are rendered in this font.
		/// </summary>
		public static string IconFontName = "Wingdings";
		public static string Type1Icon	= "\x8C",
							Type2Icon	= "\x8D";

		public static string BuyIcon = "\xE9",
							SellIcon = "\xEA";

		/// <summary>
		/// Glyph strings keyed by the names type0 through type29; like Char, each value is meant to
		/// be drawn with IconFontName.
		/// </summary>
		public static Dictionary<string, string> IconList = new Dictionary<string, string>()
		{
			{"type0", "\x8B"},
			{"type1", "\x8C"},
			{"type2", "\x8D"},
			{"type3", "\x8E"},
			{"type4", "\x8F"},
			{"type5", "\x90"},
			{"type6", "\x91"},
			{"type7", "\x92"},
			{"type8", "\x93"},
			{"type9", "\x94"},
			{"type10", "\x95"},
			{"type11", "\xE7"},
			{"type12", "\xE8"},
			{"type13", "\xE9"},
			{"type14", "\xEA"},
			{"type15", "\xFC"},
			{"type16", "\xEB"},
			{"type17", "\xEC"},
			{"type18", "\xED"},
			{"type19", "\xEE"},
			{"type20", "\xFB"},
			{"type21", "J"},
			{"type22", "K"},
			{"type23", "L"},
			{"type24", "%"},
			{"type25", "$"},
			{"type26", "M"},
			{"type27", "N"},
			{"type28", "O"},
			{"type29", "Q"}
		};

		/// <summary>
		/// Glyph drawn for each marker, defaulting to BuyIcon.
		/// </summary>
		private string _char = BuyIcon;
		private FormulaDataSet _dataSet;
		/// <summary>
		/// True places icon and label above the anchor price and, on the price axis, anchors to the
		/// interval High; false places them below and anchors to the Low.
		/// </summary>
		private bool _drawAbove = true;
		private bool _showLabels = true;
		private bool _abbreviate;
		/// <summary>
		/// The numeric value of this enum member becomes the glyph font's point size through
		/// IconFontSize.
		/// </summary>
		private IconSize _iconSize = IconSize.Small;
		/// <summary>
		/// Null means DefLabel() is used, so the default label keeps following ShortName.
		/// </summary>
		private string _label;
		private FontInfo _font = new FontInfo("Arial", 10.0f);

		private string _extraToolTip;

		/// <summary>
		/// The formula data set supplies the condition column and, when the plot is off the price
		/// axis, the anchor values as well.
		/// </summary>
		public MarkerPlot(FormulaDataSet formulaDataSet, int conditionColumn)
		{
			_dataSet = formulaDataSet;
			_dataCol = conditionColumn;
		}

		#region From Plot
		public override void Dispose()
		{
			base.Dispose();
		}
		/// <summary>
		/// Flags the condition column when asked about the formula data set, and the anchor column
		/// when asked about the anchor data set; if both are the same set, both columns get
		/// flagged.
		/// </summary>
		public override void FlagRequiredColumns(DataSet ds, bool[] columns)
		{
			if (ds == _dataSet)
				FlagColumn(columns, _dataCol);
			if (ds == PosDataSet())
				FlagColumn(columns, PosDataCol());
		}
		#endregion

		#region De/Serialization
		protected MarkerPlot(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(MarkerPlot));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,
			SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(MarkerPlot));
		}
		#endregion

		#region Public Properties
		public string ExtraToolTip {
			get { return _extraToolTip; }
			set { _extraToolTip = value; }
		}
		public string Char {
			get	{ return _char ; }
			set	{ _char = value; }
		}
		public bool DrawAbove {
			get	{ return _drawAbove ; }
			set	{ _drawAbove = value; }
		}
		public IconSize IconSize {
			get	{ return _iconSize ; }
			set	{ _iconSize = value; }
		}
		public bool ShowLabels {
			get	{ return _showLabels ; }
			set	{ _showLabels = value; }
		}
		/// <summary>
		/// Builds the tooltip from ShortName, then the hovered date in TimeAxis.FormatString when
		/// HitTestDate returns something other than DateTime.MinValue, then ExtraToolTip or the
		/// word Marker, e.g. "RSI Cross\r\n&lt;date&gt;\r\nMarker".
		/// </summary>
		public override string ToolTip(Point cursor)
		{
			DateTime datetime = HitTestDate(cursor);
			string ts = "";
			if (datetime != DateTime.MinValue)
				ts = datetime.ToString(TimeAxis.FormatString)+"\r\n";

			if (_extraToolTip != null && _extraToolTip.Length > 0)
				return ShortName+"\r\n"+ts+_extraToolTip;
			else
				return ShortName+"\r\n"+ts+"Marker";
		}
		#endregion
		#region Public Properties that affect painting- Requires Invalidate

		public FontInfo Font{
			get {
				return _font;
			}
			set {
				_font = value;
			}
		}

		#region From Plot
		public override bool IsMarker
		{
			get {
				return true ;
			}
		}

		public bool Abbreviate{
			get {
				return _abbreviate;
			}
			set {
				_abbreviate = value;
			}
		}
		public override AxisTagCollection AxisTags {
			get {
				return null;
			}
		}
		public override DataSet DataSet {
			get {
				return _dataSet;
			}
		}
		public override TitleInfoPointCollection TitleInfo {
			get {
				return null;
			}
		}
		#endregion
		#endregion

		#region Public Properties that don't affect painting - No Invalidate
		/// <summary>
		/// Reading returns DefLabel() while no custom label is set; writing the default text stores
		/// null, so a label equal to the default still follows later ShortName changes.
		/// </summary>
		public string Label
		{
			get {
				return (_label == null)? DefLabel(): _label;
			}
			set {
				_label = value == DefLabel()? null: value;
			}
		}

		/// <summary>
		/// Collapses a double space to a single one, then puts each word on its own line: "Buy
		/// Now" becomes "Buy\r\nNow".
		/// </summary>
		private string DefLabel()
		{
			return ShortName.Replace("  ", " ").Replace(" ", "\r\n");
		}
		#endregion

		#region Private Properties
		private int IconFontSize {
			get {
				return (int)_iconSize;
			}
		}
		private int LabelFontSize {
			get {
				return 10;
			}
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// A marker on the same value axis as the chart's primary price plot takes its anchor from
		/// the formula data set's IntervalDataSet; otherwise, or when there is no pane, it uses the
		/// formula data set itself.
		/// </summary>
		private DataSet PosDataSet()
		{
			if (Pane != null && ValueAxis == Pane.Chart.PrimaryPricePlot.ValueAxis)
				return _dataSet.IntervalDataSet;
			else
				return _dataSet;
		}
		/// <summary>
		/// Pairs with PosDataSet: on the price axis the anchor is the interval High when drawing
		/// above and the Low when drawing below; otherwise it is column 1 of the formula data set.
		/// </summary>
		private int PosDataCol()
		{
			if (Pane != null && ValueAxis == Pane.Chart.PrimaryPricePlot.ValueAxis)
			{
				if (!_drawAbove)
					return IntervalCol.Low;
				else
					return IntervalCol.High;
			}
			else
				return 1;
		}
		/// <summary>
		/// Line breaks added by DefLabel are turned back into spaces first, so a multi-line label
		/// is abbreviated as one phrase.
		/// </summary>
		public static string MakeAcronym(string label)
		{
			return StringTools.MakeAcronym(label.Replace("\r\n", " "), 3);
		}
		#endregion

		/// <summary>
		/// Refreshes the competitor list and the cached data sets and columns first, because
		/// MarkerAtIndex reads those fields. The sizes and _height measured here are reused by
		/// HitTestIndex and, through OffsetHeight, by other markers that stack against this one.
		/// </summary>
		protected override void OnPaint(DrawInfo di)
		{
			UpdateCompetingMarkers();
			_posDataSet = PosDataSet();
			_condDataSet = _dataSet;
			_posDataCol = PosDataCol();
			_condDataCol = _dataCol;

			string label = Label;
			if (_abbreviate)
				label = MakeAcronym(label);

			// Abbreviated labels are drawn even when ShowLabels is off.
			bool drawLabel = ShowLabels || _abbreviate;
			bool drawIcon = true;

			Graphics g = di.Graphics;
			_posDataSet.PrepareData();
			_condDataSet.PrepareData();

			using (Font iconFont = new Font(IconFontName, IconFontSize))
			using (System.Drawing.Font font = di.CreateFont(_font))
			using (Brush brush = di.CreateBrush(Pen.Color))
			using (Brush contrastBrush = di.CreateContrastBrush(Pane.BackColor))
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				_iconDrawSize = g.MeasureString(_char, iconFont);
				_labelDrawSize = g.MeasureString(label, font);
				// Measured before the empty-data check, so OffsetHeight has a height even when
				// nothing is drawn.
				_height = (drawIcon? _iconDrawSize.Height: 0) +
						  (drawLabel? _labelDrawSize.Height: 0);

				if (_posDataSet.Count == 0 || _condDataSet.Count == 0)
					return;

				// Widens the visible range by one row on each side unless it is already at the
				// data edge; with _start 10, _end 50 and 100 rows, this scans rows 9 to 50
				// (endIndex 51, exclusive).
				int beginIndex = (_start == 0)? _start : _start - 1;

				int endIndex = (_end == _posDataSet.Count)? _end : _end + 1;
				if (endIndex > _condDataSet.Count)
					endIndex = _condDataSet.Count;
				if (endIndex > _posDataSet.Count)
					endIndex = _posDataSet.Count;

				for (int i = beginIndex; i < endIndex; i++)
				{
					DateTime datetime = (DateTime)_posDataSet[i, _timeCol];
					if (MarkerAtIndex(i))
					{
						object val = _posDataSet[i, _posDataCol];
						int x = TimeAxis.TransformTime(datetime);
						int y = ValueAxis.TransformValue((double)val);

						float offset = 0;
						// Each earlier marker that also fires on this row pushes this one further
						// out by its OffsetHeight. A competitor whose cached data sets are still
						// null never counts, because its MarkerAtIndex returns false.
						foreach (MarkerPlot competitor in _competingMarkers)
						{
							if (competitor.MarkerAtIndex(i))
								offset += competitor.OffsetHeight();
						}
						// Screen y grows downward, so stacking above subtracts the offset and
						// stacking below adds it.
						y += (int)(offset * (_drawAbove? -1: 1));

						// Above the anchor, the icon sits directly over it and the label sits over
						// the icon; below, the icon starts at the anchor and the label follows
						// under it. The centered StringFormat makes x the horizontal middle of
						// both.
						float iconOffset = y + (_drawAbove? -_iconDrawSize.Height: 0);
						float labelOffset = y + (_drawAbove?
							(-(drawIcon? _iconDrawSize.Height: 0) - _labelDrawSize.Height) :
							((drawIcon? _iconDrawSize.Height: 0)));

						if (drawIcon)
							g.DrawString(_char, iconFont, brush, x, iconOffset, sf);
						if (drawLabel)
							g.DrawString(label, font, contrastBrush, x, labelOffset, sf);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first row in the widened range whose label box, icon box or anchor point
		/// lies under testPoint, or -1 if none does. It repeats OnPaint's placement but reuses the
		/// sizes from the last paint, which stay SizeF.Empty until then.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			UpdateCompetingMarkers();
			_posDataSet = PosDataSet();
			_condDataSet = _dataSet;
			_posDataCol = PosDataCol();
			_condDataCol = _dataCol;
			_posDataSet.PrepareData();
			_condDataSet.PrepareData();
			PointF pt = (PointF)testPoint;

			if (_posDataSet.Count == 0 || _condDataSet.Count == 0)
				return -1;

			int beginIndex = (_start == 0)? _start : _start - 1;

			int endIndex = (_end == _condDataSet.Count)? _end : _end + 1;
			if (endIndex > _condDataSet.Count)
				endIndex = _condDataSet.Count;
			if (endIndex > _posDataSet.Count)
				endIndex = _posDataSet.Count;

			for (int i = beginIndex; i < endIndex; i++)
			{
				DateTime datetime = (DateTime)_posDataSet[i, _timeCol];
				if (MarkerAtIndex(i))
				{
					object val = _posDataSet[i, _posDataCol];
					int x = TimeAxis.TransformTime(datetime);
					int y = ValueAxis.TransformValue((double)val);

					float offset = 0;
					foreach (MarkerPlot competitor in _competingMarkers)
					{
						if (competitor.MarkerAtIndex(i))
						{
							offset += competitor.OffsetHeight();
						}
					}

					y += (int)(offset * (_drawAbove? -1: 1));

					// The label box counts only when ShowLabels is set and a label size has been
					// measured.
					if (ShowLabels && _labelDrawSize != SizeF.Empty)
					{
						float labelOffset = y +
							(_drawAbove? (-_iconDrawSize.Height - _labelDrawSize.Height) : _iconDrawSize.Height);
						RectangleF labelRect = new RectangleF(
							new PointF(x - _labelDrawSize.Width/2, labelOffset), _labelDrawSize);
						if (labelRect.Contains(pt))
							return i;
					}
					if (_iconDrawSize != SizeF.Empty)
					{
						float iconOffset = y + (_drawAbove? -_iconDrawSize.Height: 0);
						RectangleF iconRect =
							new RectangleF(new PointF(x - _iconDrawSize.Width/2, iconOffset), _iconDrawSize);
						if (iconRect.Contains(pt))
							return i;
					}
					// Fallback: a point within five times hitRadius of the anchor also hits the
					// marker.
					if (Geometry.Distance(new Point(x,y), testPoint) < hitRadius * 5)
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Draws a handle for each row from _start to _end whose anchor value is non-null and whose
		/// condition is non-null and non-zero. Each handle is shifted half an icon height toward
		/// the side the marker is drawn on. _start and _end are clamped to the data in place, so
		/// the stored range itself changes.
		/// </summary>
		public override void PaintHandles(DrawInfo di)
		{
			DataSet posDataSet = PosDataSet();
			DataSet condDataSet = _dataSet;
			int posDataCol = PosDataCol();
			int condDataCol = _dataCol;
			posDataSet.PrepareData();
			condDataSet.PrepareData();

			Font iconFont = new Font(IconFontName, IconFontSize);
			_iconDrawSize = di.Graphics.MeasureString(_char, iconFont);
			iconFont.Dispose();
			int yOff = ((_drawAbove)? -1: 1)*(int)(_iconDrawSize.Height/2.0);

			if (_start < 0)
				_start = 0;
			if (_end > condDataSet.Count)
				_end = condDataSet.Count;
			if (_end > posDataSet.Count)
				_end = posDataSet.Count;

			for (int i = _start; i < _end; i++)
			{
				DateTime datetime = (DateTime)posDataSet[i, _timeCol];
				object val = posDataSet[i, posDataCol];
				object cond = condDataSet[i, condDataCol];
				if (val != null && cond != null && (double)cond != 0)
				{
					int x = TimeAxis.TransformTime(datetime);
					int y = ValueAxis.TransformValue((double)val) + yOff;
					PaintHandle(di, new Point(x, y));
				}
			}
		}

		public override PlotInfo CreatePlotInfo()
		{
			return new MarkerPlotInfo(this);
		}

		/// <summary>
		/// Reports a dependency on the anchor data set only when it differs from the plot's own
		/// DataSet, as in the IntervalDataSet case; the plot's own data set is left to the base
		/// check.
		/// </summary>
		public override bool DependsOn(DataSet dataSet)
		{
			DataSet posDataSet = PosDataSet();
			if (posDataSet != DataSet &&
				(posDataSet == dataSet || posDataSet.DependsOn(dataSet)))
				return true;

			return base.DependsOn(dataSet);
		}

		/// <summary>
		/// Considers only sub-plots of IndicatorPlot entries. It collects visible markers that
		/// share this plot's value axis, side, anchor data set and anchor column. The scan returns
		/// as soon as it reaches this plot, so only markers that come before it in pane order are
		/// stacked beneath it, and the first marker has none.
		/// </summary>
		private void UpdateCompetingMarkers()
		{
			_competingMarkers.Clear();
			foreach (Plot plot in Pane.Widgets.Plots)
			{
				IndicatorPlot ip = plot as IndicatorPlot;
				if (ip == null)
					continue;
				
				foreach (Plot subPlot in ip.Plots)
				{
					if (subPlot != this)
					{
						if (subPlot.Visible && subPlot != this && subPlot is MarkerPlot && subPlot.ValueAxis == ValueAxis)
						{
							MarkerPlot compPlot = (MarkerPlot)subPlot;
							if (compPlot.DrawAbove == DrawAbove &&
								compPlot.PosDataCol()== PosDataCol() &&
								compPlot.PosDataSet()== PosDataSet())
							_competingMarkers.Add(subPlot);
						}
					}
					else
						return;
				}
			}
		}

		/// <summary>
		/// Reads the cached condition and anchor fields, so it gives a meaningful answer only after
		/// OnPaint, HitTestIndex or GetValueRange has set them. A row counts only if its condition
		/// is a boxed double other than 0.0 and its anchor value is non-null; an out-of-range index
		/// returns false.
		/// </summary>
		private bool MarkerAtIndex(int index)
		{
			if (_condDataSet == null || _posDataSet == null)
				return false;
			if (index < 0 || index >= _condDataSet.Count)
				return false;
			object condVal = _condDataSet[index, _condDataCol];
			if (!(condVal is double) || (double)condVal == 0.0)
				return false;
			object posVal = _posDataSet[index, _posDataCol];
			if (posVal == null)
					return false;
			return true;
		}

		/// <summary>
		/// Per-draw caches that are rebuilt from the current settings and not serialized;
		/// SizeF.Empty and a _height of 0 mean not yet measured.
		/// </summary>
		[NonSerialized]
		private SizeF _iconDrawSize = SizeF.Empty, _labelDrawSize = SizeF.Empty;
		[NonSerialized]
		private float _height;
		[NonSerialized]
		private ArrayList _competingMarkers = new ArrayList();
		[NonSerialized]
		private DataSet _condDataSet, _posDataSet;
		[NonSerialized]
		private int _condDataCol, _posDataCol;

		/// <summary>
		/// Returns the pixel height of icon plus label that this marker occupies in a stack,
		/// measuring on the chart control when the height is not yet known. If measuring throws,
		/// the exception is swallowed and 0 is returned, so the next call tries again.
		/// </summary>
		private float OffsetHeight()
		{
			if (_height == 0)
			{
				try
				{
					using (Graphics g = Pane.ChartControl.CreateGraphics())
					using (Font iconFont = new Font(IconFontName, IconFontSize))
					using (Font font = _font.CreateFont())
					{
						_iconDrawSize = g.MeasureString(_char, iconFont);
						_labelDrawSize = g.MeasureString(Label, font);
						_height = _iconDrawSize.Height + (ShowLabels? _labelDrawSize.Height: 0);
					}
				}
				catch {}
			}
			return _height;
		}

		/// <summary>
		/// Returns the range of anchor values over the marker rows, or null for an empty index
		/// range, an invisible plot, or a range with no marker rows. Each marker also adds a pixel
		/// floater so the axis leaves room for the stacked glyphs.
		/// </summary>
		protected override Range GetValueRange(int startIndex, int endIndex)
		{
			if (startIndex >= endIndex)
				return null;

			if (!Visible) return null;

			_posDataSet = PosDataSet();
			_posDataCol = PosDataCol();
			_posDataSet.PrepareData();

			_condDataSet = _dataSet;
			_condDataCol = _dataCol;
			_condDataSet.PrepareData();

			double min = double.MaxValue;
			double max = double.MinValue;

			bool valueAdded = false;
			Range range = new Range(0,0);

			if (startIndex < 0)
				startIndex = 0;

			if (endIndex > _posDataSet.Count)
				endIndex = _posDataSet.Count;

			for (int i = startIndex; i < endIndex; i++)
			{
				if (MarkerAtIndex(i))
				{
					valueAdded = true;
					double extreme = (double)_posDataSet[i, _posDataCol];
					// Own height plus a 5-pixel margin plus the height of each competitor firing
					// on this row, negated when drawing above; e.g. 20 + 5 + 18 gives -43 above or
					// 43 below. The competitor list is not refreshed here, so it is the one left
					// by the last paint or hit test.
					float offset = OffsetHeight() + 5;
					foreach (MarkerPlot p in _competingMarkers)
					{
						if (p.MarkerAtIndex(i))
						{
							offset += p.OffsetHeight();
						}
					}
					range.AddFloater(extreme, (int)offset*(_drawAbove? -1: 1));

					if (extreme < min)
						min = extreme;
					if (extreme > max)
						max = extreme;
				}
			}
			if (valueAdded)
			{
				range.Min = min;
				range.Max = max;
				return range;
			}
			else
				return null;
		}
	}

	#region PlotInfo class
	/// <summary>
	/// Editable snapshot of a marker's settings for the property editor, copied back to the plot by
	/// Apply.
	/// </summary>
	public class MarkerPlotInfo: PlotInfo
	{
		#region Fields
		private MarkerPlot plot;
		private PenInfo pen;
		private string icon;
		private bool abbreviate;
		private bool drawAbove;
		private IconSize iconSize;
		private bool showLabels;
		private string label;
		private FontInfo font;
		#endregion

		#region Constructors & Destructor
		/// <summary>
		/// Pen and font are cloned so that edits to this copy do not reach the plot before Apply.
		/// Label is read through the plot's getter, so it holds the default text when no custom
		/// label is set.
		/// </summary>
		public MarkerPlotInfo(MarkerPlot plot)
			: base(plot)
		{
			this.plot = plot;
			pen = plot.Pen.Clone();
			icon = plot.Char;
			iconSize = plot.IconSize;
			drawAbove = plot.DrawAbove;
			showLabels = plot.ShowLabels;
			label = plot.Label;
			abbreviate = plot.Abbreviate;
			Font = plot.Font.Clone();
		}
		#endregion
		#region From ICloneable
		/// <summary>
		/// Memberwise copy that then gets separately cloned pen and font objects instead of sharing
		/// this instance's ones.
		/// </summary>
		public override object Clone()
		{
			MarkerPlotInfo ci = (MarkerPlotInfo)MemberwiseClone();
			ci.pen = pen.Clone();
			ci.font = font.Clone();
			return ci;
		}
		#endregion
		#region Public Properties
		public override string InfoTypePlural
		{
			get {
				return "markers";
			}
		}
		public override PlotProps CreatePropertyEditor()
		{
			return new MarkerPlotProps(){MarkerPlotInfo = this};
		}
		public override Plot Plot
		{
			get {
				return plot ;
			}
		}
		public PenInfo Pen
		{
			get {
				return pen ;
			}
			set {
				pen = value;
			}
		}
		public string Icon{
			get {
				return icon ;
			}
			set {
				icon = value;
			}
		}
		public bool Abbreviate{
			get {
				return abbreviate ;
			}
			set {
				abbreviate = value;
			}
		}
		public bool DrawAbove{
			get {
				return drawAbove;
			}
			set {
				drawAbove = value;
			}
		}
		public IconSize IconSize{
			get {
				return iconSize;
			}
			set {
				iconSize = value;
			}
		}
		public bool ShowLabels{
			get {
				return showLabels;
			}
			set {
				showLabels = value;
			}
		}
		public string Label{
			get {
				return label;
			}
			set {
				label = value;
			}
		}
		public FontInfo Font{
			get {
				return font;
			}
			set {
				font = value;
			}
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Pushes every setting back to the plot before the base Apply; a label equal to the
		/// default makes the plot store null again.
		/// </summary>
		public override void Apply()
		{
			plot.Pen = Pen;
			plot.Char = Icon;
			plot.DrawAbove = DrawAbove;
			plot.IconSize = IconSize;
			plot.ShowLabels = ShowLabels;
			plot.Label = Label;
			plot.Font = Font;
			plot.Abbreviate = Abbreviate;
			base.Apply();
		}
		#endregion
		#region From PlotInfo
		/// <summary>
		/// Draws the marker glyph in the pen color at 11 points, centered in the item bounds, over
		/// the base item drawing.
		/// </summary>
		public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{
			base.DrawListItem(e, bounds, selected);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			using (Font font = new Font(MarkerPlot.IconFontName, 11f))
			using (Brush brush = new SolidBrush(pen.Color))
				e.Graphics.DrawString(icon, font, brush, bounds, sf);
			e.DrawFocusRectangle();
		}
		#endregion
		
		#region Protected Methods
		/// <summary>
		/// The Label element is written only for a non-empty label; the font is always written.
		/// </summary>
		protected override void WriteNodes(XmlWriter writer)
		{
			if (label != null && label.Length > 0)
				writer.WriteElementString("Label", label);
			font.Serialize(writer);
		}

		/// <summary>
		/// The color is stored as its ARGB integer, the size as the enum name, and the position as
		/// the word Above or Below.
		/// </summary>
		protected override void WriteAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("color", XmlConvert.ToString(Pen.Color.ToArgb()));
			writer.WriteAttributeString("icon", icon);
			writer.WriteAttributeString("size", iconSize.ToString());
			writer.WriteAttributeString("position", drawAbove? "Above": "Below");
			writer.WriteAttributeString("showLabel", XmlConvert.ToString(showLabels));
			base.WriteAttributes(writer);
		}
		/// <summary>
		/// Unknown names go to the base class. Any position other than exactly "Above" reads as
		/// below, and an unrecognized size name makes Enum.Parse throw.
		/// </summary>
		protected override void ReadAttribute(string name, string value)
		{
			switch (name)
			{
			case "color":
				Pen = new PenInfo(Color.FromArgb(XmlConvert.ToInt32(value)));
				break;
			case "icon":
				this.icon = value;
				break;
			case "size":
				iconSize = (IconSize)Enum.Parse(typeof(IconSize), value);
				break;
			case "position":
				drawAbove = (value == "Above");
				break;
			case "showLabel":
				showLabels = XmlConvert.ToBoolean(value);
				break;
			default:
				base.ReadAttribute(name, value);
				break;
			}
		}

		/// <summary>
		/// Reads the child elements on this level, taking Font and Label and skipping any others.
		/// </summary>
		protected override void ReadNodes(XmlReader reader)
		{
			XmlHelper xh = new XmlHelper(reader);
			while (xh.ReadThisLevel(true))
			{
				switch (reader.Name)
				{
				case "Font":
					font = FontInfo.Deserialize(reader);
					break;
				case "Label":
					label = reader.ReadString();
					break;
				}
			}
		}
		#endregion
	}
	#endregion
}
