/*
 * Draws a rectangle, filled when Opacity is above zero, defined by two opposite corners in time
 * and value. The corners _start and _end move both horizontally and vertically. Screen positions
 * come from GetPosition on each use, so nothing derived is cached. Up to eight handles map onto
 * the corners and edge midpoints. HandlePosition, HandleVirtualPos, both handle-move methods and
 * HandleCursor share one numbering of them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class RectangleWidget : Widget, System.Runtime.Serialization.ISerializable, IPropertyOpacity
	{
		/// <summary>
		/// Opposite corners. Nothing keeps _start before _end in time or value, so the code below
		/// uses Min and Max or compares the two.
		/// </summary>
		protected VirtualPoint _start;
		protected VirtualPoint _end;
		
		private int _opacity;
		
		public RectangleWidget()
				: base()		{}
				
		#region Serialization
		
		protected RectangleWidget(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(RectangleWidget));
		}
	
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,
			SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(RectangleWidget));
		}
		
		#endregion
		
		#region Cosmetics
		
		public override string Name
		{
			get { return "Rectangle";	}
		}
		
		public override int Handles
		{
			// Handles 6 and 7 are the ones that change only Y; with AlwaysSnap the count drops to
			// 6, leaving them out.
			get { return (AlwaysSnap) ? 6 : 8;			}
		}
		
		public int Opacity
		{
			get { return _opacity;				}
			set { _opacity = value;				}
		}

		public override bool SnapHandleWithWidget(int handle)
		{
			// Handles 0 and 3 are the only ones sitting exactly on _start and _end.
			return (handle == 0 || handle == 3);
		}

		#endregion
		
		#region Common/Operations
		
		public override int PrePlaceRequired
		{
			get { return 2;	}
		}
		
		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_start, _end}; }
		}
		
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new VirtualPoint(points[0], "Start");
			_end = new VirtualPoint(points[1], "End");
			
			return 3;
		}		


		public override void NudgeWidget(int deltaX, int deltaY)
		{

				// Both corners shift on both axes by the same amount.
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
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
		}
		
		/// <summary>
		/// For X, handles 0, 2 and 4 move _start, and 1, 3 and 5 move _end. For Y, 0, 1 and 6 move
		/// _start, and 2, 3 and 7 move _end. So corner 1 takes _end's X with _start's Y, handles 4
		/// and 5 change only X, and 6 and 7 change only Y.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Move
			if (handleIndex == 0 || handleIndex == 2 || handleIndex == 4)
				_start.MoveXFromAnchor(deltaX, TimeAxis);
				
			if (handleIndex == 1 || handleIndex == 3 || handleIndex == 5)
				_end.MoveXFromAnchor(deltaX, TimeAxis);
				
			// Size
			if (handleIndex == 0 || handleIndex == 1 || handleIndex == 6)
				_start.MoveYFromAnchor(deltaY, ValueAxis);
				
			if (handleIndex == 2 || handleIndex == 3 || handleIndex == 7)
				_end.MoveYFromAnchor(deltaY, ValueAxis);
		}
		
		/// <summary>
		/// Same mapping as MoveHandleFromAnchor, but the coordinates are set directly rather than
		/// moved by a screen delta.
		/// </summary>
		public override void MoveHandleTo(int handleIndex, DateTime date, double value)
		{
			// Move
			if (handleIndex == 0 || handleIndex == 2 || handleIndex == 4)
				_start.X = date;
				
			if (handleIndex == 1 || handleIndex == 3 || handleIndex == 5)
				_end.X = date;
				
			// Size
			if (handleIndex == 0 || handleIndex == 1 || handleIndex == 6)
				_start.Y = value;
				
			if (handleIndex == 2 || handleIndex == 3 || handleIndex == 7)
				_end.Y = value;
		}
		
		/// <summary>
		/// Handle 0 sits at _start and 3 at _end, with 1 and 2 at the other two corners. Handles 4
		/// and 5 sit halfway in Y on the start and end x, and 6 and 7 halfway in X on the start and
		/// end y. Start (0, 0) and end (100, 40) put 5 at (100, 20) and 6 at (50, 0).
		/// </summary>
		public override Point HandlePosition(int handleIndex)
		{
			Point start = GetPosition(_start);
			Point end	= GetPosition(_end);
			
			// Move control
			int x = 0;
			int y = 0;

			if (handleIndex == 0 || handleIndex == 2 || handleIndex == 4)
				x = start.X;
				
			if (handleIndex == 1 || handleIndex == 3 || handleIndex == 5)
				x = end.X;
				
			if (handleIndex == 6 || handleIndex == 7)
				x = (start.X + end.X)/2;
				
			// Size control
			if (handleIndex == 0 || handleIndex == 1 || handleIndex == 6)
				y = start.Y;
				
			if (handleIndex == 2 || handleIndex == 3 || handleIndex == 7)
				y = end.Y;
			
			if (handleIndex == 4 || handleIndex == 5)
				y = (start.Y + end.Y)/2;

			return new Point(x, y);
		}				
		
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Midpoint handles have no virtual coordinate on their midpoint axis: 6 and 7 keep
			// DateTime.MinValue, and 4 and 5 keep NaN.
			DateTime dt = DateTime.MinValue;
			double value = double.NaN;
			
			// Move control
			if (handleIndex == 0 || handleIndex == 2 || handleIndex == 4)
				dt = _start.X;
				
			if (handleIndex == 1 || handleIndex == 3 || handleIndex == 5)
				dt = _end.X;
								
			// Size control
			if (handleIndex == 0 || handleIndex == 1 || handleIndex == 6)
				value = _start.Y;
				
			if (handleIndex == 2 || handleIndex == 3 || handleIndex == 7)
				value = _end.Y;
				
			return new DatePrice(dt, value);
		}
		
		public override Cursor HandleCursor(int handle)
		{
			// With AlwaysSnap, every handle shows the horizontal cursor.
			if (AlwaysSnap)
				return Cursors.SizeWE;
				
			// True when _start is greater than _end on both axes or on neither. Corners 1 and 2
			// then get one diagonal cursor and corners 0 and 3 the other, and the pairing flips
			// when the comparisons differ.
			bool topLeft2Right = (_start.X > _end.X) == (_start.Y > _end.Y);
			
			switch (handle)
			{
				case 1:
				case 2:
					return topLeft2Right ? Cursors.SizeNWSE : Cursors.SizeNESW;

				case 0:
				case 3:
					return topLeft2Right ? Cursors.SizeNESW : Cursors.SizeNWSE;
					
				case 4:
				case 5:
					return Cursors.SizeWE;
					
				case 6:
				case 7:
					return Cursors.SizeNS;
					
				default:
					return	Cursors.SizeAll;
			}
		}
		
		// Used by HitTest to check if the cursor is close to our widget
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// c0 and c1 are the two corners that are not stored, and the edges run start, c0, end,
			// c1. The filled inside is tested first, and only when Opacity is above 0 and the
			// default radius is used.
			Point start = GetPosition(_start);
			Point end	= GetPosition(_end);
			Point c0 = new Point(end.X, start.Y);
			Point c1 = new Point(start.X, end.Y);
						
			// Solid body
			if (Opacity > 0 && hitRadius == Widget.DefaultHitRadius &&
				testPoint.X > Math.Min(start.X, end.X) && testPoint.X < Math.Max(start.X, end.X) &&
				testPoint.Y > Math.Min(start.Y, end.Y) && testPoint.Y < Math.Max(start.Y, end.Y))
				return true;

			// Each line
			if (Geometry.PointNearLine(start, c0, testPoint, hitRadius, false, false))
				return true;

			if (Geometry.PointNearLine(c0, end, testPoint, hitRadius, false, false))
				return true;

			if (Geometry.PointNearLine(end, c1, testPoint, hitRadius, false, false))
				return true;

			if (Geometry.PointNearLine(c1, start, testPoint, hitRadius, false, false))
				return true;
			
			return false;
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			
			using (Pen curPen = di.CreatePen(Pen))
			{
				Point start = GetPosition(_start);
				Point end	= GetPosition(_end);
				Rectangle rect = Geometry.MakeRect(start, end);
				
				// Solid body
				if (Opacity > 0)
				{
					using (Brush bodyBrush = new SolidBrush(Color.FromArgb(Opacity, curPen.Color)))
					{
						g.FillRectangle(bodyBrush, rect);
					}
				}
				
				// When the corners share an x or a y the rectangle has no width or height, so a
				// single line from its location to its right-bottom is drawn instead.
				if (rect.Width > 0 && rect.Height > 0)
					g.DrawRectangle(curPen, rect);
				else
					g.DrawLine(curPen, rect.Location, new Point(rect.Right, rect.Bottom));
			}
		}
		
		#endregion

		#region Settings
		
		public override object GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting setting)
		{
			// Rectangles default to no line smoothing.
			if (setting == BelbeNix.BullCharts.Common.Setting.LineSmoothAmount)
				return 0;
			
			return base.GetFactoryDefaultSetting (setting);
		}
		
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// Like the info box, the copy starts at the mouse and keeps the screen offset between
			// the two corners.
			Point[] p = new Point[2];
			Point start = GetPosition(_start);
			Point end	= GetPosition(_end);
			
			int x = end.X - start.X;
			int y = end.Y - start.Y;
			
			p[0] = mouse;
			
			Point end1 = new Point(mouse.X + x, mouse.Y + y);
			p[1] = end1;
			
			return p;
		}
		#endregion
	}
}
