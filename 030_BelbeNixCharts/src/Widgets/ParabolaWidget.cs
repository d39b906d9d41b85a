/*
 * Draws a parabola through three chart anchors and lets the user place, drag, hit-test and paste
 * it. Every paint, hit test and tooltip first calls CalcParabola. CalcParabola turns the anchors
 * into screen pixels and fits y = a·x² + b·x + c over a horizontal span. Paint and hit testing
 * then sample that curve one pixel column at a time. When two anchors share a pixel column no
 * curve can be fitted, so both paths fall back to two straight segments through the anchors sorted
 * by X. Only the anchors and the two extend flags are persisted; the coefficients are rebuilt from
 * current screen positions whenever they are needed.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;

#endregion // Using directives


namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Chart widget with three handles, one per anchor; the extend flags widen the drawn span to
	/// the pane edges.
	/// </summary>
	[Serializable]
	public class ParabolaWidget : Widget, ISerializable, IPropertyExtendForward, IPropertyExtendBackward
	{

        #region Construction/Destruction
		public ParabolaWidget() : base()
		{
		}

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ParabolaWidget(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Restores this type's own fields after the base class has restored its state.
            Utils.Serialization.DeSerialize(this, info, context, typeof(ParabolaWidget));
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

            Utils.Serialization.Serialize(this, info, context, typeof(ParabolaWidget));
        }

        /// <summary>
        /// The copy gets a new three-slot anchor array whose entries are null, so it shares no
        /// anchor objects with the source. PlaceOnPane or deserialization must fill the array
        /// before the copy is drawn.
        /// </summary>
        public override Object Clone()
        {
            ParabolaWidget clonedWidget = (ParabolaWidget)base.Clone();
            clonedWidget._anchor = new VirtualPoint[3];
            return clonedWidget;
        }
        #endregion // Construction/Destruction

        #region Implementation of Widget
        public override String Name { get { return "Parabola"; } }
		/// <summary>
		/// Handle indexes 0 to 2 map directly onto the anchor array positions.
		/// </summary>
		public override int Handles { get { return 3; } }
        /// <summary>
        /// Backward extension stretches the curve to the left pane edge through _extendStart;
        /// forward extension stretches it to the right edge through _extendEnd.
        /// </summary>
        public bool  ExtendBackward
        {
            get { return _extendStart; }
            set { _extendStart = value; }
        }

        public bool  ExtendForward
        {
            get { return _extendEnd; }
            set { _extendEnd = value; }
        }

        /// <summary>
        /// The coefficients are recalculated here so the warning reflects the anchors' current
        /// pixel positions.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
            CalcParabola();
            if (_ok)
                return base.ToolTip(cursor);
            else
                return base.ToolTip(cursor) + "\r\n" +
                    "A could not be drawn through these points.\r\n" +
                    "This is usually caused if one point is directly above another.";
        }

        /// <summary>
        /// How many points does this widget need added when it's first selected?
        /// </summary>
        public override int PrePlaceRequired
        {
			get
			{
				return (3);
			}
        }
		public override VirtualPoint[] VirtualPoints
		{
			get
			{
				return (_anchor);
			}
		}
		/// <summary>
		/// Expects at least three points and wraps each one as a labelled anchor.
		/// </summary>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			for (int i = 0; i < 3; i++)
				_anchor[i] = new VirtualPoint(points[i], "Anchor " + (i + 1));

            return (2);
		}
		/// <summary>
		/// Nudges all three anchors by the same amount, so the whole curve shifts without changing
		/// shape.
		/// </summary>
		public override void NudgeWidget(int deltaX, int deltaY)
		{
			for (int i = 0; i < 3; i++)
			{
				_anchor[i].NudgeLeftRight(deltaX, TimeAxis);
				_anchor[i].NudgeUpDown(deltaY, ValueAxis);
			}
		}
		/// <summary>
		/// Records each anchor's current position; MoveFromAnchor and MoveHandleFromAnchor measure
		/// their deltas from this record, so it must be called before a drag starts.
		/// </summary>
		public override void SetAnchor()
		{
			for (int i = 0; i < 3; i++)
				_anchor[i].SetAnchor();
		}
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			for (int i = 0; i < 3; i++)
			{
				_anchor[i].MoveXFromAnchor(deltaX, TimeAxis);
				_anchor[i].MoveYFromAnchor(deltaY, ValueAxis);
			}
		}
        /// <summary>
        /// Drags only the chosen anchor, which reshapes the curve rather than translating it.
        /// </summary>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
			_anchor[handleIndex].MoveXFromAnchor(deltaX, TimeAxis);
			_anchor[handleIndex].MoveYFromAnchor(deltaY, ValueAxis);
        }    
        public override void MoveHandleTo(int handle, DateTime date, double value) 
        {
            _anchor[handle].X = date;
            _anchor[handle].Y = value;
        }
        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            return _anchor[handleIndex].DatePrice;
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeAll;
        }

        /// <summary>
        /// Hit test one of the lines that make up this widget.
        /// </summary>
        /// <param name="testPoint">point test is being applied at (physical co-ordinates)</param>
        /// <param name="hitRadius">accuracy of test in pixels</param>
        /// <param name="selected">is this widget currently selected on screen?</param>
        /// <returns>True if point close to line.</returns>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // The fit is made in pixels, so it must be refreshed before testing because scrolling
            // or zooming changes the coefficients.
            CalcParabola();

            if (!_ok)
            {
                // Can't draw a proper parabola - just return if test point winds up near one of the 
                // the three lines we draw. We do this by sorting the three points, since only
                // two of these lines will be hit-testable
                
                PointF p0 = GetPositionF(_anchor[0]);
                PointF p1 = GetPositionF(_anchor[1]);
                PointF p2 = GetPositionF(_anchor[2]);

                // These three compare-and-swap steps form a bubble sort, leaving p0.X <= p1.X <=
                // p2.X so the two segments join neighbouring points left to right.
                if (p0.X > p1.X)
                {
                    PointF tmp = p0;
                    p0 = p1;
                    p1 = tmp;
                }

                if (p1.X > p2.X)
                {
                    PointF tmp = p1;
                    p1 = p2;
                    p2 = tmp;
                }

                if (p0.X > p1.X)
                {
                    PointF tmp = p0;
                    p0 = p1;
                    p1 = tmp;
                }
                if (Geometry.PointNearLine(p0, p1, testPoint, hitRadius, false, false))
                    return true;
                if (Geometry.PointNearLine(p1, p2, testPoint, hitRadius, false, false))
                    return true;
                return false;
            }

            // float.MinValue marks a column whose Y could not be computed, so the crossing test
            // below skips it.
            float previousY = float.MinValue;
            // Test points more than hitRadius outside the curve's horizontal span are rejected
            // without sampling.
            if (testPoint.X < _start - hitRadius)
                return false;
            if (testPoint.X > _end + hitRadius)
                return false;

            // Scans every pixel column within hitRadius of the test point, e.g. with radius 3 and
            // X 100, columns 97 to 103.
            for (int x = testPoint.X - hitRadius; x <= testPoint.X + hitRadius; x++)
            {
                // Just shift X, save some needless calcs (the coefficients could 
                // change anyway due to round-off error).
                float calcedY = float.MinValue;

                try
                {
                    calcedY = _a * x * x + _b * x + _c;
                }
                catch {}

                // A near hit is a column whose curve Y lies within hitRadius of the test Y.
                if (Math.Abs(calcedY - testPoint.Y) <= hitRadius)
                    return true;
                // On steep parts the curve can jump past the test Y between adjacent columns. A
                // sign change catches this: with test Y 50, a column at 40 followed by one at 60
                // counts as a hit.
                if (calcedY != float.MinValue
                    && previousY != float.MinValue
                    && Math.Sign(calcedY - testPoint.Y) != Math.Sign(previousY - testPoint.Y))
                    return true;
                previousY = calcedY;
            }
            return false;
        }

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

            // Refreshes the pixel-space coefficients and span before choosing between the curve
            // and the straight-line fallback.
            CalcParabola();
            if (!_ok)
            {
                // Can't draw a proper parabola - just draw some lines instead
                // We need to sort the points first as we can't draw a parabola 
                // through the 3 points unless they're in x order. 
				PointF p0 = GetPositionF(_anchor[0]);
				PointF p1 = GetPositionF(_anchor[1]);
				PointF p2 = GetPositionF(_anchor[2]);

                if (p0.X > p1.X)
                {
                    PointF tmp = p0;
                    p0 = p1;
                    p1 = tmp;
                }

                if (p1.X > p2.X)
                {
                    PointF tmp = p1;
                    p1 = p2;
                    p2 = tmp;
                }

                if (p0.X > p1.X)
                {
                    PointF tmp = p0;
                    p0 = p1;
                    p1 = tmp;
                }

                // Draws the fallback as two segments through the sorted points.
                using (Pen pen = di.CreatePen(Pen))
                {
                    g.DrawLine(pen, p0, p1);
                    g.DrawLine(pen, p1, p2);
                }
                return;
            }
            else
            {
		        // Rounds the span to whole pixel columns and samples one point per column, with
		        // the end column excluded.
		        int end = (int)Math.Round(this._end);
		        int start = (int)Math.Round(this._start);

                int nPts = end - start;
                PointF[] ptf = new PointF[nPts];
                int ip = 0;
                for (int x = start; x < end; x++)
                {
                    try
                    {
                        // Values far above or below the pane are pulled to one pixel beyond its
                        // edge, so off-pane parts of the curve run along the border outside the
                        // pane.
                        float y = (_a * x * x + _b * x + _c);

                        // Clip into pane so that horizontal drawLines draw cleanly

                        if (y < ValueAxis.PhysicalTop)
                            y = ValueAxis.PhysicalTop - 1;
                        if (y > ValueAxis.PhysicalBottom)
                            y = ValueAxis.PhysicalBottom + 1;

                        ptf[ip].Y = y;
                        ptf[ip].X = x;

                        ip++;
                    }
                    catch (OverflowException) { }
                }
                // Joins the sampled points into one connected polyline.
                using (Pen pen = di.CreatePen(Pen))
                    di.Graphics.DrawLines(pen, ptf);
            }
		    g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Fits the parabola in screen pixels and clears _ok first, so any early return or
        /// exception leaves the widget in fallback mode.
        /// </summary>
        private void CalcParabola()
        {
            _ok = false;

            try
            {
                // Work out actual maths on screen -so we only calc once each time
                // widget placement changes.
                PointF p0 = (PointF)GetPosition(_anchor[0]);
                PointF p1 = (PointF)GetPosition(_anchor[1]);
                PointF p2 = (PointF)GetPosition(_anchor[2]);

                float x0 = p0.X;
                float y0 = p0.Y;
                float x1 = p1.X;
                float y1 = p1.Y;
                float x2 = p2.X;
                float y2 = p2.Y;

                // Prevent divide by zero etc
                if (x0 == x1 || x0 == x2 || x1 == x2)
                    return;

                // Find the minimum and maximum x values for this parabolic arc
                if (_extendStart)
                    _start = TimeAxis.PhysicalLeft;
                else
                    _start = Math.Min(Math.Min(x0, x1), x2);
                // With no extension, the span runs from the leftmost anchor to the rightmost
                // anchor.
                if (_extendEnd)
                    _end = TimeAxis.PhysicalRight;
                else
                    _end = Math.Max(Math.Max(x0, x1), x2);

                // Solves the three-point system for the curve. For points (0,0), (1,1) and (2,4),
                // a = 3/2 − (−1)/(−2) = 1.
                _a = (y2 - y1) / ((x2 - x1) * (x2 - x0)) - (y0 - y1) / ((x0 - x1) * (x2 - x0));
                // With a known, b follows from the two points at x1 and x2; for the example, b =
                // (3 + 1·(1−4))/1 = 0.
                _b = (((y2 - y1) + _a * (x1 * x1 - x2 * x2)) / (x2 - x1));
                // c makes the curve pass through the first point; for the example, c = 0, which
                // gives y = x².
                _c = y0 - _a * x0 * x0 - _b * x0;

                this._ok = true;
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Keeps the curve's shape when pasting: the first point goes to the mouse, and every other
        /// point keeps its pixel offset from anchor 0.
        /// </summary>
        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
			Point[] copied_points = new Point[_anchor.Length];

			copied_points[0] = mouse; // update the moused dragged to this point.

			Point p1 = GetPosition(_anchor[0]);

			for (int i = 1 ; i < _anchor.Length ; i++)
			{
				Point p = GetPosition(_anchor[i]);

				int ix = p.X - p1.X;
				int iy = p.Y - p1.Y;

				copied_points[i] = new Point(mouse.X + ix, mouse.Y + iy);
			}
			return copied_points;
		}

        #endregion // Implementation of Widget

        #region Data
        /// <summary>
        /// The extend flags are the only settings this class persists besides the anchors.
        /// </summary>
        private bool        _extendStart;
        private bool        _extendEnd;

        /// <summary>
        /// Cached results of CalcParabola, in pixel coordinates; these are not serialized and are
        /// rebuilt on the next paint or hit test.
        /// </summary>
        [NonSerialized]
        private float       _a, _b, _c;
        [NonSerialized]
        private float       _start;
        [NonSerialized]
        private float       _end;
        [NonSerialized]
        private bool        _ok;
        /// <summary>
        /// Holds the three anchors, indexed the same way as the handles.
        /// </summary>
        private VirtualPoint[] _anchor = new VirtualPoint[3];
        #endregion // Data
    }
}
