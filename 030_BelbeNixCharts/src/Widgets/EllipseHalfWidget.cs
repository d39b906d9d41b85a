/*
 * Draws a half ellipse whose flat side lies on a baseline at the start point's value and whose
 * curve reaches the end point's value. _start gives one edge in time and the baseline, and _end
 * gives the other edge in time and the apex height. The full ellipse is centred on the baseline
 * midway between them, with width equal to their horizontal pixel distance and height twice their
 * vertical distance. Handles, hit testing and painting all derive this same geometry from the two
 * points.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Collections;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class EllipseHalfWidget : Widget,ISerializable
	{
		protected VirtualPoint _start;
		protected VirtualPoint _end;

		public EllipseHalfWidget()
			: base()
		{
		}

		protected EllipseHalfWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(EllipseHalfWidget));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(EllipseHalfWidget));
		}
		public override String Name
		{
			get { return "Half Ellipse"; }
		}

		/// <summary>
		/// Handle 0 is the start edge on the baseline, 1 the apex at the horizontal midpoint, and 2
		/// the end edge on the baseline.
		/// </summary>
		public override int Handles
		{
			get { return 3; }
		}

		#region Overriden Methods
		public override bool SnapHandleWithWidget(int handle)
		{
			return handle < 2;
		}
		public override int PrePlaceRequired
		{
			get { return 2; }
		}
		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] { _start, _end }; }
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new VirtualPoint(points[0], "Start");
			_end = new VirtualPoint(points[1], "End");
			return 2;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			_start.NudgeLeftRight(deltaX, this.TimeAxis);
			_start.NudgeUpDown(deltaY, this.ValueAxis);
			_end.NudgeLeftRight(deltaX, this.TimeAxis);
			_end.NudgeUpDown(deltaY, this.ValueAxis);
		}

		public override void SetAnchor()
		{
			_start.SetAnchor();
			_end.SetAnchor();
		}
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, this.TimeAxis);
			_start.MoveYFromAnchor(deltaY, this.ValueAxis);

			_end.MoveXFromAnchor(deltaX, this.TimeAxis);
			_end.MoveYFromAnchor(deltaY, this.ValueAxis);
		}
		/// <summary>
		/// Both edge handles move their own time and the shared baseline value _start.Y, so the
		/// flat side stays level, while the apex handle moves only _end.Y.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			if (handleIndex == 0)
				_start.MoveXFromAnchor(deltaX, this.TimeAxis);
			if (handleIndex == 2)
				_end.MoveXFromAnchor(deltaX, this.TimeAxis);
			if (handleIndex == 0 || handleIndex == 2)
				_start.MoveYFromAnchor(deltaY, this.ValueAxis);
			if (handleIndex == 1)
				_end.MoveYFromAnchor(deltaY, this.ValueAxis);

		}
		public override void MoveHandleTo(int handleIndex, DateTime date, double value)
		{
			if (handleIndex == 0)
				_start.X = date;
			if (handleIndex == 2)
				_end.X = date;
			if (handleIndex == 0 || handleIndex == 2)
				_start.Y = value;
			if (handleIndex == 1)
				_end.Y = value;
		}

		/// <summary>
		/// The apex has no stored time, so its X is the pixel midpoint: edges at 100 and 300 put
		/// handle 1 at 200.
		/// </summary>
		public override Point HandlePosition(int handleIndex)
		{
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);

			int x = 0;
			int y = 0;
			if (handleIndex == 0)
				x = start.X;
			if (handleIndex == 2)
				x = end.X;
			if (handleIndex == 1)
				x = (start.X + end.X) / 2;

			if (handleIndex == 0 || handleIndex == 2)
				y = start.Y;
			else
				y = end.Y;

			return new Point(x, y);
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			DateTime time = DateTime.MinValue;
			double value = double.NaN;

			// Handle 1 leaves the time at DateTime.MinValue because the apex has no time of its
			// own.
			if (handleIndex == 0)
				time = _start.X;
			if (handleIndex == 2)
				time = _end.X;
			if (handleIndex == 0 || handleIndex == 2)
				value = _start.Y;
			else
				value = _end.Y;

			return new DatePrice(time, value);
		}

		public override Cursor HandleCursor(int handle)
		{
			if (this.AlwaysSnap)
				return Cursors.SizeWE;
			if (handle == 1)
				return Cursors.SizeNS;
			return Cursors.SizeAll;
		}

		/// <summary>
		/// Rebuilds the ellipse that OnPaint draws: centre on the baseline, width |dx| and height
		/// 2|dy|.
		/// </summary>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			int x = (p1.X + p2.X) / 2;
			int y = p1.Y;
			int width = Math.Abs(p1.X - p2.X);
			int height = Math.Abs(p1.Y - p2.Y) * 2;
			/* dont hit outside arc boundries */
			if ((testPoint.Y - p1.Y) * (p2.Y - p1.Y) < 0)
				return false;
			// Only points on the apex side of the baseline, or on it, reach here. For example,
			// with baseline 100 and apex 60, a test Y of 120 gives 20 * -40 < 0 and was rejected.
			return Geometry.PointNearEllipse(new Point(x, y), width, height, testPoint, hitRadius);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			using (Pen pen = di.CreatePen(this.Pen))
			{
				Point p1 = GetPosition(_start);
				Point p2 = GetPosition(_end);
				// Mirrors the end's Y about the baseline so the rectangle bounds the whole ellipse
				// centred there; baseline 100 and apex 60 give a top of 60 and a bottom of 140.
				p1.Y = p1.Y * 2 - p2.Y;
				Rectangle r = Geometry.MakeRect(p1, p2);
				// Any exception from drawing is discarded, so painting this widget simply stops.
				try
				{
					// A flat arc is drawn as a line. Otherwise GDI+ angles run clockwise from the
					// positive x axis, so 180 to 360 draws the upper half (apex above the baseline
					// on screen) and 0 to 180 the lower half.
					if (p1.Y == p2.Y)
						g.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
					else
						if (p1.Y > p2.Y)
							g.DrawArc(pen, r, 180f, 180f);
						else
							g.DrawArc(pen, r, 0f, 180f);
				}
				catch { }
			}

			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// The copy starts at the mouse and keeps the original pixel offset between start and end.
		/// </summary>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] array = new Point[2];
			Point pos = GetPosition(_start);
			Point pos1 = GetPosition(_end);
			int xdiff = pos1.X - pos.X;
			int ydiff = pos1.Y - pos.Y;
			array[0] = mouse;
			Point point2 = new Point(mouse.X + xdiff, mouse.Y + ydiff);
			array[1] = point2;
			return array;

		}

		#endregion
	}
}
