using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelbeNix.Charts.Widgets {
	/// <summary>
	/// Summary description for VertLineWidget.
	/// </summary>
	[Serializable]
	public class VertLineWidget:Widget, ISerializable, IPropertyNoValueScale, IPropertyMultiPane
	{
		#region Member Variables ================================================

		/// <summary>
		/// Horizontal anchor point defines the vertical line.
		/// </summary>
		HorzVirtualPoint _point;
		
		/// <summary>
		/// Whether to draw in multi pane mode.
		/// </summary>
		bool _multiPane;
		
		/// <summary>
		/// Extra information displayed next to this is ToolTip.
		/// </summary>
		string _label;
		
		#endregion Member Variables =============================================

		/// <summary>
		/// Default constructor.
		/// </summary>
		public VertLineWidget() {
		}

		#region Serializable Interface ==========================================

		/// <summary>
		/// Constructor for deserializing
		/// </summary>
		protected VertLineWidget(SerializationInfo info, StreamingContext context) : base(info, context) {
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(VertLineWidget));
		}

		/// <summary>
		/// Serialize the fields of this widget.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(VertLineWidget));
		}

		#endregion Serializable Interface =======================================
		
		#region Properties =======================================================

		/// <summary>
		/// The widget title.
		/// </summary>
		public override string Name { get { return "Vertical Line"; } }

		public override bool CanSnapToData { get { return false; } }

		/// <summary>
		/// Number of handles.
		/// </summary>
		public override int Handles { get { return 1; } }

		/// <summary>
		/// The vertical line spans the entire pane.
		/// </summary>
		public bool MultiPane {
			get { return _multiPane; }
			set { _multiPane = value; }
		}

		/// <summary>
		/// IPropertyLabel
		/// </summary>
		public string Label {
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Gets and sets the time.
		/// </summary>
		public DateTime Time {
			get { return _point.X; }
			set {
				// Setting the time before placement creates the point; reading it while _point is
				// null throws.
				if (_point == null)	_point = new HorzVirtualPoint(value, "Line");
				else _point.X = value;
			}
		}
		
		/// <summary>
		/// Gets the ToolTip text for the widget.
		/// </summary>
		public override string ToolTip(Point cursor) {
			string label = "";
			if (_label != null) label = _label + "\r\n";
			// {1:d} and {1:t} both format the same date argument, giving a short date and a short
			// time line.
			return label + String.Format("{0}\r\nDate: {1:d}\r\nTime: {1:t}", Name, _point.X);
		}

		/// <summary>
		/// Scan Date and Start Dates are security independent and positioned based on TimeFrame.
		/// </summary>
		bool IsScanDateLine {
			// The labels "Scan Date" and "Start Date" are matched exactly, case included; any
			// other label makes an ordinary line.
			get { return _label != null && (_label == "Scan Date" || _label == "Start Date"); }
		}
		
		/// <summary>
		/// Based on _label.
		/// </summary>
		public override YesNoEither WidgetIsSecuritySpecific {
			get { return IsScanDateLine ? YesNoEither.No : YesNoEither.Either; }
		}
		
		/// <summary>
		/// Based on _label.
		/// </summary>
		public bool PositionLocked {
			// Only "Scan Date" is locked. "Start Date" is still a scan-date line but can be moved.
			get { return IsScanDateLine && _label != "Start Date"; }
		}

		/// <summary>
		/// Based on _label.
		/// </summary>
		public override bool SaveInTemplate {
			// Scan-date lines are never saved in templates, whatever the base setting is.
			get { return !IsScanDateLine && base.SaveInTemplate; }
		}

		/// <summary>
		/// Number of points to initially place.
		/// </summary>
		public override int PrePlaceRequired { get { return 1; } }

		/// <summary>
		/// Gets the virtual points for properties
		/// </summary>
		public override VirtualPoint[] VirtualPoints {
			// A new single-item array is built on every call, so replacing an item in it does not
			// change _point.
			get { return new VirtualPoint[] {_point}; }
		}

		#endregion Properties ====================================================

		/// <summary>
		/// Set up the widget's anchor point(s) after initial placing on the pane.
		/// </summary>
		/// <param name="points">Mouse clicked points when widget was initially placed.</param>
		/// <returns>The number of actual mouse clicks that are required.</returns>
		public override int PlaceOnPane(VirtualPoint[] points) {
			// Only the time of the first click is kept; any value coordinate is dropped.
			_point = new HorzVirtualPoint(points[0], "Line");
			return 0; // finished
		}

		/// <summary>
		/// Keyboard arrow keys are used to nudge a selected widget.
		/// </summary>
		/// <param name="deltaX">Number of pixels left/right.</param>
		/// <param name="deltaY">Number of pixels up/down.</param>
		public override void NudgeWidget(int deltaX, int deltaY) {
			// Locked lines ignore nudges, and the vertical delta is always ignored.
			if (PositionLocked) return;
			_point.NudgeLeftRight(deltaX, TimeAxis);
		}

		#region Move =============================================================

		/// <summary>
		/// Drag and drop handling:
		/// 1. MouseDown event calls SetAnchor.
		/// 2. MouseMove event calls MoveFromAnchor repeatedly during the drag.
		/// </summary>
		public override void SetAnchor() {
			_point.SetAnchor();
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
			if (PositionLocked) return;
			_point.MoveXFromAnchor(deltaX, TimeAxis);
		}

		/// <summary>
		/// Drag and drop handling.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY) {
			if (PositionLocked) return;
			// With a single handle, moving the handle is the same as moving the whole line.
			MoveFromAnchor(deltaX, deltaY);
		}

		/// <summary>
		/// Used by orders.
		/// </summary>
		public override void MoveHandleTo(int handle, DateTime date, double value) {
			if (PositionLocked) return;
			_point.X = date;
		}

		#endregion Move ==========================================================

		#region Cursors ==========================================================

		/// <summary>
		/// Gets the position of the given handle for displaying ToolTip.
		/// </summary>
		public override DatePrice HandleVirtualPos(int handleIndex) {
			// NaN stands for the value because a vertical line has no price.
			return new DatePrice(_point.X, Double.NaN);
		}

		/// <summary>
		/// Gets the cursor for the given handle.
		/// </summary>
		public override Cursor HandleCursor(int handle) {
			return MoveCursor();
		}

		/// <summary>
		/// Gets the cursor for moving the widget.
		/// </summary>
		public override Cursor MoveCursor() {
			// The default cursor shows that a locked line cannot be dragged.
			return (PositionLocked) ? Cursors.Default : Cursors.SizeWE;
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
			int time = TimeAxis.TransformTime(_point.X);
			// Only the horizontal distance counts, so a hit can land anywhere along the height of
			// the pane.
			return Math.Abs(testPoint.X - time) <= hitRadius;
		}
		
		/// <summary>
		/// Paints the widget's handles.
		/// </summary>
		public override void PaintHandles(DrawInfo di) {
			base.PaintHandles(di);
			
			// label date on front pane
			TimeAxis.DrawTag(di, Time, Color);
		}
		
		/// <summary>
		/// Paints the widget on the pane.
		/// </summary>
		protected override void OnPaint(DrawInfo di) {
			int time = TimeAxis.TransformTime(_point.X);
			Graphics g = di.Graphics;
			// label near bottom of pane
			if (_label != null) {
				using (Brush brush = di.CreateBrush(Pen.Color)) {
					using (Font font = di.CreateFont("Arial", 7)) {
						using (StringFormat format = new StringFormat()) {
							format.Alignment = StringAlignment.Far;
							format.LineAlignment = StringAlignment.Far;
							try {
								// The label is aligned bottom-right against the line at the pane's
								// bottom edge. Any drawing exception is swallowed so the label
								// never stops the rest of the painting.
								di.DrawString(_label, font, brush, time,
									ValueAxis.PhysicalBottom, format, Pane.BackColor);
							} catch {}
						}
					}
				}
			}
			// The label is still drawn on every pane; in multi-pane mode only the line is left to
			// OnPaintMultiPane.
			if (_multiPane) return; // multi pane is painted elsewhere
			// line
			using (Pen pen = di.CreatePen(Pen)) {
				g.DrawLine(pen, time, ValueAxis.PhysicalTop, time, ValueAxis.PhysicalBottom);
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Paints the line in a new pane which spans the entire chart.
		/// </summary>
		public void OnPaintMultiPane(DrawInfo di) {
			// line
			int time = TimeAxis.TransformTime(_point.X);
			using (Pen pen = di.CreatePen(Pen)) {
				DrawMultiPaneVertLine(di, time, pen);
			}
		}

		#endregion Tests and Painting ============================================

		#region IFactoryDefaults Members

		public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting){
			// New vertical lines span all panes by default.
			if (setting == BullCharts.Common.Setting.MultiPane) return true;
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
            // The line has one point, so the mouse position alone places it.
            return new[] { mouse };
        }
    }
}
