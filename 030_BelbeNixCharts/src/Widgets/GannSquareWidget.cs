/*
 * Draws a Gann square: a rectangle between the start and end points, with an optional fill and a
 * fixed set of 20 construction lines. GetLines builds the lines from the two corners and their
 * midpoint. OnPaint draws them and HitTest checks against them, so both always use the same
 * geometry. The fill uses the pen colour with Opacity as its alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Adds a Gann Square to the display
    /// </summary>
    [Serializable]
    public class GannSquareWidget : RectangleWidget, ISerializable
    {		
		#region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Widget"/> class.
        /// </summary>
		public GannSquareWidget() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class from a serialized stream.
		/// </summary>
        protected GannSquareWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            Serialization.DeSerialize(this, info, context, typeof(GannSquareWidget));
		}
 
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
            Serialization.Serialize(this, info, context, typeof(GannSquareWidget));
		}

		#endregion

        #region IRenderable

        public override string Name { get { return "Gann Square"; } }
		#endregion

        #region GannLine

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            Point left = GetPosition(_start);
            Point right = GetPosition(_end);

            // With a fill, any point strictly inside the rectangle is a hit. Otherwise only points
            // near one of the lines count.
            if (Opacity > 0 && testPoint.X > Math.Min(left.X, right.X) && testPoint.X < Math.Max(left.X, right.X)
                && testPoint.Y > Math.Min(left.Y, right.Y) && testPoint.Y < Math.Max(left.Y, right.Y))
                return true;


            foreach (LineInfo l in GetLines())
            {
                // The lines are tested as finite segments, not extended rays.
                if (Geometry.PointNearLine(l.start, l.end, testPoint, hitRadius, false, false))
                    return true;
            }


            return false;
        }
        
        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (Opacity > 0)
            {
                Point left = GetPosition(_start);
                Point right = GetPosition(_end);
                // top and bottom are the two remaining corners. Passing them to MakeRect gives the
                // same rectangle as the start and end points.
                Point top = new Point(right.X, left.Y);
                Point bottom = new Point(left.X, right.Y);

                Rectangle r = Geometry.MakeRect(top, bottom);
                using (Pen pen = di.CreatePen(Pen))
                {
                    // Opacity is used as the alpha channel, so it must be within 0 to 255 for
                    // Color.FromArgb.
                    using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color)))
                        g.FillRectangle(brush, r);
                }
            }
            using (Pen pen = di.CreatePen(Pen))
            {
                using (Pen pen2 = di.CreatePen(Pen))
                {
                    using (Pen pen3 = di.CreatePen(Pen))
                    {
                        foreach (LineInfo l in GetLines())
                        {
                            // Each line's col picks one of three pens, all made from the same Pen
                            // setting.
                            Pen pen1 = pen;
                            switch (l.col)
                            {
                                case 0:
                                    pen1 = pen;
                                    break;
                                case 1:
                                    pen1 = pen2;
                                    break;
                                case 2:
                                    pen1 = pen3;
                                    break;
                            }
                            g.DrawLine(pen1, l.start, l.end);
                        }
                    }
                }
            }


            g.SmoothingMode = SmoothingMode.None;
        }

        private LineInfo[] GetLines()
        {
            Point left = GetPosition(_start);
            Point right = GetPosition(_end);
            // The midpoint uses integer division, so odd spans round toward zero.
            Point middle = new Point((left.X + right.X)/2, (left.Y + right.Y)/2);


            // Each LineInfo takes its x values from its 1st and 3rd points and its y values from
            // its 2nd and 4th. Slots 0 to 3 are the four edges; for example, slot 0 runs from
            // (left.X,left.Y) to (left.X,right.Y).
            LineInfo[] l1 = new LineInfo[20];
            //ltl
            l1[0] = new LineInfo(left, left, left, right, 0);
            l1[1] = new LineInfo(right, left, right, right, 0);
            l1[2] = new LineInfo(left, left, right, left, 0);
            l1[3] = new LineInfo(left, right, right, right, 0);
            //mm
            l1[4] = new LineInfo(left, middle, middle, left, 1);         
            l1[5] = new LineInfo(right, middle, middle, right, 1);         
            l1[6] = new LineInfo(left, middle, middle, right, 1);         
            l1[7] = new LineInfo(right, middle, middle, left, 1);
            l1[8] = new LineInfo(middle, left, middle, right, 1); 
            l1[9] = new LineInfo(left, middle, right, middle, 1);
            //lr
            l1[11] = new LineInfo(left, left, right, right, 2);          
            l1[10] = new LineInfo(left, left, right, middle, 2);          
            l1[12] = new LineInfo(left, left, middle, right, 2);          
            l1[13] = new LineInfo(right, right, left, middle, 2);         
            l1[14] = new LineInfo(right, right, middle, left, 2);         
            l1[15] = new LineInfo(left, right, right, left, 2); 
            l1[16] = new LineInfo(left, right, middle, left, 2);         
            l1[17] = new LineInfo(left, right, right, middle, 2);         
            l1[18] = new LineInfo(right, left, left, middle, 2);         
            l1[19] = new LineInfo(right, left, middle, right, 2);      

            return l1;
        }
        #endregion

        private struct LineInfo
        {
            public Point start;
            public Point end;
            public int col;
            /// <summary>
            /// The constructor mixes coordinates from its arguments: start takes x from x1 and y
            /// from y1, and end takes x from x2 and y from y2. col selects the pen group.
            /// </summary>
            public LineInfo(Point x1, Point y1, Point x2, Point y2, int col)
            { start = new Point(x1.X, y1.Y); end = new Point(x2.X, y2.Y); this.col = col; }
        }
    }
}
