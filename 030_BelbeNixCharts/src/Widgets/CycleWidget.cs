/*
 * Draws a time cycle marker: vertical lines at a start time and at a point a whole number of axis
 * ticks later, with a shaded orb band around that end whose half-width is a percentage of the
 * cycle length, and optionally a half-width band around the mid-cycle point. Only the start time,
 * the tick count and the orb percentage are stored. The end, orb edges and mid-cycle lines are
 * recomputed through the time axis whenever the widget is drawn, hit-tested or asked for handle
 * positions. _endLine and _orbLine are scratch points that SetAnchor repositions before a drag, so
 * handle moves can be measured back into _cycle and _orb. OnPaint draws within this pane only when
 * MultiPane is off, while OnPaintMultiPane draws the same shapes across every chart pane.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Collections;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class CycleWidget : Widget, ISerializable, IDeserializationCallback, IPropertyNoValueScale, IPropertyOpacity, IPropertyMultiPane, IPropertyTickType
	{
		/// <summary>
		/// The single time anchor; every other line is derived from it by adding ticks of TickType.
		/// </summary>
		private HorzVirtualPoint _start;
		/// <summary>
		/// Cycle length counted in TickType ticks, not pixels. When it is zero, handles 2 and 3 are
		/// redirected to handle 1.
		/// </summary>
		private int _cycle;
		/// <summary>
		/// Orb half-width as a percentage of _cycle, converted to whole ticks by truncation. For
		/// example, 60 ticks at 16.667 gives (int)10.0002 = 10.
		/// </summary>
		private double _orb;
		private bool _midCycle;
		private int _opacity;
		private bool _multiPane = false;
		private TimeDelta _tickType;

		/// <summary>
		/// Not serialized: recreated in OnDeserialization and placed from _start and _cycle by
		/// SetAnchor, so they carry meaningful positions only during a drag.
		/// </summary>
		[NonSerialized]
		private HorzVirtualPoint _endLine;
		[NonSerialized]
		private HorzVirtualPoint _orbLine;

		public CycleWidget()
			: base()
		{
		}

		/// <summary>
		/// Recreates the transient handle points, which are not serialized, so SetAnchor has
		/// objects to position before any drag.
		/// </summary>
		public virtual void OnDeserialization(object sender)
		{
			_endLine = new HorzVirtualPoint(DateTime.MinValue, "Handle");
			_orbLine = new HorzVirtualPoint(DateTime.MinValue, "Handle");
		}

		protected CycleWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(CycleWidget));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(CycleWidget));
		}
		#region Public Properties
		public override String Name
		{
			get { return "Cycle"; }
		}

		public Boolean MultiPane
		{
			get { return _multiPane; }
			set { _multiPane = value; }
		}
		public override int Handles
		{
			// Handle 0 is the start line, 1 the cycle end, and 2 and 3 the left and right orb
			// edges, as laid out in HandleVirtualPos.
			get { return 4; }
		}
        public override bool CanSnapToData
        {
            get { return false; }
        }
        public bool MidCycle
		{
			get { return _midCycle; }
			set { _midCycle = value; }
		}
		public int Opacity
		{
			get { return _opacity; }
			set { _opacity = value; }
		}
		public int Cycle
		{
			get { return _cycle; }
			set { _cycle = value; }
		}
		public double Orb
		{
			get { return _orb; }
			set { _orb = value; }
		}
		public TimeDelta TickType
		{
			get { return _tickType; }
			set { _tickType = value; }
		}
		#endregion
		public override String ToolTip(Point cursor)
		{
			// The orb is shown as its percentage with three decimals, not in ticks.
			return string.Format("{0}\r\nStart: {1}\r\nCycle Length: {2} {3}\r\nOrb: {4:N3}%", 
				Name,
				_start.X.ToString(TimeAxis.FormatString),
				_cycle,
				this.TickTypeString,
				_orb);
		}
		public override int PrePlaceRequired
		{
			get { return 2;}
		}
		public override VirtualPoint[] VirtualPoints
		{
			// Only the start is exposed; the end and orb positions follow from it and _cycle.
			get { return new VirtualPoint[] { _start }; }
		}
		/// <summary>
		/// The two pre-placed points give the start and the cycle length in ticks between them; the
		/// orb line is parked at DateTime.MinValue until SetAnchor moves it.
		/// </summary>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new HorzVirtualPoint(points[0], "Start");
			_cycle = this.TimeAxis.TicksBetween(points[0].DatePrice.X,points[1].DatePrice.X, this.TickType);
			_endLine = new HorzVirtualPoint(points[1], "Handle");
			_orbLine = new HorzVirtualPoint(DateTime.MinValue, "Handle");
			
			return 1;
		}

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // Moving the start alone shifts the whole widget, because every other line is an
            // offset from it.
            _start.NudgeLeftRight(deltaX, this.TimeAxis);
        }

        /// <summary>
        /// Places the end line and the right orb edge from current state before anchoring, so
        /// dragging handles 1 to 3 starts from where they are drawn. Example: start at tick 0,
        /// cycle 60 and orb 10% give orb 6, the end at tick 60 and the orb line at tick 66.
        /// </summary>
        public override void SetAnchor()
        {
            _start.SetAnchor();

            int orb = (int)(_cycle * _orb / 100.0);
            _endLine.X = this.TimeAxis.AddTicks(_start.X, _cycle, this.TickType);
            _orbLine.X = this.TimeAxis.AddTicks(_start.X, _cycle + orb, this.TickType);

            _endLine.SetAnchor();
            _orbLine.SetAnchor();
            
        }
        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            _start.MoveXFromAnchor(deltaX, this.TimeAxis);
        }
        /// <summary>
        /// Each handle drag is turned back into stored state: handle 1 recomputes _cycle, and
        /// handles 2 and 3 recompute _orb from the tick distance between the end and orb lines.
        /// </summary>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            int orbTicks = 0;
            // With a zero cycle the orb edges sit on the end line and no percentage can be
            // derived, so the orb handles move the end instead.
            if (_cycle == 0 && handleIndex > 1)
                handleIndex = 1;
            switch (handleIndex)
            {
                case 0:
                    this.MoveFromAnchor(deltaX, deltaY);
                    break;
                case 1:
                    _endLine.MoveXFromAnchor(deltaX, this.TimeAxis);
                    _cycle = this.TimeAxis.TicksBetween(_start.X, _endLine.X, this.TickType);
                    break;
                case 2:
                    // The orb line was anchored on the right edge, so dragging the left edge moves
                    // it by the mirrored amount. The absolute distance then yields the same orb
                    // from either side: with cycle 60, moving the line from 66 to 69 gives
                    // orbTicks 9 and _orb 15.
                    _orbLine.MoveXFromAnchor(-deltaX, this.TimeAxis);
                    orbTicks = Math.Abs(this.TimeAxis.TicksBetween(_endLine.X, _orbLine.X, this.TickType));
                    _orb = _cycle == 0 ? 0 : (orbTicks * 100.0 / _cycle);
                    break;
                case 3:
                    _orbLine.MoveXFromAnchor(deltaX, this.TimeAxis);
                    orbTicks = Math.Abs(this.TimeAxis.TicksBetween(_endLine.X, _orbLine.X, this.TickType));
                    _orb = _cycle == 0 ? 0 : (orbTicks * 100.0 / _cycle);
                    break;
                default:
                    throw new ApplicationException("Invalid handle index");
            }
        }

        /// <summary>
        /// Handle dates are stored directly. Handles 2 and 3 both set the orb line and use the
        /// absolute tick distance to _endLine, which holds the end as placed by PlaceOnPane or
        /// SetAnchor.
        /// </summary>
        public override void MoveHandleTo(int handle, System.DateTime date, double value)
        {
            int orbTicks;
            if (_cycle == 0 && handle > 1)
                handle = 1;
            switch (handle)
            {
                case 0:
                    _start.X = date;
                    break;
                case 1:
                    _endLine.X = date;
                    _cycle = this.TimeAxis.TicksBetween(_start.X, _endLine.X, this.TickType);
                    break;
                case 2:
                    _orbLine.X = date;
                    orbTicks = Math.Abs(this.TimeAxis.TicksBetween(_endLine.X, _orbLine.X, this.TickType));
                    _orb = _cycle == 0 ? 0 : (orbTicks * 100.0 / _cycle);
                    break;
                case 3:
                    _orbLine.X = date;
                    orbTicks = Math.Abs(this.TimeAxis.TicksBetween(_endLine.X, _orbLine.X, this.TickType));
                    _orb = _cycle == 0 ? 0 : (orbTicks * 100.0 / _cycle);
                    break;
                default:
                    throw new ApplicationException("Invalid handle index");
            }
        }

		/// <summary>
		/// Positions are computed from _start, _cycle and _orb rather than read from the scratch
		/// lines. The price is NaN because the widget has no vertical position.
		/// </summary>
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			int orb = (int)(_cycle * _orb / 100.0);
			switch (handleIndex)
			{
				case 0:
					return new DatePrice(_start.X, double.NaN);
				case 1:
					return new DatePrice(this.TimeAxis.AddTicks(_start.X, _cycle, this.TickType), double.NaN);
				case 2:
					return new DatePrice(this.TimeAxis.AddTicks(_start.X, _cycle-orb, this.TickType), double.NaN);
				case 3:
					return new DatePrice(this.TimeAxis.AddTicks(_start.X, _cycle + orb, this.TickType), double.NaN);
				default:
					throw new ApplicationException("Invalid handle index");
			}
		}
        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }
		/// <summary>
		/// A hit is the start line within hitRadius pixels, or anywhere across the orb band widened
		/// by hitRadius, which includes the end line inside it. With MidCycle set, the half band is
		/// tested the same way.
		/// </summary>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{

			int start = this.TimeAxis.TransformTime(_start.X);

			if (Math.Abs(testPoint.X - start) <= hitRadius)
				return true;

			int orb = (int)(_cycle * _orb / 100.0);
			DateTime leftTime = this.TimeAxis.AddTicks(_start.X, _cycle - orb, this.TickType);
			DateTime rightTime = this.TimeAxis.AddTicks(_start.X, _cycle + orb, this.TickType);
			int left = this.TimeAxis.TransformTime(leftTime);
			int right = this.TimeAxis.TransformTime(rightTime);

			// Min and Max keep the test correct whichever edge lies further left; with orb 0 the
			// band shrinks to the end line plus the radius.
			if (testPoint.X > Math.Min(left, right) - hitRadius && testPoint.X < Math.Max(left, right) + hitRadius)
				return true;
			if (_midCycle)
			{
				// The half band's half-width is half the orb percentage of the whole cycle,
				// truncated after the double product. For example, cycle 61 at 10% gives (int)3.05
				// = 3 ticks around the midpoint 61 / 2 = 30.
				int orb2 = (int)(_cycle * _orb / 200.0);
				DateTime left2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 - orb2, this.TickType);
				DateTime right2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 + orb2, this.TickType);
				int left2 = this.TimeAxis.TransformTime(left2Time);
				int right2 = this.TimeAxis.TransformTime(right2Time);
				if (testPoint.X > Math.Min(left2, right2) - hitRadius && testPoint.X < Math.Max(left2, right2) + hitRadius)
					return true;
			}

			return false;
		}
		protected override void OnPaint(DrawInfo di)
		{
			// In multi-pane mode this per-pane paint draws nothing.
			if (_multiPane) return;

			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			int orb = (int)(_cycle * _orb / 100.0);
			DateTime endTime = this.TimeAxis.AddTicks(_start.X, _cycle, this.TickType);
			DateTime leftTime = this.TimeAxis.AddTicks(_start.X, _cycle - orb, this.TickType);
			DateTime rightTime = this.TimeAxis.AddTicks(_start.X, _cycle + orb, this.TickType);

			int orb2 = (int)(_cycle * _orb / 200.0);
			DateTime halfTime = this.TimeAxis.AddTicks(_start.X, _cycle / 2, this.TickType);
			DateTime left2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 - orb2, this.TickType);
			DateTime right2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 + orb2, this.TickType);

			int start = this.TimeAxis.TransformTime(_start.X);
			int end = this.TimeAxis.TransformTime(endTime);
			int left = this.TimeAxis.TransformTime(leftTime);
			int right = this.TimeAxis.TransformTime(rightTime);
			int half = this.TimeAxis.TransformTime(halfTime);
			int left2 = this.TimeAxis.TransformTime(left2Time);
			int right2 = this.TimeAxis.TransformTime(right2Time);

			// The fill uses the pen colour with Opacity as alpha, and Color.FromArgb throws for
			// alpha outside 0 to 255.
			using (Pen pane = di.CreatePen(this.Pen))
			using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pane.Color)))
			{

				Rectangle orbRect = Geometry.MakeRect(left, this.ValueAxis.PhysicalTop, right, this.ValueAxis.PhysicalBottom);
				Rectangle orb2Rect = Geometry.MakeRect(left2, this.ValueAxis.PhysicalTop, right2, this.ValueAxis.PhysicalBottom);
				
				// The band is filled before the lines are drawn, so the edge lines stay on top of
				// the shading.
				g.FillRectangle(brush, orbRect);

				DrawLine(g, pane, start);
				DrawLine(g, pane, end);
				DrawLine(g, pane, left);
				DrawLine(g, pane, right);

				if (_midCycle)
				{
					g.FillRectangle(brush, orb2Rect);

					DrawLine(g, pane, half);
					DrawLine(g, pane, left2);
					DrawLine(g, pane, right2);
				}
			}

			// Smoothing is reset so the shared Graphics is not left antialiased.
			g.SmoothingMode = SmoothingMode.None;
		}
		/// <summary>
		/// Uses the same tick geometry as OnPaint, but each band is filled over the draw area of
		/// every pane of the chart, not just this widget's value axis range.
		/// </summary>
		public void OnPaintMultiPane(DrawInfo di)
		{
			int orb = (int)((double)_cycle * _orb/100d);
			DateTime endTime = this.TimeAxis.AddTicks(_start.X, _cycle, this.TickType);
			DateTime leftTime = this.TimeAxis.AddTicks(_start.X, _cycle - orb, this.TickType);
			DateTime rightTime = this.TimeAxis.AddTicks(_start.X, _cycle + orb, this.TickType);

			int orb2 = (int)((double)_cycle * _orb /200d);
			DateTime halfTime = this.TimeAxis.AddTicks(_start.X, _cycle / 2, this.TickType);
			DateTime left2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 - orb2, this.TickType);
			DateTime right2Time = this.TimeAxis.AddTicks(_start.X, _cycle / 2 + orb2, this.TickType);

			int start = this.TimeAxis.TransformTime(_start.X);
			int end = this.TimeAxis.TransformTime(endTime);
			int left = this.TimeAxis.TransformTime(leftTime);
			int right = this.TimeAxis.TransformTime(rightTime);
			int half = this.TimeAxis.TransformTime(halfTime);
			int left2 = this.TimeAxis.TransformTime(left2Time);
			int right2 = this.TimeAxis.TransformTime(right2Time);

			using (Pen pen = di.CreatePen(this.Pen))
			using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color)))
			{
				// Irrespective of the Opacity, if required to display the cycle over all plots (panes) it has to be drawn in each one
				DrawMultiPaneFilledRect(di, left, right, brush);

				// draw vertical lines
				DrawMultiPaneVertLine(di, start, pen);
				DrawMultiPaneVertLine(di, end, pen);
				DrawMultiPaneVertLine(di, left, pen);
				DrawMultiPaneVertLine(di, right, pen);

				if (_midCycle)
				{
					DrawMultiPaneFilledRect(di, left2, right2, brush);

					DrawMultiPaneVertLine(di, half, pen);
					DrawMultiPaneVertLine(di, left2, pen);
					DrawMultiPaneVertLine(di, right2, pen);
				}

			}

		}

        private void DrawLine(Graphics g, Pen pen, int x)
        {
            g.DrawLine(pen, x, ValueAxis.PhysicalTop, x, ValueAxis.PhysicalBottom);
        }

		/// <summary>
		/// Fills the x range to the full draw-area height of each pane, one rectangle per pane.
		/// </summary>
		private void DrawMultiPaneFilledRect(DrawInfo di, int x1, int x2, Brush brush)
		{
			foreach (ChartPane plot in this.Pane.Chart.ChartPanes)
			{
				Rectangle rect = Geometry.MakeRect(x1, plot.DrawArea.Top, x2, plot.DrawArea.Bottom);
				di.Graphics.FillRectangle(brush, rect);
			}
		}

		/// <summary>
		/// The factory values are orb 16.667 percent, mid cycle on, transparency 32 and multi-pane
		/// off; other settings come from the base widget.
		/// </summary>
		public override object GetFactoryDefaultSetting(Setting setting)
		{
			switch (setting)
			{
				case Setting.Orb:
					return 16.667;
				case Setting.MidCycle:
					return true;
				case Setting.Transparency:
					return 32;
				case Setting.MultiPane:
					return false;
				default:
					return base.GetFactoryDefaultSetting(setting);
			}
		}
		/// <summary>
		/// Only orb and mid cycle are read from the stored defaults here, falling back to the
		/// factory values above.
		/// </summary>
		protected override void LoadDefaults()
		{
			base.LoadDefaults();

			this._orb = (double)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.Orb, typeof(double), GetFactoryDefaultSetting(Setting.Orb));
			this._midCycle = (bool)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.MidCycle, typeof(bool), GetFactoryDefaultSetting(Setting.MidCycle));
		}

		/// <summary>
		/// Copies keep the cycle length in pixels. The end is found by adding _cycle ticks to the
		/// start, and the returned points at the mouse X and that many pixels to the right become
		/// the pre-place points from which PlaceOnPane measures the new cycle. Y is 0 because only
		/// time matters.
		/// </summary>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] pointsArray = new Point[2];

			VirtualPoint EndLine = new VirtualPoint(this.TimeAxis.AddTicks(_start.X, _cycle, this.TickType), _start.Y, "End");

			//Get the difference between the end line and the start line ,i.e End-Start = Cycle Length
			int CycleLength = GetPosition(EndLine).X - GetPosition(_start).X;

			pointsArray[0] = new Point(mouse.X, 0);
			pointsArray[1] = new Point(mouse.X + CycleLength, 0);

			return pointsArray;
		}
	}
}
