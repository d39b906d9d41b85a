/*
 * Draws an ellipse inscribed in the rectangle spanned by two points, filled with a translucent
 * copy of the pen colour when Opacity is above zero. HitTest rebuilds the same centre and axes
 * from the two screen positions, so hits match what OnPaint draws.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{

	[Serializable]
	public class EllipseWidget : RectangleWidget, ISerializable
	{

		#region Constructors

		public EllipseWidget()
		{
		}

		protected EllipseWidget(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(EllipseWidget));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(EllipseWidget));
		}

		#endregion

		#region Widget Members

		public override string Name
		{
			get
			{
				return "Ellipse";
			}
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);

			int x = (start.X + end.X) / 2;
			int y = (start.Y + end.Y) / 2;
			int width = Math.Abs(start.X - end.X);
			int height = Math.Abs(start.Y - end.Y);

			// The interior counts as a hit only when the ellipse is filled and the caller uses the
			// default hit radius; otherwise only points within hitRadius of the outline hit.
			if (Opacity > 0 && hitRadius == DefaultHitRadius &&
				Geometry.PointInEllipse(new Point(x, y), width, height, testPoint))
				return true;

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

				Rectangle ellipse = Geometry.MakeRect(start, end);
				if (Opacity > 0)
				{
					// Opacity becomes the fill's alpha channel, so 0 is fully transparent and 255
					// opaque.
					using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color)))
						g.FillEllipse(brush, ellipse);
				}

				g.DrawEllipse(pen, ellipse);
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		#endregion

	}

}
