using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Common;
#pragma warning disable 169

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// A Widget representing a horizontal line.
	/// </summary>
	[Serializable]
  public class HorzLineWidget : Widget, ISerializable
	{
		// serialized fields (do not rename)
    bool _locked;

    VertVirtualPoint _point;

    string _name = "Horizontal Line";

		/// <summary>Default constructor.</summary>
		public HorzLineWidget()
		{
		}

		/// <summary>Parameterised constructor. Creates point and sets value.</summary>
		/// <param name="yValue">The value to place the line at.</param>
		public HorzLineWidget(Double yValue) : this()
		{
			_point = new VertVirtualPoint(yValue, "Line");
		}

		/// <summary>
		/// Parameterised constructor. Creates point and sets value, given a widget name
		/// </summary>
		/// <param name="yValue">The value to place the line at.</param>
		/// <param name="name">Widget name</param>
		public HorzLineWidget(double yValue, string name) : this(yValue)
		{
			_name = name;
		}

		/// <summary>Deserialisation constructor.</summary>
		protected HorzLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(HorzLineWidget));
		}

		/// <summary>Implementation of ISerializable interface.</summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(HorzLineWidget));
		}

		/// <summary>Property gets/sets this widget's point.</summary>
    protected VertVirtualPoint Point
		{
			get { return _point; }
			set { _point = value; }
		}

		/// <summary>Override. Returns the widget name, "Horizontal Line" by default.</summary>
    public override string Name
		{
			get { return _name; } 
		}

		
    public override bool CanSnapToData
    {
      get
      {
        return false;
      }
    }

		/// <summary>Override. Returns 1.</summary>
    public override int Handles
		{
			get{return 1;}
		}

  
		/// <summary>
		/// Returns or sets this widget's value.
		/// </summary>
    public Double Value
    {
      get { return _point.Y; }
      set { _point.Y = value; }
    }

		public override string ToolTip(Point cursor)
		{
			// The value is formatted with the value axis format, so it matches the axis labels.
			return String.Format("{0}\r\nValue: {1}", this.Name, this._point.Y.ToString(ValueAxis.FormatString));
		}

    public bool Locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
			}
		}

    public void LoadDefaults(string indicatorRegPath)
    {
      // The defaults key includes the line's current value, so lines at different prices keep
      // separate saved defaults; the key must be built after the point exists, since Value reads
      // _point.Y.
      string defsKey = DefaultsRegKey + Value;
      // store defaults
      Pen = new PenInfo(
        (Color)Defaults.GetDefault(indicatorRegPath, defsKey, Setting.BorderColor_HorzLineWidget, typeof(Color), GetFactoryDefaultSetting(Setting.BorderColor_HorzLineWidget)),
        (float)Defaults.GetDefault(indicatorRegPath, defsKey, Setting.BorderThickness_HorzLineWidget, typeof(float), GetFactoryDefaultSetting(Setting.BorderThickness_HorzLineWidget)));

      // Dash pattern and style are set after the pen is built, so they end up on the new pen and
      // not on the one it replaced.
      Dash dash = (Dash)Defaults.GetDefault(indicatorRegPath, defsKey, Setting.BorderStyle_HorzLineWidget, typeof(Dash), GetFactoryDefaultSetting(Setting.BorderStyle_HorzLineWidget));
      Pen.DashPattern = dash.DashPattern;
      Pen.DashStyle = dash.DashStyle;
    }

		// serial number 1
		public override int PrePlaceRequired
		{
			get { return 1; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_point}; }
		}

		// serial number 2
    public override int PlaceOnPane(VirtualPoint[] points)
		{
			// Keeps only the price of the placed point; any date in points[0] is not kept.
			_point = new VertVirtualPoint(points[0], "Line");
      return 0;
		}

		// serial number 0a
    public override void NudgeWidget(int deltaX, int deltaY)
		{
			_point.NudgeUpDown(deltaY, ValueAxis);
		}

		// serial number 3.
    public override void SetAnchor()
		{
			_point.SetAnchor();
		}

		// serial number 4
    public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			// A locked line ignores drags; nudges and the direct setter Value still move it.
			if (!_locked)
				_point.MoveYFromAnchor(deltaY, ValueAxis);
		}

		// serial number 1
    public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// With one handle, dragging it is the same as moving the whole line.
			if (!_locked)
				MoveFromAnchor(deltaX, deltaY);
		}

		// serial number 4
    public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			if(!_locked)
				_point.Y = value;
		}

		// serial number 6
    public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// A horizontal line has no date, so the handle reports DateTime.MinValue with the
			// line's price.
			return new DatePrice(DateTime.MinValue, _point.Y);
		}

		// serial number 5
    public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeNS;
    }

    public override Cursor MoveCursor()
		{
			return Cursors.SizeNS;
		}

    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// Transforms the stored price to a pixel row on each call, so the hit test follows the
			// current axis scaling.
			int y0 = ValueAxis.TransformValue(_point.Y);

			// Only the vertical distance counts; the line runs across the whole pane, so any X is
			// a hit while Y is within hitRadius pixels.
			if (Math.Abs(testPoint.Y - y0) <= hitRadius)
        return true;

      return false;
		}

    public override void PaintHandles(DrawInfo di)
		{
			base.PaintHandles(di);
      
			// Draws a price tag on the value axis while handles are shown.
			ValueAxis.DrawTag(di, this.Value, this.Color);
		}

    protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			
			using (Pen pen = di.CreatePen(this.Pen))
			{
        // The line spans the time axis from its physical left to its physical right, at the line's
        // price.
        int y0 = ValueAxis.TransformValue(_point.Y);

				// never let this fail, it's painting code.
				try{g.DrawLine(pen, TimeAxis.PhysicalLeft, y0, TimeAxis.PhysicalRight, y0);}catch{}
			}
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
      return new Point[] { mouse };

		}
  }
}
