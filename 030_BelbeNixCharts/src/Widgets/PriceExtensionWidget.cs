using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// A widget drawing an adjustable price extension
    /// </summary>
    [Serializable]
    public class PriceExtensionWidget: Widget, ISerializable, IPropertyLevels, IPropertyLabels
    {
        #region member fields

        /// <summary>
        /// Start and end hold the two prices whose difference sets the size of each extension step.
        /// </summary>
        private VirtualPoint	_start;
        private VirtualPoint	_end;
        /// <summary>
        /// The extension base: its Y is the price the levels are projected from, and the two X
        /// points bound the level lines horizontally.
        /// </summary>
        private VertVirtualPoint _extY;
        private HorzVirtualPoint _extX1;
        private HorzVirtualPoint _extX2;

        private LevelCollection _levels;
        private bool _static;
        private bool _showLabels;
        private FontInfo _font;

        /// <summary>
        /// draw levels from end of the extension
        /// (not persisted)
        /// </summary>
        [NonSerialized] private bool _selectedExt;

        #endregion

        /// <summary>
        /// The level collection comes from the template lookup, not straight from defTemplate, so a
        /// saved template for this category can replace the one passed in.
        /// </summary>
        public PriceExtensionWidget(string defTemplateName, LevelCollection defTemplate)
        {
            _levels = LevelTemplates.GetDefaultTemplate(
                this, LevelCategory, defTemplateName, defTemplate);
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected PriceExtensionWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(PriceExtensionWidget));
        }

        /// <summary>
        /// Serialization support
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            Serialization.Serialize(this, info, context, typeof(PriceExtensionWidget));
        }

        /// <summary>
        /// Widget cloning
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The level collection is cloned so that editing levels on a copy does not change the
            // original.
            PriceExtensionWidget clone = (PriceExtensionWidget) base.Clone();
            clone._levels = _levels.Clone();
            return clone;
        }

        #region overrides

        /// <summary>
        /// name of the widget
        /// </summary>
        public override string Name
        {
            get { return "Price Extension"; }
        }

        /// <summary>
        /// level collection
        /// </summary>
        public LevelCollection LevelCollection
        {
            get { return _levels; }
            set { _levels = value; }
        }

        /// <summary>
        /// level name
        /// </summary>
        public string LevelName
        {
            get { return "Extension"; }
        }

        /// <summary>
        /// whether the level widget has non-level items
        /// </summary>
        public bool HasNonLevelItems
        {
            get { return true; }
        }

        /// <summary>
        /// level category
        /// </summary>
        public LevelCategory LevelCategory
        {
            get { return LevelCategory.Percent; }
        }

        /// <summary>
        /// number of draggable 'handles' the widget has
        /// </summary>
        public override int Handles
        {
            // Handles 0 and 1 are start and end; 2 and 3 are the left and right ends of the
            // extension line, which share the single _extY price.
            get { return 4; }
        }

        // Start point
        /// <summary>
        /// start virtual point
        /// </summary>
        public VirtualPoint Start
        {
            get { return _start; }
        }

        // End point
        /// <summary>
        /// end virtual point
        /// </summary>
        public VirtualPoint End
        {
            get { return _end; }
        }

        // Static extension
        /// <summary>
        /// whether static
        /// </summary>
        public bool Static
        {
            get { return _static; }
            set
            {
                // Only the switch from static to non-static moves the extension base. It then
                // starts at the end price and spans the end-to-start range, so the levels do not
                // jump when the base line appears.
                if (_static && !value)
                {
                    // Adjust start point to End point
                    _extY.Y = _end.Y;
                    _extX1.X = _end.X;
                    _extX2.X = _start.X;
                }

                _static = value;
            }
        }

        /// <summary>
        /// whether showing labels
        /// </summary>
        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; }
        }

        // Font
        /// <summary>
        /// font
        /// </summary>
        public FontInfo Font
        {
            get { return _font; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _font = value;
            }
        }

        /// <summary>
        /// The tooltip text
        /// </summary>
        /// <param name="cursor">cursor position</param>
        /// <returns>tooltip text</returns>
        public override string ToolTip(Point cursor)
        {
            // Indexes of zero or more are level positions; the negative codes returned for the
            // base line and the start and end lines fall through to the plain name.
            int index = HitTestIndex(cursor, DefaultHitRadius, false);
            if (index >= 0 && index < _levels.Count)
            {
                double level = _levels[index].Level;
                double price = this.TickValue(index);
                return string.Format("{0}\r\nExtension: {1:N1}%\r\nPrice: {2}",
                    Name, level, price.ToString(ValueAxis.FormatString));
            }

            return Name;
        }

        /// <summary>
        /// The number of virtual points this widget needs to be placed on a pane
        /// </summary>
        public override int PrePlaceRequired
        {
            get { return 2; }
        }

        /// <summary>
        /// ordered collection of all the widget's virtual points
        /// </summary>
        public override VirtualPoint[] VirtualPoints
        {
            get { return new VirtualPoint[] {_start, _end, _extY, _extX1, _extX2}; }
        }

        /// <summary>
        /// Place widget on a pane
        /// </summary>
        /// <param name="points">Collection of points showing where the
        /// mouse was clicked - same as returned by VirtualPoints (when widget placed)</param>
        /// <returns>points still required to place the widget</returns>
        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // Five points come from copy and paste and restore every point. Two points come from a
            // fresh placement, and the extension collapses onto the start point.
            if (points.Length == 5)
            {
                _start = new VirtualPoint(points[0], "Start");
                _end = new VirtualPoint(points[1], "End");
                _extY = new VertVirtualPoint(points[2], "Ext");
                _extX1 = new HorzVirtualPoint(points[3], "Ext #1");
                _extX2 = new HorzVirtualPoint(points[4], "Ext #2");
            }
            else
            {
                _start = new VirtualPoint(points[0], "Start");
                _end = new VirtualPoint(points[1], "End");
                _extY = new VertVirtualPoint(_start.Y, "Ext");
                _extX1 = new HorzVirtualPoint(_start.X, "Ext #1");
                _extX2 = new HorzVirtualPoint(_start.X, "Ext #2");
            }

            // One more point is still asked for after placement, although both branches already
            // set every point.
            return 1;
        }

        /// <summary>
        /// move widget
        /// </summary>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void NudgeWidget(int deltaX, int deltaY)
        {
            _start.NudgeLeftRight(deltaX, TimeAxis);
            _start.NudgeUpDown(deltaY, ValueAxis);

            _end.NudgeLeftRight(deltaX, TimeAxis);
            _end.NudgeUpDown(deltaY, ValueAxis);

            // Each extension point carries only one axis, so each is nudged only along the axis it
            // stores.
            _extY.NudgeUpDown(deltaY, ValueAxis);
            _extX1.NudgeLeftRight(deltaX, TimeAxis);
            _extX2.NudgeLeftRight(deltaX, TimeAxis);
        }

        /// <summary>
        /// Store our anchor points in preparation for
        /// moving widget from its anchor position
        /// </summary>
        public override void SetAnchor()
        {
            _start.SetAnchor();
            _end.SetAnchor();
            _extY.SetAnchor();
            _extX1.SetAnchor();
            _extX2.SetAnchor();
        }

        /// <summary>
        /// Move widget from our anchor points.
        /// We can move in X or Y direction or both
        /// </summary>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // While an extension handle is the active selection, a whole-widget drag moves only
            // the extension and leaves start and end where they are.
            if (!_selectedExt)
            {
                _start.MoveXFromAnchor(deltaX, TimeAxis);
                _start.MoveYFromAnchor(deltaY, ValueAxis);

                _end.MoveXFromAnchor(deltaX, TimeAxis);
                _end.MoveYFromAnchor(deltaY, ValueAxis);
            }

            _extY.MoveYFromAnchor(deltaY, ValueAxis);
            _extX1.MoveXFromAnchor(deltaX, TimeAxis);
            _extX2.MoveXFromAnchor(deltaX, TimeAxis);
        }

        /// <summary>
        /// move selected handle
        /// </summary>
        /// <param name="handleIndex">handle index</param>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            switch (handleIndex)
            {
                case 0:
                    _start.MoveXFromAnchor(deltaX, TimeAxis);
                    _start.MoveYFromAnchor(deltaY, ValueAxis);
                    // Moving the start drags _extX1 by the same X delta, and moving the end drags
                    // _extY and _extX2. This keeps the extension tied to the points it was built
                    // from.
                    _extX1.MoveXFromAnchor(deltaX, TimeAxis);
                    _selectedExt = false;
                    break;
                case 1:
                    _end.MoveXFromAnchor(deltaX, TimeAxis);
                    _end.MoveYFromAnchor(deltaY, ValueAxis);
                    _extY.MoveYFromAnchor(deltaY, ValueAxis);
                    _extX2.MoveXFromAnchor(deltaX, TimeAxis);
                    _selectedExt = false;
                    break;
                case 2:
                    _extY.MoveYFromAnchor(deltaY, ValueAxis);
                    _extX1.MoveXFromAnchor(deltaX, TimeAxis);
                    // The flag records that the extension itself was grabbed, so a later
                    // MoveFromAnchor moves only the extension.
                    _selectedExt = true;
                    break;
                case 3:
                    _extY.MoveYFromAnchor(deltaY, ValueAxis);
                    _extX2.MoveXFromAnchor(deltaX, TimeAxis);
                    _selectedExt = true;
                    break;
            }
        }

        /// <summary>
        /// move handle to position
        /// </summary>
        /// <param name="handle">handle index</param>
        /// <param name="date">x-axis position</param>
        /// <param name="value">y-axis position</param>
        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            switch (handle)
            {
                // Unlike the drag version, setting start or end here leaves the extension points
                // in place.
                case 0:
                    _start.X = date;
                    _start.Y = value;
                    break;
                case 1:
                    _end.X = date;
                    _end.Y = value;
                    break;
                case 2:
                    _extY.Y = value;
                    _extX1.X = date;
                    break;
                case 3:
                    _extY.Y = value;
                    _extX2.X = date;
                    break;
            }
        }

        /// <summary>
        /// return cursor for the given handle
        /// </summary>
        /// <param name="handle">handle index</param>
        /// <returns>Cursors.SizeAll</returns>
        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeAll;
        }

        /// <summary>
        /// horizontal virtual position
        /// </summary>
        /// <param name="handleIndex">handle index</param>
        /// <returns>position</returns>
        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            switch (handleIndex)
            {
                case 0:
                    return _start.DatePrice;
                case 1:
                    return _end.DatePrice;
                case 2:
                    // The extension handles have no stored point of their own, so each is built
                    // from its own X and the shared _extY price.
                    return new DatePrice(_extX1.X, _extY.Y);
                case 3:
                    return new DatePrice(_extX2.X, _extY.Y);
                default:
                    // Only handles 0 to 3 exist, matching Handles.
                    throw new IndexOutOfRangeException("Handle index out of bounds");
            }
        }

        /// <summary>
        /// Paint methods
        /// </summary>
        /// <param name="di"></param>
        public override void PaintHandles(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Point start = GetPosition(_start);
            Point end = GetPosition(_end);
            using (Pen pen = di.CreateHandlePen())
            {
                g.DrawLine(pen, start, end);
            }

            g.SmoothingMode = SmoothingMode.None;

            base.PaintHandles(di);
        }

        /// <summary>
        /// hit if test point lies close to widget line
        /// </summary>
        /// <param name="testPoint">test point</param>
        /// <param name="hitRadius">test pixel radius</param>
        /// <param name="selected">expand radius for selected widgets</param>
        /// <returns>hit</returns>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Every hit code, including the negative ones, counts as a hit; int.MinValue alone
            // means a miss.
            return HitTestIndex(testPoint, hitRadius, selected) != int.MinValue;
        }

        /// <summary>
        /// hit test
        /// </summary>
        /// <param name="testPoint">hit point</param>
        /// <param name="hitRadius">hit test radius</param>
        /// <param name="selected">selected</param>
        /// <returns>index</returns>
        public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            Point sp = GetPosition(_start);
            Point ep = GetPosition(_end);
            int extY = ValueAxis.TransformValue(_extY.Y);
            int extX1 = TimeAxis.TransformTime(_extX1.X);
            int extX2 = TimeAxis.TransformTime(_extX2.X);

            // Whether selected to draw from the end of extension
            bool prevSetting = _selectedExt;
            _selectedExt = true;

            // Extended levels
            if (!Static)
            {
                bool onHLine = Geometry.PointNearHLine(extX1, extX2, extY, testPoint, hitRadius);
                if (onHLine)
                {
                    // -1 means the extension base line itself, which is only drawn and hit-tested
                    // when not static.
                    return -1;
                }
            }

            double diff = _end.Y - _start.Y;
            // A static extension projects from the end price and ignores _extY. Example: start 10,
            // end 12, level 50 gives 12 + 2 * 50 / 100 = 13.
            double anchor = Static ? _end.Y : _extY.Y;
            int index = 0;
            foreach (LevelItem level in _levels)
            {
                if (level.Visible)
                {
                    // Calculate extended Y value
                    double val = anchor + diff * level.Level / 100;
                    int extLevelY = ValueAxis.TransformValue(val);
                    if (Geometry.PointNearHLine(extX1, extX2, extLevelY, testPoint, hitRadius))
                    {
                        return index;
                    }
                }
                // The index counts hidden levels too, so it stays a direct index into _levels for
                // ToolTip and TickValue.
                ++index;
            }

            _selectedExt = false;

            // End point
            if (Geometry.PointNearHLine(sp.X, ep.X, sp.Y, testPoint, hitRadius))
            {
                // -2 is the horizontal line at the start price, -3 the line at the end price, and
                // -4 the start-to-end diagonal, which is only tested while the widget is selected.
                return -2;
            }

            if (Geometry.PointNearHLine(sp.X, ep.X, ep.Y, testPoint, hitRadius))
            {
                return -3;
            }

            if (selected && Geometry.PointNearLine(sp, ep, testPoint, hitRadius, false, false))
            {
                return -4;
            }

            _selectedExt = prevSetting;

            return int.MinValue;
        }

        /// <summary>
        /// do drawing - must be overrided by child classes
        /// </summary>
        /// <param name="di">drawing info</param>
        protected override void OnPaint(DrawInfo di)
        {
            // Get a graphics object
            Graphics g = di.Graphics;

            using (Font font = di.CreateFont(Font))
            using (StringFormat formatTop = new StringFormat())
            using (StringFormat formatBottom = new StringFormat())
            using (Pen pen = di.CreatePen(Pen))
            {
                // Start and end Y positions without extended
                Point startPos = GetPosition(_start);
                Point endPos = GetPosition(_end);

                // Extension X pos & y value
                int extY = ValueAxis.TransformValue(_extY.Y);
                int extX1 = TimeAxis.TransformTime(_extX1.X);
                int extX2 = TimeAxis.TransformTime(_extX2.X);

                // Start and End Horizontal Lines
                g.DrawLine(pen, startPos.X, startPos.Y, endPos.X, startPos.Y);
                // Both start and end lines span from start X to end X; only their prices differ.
                g.DrawLine(pen, startPos.X, endPos.Y, endPos.X, endPos.Y);

                // Placement for labels
                int lblPosTop = Geometry.LabelPosition(formatTop, extX1, extX2, 
                    true, false, "");
                int lblPosBottom = Geometry.LabelPosition(formatBottom, extX1, extX2,
                    false, true, "");

                // Level format string
                string formatString = _levels.FormatString;

                // Extended line
                if (!Static)
                {
                    g.DrawLine(pen, extX1, extY, extX2, extY);
                }

                double diff = _end.Y - _start.Y;
                // This must give the same price as HitTestIndex and TickValue, or the tooltip and
                // the hit area will drift away from the drawn lines.
                double anchor = Static ? _end.Y : _extY.Y;
                
                // Extended levels
                _levels.UpdateColor(Pen.Color);
                foreach (LevelItem level in _levels)
                {
                    if (level.Visible)
                    {
                        using (Pen levelPen = di.CreatePen(level.Pen))
                        {
                            // Calculate extended Y value
                            double val = anchor + diff * level.Level / 100;
                            int extLevelY = ValueAxis.TransformValue(val);

                            // draw the level line
                            g.DrawLine(levelPen, extX1, extLevelY, extX2, extLevelY);

                            if (_showLabels)
                            {
                                // draw the labels
                                using (Brush brush = new SolidBrush(levelPen.Color))
                                {
                                    // % term
                                    di.DrawString(
                                        level.Level.ToString(formatString) + "%",
                                        font, brush,
                                        lblPosTop, extLevelY,
                                        formatTop, Pane.BackColor);

                                    // Value associated with level
                                    di.DrawString(
                                        val.ToString(ValueAxis.FormatString),
                                        font, brush,
                                        lblPosBottom, extLevelY,
                                        formatBottom, Pane.BackColor);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// retrieve value from price chart
        /// </summary>
        private double TickValue(int index)
        {
            double diff = _end.Y - _start.Y;
            // A negative diff, with the end below the start, projects the levels downward.
            return (Static ? _end.Y : _extY.Y) + diff * _levels[index].Level / 100;
        }

        /// <summary>
        /// factory widget settings
        /// required for the LoadDefaults method
        /// </summary>
        /// <param name="setting">Identifier for the setting</param>
        /// <returns>Default Setting value</returns>
        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                case Setting.Static:
                    return false;
                case Setting.LevelCollection:
                    // Quad levels are the factory set; the flag passed here is true, while the
                    // Gann set in the retracement widget passes false.
                    return new LevelCollection(LevelCollection.QuadLevels, true);
                default:
                    return base.GetFactoryDefaultSetting(setting);
            }
        }
        
        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            Point[] points = new Point[5];
            Point startPos = GetPosition(_start);

            points[0] = mouse;
            // Keep the offsets of the other points relative to the start point
            points[1] = getNewPoint(startPos, GetPosition(_end), mouse, false, false);
            // Each extension point keeps only its own axis offset from the start. The vertical
            // point moves in Y and keeps its X, and the horizontal points move in X and keep their
            // Y.
            points[2] = getNewPoint(startPos, GetPosition(_extY), mouse, false, true);
            points[3] = getNewPoint(startPos, GetPosition(_extX1), mouse, true, false);
            // The order must match VirtualPoints, because PlaceOnPane reads the five points by
            // index.
            points[4] = getNewPoint(startPos, GetPosition(_extX2), mouse, true, false);
            return points;
        }

        private Point getNewPoint(Point startPos, Point endPos, Point mouse, bool IsHorizontalPoint, bool IsVerticalPoint)
        {
            // The offset is measured from the old start to the given point and applied at the
            // mouse. Example: start (100,50), end (140,20), mouse (10,10) gives (50,-20).
            int distanceBW_X = endPos.X - startPos.X;
            int distanceBW_Y = endPos.Y - startPos.Y;
            if (IsHorizontalPoint)
            {
                return new Point(mouse.X + distanceBW_X, endPos.Y);
            }
            else if (IsVerticalPoint)
            {
                return new Point(endPos.X, mouse.Y + distanceBW_Y);
            }
            else
            {
                return new Point(mouse.X + distanceBW_X, mouse.Y + distanceBW_Y);
            }
        }

        #endregion
    }
}
