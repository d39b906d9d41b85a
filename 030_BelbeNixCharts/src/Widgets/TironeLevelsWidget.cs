/*
 * Draws horizontal support and resistance levels taken from the highest high, the lowest low and
 * the last value over the widget's data range. OnUpdateHandlePositions scans the range and stores
 * those three numbers in in-memory fields. HitTestIndex and OnPaint then read those fields to
 * build either three fractional levels (MidPoint) or five levels around a mean (Mean). Both use
 * the same level formulas and the same horizontal span, so HitTestIndex returns the value of the
 * line under the cursor, with double.MinValue meaning no hit. The mode, label flag and font are
 * persisted through the shared serialization helper.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [SerializableAttribute]
    public class TironeLevelsWidget : DataRangeWidget, ISerializable, IPropertyLabels
    {
        /// <summary>
        /// Selects the level set: MidPoint gives three evenly spaced lines inside the high-low
        /// range, and Mean gives five lines centred on the average of high, low and last.
        /// </summary>
        public enum Mode { Mean, MidPoint };

        #region Fields

        private bool _showLabels;
        private FontInfo _font;
        Mode _mode;

        /// <summary>
        /// Scan results kept only in memory; OnUpdateHandlePositions rebuilds them, and they are
        /// not saved with the widget.
        /// </summary>
        [NonSerialized]
        private double maxVal;
        [NonSerialized]
        private double minVal;
        [NonSerialized]
        private double lastVal;

        #endregion

        #region Constructors

        public TironeLevelsWidget()
        {
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Base state is restored first, then the fields declared on this class are filled by the
        /// shared helper.
        /// </summary>
        protected TironeLevelsWidget (SerializationInfo info, StreamingContext context) : base(info, context)
        {
            BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(TironeLevelsWidget));
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData (SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData (info, context);

            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(TironeLevelsWidget));
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return "Tirone Levels"; }
        }

        public Mode TironeMode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; }
        }

        public FontInfo Font
        {
            get { return _font; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _font = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The tooltip shows the value of the level line under the cursor; when HitTestIndex
        /// reports double.MinValue, only the name is shown.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
            double value = this.HitTestIndex(cursor, Widget.DefaultHitRadius, false);
            if (value != double.MinValue)
                return string.Format("{0}\r\nValue: {1}", this.Name, value.ToString(ValueAxis.FormatString));
            return this.Name;
        }

        /// <summary>
        /// Walks the data range from _startIndex up to but not including _endIndex, tracking the
        /// highest high, the lowest low and the last non-null value of the plotted column.
        /// </summary>
        public override void OnUpdateHandlePositions()
        {
            object max = null;
            object min = null;
            object high;
            object low;

            var ds = this.DataSet;
            int column = base.DataColumn;

            int highCol = column;
            int lowCol = column;
            // For interval data plotted on its close, the extremes come from the high and low
            // columns so the range covers whole bars; for any other column, that one column
            // supplies all three values.
            if (ds is IntervalDataSet && column == IntervalCol.Close)
            {
                highCol = IntervalCol.High;
                lowCol = IntervalCol.Low;
            }

            for (int i = _startIndex; i < _endIndex; i++)
            {
                // Null entries are skipped, so lastVal keeps the most recent non-null value in the
                // range.
                if(ds[i, column] != null)
                    this.lastVal = (double)ds[i, column];

                high = ds[i, highCol];
                low = ds[i, lowCol];

                if (high != null)
                {
                    if (max == null || (double)max < (double)high)
                    {
                        max = high;
                    }
                }

                if (low != null)
                {
                    if (min == null || (double)min > (double)low)
                    {
                        min = low;
                    }
                }
            }
            // Nothing is updated when no high was found in the range. Both handles are placed at
            // the Mean centre level; for example, high 120, low 90 and last 105 give Y = 105.
            if (max != null)
            {
                this.maxVal = (double)max;
                this.minVal = (double)min;
                _start.Y = (maxVal + minVal + lastVal) / 3;
                _end.Y = _start.Y;
            }
        }

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            return !(this.HitTestIndex(testPoint, hitRadius, selected) == double.MinValue);
        }

        /// <summary>
        /// Returns the value of the first level line within hitRadius of testPoint, or
        /// double.MinValue when none is near. Lines are tested in a fixed order, so where two lines
        /// lie within the radius the earlier one wins.
        /// </summary>
        public double HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            PrepareData();

            // Calculate our zone.
            int phLeft = this.TimeAxis.TransformTime(_start.X);
            int phRight = this.TimeAxis.TransformTime(_end.X);
            int lower = Math.Min(phLeft, phRight);
            int higher = Math.Max(phLeft, phRight);

            // If our EA's are extended, use the cosmetic edges.
            if (ExtendBackward)
            {
                if (lower > this.TimeAxis.PhysicalLeft)
                {
                    lower = this.TimeAxis.PhysicalLeft;
                }
            }
            if (ExtendForward)
            {
                if (higher < this.TimeAxis.PhysicalRight)
                {
                    higher = this.TimeAxis.PhysicalRight;
                }
            }

            if (_mode == Mode.MidPoint)
            {
                // i runs from 2 to 4, giving (2max+4min)/6, (3max+3min)/6 and (4max+2min)/6, which
                // are one third, one half and two thirds of the way from low to high; high 120 and
                // low 90 give 100, 105 and 110.
                for (int i = 2; i <= 4; i++)
                {
                    double val = (i * maxVal + (6 - i) * minVal) / 6;
                    int area = this.ValueAxis.TransformValue(val);

                    // Check hits for all lines on this level
                    if (Geometry.PointNearHLine(lower, higher, area, testPoint, hitRadius))
                    {
                        return val;
                    }
                }
            }
            else
            {
                // The centre is the mean of high, low and last. The outer levels add or subtract
                // the full range, and the inner ones reflect the centre off the high and the low.
                // With high 120, low 90 and last 105, the levels are 135, 120, 105, 90 and 75.
                double middle = (maxVal + minVal + lastVal) / 3;

                int bot = this.ValueAxis.TransformValue(minVal);
                int top = this.ValueAxis.TransformValue(maxVal);
                int mid = this.ValueAxis.TransformValue(middle);

                // Pixel rows are formed by adding and subtracting the transformed positions of
                // low, high and centre, following the same pattern as the value returned for each
                // row.
                if (Geometry.PointNearHLine(lower, higher, mid + top - bot, testPoint, hitRadius))
                {
                    return middle + maxVal - minVal;
                }
                if (Geometry.PointNearHLine(lower, higher, mid + mid - bot, testPoint, hitRadius))
                {
                    return middle + middle - minVal;
                }
                if (Geometry.PointNearHLine(lower, higher, mid, testPoint, hitRadius))
                {
                    return middle;
                }
                if (Geometry.PointNearHLine(lower, higher, mid + mid - top, testPoint, hitRadius))
                {
                    return middle + middle - maxVal;
                }
                if (Geometry.PointNearHLine(lower, higher, mid - top + bot, testPoint, hitRadius))
                {
                    return middle - maxVal + minVal;
                }
            }

            return double.MinValue;
        }

        protected override void OnPaint(DrawInfo di)
        {
            Graphics dc = di.Graphics;

            // Antialiasing is turned on for this widget's lines and set back to None after
            // drawing.
            dc.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen p = di.CreatePen(this.Pen))
            using (Font curFont = di.CreateFont(this.Font))
            using (Brush fontBrush = new SolidBrush(p.Color))
            using (Pen p2 = di.CreatePen(this.Pen))
            {
                // The centre line is dashed, with dash and gap each three times the pen width, to
                // set it apart from the solid levels.
                p2.DashPattern = new float[] { 3f, 3f };
                PrepareData();

                if (_mode == Mode.MidPoint)
                {
                    for (int i = 2; i <= 4; i++)
                    {
                        double val = (i * maxVal + (6-i) * minVal) / 6;
                        // i == 3 is the midpoint of the range, which gets the dashed pen.
                        this.DrawLine(di, val, i == 3 ? p2 : p, curFont, fontBrush);
                    }
                }
                else
                {
                    double middle = (maxVal + minVal + lastVal) / 3;

                    this.DrawLine(di, middle + maxVal - minVal, p, curFont, fontBrush);
                    this.DrawLine(di, middle + middle - minVal, p, curFont, fontBrush);
                    this.DrawLine(di, middle + middle - maxVal, p, curFont, fontBrush);
                    this.DrawLine(di, middle - maxVal + minVal, p, curFont, fontBrush);
                    // The centre is drawn last with the dashed pen, so it lands on top of any
                    // solid line at the same row.
                    this.DrawLine(di, middle, p2, curFont, fontBrush);
                }
            }
            dc.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws one horizontal level at yVirt between the widget's start and end times, stretched
        /// to the axis edges when extended, with an optional value label.
        /// </summary>
        private void DrawLine(DrawInfo di, double yVirt, Pen p, Font curFont, Brush fontBrush)
        {
            int phLeft = this.TimeAxis.TransformTime(_start.X);
            int phRight = this.TimeAxis.TransformTime(_end.X);
            int physLeft = Math.Min(phLeft, phRight);
            int physRight = Math.Max(phLeft, phRight);

            int area = this.ValueAxis.TransformValue(yVirt);

            if (_showLabels)
            {
                StringFormat format = new StringFormat();
                // The label position is computed from the unextended endpoints plus the extension
                // flags, before physLeft and physRight are widened below.
                int pos = Geometry.LabelPosition(format, phLeft, phRight, this.ExtendBackward, this.ExtendForward, "");
                // Text uses the value axis number format, so labels match the values shown in the
                // tooltip.
                di.DrawString(yVirt.ToString(ValueAxis.FormatString), curFont, fontBrush, pos, area, format, this.Pane.BackColor);
            }

            if (ExtendBackward)
            {
                if (physLeft > this.TimeAxis.PhysicalLeft)
                {
                    physLeft = this.TimeAxis.PhysicalLeft;
                }
            }
            if (ExtendForward)
            {
                if (physRight < this.TimeAxis.PhysicalRight)
                {
                    physRight = this.TimeAxis.PhysicalRight;
                }
            }

            di.Graphics.DrawLine(p, physLeft, area, physRight, area);
        }

        // Factory defaults.
        public override object GetFactoryDefaultSetting(Setting setting)
        {
            // Setting.Data holds the level mode, defaulting to Mean; the widget is visible by
            // default, and all other settings defer to the base class.
            switch (setting)
            {
                case Setting.Data: return Mode.Mean;
                case Setting.Hidden: return false;
            }
            return base.GetFactoryDefaultSetting(setting);
        }

        protected override void LoadDefaults()
        {
            base.LoadDefaults();

            // The saved mode is read after the base defaults load, falling back to the factory
            // Mean when none is stored.
            _mode = (Mode)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey,
                        Setting.Data, typeof(Mode), GetFactoryDefaultSetting(Setting.Data));
        }

        #endregion
    }
}
