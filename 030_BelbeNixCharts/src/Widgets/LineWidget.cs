/*
 * Draws a straight trend line between two chart points as a widget that can be extended to the
 * plot edge at either end, capped with arrows, hit-tested, described in a tooltip and dragged with
 * its angle snapped to 45-degree steps. Extension is stored per stored end (_extendStart,
 * _extendEnd), while ExtendForward and ExtendBackward translate a time-direction request onto
 * whichever end is later or earlier. LoadDefaults loads arrow and handle settings and marks the
 * extension settings as pending; the next OnPaint then calls InitExtendProp, which reads them from
 * Defaults once. Setting Format to InfiniteLine or RayLine clears that pending state so the chosen
 * format is not overwritten at paint.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class LineWidget : BasicLineWidget, ISerializable, IPropertyExtendForward, IPropertyExtendBackward, IPropertyRotate45, IPropertyBeginArrow, IPropertyEndArrow
	{
    /// <summary>
    /// Extends the line past _start, away from _end, out to the clip boundary; HitTest and OnPaint
    /// read this flag as is.
    /// </summary>
    protected bool _extendStart;
    /// <summary>
    /// Extends the line past _end, away from _start, out to the clip boundary.
    /// </summary>
    protected bool _extendEnd;
    protected LineFormat _format;
    private IconSize _iconSize;
    private bool _beginArrow;
    private bool _endArrow;
    /// <summary>
    /// False means extension, arrow and handle defaults still need loading at the next paint; it
    /// starts true so a widget that never ran LoadDefaults is left alone by InitExtendProp.
    /// </summary>
    private bool _alreadyInitExtendProp = true;

    public LineWidget()
    {
    }

    protected LineWidget(SerializationInfo info, StreamingContext context): base (info, context)
    {
      Serialization.DeSerialize(this, info, context, typeof(LineWidget));
    }

    [SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      Serialization.Serialize(this, info, context, typeof(LineWidget));
    }

		public override string Name
		{
			get
			{
				return "Trendline";
			}
    }

    /// <summary>
    /// Forward means toward later time. When _start is later than _end, the start end is the later
    /// one, so the request maps to _extendStart; e.g. start at bar 10 and end at bar 5 sets
    /// _extendStart. A missing point is handled the same way.
    /// </summary>
    public bool ExtendForward
    {
      get
      {
        if (_start==null || _end==null || _start.X > _end.X)
          return _extendStart;
        return _extendEnd;
      }
      set
      {
        if (_start==null || _end==null || _start.X > _end.X)
          _extendStart = value;
        else
          _extendEnd = value;
      }
    }

    /// <summary>
    /// A stored Undefined value reads back as Small, while the field itself keeps Undefined.
    /// </summary>
    public IconSize IconSize
    {
      get
      {
        if (_iconSize != IconSize.Undefined) // default
          return _iconSize;
        return IconSize.Small;
      }
      set
      {
        _iconSize = value;
      }
    }

    public bool BeginArrow
    {
      get
      {
        return _beginArrow;
      }
      set
      {
        _beginArrow = value;
      }
    }

    public bool EndArrow
    {
      get
      {
        return _endArrow;
      }
      set
      {
        _endArrow = value;
      }
    }

    /// <summary>
    /// Mirror of ExtendForward: maps to _extendEnd when _start is later than _end or a point is
    /// missing, otherwise to _extendStart.
    /// </summary>
    public bool ExtendBackward
    {
      get
      {
        if (_start==null || _end==null || _start.X > _end.X)
          return _extendEnd;
        return _extendStart;
      }
      set
      {
        if (_start==null || _end==null || _start.X > _end.X)
          _extendEnd = value;
        else
          _extendStart = value;
      }
    }

    /// <summary>
    /// Only InfiniteLine and RayLine touch the extension flags; other formats leave them as they
    /// were. RayLine sets only ExtendBackward and leaves the forward flag unchanged.
    /// </summary>
    public LineFormat Format
    {
      get
      {
        return _format;
      }
      set
      {
        _format = value;
        if (value == LineFormat.InfiniteLine)
        {
          ExtendForward = true;
          ExtendBackward = true;
          // Marking the flags as set keeps the next OnPaint from reloading them from Defaults.
          _alreadyInitExtendProp = true;
        }
        else if (value == LineFormat.RayLine)
        {
          ExtendBackward = true;
          _alreadyInitExtendProp = true;
        }
      }
    }

    public override string ToolTip(Point cursor)
    {
      // Orders the two points by time so start is the earlier one whichever way the line was
      // drawn; counts and change below are then measured left to right.
      VirtualPoint start = this.Start.X<this.End.X ? this.Start : this.End;
      VirtualPoint end = this.Start.X<this.End.X ? this.End : this.Start;

      // numBars counts bar ticks and numDays calendar ticks between the two times; calendar days
      // are printed only when the axis period equals 86400.
      int numBars = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Bars);
      int numDays = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Calendar);
      double change = end.Y - start.Y;

      string result = Name + "\r\n";
      result += String.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(ValueAxis.FormatString));
      result += String.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));
      result += String.Format("Start: {0} at {1}\r\n", start.X.ToString(TimeAxis.FormatString), start.Y.ToString(ValueAxis.FormatString));
      result += String.Format("End: {0} at {1}\r\n", end.X.ToString(TimeAxis.FormatString), end.Y.ToString(ValueAxis.FormatString));
      result += "\r\n";

      result += "Bars: " + numBars + "\r\n";
      if ((int)TimeAxis.Period == 86400)
        result += "Calendar days: " + numDays + "\r\n";

      result += "Change: " + change.ToString(ValueAxis.FormatString) + "\r\n";

      // Percentage figures need a nonzero starting price to divide by; e.g. start 50 and end 55
      // give change 5 and 5/50 = 0.1, shown as 10% by the P format.
      if (start.Y != 0 && change != 0)
      {
        double percent = change / start.Y;
        result += "% Change: " + percent.ToString("P") + "\r\n";

        // average change per bar
        if (numBars > 0)
        {
          // Average price change per bar, e.g. a change of 5 over 20 bars shows 0.2500/bar.
          double gradient = change / numBars;
          result += "Gradient: " + gradient.ToString("N4") + "/bar\r\n";

          // compound % average adjusted to annualised
          PeriodUnit unitType = PeriodInfo.GetUnit(TimeAxis.Period);
          // periodsToYear converts the span to years: day periods use calendar days over 365.25,
          // while week, month and year periods use bars times the period's unit count over 52, 12
          // or 1; any other unit skips the annual figure.
          int unitCount = PeriodInfo.GetQuantity(TimeAxis.Period);
          bool ok = true;
          double periodsToYear = 0.0;
          switch (unitType)
          {
            case PeriodUnit.Day:
              periodsToYear = numDays / 365.25;
              break;
            case PeriodUnit.Week:
              periodsToYear = numBars * unitCount / 52.0;
              break;
            case PeriodUnit.Month:
              periodsToYear = numBars * unitCount / 12.0;
              break;
            case PeriodUnit.Year:
              periodsToYear = numBars * unitCount;
              break;
            default:
              ok = false;
              break;
          }
          if (ok && periodsToYear > 0)
          {
            // Compound annual rate from the price ratio; e.g. start 10 and end 12.1 over 104
            // weekly bars give 2 years and 1.21^(1/2) - 1 = 0.10, shown as 10%.
            double x = Math.Pow(end.Y / start.Y, 1.0 / periodsToYear) - 1.0;
            result += "% Annual change: " + x.ToString("P") + "\r\n";
          }
        }
      }

      // GetAngle returns Double.MinValue when both points coincide, which leaves the angle line
      // out.
      double angle = GetAngle(start, end);
      if (angle != Double.MinValue)
      {
        result += string.Format("Angle: {0:N1}°\r\n", angle);
      }

      // Every line is appended with a trailing CRLF, so the last one is trimmed to avoid an empty
      // final tooltip row.
      if (result.EndsWith("\r\n"))
        result = result.Substring(0, result.Length - "\r\n".Length);
      return result;
    }

    /// <summary>
    /// Arrow and handle settings are read here, but the extension flags are left for InitExtendProp
    /// at the next paint, because the pending flag is cleared last.
    /// </summary>
    protected override void LoadDefaults()
    {
      base.LoadDefaults();
      
      // arrow options and icon shape
      _iconSize = (IconSize)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineHandlesShape, typeof(IconSize), GetFactoryDefaultSetting(Setting.LineHandlesShape));
      BeginArrow = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineShowBeginArrow, typeof(bool), GetFactoryDefaultSetting(Setting.LineShowBeginArrow));
      EndArrow = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineShowEndArrow, typeof(bool), GetFactoryDefaultSetting(Setting.LineShowEndArrow));

      _alreadyInitExtendProp = false;
    }

    /// <summary>
    /// Works once per cleared flag: it sets forward and backward extension through the properties,
    /// so their mapping onto the stored ends uses the points as they are at that paint, then
    /// rereads arrows and handle size. Each read falls back to GetFactoryDefaultSetting, which
    /// subclasses override.
    /// </summary>
    protected void InitExtendProp() 
    {
      if (!_alreadyInitExtendProp)
      {
        ExtendForward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendLineRayForward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendLineRayForward));
        ExtendBackward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendLineRayBackward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendLineRayBackward));
        BeginArrow = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineShowBeginArrow, typeof(bool), GetFactoryDefaultSetting(Setting.LineShowBeginArrow));
        EndArrow = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineShowEndArrow, typeof(bool), GetFactoryDefaultSetting(Setting.LineShowEndArrow));
        _iconSize = (IconSize)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.LineHandlesShape, typeof(IconSize), GetFactoryDefaultSetting(Setting.LineHandlesShape));
        _alreadyInitExtendProp = true;
      }
    }

    /// <summary>
    /// Factory defaults for a plain line: small handles, no arrows and no extension either way;
    /// other settings go to the base class.
    /// </summary>
    public override object GetFactoryDefaultSetting(Setting setting)
    {
      switch (setting)
      {
        case Setting.LineHandlesShape:
          return IconSize.Small;
        case Setting.LineShowBeginArrow:
          return false;
        case Setting.LineShowEndArrow:
          return false;
        case Setting.ExtendLineRayForward:
        case Setting.ExtendLineRayBackward:
          return false;
        default:
          return base.GetFactoryDefaultSetting (setting);
      }
    }

    /// <summary>
    /// Tests in pixel space against the segment, letting it run past the start or the end when the
    /// matching stored extension flag is set.
    /// </summary>
    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
    {
      PointF startPt = GetPositionF(_start);
      PointF endPt = GetPositionF(_end);

      return Geometry.PointNearLine(startPt, endPt, testPoint, hitRadius, _extendStart, _extendEnd);
    }
		
    /// <summary>
    /// Settles any pending defaults first, so the extension flags and arrows read below are already
    /// loaded.
    /// </summary>
    protected override void OnPaint(DrawInfo di)
		{
      InitExtendProp();
      Graphics g = di.Graphics;

      using(Pen pen = di.CreatePen(Pen))      // create an identical cloned pen to operate on
      {
        PointF startPt = GetPositionF(_start);
        PointF endPt = GetPositionF(_end);

        PointF xStartPt = startPt;
        PointF xEndPt = endPt;
        System.Drawing.Drawing2D.AdjustableArrowCap customArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(4, 4);
        // Arrow cap size follows the handle size by its lower-case enum name: 6, 8 or 10 for
        // small, medium or large, and 4 otherwise. It reads the field, not IconSize, so an
        // Undefined size gets 4 rather than the Small size.
        switch (_iconSize.ToString().ToLower())
        {
          case "small":
            customArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(6.0F, 6.0F);
            break;
          case "medium":
            customArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(8.0F, 8.0F);
            break;
          case "large":
            customArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(10.0F, 10.0F);
            break;
          default:
            customArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(4.0F, 4.0F);
            break;
        }

        if (BeginArrow)
          pen.CustomStartCap = customArrow;

        if (EndArrow)
          pen.CustomEndCap = customArrow;

        // if this is an extension, calc new end point based on gradient between original 2 points
        if (_extendStart)
          xStartPt = Geometry.ExtendRayToBoundary(endPt, startPt, ClipRectF);

        // As with the start extension above, the ray runs from the opposite point through this one
        // out to ClipRectF, so the line's slope is kept.
        if (_extendEnd)
          xEndPt = Geometry.ExtendRayToBoundary(startPt, endPt, ClipRectF);

        // draw the line
        try
        {
          // Antialiasing is on only for this line and set back to None after drawing.
          g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
          g.DrawLine(pen, xStartPt, xEndPt);
          g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        }
        catch { }
      }
		}

    /// <summary>
    /// Moves one handle so the line snaps to a multiple of 45 degrees around the other handle.
    /// Index 0 moves _start about _end, index 1 moves _end about _start, and any other index
    /// returns the point unchanged. The result is the moved handle's pixel position, or Point.Empty
    /// when no move is stored.
    /// </summary>
    public Point Rotate45(int handleIndex, Point point)
    {
      VirtualPoint _thisStart = null;
      VirtualPoint _thisEnd = null;
      if (handleIndex == 0)
      {
        _thisStart = this._end;
        _thisEnd = this._start;
      }
      else if (handleIndex == 1)
      {
        _thisStart = this._start;
        _thisEnd = this._end;
      }
      else
        return point;

      double fromAngle = GetAngle(_thisStart, _thisEnd);
      VirtualPoint newPoint = new VirtualPoint(TimeAxis.TransformPosition(point.X), ValueAxis.TransformPosition(point.Y), "");
      Point sPoint = GetPosition(_thisStart);
      double toAngle = GetAngle(_thisStart, newPoint);
      // Snaps to 45-degree steps: floor by 22.5 and bump odd results up by one, so [22.5, 67.5)
      // maps to 45. E.g. 30 gives 1, raised to 2, which is 45; 70 gives 3, raised to 4, which is
      // 90; -10 gives -1, raised to 0.
      int iToAngle = (int)Math.Floor(toAngle / 22.5);
      
      if (iToAngle % 2 != 0)
        iToAngle += 1;

      double desiredAngle = 22.5 * iToAngle;
      // When the line already sits on the target angle and the cursor is more than MinAngle away
      // from the current angle, no move is made.
      if (Math.Abs(fromAngle) == Math.Abs(desiredAngle) && Math.Abs(Math.Abs(fromAngle) - Math.Abs(toAngle)) > MinAngle)
        return Point.Empty;

      // Horizontal targets keep the cursor's time and the anchor's price; vertical targets keep
      // the anchor's time and the cursor's price; a target outside the listed cases leaves the
      // cursor point as is.
      switch ((int)desiredAngle)
      {
        case -180: //left to right is 0, right to left is 180
        case 0:
        case 180:
          {
            newPoint = new VirtualPoint(newPoint.DatePrice.X, _thisStart.DatePrice.Y, "");
            break;
          }
        case -135:
        case -45:
        case 45:
        case 135:
          {
            // A diagonal cannot be reached by copying one coordinate, so the price is stepped up
            // (neg) and down (pos) from the cursor's price by a quarter of ValueAxis.TransScale
            // until the angle error has started to grow in both directions. newNeg and newPos keep
            // the point from the step before, and the one with the smaller error wins, newNeg on a
            // tie.
            VirtualPoint neg = new VirtualPoint(newPoint);
            VirtualPoint pos = new VirtualPoint(newPoint);
            VirtualPoint newNeg = new VirtualPoint(neg);
            VirtualPoint newPos = new VirtualPoint(pos);
            double minNegAngle = 360;
            double minPosAngle = 360;
            bool passedNeg = false;
            bool passedPos = false;
            while (true)
            {
              double temp = GetAngle(_thisStart, neg);
              if (Math.Abs(Math.Abs(temp) - Math.Abs(desiredAngle)) <= minNegAngle)
                minNegAngle = Math.Abs(Math.Abs(temp) - Math.Abs(desiredAngle));
              else
                passedNeg = true;
              temp = GetAngle(_thisStart, pos);
              if (Math.Abs(Math.Abs(temp) - Math.Abs(desiredAngle)) <= minPosAngle)
                minPosAngle = Math.Abs(Math.Abs(temp) - Math.Abs(desiredAngle));
              else
                passedPos = true;

              if (passedNeg && passedPos)
              {
                newPoint = new VirtualPoint(minNegAngle > minPosAngle ? newPos : newNeg);
                break;
              }
              else
              {
                newNeg = new VirtualPoint(neg);
                newPos = new VirtualPoint(pos);
                neg = new VirtualPoint(neg.DatePrice.X, neg.DatePrice.Y + Math.Abs(ValueAxis.TransScale / 4.0), "");
                pos = new VirtualPoint(pos.DatePrice.X, pos.DatePrice.Y - Math.Abs(ValueAxis.TransScale / 4.0), "");
              }
            }
            break;
          }
        case -90:
        case 90:
          {
            newPoint = new VirtualPoint(_thisStart.DatePrice.X, newPoint.DatePrice.Y, "");
            break;
          }
      }

      bool valid = false;
      if (handleIndex == 0)
      {
        // A move counts only when the time changes or the price moves by at least
        // ValueAxis.ResponseValue; otherwise the handle stays and Point.Empty is returned.
        if (_start.DatePrice.X != newPoint.DatePrice.X || Math.Abs(_start.DatePrice.Y - newPoint.DatePrice.Y) >= ValueAxis.ResponseValue)
        {
          _start = new VirtualPoint(newPoint, "Start");
          valid = true;
        }
      }
      else
      {
        if (_end.DatePrice.X != newPoint.DatePrice.X || Math.Abs(_end.DatePrice.Y - newPoint.DatePrice.Y) >= ValueAxis.ResponseValue)
        {
          _end = new VirtualPoint(newPoint, "End");
          valid = true;
        }
      }
      if (!valid)
        return Point.Empty;
      else
        return GetPosition(newPoint);
    }

    /// <summary>
    /// Equality is checked on chart coordinates but the angle is taken between pixel positions, so
    /// it matches the screen; Double.MinValue marks coincident points.
    /// </summary>
    private double GetAngle(VirtualPoint start, VirtualPoint end)
    {
      if (start.X != end.X || start.Y != end.Y)
      {
        Point tPoint = GetPosition(start);
        Point tPoint2 = GetPosition(end);
        return Geometry.GetAngle(tPoint, tPoint2);
      }
      return Double.MinValue;
    }

    /// <summary>
    /// Angle tolerance for Rotate45, in the same units GetAngle returns.
    /// </summary>
    static double MinAngle = 5;
  }
}
