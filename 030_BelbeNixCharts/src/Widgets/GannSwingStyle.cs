/*
 * Finds swing highs and lows in interval bars and draws them as a stepped or straight-line chart
 * on a non-linear time axis. BuildNonLinearOffsets must run first. It walks the bars once, stores
 * each confirmed swing in _data, and fills _lookup with how many swings exist at each bar. Paint,
 * HitTestIndex, AdjustRange and HandleYPos turn a bar index into a swing index through _lookup and
 * then read _data, so both lists must come from the same data set. The colour, bar-count and label
 * settings are serialized; the two lists are not.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using BelbeNix.Charts.Data;
using BelbeNix.Collections;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class GannSwingStyle : BaseStyle, ISerializable, IPairColorStyle
    {
        /// <summary>
        /// One swing extreme. Price and Time are the extreme's high or low and when it happened,
        /// IsUp is true for a top, and Index is the bar index of the extreme (it stays 0 for the
        /// trailing swing added after the bar loop).
        /// </summary>
        private class Swing
        {
            public DateTime Time;
            public double Price;
            public bool IsUp;
            public int Index;

            public Swing(){}
        }

        private Color _colorUp = Color.Green;
        private Color _colorDown = Color.Red;
        /// <summary>
        /// The number of consecutive bars against the current direction that confirms a swing. A
        /// value of 1 also turns on the look-ahead check in BuildNonLinearOffsets.
        /// </summary>
        private int _bars = 3;
        private bool _showSwingDate = true;
        private bool _showSwingPrice = true;
        private bool _showDateRange;
        private bool _showPriceRange;
        private bool _useLines;
        private bool _invert;

        /// <summary>
        /// One entry per bar: the count of swings recorded up to and including that bar.
        /// Subtracting 1 gives the index in _data of the swing at or before the bar.
        /// </summary>
        [NonSerialized] private ArrayList _lookup;
        /// <summary>
        /// Swings in time order. Rebuilt by each call to BuildNonLinearOffsets.
        /// </summary>
        [NonSerialized] private ArrayList _data;

        public GannSwingStyle(){}

        protected GannSwingStyle(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores this type's members through the shared helper after the base constructor
            // has restored the inherited ones.
            Utils.Serialization.DeSerialize(this, info, context, typeof(GannSwingStyle));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            Utils.Serialization.Serialize(this, info, context, typeof(GannSwingStyle));
        }

        public int Bars
        {
            get { return _bars; }
            set { _bars = value; }
        }

        public bool UseLines
        {
            get { return _useLines; }
            set { _useLines = value; }
        }

        public bool ShowSwingDate
        {
            get { return _showSwingDate; }
            set { _showSwingDate = value; }
        }

        public bool ShowSwingPrice
        {
            get { return _showSwingPrice; }
            set { _showSwingPrice = value; }
        }

        public bool ShowDateRange
        {
            get { return _showDateRange; }
            set { _showDateRange = value; }
        }

        public bool ShowPriceRange
        {
            get { return _showPriceRange; }
            set { _showPriceRange = value; }
        }

        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        /// <summary>
        /// FirstColor and SecondColor implement the colour pair as up and down; the colour editor
        /// labels them that way.
        /// </summary>
        public Color FirstColor
        {
            get { return _colorUp; }
            set { _colorUp = value; }
        }

        public Color SecondColor
        {
            get { return _colorDown; }
            set { _colorDown = value; }
        }

        /// <summary>
        /// Moves startIndex back to the bar of the swing before the visible start, so the segment
        /// entering the view has its first endpoint. The index is clamped at 0 for bars that come
        /// before the second swing.
        /// </summary>
        public override void AdjustRange(ref int startIndex, ref int endIndex)
        {
            var x = (int)_lookup[startIndex] - 1;
            if (x < 0) x = 0;
            startIndex = ((Swing)_data[x]).Index;
        }

        public override void Paint(DrawInfo di)
        {
            CheckState();
            var g = di.Graphics;
            g.SmoothingMode = SmoothingMode.None;

            if (_lookup == null)
                return;

            // _start and _end are bar indexes and must lie inside _lookup before they can be
            // mapped to swings.
            if (_end > _lookup.Count || _start >= _lookup.Count)
                return;

            if (_data.Count == 0)
                return;

            // Bar range to swing range: start one swing before the first visible bar's swing, and
            // end two past the last visible bar's swing (exclusive), or at the end of _data when
            // _end is the bar count. For example, lookup values 4 and 7 draw swings 3 through 8.
            var start = Math.Max(0, (int)_lookup[_start] - 1);
            var end = (_end == _lookup.Count) ? _data.Count : (int)_lookup[_end] + 2;
            end = Math.Min(end, _data.Count);

            var prevX = -1;
            var prevY = -1;
            var prevTime = DateTime.MinValue;
            var prevPrice = 0.0;
            // With fewer than 40 swings in view, labels use the DrawInfo overload that also takes
            // the pane back colour; otherwise they go straight to Graphics.
            var fullMode = (end - start) < 40;

            var clr1 = di.GetColor(_colorUp);
            var clr2 = di.GetColor(_colorDown);

            using (var font = new Font("Arial", 8f))
            using (var pen = di.CreatePen(Pen))
            using (var brush = di.CreateContrastBrush(Pane.BackColor))
            using (var format = new StringFormat())
            using (var vertFormat = new StringFormat())
            {
                vertFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                vertFormat.Alignment = StringAlignment.Center;

                pen.StartCap = LineCap.Square;
                pen.EndCap = LineCap.Flat;

                for (var i = start; i < end; i++)
                {
                    var d = (Swing)_data[i];
                    var x = TimeAxis.TransformTime(d.Time);
                    var y = ValueAxis.TransformValue(d.Price);

                    // draw the lines
                    if (prevX == -1)
                    {
                        // first point on the stock
                        pen.Color = d.IsUp ? clr1 : clr2;
                    }
                    else if (_useLines)
                    {
                        // draw a direct line between swings
                        pen.Color = d.IsUp ? clr1 : clr2;
                        g.DrawLine(pen, prevX, prevY, x, y);
                    }
                    else if (_invert)
                    {
                        // draw the V then switch color and the H
                        g.DrawLine(pen, prevX, prevY, prevX, y);
                        // The first leg keeps the previous swing's colour and the second leg takes
                        // this swing's colour, so each colour change happens at the corner.
                        pen.Color = d.IsUp ? clr1 : clr2;
                        g.DrawLine(pen, prevX, y, x, y);
                    }
                    else
                    {
                        // draw the H then switch color and the V
                        g.DrawLine(pen, prevX, prevY, x, prevY);
                        pen.Color = d.IsUp ? clr1 : clr2;
                        g.DrawLine(pen, x, prevY, x, y);
                    }

                    // draw the text
                    string txt = "";
                    // Each enabled label part ends in CRLF. The trailing pair is cut off further
                    // down.
                    if (_showSwingDate)
                        txt = txt + d.Time.ToString(TimeAxis.FormatString) + "\r\n";
                    if (_showDateRange)
                        txt = txt + TimeAxis.TicksBetween(prevTime, d.Time, TimeDelta.Bars) + " bars\r\n";
                    if (_showSwingPrice)
                        txt = txt + d.Price.ToString(ValueAxis.FormatString) + "\r\n";
                    // prevY is -1 only for the first swing, which has no earlier price to take a
                    // difference from.
                    if (_showPriceRange && prevY != -1)
                    {
                        var dltStr = (d.Price - prevPrice).ToString(ValueAxis.FormatString);
                        // With direct lines the price difference joins the label; in step mode it
                        // is drawn vertically at the middle height between the two swings.
                        if (_useLines)
                            txt = txt + dltStr + "\r\n";
                        else
                            g.DrawString(dltStr, font, brush, x, (prevY + y)/2, vertFormat);
                    }

                    if (txt.Length > 0)
                    {
                        txt = txt.Substring(0, txt.Length - 2);
                        // Far line alignment puts a top's label above its point, and Near puts a
                        // bottom's label below it.
                        format.LineAlignment = d.IsUp ? StringAlignment.Far : StringAlignment.Near;
                        if (fullMode)
                            di.DrawString(txt, font, brush, x, y, format, Pane.BackColor);
                        else
                            g.DrawString(txt, font, brush, x, y, format);
                    }

                    prevX = x;
                    prevY = y;
                    prevTime = d.Time;
                    prevPrice = d.Price;
                }
            }
        }

        /// <summary>
        /// Returns an index into _data, not a bar index, or -1 when nothing is hit. It walks the
        /// same swing range as Paint and tests the same segment shapes.
        /// </summary>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            CheckState();

            if (_lookup == null)
                return -1;

            if (_end > _lookup.Count || _start >= _lookup.Count)
                return -1;

            if (_data.Count == 0)
                return -1;

            var start = Math.Max(0, (int)_lookup[_start] - 1);
            var end = (_end == _lookup.Count) ? _data.Count : (int)_lookup[_end] + 2;
            end = Math.Min(end, _data.Count);

            var prevX = -1;
            var prevY = -1;

            for (var i = start; i < end; i++)
            {
                var d = (Swing)_data[i];
                var x = TimeAxis.TransformTime(d.Time);
                var y = ValueAxis.TransformValue(d.Price);

                if (prevX != -1)
                {
                    if (_useLines)
                    {
                        // a direct line between swings
                        if (Geometry.PointNearLine(prevX, prevY, x, y, testPoint.X, testPoint.Y, hitRadius, false, false))
                            return i;
                    }
                    else if (_invert)
                    {
                        // the V then the H
                        if (Geometry.PointNearHLine(prevX, x, y, testPoint, hitRadius))
                            return i - 1;
                        // In both step modes a horizontal leg reports the earlier swing (i - 1)
                        // and a vertical leg reports the later swing (i).
                        if (Geometry.PointNearVLine(prevX, prevY, y, testPoint, hitRadius))
                            return i;
                    }
                    else
                    {
                        // the H then the V
                        if (Geometry.PointNearHLine(prevX, x, prevY, testPoint, hitRadius))
                            return i - 1;
                        if (Geometry.PointNearVLine(x, prevY, y, testPoint, hitRadius))
                            return i;
                    }
                }

                prevX = x;
                prevY = y;
            }

            return -1;
        }

        /// <summary>
        /// Builds the swings and the axis offsets in one pass. The first bar adds offset 0 with its
        /// own time, and each swing adds offset pointIndex + 1 with the swing's time, so every
        /// swing takes one unit tick of width.
        /// </summary>
        public override void BuildNonLinearOffsets(IList dates, IList offsets, ref double stdTickWidth)
        {
            CheckState();

            stdTickWidth = 1.0;

            if (_data == null)
                _data = new ArrayList();
            if (_lookup == null)
                _lookup = new ArrayList();

            _data.Clear();
            _lookup.Clear();

            var barsUp = 0;
            var barsDown = 0;
            // prevHigh and prevLow start at the extremes, so the first bar counts as one bar up
            // and one bar down.
            var prevHigh = double.MinValue;
            var prevLow = double.MaxValue;
            var high = double.MinValue;
            var low = double.MaxValue;
            var highTime = DateTime.MinValue;
            var lowTime = DateTime.MinValue;
            var highIndex = 0;
            var lowIndex = 0;
            var isUp = true;
            var pointIndex = 0;
            var firstSwing = false;
            DateTime lastTime = DateTime.MinValue;
            var pCount = 0;

            foreach (IntervalDataRow point in _intDataSet.Data)
            {
                var pHigh = point.High;
                var pLow = point.Low;
                var pTime = point.Time;

                if (pCount == 0)
                {
                    offsets.Add(0.0);
                    dates.Add(pTime);
                }

                // high and low track the extremes, with their time and bar index, since the last
                // swing was confirmed.
                if (pHigh > high)
                {
                    high = pHigh;
                    highTime = pTime;
                    highIndex = pCount;
                }
                if (pLow < low)
                {
                    low = pLow;
                    lowTime = pTime;
                    lowIndex = pCount;
                }

                // Each counter rises only while every bar beats the previous bar, and resets to 0
                // on the first bar that does not.
                barsUp = pHigh > prevHigh ? barsUp + 1 : 0;
                barsDown = pLow < prevLow ? barsDown + 1 : 0;
                firstSwing = false;

                // A top is confirmed once barsDown lower lows follow while rising, and a bottom
                // once barsUp higher highs follow while falling. Example with _bars = 3: the high
                // peaks at 12 on bar 2, and bars 3, 4 and 5 each make a lower low. At bar 5 a top
                // at 12 is recorded and the direction flips.
                if ((isUp && barsDown >= _bars) || (!isUp && barsUp >= _bars))
                {
                    // double check this if only 1 bar: no swing while the current bar holds the
                    // extreme and the next bar goes beyond it
                    var skip = false;
                    // The look-ahead reads the next bar, so it runs only when one exists.
                    if (_bars == 1 && pCount + 1 < _intDataSet.Data.Count)
                    {
                        var nextPoint = (IntervalDataRow)_intDataSet.Data[pCount + 1];
                        if ((!isUp && barsUp >= _bars) && lowTime == pTime && pLow > nextPoint.Low)
                            skip = true;
                        else if ((isUp && barsDown >= _bars) && highTime == pTime && pHigh < nextPoint.High)
                            skip = true;
                    }

                    if (!skip)
                    {
                        firstSwing = true;
                        var swing = new Swing
                                        {
                                            Price = isUp ? high : low,
                                            Time = isUp ? highTime : lowTime,
                                            IsUp = isUp,
                                            Index = isUp ? highIndex : lowIndex
                                        };

                        _data.Add(swing);
                        offsets.Add(pointIndex + 1.0);
                        dates.Add(swing.Time);

                        pointIndex++;
                        isUp = !isUp;
                        // When the swing bar is the current bar, the new range starts as a single
                        // value: this bar's low if now rising, its high if now falling. Otherwise
                        // it starts from this bar's full range.
                        if (pTime == swing.Time)
                        {
                            low = isUp ? pLow : pHigh;
                            high = low;
                        }
                        else
                        {
                            low = pLow;
                            high = pHigh;
                        }
                        highTime = pTime;
                        lowTime = pTime;
                        barsUp = 0;
                        barsDown = 0;
                    }
                }

                // add to lookup table of indexes
                _lookup.Add(pointIndex);

                prevHigh = pHigh;
                prevLow = pLow;
                lastTime = pTime;
                pCount++;
            }

            // every fractal stream should always end with a swing point if available.  Since the loop above
            // staggers 1 bar at a time, we are potentially missing the last bar or 2.
            if (_intDataSet.Data.Count > 0 && _data.Count > 0 && firstSwing)
            {
                var lastPointFromList = (IntervalDataRow)_intDataSet.Data[_intDataSet.Data.Count - 1];
                var lastSwing = (Swing)_data[_data.Count - 1];
                if (lastPointFromList.Time != lastSwing.Time)
                    firstSwing = false;
            }

            if (!firstSwing)
            {
                // Adds the unconfirmed trailing extreme in the current direction, stamped with the
                // last bar's time, so the line reaches the end of the data.
                var swing = new Swing
                                {
                                    Price = isUp ? high : low, 
                                    Time = lastTime, 
                                    IsUp = isUp
                                };

                _data.Add(swing);
                offsets.Add(pointIndex + 1.0);
                dates.Add(swing.Time);
            }
        }

        public override BaseProps CreateParamPropertyEditor()
        {
            return new GannSwingParamProps {Style = this};
        }

        public override BaseProps CreateColorPropertyEditor()
        {
            return new PairColorProps {FirstLabel = "Up", SecondLabel = "Down", Style = this};
        }

        public override int DefaultPointToShow
        {
            // Shows a fifth of the base point count.
            get { return base.DefaultPointToShow/5; }
        }

        public override bool CustomHandlePositions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Finds the swing price that applies at a bar. It starts from the swing before the bar,
        /// walks forward while swing times are not after the bar's time, and returns the last price
        /// reached. It returns NaN for bar indexes outside _lookup and for bars before the second
        /// swing, where _lookup gives 0.
        /// </summary>
        public override double HandleYPos(DataSet dataSet, int index)
        {
            if (index < 0 || index >= _lookup.Count)
                return Double.NaN;

            var i = (int)_lookup[index] - 1;
            var time = ((DataRow)dataSet.Data[index]).Time;
            if (i < 0 || i >= _data.Count)
                return Double.NaN;

            var item = (Swing)_data[i];
            var prev = item;
            while (item.Time <= time && i < _data.Count)
            {
                prev = item;
                item = ((Swing)_data[i]);
                i++;
            }

            return item.Time <= time ? item.Price : prev.Price;
        }
    }
}
