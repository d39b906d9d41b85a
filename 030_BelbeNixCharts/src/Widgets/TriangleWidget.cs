using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelbeNix.Charts.Widgets {
	/// <summary>
	/// Summary description for TriangleWidget.
	/// </summary>
	[Serializable]
	public class TriangleWidget:Widget, ISerializable, IPropertyOpacity
	{
		#region Member Variables ================================================
		
		/// <summary>
		/// Alpha value for filling the triangle area.
		/// </summary>
		int _opacity;
		
		/// <summary>
		/// Three anchor points define the triangle.
		/// </summary>
		VirtualPoint[] _anchor = new VirtualPoint[3];

		#endregion Member Variables =============================================
		
		/// <summary>
		/// Constructor
		/// </summary>
		public TriangleWidget() {}

		/// <summary>
		/// Deep copy clone.
		/// </summary>
		public override object Clone() {
			// The clone gets a fresh, empty anchor array, so it never shares VirtualPoint objects
			// with the source; its corners stay null until PlaceOnPane fills them.
			TriangleWidget cp = (TriangleWidget)base.Clone();
			cp._anchor = new VirtualPoint[3];
			return cp;
		}

		#region Serializable Interface ==========================================

		/// <summary>
		/// Constructor for deserializing
		/// </summary>
		protected TriangleWidget(SerializationInfo info, StreamingContext context) : base(info, context) {
			// The base constructor restores the Widget fields first; this call then restores only
			// the fields declared on TriangleWidget.
			Utils.Serialization.DeSerialize(this, info, context, typeof(TriangleWidget));
		}

		/// <summary>
		/// Serialize the fields of this widget.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			// Base fields are written before this type's own, matching the order the deserializing
			// constructor reads them back.
			Utils.Serialization.Serialize(this, info, context, typeof(TriangleWidget));
		}

		#endregion Serializable Interface =======================================

		#region Public properties ===============================================

		/// <summary>
		/// The widget title.
		/// </summary>
		public override string Name { get { return "Triangle"; } }

		/// <summary>
		/// Number of handles.
		/// </summary>
		public override int Handles { get { return 3; } }

		/// <summary>
		/// IPropertyOpacity
		/// </summary>
		public int Opacity {
			get { return _opacity; }
			set { _opacity = value; }
		}

		/// <summary>
		/// Number of points to initially place.
		/// </summary>
		public override int PrePlaceRequired { get { return 3; } }

		/// <summary>
		/// Gets the virtual points for properties
		/// </summary>
		public override VirtualPoint[] VirtualPoints {
			get { return _anchor; }
		}
        #endregion Public properties ============================================

        /// <summary>
        /// Set up the widget's anchor point(s) after initial placing on the pane.
        /// </summary>
        /// <param name="points">Mouse clicked points when widget was initially placed.</param>
        /// <returns>The number of actual mouse clicks that are required.</returns>
        public override int PlaceOnPane(VirtualPoint[] points) {
			for (int h = 0; h < 3; ++h) {
				// Expects at least three points; fewer throw IndexOutOfRangeException. Corners are
				// labelled from 1, so index 0 becomes "Corner 1".
				_anchor[h] = new VirtualPoint(points[h], String.Format("Corner {0}", h + 1));
			}
            // The count returned here differs per widget: 2 for the triangle, 0 for the vertical
            // line, 1 for the ruler.
            return 2; // finished
        }
    
		/// <summary>
		/// Keyboard arrow keys are used to nudge a selected widget.
		/// </summary>
		/// <param name="deltaX">Number of pixels left/right.</param>
		/// <param name="deltaY">Number of pixels up/down.</param>
		public override void NudgeWidget(int deltaX, int deltaY) {
			for (int h = 0; h < 3; ++h) {
				// Each corner moves by the same pixel delta, so the shape keeps its size and
				// angles and is only shifted.
				_anchor[h].NudgeLeftRight(deltaX, TimeAxis);
				_anchor[h].NudgeUpDown(deltaY, ValueAxis);
			}
		}

		#region Move =============================================================

		/// <summary>
		/// Drag and drop handling:
		/// 1. MouseDown event calls SetAnchor.
		/// 2. MouseMove event calls MoveFromAnchor repeatedly during the drag.
		/// </summary>
		public override void SetAnchor() {
			for (int h = 0; h < 3; ++h) {
				// Every corner must record its anchor before MoveFromAnchor runs, because the
				// moves are measured from these saved positions rather than added up step by step.
				_anchor[h].SetAnchor();
			}
		}

		/// <summary>
		/// Drag and drop handling:
		/// 1. MouseDown event calls SetAnchor.
		/// 2. MouseMove event calls MoveFromAnchor repeatedly during the drag.
		/// 3. MouseUp event marks pane for update and calls finishMove.
		/// </summary>
		/// <param name="deltaX">Number of pixels left/right.</param>
		/// <param name="deltaY">Number of pixels up/down.</param>
		public override void MoveFromAnchor(int deltaX, int deltaY) {
			for (int h = 0; h < 3; ++h) {
				_anchor[h].MoveXFromAnchor(deltaX, TimeAxis);
				_anchor[h].MoveYFromAnchor(deltaY, ValueAxis);
			}
		}
		
		/// <summary>
		/// Drag and drop handling.
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="deltaX">Number of pixels left/right.</param>
		/// <param name="deltaY">Number of pixels up/down.</param>
		public override void MoveHandleFromAnchor(int handle, int deltaX, int deltaY) {
			// Only one corner moves; handle must be 0 to 2, or the array index throws.
			_anchor[handle].MoveXFromAnchor(deltaX, TimeAxis);
			_anchor[handle].MoveYFromAnchor(deltaY, ValueAxis);
		}

		/// <summary>
		/// Used by orders.
		/// </summary>
		public override void MoveHandleTo(int handle, DateTime date, double value) {
			_anchor[handle].X = date;
			_anchor[handle].Y = value;
		}

		#endregion Move ==========================================================

		#region Cursors ==========================================================

		/// <summary>
		/// Gets the position of the given handle for displaying ToolTip.
		/// </summary>
		public override DatePrice HandleVirtualPos(int handleIndex) {
			return _anchor[handleIndex].DatePrice;
		}
		
		/// <summary>
		/// Gets the cursor for the given handle.
		/// </summary>
		public override Cursor HandleCursor(int handle) {
			return Cursors.SizeAll;
		}
		
		#endregion Cursors =======================================================

		#region Tests and Painting ===============================================

		/// <summary>
		/// Returns whether the test point is within given pixel distance of the widget.
		/// For lines, also returns false if beyond line end or start.
		/// </summary>
		/// <param name="testPoint">The point to check against.</param>
		/// <param name="hitRadius">Pixel radius from the test point to allow a hit.</param>
		/// <param name="selected">True if the widget is selected.</param>
		/// <returns>True if the widget is within pixel range of the test point.</returns>
		public override bool HitTest(Point testPoint, int hitRadius, bool selected) {
			// visible part of line, no handle test
			Point ptLeft = GetPosition(_anchor[0]);
			Point ptMid = GetPosition(_anchor[1]);
			Point ptRight = GetPosition(_anchor[2]);
			// Edges are tested first, so a click on the outline counts as a hit even when the fill
			// is transparent.
			if (Geometry.PointNearLine(ptLeft, ptMid, testPoint, hitRadius, false, false)) return true;
			if (Geometry.PointNearLine(ptMid, ptRight, testPoint, hitRadius, false, false)) return true;
			if (Geometry.PointNearLine(ptRight, ptLeft, testPoint, hitRadius, false, false)) return true;
			// inside region
			if (Opacity > 0 && hitRadius == DefaultHitRadius) {
				using (GraphicsPath path = new GraphicsPath(FillMode.Alternate)) {
					Point[] lines = {ptLeft, ptMid, ptRight, ptLeft};
					path.AddLines(lines);
					if (path.IsVisible(testPoint)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Paints the widget on the pane.
		/// </summary>
		protected override void OnPaint(DrawInfo di) {
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Point ptLeft = GetPosition(_anchor[0]);
			Point ptMid = GetPosition(_anchor[1]);
			Point ptRight = GetPosition(_anchor[2]);
			using (Pen pen = di.CreatePen(Pen)) {
				// The fill uses the pen colour with Opacity as its alpha (0 to 255);
				// Color.FromArgb throws outside that range. At 0 no fill is drawn, only the
				// outline.
				if (Opacity > 0) using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color))) {
					using (GraphicsPath path = new GraphicsPath(FillMode.Alternate)) {
						Point[] lines = {ptLeft, ptMid, ptRight, ptLeft};
						path.AddLines(lines);
						g.FillPath(brush, path);
					}
				}
				g.DrawLine(pen, ptLeft, ptMid);
				g.DrawLine(pen, ptMid, ptRight);
				g.DrawLine(pen, ptRight, ptLeft);
			}
			// The smoothing mode is put back because the Graphics object is shared by later
			// painting.
			g.SmoothingMode = SmoothingMode.None;
		}
	
		#endregion Tests and Painting ============================================

        #region IFactoryDefaults Members

        public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting) {
            // New triangles start with no fill.
            if (setting == BullCharts.Common.Setting.Opacity) return 0;
            return base.GetFactoryDefaultSetting(setting);
        }

        #endregion

        /// <summary>
        /// For widgets that have multiple anchor points (like a triangle), we might not have a single
        /// click point to reliably set the mouse location for copy and paste.  So this function is used
        /// to let the widget preplace its points - this provides a better experience for copying and pasting.
        /// </summary>
        /// <param name="mouse"></param>
        /// <returns></returns>
        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            var points = new Point[_anchor.Length];
            // The first corner goes at the mouse position; the others keep their current pixel
            // offsets from the first. Example: corners at (10,10),(30,10),(20,40) with the mouse
            // at (100,100) give (100,100),(120,100),(110,130).
            points[0] = mouse;

            var ptLeft = GetPosition(_anchor[0]);
            for (int i = 1; i < _anchor.Length; i++)
            {
                var ptMid = GetPosition(_anchor[i]);
                var deltaX = ptMid.X - ptLeft.X;
                var deltaY = ptMid.Y - ptLeft.Y;
                points[i] = new Point(mouse.X + deltaX, mouse.Y + deltaY);
            }

            return points;
        }
    }
}
