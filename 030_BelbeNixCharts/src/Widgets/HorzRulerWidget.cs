/*
 * Measures the time span between two chart times and draws it as a horizontal ruler at a chosen
 * value. The ruler has arrowheads at both ends and optional labels for the span and the bar count.
 * Placement takes two points: both supply times, and the first also fixes the ruler's height. Drag
 * and nudge calls act on the anchored points, moving times along the time axis and the height
 * along the value axis. OnPaint and HitTest call CheckIndices to refresh the cached data indices
 * that FormattedBars reads when the start bar is included, so ToolTip reports a count based on the
 * most recent of those calls.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Common;
#pragma warning disable 169

namespace BelbeNix.Charts.Widgets
{
	/// <summary>Time ruler widget.</summary>
	[Serializable]
  public class HorzRulerWidget : DataAwareWidget, ISerializable, IPropertyLabels, IPropertyIncludeStartBar
	{
    /// <summary>
    /// Only the times of _start and _end and the value of _value are read here; both ends of the
    /// ruler share the single height held in _value.
    /// </summary>
    protected HorzVirtualPoint _start;
    protected HorzVirtualPoint _end;
    protected VertVirtualPoint _value;
    bool _includeStartBar;
		
    bool _showLabels;
    FontInfo _font;
    /// <summary>
    /// These are the data-set indices of the earlier and later ruler times. They are not
    /// serialized, and CheckIndices recomputes them before painting and hit testing.
    /// </summary>
    [NonSerialized]protected int _startIndex = 0, _endIndex = 0;





		/// <summary>Default constructor.</summary>
    public HorzRulerWidget()
		{}

		
		/// <summary>Deserialisation constructor.</summary>
    protected HorzRulerWidget(SerializationInfo info, StreamingContext context)
        : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(HorzRulerWidget));
		}

		/// <summary>Implementation of ISerializable interface.</summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(HorzRulerWidget));
		}

		/// <summary>Override. Returns 2.</summary>
    public override int Handles
		{
            get { return 2; }
		}
		
		/// <summary>Property gets (but does not set) this widget's start point.</summary>
    public HorzVirtualPoint Start
		{
			get { return _start; }
		}

		/// <summary>Property gets (but does not set) this widget's end point.</summary>
    public HorzVirtualPoint End
		{
			get { return _end; }
		}

		/// <summary>Property gets (but does not set) this widget's height point.</summary>
		public VertVirtualPoint Value
		{
			get { return _value; }
		}

		/// <summary>Override. Returns "Time Ruler".</summary>
    public override string Name
		{
			get { return "Time Ruler"; }
		}

		/// <summary>Property gets/sets whether labels are visible.</summary>
    public bool ShowLabels
		{
      get { return _showLabels; }
      set { _showLabels = value; }
		}

		public bool IncludeStartBar
		{
			get { return _includeStartBar; }
			set { _includeStartBar = value; }
		}

		/// <summary>Property gets/sets this widget's font.</summary>
    public FontInfo Font
		{
			get { return _font; }
			set
			{
        // A null font is rejected at once, because OnPaint passes Font to CreateFont whenever
        // labels are shown.
        if (value == null)throw new ArgumentNullException();
				_font = value;
			}
		}
	
		/// <summary>Override. Returns formatted display points values.</summary>
		public override string ToolTip(Point cursor)
		{
			// sdate = start date, edate = end date, swapped if line end before start
			DateTime edate = _start.X > _end.X ? _start.X : _end.X;
			DateTime sdate = _start.X > _end.X ? _end.X : _start.X;

			// The tooltip span reuses FormattedValue. Replace matches the substring, so both "day"
			// and "days" become "calendar day" and "calendar days".
			return Name
      +"\r\nSpan: "+FormattedValue().Replace("day", "calendar day")
			+"\r\nBars: "+FormattedBars()
      + "\r\nStart: "+sdate.ToString(TimeAxis.FormatString)
      + "\r\nEnd: "+edate.ToString(TimeAxis.FormatString);
		}

    /// <summary>
    /// Only handle 0 reports true, so only the start end is snapped along with the widget.
    /// </summary>
    public override bool SnapHandleWithWidget(int handle)
		{

			// only snap at start time (in case the last bar is forming
			return (handle == 0);
		}

		// serial number 1
		public override int PrePlaceRequired
		{
			get { return 2; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			// Three points are exposed although there are only two handles, because _value carries
			// the height shared by both ends.
			get { return new VirtualPoint[] {_start, _end, _value}; }
		}

		// serial number 2
    public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new HorzVirtualPoint(points[0], "Start");
			_end = new HorzVirtualPoint(points[1], "End");
			// The ruler height comes from the first placed point, so the second point contributes
			// only its time.
			_value = new VertVirtualPoint(points[0], "Ruler");
			return 1;
    }

    // serial number 0a
    public override void NudgeWidget(int deltaX, int deltaY)
    {
      _start.NudgeLeftRight(deltaX, TimeAxis);
      _end.NudgeLeftRight(deltaX, TimeAxis);
      _value.NudgeUpDown(deltaY, ValueAxis);
    }

		// serial number 3.
    public override void SetAnchor()
		{
			_start.SetAnchor();
			_end.SetAnchor();
			_value.SetAnchor();
		}

    /// <summary>
    /// The two times are ordered before lookup. The earlier time maps to the first bar at or after
    /// it, and the later time to the first bar after it, so swapping the ends gives the same
    /// indices.
    /// </summary>
    protected void CheckIndices()
    {
        if (_start.X < _end.X)
        {
            _startIndex = this.DataSet.FindTime(_start.X, FindMode.AtOrAfter);
            _endIndex = this.DataSet.FindTime(_end.X, FindMode.After);
        }
        else
        {
            _startIndex = this.DataSet.FindTime(_end.X, FindMode.AtOrAfter);
            _endIndex = this.DataSet.FindTime(_start.X, FindMode.After);
        }
    }

		// serial number 4
    public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_value.MoveYFromAnchor(deltaY, ValueAxis);
		}

		// serial number 1
    public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Dragging a handle moves only that end's time and leaves the ruler height alone. Any
			// index other than 0 or 1 does nothing.
			switch(handleIndex)
			{
				case 0: _start.MoveXFromAnchor(deltaX, TimeAxis); break;
				case 1: _end.MoveXFromAnchor(deltaX, TimeAxis); break;
			}
		}

		// serial number 4
    public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			(handle==0? _start : _end).X = date;
			// Handle 0 gives the date to _start and any other index gives it to _end, while the
			// value always sets the shared height.
			_value.Y = value;
		}

		// serial number 6
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Both handles report the shared height, paired with the time of the end they belong
			// to.
			return new DatePrice(handleIndex == 0 ? _start.X : _end.X, this._value.Y);
		}

		// serial number 5
    public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeWE;
		}

    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			CheckIndices();

            int x1 = TimeAxis.TransformTime(_start.X);
            int x2 = TimeAxis.TransformTime(_end.X);
			int y3 = ValueAxis.TransformValue(_value.Y);

			return Geometry.PointNearHLine(x1, x2, y3, testPoint, hitRadius);
		}

    public override void PaintHandles(DrawInfo di)
		{
			Graphics g = di.Graphics;
			int x1 = TimeAxis.TransformTime(_start.X);
			int x2 = TimeAxis.TransformTime(_end.X);

			using (Pen pen = di.CreateHandlePen())
			{
				// The clip is cleared so the vertical handle lines can run across panes, then
				// restored so that later drawing stays clipped.
				Region oldClip = g.Clip;
				g.ResetClip();
				DrawMultiPaneVertLine(di, x1, pen);
				DrawMultiPaneVertLine(di, x2, pen);
				g.Clip=oldClip;
			}
			base.PaintHandles(di);
			
			// Each end also gets a tag on the time axis, drawn after the handles.
			TimeAxis.DrawTag(di, _start.X, this.Color);
			TimeAxis.DrawTag(di, _end.X, this.Color);
		}

		protected override void OnPaint(DrawInfo di)
		{


			// This refreshes _startIndex and _endIndex, which FormattedBars reads when the labels
			// below are drawn.
			CheckIndices();

			Graphics g = di.Graphics;
			using (Pen pen = di.CreatePen(this.Pen))
			{
				int x1 = TimeAxis.TransformTime(_start.X);
				int x2 = TimeAxis.TransformTime(_end.X);
				int y3 = ValueAxis.TransformValue(_value.Y);

				g.DrawLine(pen, x1, y3, x2, y3); // the ruler

				// direction <arrow-things> at each end
				int pointOff = Math.Sign(x2 - x1) * 3;
				// pointOff is 3 when the end lies right of the start and -3 when it lies left. The
				// two short strokes at each end therefore reach back toward the middle and form
				// outward-pointing arrowheads. When x1 equals x2, pointOff is 0 and the strokes
				// collapse.
				g.DrawLine(pen, x1 + pointOff, y3 - pointOff, x1, y3);
				g.DrawLine(pen, x1 + pointOff, y3 + pointOff, x1, y3);
				g.DrawLine(pen, x2 - pointOff, y3 - pointOff, x2, y3);
				g.DrawLine(pen, x2 - pointOff, y3 + pointOff, x2, y3);

				// text line 
				if (_showLabels)
				{
					using (Font font = di.CreateFont(Font))
					{
						using(Brush brush = new SolidBrush(pen.Color))
						{
							using (StringFormat sf = new StringFormat())
							{
								// Centre alignment with a midpoint of (x1 + x2) / 2 centres both
								// labels on the ruler; for example, ends at 100 and 300 put the
								// labels at x 200.
								sf.Alignment = StringAlignment.Center;
	
								// centre between the widget and not on it!
								Point pt = new Point((x1 + x2) / 2, y3);

								// value: above widget
								sf.LineAlignment = StringAlignment.Near;
                // The Near and Far line alignments place the span and the bar count on opposite
                // sides of the ruler's y position, and the pane background colour is passed along
                // with them.
                di.DrawString(FormattedValue(), font, brush, pt, sf, Pane.BackColor);

								// bars: below widget
								sf.LineAlignment = StringAlignment.Far;
                di.DrawString(FormattedBars(), font, brush, pt, sf, Pane.BackColor);
							}
						}

					}
				}
			}
		}

		private string FormattedBars()
		{
			int bars;

			// Without the start bar, the count comes from the time axis between the two times.
			// With it, the count is the difference of the cached indices, which relies on
			// CheckIndices having run first. Math.Abs keeps either count non-negative when the
			// ends are reversed.
			if(!this._includeStartBar)
				bars = Math.Abs(this.TimeAxis.TicksBetween(this._start.X, this._end.X, TimeDelta.Bars));
			else
				bars = Math.Abs(_endIndex - _startIndex); 
			
			
			return FormatPlural(bars, "bar");
		}

		/// <summary>
		/// Reports the span in the time axis's period unit, counting both the start and the end
		/// period. Day periods return diff.Days + 1, so ends two days apart give 3 days. Week
		/// periods return days / 7 + 1, so 13 days give 2 weeks. Month periods count calendar
		/// months, so the 11th month to the 2nd month of the next year gives 12 + 2 - 11 + 1 = 4
		/// months. Year periods give the year difference plus one, and any other unit falls back to
		/// the TimeSpan text.
		/// </summary>
		private string FormattedValue()
		{
			// sdate = start date, edate = end date, swapped if line end before start
			DateTime edate = _start.X > _end.X ? _start.X : _end.X;
			DateTime sdate = _start.X > _end.X ? _end.X : _start.X;

			TimeSpan diff = edate - sdate;

			int days = diff.Days;
			
      // include trailing period:
      switch (PeriodInfo.GetUnit(TimeAxis.Period))
			{
        case PeriodUnit.Day:
          return FormatPlural(days + 1, "day");
        case PeriodUnit.Week:
          return FormatPlural((days /7 )+ 1, "week");
        case PeriodUnit.Month:
          int months = (edate.Year - sdate.Year) * 12 + edate.Month - sdate.Month;
          return FormatPlural(months + 1, "month");
        case PeriodUnit.Year:
          int years = edate.Year - sdate.Year + 1;
          return FormatPlural(years, "year");
        default: return diff.ToString();
			}
		}

		/// <summary>
		/// An "s" is added for every count except exactly 1, so 0 gives "0 bars" and 1 gives "1
		/// bar".
		/// </summary>
		private string FormatPlural(int num, string unit)
		{
			string arguments = "{0} {1}s";
			if (num == 1)
				arguments = "{0} {1}";

			return string.Format(arguments, num, unit);
		}

		/// <summary>
		/// After the base defaults load, the start-bar option is set through the
		/// IPropertyIncludeStartBar interface, falling back to the factory value of false.
		/// </summary>
		protected override void LoadDefaults()
		{
			base.LoadDefaults();

			((IPropertyIncludeStartBar)this).IncludeStartBar = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.IncludeStartBar_TimeRuler, typeof(bool), GetFactoryDefaultSetting(Setting.IncludeStartBar_TimeRuler));
		}

		/// <summary>
		/// This widget's factory defaults show labels and exclude the start bar; all other settings
		/// come from the base class.
		/// </summary>
		public override object GetFactoryDefaultSetting(Setting setting)
		{
		  switch(setting)
			{
				case Setting.ShowLabels_TimeRuler:
					return true;
				case Setting.IncludeStartBar_TimeRuler:
					return false;
				default:
          return base.GetFactoryDefaultSetting(setting);
			}
		}

		/// <summary>
		/// The pixel offset between the two ends is kept. With the start at x 100 and the end at x
		/// 160, a mouse at (300, 50) gives a second point at x 360, shifted vertically by the same
		/// deltaY.
		/// </summary>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] ps = new Point[2];

			Point sPt = GetPosition(_start);
			Point ePt = GetPosition(_end);

			int deltaX = ePt.X - sPt.X;
			int deltaY = ePt.Y - sPt.Y;

      ps[0] = (mouse);
      ps[1] = (new Point(mouse.X + deltaX, mouse.Y + deltaY));

			return ps;
		}
	}
}
