using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// WormaldTriangleWidget.
	/// </summary>
	[Serializable()]
	public class WormaldTriangleWidget : Widget, ISerializable, IPropertyMultiPen
	{
		#region constructor and serialization constructor

		public WormaldTriangleWidget()
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		/// <param name="info">The SerializationInfo from runtime environment</param>
		/// <param name="context">The StreamingContext from runtime environment</param>
		protected WormaldTriangleWidget(SerializationInfo info, StreamingContext context)
			: base(info,context)
		{
			Serialization.DeSerialize(this,info,context,typeof(WormaldTriangleWidget));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			base.GetObjectData(info,context);
			Serialization.Serialize(this,info,context,typeof(WormaldTriangleWidget));
		}		// GetObjectData

		#endregion

		public override object Clone()
		{
			WormaldTriangleWidget c = (WormaldTriangleWidget)  base.Clone();
			// The clone gets a fresh, empty anchor array and its own pen copies, so editing the
			// clone never touches this widget; anchors must be placed again before it can paint.
			c._anchor = new VirtualPoint[3];
			c._pens = PenInfo.ClonePenArray(_pens);
			
			return c;
		}

		#region Widget Core

		public override string Name { get { return "Wormald Triangle"; } }

		public override int Handles { get { return 3; } }

		const double _angle = 9.6;
		const double _spineAng = 5;

		private bool _interact = false;
		private bool _showSpine = false;

		public bool Interact
		{
			get { return _interact; }
			set { _interact = value; }
		}

		public bool ShowSpine
		{
			get { return _showSpine; }
			set { _showSpine = value; }
		}

		private VirtualPoint[] _anchor = new VirtualPoint[3];
		[NonSerialized]
		private int _defaultSelection;

		/// <summary>
		/// Indexes are fixed: 0 resistance, 1 support, 2 spine, matching PenName and HitTestIndex.
		/// </summary>
		private PenInfo[] _pens = new PenInfo[3]{
			new PenInfo(Color.Green, false),
			new PenInfo(Color.Red,false),
			new PenInfo(Color.Blue,true)};

		private string _penXmlStr = "";

		#region IPropertyMultiPen Members

		public PenInfo[] Pens
		{
			get { return _pens; }
			set
			{
				// Only the array length is checked; the widget indexes up to 2, so a shorter array
				// would break painting.
				if (value.Length != _pens.Length)
					throw new ArgumentException("New pen list is wrong size");

				_pens = value;
			}
		}

		public string PenName(int i)
		{
			switch (i)
			{
				case 0:
					return "Resistance";
				case 1:
					return "Support";
				case 2:
					return "Spine";
				default:
					return "";
			}
		}
		#endregion

		// is default visible
		public override PenInfo Pen
		{
			// Pen reads and writes whichever line was last picked by Selected, starting at 0
			// (resistance).
			get { return _pens[_defaultSelection]; }
			set { _pens[_defaultSelection] = value; }
		}

		public override int PrePlaceRequired
		{
			get { return 3; }
		}

		public override VirtualPoint[] VirtualPoints { get { return _anchor; } }

		/// <summary>
		/// Only the first three points are read, so the array must hold at least three.
		/// </summary>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			for (int c = 0; c < 3; c++)
				_anchor[c] = new VirtualPoint(points[c], string.Format("Anchor {0}", c + 1));
			
			return 2;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			for (int c = 0; c < 3; c++)
			{
				_anchor[c].NudgeLeftRight(deltaX, TimeAxis);
				_anchor[c].NudgeUpDown(deltaY, ValueAxis);
			}
		}

		public override void SetAnchor()
		{
			for (int c = 0; c < 3; c++)
				_anchor[c].SetAnchor();
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			for (int c = 0; c < 3; c++)
			{
				_anchor[c].MoveXFromAnchor(deltaX, TimeAxis);
				_anchor[c].MoveYFromAnchor(deltaY, ValueAxis);
			}
		}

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

		public override  Cursor HandleCursor(int handle)
		{
			return Cursors.SizeAll;
		}

		public override void Selected(Point testPoint)
		{
			// A miss leaves the previous selection in place rather than resetting it.
			int resultIndex = HitTestIndex(testPoint, DefaultHitRadius, true);

			if (resultIndex != -1)
				_defaultSelection = resultIndex;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return HitTestIndex(testPoint, hitRadius, selected) != -1;
		}

		/// <returns>Returns the index of the hit item, -1 if not hit</returns>
		public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
		{
			// GetLines throws ArgumentException on degenerate geometry, which is reported as a
			// miss.
			try
			{
				Point a1, a2, b1, b2, s1, s2;
				GetLines(out a1, out a2, out b1, out b2, out s1, out s2);

				if (Geometry.PointNearLine(a1, a2, testPoint, hitRadius, false, false))
					return 0; //resistance

				if (Geometry.PointNearLine(b1, b2, testPoint, hitRadius, false, false))
					return 1; // support

				// The spine is only hit-testable while it is shown, so a hidden spine can never
				// become the selected pen.
				if (_showSpine && Geometry.PointNearLine(s1, s2, testPoint, hitRadius, false, false))
					return 2; // spine

			}
			catch (ArgumentException)
			{
				// internal failure should be ignored for performance sakes
			}
			return -1;
		}

        protected override void OnPaint(DrawInfo di)
		{
			try
			{
				Point a1, a2, b1, b2, s1, s2;
				GetLines(out a1, out a2, out b1, out b2, out s1, out s2);

				#region draw

				Graphics g = di.Graphics;
	
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// All three pens are created even when the spine is hidden, so every PenInfo must
				// be valid.
				using(Pen aPen = di.CreatePen(_pens[0]))
				{
					using(Pen bPen = di.CreatePen(_pens[1]))
					{
						using(Pen sPen = di.CreatePen(_pens[2]))
						{
							g.DrawLine(aPen, a1, a2);
							g.DrawLine(bPen, b1, b2);
							if (_showSpine)
								g.DrawLine(sPen, s1, s2);
						}
					}
				}
				g.SmoothingMode = SmoothingMode.AntiAlias;
				#endregion
			}
			catch (ArgumentException)
			{
				// internal failure should be ignored for performance sakes (I know GetLines should just return null but not worth it)
			}
		}

		#region Lines

		/// <summary>
		/// Lines run from a boundary point (P1) to the apex "top" (P2); the resistance line follows
		/// first-to-third, the support line is a wing turned _angle degrees off it through the
		/// middle point.
		/// </summary>
		private void GetLines(out			Point solidP1, out Point solidP2, out Point dashP1, out Point dashP2, out Point splineP1,  out Point splineP2)
		{
			Point p, p2, p3;
			GetOrderedPoints(out p, out p2, out p3);

			// rotate p2 around p3, so straight line from p to p2
			Geometry.GradOffset xp3p = new Geometry.GradOffset(p, p3);
			Geometry.GradOffset p2p3 = new Geometry.GradOffset(p2, p3);
			
			// from viewpoint it might seem p2 is always +ve side of xp3, but it doesnt matter, either way just rotated 90 from that
			bool up = (p2p3.Gradient > xp3p.Gradient);
			// A vertical middle-to-third line has no usable gradient, so the screen Y order
			// decides the side instead.
			if (p2p3.IsVertical) up = p2.Y < p3.Y;

			double sign = (up) ? 1 : -1;

			// get angle between gradient
			double gradAngle = Math.Atan2(p.Y - p3.Y, p.X - p3.X);
			// The wing leans _angle degrees (9.6) toward the side of the middle point, e.g. +9.6
			// when up, -9.6 otherwise.
			double p2Grad = Math.Tan(sign * _angle * Math.PI / 180 + gradAngle);

			Geometry.GradOffset aWing = new Geometry.GradOffset(p2Grad, p2);

			// intersection of two lines (a line = p - p3, and p2 wing)
			Point top = Point.Round(xp3p.Intersection(aWing));

			// The spine angle differs by side: 5 degrees when up, 4.6 otherwise.
			double spineAngle = (up) ? _spineAng : 4.6; // kinda wierd but this is the answer
			double spineGrad = Math.Tan(sign * spineAngle * Math.PI / 180 + gradAngle);
			Geometry.GradOffset sp = new Geometry.GradOffset(spineGrad, top);

			Geometry.GradOffset pp2Off = new Geometry.GradOffset(p, p2);
			
			Point spinePoint = Point.Round(sp.Intersection(pp2Off));

			solidP1 = Geometry.ExtendRayToBoundary(Point.Round(top), p, ClipRect);
			dashP1 =  Geometry.ExtendRayToBoundary(Point.Round(top), p2, ClipRect);
			splineP1 =  Geometry.ExtendRayToBoundary(Point.Round(top), spinePoint, ClipRect);

			solidP2 = top;
			dashP2 = top;
			splineP2 = top;

			// With interaction on, neighbours cut this triangle's lines where their own lines
			// cross them.
			if (_interact)
			{
				// find nearest blocking widgets, interact with them.

				const long MINVAL = Int32.MinValue;
				const long MAXVAL = Int32.MaxValue;

				long pastMin = MINVAL;
				long futureMax = MAXVAL;

				// Triangles are ordered by the screen X of their right-most point; only the
				// closest earlier one clips the boundary ends and the closest later one clips the
				// apex ends.
				int orderIndex = GetOrderIndex();

				double aveGrad = xp3p.Gradient + aWing.Gradient;

				// if totally covered set to miss, yes there are anothe technique of getting most of coverage while there all facing
				// the same way, but its simple and won't lead to widgets changing massivley while drawing continues
				foreach (Widget w in Pane.Widgets)
				{
					// Each neighbour is processed inside its own try so one bad triangle cannot
					// stop the others from clipping.
					if (w == this || !(w is WormaldTriangleWidget)) continue;
					try
					{

						WormaldTriangleWidget tw = w as WormaldTriangleWidget;

						if (!tw.Interact)
							continue;

						long otherOrderIndex = tw.GetOrderIndex();
						
						if (otherOrderIndex < orderIndex)
						{
							if (otherOrderIndex > pastMin)
							{
								pastMin = otherOrderIndex;

								solidP1 = tw.Intersection(false, aveGrad, xp3p);
								dashP1 = tw.Intersection(false, aveGrad, aWing);
								splineP1 = tw.Intersection(false, aveGrad, sp);
							}
						}
						else if (otherOrderIndex < futureMax)
						{
							futureMax = otherOrderIndex;

							solidP2 = tw.Intersection(true, aveGrad, xp3p);
							dashP2 = tw.Intersection(true, aveGrad, aWing);
							splineP2 = tw.Intersection(true, aveGrad, sp);
						}
					}
					catch
					{
						// if it fails who cares, not a good enough reason to stop whole drawing, so hmm wierd way not to try-catch, but fine, who needs speed..,anyway
					}
				}

				// does apply to those that were meant to be vertical but didnt make it through fuzzy compare... meh 
				if (solidP2.X > top.X) solidP2 = top;
				// A clipped apex end must not pass beyond the apex to the right; if it does, it
				// falls back to top.
				if (dashP2.X > top.X) dashP2 = top;

				// When up, the two outputs are swapped so the solid and dash roles match the other
				// side.
				if (up)
				{
					Point swap = solidP1;
					solidP1 = dashP1;
					dashP1 = swap;

					swap = solidP2;
					solidP2 = dashP2;
					dashP2 = swap;
				}
			}
		}

		private void GetOrderedPoints(out Point first, out Point second, out Point third)
		{
			// Sorts anchors by date so results do not depend on the order they were placed; on
			// equal X the earlier index counts as lower.
			int lowest = 0;
			if (_anchor[1].X < _anchor[0].X) lowest = 1;
			if (_anchor[2].X < _anchor[1].X && _anchor[2].X < _anchor[0].X) lowest = 2;

			int medium = (lowest + 1) %3;
			int highest = (lowest + 2) % 3;

			if (_anchor[medium].X > _anchor[highest].X)
			{
				medium = (lowest + 2) %3;
				highest = (lowest + 1) % 3;
			}

			first = GetPosition(_anchor[lowest]);
			second = GetPosition(_anchor[medium]);
			third = GetPosition(_anchor[highest]);
		}

		/// <summary>
		/// Order index is the value of the bar which is most recent all stars, need that for interaction
		/// </summary>
		private int GetOrderIndex()
		{
			Point first, second, third;
			GetOrderedPoints(out first, out second, out third);
			
			// The screen X of the latest anchor, so the order changes as the chart scrolls, but
			// the relative order of triangles does not.
			return third.X;
		}

		/// <summary>
		/// Gets the point of intersection of each of the three lines, find the highest or lowest intersection, of the ordered points (forming the boundary)
		/// with the line around highest pole to other two
		/// </summary>
		/// <param name="swap"></param>
		/// <returns></returns>
		private Point Intersection(bool swap, double aveGrad, Geometry.GradOffset go)
		{
			Point p, p2, p3;
			GetOrderedPoints(out p, out p2, out p3);

			// blablab see GetLines comment, same as that
			Geometry.GradOffset xp3p = new Geometry.GradOffset(p, p3);
			Geometry.GradOffset p2p3 = new Geometry.GradOffset(p2, p3);
			
			bool up = (p2p3.Gradient > xp3p.Gradient);
			if (p2p3.IsVertical) up = p2.Y < p3.Y;

			double sign = (up) ? 1 : -1;

			// get angle between gradient
			double gradAngle = Math.Atan2(p.Y - p3.Y, p.X - p3.X);
			double p2Grad = Math.Tan(sign * _angle * Math.PI / 180 + gradAngle);

			Geometry.GradOffset aWing = new Geometry.GradOffset(p2Grad, p2);

			// intersection of three lines and either if or if not blocking
			Point topOrBottom1 = Point.Round(xp3p.Intersection(go));
			Point topOrBottom2 = Point.Round(aWing.Intersection(go));
			
			if (swap)
			{
				if (topOrBottom1.X >= topOrBottom2.X)
					return topOrBottom1;
				else
					return topOrBottom2;
			}
			else
			{
				if (topOrBottom1.X >= topOrBottom2.X)
					return topOrBottom2;
				else
					return topOrBottom1;
			}
		}
		#endregion

		#region Defaults

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			switch (setting)
			{
				case Setting.IWormTriDraw:
					return true;
				case Setting.IWormTriShowSpine:
					return true;
				case Setting.IwormTriPen:
					return "";
			}
			return base.GetFactoryDefaultSetting(setting);
		}


		/// <summary>
		/// loads the widget specific defaults
		/// </summary>
		protected override void LoadDefaults()
		{
			_interact = (bool) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.IWormTriDraw, typeof(bool), GetFactoryDefaultSetting(Setting.IWormTriDraw));
			_showSpine = (bool) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.IWormTriShowSpine, typeof(bool), GetFactoryDefaultSetting(Setting.IWormTriShowSpine));
			// The pen string is read under the spine setting key, with the pen factory default as
			// fallback.
			_penXmlStr = (string) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.IWormTriShowSpine, typeof(string), GetFactoryDefaultSetting(Setting.IwormTriPen));
		}
		#endregion

		#region Copy Pasting

		/// <summary>
		/// The first point goes to the mouse; the others keep their pixel offsets from anchor 0,
		/// e.g. anchor 1 at +40,-10 from anchor 0 lands at mouse+40,-10.
		/// </summary>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] result = new Point[_anchor.Length];

			result[0] = mouse;

			// only fails if some wierd other circumstance like copy -> clear charts -> paste
			Point star1 = GetPosition(_anchor[0]);

			// the arrows characteristics allow relative values so first point is mouse position
			for (int c = 1; c < _anchor.Length; c++)
			{
				Point starN = GetPosition(_anchor[c]);
				int deltaX = starN.X - star1.X;
				int deltaY = starN.Y - star1.Y;
				result[c] = new Point(mouse.X + deltaX, mouse.Y + deltaY);
			}
			return result;
		}

		#endregion
	}

	#endregion
}
