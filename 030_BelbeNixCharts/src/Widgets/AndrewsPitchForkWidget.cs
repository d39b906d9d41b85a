/*
 * Draws a three-point pitchfork: a median ray from the earliest-dated anchor through the midpoint
 * of the other two anchors, plus one ray from each of those two anchors built from the median's
 * ends. The three anchors live in one array. Placement fills it, and nudges, whole-shape moves and
 * handle moves edit it in place. Hit testing and painting both read it. Both repeat the same
 * choice of leftmost anchor, so the rays tested are the rays drawn. Painting cuts each ray at the
 * plot area, while hit testing treats each one as open beyond its second point.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class AndrewsPitchForkWidget : Widget, ISerializable
	{
		/// <summary>
		/// Fixed at three slots, one per handle. Every loop below walks indices 0 to 2, so
		/// PlaceOnPane has to fill all three before any other member touches them.
		/// </summary>
		VirtualPoint[] _anchor = new VirtualPoint[3];

		public AndrewsPitchForkWidget()
		{
		}

		protected AndrewsPitchForkWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(AndrewsPitchForkWidget));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(AndrewsPitchForkWidget));
		}

		public override object Clone()
		{
			AndrewsPitchForkWidget o = (AndrewsPitchForkWidget)base.Clone();
			o._anchor = new VirtualPoint[3];
			return o;
		}

		public override string Name {get {return "Andrews' PitchFork";}}
		public override int Handles {get{ return 3; }}
		public override int PrePlaceRequired {get{ return 3; }}
		public override VirtualPoint[] VirtualPoints {get {return _anchor;}}
		/// <summary>
		/// Reads the first three entries of points and labels them "Anchor 1" to "Anchor 3". A
		/// shorter array throws IndexOutOfRangeException.
		/// </summary>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			for(int i = 0; i < 3; i++)
				_anchor[i] = new VirtualPoint(points[i], string.Format("Anchor {0}", i+1));
			return 2;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			for(int i = 0; i < 3; i++)
			{	
				_anchor[i].NudgeLeftRight(deltaX, TimeAxis);
				_anchor[i].NudgeUpDown(deltaY, ValueAxis);
			}
		}
		public override void SetAnchor()
		{
			for(int i = 0; i < 3; i++)
				_anchor[i].SetAnchor();
		}
		/// <summary>
		/// Every anchor gets the same screen delta, so the whole fork shifts without changing
		/// shape.
		/// </summary>
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			for(int i = 0; i < 3; i++)
			{
				_anchor[i].MoveXFromAnchor(deltaX, TimeAxis);
				_anchor[i].MoveYFromAnchor(deltaY, ValueAxis);
			}
		}
		/// <summary>
		/// Only the chosen anchor moves, which reshapes the fork. handleIndex has to be 0, 1 or 2.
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
		/// <summary>
		/// Every handle uses the four-way move cursor, whichever anchor it belongs to.
		/// </summary>
		public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeAll;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// Picks the anchor with the earliest time as the fork's base, and ties keep the lower
			// index. With times 30, 10 and 20, anchor 1 beats anchor 0, and anchor 2 is not
			// earlier than anchor 1, so left is 1.
			int left = 0;
			if(_anchor[1].X < _anchor[0].X)
				left = 1;
			if(_anchor[2].X < _anchor[1].X && _anchor[2].X < _anchor[0].X)
				left = 2;
			// These are the other two anchors in cyclic order: for left = 1 they are i1 = 2 and i2
			// = 0.
			int i1 = (left+1)%3;
			int i2 = (left+2)%3;
			Point pLeft = GetPosition(_anchor[left]);
			Point p1 = GetPosition(_anchor[i1]);
			Point p2 = GetPosition(_anchor[i2]);
			Point pMid = Geometry.MidPoint(p1, p2);

			// Tests the median. The flags follow the (backward, forward) order used elsewhere: the
			// ray is not extended behind pLeft but is extended beyond pMid.
			if(Geometry.PointNearLine(pLeft, pMid, testPoint, hitRadius, false, true))
				return true;

			// Builds the second point of the ray from p1 out of the median's two ends. The ray
			// from p2 below is built the same way and tested with the same flags.
			Point tmp = Geometry.AddOffsetToPoint(p1, pMid, pLeft);
			if(Geometry.PointNearLine(p1, tmp, testPoint, hitRadius, false, true))
				return true;
			tmp = Geometry.AddOffsetToPoint(p2, pMid, pLeft);
			if(Geometry.PointNearLine(p2, tmp, testPoint, hitRadius, false, true))
				return true;
			return false;
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The pen is disposed at the end of the block. Smoothing is set before it so all three
			// rays are anti-aliased.
			using (Pen pen = di.CreatePen(Pen))
			{
				int left = 0;
				if(_anchor[1].X < _anchor[0].X)
					left = 1;
				if(_anchor[2].X < _anchor[1].X && _anchor[2].X < _anchor[0].X)
					left = 2;
				int i1 = (left+1)%3;
				int i2 = (left+2)%3;
				Point pLeft = GetPosition(_anchor[left]);
				Point p1 = GetPosition(_anchor[i1]);
				Point p2 = GetPosition(_anchor[i2]);
				Point pMid = Geometry.MidPoint(p1, p2);
				// Every ray is extended to the plot area.
				Rectangle clip = Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom);
				// Each ray starts at its anchor and stops where its direction leaves clip,
				// matching the one-way extension the hit test uses.
				Point tip = Geometry.ExtendRayToBoundary(pLeft, pMid, clip);
				Point p11 = Geometry.AddOffsetToPoint(p1, pMid, pLeft);
				Point p12 = Geometry.ExtendRayToBoundary(p1, p11, clip);
				Point p21 = Geometry.AddOffsetToPoint(p2, pMid, pLeft);
				Point p22 = Geometry.ExtendRayToBoundary(p2, p21, clip);

				g.DrawLine(pen, pLeft, tip);
				g.DrawLine(pen, p1, p12);
				g.DrawLine(pen, p2, p22);
			}
			// Smoothing is switched back off so later drawing on the same Graphics is not
			// anti-aliased.
			g.SmoothingMode = SmoothingMode.None;
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// For a paste, the mouse becomes anchor 0 and each other anchor keeps its screen
			// offset from anchor 0. For example, anchor 0 at (100,50), anchor 1 at (140,30) and
			// the mouse at (10,10) put anchor 1 at (50,-10).
			Point[] p = new Point[_anchor.Length];
			p[0] = mouse;

			Point p_0 = GetPosition(_anchor[0]);

			Point p_n;
			int deltaX;
			int deltaY;
			for(int i=1; i<_anchor.Length; i++)
			{	
			p_n = GetPosition(_anchor[i]);
			deltaX = p_n.X - p_0.X;
			deltaY = p_n.Y - p_0.Y;
			p[i] = new Point(mouse.X + deltaX, mouse.Y + deltaY);
			}
			return p;
		}
	}
}
