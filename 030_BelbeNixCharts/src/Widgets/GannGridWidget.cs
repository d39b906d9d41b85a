/*
 * Draws and hit-tests a Gann grid: two families of parallel diagonals that cover the whole chart
 * area. Both families pass through the start point. The start-to-end pixel offset sets their slope
 * and horizontal spacing, while the rise and run handling comes from the base Gann line. HitTest
 * and OnPaint use the same integer line placement, so they must change together.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Adds a Gann Grid to the display
    /// </summary>
    [Serializable]
    public class GannGridWidget : GannLineWidget, ISerializable
    {		

		#region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Widget"/> class.
        /// </summary>
		public GannGridWidget() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class from a serialized stream.
		/// </summary>
        protected GannGridWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            Serialization.DeSerialize(this, info, context, typeof(GannGridWidget));
		}
 
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
            Serialization.Serialize(this, info, context, typeof(GannGridWidget));
		}

		#endregion

        #region IRenderable

        public override string Name { get { return "Gann Grid"; } }

        #endregion

        #region GannLine

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Hit tests with a radius more than one below the default never match the grid.
            if (hitRadius < DefaultHitRadius - 1)
                return false;

            UpdateEndPoint();
            Point start = GetPosition(_start);
            Point end = GetPosition(_end);

            // Only the size of the offset is used, so flipping rise or run does not change the
            // grid.
            int xGrid = Math.Abs(end.X - start.X);
            int yGrid = Math.Abs(end.Y - start.Y);

            // A zero span would leave no slope and would divide by zero below.
            if (xGrid == 0 || yGrid == 0)
                return false;

            int inTop = ValueAxis.PhysicalTop;
            int inBottom = ValueAxis.PhysicalBottom;
            int inLeft = TimeAxis.PhysicalLeft;
            int inRight = TimeAxis.PhysicalRight;

            // yShift is how far a diagonal moves sideways from the top to the bottom of the chart.
            // With xGrid = 20, yGrid = 20 and a 300-pixel height, it is 300.
            int yShift = xGrid * (inBottom - inTop) / yGrid;
            // This is the x where the down-right diagonal through start meets the top edge. For
            // start (100,150), top 0 and a 1:1 slope, it is -50.
            int x = start.X + (inTop - start.Y) * xGrid / yGrid; // test diagonals moving down

            // Stepping left by whole grid spacings keeps lines aligned with start. In the example,
            // x stops at -300, the first line whose bottom end lies at or left of the chart's left
            // edge.
            while (x + yShift > inLeft)
                x -= xGrid;  // move x left to get all lines on screen

            // Lines are tested at each spacing until their top end passes the right edge, so every
            // visible diagonal is checked.
            while (x < inRight)
            {
                if (Geometry.PointNearLine(x, inTop, x + yShift, inBottom, testPoint.X, testPoint.Y, hitRadius, false, true))
                    return true;
                x += xGrid;
            }
            // For the up-right family, x is where the diagonal through start meets the bottom
            // edge; the line then rises to the top at x + yShift.
            x = start.X + (start.Y - inBottom) * xGrid / yGrid; // test lines moving up

            while (x + yShift > inLeft)
                x -= xGrid;  // move x left to get all lines on screen

            while (x < inRight)
            {
                if (Geometry.PointNearLine(x, inBottom, x + yShift, inTop, testPoint.X, testPoint.Y, hitRadius, false, true))
                    return true;
                x += xGrid;
            }

            return false;
        }

        protected override void OnPaint(DrawInfo di)
        {
            UpdateEndPoint();

			Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The spacing, slope and line placement below repeat HitTest exactly, so the drawn
            // lines are the ones that can be hit.
            using (Pen pen = di.CreatePen(Pen))
            {
                Point start = GetPosition(_start);
                Point end = GetPosition(_end);

                int xGrid = Math.Abs(end.X - start.X);
                int yGrid = Math.Abs(end.Y - start.Y);
                if (xGrid == 0 || yGrid == 0)
                    return;

                int inTop = ValueAxis.PhysicalTop;
                int inBottom = ValueAxis.PhysicalBottom;
                int inLeft = TimeAxis.PhysicalLeft;
                int inRight = TimeAxis.PhysicalRight;

                int yShift = xGrid * (inBottom - inTop) / yGrid;
                int x = start.X + (inTop - start.Y) * xGrid / yGrid; // diagonals moving down

                while (x + yShift > inLeft)
                    x -= xGrid;  // move x left to get all lines on screen

                while (x < inRight)
                {
                    g.DrawLine(pen, x, inTop, x + yShift, inBottom);
                    x += xGrid;
                }
                x = start.X + (start.Y - inBottom) * xGrid / yGrid; // lines moving up

                while (x + yShift > inLeft)
                    x -= xGrid;  // move x left to get all lines on screen

                while (x < inRight)
                {
                    g.DrawLine(pen, x, inBottom, x + yShift, inTop);
                    x += xGrid;
                }
            }
            g.SmoothingMode = SmoothingMode.None;
        }

        #endregion
    }
}
