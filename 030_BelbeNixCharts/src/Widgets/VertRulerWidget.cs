using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;


using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets {
	/// <summary>
	/// Summary description for VertRulerWidget.
	/// </summary>
	[Serializable]
	public class VertRulerWidget:Widget, ISerializable, IPropertyLabels
	{
		#region Member Variables ================================================

		/// <summary>
		/// Virtual Start and End price points.
		/// </summary>
		protected VertVirtualPoint _start, _end;
		
		/// <summary>
		/// Virtual date point at end of ruler.
		/// </summary>
		protected HorzVirtualPoint _time;
		
		/// <summary>
		/// Set by constructor and used in drawing mode.
		/// </summary>
		bool _percentMode;
		
		/// <summary>
		/// Display the ruler with labels.
		/// </summary>
		bool _showLabels;
		
		/// <summary>
		/// Font and style for labels.
		/// </summary>
		FontInfo _font;

		#endregion Member Variables =============================================

		/// <summary>
		/// Constructor
		/// </summary>
		public VertRulerWidget() {
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="percentMode">Percent or value.</param>
		public VertRulerWidget(bool percentMode) {
			_percentMode = percentMode;
			// Only this constructor loads the defaults; the parameterless one leaves _font null
			// until Font is set.
			LoadDefaults();
		}

		#region Serializable Interface ==========================================

		/// <summary>
		/// Constructor for deserializing
		/// </summary>
		protected VertRulerWidget(SerializationInfo info, StreamingContext context) : base(info, context) {
			Utils.Serialization.DeSerialize(this, info, context, typeof(VertRulerWidget));
		}

		/// <summary>
		/// Serialize the fields of this widget.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(VertRulerWidget));
		}
		
		#endregion Serializable Interface =======================================
		
		#region Public properties ================================================
		
		/// <summary>
		/// Number of handles.
		/// </summary>
		public override int Handles { get { return 2; } }
		
		/// <summary>
		/// Virtual start point.
		/// </summary>
		public VertVirtualPoint Start { get { return _start; } }
		
		/// <summary>
		/// Virtual end point.
		/// </summary>
		public VertVirtualPoint End { get { return _end; } }
		
		/// <summary>
		/// Virtual date point.
		/// </summary>
		public HorzVirtualPoint Time { get { return _time; } }
		
		/// <summary>
		/// Percent uses a horizontal line as scale instead of diagonal lines.
		/// </summary>
		public bool PercentMode { get { return _percentMode; } }
		
		/// <summary>
		/// Name of the widget.
		/// </summary>
		public override string Name { get { return _percentMode ? "Percent Ruler" : "Value Ruler"; } }
	
		/// <summary>
		/// IPropertyLabels
		/// </summary>
		public bool ShowLabels {
			get { return _showLabels; }
			set { _showLabels = value; }
		}

		/// <summary>
		/// IPropertyLabels
		/// </summary>
		public FontInfo Font {
			get { return _font; }
			set {
				// A null font is rejected because OnPaint builds the label font from _font.
				if (value == null) throw new ArgumentNullException();
				_font = value;
			}
		}
		
		#endregion Public properties =============================================
		
		/// <summary>
		/// Gets the ToolTip text for the current cursor position.
		/// </summary>
		/// <param name="cursor">Current mouse position.</param>
		public override string ToolTip(Point cursor) {
			return Name +
				"\r\nDiff: " + FormattedValue() +
				"\r\nMin: " + Math.Min(_start.Y, _end.Y).ToString(ValueAxis.FormatString) +
				"\r\nMax: " + Math.Max(_start.Y, _end.Y).ToString(ValueAxis.FormatString);
		}

		/// <summary>
		/// For the start handle we snap to the right price/value.
		/// </summary>
		public override bool SnapHandleWithWidget(int handle) {
			// Only the start handle snaps with the widget; the end handle moves freely.
			return (handle == 0);
		}

		/// <summary>
		/// Number of points to initially place.
		/// </summary>
		public override int PrePlaceRequired { get { return 2; } }
		
		/// <summary>
		/// Gets the virtual points for properties
		/// </summary>
		public override VirtualPoint[] VirtualPoints {
			get { return new VirtualPoint[] {_start, _end, _time}; }
		}

		/// <summary>
		/// Set up the widget's anchor point(s) after initial placing on the pane.
		/// </summary>
		/// <param name="points">Mouse clicked points when widget was initially placed.</param>
		/// <returns>The number of actual mouse clicks that are required.</returns>
		public override int PlaceOnPane(VirtualPoint[] points) {
			_start = new VertVirtualPoint(points[0], "Start");
			_end = new VertVirtualPoint(points[1], "End");
			// The ruler's time comes from the first click only, so the second click sets only the
			// end value.
			_time = new HorzVirtualPoint(points[0], "Ruler");
			return 1; // finished
		}

		/// <summary>
		/// Keyboard arrow keys are used to nudge a selected widget.
		/// </summary>
		/// <param name="deltaX">Number of pixels left/right.</param>
		/// <param name="deltaY">Number of pixels up/down.</param>
		public override void NudgeWidget(int deltaX, int deltaY) {
			_start.NudgeUpDown(deltaY, ValueAxis);
			_end.NudgeUpDown(deltaY, ValueAxis);
			// Horizontal nudges move only the shared time; vertical nudges shift both ends by the
			// same amount, keeping the measured difference.
			_time.NudgeLeftRight(deltaX, TimeAxis);
		}

		#region Move =============================================================

		/// <summary>
		/// Drag and drop handling:
		/// 1. MouseDown event calls SetAnchor.
		/// 2. MouseMove event calls MoveFromAnchor repeatedly during the drag.
		/// </summary>
		public override void SetAnchor() {
			_start.SetAnchor();
			_end.SetAnchor();
			_time.SetAnchor();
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
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
			_time.MoveXFromAnchor(deltaX, TimeAxis);
		}

		/// <summary>
		/// Drag and drop handling.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY) {
			switch (handleIndex) {
				// horizontal movement = no change
				case 0: _start.MoveYFromAnchor(deltaY, ValueAxis); break;
				case 1: _end.MoveYFromAnchor(deltaY, ValueAxis); break;
				// Handle 2 is the time point and is never moved on its own; any unknown index is
				// ignored.
				default: return; // we should never get a move for handle 2
			}
		}
		
		/// <summary>
		/// Used by orders.
		/// </summary>
		public override void MoveHandleTo(int handle, DateTime date, double value) {
			((handle == 0) ? _start : _end).Y = value;
			// Whichever handle is moved, the ruler's shared time is always changed too.
			_time.X = date;
		}

		#endregion Move ==========================================================

		#region Cursors ==========================================================

		/// <summary>
		/// Gets the position of the given handle for displaying ToolTip.
		/// </summary>
		public override DatePrice HandleVirtualPos(int handleIndex) {
			return new DatePrice(_time.X, handleIndex == 0 ? _start.Y : _end.Y);
		}

		/// <summary>
		/// Gets the cursor for the given handle.
		/// </summary>
		public override Cursor HandleCursor(int handle) {
			return Cursors.SizeNS;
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
			int ptStart = ValueAxis.TransformValue(_start.Y);
			int ptEnd = ValueAxis.TransformValue(_end.Y);
			return Geometry.PointNearVLine(TimeAxis.TransformTime(_time.X), ptStart, ptEnd, testPoint, hitRadius);
		}
		
		/// <summary>
		/// Paints the widget's handles.
		/// </summary>
		public override void PaintHandles(DrawInfo di) {
			Graphics g = di.Graphics;
			int ptStart = ValueAxis.TransformValue(_start.Y);
			int ptEnd = ValueAxis.TransformValue(_end.Y);
			// dotted line across chart
			using (Pen pen = di.CreateHandlePen()) {
				g.DrawLine(pen,
					TimeAxis.PhysicalLeft, ptStart, TimeAxis.PhysicalRight, ptStart);
				g.DrawLine(pen,
					TimeAxis.PhysicalLeft, ptEnd, TimeAxis.PhysicalRight, ptEnd);
			}
			base.PaintHandles(di);
			ValueAxis.DrawTag(di, _start.Y, Color);
			ValueAxis.DrawTag(di, _end.Y, Color);
		}
		
		/// <summary>
		/// Paints the widget on the pane.
		/// </summary>
		protected override void OnPaint(DrawInfo di) {
			Graphics g = di.Graphics;
			using (Pen pen = di.CreatePen(Pen)) {
				int ptStart = ValueAxis.TransformValue(_start.Y);
				int ptEnd = ValueAxis.TransformValue(_end.Y);
				int ptTime = TimeAxis.TransformTime(_time.X);
				g.DrawLine(pen, ptTime, ptStart, ptTime, ptEnd);
				// The arrow size is 3 pixels, signed so the arrowhead points toward the end. When
				// both ends share a pixel row the sign is 0, so the arrow lines shrink to points.
				int arrow = Math.Sign(ptEnd - ptStart)*3;
				g.DrawLine(pen, ptTime - arrow, ptEnd - arrow, ptTime, ptEnd);
				g.DrawLine(pen, ptTime + arrow, ptEnd - arrow, ptTime, ptEnd);
				if (_percentMode) {
					// Percent mode marks the start with a flat bar; value mode uses a second
					// arrowhead pointing back toward the start.
					g.DrawLine(pen, ptTime - arrow, ptStart, ptTime + arrow, ptStart);
				} else {
					g.DrawLine(pen, ptTime - arrow, ptStart + arrow, ptTime, ptStart);
					g.DrawLine(pen, ptTime + arrow, ptStart + arrow, ptTime, ptStart);
				}
				if (_showLabels) {
					string val = FormattedValue();
					// The label sits at the midpoint of the ruler and is centred on it vertically.
					Point center = new Point(ptTime, (ptStart + ptEnd)/2);
					using (Font font = di.CreateFont(_font)) {
						using (Brush brush = new SolidBrush(pen.Color)) {
							using (StringFormat format = new StringFormat()) {
								format.LineAlignment = StringAlignment.Center;
								di.DrawString(val, font, brush, center, format, Pane.BackColor);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Gets the string for display the metric the ruler measures.
		/// </summary>
		private string FormattedValue() {
			if (_percentMode) {
				// A zero start value would divide by zero, so an empty string is shown instead.
				if (_start.Y == 0) return "";
				// The change is signed and relative to the start. Example: start 50, end 55 gives
				// 10.000%; end 45 gives -10.000%.
				double percent = 100.0*(_end.Y - _start.Y)/_start.Y;
				return percent.ToString("N3") + "%";
			} else {
				// The value difference is always shown as a positive number in the axis format.
				return Math.Abs(_start.Y - _end.Y).ToString(ValueAxis.FormatString);
			}
		}

		#endregion Tests and Painting ============================================

		#region IFactoryDefaults Members
		public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting){
			if (setting == BullCharts.Common.Setting.ShowLabels) return true;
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
	        var points = new Point[2];

	        var ptStart = GetPosition(_start);
	        var ptEnd = GetPosition(_end);

	        // The end keeps its pixel offset from the start. The two share a time, so deltaX is
	        // normally 0; example: start at y 80 and end at y 40 with the mouse at (200,150) give
	        // (200,150) and (200,110).
	        var deltaX = ptEnd.X - ptStart.X;
	        var deltaY = ptEnd.Y - ptStart.Y;

	        points[0] = mouse;
	        var mouseEnd = new Point(mouse.X + deltaX, mouse.Y + deltaY);
	        points[1] = mouseEnd;

	        return points;
        }
    }
}
