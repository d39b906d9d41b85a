#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;

#endregion // Using directives

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Chart widget holding several equal-offset lines with optional extension past each start or
    /// end.
    /// </summary>
    [Serializable]
    public class ParallelLinesWidget : Widget, ISerializable, IPropertyExtendForward, IPropertyExtendBackward
    {
        #region Construction/Destruction

        /// <summary>
        /// Creates two lines by default.
        /// </summary>
        public ParallelLinesWidget() : this(2)
        {
        }

        /// <summary>
        /// The field initializer sets this flag to true, so defaults are applied only after
        /// LoadDefaults clears it.
        /// </summary>
        bool _alreadyInitExtendProp = true;
        /// <summary>
        /// Creates one empty slot per line; PlaceOnPane fills these slots with start points.
        /// </summary>
        public ParallelLinesWidget(int lines)
        {
            _lines = new ArrayList();
            for (int i = 0; i < lines; i++)
                _lines.Add(null);
        }
        
        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ParallelLinesWidget(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(ParallelLinesWidget));
        }

        /// <summary>
        /// Serialization function.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            Utils.Serialization.Serialize(this, info, context, typeof(ParallelLinesWidget));
        }

        #endregion // Construction/Destruction

        #region Implementation of Widget

        public override String Name { get { return("Parallel Lines"); } }
        /// <summary>
        /// Each line exposes two handles, its start and its end.
        /// </summary>
        public override int Handles { get { return(_lines.Count * 2); } }
        private bool Backwards
        {
            get
            {
                if (_lines == null)
                    return false;

                return ((VirtualPoint)(_lines[0])).X > _firstEnd.X;
            } 
        }
        /// <summary>
        /// Maps forward extension onto whichever stored end lies later in time, so the setting
        /// keeps its meaning when the line is drawn right to left.
        /// </summary>
        public bool  ExtendForward
        {
            get { return Backwards ? _extendStart : _extendEnd; }
            set
            {
                if (Backwards)
                    _extendStart = value;
                else
                    _extendEnd = value;
            }
        }

        /// <summary>
        /// The mirror of ExtendForward: backward extension applies to whichever stored end lies
        /// earlier in time.
        /// </summary>
        public bool  ExtendBackward
        {
            get { return Backwards ? _extendEnd : _extendStart; }
            set
            {
                if (!Backwards)
                    _extendStart = value;
                else
                    _extendEnd = value;
            }
        }

        /// <summary>
        /// Measures only the first line, between its start and _firstEnd.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
            VirtualPoint start = (VirtualPoint)_lines[0];
            VirtualPoint bottomLeft, topRight;

            // Orders the two ends by time; the change is then measured from the earlier point to
            // the later one.
            if (start.X < _firstEnd.X)
            {
                bottomLeft = start;
                topRight = _firstEnd;
            }
            else
            {
                bottomLeft = _firstEnd;
                topRight = start;
            }
            // Counts the span in chart bars and in calendar days; the calendar figure is shown
            // only on daily charts.
            int bars = TimeAxis.TicksBetween(bottomLeft.X, topRight.X, TimeDelta.Bars);
            int calendarDays = TimeAxis.TicksBetween(bottomLeft.X, topRight.X, TimeDelta.Calendar);
            double change = topRight.Y - bottomLeft.Y;
            string toolTip = Name + "\r\n";
            toolTip += String.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(ValueAxis.FormatString));
            toolTip += String.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));
            toolTip += "Bars: " + bars.ToString() + "\r\n";
            if (TimeAxis.Period == Period.DAY)
                toolTip += "Calendar days: " + calendarDays.ToString() + "\r\n";
            toolTip += "Change: " + change.ToString(ValueAxis.FormatString) + "\r\n";
            // Skipped when the earlier value is zero, which would make the percentage divide by
            // zero, and when there is no change.
            if (bottomLeft.Y != 0.0 && change != 0.0)
            {
                double pChange = change / bottomLeft.Y;
                toolTip += "% Change: " + pChange.ToString("P") + "\r\n";
                if (bars > 0)
                {
                    double gradient = change / bars;
                    toolTip += "Gradient: " + gradient.ToString("N4") + "/bar\r\n";

                    PeriodUnit unit = PeriodInfo.GetUnit(TimeAxis.Period);
                    int qty = PeriodInfo.GetQuantity(TimeAxis.Period);
                    bool _canCalcAnnual = true;
                    double periods = 0.0;

                    // Converts the span into years for the chart period. Weekly bars count qty/52
                    // of a year each and monthly bars qty/12, while daily charts use calendar days
                    // divided by 365.25; any other unit gives no annual figure.
                    switch (unit)
                    {
                        default:
                            _canCalcAnnual = false;
                            break;
                        case PeriodUnit.Day:
                            periods = calendarDays / 365.25;
                            break;
                        case PeriodUnit.Week:
                            periods = (bars * qty) / 52.0;
                            break;
                        case PeriodUnit.Month:
                            periods = (bars * qty) / 12.0;
                            break;
                        case PeriodUnit.Year:
                            periods = bars * qty;
                            break;
                    }

                    if (_canCalcAnnual && periods > 0.0)
                    {
                        // Compounded yearly rate. For example, 10 rising to 12.1 over 730.5
                        // calendar days gives 2 years, and √1.21 − 1 = 10%.
                        double annual = Math.Pow(topRight.Y / bottomLeft.Y,
                            1 / periods) - 1;
                        toolTip += "% Annual change: " + annual.ToString("P") + "\r\n";
                    }
                }
            }
            if (bottomLeft.X != topRight.X || bottomLeft.Y != topRight.Y)
            {
                Point bl = GetPosition(bottomLeft);
                Point tr = GetPosition(topRight);
                // Angle of the line on screen in degrees. The pixel Y difference is reversed
                // because screen Y grows downward, so a line rising to the right gives a positive
                // angle.
                double angle = Math.Atan2(bl.Y - tr.Y, tr.X - bl.X) * (180.0 / Math.PI);
                toolTip += String.Format("Angle: {0:N1}°\r\n", angle);
            }
            // Removes the final line break so the tooltip ends with text.
            if (toolTip.EndsWith("\r\n"))
                toolTip = toolTip.Substring(0, toolTip.Length - "\r\n".Length);
            return toolTip;
        }

        /// <summary>
        /// Marks the extend settings for reloading; the reload happens in InitExtendProp on the
        /// next paint.
        /// </summary>
        protected override void LoadDefaults()
        {
            base.LoadDefaults();
            _alreadyInitExtendProp = false;        
        }

        /// <summary>
        /// Applies the saved extend defaults once. It goes through the Extend properties, so the
        /// line ends must already be placed for Backwards to pick the right flag.
        /// </summary>
        private void InitExtendProp()
        {
            if (!_alreadyInitExtendProp)
            {
                ExtendForward = (bool)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey,
                    Setting.EXTEND_FORWARD, typeof(bool), GetFactoryDefaultSetting(Setting.EXTEND_FORWARD));
                ExtendBackward = (bool)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey,
                    Setting.EXTEND_BACKWARD, typeof(bool), GetFactoryDefaultSetting(Setting.EXTEND_BACKWARD));
                _alreadyInitExtendProp = true;
            }
        }

        /// <summary>
        /// How many points does this widget need added when it's first selected?
        /// </summary>
        public override int PrePlaceRequired
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// Returns a new array containing every line start followed by _firstEnd.
        /// </summary>
        public override VirtualPoint[] VirtualPoints
        {
            get
            {
                VirtualPoint[] val = new VirtualPoint[_lines.Count + 1];
                _lines.CopyTo(val, 0);
                val[_lines.Count] = _firstEnd;
                return val;
            }
        }

        /// <summary>
        /// move initial widget 
        /// </summary>
        /// <param name="points">List of real world points clicked on.</param>
        /// <returns></returns>
        public override int PlaceOnPane(VirtualPoint[] points)
        {
            _firstEnd = new VirtualPoint(points[0], "End #1");
            for (int i = 0; i < _lines.Count; i++)
                _lines[i] = new VirtualPoint(
                    TimeAxis.TransformPosition(TimeAxis.TransformTime(points[1].X) + i * 30), ValueAxis.TransformPosition(ValueAxis.TransformValue(points[1].Y) + i * 30),
                    "Start #" + (i + 1));
            return (1);
        }
        /// <summary>
        /// Nudges the start of the line last picked by HitTest or a handle drag.
        /// </summary>
        public override void NudgeWidget(int deltaX, int deltaY)
        {
            VirtualPoint pt = (VirtualPoint)_lines[_selected];
            pt.NudgeLeftRight(deltaX, TimeAxis);
            pt.NudgeUpDown(deltaY, ValueAxis);
            if (_selected == 0)
            {
                _firstEnd.NudgeLeftRight(deltaX, TimeAxis);
                _firstEnd.NudgeUpDown(deltaY, ValueAxis);
            }
        }
        /// <summary>
        /// Records every stored point, so it must be called before MoveFromAnchor or
        /// MoveHandleFromAnchor.
        /// </summary>
        public override void SetAnchor()
        {
            _firstEnd.SetAnchor();
            foreach (VirtualPoint pt in _lines)
                pt.SetAnchor();
        }
        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            VirtualPoint pt = (VirtualPoint)_lines[_selected];
            pt.MoveXFromAnchor(deltaX, TimeAxis);
            pt.MoveYFromAnchor(deltaY, ValueAxis);
            if (_selected == 0)
            {
                _firstEnd.MoveXFromAnchor(deltaX, TimeAxis);
                _firstEnd.MoveYFromAnchor(deltaY, ValueAxis);
            }
        }

        /// <summary>
        /// Odd handles are ends and even handles are starts; i is the line the handle belongs to.
        /// </summary>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            bool firstEnd = ((handleIndex % 2) == 1);
            int i = handleIndex / 2;

            // Every end is found from _firstEnd, so dragging any end moves _firstEnd and tilts or
            // resizes all lines together.
            if (firstEnd)
            {
                _firstEnd.MoveXFromAnchor(deltaX, TimeAxis);
                _firstEnd.MoveYFromAnchor(deltaY, ValueAxis);
            }
            else
            {
                // Dragging any start moves every start by the same amount while _firstEnd stays
                // put. The shared offset therefore shrinks by the same delta, and every line's end
                // stays where it was.
                foreach (VirtualPoint pt in _lines)
                {
                    pt.MoveXFromAnchor(deltaX, TimeAxis);
                    pt.MoveYFromAnchor(deltaY, ValueAxis);
                }
            }
            _selected = i;
        }
        /// <summary>
        /// Places a handle at an exact date and value, working in bars and value units rather than
        /// pixels.
        /// </summary>
        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            if (handle == 1)
            {
                _firstEnd.X = date;
                _firstEnd.Y = value;
            }
            else if ((handle % 2) == 1)
            {
                // Move an outside end point of a line in this set, move _firstEnd by the same number of
                // bars and vertical units as the offset from the corresponding point in the line
                VirtualPoint end = (VirtualPoint)_lines[(handle - 1) / 2];
                VirtualPoint start = (VirtualPoint)_lines[0];
                int bars = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Bars);
                double deltaY = end.Y - start.Y;

                _firstEnd.X = TimeAxis.AddTicks(date, -bars, TimeDelta.Bars);
                _firstEnd.Y = value - deltaY;
            }
            else
            {
                // Move an inside end point of a line in this set, drag all other points the same number
                // of bars and vertical units.
		        VirtualPoint pt = (VirtualPoint)_lines[handle / 2];

		        // Shifts every start by the bar and value distance to the target, which leaves all
		        // ends fixed, as in MoveHandleFromAnchor.
		        int bars = TimeAxis.TicksBetween(pt.X, date, TimeDelta.Bars);
		        double deltaY = value - pt.Y;
		        
		        foreach (VirtualPoint end in _lines)
		        {
		            end.X = TimeAxis.AddTicks(end.X, bars, TimeDelta.Bars);
		            end.Y = end.Y + deltaY;
		        }
		        // Sets the dragged start exactly, in case adding bars did not land on the
		        // requested date.
		        pt.X = date;
		        pt.Y = value;
            }
        }
        /// <summary>
        /// Returns the date and value of a handle, using the same offset rule as MoveHandleTo.
        /// </summary>
        public override DatePrice HandleVirtualPos(int handle)
        {
            if (handle == 1)
                return _firstEnd.DatePrice;
            else if ((handle % 2) == 0)
                return ((VirtualPoint)_lines[handle / 2]).DatePrice;
            else
            {
                VirtualPoint end = (VirtualPoint)_lines[(handle - 1) / 2];
                VirtualPoint start = (VirtualPoint)_lines[0];
                int bars = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Bars);
                double deltaY = end.Y - start.Y;
                
                return new DatePrice(
                    TimeAxis.AddTicks(_firstEnd.X, bars, TimeDelta.Bars),
                    _firstEnd.Y + deltaY);
            }
        }

        public override bool SnapHandleWithWidget(int handle)
        {
            return (handle < 2);
        }

        public override bool CanSnapToData
        {
            get
            {
                return true;
            }
        }
        public override Point HandlePosition(int handleIndex)
        {
            bool end = ((handleIndex % 2) == 1);
            int lineIndex = handleIndex / 2;

            // See if we are in the first line
            if (lineIndex == 0)
            {
                // this one is easy
                if (end)
                    return (GetPosition(_firstEnd));
                else // start
                    return GetPosition(((VirtualPoint)_lines[0]));
            }
            
            // See if this is a start or end point
            if (!end)
                return (GetPosition((VirtualPoint)_lines[lineIndex]));
            
            // This is an end point, so obtain the real start and end points of line1, and added on the x / y offset.
            Point end1 = GetPosition((VirtualPoint)_lines[lineIndex]);
            Point start1 = GetPosition((VirtualPoint)_lines[0]);
            Point endF = GetPosition(_firstEnd);

            // These are absolute coordinates despite the names: line k's start plus the shared
            // offset.
            int deltaX = end1.X - start1.X + endF.X;
            int deltaY = end1.Y - start1.Y + endF.Y;

            return new Point(deltaX, deltaY);
        }
        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeAll;
        }
        /// <summary>
        /// Tests the lines in index order and records the first line hit in _selected for the
        /// following nudge or drag.
        /// </summary>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Calc offset to line[0] from _firstEnd in pixels
            Point p0 = GetPosition((VirtualPoint)_lines[0]);
            Point d1 = GetPosition(_firstEnd);
            
            int deltaX = d1.X - p0.X;
            int deltaY = d1.Y - p0.Y;

            

            // Each line is rebuilt in pixels from its start plus the shared offset and tested with
            // the same extension flags used for drawing.
            for (int i = 0; i < _lines.Count; i++)
            {
                Point p1 = GetPosition((VirtualPoint)_lines[i]);
                
                Point p2 = p1;
                p2.Offset(deltaX, deltaY);
                 
                if (Geometry.PointNearLine(p1, p2, testPoint, hitRadius, _extendStart, _extendEnd))
                {
                    _selected = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads any pending extend defaults first, then draws every line using the shared pixel
        /// offset.
        /// </summary>
        protected override void OnPaint(DrawInfo di)
        {
            InitExtendProp();
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = di.CreatePen(Pen))
            {
                // Calc offset to line[0] from _firstEnd in pixels
                Point p0 = GetPosition((VirtualPoint)_lines[0]);
                Point d1 = GetPosition(_firstEnd);
                
                // The offset is taken once and applied to every start, which keeps the lines
                // parallel and of equal length.
                int deltaX = d1.X - p0.X;
                int deltaY = d1.Y - p0.Y;

                for (int i = 0; i < _lines.Count; i++)
                {
                    Point p1 = GetPosition((VirtualPoint)_lines[i]);
                    
                    Point p2 = p1;
                    p2.Offset(deltaX, deltaY);
                    
                    Point start = p1;
                    Point end = p2;
                    // Extending the start continues the line from the end back through the start
                    // until it reaches the pane rectangle.
                    if (_extendStart)
                        start = Geometry.ExtendRayToBoundary(p2, p1, Rectangle.FromLTRB(
                            TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, 
                            TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom));
                     // Extending the end continues the line from the start through the end until
                     // it reaches the pane rectangle.
                     if (_extendEnd)
                        end = Geometry.ExtendRayToBoundary(p1, p2, Rectangle.FromLTRB(
                            TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop,
                            TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom));

                    g.DrawLine(pen, start, end);
                }
            }
            g.SmoothingMode = SmoothingMode.None;
        }

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
			Point[] copied_points = new Point[2];

			// Calc offset to line[0] from _firstEnd in pixels
			Point p0 = GetPosition((VirtualPoint)_lines[0]);
			Point d1 = GetPosition(_firstEnd);

			// build the difference between the outer two points 
			int deltaX = d1.X - p0.X;   
			int deltaY = d1.Y - p0.Y;

			copied_points[0] = mouse;  // drag this point with our mouse
			Point p = new Point(mouse.X+deltaX,mouse.Y+deltaY);
			copied_points[1] = p;   // build another point by offsetting first by the distance between the two outside points.
			return copied_points;
		}

        #endregion // Implementation of Widget

        #region Data

        /// <summary>
        /// Holds VirtualPoint objects, one start per line; the list's count sets the number of
        /// lines and handles.
        /// </summary>
        private ArrayList _lines;
        protected VirtualPoint _firstEnd;
        private bool _extendStart;
        private bool _extendEnd;

        /// <summary>
        /// Index of the line to nudge or move. It is set by HitTest and MoveHandleFromAnchor, is
        /// not serialized, and starts at 0.
        /// </summary>
        [NonSerialized]
        private int _selected;
        
        #endregion // Data
    }
}
