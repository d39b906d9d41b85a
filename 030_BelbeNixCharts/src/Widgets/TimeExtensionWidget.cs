/*
 * Draws a time-projection tool on a chart: two placed points define a span measured in bars, and
 * each visible percentage level becomes a vertical line that many bars past a base date. The level
 * style picks that base date: the end point's date for a static extension, the earlier of the two
 * dates for a retracement, and a separately dragged point (_extX, bounded vertically by _extY1 and
 * _extY2) for a floating extension. The hit test, both paint paths and the tooltip repeat the same
 * base-date and bar-offset arithmetic, so a change to one must be mirrored in the others. Hit
 * testing also records in _selectedExt whether the extension part was hit, and MoveFromAnchor
 * reads that flag when the whole widget is dragged.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;
using Point = System.Drawing.Point;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class TimeExtensionWidget : Widget, ISerializable, IPropertyLevels, IPropertyLabels, IPropertyMultiPane
    {
        /// <summary>
        /// Start and end bound the measured span; their screen positions give the two side lines
        /// and the handle line drawn between them.
        /// </summary>
        VirtualPoint _start = null, _end = null;
        /// <summary>
        /// Only the date of _extX is used, and only the floating style counts levels from it;
        /// PlaceOnPane still creates all three extension points for every style.
        /// </summary>
        HorzVirtualPoint _extX = null;
        /// <summary>
        /// Vertical extent of the floating base line and its level lines; dragging handle 0 also
        /// shifts _extY1 and dragging handle 1 also shifts _extY2.
        /// </summary>
        VertVirtualPoint _extY1 = null, _extY2 = null;
        LevelCollection _levels;
        readonly LevelStyle _levelStyle;
        bool _showLabels;
        FontInfo _font;
        bool _multiPane;
        /// <summary>
        /// Marked NonSerialized, so a deserialized widget starts with it false; HitTestIndex and
        /// MoveHandleFromAnchor set it and MoveFromAnchor reads it.
        /// </summary>
        [NonSerialized]
        bool _selectedExt = false;

        public TimeExtensionWidget(LevelStyle levelStyle, string defTemplateName, LevelCollection defTemplate)
        {
            _levelStyle = levelStyle;

            // The template is looked up for the Percent category, so each level's Level is read as
            // a percentage of the start-to-end bar count.
            _levels = LevelTemplates.GetDefaultTemplate(this, LevelCategory, defTemplateName, defTemplate);
        }

        #region Serialization

        protected TimeExtensionWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base constructor restores the Widget fields first; this call then restores the
            // fields declared on this type.
            Serialization.DeSerialize(this, info, context, typeof(TimeExtensionWidget));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Base fields are written first and this type's fields after, the same layering the
            // deserialization constructor uses.
            Serialization.Serialize(this, info, context, typeof(TimeExtensionWidget));
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            TimeExtensionWidget w = (TimeExtensionWidget)base.Clone();
            // The clone is given the result of _levels.Clone() instead of keeping the original's
            // collection reference.
            w._levels = _levels.Clone();
            return w;
        }

        #endregion

        #region public properties

        public override string Name
        {
            get
            {
                // Any style other than the three named ones falls through to the generic name.
                return _levelStyle == LevelStyle.Retracement ? "Time Retracement" :
                    _levelStyle == LevelStyle.FloatingExtension ? "Floating Time Extension" :
                    _levelStyle == LevelStyle.StaticExtension ? "Static Time Extension" : "Time Extension";
            }
        }

        public LevelCollection LevelCollection
        {
            get { return _levels; }
            set { _levels = value; }
        }

        public string LevelName
        {
            get { return _levelStyle == LevelStyle.Retracement ? "Retracement" : "Extension"; }
        }

        public bool HasNonLevelItems
        {
            get { return _levelStyle != LevelStyle.Retracement; }
        }

        public LevelCategory LevelCategory
        {
            get { return LevelCategory.Percent; }
        }

        public override int Handles
        {
            // The floating style has four handles, matching the cases in MoveHandleFromAnchor and
            // HandleVirtualPos; the other styles expose only start (0) and end (1).
            get { return _levelStyle != LevelStyle.FloatingExtension ? 2 : 4; }
        }

        public VirtualPoint Start
        {
            get { return _start; }
        }

        public VirtualPoint End
        {
            get { return _end; }
        }

        public bool MultiPane
        {
            get { return _multiPane; }
            set { _multiPane = value; }
        }

        public LevelStyle LevelStyle
        {
            get { return _levelStyle; }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; }
        }

        public FontInfo Font
        {
            get { return _font; }
            set
            {
                if (value == null) throw new ArgumentNullException();

                _font = value;
            }
        }

        #endregion

        public override string ToolTip(Point cursor)
        {
            // Passing false for selected means the start-to-end line (-4) is never reported; the
            // other negative codes fall back to the plain name. HitTestIndex may also change
            // _selectedExt as a side effect of a hover.
            int n = HitTestIndex(cursor, DefaultHitRadius, false);
            if (n >= 0 && n < _levels.Count)
            {
                double tickVal = _levels[n].Level;
                DateTime tickDate = TickValue(n);
                // Example: with start and end 20 bars apart, a 61.8 level prints as 61.8% and its
                // date is the base date plus 12 bars.
                return string.Format("{0}\r\n{1}: {2:N1}%\r\nDate: {3}", Name, LevelName, tickVal, tickDate.ToString(TimeAxis.FormatString));
            }

            else return Name;
        }

        #region Position / move

        public override int PrePlaceRequired
        {
            get { return 2; }
        }

        public override VirtualPoint[] VirtualPoints
        {
            get
            {
                // The five-point order here is the order the five-point branch of PlaceOnPane
                // reads back.
                return _levelStyle == LevelStyle.FloatingExtension ? new VirtualPoint[] { _start, _end, _extX, _extY1, _extY2 } : new VirtualPoint[] { _start, _end };
            }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // Five points match what PreplacePoints_For_Copy_Paste builds; any other count uses
            // only points[0] and stacks every point on it, so the span starts out zero bars wide.
            if (points.Length == 5)
            {
                _start = new VirtualPoint(points[0], "Start");
                _end = new VirtualPoint(points[1], "End");
                _extX = new HorzVirtualPoint(points[2], "Ext");
                _extY1 = new VertVirtualPoint(points[3], "Ext #1");
                _extY2 = new VertVirtualPoint(points[4], "Ext #2");
            }
            else
            {
                _start = new VirtualPoint(points[0], "Start");
                _end = new VirtualPoint(points[0], "End");
                _extX = new HorzVirtualPoint(_start.X, "Ext");
                _extY1 = new VertVirtualPoint(_start.Y, "Ext #1");
                _extY2 = new VertVirtualPoint(_start.Y, "Ext #2");
            }

            return 1;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // Horizontal-only and vertical-only points each take just the delta for their own
            // axis.
            _start.NudgeLeftRight(deltaX, TimeAxis);
            _start.NudgeUpDown(deltaY, ValueAxis);
            _end.NudgeLeftRight(deltaX, TimeAxis);
            _end.NudgeUpDown(deltaY, ValueAxis);
            _extX.NudgeLeftRight(deltaX, TimeAxis);
            _extY1.NudgeUpDown(deltaY, ValueAxis);
            _extY2.NudgeUpDown(deltaY, ValueAxis);
        }

        public override void SetAnchor()
        {
            // Every point gets an anchor, including the extension points of the non-floating
            // styles, so each later FromAnchor move has a base for every point.
            _start.SetAnchor();
            _end.SetAnchor();
            _extX.SetAnchor();
            _extY1.SetAnchor();
            _extY2.SetAnchor();
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // After the floating extension was hit or dragged, a whole-widget drag moves only the
            // extension points and leaves start and end in place; in every other case all points
            // move together.
            if (!(_selectedExt && _levelStyle == LevelStyle.FloatingExtension))
            {
                _start.MoveXFromAnchor(deltaX, TimeAxis);
                _start.MoveYFromAnchor(deltaY, ValueAxis);
                _end.MoveXFromAnchor(deltaX, TimeAxis);
                _end.MoveYFromAnchor(deltaY, ValueAxis);
            }

            _extX.MoveXFromAnchor(deltaX, TimeAxis);
            _extY1.MoveYFromAnchor(deltaY, ValueAxis);
            _extY2.MoveYFromAnchor(deltaY, ValueAxis);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            switch (handleIndex)
            {
                // Dragging start also shifts _extY1 by the same vertical delta; clearing
                // _selectedExt makes the next whole-widget drag move every point.
                case 0:
                    _start.MoveXFromAnchor(deltaX, TimeAxis);
                    _start.MoveYFromAnchor(deltaY, ValueAxis);
                    _extY1.MoveYFromAnchor(deltaY, ValueAxis);
                    _selectedExt = false;
                    break;

                // Dragging end also shifts _extX and _extY2 by the same deltas, so the floating
                // base line keeps its screen distance from the end point.
                case 1:
                    _end.MoveXFromAnchor(deltaX, TimeAxis);
                    _end.MoveYFromAnchor(deltaY, ValueAxis);
                    _extX.MoveXFromAnchor(deltaX, TimeAxis);
                    _extY2.MoveYFromAnchor(deltaY, ValueAxis);
                    _selectedExt = false;
                    break;

                // Handles 2 and 3 sit at (_extX, _extY1) and (_extX, _extY2), as HandleVirtualPos
                // reports; each moves the shared date and its own vertical bound.
                case 2:
                    _extX.MoveXFromAnchor(deltaX, TimeAxis);
                    _extY1.MoveYFromAnchor(deltaY, ValueAxis);
                    _selectedExt = true;
                    break;

                case 3:
                    _extX.MoveXFromAnchor(deltaX, TimeAxis);
                    _extY2.MoveYFromAnchor(deltaY, ValueAxis);
                    _selectedExt = true;
                    break;
            }
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            // Unlike the drag path, setting start or end here leaves the extension points
            // unchanged; unknown handle numbers are ignored.
            switch (handle)
            {
                case 0:
                    _start.X = date;
                    _start.Y = value;
                    break;

                case 1:
                    _end.X = date;
                    _end.Y = value;
                    break;

                case 2:
                    _extX.X = date;
                    _extY1.Y = value;
                    break;

                case 3:
                    _extX.X = date;
                    _extY2.Y = value;
                    break;
            }
        }

        public override System.Windows.Forms.Cursor HandleCursor(int handle)
        {
            return System.Windows.Forms.Cursors.SizeAll;
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            switch (handleIndex)
            {
                case 0: return _start.DatePrice;
                case 1: return _end.DatePrice;
                case 2: return new DatePrice(_extX.X, _extY1.Y);
                case 3: return new DatePrice(_extX.X, _extY2.Y);
            }

            // Indexes outside 0 to 3 throw; for non-floating styles only 0 and 1 are within
            // Handles.
            throw new IndexOutOfRangeException("Handle index out of bounds");
        }

        #endregion

        public override void PaintHandles(DrawInfo di)
        {
            Graphics g = di.Graphics;
            // Antialiasing covers only the start-to-end handle line and is reset to None before
            // the base handles are drawn.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Point pstart = GetPosition(_start);
            Point pend = GetPosition(_end);
            using (Pen p = di.CreateHandlePen())
                g.DrawLine(p, pstart, pend);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            base.PaintHandles(di);
        }

        #region HitTest

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Every code except int.MinValue, including the negative part codes, counts as a hit.
            return HitTestIndex(testPoint, hitRadius, selected) != int.MinValue;
        }

        /// <summary>
        /// Returns the level's position in _levels for a level-line hit, -1 for the floating base
        /// line, -2 and -3 for the start and end side lines, -4 for the start-to-end line when
        /// selected, and int.MinValue on a miss; tests run in that order, so the first match wins
        /// where lines overlap.
        /// </summary>
        public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            // figure out vertical position
            DateTime xRaw;
            double y1, y2;
            // Same base-date choice as OnPaint, OnPaintMultiPane and TickValue; with an unknown
            // style nothing can be hit.
            switch (_levelStyle)
            {
                case LevelStyle.FloatingExtension:
                    xRaw = _extX.X;
                    y1 = _extY1.Y;
                    y2 = _extY2.Y;
                    break;

                case LevelStyle.StaticExtension:
                    xRaw = _end.X;
                    y1 = _start.Y;
                    y2 = _end.Y;
                    break;

                case LevelStyle.Retracement:
                    // Counting from the earlier date keeps levels from 0 to 100 inside the span
                    // whichever way it was drawn.
                    xRaw = _start.X < _end.X ? _start.X : _end.X;
                    y1 = _start.Y;
                    y2 = _end.Y;
                    break;

                default:
                    return int.MinValue;
            }

            Point start = GetPosition(_start);
            Point end = GetPosition(_end);

            int x = TimeAxis.TransformTime(xRaw);
            int y1t = ValueAxis.TransformValue(y1);
            int y2t = ValueAxis.TransformValue(y2);

            // The flag is set before the floating and level tests so that a hit on them leaves it
            // true; the saved value is restored only on a complete miss.
            bool orgSelectedEx = _selectedExt;
            _selectedExt = true;

            if (_levelStyle == LevelStyle.FloatingExtension && HitTestVLine(x, y1t, y2t, testPoint, hitRadius))
                return -1;

            // As in the paint paths, this count is taken as an absolute value, so levels are
            // offset forward from the base date whatever the start-to-end order.
            int numTicks = Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars));

            int index = 0;
            foreach (LevelItem item in _levels)
            {
                if (item.Visible)
                {
                    // The cast truncates toward zero: with 20 bars between start and end, a 61.8
                    // level gives (int)12.36 = 12 bars past the base date.
                    int levelTick = (int)(numTicks * item.Level / 100.0);
                    DateTime date = TimeAxis.AddTicks(xRaw, levelTick, TimeDelta.Bars);
                    int xLevel = TimeAxis.TransformTime(date);
                    if (HitTestVLine(xLevel, y1t, y2t, testPoint, hitRadius))
                        return index;
                }
                // The index advances for hidden levels too, so the returned value indexes _levels
                // directly, as ToolTip and TickValue expect.
                index++;
            }

            // Hits on the side lines or the connecting line select the main span, so
            // MoveFromAnchor then moves every point.
            _selectedExt = false;
            if (HitTestVLine(start.X, start.Y, end.Y, testPoint, hitRadius))
                return -2;
            else if (HitTestVLine(end.X, start.Y, end.Y, testPoint, hitRadius))
                return -3;

            else if (selected && Geometry.PointNearLine(start, end, testPoint, hitRadius, false, false))
                return -4;

            _selectedExt = orgSelectedEx;
            return int.MinValue;
        }

        bool HitTestVLine(int x, int y1, int y2, Point testPoint, int hitRadius)
        {
            // In multi-pane mode the lines cross every pane, so only horizontal distance counts,
            // and it must be strictly under hitRadius; otherwise the point must be near the
            // segment between y1 and y2.
            if (_multiPane)
                return Math.Abs(x - testPoint.X) < hitRadius;
            return Geometry.PointNearVLine(x, y1, y2, testPoint, hitRadius);
        }


        #endregion

        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using (Font font = di.CreateFont(Font))
            using (Pen p = di.CreatePen(Pen))
            {
                Point start = GetPosition(_start);
                Point end = GetPosition(_end);

                DateTime t;
                double y1, y2;
                switch (_levelStyle)
                {
                    case LevelStyle.FloatingExtension:
                        t = _extX.X;
                        y1 = _extY1.Y;
                        y2 = _extY2.Y;
                        break;

                    case LevelStyle.StaticExtension:
                        t = _end.X;
                        y1 = _start.Y;
                        y2 = _end.Y;
                        break;

                    case LevelStyle.Retracement:
                        t = _start.X < _end.X ? _start.X : _end.X;
                        y1 = _start.Y;
                        y2 = _end.Y;
                        break;

                    default:
                        return;
                }

                int x = TimeAxis.TransformTime(t);
                int py1 = ValueAxis.TransformValue(y1);
                int py2 = ValueAxis.TransformValue(y2);

                // Screen y grows downward, so the larger transformed value is the lower end of the
                // lines, where the labels hang.
                int bottom = Math.Max(py1, py2);

                // In multi-pane mode the lines are drawn by OnPaintMultiPane instead, and only the
                // labels are still drawn here.
                if (!_multiPane)
                {
                    g.DrawLine(p, start.X, start.Y, start.X, end.Y);
                    g.DrawLine(p, end.X, start.Y, end.X, end.Y);

                    if (_levelStyle == LevelStyle.FloatingExtension) //Need floating x value then
                        g.DrawLine(p, x, py1, x, py2);
                }

                // subset our tick count by retrace-preserving proportion of the time window we're witin
                int numTicks = Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars));
                string format = _levels.FormatString;

                // UpdateColor is called with the widget pen's colour before any level pen is
                // created from item.Pen.
                _levels.UpdateColor(Pen.Color);

                foreach (LevelItem item in _levels)
                {
                    if (!item.Visible) continue;

                    using (Pen ip = di.CreatePen(item.Pen))
                    {
                        int levelTick = (int)(numTicks * item.Level / 100.0);
                        DateTime date = TimeAxis.AddTicks(t, levelTick, TimeDelta.Bars);
                        int xLevel = TimeAxis.TransformTime(date);
                        if (!_multiPane)
                            g.DrawLine(ip, xLevel, py1, xLevel, py2);

                        if (_showLabels)
                            using (StringFormat sf = new StringFormat())
                            using (Brush b = new SolidBrush(ip.Color))
                            {
                                // Labels are centred on their level line with the top edge at the
                                // lower end of the lines, for example "61.8%" using the
                                // collection's format string.
                                sf.Alignment = StringAlignment.Center;
                                sf.LineAlignment = StringAlignment.Near;
                                di.DrawString(item.Level.ToString(format) + "%", font, b, xLevel, bottom, sf, Pane.BackColor);
                            }
                    }
                }
            }

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        }

        #region IPropertyMultiPane Members

        /// <summary>
        /// Places lines exactly as OnPaint does, but draws them through DrawMultiPaneVertLine and
        /// without labels; the side lines are drawn for every style and the base line only for the
        /// floating style.
        /// </summary>
        public void OnPaintMultiPane(DrawInfo di)
        {
            using (Pen p = di.CreatePen(Pen))
            {
                Point start = GetPosition(_start);
                Point end = GetPosition(_end);

                DateTime t;
                switch (_levelStyle)
                {
                    case LevelStyle.FloatingExtension:
                        t = _extX.X;
                        break;

                    case LevelStyle.StaticExtension:
                        t = _end.X;
                        break;

                    case LevelStyle.Retracement:
                        t = _start.X < _end.X ? _start.X : _end.X;
                        break;

                    default:
                        return;
                }

                int x = TimeAxis.TransformTime(t);
                DrawMultiPaneVertLine(di, start.X, p);
                DrawMultiPaneVertLine(di, end.X, p);
                if (_levelStyle == LevelStyle.FloatingExtension) //Need floating x value then
                    DrawMultiPaneVertLine(di, x, p);

                // subset our tick count by retrace-preserving proportion of the time window we're witin
                int numTicks = Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars));

                _ = _levels.FormatString;

                _levels.UpdateColor(Pen.Color);

                foreach (LevelItem item in _levels)
                {
                    if (!item.Visible) continue;

                    using (Pen ip = di.CreatePen(item.Pen))
                    {
                        int levelTick = (int)(numTicks * item.Level / 100.0);
                        DateTime date = TimeAxis.AddTicks(t, levelTick, TimeDelta.Bars);
                        int xLevel = TimeAxis.TransformTime(date);
                        DrawMultiPaneVertLine(di, xLevel, ip);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gives the date of the level at a _levels index, using the same truncated bar offset as
        /// the paint and hit-test paths; there is no range check here, and ToolTip checks the index
        /// before calling.
        /// </summary>
        DateTime TickValue(int index)
        {
            DateTime xRaw;
            switch (_levelStyle)
            {
                case LevelStyle.FloatingExtension:
                    xRaw = _extX.X;
                    break;

                case LevelStyle.StaticExtension:
                    xRaw = _end.X;
                    break;

                case LevelStyle.Retracement:
                    xRaw = _start.X < _end.X ? _start.X : _end.X;
                    break;

                default:
                    // The paint and hit-test paths give up quietly on an unknown style, but this
                    // method throws.
                    throw new ApplicationException("Unknown enum value");
            }

            int numTicks = (int)(Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars)) * _levels[index].Level / 100.0);

            return TimeAxis.AddTicks(xRaw, numTicks, TimeDelta.Bars);
        }


        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                case Setting.Selectable:
                    return false;

                case Setting.IsEditable:
                    return false;

                case Setting.LevelCollection:
                    // Factory default levels use QuadLevels, and new widgets start neither
                    // selectable nor editable.
                    return new LevelCollection(LevelCollection.QuadLevels, true);

                default:
                    return base.GetFactoryDefaultSetting(setting);
            }
        }

        public override string DefaultsRegKey
        {
            get
            {
                // The key is "Time" plus the enum member name, for example "TimeRetracement" for
                // the retracement style.
                return "Time" + _levelStyle;
            }
        }

        /// <summary>
        /// Builds the five screen points for a pasted copy: the first lands on the mouse and the
        /// rest keep their offsets from the original start point, in the order the five-point
        /// PlaceOnPane branch reads them.
        /// </summary>
        public override System.Drawing.Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            Point[] prePlacePointArray = new System.Drawing.Point[5];

            Point startPosition = GetPosition(_start);
            Point endPosition = GetPosition(_end);
            Point extPosition = GetPosition(_extX);
            Point extY1Position = GetPosition(_extY1);
            Point extY2Position = GetPosition(_extY2);

            //Point 1
            prePlacePointArray[0] = mouse;

            //Point 2
            prePlacePointArray[1] = getNewPoint(startPosition, endPosition, mouse, false, false);

            //Point 3
            prePlacePointArray[2] = getNewPoint(startPosition, extPosition, mouse, true, false);

            //Point 4
            prePlacePointArray[3] = getNewPoint(startPosition, extY1Position, mouse, false, true);

            //Point 5
            prePlacePointArray[4] = getNewPoint(startPosition, extY2Position, mouse, false, true);

            return prePlacePointArray;
        }

        /// <summary>
        /// Example: start (100,200), end (140,180) and mouse (300,250) give (340,230); a horizontal
        /// point keeps endPos.Y and a vertical one keeps endPos.X, so only the axis each point uses
        /// is shifted.
        /// </summary>
        private Point getNewPoint(Point startPos, Point endPos, Point mouse, bool IsHorizontalPoint, bool IsVerticalPoint)
        {
            int startToEndXDiff = endPos.X - startPos.X;
            int startToEndYDiff = endPos.Y - startPos.Y;

            if (IsHorizontalPoint)
                return new Point(mouse.X + startToEndXDiff, endPos.Y);

            if (IsVerticalPoint)
                return new Point(endPos.X, mouse.Y + startToEndYDiff);

            //For endPoint
            return new Point(mouse.X + startToEndXDiff, mouse.Y + startToEndYDiff);
        }

    }
}
