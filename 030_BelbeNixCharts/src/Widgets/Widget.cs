/*
 * Defines an abstract base for objects drawn on a chart pane, and the collection a pane uses to
 * hold them. A widget keeps a pen, a pane and a value axis. Its screen positions come from mapping
 * date/value pairs through the pane's time axis and a value axis, which it may borrow from a scale
 * parent. Both constructors run LoadDefaults first, so stored or factory defaults fill the pen and
 * optional interface properties before anything else runs. The collection assigns its pane to
 * inserted widgets, detaches scale children of removed widgets, and tells the pane's axes and
 * chart after each change. It serializes widgets as numbered entries, dropping unserializable ones
 * and, in template mode, those not meant for templates.
 */
using System;
using System.Security.Permissions;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;
using BelbeNix.Data;

namespace BelbeNix.Charts.Widgets
{
	#region Widget
	[Serializable]
	public abstract class Widget : ICloneable, IDisposable, ISerializable, IDefaultSettings
	{
		#region constructor
		protected Widget()
		{
			// LoadDefaults is virtual and runs from the base constructor, so a subclass override
			// and any interface setters it calls execute before the subclass constructor body has
			// run.
			LoadDefaults();
		}
		#endregion

		#region deserialization constructor

		protected Widget(SerializationInfo info, StreamingContext context)
		{
			// Defaults are loaded before DeSerialize so that every field holds a default value
			// before the stored values are applied.
			LoadDefaults();
			// check for a Plot instance created prior to 3.8.3.16070 (which did not have
			// the new SecuritySpecific value) and set the value to false
			if(this is Plot) _securitySpecific = false;
			Serialization.DeSerialize(this, info, context, typeof(Widget));
		}

		#endregion

		#region ISerializable
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(Widget));
		}
		#endregion

		#region IDisposable
		public virtual void Dispose() 
		{}
		#endregion

		#region ICloneable
		public virtual object Clone()
		{
			// MemberwiseClone shares references, so the copy uses the same pane, value axis, scale
			// parent and parent as the original. Only the pen is replaced by a clone, so changing
			// the copy's colour or thickness leaves the original unchanged.
			Widget widget = (Widget) MemberwiseClone();
			widget.Pen = Pen.Clone();
			return widget;
		}
		#endregion

		#region operations

		public abstract void SetAnchor();

		public abstract void MoveFromAnchor(int deltaX, int deltaY);

		public abstract void NudgeWidget(int deltaX, int deltaY);

		public abstract void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY);

		public abstract Cursor HandleCursor(int handle);

		public virtual Point HandlePosition(int handleIndex) {
			// A DateTime.MinValue date and a NaN value mark a missing coordinate. A missing x is
			// placed at the horizontal centre of the time axis and a missing y at the vertical
			// centre of the value axis. Example: with PhysicalLeft 100, PhysicalRight 500, a
			// MinValue date and value 12.5, x is 300 and y is TransformValue(12.5). If both are
			// missing, the result is Point.Empty, which PaintHandles and HandleHitTest treat as no
			// handle.
			DatePrice virtualPos = HandleVirtualPos(handleIndex);
			int xCoord;
			if(virtualPos.X == DateTime.MinValue) {
				if(Double.IsNaN(virtualPos.Y)) return Point.Empty;
				xCoord = (TimeAxis.PhysicalLeft + TimeAxis.PhysicalRight)/2;
			} else {
				xCoord = TimeAxis.TransformTime(virtualPos.X);
			}
			int yCoord;
			if(Double.IsNaN(virtualPos.Y)) {
				yCoord = (ValueAxis.PhysicalTop + ValueAxis.PhysicalBottom)/2;
			} else {
				yCoord = ValueAxis.TransformValue(virtualPos.Y);
			}
			return new Point(xCoord,yCoord);
		}

		public virtual DatePrice HandleVirtualPos(int handleIndex) {
			return DatePrice.Empty;
		}

		public abstract int PlaceOnPane(VirtualPoint[] points);

		public virtual void MoveHandleTo(int handle, DateTime date, double value) {}

		public virtual void MoveHandleTo(int handle, Point point) {}

		public virtual void PaintHandles(DrawInfo di) {
			// Handles are painted in ascending index order. An exception from one handle is
			// swallowed so that the remaining handles still paint.
			for(int i=0; i<Handles; i++) {
				try {
					Point curPoint = HandlePosition(i);
					if(curPoint != Point.Empty)	PaintHandle(di, curPoint);
				} catch {}
			}
		}
		protected void PaintHandle(DrawInfo di, Point curPoint) {
			// With HandleHalfSize 3, a handle at (50,80) is a light grey 6 by 6 square starting at
			// (47,77), outlined in black.
			di.Graphics.FillRectangle(Brushes.LightGray, curPoint.X - Widget.HandleHalfSize, curPoint.Y - Widget.HandleHalfSize, 2*Widget.HandleHalfSize, 2*Widget.HandleHalfSize);
			di.Graphics.DrawRectangle(Pens.Black, curPoint.X - Widget.HandleHalfSize, curPoint.Y - Widget.HandleHalfSize, 2*Widget.HandleHalfSize, 2*Widget.HandleHalfSize);
		}

		public int HandleHitTest(Point testPoint){
			// The search runs from the highest index down, which matches the order PaintHandles
			// draws in. Where handles overlap, the one drawn on top wins. The method returns -1
			// when no handle is hit.
			for(int i = Handles - 1; i >= 0; i--) {
				if(HandleHitTest(testPoint, i)) return i;
			}
			return -1;
		}

		private bool HandleHitTest(Point testPoint, int handleIndex){
			Point point1 = HandlePosition(handleIndex);
			if(point1 == Point.Empty) return false;
			// The hit area is an inclusive square. For a handle at (50,80), (53,77) hits but
			// (54,80) does not.
			if(Math.Abs(testPoint.X - point1.X) > Widget.HandleHalfSize) return false;
			if(Math.Abs(testPoint.Y - point1.Y) > Widget.HandleHalfSize) return false;
			return true;
		}

		public virtual void VirtualPointsChanged() {}

		public abstract VirtualPoint[] VirtualPoints{get;}

		public virtual void CheckHandleOrder() {}

		public abstract int Handles{get;}

		public abstract int PrePlaceRequired {get;}

		// added for 3.9.1 to allow for moving the mouse cursor back to the plot
		// used in DrawArea.ChartControl_MouseUp
		public virtual Cursor MoveCursor() {
			return null;
		}

		// added for version 3.3
		public Widget Parent {
			get {return _parent;}
			set {_parent = value;}
		}

		// added for version 3.3
		public bool Visible {
			get {return _visible;}

			//changed for 3.6.  This will change parent widget visibility by calling CalculateVisibilityForChildren
			set {
				// The parent is notified only when the value actually changes.
				if(_visible != value) {
					_visible = value;
					if(Parent != null)
						Parent.ChildVisibleChanged();
				}
			}
		}
		
		// added for version 3.5
		public bool Removable {
			get {return _removable;}
			set {_removable = value;}
		}

		// added for version 3.1
		public abstract string Name{get;}

		public virtual Color Color {
			get {return Pen.Color;}
			set {Pen.Color = value;}
		}

		public int Thickness {
			// The pen width is truncated to an int, so a width of 1.7 reads back as 1.
			get {return (int) Pen.Width;}
			set {Pen.Width = value;}
		}

		// added for 3.6.2
		public bool AlwaysSnap {
			get {return _alwaysSnap;}
			set {_alwaysSnap = value;}
		}

		// added for version 3.2.7
		public virtual bool AnchorToDate{
			get {return _anchorToDate;}
			set {_anchorToDate = value;}
		}

		// added for version 3.1 to indicate that the widget was / may have been attached to another widget
		public bool MayHaveAttached {
			get {return _mayHaveAttached;}
		}

		// added for version 3.1 to indicate that the widget was / may have been attached to another widget
		public void HasAttached() {
			_mayHaveAttached = true;
		}

		public virtual ChartPane Pane {
			get {return _pane;}
			set {_pane = value;}
		}

		public Widget ScaleParent {
			get {return _scaleParent;}
			set {
				// Clearing the scale parent copies that parent's effective value axis into this
				// widget, so it keeps drawing on the same scale. A new parent that already depends
				// on this widget is rejected; this also rejects the widget itself.
				// OnScaleParentChanged runs after the field is assigned.
				if(value != _scaleParent) {
					if(value == null) {
						if(_scaleParent != null) _valueAxis = _scaleParent.ValueAxis;
					} else if(value.DependsOn(this)) throw new ApplicationException("Cyclic widget dependencies are not allowed.");
					Widget oldScaleParent = _scaleParent;
					_scaleParent = value;
					OnScaleParentChanged(oldScaleParent, _scaleParent);
				}
			}
		}

		protected virtual void OnScaleParentChanged(Widget oldParent, Widget newParent) {}

		public bool DependsOn(Widget ancestor) {
			// The walk starts at this widget, so w.DependsOn(w) is true. The loop ends only
			// because the ScaleParent setter refuses cycles.
			for(Widget w=this; w!=null; w=w.ScaleParent) {
				if(w == ancestor) return true;
			}
			return false;
		}
		
		public ValueAxis ValueAxis {
			get {
				// The getter follows the scale-parent chain, so the effective axis is the root
				// widget's. The setter still writes this widget's own field, which shows only once
				// the scale parent is cleared. The event fires only when the axis reference
				// changes and carries the old and new axes.
				if(_scaleParent != null) return _scaleParent.ValueAxis;
				return _valueAxis;
			}
			set {
				object oldAxis = _valueAxis;
				_valueAxis = value;
				if (_valueAxisChanged != null && oldAxis != value) 
					_valueAxisChanged(this, new PropertyChangedEventArgs(oldAxis, value));
			}
		}

		public event PropertyChangedEventHandler ValueAxisChanged{
			add {_valueAxisChanged += value;}
			remove {_valueAxisChanged -= value;}
		}

		/// <summary>
		/// This public field is the delegate that the ValueAxisChanged accessors add to and remove
		/// from.
		/// </summary>
		[NonSerialized]
		public PropertyChangedEventHandler _valueAxisChanged;
	

		

		public virtual ITimeAxis TimeAxis {
			get {
				// The result is null without a pane. HandlePosition, ClipRect and the other
				// position helpers dereference it, so they need a pane.
				if(_pane != null) return _pane.TimeAxis;
				return null;
			}
		}

		public virtual PenInfo Pen {
			get {return _pen;}
			set {_pen = value;}
		}
		#endregion

		#region virtual Properties

		public virtual bool SnapHandleWithWidget(int handle) { return true; }

		public virtual bool CanSnapToData {
			get {return true;}
		}

		public virtual YesNoEither WidgetIsSecuritySpecific { 
			get {return YesNoEither.Either;} 
		}

		#region public bool SecuritySpecific {get; set;}

		public bool SecuritySpecific {
			get {
				// The widget type decides through WidgetIsSecuritySpecific, and the stored flag is
				// consulted only when the type answers Either. A type answering Yes reads true
				// whatever was last set.
				YesNoEither secSpecific = WidgetIsSecuritySpecific;
				return (secSpecific==YesNoEither.Either) ? _securitySpecific : secSpecific==YesNoEither.Yes;
			}
			set {
				_securitySpecific = value;
			}
		}
		#endregion

		public virtual bool SaveInTemplate{
			// WidgetCollection.GetObjectData uses this in template mode to leave security-specific
			// widgets out of templates.
			get {return !SecuritySpecific;}
		}
	
		#endregion

		#region virtual methods
		// added for 4.3 trading 
		public virtual AxisTagCollection AxisTags { 
			get { return null;}
		}

		public string ToolTip() {
			return ToolTip(Point.Empty);
		}
		public virtual string ToolTip(Point cursor) {
			return Name;
		}

		public override string ToString() {
			return Name;
		}
		#endregion

		#region hit testing

		public bool HitTest(Point testPoint, bool selected) {
			// Uses the shared static DefaultHitRadius, which starts at 4 pixels.
			return HitTest(testPoint, DefaultHitRadius, selected);
		}

		public abstract bool HitTest(Point testPoint, int hitRadius, bool selected);

		protected bool PointInTitleBar(Point testPoint) {
			// Only y is checked. With Pane.Top 200 and a visible title bar 18 high, y from 201 to
			// 217 counts as inside.
			PaneTitleBar ptb = Pane.TitleBar;
			return ptb.Visible 
				&& testPoint.Y > Pane.Top
				&& testPoint.Y < (Pane.Top + ptb.Height);
		}

		public virtual void Selected(Point testPoint) {
		}

		#endregion

		#region painting

		public void Paint(DrawInfo drawInfo) {
			try {
				OnPaint(drawInfo);
			} catch {}		// for 3.8.4  supress exceptions in custom plots / indicators
		}

		/// <summary>
		/// Subclasses draw here; Paint wraps the call.
		/// </summary>
		protected abstract void OnPaint(DrawInfo drawInfo);

		protected void DrawMultiPaneVertLine(DrawInfo di, float x, Pen pen) {
			// An x outside the time axis span draws nothing. Otherwise the same x is drawn from
			// top to bottom of the draw area of every visible pane in the chart.
			if(x < TimeAxis.PhysicalLeft || x > TimeAxis.PhysicalRight) return;
			foreach(ChartPane pane in Pane.Chart.ChartPanes) {
				if(!pane.Visible) continue;
				di.Graphics.DrawLine(pen, x, (float)pane.DrawArea.Top, x, (float)pane.DrawArea.Bottom);
			}
		}

		protected Point GetPosition(VirtualPoint virtualPoint) {
			// Both helpers take x from the integer TransformTime. GetPositionF keeps a fractional
			// y by using TransformValueF.
			return new Point(TimeAxis.TransformTime(virtualPoint.X),
				ValueAxis.TransformValue(virtualPoint.Y));
		}
		protected PointF GetPositionF(VirtualPoint virtualPoint) {
			return new PointF((float)TimeAxis.TransformTime(virtualPoint.X),
				ValueAxis.TransformValueF(virtualPoint.Y));
		}

		// added for 3.8.5
		public virtual void DetatchEverything() {
			// The widget parent and pen are kept; afterwards TimeAxis and ValueAxis return null.
			_scaleParent = null;
			_pane = null;
			_valueAxis = null;
		}

		public virtual bool DependsOn(DataSet dataSet) {
			return false;
		}

		#endregion

		#region properties dialog 

		public virtual DialogResult ShowProperties(IWin32Window owner) {
			// The dialog is bracketed by ManageDialogs(true) and ManageDialogs(false). Property
			// changes raised while it is open are forwarded to the chart through
			// WidgetPropChanged.
			Pane.Chart.ManageDialogs(true);
			WidgetProperties dialog = new WidgetProperties();
			dialog.Widget = this;
			dialog.WidgetPropChanged += new ChartObjectChangedEventHandler(WidgetPropChanged);
			DialogResult returnValue = dialog.ShowDialog(Pane.ChartControl.DialogOwner);
			dialog.Dispose();
			Pane.Chart.ManageDialogs(false);
			return returnValue;
		}

		// added for 3.8.8  propagates properties dialog settings from parent to children
		private void WidgetPropChanged(object sender, ChartObjectChangedEventArgs e)
		{
			// Changes are dropped when the widget has no pane or the pane has no chart.
			if(Pane != null && Pane.Chart != null) Pane.Chart.WidgetPropChanged(sender, e);
		}

		#endregion
	
		#region AdjustToNewScale

		public virtual void AdjustToNewScale(ValueAxis oldAxis, ValueAxis newAxis) {
			// Each point keeps its pixel height: its value is mapped to a pixel on the old axis
			// and back to a value on the new one. Example: if 10 maps to pixel 150 on the old axis
			// and pixel 150 reads as 25 on the new axis, vp.Y becomes 25. A point that throws
			// keeps its old value. VirtualPointsChanged is called once, after all points.
			foreach(VirtualPoint vp in VirtualPoints) {
				try {
					int physY = oldAxis.TransformValue(vp.Y);
					vp.Y = newAxis.TransformPosition(physY);
					vp.SetAnchor();
				} catch {}
			}
			VirtualPointsChanged();
		}

		#endregion

		#region Copy / Paste Points

		public virtual Point[] PreplacePoints_For_Copy_Paste( Point mouse) {
			return null;
		}

		#endregion

		#region helpers

		protected Rectangle ClipRect {
			// The rectangle spans the time axis horizontally and the value axis vertically. Left
			// 60, right 560, top 20 and bottom 320 give (60,20,500,300).
			get {
				int left = TimeAxis.PhysicalLeft;
				int top = ValueAxis.PhysicalTop;
				return new Rectangle(left, top, TimeAxis.PhysicalRight-left, ValueAxis.PhysicalBottom-top);
			}
		}
		protected RectangleF ClipRectF {
			get {
				int left = TimeAxis.PhysicalLeft;
				int top = ValueAxis.PhysicalTop;
				return new RectangleF(left, top, TimeAxis.PhysicalRight-left, ValueAxis.PhysicalBottom-top);
			}
		}
		protected string TickTypeString {
			get {
				// Throws for widgets without IPropertyTickType. Bars gives "bars"; any other tick
				// type gives "calendar days".
				if(!(this is IPropertyTickType)) throw new InvalidOperationException();
				switch(((IPropertyTickType)this).TickType) {
					case TimeDelta.Bars: return "bars";
					default: return "calendar days";
				}
			}
		}

		// added for 3.6.  call for a widget with children which is visible so that children can have visibility and extend set correctly.
		protected virtual void ChildVisibleChanged(){}
	
		#endregion

		#region Load and Save Defaults

		public virtual object GetFactoryDefaultSetting(Setting setting) {
			// Provides the fallback values LoadDefaults passes to Defaults.GetDefault; subclasses
			// override this to add settings or change values.
			switch(setting) {

				case Setting.Color:
					return Color.Blue;
				case Setting.DashStyle:
					return new Dash(DashStyle.Solid);
				case Setting.ExtendBackward:
					return false;
				case Setting.ExtendForward:
					return false;
				case Setting.Font:
					return new FontInfo("Arial", 9.0f);
				case Setting.TickType:
					return TimeDelta.Bars;
				case Setting.ShowLabels:
					return true;
				case Setting.TextBoxShowBorder:
					return false;
				case Setting.TextBoxBackgroundColor:
					return Color.White;
				case Setting.TextBoxBorderColor:
					return Color.Black;
				case Setting.TextBoxShowBackground:
					return false;
				case Setting.Thickness:
					return 0f;
				case Setting.ShowVolume:
					return true;
				case Setting.PanelName:
					return "";
				case Setting.Period:
					return Period.Default;
				case Setting.ShowData:
					return false;
				case Setting.IconSize:
					return IconSize.Small;
				case Setting.IconType:
					return MarkerPlot.BuyIcon;
				case Setting.SaveInTemplate:
					return true;
				case Setting.LockPosition:
					return false;
				case Setting.AlwaysSnap:
					return false;
				case Setting.ShowInDataWindow:
					return true;
				case Setting.MultiPane:
					return false;
				case Setting.AnchorToDate:
					return true;

				default:
					// Settings not listed here, such as Opacity, throw unless a subclass
					// supplies them. LoadDefaults asks for them only when the widget
					// implements the matching interface.
					throw new ApplicationException("Setting \"" + setting.ToString() + "\" unsupported for \"" + GetType().Name +"\"");  
			}
		}


		// added for 3.6.3  moved lots of setting down from Indicator, Plot, etc. to support adding to other types
		protected virtual void LoadDefaults() {
			// Each setting is read from the registry path and key of this widget type, with the
			// factory value as fallback. The factory value is evaluated as an argument on every
			// call, so a setting the override does not support throws even when a stored value
			// exists.
			_pen = new PenInfo(
				(Color)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.Color, typeof(Color), GetFactoryDefaultSetting(Setting.Color)),
				(float)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.Thickness, typeof(float), GetFactoryDefaultSetting(Setting.Thickness)));
			// The pen is built from colour and thickness first; dash pattern and style are then
			// copied from the stored Dash.
			Dash dashStyle = (Dash)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.DashStyle, typeof(Dash), GetFactoryDefaultSetting(Setting.DashStyle));
			_pen.DashPattern = dashStyle.DashPattern;
			_pen.DashStyle = dashStyle.DashStyle;

			//added for 3.6.2
			_alwaysSnap = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.AlwaysSnap, typeof(bool), GetFactoryDefaultSetting(Setting.AlwaysSnap));


			// The interface checks are independent, so a widget implementing several interfaces
			// receives every matching group. The casts expect the stored or factory value to match
			// the declared type.
			if(this is IPropertyExtendForward)
				((IPropertyExtendForward)this).ExtendForward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendForward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendForward));
			if(this is IPropertyExtendBackward)
				((IPropertyExtendBackward)this).ExtendBackward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendBackward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendBackward));
			if(this is IPropertyOpacity)
				((IPropertyOpacity)this).Opacity = (int)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.Opacity, typeof(int), GetFactoryDefaultSetting(Setting.Opacity));
			if(this is IPropertyLabels) {
				IPropertyLabels ipl = (IPropertyLabels)this;
				ipl.Font = (FontInfo)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.Font, typeof(FontInfo), GetFactoryDefaultSetting(Setting.Font));
				ipl.ShowLabels = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ShowLabels, typeof(bool), GetFactoryDefaultSetting(Setting.ShowLabels));
			}

			if(this is IPropertyMultiPane)
				((IPropertyMultiPane)this).MultiPane = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.MultiPane, typeof(bool), GetFactoryDefaultSetting(Setting.MultiPane));

			//added for 3.8.8  Custom Drawing 
			if(this is IPropertyTickType )
				((IPropertyTickType)this).TickType = (TimeDelta)Defaults.GetDefault(WidgetRegistryPath,DefaultsRegKey,Setting.TickType,typeof(TimeDelta),GetFactoryDefaultSetting(Setting.TickType));

			//added for 3.8.8  Textboxes 
			if(this is IPropertyTextBox) {
				// All four text box settings are loaded together for any widget implementing
				// IPropertyTextBox.
				IPropertyTextBox itb = (IPropertyTextBox)this;
				itb.BackgroundColor = (Color)Defaults.GetDefault(WidgetRegistryPath,DefaultsRegKey,
					Setting.TextBoxBackgroundColor, typeof(Color),GetFactoryDefaultSetting(Setting.TextBoxBackgroundColor));

				itb.BorderColor = (Color)Defaults.GetDefault(WidgetRegistryPath,DefaultsRegKey,
					Setting.TextBoxBorderColor, typeof(Color),GetFactoryDefaultSetting(Setting.TextBoxBorderColor));
				
				itb.ShowBackground = (bool)Defaults.GetDefault(WidgetRegistryPath,DefaultsRegKey,
					Setting.TextBoxShowBackground,typeof(bool),GetFactoryDefaultSetting(Setting.TextBoxShowBackground));
				
				itb.ShowBorder = (bool)Defaults.GetDefault(WidgetRegistryPath,DefaultsRegKey,
					Setting.TextBoxShowBorder,typeof(bool),GetFactoryDefaultSetting(Setting.TextBoxShowBorder));

			}

		}

		// added for 3.6.3  set the subkey in the registry based upon the name of the widget class
		public virtual string DefaultsRegKey {
			get {
				string regKey = GetType().Name;
				// Only a trailing "Widget" is removed: "TextWidget" gives "Text", while
				// "TrendLine" is unchanged.
				if(regKey.EndsWith("Widget")) regKey = regKey.Substring(0, regKey.Length-6);  //get rid of "widget" at the end of the type name
				return regKey;
			}
		}

		public string WidgetRegistryPath {
			// For a TextWidget the path is Preferences.RegistryPath followed by \Defaults\Text.
			get {return Preferences.RegistryPath + "\\Defaults\\" + DefaultsRegKey;}
		}
		#endregion

		#region attributes
		[NonSerialized]
		private Widget _parent;
		
		private PenInfo _pen;
		
		[NonSerialized]
		private bool _mayHaveAttached=false;	//true if this PlotSeries was attached to another PlotSeries
		
		private ValueAxis _valueAxis;

		private ChartPane _pane;
		
		private Widget _scaleParent;
		private bool _alwaysSnap;
		
		//Yes, No or Either designates if Widget is specific to a Security
		private bool _securitySpecific = true;
		private bool _removable = true;
		private bool _visible = true;
		protected bool _anchorToDate = false;

		/// <summary>
		/// Gives a 6-pixel handle square and a hit tolerance of 3 pixels either side.
		/// </summary>
		private const int HandleHalfSize = 3;
		
		/// <summary>
		/// Public, static and mutable, so a change applies to every widget.
		/// </summary>
		public static int DefaultHitRadius = 4;

		#endregion
	}
	#endregion

	#region WidgetCollection
	/// <summary>
	/// With a pane, nulls are rejected and each inserted or set widget gets that pane. Without a
	/// pane, nulls are allowed and no pane or chart is notified.
	/// </summary>
	[Serializable]
	public class WidgetCollection : CollectionBase, ISerializable
	{
		#region constructor

		public WidgetCollection() : this(null) {}

		public WidgetCollection(ChartPane pane) {
			_pane = pane;
		}

		#endregion

		#region deserialization constructor

		protected WidgetCollection(SerializationInfo info, StreamingContext context) {

			// Version 0 data lets the Serialization helper restore the list itself. Later versions
			// read the widgets explicitly from the entries written by GetObjectData.
			if (Serialization.GetVersion(info, typeof(WidgetCollection)) == 0) {
				Serialization.DeSerialize(this, info, context, typeof(WidgetCollection), true);
			} else {
				// don't let the framework handle the serialization  (so that we can easily handle non-serializeable widgets)
				Serialization.DeSerialize(this, info, context, typeof(WidgetCollection), false);

				try {
					// Widgets are added straight to InnerList, which bypasses OnInsertComplete. No
					// pane is assigned here and no change is reported.
					InnerList.Clear();  // just to be safe...

					try {
						// An "_list" entry is read first if present, keeping only Widget
						// instances; a failure there is ignored. The numbered entries then follow
						// and skip widgets already added. An exception in the outer block keeps
						// whatever was loaded up to that point.
						ArrayList mm = (ArrayList)info.GetValue("_list", typeof(ArrayList));
						if (mm != null) {
							foreach (object o in mm) {
								if (o != null) {
									if(o is Widget) InnerList.Add((Widget)o);
								}
							}
						}
					} catch {}
				
					int widgetCount = (int)info.GetValue("_widgetCount", typeof(int));
					for (int i=0; i<widgetCount; i++) {
						Widget w = (Widget)info.GetValue("_w" + i.ToString(), typeof(Widget));
						if(!InnerList.Contains(w)) InnerList.Add(w);
					}
				} catch {}
			}
		}
		#endregion
		
		#region ISerializable

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			// Writing version 1 makes the deserialization constructor take the numbered-entry
			// branch.
			Serialization.SetVersion(info, 1, typeof(WidgetCollection));

			// don't let the framework handle the serialization (so that we can easily handle non-serializeable widgets)
			Serialization.Serialize(this, info, context, typeof(WidgetCollection), false);

			ArrayList mm = new ArrayList(InnerList);
			// must check for template serialization
			if(context.Context == SerializeMode.Template && !Preferences.TemplateSaveWidgets) {
				mm = new ArrayList();
				foreach(Widget w in InnerList) if(w.SaveInTemplate) mm.Add(w);
			}
			// don't serialize non-serializeable items
			for (int i=mm.Count-1; i>-1; i--) {
				if (mm[i] != null && !mm[i].GetType().IsSerializable) mm.RemoveAt(i);
			}

			// serialize the list
			info.AddValue("_widgetCount", mm.Count);
			// Three widgets are written as "_widgetCount" 3 plus "_w0", "_w1" and "_w2".
			for (int i=0; i<mm.Count; i++) info.AddValue("_w" + i.ToString(), mm[i]);
		}
		#endregion

		#region operations

		public int Add(Widget value) {
			// Null is rejected only when the collection belongs to a pane; the same rule applies
			// to Insert and the indexer.
			if(value == null && _pane != null) throw new ArgumentNullException("value");
			return List.Add(value);
		}

		public void Insert(int index, Widget value) {
			if(value == null && _pane != null) throw new ArgumentNullException("value");
			List.Insert(index, value);
		}
	
		/// <summary>
		/// Before List.Remove runs, an indicator plot's HUD is taken off the price pane.
		/// List.Remove then triggers OnRemoveComplete.
		/// </summary>
		public void Remove(Widget value) {
			// added for 4.4.2 to remove meter HUDs when the indicator is removed
			if(value is IndicatorPlot && _pane != null && _pane.Chart != null) _pane.Chart.PricePane.removeHUD_By_Widget(value);

			List.Remove(value);
		}

		public void CopyTo(Widget[] array, int index) {
			List.CopyTo(array, index);
		}

		public Widget this[int index] { 
			get { return (Widget) List[index]; }
			set { 
				// be sure not to store null in this list
				if(value == null && _pane != null) throw new ArgumentNullException("value");
				List[index] = value; 
			}
		}

		public bool Contains(Widget value) {
			return List.Contains(value);
		}

		// Return the index in the collection of the specified widget.
		// This method is useful for determining the display order of plots.
		public int IndexOf(Widget value) {
			return List.IndexOf(value);
		}
		#endregion

		// added for 3.9.1
		public void Swap(int index1, int index2) {
			try {
				// The flag blocks a nested swap and makes CheckChildren return early, so the
				// replaced widget's scale children keep their parent. Index1 is written through
				// InnerList without events. Index2 is written through List, which raises
				// OnSetComplete once to assign the pane and notify.
				if(_suppressChecks) throw new InvalidOperationException("Already in swap!");
				_suppressChecks = true;
				object temp = List[index1];
				InnerList[index1] = InnerList[index2];
				List[index2] = temp;
			} finally {
				_suppressChecks = false;
			}
		}

		public PlotCollection Plots {
			get {
				// The cache is built on first use, and OnChanged resets it to null after each
				// change.
				if(_plots == null) _plots = new PlotCollection(this);
				return _plots;
			}
		}
		[NonSerialized]
		private PlotCollection _plots;

		#region change handling

		protected override void OnClearComplete() {
			// Clear notifies even when WithoutEvent is set, and it does not detach scale children
			// or prune datasets.
			OnChanged();
		}

		protected override void OnInsertComplete(int index, object value) {
			// The pane is assigned even when WithoutEvent is set; only the notification is
			// skipped.
			if(_pane != null) ((Widget)value).Pane = _pane;
			if(!WithoutEvent) OnChanged();
		}

		protected override void OnRemoveComplete(int index, object value) {
			// Removing a widget clears ScaleParent on widgets that used it. Removing a Plot or
			// DataAwareWidget asks the chart control to prune datasets.
			if(_pane != null) {
				CheckChildren((Widget)value);
				//check to complete removal of datasets once calculation is completed.
				if(value is Plot || value is DataAwareWidget)
					if(_pane.ChartControl != null)
						_pane.ChartControl.RemoveRedundantDatasets();
			}
			if(!WithoutEvent) OnChanged();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue) {
			// A replaced widget is handled like a removed one. The new widget gets the pane, and
			// this path always notifies, whatever WithoutEvent says.
			if(_pane != null)	{
				((Widget)newValue).Pane = _pane;
				CheckChildren((Widget)oldValue);
				if(oldValue is Plot || oldValue is DataAwareWidget)
					if(_pane.ChartControl != null)
						_pane.ChartControl.RemoveRedundantDatasets();
			}
			OnChanged();
		}

		private void OnChanged() {
			// The plots cache is dropped even without a pane; the axis list and chart are updated
			// only when a pane exists.
			_plots = null;
			if(_pane != null) {
				_pane.ValueAxes.UpdateAxisList();
				if(_pane.Chart != null) _pane.Chart.PaneWidgetCollectionChanged(_pane);
			}
		}

		private void CheckChildren(Widget parent) {
			// Children are matched by their ScaleParent reference. Clearing it through the setter
			// makes each child keep the removed widget's value axis.
			if(_suppressChecks || parent == null) return;
			foreach(Widget w in InnerList) {
				if(w != null && w.ScaleParent == parent) w.ScaleParent = null;
			}
		}
		#endregion
		
		#region attributes
		private ChartPane _pane;
		[NonSerialized] 
		private bool _suppressChecks;
		/// <summary>
		/// When set, the insert and remove handlers skip OnChanged; clear and set still notify.
		/// </summary>
		[NonSerialized] 
		public bool WithoutEvent;
		#endregion
	}
	#endregion
}
