/*
 * Draws a three-line-break chart. A new line is added only when a close moves past the last line's
 * end in the current direction, or past the extreme of the last Lines lines in the other
 * direction. Each line is placed at the time of the bar that made it. BuildNonLinearOffsets must
 * run first: it rebuilds the line list, a per-bar line count, and one date/offset pair per line
 * for the time axis. Paint and HitTestIndex map the visible bar range onto the line list through
 * that count. Up lines are drawn hollow and down lines filled.
 */
using System;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using SystemColors = System.Drawing.SystemColors;
using LinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;

using System.Collections;
using System.Runtime.Serialization;


namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class ThreeLineBreakStyle : BaseStyle, ISerializable, IPairColorStyle
    {
        private int            _lines         = 3;
        private Color          _colorUp       = Color.Black,
                               _colorDown     = Color.Black;

        [NonSerialized]
        private ArrayList      _lookup;
        [NonSerialized]
        private ArrayList      _data;

        public ThreeLineBreakStyle() : base() {}
        
        /// <summary>
        /// Filled marks a down line and Price is the close that made it.
        /// </summary>
        private struct TLB
        {
            public DateTime Time;
            public double   Price;
            public double   PrevPrice;
            public bool     Filled;
        }

        #region ISerializable implementation
        /// <summary>
        /// Constructor supporting deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ThreeLineBreakStyle(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(ThreeLineBreakStyle));
        }

        /// <summary>
        /// Support for serialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermissionAttribute(
             System.Security.Permissions.SecurityAction.Demand, 
             SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info,
             StreamingContext context)
        {
            base.GetObjectData(info, context);

            Utils.Serialization.Serialize(this, info, context, typeof(ThreeLineBreakStyle));
        }
        #endregion

        public int Lines
        {
            get { return _lines; }
            set { _lines = value; }
        }

        #region IColorStyle Members

        /// <summary>
        /// Gets/sets color of up boxes.
        /// </summary>
        public Color FirstColor
        {
            get { return _colorUp; }
            set { _colorUp = value; }
        }

        /// <summary>
        /// Gets/sets color of down boxes.
        /// </summary>
        public Color SecondColor
        {
            get { return _colorDown; }
            set { _colorDown = value; }
        }

        #endregion

        public override void Paint(DrawInfo di)
        {
            CheckState();

            System.Drawing.Graphics g = di.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            if (_lookup == null)
                return;

            if (_end > _lookup.Count || _start >= _lookup.Count)
                return;

            // is there data?
            if (_data.Count == 0)
                return;

            // Starts one line before the count at the first visible bar. The minimum of 1 skips
            // entry 0, whose start price is double.MinValue and would not map to a pixel row.
            int len,
                start = Math.Max(1, (int) _lookup[_start] - 1);

            if (_end == _lookup.Count)
                len = _data.Count;
            else
                len = (int) _lookup[_end];

            // Each line is centred on its bar's time and reaches 0.4 of the narrowest interval to
            // the right. The first line's left edge comes from its own time, and each later line
            // starts at the previous one's right edge, so the lines touch.
            int indent = (int) (0.4f * TimeAxis.GetMinIntervalWidth()), x1 = -1;
            using (Pen pen = di.CreatePen(Pen))
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(pen.Color))
            {
                for (int i = start; i < len; ++i)
                {
                    TLB tlb = (TLB) _data[i];
                    int x = TimeAxis.TransformTime(tlb.Time, Period);
                    if (x1 == -1)
                        x1 = x - indent;
                    int x2 = x + indent;
                    int y2 = ValueAxis.TransformValue(tlb.Price);
                    int y1 = ValueAxis.TransformValue(tlb.PrevPrice);
                    // A line whose ends map to the same pixel row is drawn as a flat stroke
                    // instead of a zero-height rectangle.
                    if (y2 == y1)
                        g.DrawLine(pen, x1, y2, x2, y2);
                    else
                    {
                        if (tlb.Filled)
                            brush.Color = _colorDown;
                        else
                            brush.Color = di.GetColor(Pane.BackColor);
                        Rectangle r = Geometry.MakeRect(x1, y2, x2, y1);
                        g.FillRectangle(brush, r);
                        pen.Color = tlb.Filled ? _colorDown : _colorUp;;
                        g.DrawRectangle(pen, r);
                    }
                    x1 = x2;
                }
            }
        }
        
        /// <summary>
        /// Uses the placement from Paint but with half an interval width per side. Returns the
        /// index of the hit line in the line list, not a bar index, or -1.
        /// </summary>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            CheckState();

            if (_lookup == null)
                return -1;

            if (_end > _lookup.Count || _start >= _lookup.Count)
                return -1;

            // is there data?
            if (_data.Count == 0)
                return -1;

            int len,
                start = Math.Max(1, (int) _lookup[_start] - 1);

            if (_end == _lookup.Count)
                len = _data.Count;
            else
                len = (int) _lookup[_end];

            int indent = (int) (0.5f * TimeAxis.GetMinIntervalWidth()), x1 = -1;
            for (int i = start; i < len; ++i)
            {
                TLB tlb = (TLB) _data[i];
                int x = TimeAxis.TransformTime(tlb.Time, Period);
                if (x1 == -1)
                    x1 = x - indent;
                int x2 = x + indent;
                int y2 = ValueAxis.TransformValue(tlb.Price);
                int y1 = ValueAxis.TransformValue(tlb.PrevPrice);
                Rectangle r = Geometry.MakeRect(x1, y2, x2, y1);
                r.Inflate(hitRadius, hitRadius);
                if (r.Contains(testPoint))
                    return i;
                x1 = x2;
            }

            return -1;
        }

        public override void BuildNonLinearOffsets(IList dates, IList offsets, 
            ref double stdTickWidth)
        {
            CheckState();

            stdTickWidth = 1;

            if (_data == null)
                _data = new ArrayList();
            if (_lookup == null)
                _lookup = new ArrayList();

            _data.Clear();
            _lookup.Clear();

            int x = 0;
            // p is the last line's close and pp its start. Both begin at double.MinValue, so the
            // first bar always counts as outside and starts an up line from double.MinValue.
            double pp = double.MinValue, p = double.MinValue;
            bool wasUp = true;
            foreach (IntervalDataRow idr in _intDataSet.Data)
            {
                // minTLB ends up holding the highest and maxTLB the lowest price among the last
                // _lines lines. The first line's double.MinValue start is left out of maxTLB.
                double minTLB = double.MinValue, maxTLB = double.MaxValue;
                for (int k = 0; k < _lines && _data.Count > k; ++k)
                {
                    TLB t = (TLB) _data[_data.Count - k - 1];
                    if (t.Price > minTLB)
                        minTLB = t.Price;
                    if (t.Price < maxTLB)
                        maxTLB = t.Price;
                    if (t.PrevPrice > minTLB)
                        minTLB = t.PrevPrice;
                    if (t.PrevPrice < maxTLB && t.PrevPrice != double.MinValue)
                        maxTLB = t.PrevPrice;
                }
                double close = idr.Close;
                bool outside;
                if (wasUp)
                    outside = close > p || close < maxTLB;
                else
                    outside = close < p || close > minTLB;
                if (outside)
                {
                    bool up = close > p;
                    TLB tlb = new TLB();
                    tlb.Price = close;
                    // A continuation starts at the last close. A reversal starts at the previous
                    // line's start: after a 12→13 line, a close of 9.5 draws 12 down to 9.5. While
                    // pp is still double.MinValue, the last close is used instead.
                    tlb.PrevPrice = up == wasUp || pp == double.MinValue ? p : pp;
                    tlb.Time = idr.Time;
                    tlb.Filled = !up;
                    _data.Add(tlb);
                    offsets.Add((double) x);
                    dates.Add(idr.Time);
                    wasUp = up;
                    ++x;
                    pp = tlb.PrevPrice;
                    p = tlb.Price;
                }
                // Recorded after this bar's line, so the count includes any line the bar made.
                _lookup.Add(x);
            }
            // Appends one more pair after the last line: offset equal to the line count, dated
            // with the last bar's time.
            if (_intDataSet.Data.Count > 0)
            {
                DateTime time = ((IntervalDataRow) (_intDataSet.Data[
                    _intDataSet.Data.Count-1])).Time;
                dates.Add(time);
                offsets.Add((double) x);
            }
        }

        public override BaseProps CreateColorPropertyEditor()
        {
            return new PairColorProps
                       {FirstLabel = "Up", SecondLabel = "Down", Style = this};
        }

        public override BaseProps CreateParamPropertyEditor()
        {
            // The initializer assigns Style, which loads Lines into the spinner.
            return new ThreeLineBreakParamProps {Style = this};
        }
    }
}
