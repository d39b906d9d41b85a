/*
 * Draws and hit-tests one quarter of an ellipse centred at (start.X, end.Y), so start and end sit
 * at the two ends of a quadrant arc. HitTest and OnPaint each rebuild this geometry from the two
 * screen positions on every call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{

	[Serializable]
	public class EllipseQuarterWidget : BasicLineWidget, ISerializable
	{

		#region Constructors

		public EllipseQuarterWidget()
		{
		}

		protected EllipseQuarterWidget(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(EllipseQuarterWidget));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(EllipseQuarterWidget));
		}

		#endregion

		#region Widget Members

		public override string Name
		{
			get
			{
				return "Ellipse Quarter";
			}
		}

		public override int Handles
		{
			get
			{
				return 2;
			}
		}

		public override bool SnapHandleWithWidget(int handle)
		{
			return true;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);

			int x = start.X;
			int y = end.Y;
			// Widths are doubled because start and end are each half an axis from the centre; e.g.
			// start (100,50), end (160,90) gives centre (100,90), width 120, height 80.
			int width = Math.Abs(start.X - end.X) * 2;
			int height = Math.Abs(start.Y - end.Y) * 2;

			// Only the quadrant holding the arc is kept: in the example, a test point with Y
			// greater than 90 or X less than 100 fails here.
			if ((testPoint.Y - end.Y) * (start.Y - end.Y) < 0) return false;
			if ((testPoint.X - start.X) * (end.X - start.X) < 0) return false;

			return Geometry.PointNearEllipse(new Point(x, y), width, height,
				testPoint, hitRadius);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = di.CreatePen(Pen))
			{
				Point start = GetPosition(_start);
				Point end = GetPosition(_end);

				// The corners mirror end.X about start.X and start.Y about end.Y, giving the same
				// ellipse HitTest uses.
				Rectangle ellipse = Geometry.MakeRect(end.X, start.Y,
					2 * start.X - end.X, 2 * end.Y - start.Y);

				try
				{
					// Equal X or Y would give a zero-height or zero-width ellipse, so a straight
					// segment is drawn instead.
					if (start.Y == end.Y || start.X == end.X)
						g.DrawLine(pen, start.X, start.Y, end.X, end.Y);
					else if (start.X > end.X)
					{
						// Each branch picks the 90° sweep, clockwise from the positive X axis in
						// screen space, whose ends are start and end; e.g. start right of and
						// below end runs from the bottom point (90°) to the left point (180°).
						if (start.Y > end.Y)
							g.DrawArc(pen, ellipse, 90F, 90F);
						else
							g.DrawArc(pen, ellipse, 180F, 90F);
					}
					else
					{
						if (start.Y > end.Y)
							g.DrawArc(pen, ellipse, 0F, 90F);
						else
							g.DrawArc(pen, ellipse, 270F, 90F);
					}
				}
				catch { }
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		#endregion

	}

}
