using System;
using System.Drawing;


namespace BelbeNix.Charts
{
	/// <summary>
	/// Geometry contains static utility functions relating to 2-d geometry
	/// </summary>
	public sealed class Geometry
	{
		private Geometry()
		{
		}

        /// <summary>
        /// Least-squares fit y = Gradient * x + Offset. It throws when there are fewer than 2
        /// points, or when every X is equal, because the denominator is then 0.
        /// </summary>
        public static GradOffset LinearRegression(PointF[] points)
        {
            GradOffset result = new GradOffset();

            if (points.Length < 2)
                throw new ArgumentOutOfRangeException("Linear Regression requires at least two points");
            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            int N = points.Length;
            foreach (PointF p in points)
            {
                sumX += p.X;
                sumY += p.Y;
                sumXY += p.X * p.Y;
                sumXX += p.X * p.X;
            }
            double bottom = N * sumXX - sumX * sumX;
            if (bottom == 0)
                throw new Exception("Linear Regression points all lie on a vertical line");
            result.Gradient = (N * sumXY - sumX * sumY) / bottom;
            result.Offset = (sumY - result.Gradient * sumX) / N;
            return result;
        }

		public static Rectangle MakeRect(int x1, int y1, int x2, int y2)
		{
			return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x1 - x2), Math.Abs(y1 - y2));
		}

		public static Rectangle MakeRect(Point p1, Point p2)
		{
			return new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
		}


		/// <summary>
		/// Find point of intersection of two line segments
		/// </summary>
		/// <param name="x1">x1 co-ordinate of line 1</param>
		/// <param name="y1">y1 co-ordinate of line 1</param>
		/// <param name="x2">x2 co-ordinate of line 1</param>
		/// <param name="y2">y2 co-ordinate of line 1</param>
		/// <param name="x3">x1 co-ordinate of line 2</param>
		/// <param name="y3">y1 co-ordinate of line 2</param>
		/// <param name="x4">x2 co-ordinate of line 2</param>
		/// <param name="y4">y2 co-ordinate of line 2</param>
		/// <returns>Intersection of lines or [Point.Empty] if they do not intersect</returns>
		public static Point Intersection(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4)
		{
			return Intersection((float) x1, (float) y1, (float) x2, (float) y2, (float) x3, (float) y3, (float) x4, (float) y4);
		}


		/// <summary>
		/// Works on whole lines, not segments, and returns Point.Empty for vertical or parallel
		/// lines. A real crossing at (0,0) cannot be told apart from no crossing.
		/// </summary>
		public static Point Intersection(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			if ((x1 == x2) || (x3 == x4))
				return Point.Empty;
			
			float m1 = (y1 - y2) / (x1 - x2);
			float m2 = (y3 - y4) / (x3 - x4);

			float c1 = y1 - (m1 * x1);
			float c2 = y3 - (m2 * x3);

			if(m1 == m2)
				return Point.Empty;

			// The result is truncated toward zero, so it can be up to 1 pixel off.
			int x = (int) ((c1 - c2) / (m2 - m1));
			int y = (int) (m1 * x + c1);

			return new Point(x, y);
		}


		/// <summary>
		/// Perpendicular distance to the infinite line through both points. If the two points are
		/// the same, it gives the distance to that point instead.
		/// </summary>
		public static double DistancePointFromLine(Point line1, Point line2, Point point)
		{
			double x0 = point.X;
			double y0 = point.Y;

			double x1 = line1.X;
			double y1 = line1.Y;

			double x2 = line2.X;
			double y2 = line2.Y;

			double A = y2 - y1;
			double B = x1 - x2;
			double C = -y1 * B - x1 * A;
			if (A == 0 && B == 0)
				return Distance(line1, point);
			double di = A * x0 + B * y0 + C;
			double divisor = Math.Sqrt(A * A + B * B);
			double distance = di / divisor;

			if (distance < 0)
				return -distance;
			return distance;
		}

		public static double Distance(Point p1, Point p2)
		{
			return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
		}

		public static double DistanceSq(int x1, int y1, int x2, int y2)
		{
			return (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
		}

		public static bool PointNearLine(Point p1, Point p2, Point pp, int threshold, bool extendStart, bool extendEnd)
		{
			return PointNearLine(p1.X, p1.Y, p2.X, p2.Y, pp.X, pp.Y, threshold, extendStart, extendEnd);
		}


		/// <summary>
		/// Hit-test for a segment that can be extended past either end. The tests run in order: a
		/// near-45-degree shortcut, the endpoints, the perpendicular distance, then the half-plane
		/// tests at each end that is not extended.
		/// </summary>
		public static bool PointNearLine(int x1, int y1, int x2, int y2, int xp, int yp, int threshold, bool extendStart, bool extendEnd)
		{
			// For a line close to 45 degrees, this checks only the diagonal through the first
			// point that runs the same way as the line, using vertical distance.
			if (Math.Abs(Math.Abs(x1 - x2) - Math.Abs(y1 - y2)) <= 1)
			{
				// Line is more or less 45 [degrees]
				if (xp <= Math.Max(x1, x2) && 
					xp >= Math.Min(x1, x2) && 
					Math.Abs(y1 + ((x2 - x1) * (y2 - y1) > 0 ? xp - x1 : x1 - xp) - yp) < threshold)
					return true;
			}

			// thresholdSq is computed in int before widening to long, so it assumes a small
			// threshold.
			long thresholdSq = threshold * threshold;
			// Vertices Clause
			if ((x1 - xp) * (x1 - xp) + (y1 - yp) * (y1 - yp) <= thresholdSq)
				return true;
			if ((x2 - xp) * (x2 - xp) + (y2 - yp) * (y2 - yp) <= thresholdSq)
				return true;


			// Line has no area - has already been caught
			if (x1 == x2 && y1 == y2)
				return false;
			// NearLine Clause
			double A = y2 - y1;
			double B = x1 - x2;
			double C = -x2 * A - y2 * B;
			if (((long)((A * xp + B * yp + C) * (A * xp + B * yp + C)/ (A * A + B * B))) > thresholdSq)
				return false;


			if (!extendStart)
			{
				// (a, b) is the line's direction, so a·x + b·y + c is zero on the line through the
				// endpoint that is perpendicular to the segment; the sign shows which side of that
				// endpoint the point is on.
				double a = -B;
				double b = A;

				double c = -a * x1 - b * y1;
				if (a * xp + b * yp + c <= 0)
					return false;
			}
			if (!extendEnd)
			{
				double a = -B;
				double b = A;

				double c = -a * x2 - b * y2;
				if (a * xp + b * yp + c >= 0)
					return false;
			}			

			return true;
		}

		/// <summary>
		/// Checks the four points on the ellipse whose x matches |dx| or whose y matches |dy| for
		/// the slope to the test point. The straight-vertical case is handled first to avoid
		/// dividing by zero.
		/// </summary>
		public static bool PointNearEllipse(Point ellipseMidpoint, int width, int height, Point testPoint, int threshold)
		{
			int cx = ellipseMidpoint.X;
			int cy = ellipseMidpoint.Y;

			if (testPoint.X == cx)
			{
				int dist = Math.Abs(testPoint.Y - cy);
				if (height / 2 + threshold >= dist && dist >= height / 2 - threshold)
					return true;
				return false;
			}

			double a2 = ((double) width)  * ((double) width)  / 4;
			double b2 = ((double) height) * ((double) height) / 4;
	
			double m = ((double)(testPoint.Y - cy)) / ((double)(testPoint.X - cx));
 

			double xsq = a2 * b2 / (b2 + m * m * a2);
			double x = Math.Sqrt(xsq);
			int xx1 = (int) (cx + x);
			int xx2 = (int) (cx - x);

			double ysq = a2 * b2 / (a2 + b2 / m / m); 
			double y = Math.Sqrt(ysq);
			int yy1 = (int) (cy + y);
			int yy2 = (int) (cy - y);

	
			if (Distance(testPoint, new Point(xx1, yy1)) <= threshold)
				return true;
			if (Distance(testPoint, new Point(xx1, yy2)) <= threshold)
				return true;
			if (Distance(testPoint, new Point(xx2, yy1)) <= threshold)
				return true;
			if (Distance(testPoint, new Point(xx2, yy2)) <= threshold)
				return true;

			return false;
		}

		/// <summary>
		/// Normalises the point to the unit circle; a zero width or height gives an infinite or NaN
		/// value.
		/// </summary>
		public static bool PointInEllipse(Point ellipseMidpoint, int width, int height, Point testPoint)
		{
			int cx = ellipseMidpoint.X;
			int cy = ellipseMidpoint.Y;

			double xd = (double) 2 * (testPoint.X - cx)/ width;
			double yd = (double) 2 * (testPoint.Y - cy) / height;
			if (xd < -1 || xd > 1 || yd < -1 || yd > 1)
				return false;
			if (xd * xd + yd * yd > 1)
				return false;
			return true;
		}

		/// <summary>
		/// Find endpoint of infinite ray defined by two given points
		/// running through [end], inside a given clip rectangle
		/// </summary>
		/// <param name="start">Starting point of the ray</param>
		/// <param name="end">End point of the ray</param>
		/// <param name="clipRect">The clip rectangle</param>
		/// <returns>Endpoint of ray</returns>
		public static Point ExtendRayToBoundary(Point start, Point end, Rectangle clipRect)
		{

			if (start == end)
			{
				// Technically we can't tell where the endpoint of this 
				// "ray" is. In practice a "zero-length" ray can only arrive
				// here as:
				// 1. a destination point outside the clip rect
				// 2. a starting point inside the clip rect
				// both of which are semantically similar to a zero length ray.
				return start;
			}

			int dx = end.X - start.X, dy = end.Y - start.Y;
			// First evaluate the gradient [dy/dx] to determine which edge of the 
			// rectangle will be intersected by the ray
			int fieldX = (dx > 0) ? clipRect.Right : clipRect.Left;
			int fieldY = (dy > 0) ? clipRect.Bottom : clipRect.Top;
			// Calculate the distance between the destinationPoint and the two edges
			int resX   = fieldX - end.X;
			int resY   = fieldY - end.Y;
			// The intersection point has to be the one that:
			// 1. Lies between the starting & end points; this is indicated by the gradient
			//    sign pair (dy, dx) = (-, -) or (+, +)
			// 2. The x and y distance from the intersection point satisfies the 1. condition above
			//    which leads to the comparison: abs( resX / dx ) > abs( resY / dy ) (?)
			//    taking the multiplication over  to the other side we have:
			int z = Math.Sign(dx) * Math.Sign(dy);
			// When dx is 0 the ray is vertical, so the y edge is used; this also avoids dividing
			// by dx.
			if ((dx == 0) || ((z * dy * resX > z * dx * resY)))
				return new Point(end.X + resY * dx / dy, fieldY);
			return new Point(fieldX, end.Y + resX * dy / dx);
		}

		public static bool PointNearRect(Rectangle rect, Point test, int threshold)
		{
			return PointNearHLine(rect.Left, rect.Right,  rect.Top,    test, threshold)
				|| PointNearHLine(rect.Left, rect.Right,  rect.Bottom, test, threshold)
				|| PointNearVLine(rect.Left, rect.Top, rect.Bottom, test, threshold)
				|| PointNearVLine(rect.Right, rect.Top, rect.Bottom, test, threshold);
		}

		public static bool PointNearHLine(int x1, int x2, int y, Point test, int threshold)
		{
			int left  = Math.Min(x1, x2);
			int right = Math.Max(x1, x2);

			if (test.Y < y - threshold || test.Y > y + threshold)
				return false;
			if (test.X <  left - threshold || test.X >  right + threshold)
				return false;
			return true;
		}

		public static bool PointNearPoint(int x, int y, Point test, int threshold)
		{
			int dx = test.X - x;
			int dy = test.Y - y;
			return dx * dx + dy * dy <= threshold * threshold;
		}

		public static bool PointNearVLine(int x, int y1, int y2, Point test, int threshold)
		{
			int top =    Math.Min(y1, y2);
			int bottom = Math.Max(y1, y2);

			if (test.X < x - threshold || test.X > x + threshold)
				return false;
			if (test.Y <  top - threshold || test.Y >  bottom + threshold)
				return false;
			return true;
		}

		public static Point MidPoint(Point p1, Point p2)
		{
			return new Point(((p1.X + p2.X) / 2), ((p1.Y + p2.Y) / 2));
		}

		public static Point AddOffsetToPoint(Point p1, Point p2, Point p3)
		{
			return new Point(p1.X + p2.X - p3.X, p1.Y + p2.Y - p3.Y);
		}

		/// <summary>
		/// Sets format alignment and returns the x for a line label. The label goes left of the
		/// line when the start is not extended, right of it when forced right, and centred above it
		/// otherwise. With pad = 1, a right label sits 3 pixels past the rightmost x.
		/// </summary>
		public static int LabelPosition(StringFormat format, int x1, int x2, bool extendStart, bool extendEnd, string alignStr="")
		{
			const int pad = 1;
			int x = Math.Min(x1, x2) - pad;
			if (alignStr == "left" || (alignStr!="right" && !extendStart))
			{
				format.Alignment     = StringAlignment.Far;
				format.LineAlignment = StringAlignment.Center;
				if (extendStart)
					format.LineAlignment = StringAlignment.Far;
			}
			else if (alignStr == "right")
			{
				format.Alignment     = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center; 
				x = Math.Max(x1, x2) + (pad*3);
				if (extendEnd)
					format.LineAlignment = StringAlignment.Far;
			}
			else
			{
				format.Alignment     = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Far;
				x = (x1 + x2) / 2;
			}
			return x;
		}

		public static double Distance(PointF p1, PointF p2)
		{
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
            
        }

		/// <summary>
		/// A line given as y = Gradient·x + Offset. For vertical lines, Gradient is +infinity and
		/// Offset holds the x value.
		/// </summary>
		public struct GradOffset
		{
			public double Gradient;
			public double Offset;
			public bool IsVertical;

			public GradOffset(PointF p1, PointF p2)
			{
                if (p1 == p2)
                    throw new ArgumentException("Points can not be coincident");

                if (p1.X == p2.X)
				{
					IsVertical = true;
					Gradient = Double.PositiveInfinity;
					Offset = p1.X;
				}
				else
				{
					IsVertical = false;
					Gradient = (p2.Y - p1.Y)/(p2.X - p1.X);
					Offset = p1.Y - Gradient * p1.X;
				}
			}

			public GradOffset(double gradient, PointF point)
			{
				if (Double.IsInfinity(gradient))
				{
					Gradient = Double.PositiveInfinity;
					IsVertical = true;
					Offset = point.X;
				}
				else
				{
					{
						IsVertical = false;
						Gradient = gradient;
						Offset = point.Y - Gradient * point.X;
					}
				}
			}

			public bool IsParallel(GradOffset go)
			{
				if (IsVertical && go.IsVertical)
					return true;
				// Gradients are compared exactly, so nearly parallel lines count as intersecting
				// and can give very distant points.
				return go.Gradient  == Gradient && !IsVertical && !go.IsVertical;
			}

			public PointF Intersection(GradOffset go)
			{
				if (IsParallel(go))
					throw new ArgumentException("Parallel lines don't intersect");

				if (IsVertical)
				{
					return new PointF((float) Offset, (float) (go.Offset + go.Gradient * Offset));
				}
				if (go.IsVertical)
				{
					return new PointF((float) go.Offset, (float) (Offset + Gradient * go.Offset));
				}
				else
				{
                    // offset1 + gradient1 . x = offset2 + gradient2 . x
                    double x = (go.Offset - Offset) / (Gradient - go.Gradient);
                    double y = Offset + Gradient * x;
                    return new PointF((float) x, (float) y);
                }
            }

			public override bool Equals(object obj)
			{
				if (!(obj is GradOffset))
					return false;
				GradOffset go = (GradOffset) obj;
				return Gradient == go.Gradient && Offset == go.Offset && IsVertical == go.IsVertical;
			}

			/// <summary>
			/// Matches Equals by combining the same three fields.
			/// </summary>
			public override int GetHashCode()
			{
				return Gradient.GetHashCode() ^ Offset.GetHashCode() ^ IsVertical.GetHashCode();
			}
		}


        /// <summary>
        /// PointF version of the integer ExtendRayToBoundary, without integer truncation.
        /// </summary>
        public static PointF ExtendRayToBoundary(PointF start, PointF end, RectangleF clipRect)
        {

            if (start == end)
            {
                // Technically we can't tell where the endpoint of this 
                // "ray" is. In practice a "zero-length" ray can only arrive
                // here as:
                // 1. a destination point outside the clip rect
                // 2. a starting point inside the clip rect
                // both of which are semantically similar to a zero length ray.
                return start;
            }

            float dx = end.X - start.X, dy = end.Y - start.Y;
            // First evaluate the gradient [dy/dx] to determine which edge of the 
            // rectangle will be intersected by the ray
            float fieldX = (dx > 0) ? clipRect.Right : clipRect.Left;
            float fieldY = (dy > 0) ? clipRect.Bottom : clipRect.Top;
            // Calculate the distance between the destinationPoint and the two edges
            float resX = fieldX - end.X;
            float resY = fieldY - end.Y;
            // The intersection point has to be the one that:
            // 1. Lies between the starting & end points; this is indicated by the gradient
            //    sign pair (dy, dx) = (-, -) or (+, +)
            // 2. The x and y distance from the intersection point satisfies the 1. condition above
            //    which leads to the comparison: abs( resX / dx ) > abs( resY / dy ) (?)
            //    taking the multiplication over  to the other side we have:
            int z = Math.Sign(dx) * Math.Sign(dy);
            if ((dx == 0) || ((z * dy * resX > z * dx * resY)))
                return new PointF(end.X + resY * dx / dy, fieldY);
            return new PointF(fieldX, end.Y + resX * dy / dx);
        }

        public static bool PointNearLine(PointF p1, PointF p2, Point pp, int threshold, bool extendStart, bool extendEnd)
        {
            return PointNearLine(p1.X, p1.Y, p2.X, p2.Y, pp.X, pp.Y, threshold, extendStart, extendEnd);
        }


        public static bool PointNearLine(float x1, float y1, float x2, float y2, float xp, float yp, float threshold, bool extendStart, bool extendEnd)
        {
            if (Math.Abs(Math.Abs(x1 - x2) - Math.Abs(y1 - y2)) <= 1)
            {
                // Line is more or less 45 [degrees]
                if (xp <= Math.Max(x1, x2) &&
                    xp >= Math.Min(x1, x2) &&
                    Math.Abs(y1 + ((x2 - x1) * (y2 - y1) > 0 ? xp - x1 : x1 - xp) - yp) < threshold)
                    return true;
            }

            // Float version of the integer PointNearLine, with the same order of tests.
            float thresholdSq = threshold * threshold;
            // Vertices Clause
            if ((x1 - xp) * (x1 - xp) + (y1 - yp) * (y1 - yp) <= thresholdSq)
                return true;
            if ((x2 - xp) * (x2 - xp) + (y2 - yp) * (y2 - yp) <= thresholdSq)
                return true;


            // Line has no area - has already been caught
            if (x1 == x2 && y1 == y2)
                return false;
            // NearLine Clause
            float A = y2 - y1;
            float B = x1 - x2;
            float C = -x2 * A - y2 * B;
            if (((A * xp + B * yp + C) * (A * xp + B * yp + C) / (A * A + B * B)) > thresholdSq)
                return false;


            if (!extendStart)
            {
                float a = -B;
                float b = A;

                float c = -a * x1 - b * y1;
                if (a * xp + b * yp + c <= 0)
                    return false;
            }
            if (!extendEnd)
            {
                float a = -B;
                float b = A;

                float c = -a * x2 - b * y2;
                if (a * xp + b * yp + c >= 0)
                    return false;
            }

            return true;
        }

        public static bool PointNearHLine(float x1, float x2, float y, Point test, int threshold)
        {
            float left = Math.Min(x1, x2);
            float right = Math.Max(x1, x2);

            if (test.Y < y - threshold || test.Y > y + threshold)
                return false;
            if (test.X < left - threshold || test.X > right + threshold)
                return false;
            return true;
        }

        public static bool PointNearVLine(float x, float y1, float y2, Point test, int threshold)
        {
            float top = Math.Min(y1, y2);
            float bottom = Math.Max(y1, y2);

            if (test.X < x - threshold || test.X > x + threshold)
                return false;
            if (test.Y < top - threshold || test.Y > bottom + threshold)
                return false;
            return true;
        }

        /// <summary>
        /// Get line angle in degrees
        /// </summary>
        public static double GetAngle(Point start, Point end)
        {
            // We want to measure angle counter-clockwise
            // Conventional screen coordinates are upside down 
            // which would measure it clockwise, so we reverse the y's.
            return (start.X == end.X && start.Y == end.Y)
                ? Double.MinValue
                : Math.Atan2(start.Y - end.Y, end.X - start.X) * 180.0 / Math.PI;
        }

    }
}
