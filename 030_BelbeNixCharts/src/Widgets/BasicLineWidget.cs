/*
 * Base class for widgets defined by two chart points, a start and an end, held as VirtualPoints
 * that subclasses read directly. It supplies placement from two clicked points, whole-line nudges
 * and moves, and per-handle moves, where handle 0 is the start and handle 1 the end. It also
 * provides a plain segment hit test and paint, and copy-paste positions. Subclasses can replace
 * the painting or the hit testing and still reuse this point handling.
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
	public abstract class BasicLineWidget : Widget, ISerializable
	{
		protected VirtualPoint _start;
		protected VirtualPoint _end;

		protected BasicLineWidget() {}
		protected BasicLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(BasicLineWidget));
		}
		
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(BasicLineWidget));
		}

		public override int Handles {get{ return 2; }}
		public VirtualPoint Start {get{ return _start;}}
		public VirtualPoint End {get{ return _end;}}

		public override int PrePlaceRequired {get{ return 2; }}
		public override VirtualPoint[] VirtualPoints {get {return new VirtualPoint[] {_start, _end};}}
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			// points needs at least two entries: the first becomes the start and the second the
			// end.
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
		}
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			// Both ends take the same delta, so the line moves without changing its length or
			// slope.
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Any index other than 0 or 1 is ignored.
			switch(handleIndex)
			{
				case 0:
					_start.MoveXFromAnchor(deltaX, TimeAxis);
					_start.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				case 1:
					_end.MoveXFromAnchor(deltaX, TimeAxis);
					_end.MoveYFromAnchor(deltaY, ValueAxis);
					break;
			}
		}
		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			VirtualPoint vp = handle == 0 ? _start : _end;
			vp.X = date;
			vp.Y = value;
		}
		public override void MoveHandleTo(int handle, Point point)
		{
			// Converts screen pixels to a time and a value through the two axes, then hands off to
			// the overload above.
			MoveHandleTo(handle, TimeAxis.TransformPosition(point.X), ValueAxis.TransformPosition(point.Y));
		}
		public override Cursor HandleCursor(int handle)
		{
			// With AlwaysSnap set, the cursor offers left-right movement only.
			if(AlwaysSnap)
				return Cursors.SizeWE;
			return Cursors.SizeAll;
		}
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			return handleIndex == 0 ? _start.DatePrice : _end.DatePrice;
		}
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			// Both flags are false, so only the segment between the points counts, not its
			// extensions.
			return Geometry.PointNearLine(p1, p2, testPoint, hitRadius, false, false);
		}
		protected override void OnPaint(DrawInfo di)
		{
			Graphics graphics = di.Graphics;
			using (Pen pen = di.CreatePen(Pen))
			{
				Point p1 = GetPosition(_start);
				Point p2 = GetPosition(_end);

				graphics.DrawLine(pen, p1, p2);
			}
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// For a paste, the mouse becomes the start and the end keeps its screen offset. With
			// the start at (100,50), the end at (160,20) and the mouse at (0,0), the end goes to
			// (60,-30).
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
