/*
 * Draws evenly spaced vertical lines: a dashed base line at the start date, and solid lines every
 * Cycle ticks of TickType, forward until the axis end and backward until the axis start,
 * optionally labelled with each line's tick offset. Placement takes two points: the first fixes
 * the start, and the tick distance to the second sets the cycle. There are three handles: the
 * start, one cycle forward and one cycle back. SetAnchor builds the transient points `_pA` and
 * `_pB` that the handle moves change, and each such move recomputes the cycle relative to the
 * start. HitTestIndex walks the same line positions as painting and returns the hit line's offset,
 * which ToolTip reports.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class CycleLinesWidget : Widget, ISerializable, IPropertyNoValueScale, IPropertyLabels, IPropertyMultiPane, IPropertyTickType
    {
        private HorzVirtualPoint _point; // REQUIRED FOR SERIALIZATION
        /// <summary>
        /// Tick count between lines. The Cycle setter stores the absolute value, but PlaceOnPane
        /// and the handle moves assign TicksBetween results directly; painting uses Cycle while
        /// SetAnchor and HandleVirtualPos use this raw value.
        /// </summary>
        private int _cycle;
        private bool _showLabels;
        private FontInfo _font; // label font
        private bool _multiPane;
        private TimeDelta _tickType;

        /// <summary>
        /// Not serialized. SetAnchor creates it one cycle after the start, and it backs handle 1
        /// during moves.
        /// </summary>
        [NonSerialized]
        private HorzVirtualPoint _pA;

        /// <summary>
        /// Not serialized. SetAnchor creates it one cycle before the start, and it backs handle 2
        /// during moves.
        /// </summary>
        [NonSerialized]
        private HorzVirtualPoint _pB;

        public CycleLinesWidget()
        {
        }

        protected CycleLinesWidget(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof (CycleLinesWidget));
        }

        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof (CycleLinesWidget));
        }

        #endregion

        public override string Name
        {
            get { return "Cycle Lines"; }
        }

        public override int Handles
        {
            // Handle 0 is the start, handle 1 is one cycle forward and handle 2 is one cycle back
            // (see HandleVirtualPos).
            get { return 3; }
        }

        public override bool CanSnapToData
        {
            get { return false; }
        }

        public int Cycle
        {
            get { return Math.Abs(_cycle); }
            set { _cycle = Math.Abs(value); }
        }

        public bool MultiPane
        {
            get { return _multiPane; }
            set { _multiPane = value; }
        }

        public TimeDelta TickType
        {
            get { return _tickType; }
            set { _tickType = value; }
        }

        #region IToolTip Members

        public override string ToolTip(Point cursor)
        {
            int index = HitTestIndex(cursor, DefaultHitRadius, false);
            // int.MinValue means the cursor is over no line; 0 cannot serve as that marker because
            // it is the base line's offset.
            if (index == int.MinValue)
            {
                return string.Format("{0}\r\nCycle Length: {1} {2}", Name, Cycle, TickTypeString);
            }
            else
            {
                // The offset is in ticks from the start. For example, with cycle 5 and the cursor
                // on the third line forward, index 15 gives a date 15 ticks after the start.
                DateTime tagDate = TimeAxis.AddTicks(_point.X, index, TickType);
                return string.Format("{0}\r\nCycle Length: {1} {2}\r\nDate: {3}\r\nOffset: {4}", Name, Cycle, TickTypeString, tagDate.ToString(TimeAxis.FormatString), index);
            }
        }

        #endregion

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

        #region Dynamic Widget Binding

        public override int PrePlaceRequired
        {
            // Two clicks: the start and one cycle later.
            get { return 2; }
        }

        public override VirtualPoint[] VirtualPoints
        {
            get { return new VirtualPoint[] { _point }; }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            _point = new HorzVirtualPoint(points[0], "Start");
            // The cycle length is the tick distance between the two placement dates, measured in
            // the current TickType.
            _cycle = TimeAxis.TicksBetween(points[0].X, points[1].X, TickType);
            return 1;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            _point.NudgeLeftRight(deltaX, TimeAxis);
        }

        public override void SetAnchor()
        {
            // Copies of the start are shifted by plus and minus one cycle, then all three points
            // are anchored so handle drags measure from these positions.
            _pA = new HorzVirtualPoint(_point);
            _pB = new HorzVirtualPoint(_point);
            _pA.X = TimeAxis.AddTicks(_pA.X, _cycle, TickType);
            _pB.X = TimeAxis.AddTicks(_pB.X, -_cycle, TickType);
            _point.SetAnchor();
            _pA.SetAnchor();
            _pB.SetAnchor();
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // Only the start moves and _cycle is kept, so every line shifts together.
            _point.MoveXFromAnchor(deltaX, TimeAxis);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            switch (handleIndex)
            {
                case 0:
                    _point.MoveXFromAnchor(deltaX, TimeAxis);
                    break;

                case 1:
                    _pA.MoveXFromAnchor(deltaX, TimeAxis);
                    // The forward handle's distance from the start becomes the new cycle length.
                    _cycle = TimeAxis.TicksBetween(_point.X, _pA.X, TickType);
                    break;

                case 2:
                    _pB.MoveXFromAnchor(deltaX, TimeAxis);
                    // Measured from the back handle to the start. For example, start at bar 10 and
                    // handle 2 dragged to bar 4 give cycle 6.
                    _cycle = TimeAxis.TicksBetween(_pB.X, _point.X, TickType);
                    break;
            }
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            switch (handle)
            {
                case 0:
                    _point.X = date;
                    break;

                case 1:
                    // Cases 1 and 2 write into _pA and _pB, which SetAnchor creates.
                    _pA.X = date;
                    _cycle = TimeAxis.TicksBetween(_point.X, _pA.X, TickType);
                    break;

                case 2:
                    _pB.X = date;
                    _cycle = TimeAxis.TicksBetween(_pB.X, _point.X, TickType);
                    break;
            }
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            DateTime date = _point.X;
            // Handle positions come from the start plus or minus the raw _cycle; the value is NaN
            // because only dates matter.
            if (handleIndex == 1)
                date = (TimeAxis.AddTicks(date, _cycle, TickType));
            if (handleIndex == 2)
                date = (TimeAxis.AddTicks(date, -_cycle, TickType));

            return new DatePrice(date, double.NaN);
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }

        #endregion

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            return (HitTestIndex(testPoint, hitRadius, selected) != int.MinValue);
        }

        /// <summary>
        /// Returns the tick offset of the line near testPoint, or int.MinValue if none. The base
        /// line is checked first and returns 0; with a zero cycle it is the only line. Otherwise
        /// the walk steps |cycle| ticks forward while the date is before EndTime, then backward
        /// while it is after StartTime, returning the first hit. For example, cycle 5 and the
        /// second line back give -10.
        /// </summary>
        public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            int baseX = TimeAxis.TransformTime(_point.X);
            if (Math.Abs(testPoint.X - baseX) <= hitRadius) return 0;
            if (_cycle == 0) return int.MinValue;
            DateTime date = _point.X;
            int index = 0;
            while (date < TimeAxis.EndTime)
            {
                index += Math.Abs(_cycle);
                date = TimeAxis.AddTicks(date, Math.Abs(_cycle), TickType);
                baseX = TimeAxis.TransformTime(date);
                // The step that passes EndTime is still tested, so a line just past the axis end
                // can be hit.
                if (Math.Abs(testPoint.X - baseX) <= hitRadius) return index;
            }
            date = _point.X;
            index = 0;
            while (date > TimeAxis.StartTime)
            {
                index -= Math.Abs(_cycle);
                date = TimeAxis.AddTicks(date, -Math.Abs(_cycle), TickType);
                baseX = TimeAxis.TransformTime(date);
                if (Math.Abs(testPoint.X - baseX) <= hitRadius) return index;
            }
            return int.MinValue;
        }

        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int x = TimeAxis.TransformTime(_point.X);
            int y = ValueAxis.PhysicalTop;
            int yy = ValueAxis.PhysicalBottom;
            int yh = y;
            // Absolute value, so the forward loop always moves later and the backward loop
            // earlier, whatever the sign of _cycle.
            int cycle = Cycle;
            using (Pen pen = di.CreatePen(Pen))
            {
                using (Brush b = new SolidBrush(pen.Color))
                {
                    using (Font font = di.CreateFont(Font))
                    {
                        using (Pen dot = di.CreatePen(Pen))
                        {
                            // Dashed 3 on, 3 off marks the base line; the repeated lines use the
                            // solid pen.
                            dot.DashPattern = new float[] {3, 3};
                            // In multi-pane mode the lines are left to OnPaintMultiPane, but
                            // labels are still drawn here.
                            if (!_multiPane)
                            {
                                g.DrawLine(dot, x, y, x, yy);
                            }

                            // Labels sit at the top of the value axis. The base "0" goes through
                            // di.DrawString with the pane background colour, while the repeated
                            // labels use g.DrawString.
                            if (ShowLabels) di.DrawString("0", font, b, x, yh, Pane.BackColor);
                            // With a zero cycle only the base line is drawn; without this return
                            // the loops would not advance.
                            if (_cycle == 0) return;
                            DateTime date = _point.X;
                            int index = 0;
                            while (date < TimeAxis.EndTime)
                            {
                                index += cycle;
                                date = TimeAxis.AddTicks(date, cycle, TickType);
                                x = TimeAxis.TransformTime(date);
                                if (!_multiPane)
                                {
                                    g.DrawLine(pen, x, y, x, yy);
                                }

                                if (ShowLabels) g.DrawString(index.ToString(), font, b, x, yh);
                            }
                            date = _point.X;
                            index = 0;
                            // Mirrors the forward loop, stepping back in time until the axis
                            // start, with negative offsets as labels.
                            while (date > TimeAxis.StartTime)
                            {
                                index -= cycle;
                                date = TimeAxis.AddTicks(date, -cycle, TickType);
                                x = TimeAxis.TransformTime(date);
                                if (!_multiPane)
                                {
                                    g.DrawLine(pen, x, y, x, yy);
                                }

                                if (ShowLabels) g.DrawString(index.ToString(), font, b, x, yh);
                            }
                        }
                    }
                }
            }

            g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws the same line positions as OnPaint through DrawMultiPaneVertLine: dashed at the
        /// start, solid at each cycle step.
        /// </summary>
        public void OnPaintMultiPane(DrawInfo di)
        {
            int x = TimeAxis.TransformTime(_point.X);
            int cycle = Cycle;
            using (Pen pen = di.CreatePen(Pen))
            {
                using (Pen dot = di.CreatePen(Pen))
                {
                    dot.DashPattern = new float[] {3, 3};
                    DrawMultiPaneVertLine(di, x, dot);
                    // Only the base line when the cycle is zero.
                    if (_cycle == 0) return;
                    DateTime date = _point.X;
                    int index = 0;
                    while (date < TimeAxis.EndTime)
                    {
                        index += cycle;
                        date = TimeAxis.AddTicks(date, cycle, TickType);
                        x = TimeAxis.TransformTime(date);
                        DrawMultiPaneVertLine(di, x, pen);
                    }
                    date = _point.X;
                    index = 0;
                    while (date > TimeAxis.StartTime)
                    {
                        index -= cycle;
                        date = TimeAxis.AddTicks(date, -cycle, TickType);
                        x = TimeAxis.TransformTime(date);
                        DrawMultiPaneVertLine(di, x, pen);
                    }
                }
            }
        }

        #region Protected Overrides

        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                case Setting.SnapToAlertSignalGrid:
                    // Snapping to the alert signal grid defaults to off, and handle snapping to
                    // data defaults to on.
                    return false;

                case Setting.UseHandleSnapToData:
                    return true;
            }

            return base.GetFactoryDefaultSetting(setting);
        }

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            Point[] ret = new Point[2];
            // This local _pB is a temporary point one cycle after the start, separate from the
            // field of the same name.
            VirtualPoint _pB = new VirtualPoint(TimeAxis.AddTicks(_point.X, _cycle, TickType), _point.Y, "End");
            // dist is start x minus one-cycle-forward x. For example, start at 100 and forward at
            // 150 give dist -50, so the pasted points are at mouse.X and mouse.X - 50.
            int dist = (GetPosition(_point).X - GetPosition(_pB).X);
            // Y is 0 because PlaceOnPane reads only the dates of these two points.
            ret[0] = new Point(mouse.X, 0);
            ret[1] = new Point(mouse.X + dist, 0);
            return ret;
        }

        #endregion Protected Overrides
    }
}
