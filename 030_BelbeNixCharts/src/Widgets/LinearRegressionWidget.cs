/*
 * Fits a least-squares line to one data column over the rows from _startIndex up to but not
 * including _endIndex, and can surround it with two parallel channel lines.
 * OnUpdateHandlePositions drives the calculation: CalcGradOffset fills the cached sums and the
 * slope and intercept, the Raff, standard deviation or standard error routine then sets
 * _channelOffs from them, and finally the handle prices are moved onto the fitted line. ToolTip,
 * HitTest and OnPaint read these cached values and shift the mid-line by -1, 0 and +1 times
 * _channelOffs, drawing the outer lines only in a channel mode. The mode also picks Name and the
 * key under which defaults are stored.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class LinearRegressionWidget : DataRangeWidget, ISerializable
	{
    public enum ChannelType
    {
      None,
      Raff,
      StdErr,
      StdDev,
      // Names the chart framework uses.
      Linear = None,
      StdError = StdErr
    }

    /// <summary>
    /// Chooses the channel routine; None draws only the mid-line.
    /// </summary>
    private ChannelType _mode;
    /// <summary>
    /// Multiplier for the standard deviation and standard error widths; the Raff width does not use
    /// it.
    /// </summary>
    private double _factor;

    // internally calculated variables
    private double _grad = 0;
    /// <summary>
    /// _grad and _offs are the slope and intercept with the row index as x, so a fitted price is
    /// _grad*index + _offs.
    /// </summary>
    private double _offs = 0;
    /// <summary>
    /// Half-width of the channel in price units, added above and subtracted below the mid-line.
    /// </summary>
    private double _channelOffs = 0;
    /// <summary>
    /// Counts rows that hold a value; the sums below are kept for CalcStdErrOffset and
    /// CalcStdDevOffset.
    /// </summary>
    private int _num = 0;
    private double _sumX = 0;
    private double _sumY = 0;
    private double _sumXX = 0;
    private double _sumYY = 0;
    private double _sumXY = 0;

    public LinearRegressionWidget()
		{
		}

    /// <summary>
    /// _mode is set before LoadDefaults because DefaultsRegKey, used for the lookup, depends on it.
    /// </summary>
    public LinearRegressionWidget(ChannelType channel)
    {
      _mode = channel;
      LoadDefaults();
    }

    protected LinearRegressionWidget(SerializationInfo info, StreamingContext context): base (info, context)
    {
      Serialization.DeSerialize(this, info, context, typeof(LinearRegressionWidget));
    }

    [SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      Serialization.Serialize(this, info, context, typeof(LinearRegressionWidget));
    }

    public double Factor
    {
      get
      {
        return _factor;
      }
      set
      {
        // The check reads the incoming value.
        if (value<=0.0)
          throw new ArgumentOutOfRangeException("Factor must be a positive number.");
        _factor = value;
      }
    }

    public ChannelType Channel
    {
      get
      {
        return _mode;
      }
      set
      {
        _mode = value;
      }
    }
   
		public override string Name
		{
			get
			{
        switch (_mode)
        {
          case ChannelType.Raff:
            return "Raff Regression";
          case ChannelType.StdErr:
            return "Standard Error Channel";
          case ChannelType.StdDev:
            return "Standard Deviation Channel";
          default:
            return "Linear Regression";
        }
			}
    }

    public override string ToolTip(Point cursor)
    {
      // Fewer than two fitted rows means there is no line, so only the name is shown.
      if (_num <= 1)
        return Name;
      DateTime t = TimeAxis.TransformPosition(cursor.X);
      // Values are listed only when the cursor time matches a row exactly; each line's price at
      // that row index is then shown, lower line first.
      int index = DataSet.FindTime(t, FindMode.Exact);
      string sYs = "";
      if (index!=-1)
      {
        string sf = ValueAxis.FormatString;
        for (int side=-1; side<=1; side++)
          if (side==0 || _mode != ChannelType.None) // mid-line ^
          {
            double y = _grad * index + _offs + _channelOffs * side;
            sYs += ", " + y.ToString(sf);
          }
        // Substring(1) drops the leading comma of the joined list.
        if (_mode == ChannelType.None)
          sYs = "Value: " + sYs.Substring(1) + "\r\n";
        else
          sYs = "Values: " + sYs.Substring(1) + "\r\n";
        string tf = TimeAxis.FormatString;
        sYs = "Date: " + t.ToString(tf) + "\r\n" + sYs;
      }      
      // Length shows _num, the count of rows with values, and Gradient shows _grad, the slope per
      // row, to six decimals.
      return String.Format(
        "{0}\r\n" +
        sYs +
        "Length: {3}\r\n" +
        "Gradient: {4:N6}", Name, _start.X, _end.X, _num, _grad);
    }

    protected void CalcGradOffset()
    {
      // cache these so we can speed up their evaluation
      DataSet ds = DataSet;
      int column = DataColumn;
      if (column < 0)
        return; // it is the volume indicator
      _sumXY=0.0;
      _sumX=0.0;
      _sumY=0.0;
      _sumXX=0.0;
      _sumYY=0.0;
      int num = 0;
      // Null rows are skipped, so x is the row index itself rather than a running count, and gaps
      // keep their spacing.
      for (int index=_startIndex; index<_endIndex; index++)
      {
        object yo = ds[index, column];
        if (ds[index, column] != null)
        {
          double y = (double)yo;
          _sumX+=index;
          _sumXX+=index*index;
          _sumY+=y;
          _sumYY+=(y*y);
          _sumXY+=(index*y);
          num++;
        }
      }
      // With at least two distinct indices the denominator n*Σxx − (Σx)² is positive. E.g. rows 0,
      // 1, 2 with values 1, 3, 5 give n=3, Σx=3, Σxx=5, Σy=9, Σxy=13, so slope (39−27)/(15−9) = 2
      // and intercept (9−6)/3 = 1. With one row or none, the previous slope and intercept are
      // kept.
      if (num > 1) // don't want to risk dividing by zero
      {
        // gradient
        _grad = (num*_sumXY-_sumX*_sumY)/
          (num*_sumXX-_sumX*_sumX);
        // y intercept
        _offs = 
          (_sumY-_grad*_sumX)/num;
      }
      _num = num;
    }

    /// <summary>
    /// Population standard deviation of the values about their mean, not about the fitted line,
    /// times _factor; e.g. values 2 and 4 give mean 3 and variance 1, so a factor of 2 gives a
    /// half-width of 2. Relies on _num and _sumY from CalcGradOffset.
    /// </summary>
    private void CalcStdDevOffset()
    {
      // cache these so we can speed up their evaluation
      DataSet ds = DataSet;
      int column = DataColumn;
      double mean = _sumY/_num;
      double sqrsum=0;
      for (int index=_startIndex; index<_endIndex; index++)
      {
        object yo = ds[index, column];
        if (ds[index, column] != null)
        {
          double y = (double)yo;
          sqrsum+=(y-mean)*(y-mean);
        }
      }
      double stdOffs = Math.Sqrt(sqrsum/_num);
      _channelOffs = stdOffs*_factor;
    }

    /// <summary>
    /// Standard error of the estimate from the cached sums: sqrt((nΣyy − (Σy)² − (nΣxy −
    /// ΣxΣy)²/(nΣxx − (Σx)²)) / (n(n−2))), times _factor. The n−2 divisor needs at least three
    /// rows, otherwise the width is zero.
    /// </summary>
    private void CalcStdErrOffset()
    {
      if (_num > 2)
      {
        int n = _num;
        double stdErr = Math.Sqrt((_sumYY*n-_sumY*_sumY-(n*_sumXY-_sumX*_sumY)*(n*_sumXY-_sumX*_sumY)/(n*_sumXX-_sumX*_sumX))/(n*(n-2)));
        _channelOffs = stdErr*_factor;
      }
      else
        _channelOffs = 0.0;
    }

    /// <summary>
    /// Raff width is the largest distance of any high above the fitted line or any low below it,
    /// starting from zero so it is never negative. Interval data uses its High and Low columns;
    /// other data compares the single DataColumn both ways.
    /// </summary>
    private void CalcRaffOffset()
    {
      DataSet ds = DataSet;
      int highColumn = DataColumn;
      int lowColumn = DataColumn;
      if (ds is IntervalDataSet)
      {
        highColumn = IntervalCol.High;
        lowColumn = IntervalCol.Low;
      }

      _channelOffs = 0.0;
      for (int index=_startIndex; index<_endIndex; index++)
      {
        object vo = ds[index, highColumn];
        if (vo != null)
        {
          double h = (double)vo;
          double rdiff = h - (_grad*index + _offs);
          if (rdiff > _channelOffs)
            _channelOffs = rdiff;
        }
        vo = ds[index, lowColumn];
        if (vo != null)
        {
          double l = (double)vo;
          double rdiff = _grad*index + _offs - l;
          if (rdiff > _channelOffs)
            _channelOffs = rdiff;
        }
      }
    }

    /// <summary>
    /// The channel routines read the sums and fit from CalcGradOffset, so that call must come
    /// first. Handle prices are then set to the fitted value at the first row and the last included
    /// row (_endIndex - 1); with fewer than two valued rows nothing else changes.
    /// </summary>
    public override void OnUpdateHandlePositions()
    {
      CalcGradOffset();
      if (_num > 1)
      {
        switch (_mode)
        {
          case ChannelType.Raff:
            CalcRaffOffset();
            break;
          case ChannelType.StdDev:
            CalcStdDevOffset();
            break;
          case ChannelType.StdErr:
            CalcStdErrOffset();
            break;
        }
  
        _start.Y = _startIndex*_grad + _offs;
        _end.Y = (_endIndex-1)*_grad+_offs;
      }
    }

    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
    {
      // Each drawn line is tested: copies of the handles are shifted in price by _channelOffs
      // times side before conversion to pixels, with the same extension flags used for painting.
      PrepareData();
      for (int side=-1; side<=1; side++)
        if (side==0 || _mode != ChannelType.None) // mid-line ^
        {
          VirtualPoint start = new VirtualPoint(_start), end = new VirtualPoint(_end);
          start.Y+=_channelOffs*side;
          end.Y+=_channelOffs*side;
          Point startPt = GetPosition(start);
          Point endPt = GetPosition(end);
          if (Geometry.PointNearLine(startPt, endPt, testPoint, hitRadius, ExtendBackward, ExtendForward))
            return true;
        }
      return false;
    }
		
    protected override void OnPaint(DrawInfo di)
		{
      Graphics g = di.Graphics;
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

      PrepareData();

      using(Pen pen = di.CreatePen(Pen))      // create an identical cloned pen to operate on
      {
        for (int side=-1; side<=1; side++)
          if (side==0 || _mode != ChannelType.None) // mid-line ^
          {
            VirtualPoint start = new VirtualPoint(_start), end = new VirtualPoint(_end);
            start.Y+=_channelOffs*side;
            end.Y+=_channelOffs*side;
            Point startPt = GetPosition(start);
            Point endPt = GetPosition(end);

            Point xStartPt = startPt;
            Point xEndPt = endPt;
            // if this is an extension, calc new end point based on gradient between original 2 points
            if (ExtendBackward)
              xStartPt = Geometry.ExtendRayToBoundary(endPt, startPt, Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom));

            // Both extensions stop at the plot area built from the axes' physical bounds.
            if (ExtendForward)
              xEndPt = Geometry.ExtendRayToBoundary(startPt, endPt, Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom));

            // draw the line
            g.DrawLine(pen, xStartPt, xEndPt);
          }
      }
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
    }

    /// <summary>
    /// The channel width factor defaults to 2.
    /// </summary>
    public override object GetFactoryDefaultSetting(Setting setting)
    {
      if (setting == Setting.LinearRegressionBandFactor)
        return 2.0;
      return base.GetFactoryDefaultSetting (setting);
    }

    protected override void LoadDefaults()
    {
      base.LoadDefaults();
   
      // overriding values
      _factor = (double)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.LinearRegressionBandFactor, typeof(double), GetFactoryDefaultSetting(Setting.LinearRegressionBandFactor));
    }

    /// <summary>
    /// Channel modes store defaults under the enum name of the mode, the plain line under
    /// LinearReg.
    /// </summary>
    public override string DefaultsRegKey
    {
      get
      {
        if (_mode != ChannelType.None)
          return _mode.ToString();
        return "LinearReg";
      }
    }
  }
}
