/*
 * Draws a crosshair at one time/value point: a vertical line across the value axis and a
 * horizontal line across the time axis. In multi-pane mode only the horizontal line is drawn here,
 * and OnPaintMultiPane draws the vertical one. The single point `_point` is created by PlaceOnPane
 * from the first placement point, and the tooltip, move, nudge, hit-test and paint members all
 * read or change it, so placement has to happen before any of them. Dragging the widget and
 * dragging its one handle both move the whole point from the anchor captured by SetAnchor.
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
    public class CrossHairWidget : Widget, ISerializable, IPropertyMultiPane
    {
        /// <summary>
        /// The one date/value point the crosshair is centred on; it is unset until PlaceOnPane
        /// builds it from the first placement point.
        /// </summary>
        private VirtualPoint _point; // REQUIRED FOR SERIALIZATION
        private bool _multiPane;

        public CrossHairWidget()
        {
        }

        /// <summary>
        /// Deserialization constructor: the base constructor restores the shared widget state
        /// first, then the helper fills the fields declared on this type.
        /// </summary>
        protected CrossHairWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof (CrossHairWidget));
        }

        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Writes the fields in the same order the deserialization constructor reads them back:
            // base first, then this type.
            Serialization.Serialize(this, info, context, typeof (CrossHairWidget));
        }

        #endregion

        public override string Name
        {
            get { return "Crosshair"; }
        }

        public override int Handles
        {
            // The single handle sits on the crosshair centre.
            get { return 1; }
        }

        public bool MultiPane
        {
            get { return _multiPane; }
            set { _multiPane = value; }
        }

        public DateTime Time
        {
            get { return _point.X; }
        }

        public double Value
        {
            get { return _point.Y; }
        }

        public override string ToolTip(Point cursor)
        {
            // Arguments {2:d} and {2:t} both format the same DateTime, so the date and the time
            // land on separate lines; the value uses the value axis format string.
            return string.Format("{0}\r\nValue: {1}\r\nDate: {2:d}\r\nTime: {2:t}", Name, _point.Y.ToString(ValueAxis.FormatString), _point.X);
        }

        #region Dynamic Widget Binding

        public override int PrePlaceRequired
        {
            // One click is enough to place it.
            get { return 1; }
        }

        public override VirtualPoint[] VirtualPoints
        {
            get { return new VirtualPoint[] { _point }; }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // Only points[0] is used, wrapped in a new VirtualPoint labelled "Point".
            _point = new VirtualPoint(points[0], "Point");
            return 0;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // A nudge moves both coordinates, converting the pixel deltas through the time axis
            // and value axis respectively.
            _point.NudgeLeftRight(deltaX, TimeAxis);
            _point.NudgeUpDown(deltaY, ValueAxis);
        }

        public override void SetAnchor()
        {
            _point.SetAnchor();
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // Both coordinates are recomputed from the anchor saved by SetAnchor, so deltas are
            // totals since the drag began, not per-step increments.
            _point.MoveXFromAnchor(deltaX, TimeAxis);
            _point.MoveYFromAnchor(deltaY, ValueAxis);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            // The handle index is ignored: dragging the only handle moves the whole crosshair,
            // exactly like dragging the widget.
            MoveFromAnchor(deltaX, deltaY);
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            // Assigns date and value directly, with no pixel-to-axis conversion.
            _point.X = date;
            _point.Y = value;
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            return _point.DatePrice;
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeAll;
        }

        #endregion

        /// <summary>
        /// A hit counts anywhere along either full line, not just near the centre: with the centre
        /// at (100, 50) and radius 3, the test point (102, 400) hits because |102 - 100| = 2 &lt;=
        /// 3.
        /// </summary>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            Point crossPoint = GetPosition(_point);
            if (Math.Abs(testPoint.X - crossPoint.X) <= hitRadius) return true;
            if (Math.Abs(testPoint.Y - crossPoint.Y) <= hitRadius) return true;
            return false;
        }

        public override void PaintHandles(DrawInfo di)
        {
            base.PaintHandles(di);
            // Beyond the base handles, tags on both axes show the crosshair's time and value in
            // the widget colour.
            TimeAxis.DrawTag(di, Time, Color);
            ValueAxis.DrawTag(di, Value, Color);
        }

        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            Point crossPoint = GetPosition(_point);
            using (Pen cross = di.CreatePen(Pen))
            {
                // In multi-pane mode the vertical line is left to OnPaintMultiPane, so only the
                // horizontal line is drawn here.
                if (!_multiPane)
                {
                    g.DrawLine(cross, crossPoint.X, ValueAxis.PhysicalTop, crossPoint.X, ValueAxis.PhysicalBottom);
                }

                g.DrawLine(cross, TimeAxis.PhysicalLeft, crossPoint.Y, TimeAxis.PhysicalRight, crossPoint.Y);
            }
        }

        public void OnPaintMultiPane(DrawInfo di)
        {
            // Only the x position is needed, because the multi-pane line is vertical.
            int x = TimeAxis.TransformTime(_point.X);
            using (Pen cross = di.CreatePen(Pen))
            {
                DrawMultiPaneVertLine(di, x, cross);
            }
        }

        #region Protected Overrides

        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                case Setting.SnapToAlertSignalGrid:
                    // Snapping to the alert signal grid defaults to on; every other setting falls
                    // back to the base default.
                    return true;
            }

            return base.GetFactoryDefaultSetting(setting);
        }

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            // A paste needs one preplaced point, matching PrePlaceRequired, so the mouse position
            // is used as is.
            return new Point[] { mouse };
        }

        #endregion Protected Overrides
    }
}
