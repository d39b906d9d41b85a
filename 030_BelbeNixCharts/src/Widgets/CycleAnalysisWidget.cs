/*
 * Marks cycle dates as vertical lines, each with a numeric level, and links them with
 * bracket-shaped arcs labelled with the bar count between them. Cycle widgets on the same pane
 * that share a level are kept consistent: setting Color, ShowLabels or MultiPane on one pushes the
 * value to the rest of that level. The Level setter adopts colour and labels from a peer, and
 * PlaceOnPane inherits level and settings from a peer of the same colour. CycleCollection gathers
 * the pane's visible cycle widgets sorted by date through CompareTo; ToolTip uses it for
 * cycle-length statistics, and the static PaintArcs uses it to choose which pairs get arcs. Only
 * the date coordinate matters, so moves are horizontal and the handle value is NaN.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class CycleAnalysisWidget : Widget, ISerializable, IComparable, IPropertyNoValueScale, IPropertyLabels, IPropertyMultiPane
    {
        /// <summary>
        /// Horizontal-only point holding the cycle date; every move changes only its X.
        /// </summary>
        private HorzVirtualPoint _point; // REQUIRED FOR SERIALIZATION
        /// <summary>
        /// Starts at 1. In OnPaint, level 1 gets no tick mark, and each higher level sits 14 pixels
        /// further down (see Level2YPos).
        /// </summary>
        private int _level = 1;
        /// <summary>
        /// Font for the arc labels drawn by DrawArc; the Font setter rejects null.
        /// </summary>
        private FontInfo _font; // label font
        private bool _showLabels;
        private bool _multiPane;

        public CycleAnalysisWidget()
        {}

        protected CycleAnalysisWidget(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(CycleAnalysisWidget));
        }

        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(CycleAnalysisWidget));
        }

        #endregion

        public override string Name
        {
            get { return "Cycle Analysis"; }
        }

        public DateTime Date
        {
            get { return _point.X; }
        }

        public override bool CanSnapToData
        {
            get { return false; }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                // After the level changes, the colour and ShowLabels are copied from other cycle
                // widgets that already have the new level. If several match, the last one in
                // Pane.Widgets order wins. Pen.Color is written directly, so the propagating Color
                // setter does not run.
                _level = value;
                // make all CA widgets of the same level consistent
                if (Pane != null) 
                    foreach (Widget w in Pane.Widgets)
                    {
                        if (w is CycleAnalysisWidget && this != w && _level == ((CycleAnalysisWidget) w).Level)
                        {
                            Pen.Color = w.Color;
                            _showLabels = ((CycleAnalysisWidget) w).ShowLabels;
                        }
                    }
            }
        }

        /// <summary>
        /// Gets or sets the level without the peer syncing that Level performs.
        /// </summary>
        public int LevelRaw
        {
            get { return _level; }
            set { _level = value; }
        }

        public override int Handles
        {
            get { return 1; }
        }

        public override string ToolTip(Point cursor)
        {
            string text = Name;
            text += "\r\nDate: " + _point.X.ToString(TimeAxis.FormatString);
            text += "\r\nLevel: #" + _level;
            // The statistics below cover only cycles at this level or higher.
            text += "\r\n\r\nAnalysis for Level #" + _level + ":";

            // calculate stuff based on this being within the range of the CAs with this Level or greater
            CycleCollection cycles = new CycleCollection(Pane);
            CycleAnalysisWidget first = null;
            int i = 0;
            int totLengths = 0;
            IList lengths = new ArrayList();
            foreach (CycleAnalysisWidget cycle in cycles)
            {
                // Cycles below the level are skipped without breaking the chain. For example,
                // qualifying cycles at bars 0, 10 and 24 give lengths 10 and 14, i = 2, average
                // 12, deviations -2 and 2, devSum 8, and std dev sqrt(8 / 1) ≈ 2.828.
                if (cycle.Level >= Level)
                {
                    if (first != null)
                    {
                        i++;
                        int length = TimeAxis.TicksBetween(first.Date, cycle.Date, TimeDelta.Bars);
                        lengths.Add(length);
                        totLengths += length;
                    }
                    // `first` always holds the previous qualifying cycle, so each length is
                    // measured between consecutive qualifying dates.
                    first = cycle;
                }
            }
            text += "\r\nFull cycles: " + i;
            // Skipping this block when i is 0 avoids dividing by zero when fewer than two cycles
            // qualify.
            if (i > 0)
            {
                double average = (double) totLengths/i;
                double devSum = 0;
                foreach (object o in lengths)
                {
                    double length = ((int) o) - average;
                    devSum += length*length;
                }
                text += "\r\nAve cycle length: " + average.ToString("N3") + " bars";
                // Std dev uses the sample formula (divide by i - 1), so it needs at least two full
                // cycles.
                if (i > 1)
                {
                    double stdDev = Math.Sqrt(devSum/(i - 1));
                    text += "\r\nStd Dev: " + stdDev.ToString("N3");
                }
            }

            return text;
        }

        public override Color Color
        {
            get { return base.Color; }
            set
            {
                // Every cycle widget of the same level, this one included, gets the new pen
                // colour. Writing w.Pen.Color rather than w.Color keeps the setter from recursing.
                base.Color = value;
                // make all CA widgets of the same level consistent
                if (Pane != null)
                    foreach (Widget w in Pane.Widgets)
                        if (w is CycleAnalysisWidget && ((CycleAnalysisWidget) w).Level == Level)
                        {
                            w.Pen.Color = value;
                        }
            }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set
            {
                // Peers are updated through their private field, so their setters do not re-enter
                // this loop.
                _showLabels = value;
                // make all CA widgets of the same level consistent
                if (Pane != null)
                    foreach (Widget w in Pane.Widgets)
                        if (w is CycleAnalysisWidget && ((CycleAnalysisWidget) w).Level == Level)
                        {
                            ((CycleAnalysisWidget) w)._showLabels = value;
                        }
            }
        }

        public bool MultiPane
        {
            get { return _multiPane; }
            set
            {
                // Propagated the same way as ShowLabels, through the peers' private field.
                _multiPane = value;
                // make all CA widgets of the same level consistent
                if (Pane != null)
                    foreach (Widget w in Pane.Widgets)
                        if (w is CycleAnalysisWidget && ((CycleAnalysisWidget) w).Level == Level)
                        {
                            ((CycleAnalysisWidget) w)._multiPane = value;
                        }
            }
        }

        public FontInfo Font
        {
            get { return _font; }
            set
            {
                // Null is refused, so DrawArc never receives a null font from here.
                if (value == null) throw new ArgumentNullException();
                _font = value;
            }
        }

        #region Dynamic Widget Binding

        public override int PrePlaceRequired
        {
            get { return 1; }
        }

        public override VirtualPoint[] VirtualPoints
        {
            get { return new VirtualPoint[] { _point }; }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // Only the first point's date is kept, in a horizontal-only point labelled "Line".
            _point = new HorzVirtualPoint(points[0], "Line");
            if (Pane != null)
            {
                bool sameColor = false;
                CycleAnalysisWidget other = null;
                foreach (Widget w in Pane.Widgets)
                {
                    if (w is CycleAnalysisWidget && this != w)
                    {
                        CycleAnalysisWidget ca = (CycleAnalysisWidget) w;
                        // A peer with the same colour hands over its level, labels and multi-pane
                        // flag; if several share the colour, the last one in Pane.Widgets order
                        // wins. For example, a new red widget next to an existing red level-3
                        // widget becomes level 3.
                        if (ca.Color == Color)
                        {
                            _level = ca.Level;
                            _showLabels = ca.ShowLabels;
                            _multiPane = ca.MultiPane;
                            sameColor = true;
                        }
                        else if (ca.Level == _level)
                            other = ca;
                    }
                }
                // overwrite the color and make CAs at the same level consistent IF no same-color was detected
                if (!sameColor && other != null)
                {
                    Pen.Color = other.Color;
                    _showLabels = other.ShowLabels;
                    _multiPane = other.MultiPane;
                }
            }
            return 0;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // deltaY is ignored, because only the date can move.
            _point.NudgeLeftRight(deltaX, TimeAxis);
        }

        public override void SetAnchor()
        {
            _point.SetAnchor();
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // Only X is recomputed from the anchor; vertical drag is discarded.
            _point.MoveXFromAnchor(deltaX, TimeAxis);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            MoveFromAnchor(deltaX, deltaY);
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            _point.X = date;
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            // NaN value because the handle has no price, only a date.
            return new DatePrice(_point.X, double.NaN);
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }
        #endregion
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            int x = TimeAxis.TransformTime(_point.X);
            // Hit anywhere along the vertical line: only the horizontal distance to the cycle's x
            // is checked.
            return (Math.Abs(testPoint.X - x) <= hitRadius);
        }

        protected override void OnPaint(DrawInfo di)
        {
            // In multi-pane mode nothing is drawn here; OnPaintMultiPane draws the line instead.
            if (_multiPane) return;
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int x = TimeAxis.TransformTime(_point.X);
            using (Pen dot = di.CreatePen(Pen))
            {
                // For example, level 2 gives y = DrawArea.Top + 28, where a 7-pixel tick (x - 3 to
                // x + 3) is drawn.
                int y = Level2YPos(Pane, Level);
                g.DrawLine(dot, x, ValueAxis.PhysicalTop, x, ValueAxis.PhysicalBottom);
                if (Level > 1)
                {
                    g.DrawLine(dot, x - 3, y, x + 3, y);
                }
            }
            // Resets anti-aliasing so later drawing on the same Graphics is not affected.
            g.SmoothingMode = SmoothingMode.None;
        }

        public void OnPaintMultiPane(DrawInfo di)
        {
            if (Visible)
            {
                int x = TimeAxis.TransformTime(_point.X);
                using (Pen dot = di.CreatePen(Pen))
                {
                    DrawMultiPaneVertLine(di, x, dot);
                }
            }
        }

        /// <summary>
        /// Draws arcs between pairs of visible cycles in date order. For each cycle, later cycles
        /// are scanned, and an arc is drawn only when the lower of the two levels exceeds every
        /// lower level already seen for that starting cycle. For example, levels [2, 1, 1, 3] give
        /// arcs 0→1, 0→3, 1→2 and 2→3; arc 0→2 is skipped because its minimum level 1 does not
        /// exceed 1.
        /// </summary>
        public static void PaintArcs(DrawInfo di, ChartPane pane)
        {
            CycleCollection cycles = new CycleCollection(pane);
            // At least two cycles are needed to form a pair.
            if (cycles.Count < 2) return;

            for (int i = 0; i < cycles.Count; i++)
            {
                CycleAnalysisWidget fromCycle = cycles[i];
                int curMaxLevel = int.MinValue;
                for (int j = i + 1; j < cycles.Count; j++)
                {
                    CycleAnalysisWidget toCycle = cycles[j];
                    int lowLevel = Math.Min(fromCycle.Level, toCycle.Level);
                    if (lowLevel > curMaxLevel)
                    {
                        curMaxLevel = lowLevel;
                        DrawArc(di, pane, fromCycle, toCycle);
                    }
                }
            }
        }

        /// <summary>
        /// 14 pixels per level below the top of the draw area; for example, level 3 gives Top + 42.
        /// </summary>
        private static int Level2YPos(Pane pane, int level)
        {
            return pane.DrawArea.Top + level*14;
        }

        private static void DrawArc(DrawInfo di, ChartPane pane, CycleAnalysisWidget from, CycleAnalysisWidget to)
        {
            TimeAxis ta = pane.TimeAxis;

            // which widgets are visible within the time axis limits?
            int xFrom = ta.TransformTime(from.Date);
            int xTo = ta.TransformTime(to.Date);
            // Skips pairs that lie wholly left or right of the visible time axis.
            if (xFrom > ta.PhysicalRight || xTo < ta.PhysicalLeft) return;

            int paneTop = pane.DrawArea.Top;
            // The lower-level endpoint supplies the depth, pen, labels and font; on equal levels
            // `to` is chosen.
            CycleAnalysisWidget caLevel = (from.Level < to.Level ? from : to);
            // yLevel is the bracket depth below the pane top.
            int yLevel = Level2YPos(pane, caLevel.Level) - paneTop;
            using (Pen pen = di.CreatePen(caLevel.Pen))
            {
                Graphics g = di.Graphics;
                // The radius is limited by half the horizontal gap and by the depth. For example,
                // xFrom 100, xTo 300 and level 2 give yLevel 28, rad = min(100, 28) = 28, and a
                // straight segment from x 128 to 272.
                int rad = Math.Min((xTo - xFrom)/2, yLevel);
                // Nothing is drawn when the cycles are under 2 pixels apart or the depth is not
                // positive.
                if (rad <= 0) return;

                Rectangle rectArc = new Rectangle(xFrom, paneTop - yLevel, rad*2, yLevel*2);
                // The left quarter-ellipse runs from the bottom point (xFrom + rad, paneTop +
                // yLevel), clockwise angle 90, to the left point (xFrom, paneTop), angle 180.
                g.DrawArc(pen, rectArc, 90, 90);
                g.DrawLine(pen, xFrom + rad, paneTop + yLevel, xTo - rad, paneTop + yLevel);
                rectArc = new Rectangle(xTo - rad*2, paneTop - yLevel, rad*2, yLevel*2);
                // The right quarter-ellipse runs from (xTo, paneTop), angle 0, down to (xTo - rad,
                // paneTop + yLevel), angle 90, closing the bracket.
                g.DrawArc(pen, rectArc, 0, 90);

                if (caLevel.ShowLabels)
                {
                    using (Font font = di.CreateFont(caLevel.Font))
                    using (StringFormat fmt = new StringFormat())
                    using (Brush b = new SolidBrush(pen.Color))
                    {
                        fmt.Alignment = StringAlignment.Center;
                        rectArc = new Rectangle(xFrom, paneTop, xTo, paneTop + yLevel);
                        int cycleLength = pane.TimeAxis.TicksBetween(from.Date, to.Date, TimeDelta.Bars);
                        // The label is the bar count between the two dates, centred at the
                        // midpoint of the bracket's bottom line.
                        di.DrawString(cycleLength.ToString(), font, b, (xFrom + xTo)/2, paneTop + yLevel, fmt, pane.BackColor);
                    }
                }
            }
        }

        public virtual int CompareTo(object obj)
        {
            // Any argument that is not a CycleAnalysisWidget, null included, throws
            // ArgumentException; otherwise dates are compared, so sorting orders cycles by
            // ascending date.
            if (!(obj is CycleAnalysisWidget))
                throw new ArgumentException();

            if (obj == null)
                return 1;

            return _point.X.CompareTo(((CycleAnalysisWidget) obj)._point.X);
        }

        #region Protected Overrides

        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                // Unlike the crosshair, snapping to the alert signal grid defaults to off, while
                // handle snapping to data defaults to on.
                case Setting.SnapToAlertSignalGrid:
                    return false;

                case Setting.UseHandleSnapToData:
                    return true;
            }

            return base.GetFactoryDefaultSetting(setting);
        }

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            // One preplaced point, at the mouse.
            return new Point[] { mouse };
        }

        #endregion Protected Overrides
    }

    /// <summary>
    /// Snapshot of the visible cycle widgets on a pane, taken at construction, with typed wrappers
    /// over CollectionBase.
    /// </summary>
    public class CycleCollection : CollectionBase
    {
        public CycleCollection(ChartPane pane)
        {
            foreach (Widget w in pane.Widgets)
            {
                if (w is CycleAnalysisWidget && w.Visible)
                    Add((CycleAnalysisWidget) w);
            }
            // Sorted only when there is more than one item, through each widget's CompareTo, so
            // indexes follow date order.
            if (Count > 1)
                Sort();
        }

        public void Sort()
        {
            InnerList.Sort();
        }

        public int Add(CycleAnalysisWidget value)
        {
            return List.Add(value);
        }

        public void Insert(int index, CycleAnalysisWidget value)
        {
            List.Insert(index, value);
        }

        public void Remove(CycleAnalysisWidget value)
        {
            List.Remove(value);
        }

        public void CopyTo(CycleAnalysisWidget[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public CycleAnalysisWidget this[int index]
        {
            get { return (CycleAnalysisWidget) List[index]; }
            set { List[index] = value; }
        }

        public bool Contains(CycleAnalysisWidget value)
        {
            return (List.Contains(value));
        }

        public int IndexOf(CycleAnalysisWidget value)
        {
            return List.IndexOf(value);
        }
    }
}
