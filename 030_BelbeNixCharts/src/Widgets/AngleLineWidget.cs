/*
 * Draws a line defined by a start point, an end time and an angle in screen degrees, not by two
 * stored points. The end point is rebuilt from those three by ConvertAngleToPoint whenever it is
 * needed, and it is not serialized: after deserialization it is recreated from the start and then
 * recomputed. Placing the line or dragging a handle goes the other way, through
 * ConvertPointToAngle, which reads the angle back off the two screen points. Nudging or moving the
 * whole line keeps the angle and recomputes the end. Painting and hit testing extend the segment
 * to the plot edge when ExtendBackward or ExtendForward is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;
using System.Windows.Forms;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class AngleLineWidget : Widget, ISerializable, IDeserializationCallback, IPropertyFlipVert, IPropertyExtendForward, IPropertyExtendBackward
	{
		VirtualPoint _start;
		DateTime _endX;
		double _angle;
		string _angleText = "";
		/// <summary>
		/// Derived from _start, _endX and _angle. It is never saved, only rebuilt.
		/// </summary>
		[NonSerialized] VirtualPoint _end;

		bool _extendForward = false;
		bool _extendBackward = false;

		public AngleLineWidget()
		{
			LoadDefaults();
		}

		protected AngleLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(AngleLineWidget));
		}
		
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(AngleLineWidget));
		}
		
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// The end is first created as a copy of the start so that it exists, then its X and Y
			// are set from _endX and the angle.
			_end = new VirtualPoint(_start, "End");
			ConvertAngleToPoint();
		}

		public override string Name {get {return "Gann Angle Trendline";}}
		public override int Handles {get {return 2;}}
		public double Angle
		{
			get {return _angle;}
			set 
			{
				_angle = value;
				// Normalises into (-180, 180]: 270 becomes 90 and -180 becomes 180.
				while(_angle > 180)
					_angle -= 360;
				while(_angle <= -180)
					_angle += 360;
				Point startPos = GetPosition(_start);
				Point endPos = GetPosition(_end);
				// The end keeps its current screen distance from the start and swings to the new
				// angle. With distance 100 and angle 60, the end column is 50 pixels right of the
				// start, and that column becomes the new end time.
				int endPosX = (int)(Geometry.Distance(startPos, endPos) * Math.Cos(_angle * Math.PI / 180) + startPos.X);
				_endX = TimeAxis.TransformPosition(endPosX);
				SetAngleText();
				ConvertAngleToPoint();
			}
		}
		public string AngleText
		{
			get {return _angleText;}
			set {_angleText = value;}
		}
		public bool ExtendForward
		{
			get {return _extendForward;}
			set {_extendForward = value;}
		}
		public bool ExtendBackward
		{
			get {return _extendBackward;}
			set {_extendBackward = value;}
		}
		public override string ToolTip(Point cursor)
		{
			// Shows the start's time and value and the end's time, each in its axis format,
			// followed by the angle label as stored.
			return Name + "\r\n"
				+ string.Format("Start: {0} at {1}\r\n", _start.X.ToString(TimeAxis.FormatString), _start.Y.ToString(ValueAxis.FormatString))
				+ string.Format("End: {0}\r\n", _endX.ToString(TimeAxis.FormatString))
				+ string.Format("Angle: {0}", _angleText);
		}

		/// <summary>
		/// Mirrors the line across the horizontal through the start by negating the angle. It then
		/// negates the first number of a two-part label and keeps the separator: "1x2" becomes
		/// "-1x2" and "1/2" becomes "-1/2". A label that fails to parse, such as "/2", whose first
		/// part is empty, throws and is replaced by the numeric angle.
		/// </summary>
		public void FlipVertical()
		{
			_angle = -_angle;
			ConvertAngleToPoint();
			try
			{
				string[] split = _angleText.Replace("/", "x").Split('x');
				if(split.Length == 2)
				{
					int x = -int.Parse(split[0]);
					int y = int.Parse(split[1]);
					if(_angleText.IndexOf("/") > 0)
						_angleText = string.Format("{0}/{1}", x, y);
					else
						_angleText = string.Format("{0}x{1}", x, y);
				}
			}
			catch
			{
				SetAngleText();
			}
		}
		private void SetAngleText()
		{
			// Uses one decimal place in the current culture's number format, so an angle of 45
			// becomes "45.0" under an invariant-style format.
			_angleText = string.Format("{0:N1}", _angle);
		}

		public override int PrePlaceRequired {get {return 2;}}
		/// <summary>
		/// Only the start is exposed, because the end is derived rather than stored.
		/// </summary>
		public override VirtualPoint[] VirtualPoints {get {return new VirtualPoint[] {_start};}}
		public override int PlaceOnPane(VirtualPoint[] points)
		{			
			_start = new VirtualPoint(points[0], "Start");
			_end = new VirtualPoint(points[1], "End");
			// Placement takes the angle from the two clicked points. After that the end is treated
			// as derived.
			ConvertPointToAngle();
			return 1;
		}
		private void ConvertPointToAngle()
		{
			Point startPos = GetPosition(_start);
			Point endPos = GetPosition(_end);
			// Screen Y grows downward, so start.Y - end.Y is positive when the end is higher, and
			// neg flips that again on an inverted axis. For example, an end 100 px right and 100
			// px up on a normal axis gives atan2(100, 100) = 45 degrees.
			int neg = (ValueAxis.Invert ? -1 : 1);
			_angle = Math.Atan2(neg*(startPos.Y - endPos.Y), endPos.X - startPos.X) * 180 / Math.PI;
			_endX = _end.X;
			SetAngleText();
		}

		internal void ConvertAngleToPoint()
		{
			Point p1 = GetPosition(_start);
			// Converts the stored end time to a screen column and recomputes the end's value so
			// the line keeps _angle. At 45 degrees with the end 100 px right of the start, deltaY
			// is 100 and the end sits 100 px above the start on a non-inverted axis.
			int x2 = TimeAxis.TransformTime(_endX);
			_end.X = _endX;
			
			// When the end time maps to the start's column, the tangent gives no height, so the
			// end's value is left as it was.
			if(x2 != p1.X)
			{
				int deltaY = (int)(Math.Tan(_angle * Math.PI / 180) * (x2 - p1.X));
				int value = p1.Y - deltaY * (ValueAxis.Invert ? -1 : 1);
				_end.Y = ValueAxis.TransformPosition(value);
			}
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{				
			_start.NudgeLeftRight(deltaX, TimeAxis);
			_start.NudgeUpDown(deltaY, ValueAxis);	
			// The end time shifts by deltaX bars and the end value is recomputed, so a nudge keeps
			// the angle.
			_endX = TimeAxis.AddTicks(_endX, deltaX, TimeDelta.Bars);
			ConvertAngleToPoint();
		}
		public override void SetAnchor() 
		{
			// The end is refreshed from the angle before its anchor is saved, so a later move
			// starts from the current end.
			ConvertAngleToPoint();
			_end.SetAnchor();
			_start.SetAnchor();	
		}
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
			// After both points move, the end time is taken from the moved end. The end value is
			// then recomputed from the unchanged angle.
			_endX = _end.X;
			ConvertAngleToPoint();
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			if(handleIndex == 0)
			{
				_start.MoveXFromAnchor(deltaX, TimeAxis);
				_start.MoveYFromAnchor(deltaY, ValueAxis);
			}
			else
			{
				_end.MoveXFromAnchor(deltaX, TimeAxis);
				_end.MoveYFromAnchor(deltaY, ValueAxis);
			} 
			// Dragging either handle changes the angle, so the angle and the end time are read
			// back from the two points.
			ConvertPointToAngle();
		}
		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			VirtualPoint vp = handle == 0 ? _start : _end;
			vp.X = date;
			vp.Y = value;
			ConvertPointToAngle();
		}
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			if(handleIndex == 0)
				return _start.DatePrice;
			else
			{
				// Refreshes the derived end so its reported position matches the current angle.
				ConvertAngleToPoint();
				return _end.DatePrice;
			}
		}
		public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeAll;
		}

		public override void PaintHandles(DrawInfo di)
		{
			Graphics graphics = di.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			// The reference line runs right from the start, horizontally, for the start-to-end
			// length. Coordinates past the limits return before anything is drawn, including the
			// base class's handles.
			int radius = (int)Geometry.Distance(p1, p2);
			Point p3 = new Point(p1.X + radius, p1.Y);
			if(Math.Abs(p3.X) > 5000000 || Math.Abs(p3.Y) > 50000000)
				return;

			using (Pen pen = di.CreateHandlePen())
			using (Brush brush = di.CreateContrastBrush(this.Pane.BackColor))
			using (Font font = di.CreateFont("Arial", 9.0f))
			using (StringFormat format = new StringFormat())
			{
				graphics.DrawLine(pen, p1, p3);
				// The angle arc and its label sit on a circle one third of the line's length. A
				// line shorter than three pixels gets neither.
				int rad3 = radius / 3;
				if(rad3 > 0)
				{
					Rectangle rect = new Rectangle(p1.X-rad3, p1.Y-rad3, rad3*2, rad3*2);
					// The sweep is -_angle because GDI+ angles run clockwise on screen, so a
					// positive chart angle draws the arc upward from the reference line.
					graphics.DrawArc(pen, rect, 0, (float)-_angle);
					float sign = ValueAxis.Invert ? 1 : -1;	// .NET 1.1 doesn't like ? 1F : -1F;
					// The label goes on the angle's bisector at 70 percent of the arc radius. sign
					// turns the upward-positive chart angle into screen Y, which grows downward,
					// unless the axis is inverted.
					PointF p = new PointF(rad3*0.7f*(float)Math.Cos(_angle/2 * Math.PI/180) + p1.X, 
						rad3*0.7f*(float)Math.Sin(_angle/2 * Math.PI/180) * sign + p1.Y);
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					di.DrawString(_angleText, font, brush, p.X, p.Y, format, this.Pane.BackColor);
				}
			}
			graphics.SmoothingMode = SmoothingMode.None;
			base.PaintHandles(di);
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// Brings the end up to date so the test uses the same segment that OnPaint draws.
			ConvertAngleToPoint();
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			return Geometry.PointNearLine(p1, p2, testPoint, hitRadius, ExtendBackward, ExtendForward);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics graphics = di.Graphics;
			using (Pen pen = di.CreatePen(Pen))
			{
				ConvertAngleToPoint();

				Point p1 = GetPosition(_start);
				Point p2 = GetPosition(_end);

				Point p1a = p1;
				Point p2a = p2;
				// Extending backward pushes the start outward along the end-to-start direction as
				// far as ClipRect. Extending forward does the same past the end.
				if(ExtendBackward)
					p1a = Geometry.ExtendRayToBoundary(p2, p1, ClipRect);
				if(ExtendForward)
					p2a =  Geometry.ExtendRayToBoundary(p1, p2, ClipRect);
				
				try
				{
					// The try/catch is a work around for a Mono issue
					graphics.DrawLine(pen, p1a, p2a);
				}
				catch
				{
				}
			}
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// For a paste, the mouse becomes the start and the end keeps its screen offset from
			// the start.
			Point[] p = new Point[2];
			Point p_0 = GetPosition(_start);

			Point pf = GetPosition(_end);

			int deltaX = pf.X - p_0.X;
			int deltaY = pf.Y - p_0.Y;
			p[0] = mouse;
			Point p2 = new Point(mouse.X+deltaX, mouse.Y+deltaY);
			p[1] = p2;
			return p;
		}
	}
}
