/*
 * Draws one candle that sums up every data row between two chosen times: the open of the first
 * row, the highest high, the lowest low and the close of the last row. The two saved points _p0
 * and _p1 may be in either time order. CheckOrder points _start and _end at the earlier and later
 * point, and it must run after any time change and after deserialization because those references
 * are not saved. Time changes call InvalidateCalculations. PrepareData runs at the start of
 * painting and hit testing, and it recomputes the row range and the four prices only while Dirty
 * is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class CompoundCandleWidget : DataAwareWidget, ISerializable, IPropertyOpacity
	{
		/// <summary>
		/// The two user-placed points; only their times are used, because every price comes from
		/// the data.
		/// </summary>
		protected HorzVirtualPoint _p0;
		protected HorzVirtualPoint _p1;
		private int _opacity;

		/// <summary>
		/// References to whichever of _p0 and _p1 is earlier and later, so writing through them
		/// moves that point itself.
		/// </summary>
		[NonSerialized] protected HorzVirtualPoint _start;
		[NonSerialized] protected HorzVirtualPoint _end;
		/// <summary>
		/// Row range over which the candle is built; the loop in OnUpdateHandlePositions stops
		/// before _endIndex.
		/// </summary>
		[NonSerialized] protected int _startIndex;
		[NonSerialized] protected int _endIndex;
        /// <summary>
        /// Cached prices set by OnUpdateHandlePositions; they keep their previous values when the
        /// range holds no high value.
        /// </summary>
        [NonSerialized] private double _open;
        [NonSerialized] private double _high;
        [NonSerialized] private double _low;
        [NonSerialized] private double _close;

		public CompoundCandleWidget()
		{
		}

		protected CompoundCandleWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(CompoundCandleWidget));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(CompoundCandleWidget));
		}

		public override void OnDeserialization(object sender)
		{
			// _start and _end are not serialized, so they are null until they are rebuilt here,
			// before the base step runs.
			CheckOrder();
			base.OnDeserialization(sender);
		}

		public override string Name
		{
			get { return "Compound Candle"; }
		}
        
		public override int Handles
		{
			// Handles 0 and 1 sit on _p0 and handles 2 and 3 on _p1, each pair at the open and at
			// the close price.
			get { return 4; }
		}
        
		public DateTime StartTime
		{
			get { return _start.X; }
			set
			{
				// Sets whichever point is currently earlier; if it now lies after the other point,
				// CheckOrder swaps the two roles.
				_start.X = value;
				CheckOrder();
				InvalidateCalculations();
			}
		}

		public DateTime EndTime
		{
			get { return _end.X; }
			set
			{
				_end.X = value;
				CheckOrder();
				InvalidateCalculations();
			}
		}

		public int Opacity
		{
			get { return _opacity; }
			set { _opacity = value; }
		}

		public override string ToolTip(Point cursor)
		{
			return string.Format("Compound Candle\r\nOpen: {0}\r\nHigh: {1}\r\nLow: {2}\r\nClose: {3}",
			                     _open.ToString(ValueAxis.FormatString),
			                     _high.ToString(ValueAxis.FormatString),
			                     _low.ToString(ValueAxis.FormatString),
			                     _close.ToString(ValueAxis.FormatString));
		}

		public override int PrePlaceRequired
		{
			get { return 2; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_p0, _p1}; }
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			// Both points are placed before this call and no further clicks are needed, so it
			// returns 1.
			_p0 = new HorzVirtualPoint(points[0], "Start");
			_p1 = new HorzVirtualPoint(points[1], "End");
			CheckOrder();
			InvalidateCalculations();
			return 1; //Finished
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			// Only horizontal movement matters; vertical movement is ignored because prices come
			// from the data.
			if (deltaX != 0)
			{
				_p0.NudgeLeftRight(deltaX, TimeAxis);
				_p1.NudgeLeftRight(deltaX, TimeAxis);
				InvalidateCalculations();
			}
		}

		public override void SetAnchor()
		{
			_p0.SetAnchor();
			_p1.SetAnchor();
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_p0.MoveXFromAnchor(deltaX, TimeAxis);
			_p1.MoveXFromAnchor(deltaX, TimeAxis);
			InvalidateCalculations();
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Handles 0–1 drag _p0 and 2–3 drag _p1; CheckOrder lets a handle be dragged past the
			// other point.
			if (handleIndex <= 1)
				_p0.MoveXFromAnchor(deltaX, TimeAxis);
			else
				_p1.MoveXFromAnchor(deltaX, TimeAxis);
			CheckOrder();
			InvalidateCalculations();
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			VirtualPoint p = (handle <= 1 ? _p0 : _p1);
			if (date != p.X)
			{
				p.X = date;
				CheckOrder();
				InvalidateCalculations();
			}
		}

		public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeWE;
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Even handles sit at the open price and odd handles at the close, e.g. handle 3 is at
			// _p1's time and the close.
			return new DatePrice(handleIndex <= 1 ? _p0.X : _p1.X,
			                     (handleIndex % 2 == 0) ? _open : _close);
		}

		protected void CheckIndices()
		{
			// The start search includes a row exactly at the start time; the end search gives the
			// exclusive bound for the loop.
			_startIndex = DataSet.FindTime(StartTime, FindMode.AtOrAfter);
			_endIndex = DataSet.FindTime(EndTime, FindMode.After);
		}

		public void PrepareData()
		{
			// Indices must be found before the prices that read them; clearing Dirty lets repeated
			// paints reuse the cached prices.
			if (Dirty)
			{
				CheckIndices();
				OnUpdateHandlePositions();
				Dirty = false;
			}
		}

		private void CheckOrder()
		{
			_start = _p0.X < _p1.X ? _p0 : _p1;
			_end = _p0.X < _p1.X ? _p1 : _p0;
		}

        public void OnUpdateHandlePositions()
        {
            object hi = null;
            object lo = null;
            object open = null;
            object close = null;
            DataSet d = DataSet;
            int dataCol = DataColumn;
            int oCol = dataCol, hiCol = dataCol, lowCol = dataCol, cCol = dataCol;
            // Separate open, high, low and close columns are read only for an interval data set
            // shown on its Close column. Otherwise all four come from the one column, so values 5,
            // 7, 6 give open 5, high 7, low 5 and close 6.
            if (d is IntervalDataSet && dataCol == IntervalCol.Close)
            {
                oCol = IntervalCol.Open;
                hiCol = IntervalCol.High;
                lowCol = IntervalCol.Low;
                cCol = IntervalCol.Close;
            }
            for (var i = _startIndex; i < _endIndex; i++)
            {
                object o = d[i, oCol];
                object hValue = d[i, hiCol];
                object lValue = d[i, lowCol];
                object c = d[i, cCol];
                if (hValue != null)
                    if (hi == null || (double) hi < (double) hValue)
                        hi = hValue;
                if (lValue != null)
                    if (lo == null || (double) lo > (double) lValue)
                        lo = lValue;
                // open keeps the first non-null open in the range, and close keeps the last
                // non-null close.
                if (open == null)
                    open = o;
                if (c != null)
                    close = c;
            }
            // When no row had a high value, the cached prices are left unchanged.
            if (hi != null)
            {
                _open = (double) open;
                _high = (double) hi;
                _low = (double) lo;
                _close = (double) close;
            }
        }

		public override void CheckHandleOrder()
		{
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			PrepareData();
			int startX = TimeAxis.TransformTime(_start.X);
			int endX = TimeAxis.TransformTime(_end.X);
			int centreX = (startX + endX) / 2;

			int openY = ValueAxis.TransformValue(_open);
			int highY = ValueAxis.TransformValue(_high);
			int lowY = ValueAxis.TransformValue(_low);
			int closeY = ValueAxis.TransformValue(_close);

			// aboveBar and belowBar are the body edges at the higher and lower price, so the wicks
			// run from the high down to the body and from the low up to it.
			int aboveBar = (_open > _close) ? openY : closeY;
			int belowBar = (_open > _close) ? closeY : openY;

			// vertical lines
			if (Geometry.PointNearVLine(centreX, highY, aboveBar, testPoint, hitRadius))
				return true;
			if (Geometry.PointNearVLine(centreX, lowY, belowBar, testPoint, hitRadius))
				return true;

			// A filled body (a falling candle with nonzero opacity) is a hit anywhere inside, but
			// only at the default hit radius; otherwise only the outline edges are tested.
			if (_open > _close && Opacity > 0 && hitRadius == DefaultHitRadius)
			{
				Rectangle r = Geometry.MakeRect(startX, openY, endX, closeY);
				r.Inflate(hitRadius, hitRadius);
				return r.Contains(testPoint);
			}
			// verical line at start
			if (Geometry.PointNearVLine(startX, openY, closeY, testPoint, hitRadius))
				return true;
			// vertical line at end
			if (Geometry.PointNearVLine(endX, openY, closeY, testPoint, hitRadius))
				return true;
			// top horizontal line
			if (Geometry.PointNearHLine(startX, endX, openY, testPoint, hitRadius))
				return true;
			// bottom horizontal line
			if (Geometry.PointNearHLine(startX, endX, closeY, testPoint, hitRadius))
				return true;
			return false;
		}

		protected override void OnPaint(DrawInfo di)
		{
			PrepareData();
			Graphics g = di.Graphics;
			int startX = TimeAxis.TransformTime(_start.X);
			int endX = TimeAxis.TransformTime(_end.X);
			int centreX = (startX + endX) / 2;

			int openY = ValueAxis.TransformValue(_open);
			int highY = ValueAxis.TransformValue(_high);
			int lowY = ValueAxis.TransformValue(_low);
			int closeY = ValueAxis.TransformValue(_close);

			int aboveBar = (_open > _close) ? openY : closeY;
			int belowBar = (_open > _close) ? closeY : openY;

			using (Pen pen = di.CreatePen(Pen))
			using (Brush brush = new SolidBrush(Color.FromArgb(_opacity, pen.Color)))
			{
				// Square caps extend each line end by half the pen width, so the lines close up at
				// their ends.
				pen.StartCap = LineCap.Square;
				pen.EndCap = LineCap.Square;

				// vertical line going down from the high
				g.DrawLine(pen, centreX, highY, centreX, aboveBar);
				// vertical line going up from the low
				g.DrawLine(pen, centreX, lowY, centreX, belowBar);
				Rectangle r = Geometry.MakeRect(startX, openY, endX, closeY);
				// Only a falling candle (open above close) is filled, which matches the hit test.
				if (_open > _close)
				{
					g.FillRectangle(brush, r);
				}
				g.DrawRectangle(pen, r);
			}
		}
		
    public override object GetFactoryDefaultSetting(Setting setting)
    {
      switch(setting)
      {
        case Setting.Opacity:
          // An alpha of 64 out of 255 gives a mostly transparent body fill.
          return 64;
        default:
          return base.GetFactoryDefaultSetting(setting);
      }
    }    
    
    /// <summary>
    /// Places the first point at the mouse and keeps the screen offset between the two points; e.g.
    /// points at (100, 50) and (160, 80) pasted at (10, 10) give (10, 10) and (70, 40).
    /// </summary>
    public override Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
    {

      Point[] pts = new Point[2];
      Point relativePoint0 = this.GetPosition(_p0);
      Point relativePoint1 = this.GetPosition(_p1);

      int chnageInX = relativePoint1.X - relativePoint0.X;
      int chnageInY = relativePoint1.Y - relativePoint0.Y;

      pts[0] = mouse;

      Point point2 = new System.Drawing.Point(mouse.X + chnageInX, mouse.Y + chnageInY);
      pts[1] = point2;

      return pts;
    }

	} // class CompoundCandleWidget
} // namespace BelbeNix.Charts.Widgets
