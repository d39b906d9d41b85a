/*
 * Draws two kinds of alert line on a chart pane, a horizontal line and a sloped trend line, each
 * backed by an IAlertObject that it keeps in step with the line's position. Placing either line
 * first raises the cancellable BeforeAlertLinePlacing event. It then copies the chart's symbol
 * into the alert and switches the condition field to volume on the volume pane. The horizontal
 * line writes its Value as the alert target and opens the alert's properties form, unless
 * ShowProps was cleared. The trend line takes two points and turns them into a slope per bar, then
 * projects a target value at the newest bar. SyncObject pulls the alert's stored values back into
 * the line, and both paint with the alert's pen.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;

using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullAlert;

using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.Serialization;


namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Summary description for AlertLineWidget
	/// </summary>
	public class AlertLineWidget : HorzLineWidget, IObjectContainer
	{
		/// <summary>
		/// The alert this line shows. The parameterless constructor leaves it null, and OnPaint,
		/// PlaceOnPane, Clone and ToolTip dereference it without a check, so it must be set before
		/// those run.
		/// </summary>
		private IAlertObject _alertObject = null;

		/// <summary>
		/// When false, the next PlaceOnPane skips the properties dialog and sets this back to true,
		/// so clearing it affects one placement only.
		/// </summary>
		public bool ShowProps = true;

		public AlertLineWidget()
		{

		}

		/// <summary>
		/// alertObject must not be null, because its AlertTargetValue seeds the base line's value
		/// before the field is assigned.
		/// </summary>
		public AlertLineWidget(IAlertObject alertObject)
			: base(alertObject.AlertTargetValue)
		{
			this._alertObject = alertObject;
		}

		#region BeforeAlertLinePlacing event

		/// <summary>
		/// Handlers receive this widget in the event args and can set Cancel to stop placement
		/// before anything is changed.
		/// </summary>
		public new event BeforeWidgetPlacingEventHandler BeforeAlertLinePlacing;

		#endregion


		public override string Name
		{
			get
			{
				return "Alert Line";
			}
		}

		
		#region IObjectContainer Members

		/// <summary>
		/// The setter ignores its value, so the contained alert can only come from the constructor
		/// or Clone.
		/// </summary>
		public object ContainedObject
		{
			get
			{
				return _alertObject;
			}
			set
			{

			}
		}

		/// <summary>
		/// Works in the opposite direction to AlertLineMoved: the alert's stored target moves the
		/// line, and Value is only assigned when it differs.
		/// </summary>
		public void SyncObject()
		{
			if (_alertObject != null && _alertObject.AlertTargetValue != Value)
				Value = _alertObject.AlertTargetValue;
		}

		#endregion

		public override YesNoEither WidgetIsSecuritySpecific
		{
			get
			{
				return YesNoEither.No;
			}
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			base.MoveFromAnchor(deltaX, deltaY);
		}

		/// <summary>
		/// Call this one if MoveFromAnchor or NudgeWidget is not called
		/// </summary>
		public void UpdateAlertTargetValue()
		{
			this.AlertLineMoved();
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			// The pen is built from the alert's pen info on every paint, so a colour or style
			// change on the alert shows at the next repaint.
			using (Pen pen = di.CreatePen(_alertObject.AlertPenInfo))
			{
				int yPos = ValueAxis.TransformValue(Value);
				try
				{
					g.DrawLine(pen, TimeAxis.PhysicalLeft, yPos, TimeAxis.PhysicalRight, yPos);
				}
				catch
				{
					//if desired pen is no longer valid, skip drawing since no pens available
				}
			}
		}

		/// <summary>
		/// While the alert has pen info, the getter reports that colour, so a colour set here is
		/// stored on the base but not returned.
		/// </summary>
		public override Color Color
		{
			get
			{
				if (_alertObject != null && _alertObject.AlertPenInfo != null)
					return _alertObject.AlertPenInfo.Color;
				else return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}

		public override AxisTagCollection AxisTags
		{
			get
			{
				AxisTagCollection rval = new AxisTagCollection();
				AxisTag a = new AxisTag(_alertObject.AlertPenInfo.Color, ValueAxis);
				a.Position = Value;
				// pane will fade this when it's not currentPaneKey
				a.Fade = 0f;
				rval.Add(a);

				return null;
			}
		}

		public override DialogResult ShowProperties(IWin32Window owner)
		{
			DialogResult result = DialogResult.Cancel;
			// ManageDialogs(true) and (false) bracket the modal form. The owner argument is not
			// used: the form is parented to the chart control's DialogOwner. Without an alert or
			// form the result stays Cancel.
			Pane.Chart.ManageDialogs(true);
			if (_alertObject != null && _alertObject.PropertiesForm != null)
				result = _alertObject.PropertiesForm.ShowDialog(Pane.ChartControl.DialogOwner);
			Pane.Chart.ManageDialogs(false);

			return result;
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			if (BeforeAlertLinePlacing != null)
			{
				BeforeWidgetPlacingEventArgs ce = new BeforeWidgetPlacingEventArgs(this);
				BeforeAlertLinePlacing.Invoke(this, ce);
				if (ce.Cancel)
					return Placement.CancelPlacement;
			}

			/*If the alert object is not updated with the chart's symbol before placing,
			 * set it to the chart's symbol
			*/
			if (_alertObject.AlertSymbol != Pane.Chart.Symbol)
			{
				_alertObject.AlertSymbol = Pane.Chart.Symbol;
			}

			// Only the first point is used. The alert's target is then taken from Value, after the
			// point has been set.
			Point = new VertVirtualPoint(points[0], "AlertLine");
			_alertObject.AlertTargetValue = this.Value;
			// On the volume pane the alert's condition is switched to volume instead of price.
			if (Pane == Pane.Chart.VolumePane )
			{
				_alertObject.ConditionField = PriceField.Volume;
			}

			if (!ShowProps)
			{
				ShowProps = true;
				return Placement.DontDragWidget;
			}

			// Cancelling the dialog cancels the whole placement. Otherwise the line is placed
			// without a drag.
			if (ShowProperties(null) == DialogResult.Cancel)
				return Placement.CancelPlacement;
			
			return Placement.DontDragWidget;
		}

		public override object Clone()
		{
			AlertLineWidget rval = (AlertLineWidget)base.Clone();

			// The copy gets its own clone of the alert, so editing one widget's alert does not
			// change the other's.
			rval._alertObject = (IAlertObject)_alertObject.Clone();

			return rval;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			base.NudgeWidget(deltaX, deltaY);
			// After the base moves the line, the new Value is pushed to the alert.
			AlertLineMoved();
		}

		public override string ToolTip(Point cursor)
		{
			// The tooltip text comes wholly from the alert, given the time axis format string.
			return _alertObject.GetTooltip(TimeAxis.FormatString);
		}

		private void AlertLineMoved()
		{
			if (_alertObject != null)
				_alertObject.AlertTargetValue = Value;
		}
	}
	/// <summary>
	/// This version of tool puts line on left and labels on right of line
	/// </summary>
	public class AlertSlopeLineWidget : LineWidget, IObjectContainer
	{
		/// <summary>
		/// With both ends extended the line is drawn as an infinite line through its two points.
		/// </summary>
		public AlertSlopeLineWidget()
		{
			_format = LineFormat.InfiniteLine;
			_extendEnd = _extendStart = true;
		}

		public AlertSlopeLineWidget(IAlertObject alertObject)
		{
			_alertObject = alertObject;
			_format = LineFormat.InfiniteLine;
			_extendEnd = _extendStart = true;

			// Rebuilds the two anchors from the alert's stored dates and values, so an existing
			// alert is shown where it was set.
			_start = new VirtualPoint(_alertObject.StartDate, _alertObject.StartValue, "");
			_end = new VirtualPoint(_alertObject.EndDate, _alertObject.EndValue, "");
		}

		/// <summary>
		/// Value change per bar, set by updateAlertParameters; it stays 0 until that runs.
		/// </summary>
		private double _slope = 0;

		public double Slope
		{
			get { return _slope; }
		}

		IAlertObject _alertObject = null;

		#region BeforeAlertLinePlacing event

		public new event BeforeWidgetPlacingEventHandler BeforeAlertLinePlacing;

		#endregion
		#region Serializable

		/// <summary>
		/// GetObjectData implementation for ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <exclude/>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(AlertSlopeLineWidget));
		}
		#endregion
		#region IObjectContainer Members

		public object ContainedObject
		{
			get
			{
				return _alertObject;
			}
			set
			{
			}
		}

		/// <summary>
		/// Restores the anchors from the alert; slope and target value are not recomputed here.
		/// </summary>
		public void SyncObject()
		{
            if (_alertObject != null)
            {
                _start = new VirtualPoint(_alertObject.StartDate, _alertObject.StartValue, "");
                _end = new VirtualPoint(_alertObject.EndDate, _alertObject.EndValue, "");
            }
		}

		#endregion

		public override YesNoEither WidgetIsSecuritySpecific
		{
			get
			{
				return YesNoEither.No;
			}
		}

		public override string Name
		{
			get
			{
				return "Alert Trend Line";
			}
		}

		/// <summary>
		/// Null when the scale parent is not a Plot.
		/// </summary>
		public BelbeNix.Charts.Data.DataSet DataSet
		{
			get
			{
				Plot plot = ScaleParent as Plot;

				if (plot == null)  //shouldn't happen, but could          
					return null;

				return plot.DataSet;
			}
		}

		/// <summary>
		/// Absolute bar count from the start point to the time of the last data row. It needs a
		/// DataSet with at least one row. Example: a start 10 bars before the newest bar gives 10.
		/// </summary>
		private double getBarRange()
		{
			DataSet dataSet = DataSet;

			int timeCol = IntervalCol.Time;
			DateTime lastDate = (DateTime)dataSet[dataSet.Count - 1, timeCol];
			return Math.Abs(TimeAxis.TicksBetween(_start.X, lastDate, TimeDelta.Bars));
		}


		/// <summary>
		/// Handle 0 moves the start and handle 1 the end; any other index is ignored. The alert is
		/// not updated here.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			switch (handleIndex)
			{
				case 0:
					_start.MoveXFromAnchor(deltaX, TimeAxis);
					_start.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				case 1:
					_end.MoveXFromAnchor(deltaX, TimeAxis);
					_end.MoveYFromAnchor(deltaY, ValueAxis);
					break;

			}
		}

		/// <summary>
		/// Writes the line's geometry into the alert. Slope is value change per bar between the
		/// anchors, and the target is the line projected to the newest bar. Example: start 10.0 and
		/// end 12.0 four bars apart give slope 0.5; with the newest bar 10 bars after the start,
		/// the target is 10.0 + 0.5 × 10 = 15.0.
		/// </summary>
		public void updateAlertParameters()
		{

			Point p1 = this.GetPosition(_start);
			Point p2 = this.GetPosition(_end);

			double pixel_per_bar = getPixelPerBar(p1.X, p2.X, Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars)));
			double deltaX = getBarRange();

			_slope = getSlope(GetPosition(_start), GetPosition(_end));

			// Set alert parameters
			_alertObject.AlertLineType = 1;
			_alertObject.Slope = _slope;
			_alertObject.StartDate = _start.X;
			_alertObject.StartValue = _start.Y;
			_alertObject.EndDate = _end.X;
			_alertObject.EndValue = _end.Y;
			_alertObject.Period = getPeriod(TimeAxis.Period);

			_alertObject.AlertTargetValue = calcValueBySlope(pixel_per_bar, deltaX, _slope);
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			if (BeforeAlertLinePlacing != null)
			{
				BeforeWidgetPlacingEventArgs ce = new BeforeWidgetPlacingEventArgs(this);
				BeforeAlertLinePlacing.Invoke(this, ce);
				if (ce.Cancel)
					return Placement.CancelPlacement;
			}

			// Placement needs two points: start and end.
			_start = new VirtualPoint(points[0], "Start");
			_end = new VirtualPoint(points[1], "End");

			if (_start.X == _end.X)  // can't just support this, blows up
				return Placement.CancelPlacement;

			//forces alert list recalculation
			if (_alertObject != null)
			{



				if (_alertObject.AlertSymbol != Pane.Chart.Symbol)
				{
					_alertObject.AlertSymbol = Pane.Chart.Symbol;
				}


				if (_alertObject.AlertSymbol != Pane.Chart.Symbol)
					_alertObject.AlertSymbol = Pane.Chart.Symbol;
			}

			// Runs only after _start and _end are set, since it reads both to fill the alert.
			updateAlertParameters();
			_alertObject.Period = getPeriod(TimeAxis.Period);
			
			if (Pane == Pane.Chart.VolumePane)
			{
				_alertObject.ConditionField = PriceField.Volume;
			}
			
			return 1;
		}

		/// <summary>
		/// Clone us
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			AlertSlopeLineWidget rval = (AlertSlopeLineWidget)base.Clone();

			rval._alertObject = (IAlertObject)_alertObject.Clone();

			return rval;
		}

		/// <summary>
		/// Day, Week, Month, Quarter and Year map to 0 to 4; any other period falls back to 0, the
		/// same as Day.
		/// </summary>
		private int getPeriod(Period p)
		{

			switch (p)
			{
				case Period.Day: // Daily 
					return 0;
				case Period.Week:
					return 1;
				case Period.Month:
					return 2;
				case Period.Quarter:
					return 3;
				case Period.Year:
					return 4;

				default:
					return 0;


			}

		}

		/// <summary>
		/// Return pixel_per_bar deltaX deltaY slope
		/// </summary>
		/// <param name="x1"></param>
		/// <param name="x2"></param>
		/// <param name="numBar"></param>
		/// <returns></returns>
		private double getPixelPerBar(int x1, int x2, double numBar)
		{

			// Example: x1 = 100, x2 = 160 over 12 bars gives 5 pixels per bar.
			double px_per_bar = Math.Abs((x2 - x1) / numBar);

			return (px_per_bar);

		}

		private double calcValueBySlope(double pixel_per_bar, double deltaX, double slope)
		{
			double result = 0.0;
			// Straight-line projection from the start anchor: value = start Y + slope × bars from
			// the start.
			result = _start.Y + slope * (deltaX);  // relative results expected

			return result;
		}

		private double getSlope(Point p1, Point p2)
		{
			double result = 0.0;
			// The slope is in value per bar, not pixels. Example: 10.0 to 12.0 over 4 bars gives
			// 0.5.
			if (_start.X != _end.X)
				result = ((_end.Y - _start.Y) / Convert.ToDouble(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars)));

			return (result);
		}

		/// <summary>
		/// Same dialog bracketing as the horizontal line, returning Cancel when there is no alert
		/// or form.
		/// </summary>
		public override DialogResult ShowProperties(IWin32Window owner)
		{
			DialogResult result = DialogResult.Cancel;
			Pane.Chart.ManageDialogs(true);
			if (_alertObject != null && _alertObject.PropertiesForm != null)
				result = _alertObject.PropertiesForm.ShowDialog(Pane.ChartControl.DialogOwner);
			Pane.Chart.ManageDialogs(false);

			return result;
		}

		protected override void OnPaint(DrawInfo di)
		{
			// set the extend props if SetLineValueExtend wasn't called
			InitExtendProp();
			Graphics g = di.Graphics;
			// This makes lines look better
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = di.CreatePen(_alertObject.AlertPenInfo))
			{
				PointF p1 = GetPositionF(_start);
				PointF p2 = GetPositionF(_end);
				PointF ep1 = p1;
				PointF ep2 = p2;
				try
				{
					// Each extension casts a ray from the opposite point through this end out to
					// ClipRectF, so with both set the line runs edge to edge across the visible
					// area.
					if (_extendStart)
						ep1 = Geometry.ExtendRayToBoundary(p2, p1, ClipRectF);
					if (_extendEnd)
						ep2 = Geometry.ExtendRayToBoundary(p1, p2, ClipRectF);

					g.DrawLine(pen, ep1, ep2);
				}
				catch
				{
					//if desired pen is no longer valid, skip drawing since no pens available
				}
			}

			// The Graphics is shared with later painting, so anti-aliasing is switched back off.
			g.SmoothingMode = SmoothingMode.None;

		}

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			// Factory defaults extend the line both ways, matching what the constructors set.
			if (setting == Setting.LineExtendToNewest)
				return true;
			else if (setting == Setting.LineExtendToOldest)
				return true;

			return base.GetFactoryDefaultSetting(setting);
		}

	}
}
