/*
 * Draws an ellipse whose major axis runs from start to end, with the minor axis set by _ratio
 * (major over minor), optionally filled with a translucent pen colour. OnPaint and HitTest share
 * one frame: centre at the midpoint, rotated to the start-end angle, length equal to the start-end
 * distance and width equal to that over the ratio. Handles 0 and 1 move the axis ends; handles 2
 * and 3 sit at the minor-axis ends and, when dragged, change only the ratio, working from screen
 * positions captured by SetAnchor. A serialized version number lets old streams that stored the
 * inverse ratio be converted on load.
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
	public class FischersEllipseWidget : Widget, ISerializable, IPropertyOpacity
	{

		#region Fields

		// major / minor axes ratio
		float _ratio;
		
		int _opacity;

		VirtualPoint _start, _end;

		/// <summary>
		/// Screen positions of handles 2 and 3 at SetAnchor time; MoveHandleFromAnchor offsets
		/// these by the drag delta.
		/// </summary>
		[NonSerialized] Point anchor2, anchor3;

		#endregion

		#region Constructors

		public FischersEllipseWidget()
		{
		}

		protected FischersEllipseWidget(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
			int version = Serialization.GetVersion(info, typeof(FischersEllipseWidget));

			Serialization.DeSerialize(this, info, context, typeof(FischersEllipseWidget));

			// Version 0 stored minor over major, so it is inverted; e.g. 0.25 becomes 4, and 0
			// becomes 10000 rather than dividing by zero.
			if (version == 0)
				_ratio = _ratio == 0 ? 10000 : 1 / _ratio;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Written as version 1 so the deserializing constructor skips the inversion.
			Serialization.SetVersion(info, 1, typeof(FischersEllipseWidget));
			Serialization.Serialize(this, info, context, typeof(FischersEllipseWidget));
		}

		#endregion

		#region Widget Members

		public static float[] PhiRatios = new float[] {1, 1.618f, 2.618f, 4.236f, 6.854f,
			11.09f, 17.944f, 29.034f};

		public override string Name
		{
			get
			{
				return "Fischer's Ellipse";
			}
		}

		public override int Handles
		{
			get
			{
				return 4;
			}
		}

		public float Ratio
		{
			get
			{
				return _ratio;
			}
			set
			{
				// Zero or negative ratios are refused; OnPaint, HitTest and HandlePosition divide
				// by this value.
				if (value <= 0)
					throw new ArgumentException("Ratio must be greater than zero.");
				_ratio = value;
			}
		}

		public int Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				_opacity = value;
			}
		}

		#region Virtual Points

		public override int PrePlaceRequired
		{
			get
			{
				return 2;
			}
		}

		public override VirtualPoint[] VirtualPoints
		{
			get
			{
				return new VirtualPoint[] { _start, _end };
			}
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new VirtualPoint(points[0], "Start");
			_end = new VirtualPoint(points[1], "End");

			return 1;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			_start.NudgeLeftRight(deltaX, TimeAxis);
			_start.NudgeUpDown(deltaY, ValueAxis);
			_end.NudgeLeftRight(deltaX, TimeAxis);
			_end.NudgeUpDown(deltaY, ValueAxis);
		}

		public override void SetAnchor()
		{
			_start.SetAnchor();
			_end.SetAnchor();
			anchor2 = HandlePosition(2);
			anchor3 = HandlePosition(3);
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			switch (handleIndex)
			{
				case 0:	// start
					_start.MoveXFromAnchor(deltaX, TimeAxis);
					_start.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				case 1:	// end
					_end.MoveXFromAnchor(deltaX, TimeAxis);
					_end.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				case 2:	// anchor 1
				case 3:	// anchor 2
					// For handles 2 and 3 the ratio is half the start-end distance over the
					// dragged point's distance from that line; e.g. a 200 px axis (w = 100) and a
					// point 25 px away give 4.
					Point p = handleIndex == 2 ? anchor2 : anchor3;
					Point dragPos = new Point(p.X + deltaX, p.Y + deltaY);
					Point start = GetPosition(_start);
					Point end = GetPosition(_end);
					double w = Geometry.Distance(start, end) / 2.0;
					double h = Geometry.DistancePointFromLine(start, end, dragPos);
					// A point on the line gives 10000, a near-flat ellipse, instead of dividing by
					// zero.
					if (h > 0)
						_ratio = (float) (w / h);
					else
						_ratio = 10000;
					break;
			}
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Only the two axis ends take a date and price; handles 2 and 3 are ignored here.
			switch (handle)
			{
				case 0:	// start
					_start.X = date;
					_start.Y = value;
					break;
				case 1:	// end
					_end.X = date;
					_end.Y = value;
					break;
			}
		}

		public override Point HandlePosition(int handleIndex)
		{
			if (handleIndex < 2)
				return base.HandlePosition(handleIndex);

			if (handleIndex == 1)	// end
				return GetPosition(_end);

			// Handles 2 and 3 lie on opposite sides of the axis.
			float sign = handleIndex == 2 ? -1 : 1;

			Point start = GetPosition(_start);
			Point end = GetPosition(_end);
			PointF center = new PointF((start.X + end.X) / 2F, (start.Y + end.Y) / 2F);
			// Turns the start-to-centre vector a quarter turn and divides it by the ratio, landing
			// half the minor axis from the centre; e.g. start (0,0), end (200,0), ratio 4 gives
			// (100,-25) for handle 3 and (100,25) for handle 2.
			float y = center.Y - (center.X - start.X) * sign / _ratio;
			return new Point((int) (center.X + (center.Y - start.Y) * sign / _ratio),
				(int) y);
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			if (handleIndex == 0)    // start
				return _start.DatePrice;
			if (handleIndex == 1)    // end
				return _end.DatePrice;

			Point point = HandlePosition(handleIndex);
			// Minor-axis handles have no stored point, so their screen position is converted back
			// to a date and price.
			DateTime time = TimeAxis.TransformPosition(point.X);
			double price = ValueAxis.TransformValue(point.Y);
			return new DatePrice(time, price);
		}

		public override Cursor HandleCursor(int handle)
		{
			// swap compares whether start is later and whether its value is higher; the axis-end
			// handles and the minor-axis handles always get opposite diagonal cursors.
			bool swap = !((_start.X > _end.X) == (_start.Y > _end.Y));

			if (handle < 2)
			{
				if (!swap)
					return Cursors.SizeNESW;
				else
					return Cursors.SizeNWSE;
			}
			else
			{
				if (swap)
					return Cursors.SizeNESW;
				else
					return Cursors.SizeNWSE;
			}
		}

		#endregion

		public override void PaintHandles(DrawInfo di)
		{
			Graphics g = di.Graphics;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);
			using (Pen pen = di.CreateHandlePen())
				g.DrawLine(pen, start, end);
			g.SmoothingMode = SmoothingMode.None;

			base.PaintHandles(di);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = di.CreatePen(Pen))
			{
				Point start = GetPosition(_start);
				Point end = GetPosition(_end);
				PointF center = new PointF((start.X + end.X) / 2F, (start.Y + end.Y) / 2F);
				float dist = (float) Geometry.Distance(start, end);
				// Minor-axis length; e.g. a 200 px axis with ratio 4.236 gives about 47 px.
				float width = dist / _ratio;

				int vert = end.X - start.X;
				float angle = (float) (Math.Atan2(end.Y - start.Y, vert) * 180.0 / Math.PI);

				// The original transform is saved and restored so the rotation doesn't carry into
				// later painting.
				Matrix orig = g.Transform.Clone();
				g.TranslateTransform(center.X, center.Y);
				g.RotateTransform(angle);
				if (Opacity > 0)
				{
					using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color)))
						g.FillEllipse(brush, -dist / 2, -width / 2, dist, width);
				}
				// Drawn around the origin of the rotated frame, with dist along the start-end
				// direction.
				g.DrawEllipse(pen, -dist / 2, -width / 2, dist, width);
				g.Transform = orig;
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point start = GetPosition(_start);
			Point end = GetPosition(_end);

			PointF center = new PointF((start.X + end.X) / 2F, (start.Y + end.Y) / 2F);
			float dist = (float) Geometry.Distance(start, end);
			float width = dist / _ratio;

			int vert = end.X - start.X;
			float angle = (float) (Math.Atan2(end.Y - start.Y, vert) * 180.0 / Math.PI);

			// Maps the test point into the ellipse's own frame by undoing the move to the centre
			// and the rotation, so the axis-aligned tests at the origin apply.
			Matrix m = new Matrix();
			m.Rotate(-angle);
			m.Translate(-center.X, -center.Y);
			Point[] hitPoints = new Point[] { testPoint };
			m.TransformPoints(hitPoints);

			// Interior hits count only for a filled ellipse at the default hit radius.
			if (Opacity > 0 && hitRadius == DefaultHitRadius &&
				Geometry.PointInEllipse(new Point(0, 0), (int) dist, (int) width, hitPoints[0]))
				return true;

			if (Geometry.PointNearEllipse(new Point(0, 0), (int) dist, (int) width,
				hitPoints[0], hitRadius))
				return true;

			// When selected, the start-end axis line drawn by PaintHandles is also hittable,
			// tested in unrotated screen coordinates.
			if (selected && Geometry.PointNearLine(start, end, testPoint, hitRadius, false, false))
				return true;

			return false;
		}

		#endregion

		#region IDefaults Members

		public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting)
		{
			switch (setting)
			{
				case BullCharts.Common.Setting.Ratio:
					return 4.236F;
				case BullCharts.Common.Setting.Opacity:
					return 0;
				default:
					return base.GetFactoryDefaultSetting(setting);
			}
		}

		protected override void LoadDefaults()
		{
			base.LoadDefaults();
			// The ratio is read from stored defaults under this widget's key, falling back to the
			// 4.236 factory value.
			_ratio = (float) BullCharts.Common.Defaults.GetDefault(
				DefaultsRegKey, DefaultsRegKey, BullCharts.Common.Setting.Ratio,
				typeof(float), GetFactoryDefaultSetting(BullCharts.Common.Setting.Ratio));
		}

		#endregion
		#region IPrePlacePaste Members


		public override System.Drawing.Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
		{
			System.Drawing.Point[] retVal = new System.Drawing.Point[2];
			System.Drawing.Point start = GetPosition(_start);
			System.Drawing.Point end = GetPosition(_end);

			// The pasted copy keeps the original's offset from start to end, anchored at the
			// mouse.
			int vert_diff = end.X - start.X;
			int hor_diff = end.Y - start.Y;

			retVal[0] = mouse;
			System.Drawing.Point handle2 = new System.Drawing.Point(mouse.X + vert_diff, mouse.Y + hor_diff);
			retVal[1] = handle2;
			return retVal;
		}

		#endregion
	}

}
