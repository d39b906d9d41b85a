using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// A trendline drawn on a logarithmic value scale between two points.
	/// </summary>
	[Serializable]
	public class SemiLogLineWidget : BasicLineWidget, ISerializable, IPropertyExtendForward, IPropertyExtendBackward
    {

		bool _extendStart;
		bool _extendEnd;

		/// <summary>
		/// Create a new instance
		/// </summary>
		public SemiLogLineWidget() : base()
		{
		}

		/// <summary>
		/// Deserialize a semi-log line.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected SemiLogLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// restore our own fields
			Serialization.DeSerialize(this, info, context, typeof(SemiLogLineWidget));
		}

		/// <summary>
		/// Serialize a semi-log line.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Serialize our own fields
			Serialization.Serialize(this, info, context, typeof(SemiLogLineWidget));
		}

		#region Properties
		/// <summary>
		/// Gets the name of this drawing tool.
		/// </summary>
		public override string Name
		{
			get { return "Semi-Log Trendline"; }
		}
		/// <summary>
		/// Gets/Sets a flag that determines whether or not the line will be drawn as infinite in value.
		/// </summary>
		public bool ExtendForward
		{
			get { return _extendEnd; }
			set { _extendEnd = value; }
		}

		/// <summary>
		/// Gets/Sets a flag that determines whether or not the line will be drawn as infinite in value.
		/// </summary>
		public bool ExtendBackward
		{
			get { return _extendStart; }
			set { _extendStart = value; }
		}
		#endregion

		#region Hit testing
		/// <summary>
		/// Tests a point to see if it is close enough to this line's drawn position for
		/// the user to interact with it.
		/// </summary>
		/// <param name="testPoint">The test point, in pane coordinates.</param>
		/// <param name="hitRadius">The maximum number of logical units that testPoint
		/// can be from this line's drawn position yet still be considered to be 'on'
		/// the line. eg. for Semi-Log line, if the hit radius is 4, any point
		/// within 4 pixels (up or down) will be counted as a hit.</param>
		/// <param name="selected">Whether this line is currently selected.</param>
		/// <returns>True if the testPoint is considered to be 'on' this drawing for the purposes
		/// of clicking and dragging etc., or false otherwise.</returns>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// we need to test across the full physical width of the chart
			// even if the points themselves are out of view

			// make sure start and end points are in the right order
			bool reversed = _start.X < _end.X ? false : true;

			// Order the two anchors by time so the sampling below always runs left to right,
			// whichever point the user placed first.
			VirtualPoint left = reversed ? _end : _start;
			VirtualPoint right = reversed ? _start : _end;

			Point hitLeft = GetPosition(left);
			Point hitRight = GetPosition(right);

			// check to see if we can test this line by the usual rules:

			// if either value is <= 0, we wouldn't be able to calculate an
			// exponential, so we just test for a simple line.
			if((_start.Y <= 0.0) || (_end.Y <= 0.0))
				return Geometry.PointNearLine(hitLeft, hitRight, testPoint, hitRadius, _extendStart, _extendEnd );
			
			// Extension flags widen the sampled span to the pane's physical edge, so an extended
			// curve is still hittable where it runs off past an anchor.
			int pxRight = _extendEnd ? TimeAxis.PhysicalRight : hitRight.X;
			int pxLeft = _extendStart ? TimeAxis.PhysicalLeft : hitLeft.X;

			// p0x starts at 0, so the loop condition is only meaningful once the first sample has
			// been stored; if pxRight is 0 or less the loop never runs and nothing is hit.
			int p0x = 0;
			int p0y = 0;
			int y = 0;
			// Both values are known positive here, so Log is finite; the curve is a straight line
			// in log space between ln0 and ln1.
			double ln0 = Math.Log( left.Y );
			double ln1 = Math.Log( right.Y );

			// we have to break it down into a series of line segments because of the
			// exponential.

			bool firstPoint = true;

			int x = pxLeft;
			// The curve is approximated by chords 10 pixels wide, each tested as a straight
			// segment; the final step is clamped to pxRight so the far end is always covered.
			while(p0x < pxRight)
			{
				try
				{
					// exp( ln(Y0) + (X - X0) * ( ln(Y1) - ln(Y0) ) /  ( X1 - X0 ) )
					double p = (double) (x - hitLeft.X) / (double) (hitRight.X - hitLeft.X);
					double v = Math.Exp( (ln1 - ln0) * p + ln0 );

					y = ValueAxis.TransformValue(v);

					// The first sample only seeds p0x and p0y; a segment needs two ends.
					if (firstPoint) 
					{
						firstPoint = false;
					}
					else
					{
						if(Geometry.PointNearLine( p0x, p0y, x, y, testPoint.X, testPoint.Y, hitRadius, false, false ))
							return true;
					}
				}
				catch 
				{
					// suppress math exceptions
				}

				// last segment
				p0x = x;
				p0y = y;

				// ensure the last point is part of the final segment
				x += 10;
				// Example: pxLeft 100 and pxRight 125 gives samples at 100, 110, 120 and 125. Once
				// x equals pxRight, p0x reaches pxRight on the next pass and the loop ends.
				if(x > pxRight) x = pxRight;
			}

			return false;
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Implements the actual drawing of this object when Paint has been requested.
		/// </summary>
		/// <param name="di"></param>
		protected override void OnPaint(DrawInfo di)
		{
			// we only support full length trendlines for the semi-log type trendline
			// in the case that either point start or end is 0 we'll override
			// pretty icky but does the trick this time
			if((_start.Y <= 0.0) || (_end.Y <= 0.0))
			{
				OnPaintStraight(di);
				return;
			}

			VirtualPoint vleft = _start.X < _end.X ? _start : _end;
			VirtualPoint vright = _start.X < _end.X ? _end : _start;

			// find out where these points are supposed to be at the moment
			Point left = GetPosition(vleft);
			Point right = GetPosition(vright);

			int xLeft = TimeAxis.PhysicalLeft;
			int xRight = TimeAxis.PhysicalRight;

			// reduce scope if possible
			if(!_extendStart && (left.X > xLeft))
				xLeft = left.X;
			if(!_extendEnd && (right.X < xRight))
				xRight = right.X;

			// end points beyond viewing region?
			if (xRight < TimeAxis.PhysicalLeft)
				return;

			if (xLeft > TimeAxis.PhysicalRight)
				return;

			double lny0 = Math.Log( vleft.Y );
			double lny1 = Math.Log( vright.Y );

			ArrayList points = new ArrayList();

			int x = xLeft;
			// Same 10-pixel chord sampling as HitTest. Here the break check before the step,
			// rather than a test on the previous x, ends the loop after the sample at xRight.
			while(x <= xRight)
			{
				// stay within the bounds of the value axis
				try
				{
					// exp( ln(Y0) + (X - X0) * ( ln(Y1) - ln(Y0) ) /  ( X1 - X0 ) )
					double p = (double) (x - left.X) / (double) (right.X - left.X);
					double v = Math.Exp( (lny1 - lny0) * p + lny0 );

					int y = ValueAxis.TransformValue(v);

					points.Add( new Point( x, y ) );
				}
				catch
				{
					// suppress math exceptions
				}

				if (x >= xRight)
					break;

				// ensure the last point is part of the final segment
				x += 10;
				if(x >= xRight) x = xRight;
			}

			// DrawLines needs at least two points; fewer can occur when the span is one sample
			// wide or most samples failed.
			if(points.Count >= 2)
			{
				Graphics gr = di.Graphics;
				gr.SmoothingMode = SmoothingMode.AntiAlias;

				using(Pen p = di.CreatePen(Pen))
				{
					gr.DrawLines(p, (Point[]) points.ToArray(typeof(Point)));
				}

				// Smoothing is reset so later drawing on the shared Graphics is not anti-aliased.
				gr.SmoothingMode = SmoothingMode.None;
			}
		}
		#endregion
		#region StraightVersion
		private void OnPaintStraight(DrawInfo di)
		{
			Graphics g = di.Graphics;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			using(Pen p = di.CreatePen(Pen))
			{
				// Gap pattern
				p.DashPattern = new float[] {6,6};

				Point pa = GetPosition(_start);
				Point pb = GetPosition(_end);
				
				Point a = pa;
				Point b = pb;

				// extend
				if( (_start.X < _end.X ) ? _extendStart : _extendEnd)
					a = Geometry.ExtendRayToBoundary( pb, pa, Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom) );

				if( (_start.X < _end.X ) ? _extendEnd : _extendStart)
					b = Geometry.ExtendRayToBoundary( pa, pb, Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom) );

				g.DrawLine( p, a, b );

			}
			g.SmoothingMode = SmoothingMode.None;
		}
		#endregion
	}

	/// <summary>
	/// Defines a widget that draws a sine wave.
	/// </summary>
	[Serializable]
	public class SineWaveWidget : BasicLineWidget, ISerializable
	{
		PointF[] _points;

		/// <summary>
		/// Create a new instance
		/// </summary>
		public SineWaveWidget() : base()
		{
		}

		/// <summary>
		/// Deserialize a sine wave.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected SineWaveWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// restore our own fields
			Serialization.DeSerialize(this, info, context, typeof(SineWaveWidget));
		}

		/// <summary>
		/// Serialize a sine wave.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Serialize our own fields
			Serialization.Serialize(this, info, context, typeof(SineWaveWidget));
		}

		#region Properties
		/// <summary>
		/// Gets the name of this drawing tool.
		/// </summary>
		public override string Name
		{
			get { return "Sine Wave"; }
		}
		#endregion

		#region Hit testing
		/// <summary>
		/// Tests a point to see if it is close enough to this line's drawn position for
		/// the user to interact with it.
		/// </summary>
		/// <param name="testPoint">The test point, in pane coordinates.</param>
		/// <param name="hitRadius">The maximum number of logical units that testPoint
		/// can be from this line's drawn position yet still be considered to be 'on'
		/// the line. eg. for a line, if the hit radius is 4, any point
		/// within 4 pixels (up or down or left or right) will be counted as a hit.</param>
		/// <param name="selected">Whether this line is currently selected.</param>
		/// <returns>True if the testPoint is considered to be 'on' this drawing for the purposes
		/// of clicking and dragging etc., or false otherwise.</returns>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);
			
			// Calculate amplitude and wavelength
			int amplitude = (p2.Y - p1.Y) / 2;
			int wavelength = (p2.X - p1.X) * 2;
			int middle = (p1.Y + p2.Y) / 2;

			// work out the Y on sine for this X
			int sinedy = (int) (Math.Sin(Math.PI * 3 / 2 - p1.X * 2 * Math.PI / wavelength + testPoint.X * 2 * Math.PI / wavelength) * amplitude + middle);
			
			// check if the point was inside the range
			if(sinedy - hitRadius <= testPoint.Y && testPoint.Y <= sinedy + hitRadius)
				return true;

			// While selected, the anchor-to-anchor guide line is also hittable.
			if (selected)
			{
				if (Geometry.PointNearLine(p1, p2, testPoint, hitRadius, false, false))
					return true;
			}
			
			return false;
		}

		public override void PaintHandles(DrawInfo di)
		{
			Graphics g   = di.Graphics;
			Point p1 = GetPosition(_start);
			Point p2 = GetPosition(_end);

			// draw the start-end line the same way as the handle lines
			using(Pen p = di.CreateHandlePen())
				g.DrawLine(p, p1, p2);

			base.PaintHandles(di);
		}

		#endregion
		#region Drawing
		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			using(Pen p = di.CreatePen(Pen))
			{
				// Find where the origin and the end sample are
				Point p1 = GetPosition(_start);
				Point p2 = GetPosition(_end);
				
				// Calculate amplitude, wavelength, and middle
				int amplitude = (p2.Y - p1.Y) / 2;
				int wavelength = (p2.X - p1.X) * 2;
				int middle = (p1.Y + p2.Y) / 2;
				
				// Calculate the offset of sine and the simple sine;
				double offset = Math.PI * 3 / 2 - p1.X * 2 * Math.PI / wavelength;

				// physical start and end and width
				int pleft = TimeAxis.PhysicalLeft;
				int pright = TimeAxis.PhysicalRight;
				int width = Math.Max(0, pright - pleft);
				
				// DrawLines needs at least two points, and the buffer is one point per pixel
				// column.
				if(width < 2)
				{
					// Not enough room to show anything
					_points = null;
					return;
				}
					
				// Allocate the point buffer
				if(_points == null || _points.Length != width)
					_points = new PointF[width];

				// Draw a sine wave starting at the start of the graph pane
				for(int i = 0; i < width; i++)
				{
					// Physical position of this pixel
					int px = pleft + i;

					// Calculate the sine for each phisical data sample and Y-pos
					float py = (int)(Math.Sin(offset + px * 2 * Math.PI / wavelength) * amplitude + middle);

					// set the point
					_points[i].X = px;
					_points[i].Y = py;
					
				}
				// Draw the actual line
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// only draw if points are valid
				if (wavelength != 0)
					g.DrawLines(p, _points);
				g.SmoothingMode = SmoothingMode.None;
			}
		}
		#endregion
	}
	/// <summary>
	/// A widget for plotting a Fibonacci style spiral
	/// </summary>
	[Serializable]
	public class SpiralWidget : BasicLineWidget, ISerializable
	{
		double _ratio;
		SpiralDirection _direction;

		/// <summary>
		/// Create a new instance
		/// </summary>
		public SpiralWidget() : base()
		{
		}

		/// <summary>
		/// Deserialize a spiral.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected SpiralWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// restore our own fields
			Serialization.DeSerialize(this, info, context, typeof(SpiralWidget));
		}

		/// <summary>
		/// Serialize a spiral.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Serialize our own fields
			Serialization.Serialize(this, info, context, typeof(SpiralWidget));
		}
		#region Properties
		///<summary>
		/// Gets the name of this drawing tool.
		///</summary>
		public override string Name
		{
			get { return "Fibonacci Spiral"; }
		}
		/// <summary>
		/// Gets/Sets the direction in which the spiral turns.
		/// </summary>
		public SpiralDirection Direction
		{
			get{ return _direction; }
			set{ _direction = value; }
		}
		/// <summary>
		/// Gets/Sets the growth ratio of the spiral per turn.
		/// </summary>
		public double Ratio
		{
			get { return _ratio; }
			set{ _ratio = value; }
		}
		#endregion

		/// <summary>
		/// Places this widget on to a pane.
		/// </summary>
		/// <param name="points">The locations at which to place it, in units appropriate
		/// to this object.</param>
		/// <returns>The number of points successfully placed.</returns>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			// Point 0 is the centre and point 1 the start of the spiral. Only these two are read
			// from the array, so it must hold at least two.
			_start = new VirtualPoint(points[0], "Centre");
			_end = new VirtualPoint(points[1], "Start");

			return 1;
		}

		/// <summary>
		/// Modify our test to not draw a cirlce as a spiral, but the full radius approximate
		/// to a line, on widget selection
		/// </summary>
		/// <param name="testPoint"></param>
		/// <param name="hitRadius"></param>
		/// <param name="selected"></param>
		/// <returns></returns>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{

			Point center = GetPosition(_start);
			Point point = GetPosition(_end);
			Point pointNow = point;

			if(selected)
			{
				if (Geometry.PointNearLine(center, point, testPoint, hitRadius, false, false))
					return true;
			}

			// A non-positive ratio gives no usable growth, so only the guide line above can be
			// hit; OnPaint draws nothing in that case.
			if(_ratio <= 0.0)
				return false;

			// ok, we need the radius, and the angles, the math.atan2 returns the angle (in radians)
			// from the positive x-axis (like we learned in school) , if you add the two values you
			// get the angle we need to turn the spiral for as well, use of the hypot as we don't care
			// about the directional x,y components, and the center point, which is not needed

			// the primary radius
			double radius = Math.Max(1,Geometry.Distance(center, point));

			// angle
			double aOff = Math.Atan2 ((double) (center.Y - point.Y), (double) (point.X - center.X));

			// next we need to calculate the end radius criteria
			// find distance from our IP to the screen edges, should do this in a better way.
			// however it does the job.
			
			double maxRadius = Geometry.Distance( center, new Point(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop) ); 
			// The farthest pane corner bounds an outward spiral; past it no part can be visible.
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalLeft,ValueAxis.PhysicalBottom) ));
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalRight,ValueAxis.PhysicalTop) ));
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalRight,ValueAxis.PhysicalBottom) ));

			double distance = 0.0;
			bool bDone = true;
			double theta = 0.0;
			
			while(bDone)
			{
				// 0 -> 2 PI in radians * the direction modifier
				double angle = Math.PI * 2 * theta * ( (_direction == SpiralDirection.AntiClockwise) ? -1 : 1 ) - aOff; 
				
				// the radius
				distance = Math.Pow( _ratio, theta ) * radius;

				// create the new point
				pointNow.X =(int) (center.X + (Math.Cos( angle ) * distance) );
				pointNow.Y =(int) (center.Y + (Math.Sin( angle ) * distance) );

				if (Geometry.PointNearLine(pointNow, point, testPoint, hitRadius, false, false))
					return true;

				// if the spiral is outwards and outside the visible area, 
				// or inwards and inside, finish
				if( _ratio > 1.0 )
					bDone = distance < maxRadius;
				else if( _ratio == 1.0 )
					bDone = theta <= 1.0; // full circle
				else
					bDone = distance > 1.0;		// single pixel!

				// The chord just tested becomes the start of the next chord.
				point = pointNow;

				// increment theta, for greater clarity
				theta+= 0.01;
			}

			return false;
		}
 
		/// <summary>
		/// Paints the handles, plus a line from the centre to the start point.
		/// </summary>
		/// <param name="di"></param>
		public override void PaintHandles(DrawInfo di)
		{
			// to make it look prettier
			Graphics g   = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Point p1 = GetPosition(_start); 
			Point p2 = GetPosition(_end);
			
			using(Pen p = di.CreateHandlePen())
				g.DrawLine(p, p1, p2);

			g.SmoothingMode = SmoothingMode.None;

			base.PaintHandles(di);
		}
		/// <summary>
		/// Implements the actual drawing of this object when Paint has been requested.
		/// </summary>
		/// <param name="di"></param>
		protected override void OnPaint(DrawInfo di)
		{
			if(_ratio <= 0.0)
				return;

			Graphics g = di.Graphics;

			// same calculation as the hit test, drawing each segment as it goes
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Point center = GetPosition(_start);
			Point point = GetPosition(_end);
			Point pointNow = point;
			
			double radius = Math.Max(1,Geometry.Distance(center, point));

			double aOff = Math.Atan2 ((double) (center.Y - point.Y), (double) (point.X - center.X));

			// next we need to calculate the end radius criteria
			// find distance from our IP to the screen edges, should do this in a better way.
			// however it does the job.
			
			double maxRadius = Geometry.Distance( center, new Point(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop) ); 
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalLeft,ValueAxis.PhysicalBottom) ));
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalRight,ValueAxis.PhysicalTop) ));
			maxRadius = Math.Max(maxRadius,Geometry.Distance(center,new Point(TimeAxis.PhysicalRight,ValueAxis.PhysicalBottom) ));

			using(Pen pen = di.CreatePen(Pen))
			{
				double  distance = 0.0;
				bool bDone = true;
				double theta = 0.0;
			
				while(bDone)
				{
					// Same angle, radius and ending rules as HitTest, so what is drawn and what
					// can be hit match.
					double angle = Math.PI * 2 * theta  * ( (_direction == SpiralDirection.AntiClockwise) ? -1 : 1 )- aOff; 
					distance = Math.Pow( _ratio, theta ) * radius;

					pointNow.X =(int) (center.X + (Math.Cos( angle ) * distance) );
					pointNow.Y =(int) (center.Y + (Math.Sin( angle ) * distance) );

					g.DrawLine(pen, point, pointNow );

					if( _ratio > 1.0 )
						bDone = distance < maxRadius;
					else if( _ratio == 1.0 )	// full circle
						bDone = theta <= 1.0; 
					else
						bDone = distance > 1.0;

					point = pointNow;
					theta+= 0.01;
				}
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Gets the factory default setting for a particular setting.
		/// Spiral
		/// </summary>
		/// <param name="setting">The setting for which to retrieve the factory default.</param>
		/// <returns>The factory default value for setting.</returns>
		public override object GetFactoryDefaultSetting (Setting setting)
		{
			switch (setting)
			{
				case Setting.Ratio:
					// 1.618 approximates the golden ratio.
					return 1.618;
				case Setting.Dir:
					return SpiralDirection.AntiClockwise;
			} 

			return base.GetFactoryDefaultSetting (setting);
		}

		/// <summary>
		/// Loads any default settings for this object from the registry.
		/// </summary>
		/// <devdoc>
		/// Notes: Once a value is defined in the registry, it becomes the default
		/// value for all future instances of the class.
		/// </devdoc>
		protected override void LoadDefaults()
		{
			base.LoadDefaults();

			// A value that has been saved takes priority over the factory default.
			_ratio = (double) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.Ratio, typeof (double),GetFactoryDefaultSetting(Setting.Ratio));
			_direction= (SpiralDirection) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.Dir, typeof (SpiralDirection),GetFactoryDefaultSetting(Setting.Dir));
		}
	}
}
