/*
 * Draws a Renko chart. Closing prices become fixed-size boxes laid out one per horizontal slot,
 * regardless of how much time each took. BuildNonLinearOffsets must run first: it rebuilds the box
 * list and the per-bar lookup from the interval data, and emits one date and offset per box so the
 * time axis can space them. Paint, HitTestIndex and HandleYPos then read those lists to find the
 * boxes behind the visible bar range. The box size is re-picked whenever the data's symbol differs
 * from the one last sized, and ReasonableBoxSize supplies the range the parameter editor checks
 * input against.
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
    public class RenkoStyle : BaseStyle, ISerializable, IPairColorStyle
    {
        private double        _boxSize       = .1;
        private Color         _colorUp       = Color.Black,
                              _colorDown     = Color.Black;
        
        private bool          _alignBoxes    = false;

        /// <summary>
        /// For each source bar, the index in _data that its first box gets, which is the box count
        /// before that bar. A bar that adds no box holds the same value as the next bar.
        /// </summary>
        [NonSerialized]
        private ArrayList     _lookup;
        [NonSerialized]
        private ArrayList     _data;
        [NonSerialized]
        private string        _prevSymbol;

        public RenkoStyle() : base() {}

        /// <summary>
        /// One box spans PrevPrice to Price and carries the time of the bar whose close created it.
        /// DataIndex is that bar's position in the interval data.
        /// </summary>
        private class Renko
        {
            public DateTime Time;
            public double   Price;
            public double   PrevPrice;
            public bool     IsDown { get { return Price < PrevPrice; } }
            public int      DataIndex;
        }

        #region ISerializable implementation
        /// <summary>
        /// Constructor supporting deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RenkoStyle(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(RenkoStyle));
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

            Utils.Serialization.Serialize(this, info, context, typeof(RenkoStyle));
        }
        #endregion

        public double BoxSize
        {
            get { return _boxSize; }
            set { _boxSize = value; }
        }

        public bool AlignBoxes
        {
            get { return _alignBoxes; }
            set { _alignBoxes = value; }
        }

        #region IColorStyle Members

        /// <summary>
        /// Gets/sets color of up renko boxes.
        /// </summary>
        public Color FirstColor
        {
            get { return _colorUp; }
            set { _colorUp = value; }
        }

        /// <summary>
        /// Gets/sets color of down renko boxes.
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

            // Guards the lookups below, since _start and _end are bar indices into the per-bar
            // lookup.
            if (_end > _lookup.Count || _start >= _lookup.Count)
                return;

            // is there data?
            if (_data.Count == 0)
                return;

            // Begins one box before the first box of the first visible bar, so the box leading
            // into view is drawn too. For example, lookup[_start] = 5 gives start 4, and 0 gives
            // 0.
            int len,
                start = Math.Max(0, (int)_lookup[_start] - 1);

            // When the range reaches the last bar, all remaining boxes are drawn. Otherwise
            // drawing runs through the box after the last visible bar's first box, capped at the
            // list length.
            if (_end == _lookup.Count)
                len = _data.Count;
            else
            {
                len = (int) _lookup[_end] + 1;
                if (len > _data.Count)
                    len = _data.Count;
            }

            TimeAxis timeAxis = (TimeAxis) TimeAxis;
            bool useNormalTime = ((PricePlot) Plot).UseNormalTime;
            int loc1 = 0, loc2,
                x = useNormalTime ? 0 : timeAxis.TransformLin2Phys(start - 1);
            DateTime prevDate = DateTime.MinValue;
            using (Pen pen = di.CreatePen(Pen))
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(Color.Black))
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;

                for (int i = start; i < len; ++i)
                {
                    Renko renko = (Renko) _data[i];

                    // With real time spacing, several boxes from one bar share a time coordinate.
                    // When a box's time equals the previous box's, x is reset to the previous
                    // box's left edge, so such boxes stack in one column instead of collapsing to
                    // zero width.
                    if (useNormalTime)
                    {
                        loc2 = timeAxis.TransformTime(renko.Time);

                        if (prevDate == DateTime.MinValue)
                            prevDate = renko.Time;
                        if (prevDate == renko.Time)
                            x = loc1;
                        prevDate = renko.Time;
                    }
                    else
                        loc2 = timeAxis.TransformLin2Phys(i);
                    int y2 = ValueAxis.TransformValue(renko.Price);
                    int y1 = ValueAxis.TransformValue(renko.PrevPrice);
                    Rectangle r = Geometry.MakeRect(x, y1, loc2, y2);

                    // Down boxes are filled with the down colour. Up boxes are filled with the
                    // pane background, so only their up-coloured outline shows.
                    brush.Color = di.GetColor(renko.IsDown ? _colorDown : Pane.BackColor);
                    g.FillRectangle(brush, r);
                    pen.Color = di.GetColor(renko.IsDown ? _colorDown : _colorUp);
                    g.DrawRectangle(pen, r);
                    loc1 = x;
                    x = loc2;
                }
            }
        }
        
        /// <summary>
        /// Walks the same boxes and geometry as Paint. Returns the source bar index (DataIndex) of
        /// the first box whose rectangle, grown by hitRadius on every side, contains the point, or
        /// -1 if none does.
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
                start = Math.Max(0, (int)_lookup[_start] - 1);

            if (_end == _lookup.Count)
                len = _data.Count;
            else
            {
                len = (int) _lookup[_end] + 1;
                if (len > _data.Count)
                    len = _data.Count;
            }

            TimeAxis timeAxis = (TimeAxis) TimeAxis;
            bool useNormalTime = ((PricePlot) Plot).UseNormalTime;
            int loc1 = 0, loc2,
                x = useNormalTime ? 0 : timeAxis.TransformLin2Phys(start - 1);
            DateTime prevDate = DateTime.MinValue;

            for (int i = start; i < len; ++i)
            {
                Renko renko = (Renko) _data[i];

                if (useNormalTime)
                {
                    loc2 = timeAxis.TransformTime(renko.Time);

                    if (prevDate == DateTime.MinValue)
                        prevDate = renko.Time;
                    if (prevDate == renko.Time)
                        x = loc1;
                    prevDate = renko.Time;
                }
                else
                    loc2 = timeAxis.TransformLin2Phys(i);
                int y2 = ValueAxis.TransformValue(renko.Price);
                int y1 = ValueAxis.TransformValue(renko.PrevPrice);
                Rectangle r = Geometry.MakeRect(x, y1, loc2, y2);
                r.Inflate(hitRadius, hitRadius);
                if (r.Contains(testPoint))
                    return renko.DataIndex;
                loc1 = x;
                x = loc2;
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds _data and _lookup from scratch and appends one date and offset per box to the
        /// caller's lists. stdTickWidth is set to 1 because each box takes one linear unit.
        /// </summary>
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

            // Re-picks the size only when the symbol changes, so a size set through the editor
            // stays in force for the same symbol.
            if (_prevSymbol != _intDataSet.Symbol)
                SelectBoxSize();

            if (_intDataSet.Count == 0)
                return;

            IntervalDataRow row = (IntervalDataRow) _intDataSet.Data[0];
            // Decimal arithmetic keeps box edges exact while the box size is added and subtracted
            // many times, where double would accumulate rounding drift.
            decimal up = (decimal) row.Close, 
                dn = up, boxSize = (decimal) _boxSize;
            // Alignment moves the starting band onto whole multiples of the box size. For example,
            // close 10.37 with box 0.1 gives i = 103, dn = 10.3 and up = 10.4. A close already on
            // a multiple leaves up equal to dn.
            if (AlignBoxes)
            {
                int i = (int) Math.Floor((double) (dn / boxSize));
                dn = ((decimal) i) * boxSize;
                if (up != dn)
                    up = ((decimal) (i + 1)) * boxSize;
            }
            int j = 0, k = 0;
            foreach (IntervalDataRow idr in _intDataSet.Data)
            {
                decimal close = (decimal) idr.Close;
                // Recorded before this bar's boxes are built, so the bar maps to the index its
                // first box will get.
                _lookup.Add(_data.Count);
                // One bar can add several boxes. After an up box, dn trails up by one box, so
                // another up box needs a close one box above up, but a reversal needs a close two
                // boxes below it. For example, with up 10.5, dn 10.4 and box 0.1, a close of 10.65
                // adds the box 10.5 to 10.6, and only a close at 10.3 or lower would start a down
                // box.
                while (close >= up + boxSize || 
                    close <= dn - boxSize)
                {
                    Renko r = new Renko();
                    r.Time = idr.Time;
                    r.DataIndex = j;
                    if (close >= up + boxSize)
                    {
                        r.Price = (double) (up + boxSize);
                        r.PrevPrice = (double) up;
                        dn = up;
                        up += boxSize;
                    }
                    else
                    {
                        r.Price = (double) (dn - boxSize);
                        r.PrevPrice = (double) dn;
                        up = dn;
                        dn -= boxSize;
                    }
                    _data.Add(r);
                    // Each box gets the next linear offset and its bar's time, one pair per box.
                    offsets.Add((double) k);
                    dates.Add(idr.Time);
                    ++k;
                }
                ++j;
            }
            // Appends one more pair after the last box: offset equal to the box count, dated with
            // the last bar's time.
            if (_intDataSet.Data.Count > 0)
            {
                DateTime time = ((IntervalDataRow) (_intDataSet.Data[
                    _intDataSet.Data.Count-1])).Time;
                dates.Add(time);
                offsets.Add((double) k);
            }
        }

        /// <summary>
        /// Sets the box size to one hundredth of the midpoint between the highest high and the
        /// lowest positive low. For example, highs up to 110 and lows down to 90 give (110 + 90) /
        /// 200 = 1.0. If either extreme is never found, both _boxSize and _prevSymbol keep their
        /// old values, so the next build tries again.
        /// </summary>
        private void SelectBoxSize()
        {
            double highest = double.MinValue;
            double lowest = double.MaxValue;
            foreach (IntervalDataRow idr in _intDataSet.Data)
            {
                if (idr.High > highest)
                    highest = idr.High;
                if (idr.Low < lowest && idr.Low > 0)
                    lowest = idr.Low;
            }
            if (highest != double.MinValue && lowest != double.MaxValue)
            {
                _boxSize = (highest + lowest) / 200;
                _prevSymbol = _intDataSet.Symbol;
            }
        }

        public override BaseProps CreateParamPropertyEditor()
        {
            // The initializer assigns Style, which loads this style's values into the editor's
            // controls.
            return new RenkoParamProps {Style = this};
        }

        public override BaseProps CreateColorPropertyEditor()
        {
            return new PairColorProps
                       {FirstLabel = "Up", SecondLabel = "Down", Style = this};
        }

        public override bool CustomHandlePositions { get { return true; } }

        /// <summary>
        /// Maps the bar's time to its linear slot and returns that box's price. The trailing slot
        /// past the last box gives the last box, and with no boxes built there is no position.
        /// </summary>
        public override double HandleYPos(DataSet dataSet, int index)
        {
            if (_data == null || _data.Count == 0)
                return double.NaN;
            TimeAxis timeAxis = (TimeAxis) TimeAxis;
            int loc = (int) timeAxis.TransformTime2Lin(
                ((DataRow) dataSet.Data[index]).Time);
            if (loc >= _data.Count)
                loc = _data.Count - 1;
            Renko r = (Renko) _data[loc];
            return r.Price;
        }

        /// <summary>
        /// Derives the bounds the editor accepts from the built boxes. The upper limit is the
        /// larger of the first and last non-zero box prices, and the lower limit is their sum
        /// divided by 2000. For example, prices 100 and 120 give limits 0.11 and 120. With no
        /// boxes, or none with a non-zero price, the limits stay double.MinValue and
        /// double.MaxValue and accept any value.
        /// </summary>
        public void ReasonableBoxSize(ref double upperLimit, ref double lowerLimit)
        {
            upperLimit = double.MaxValue;
            lowerLimit = double.MinValue;
            if (_data == null || _data.Count == 0)
                return;
            double p1 = 0;
            for (int i = 0; i < _data.Count; ++i)
                if (_data[i] != null && ((Renko) _data[i]).Price != 0)
                {
                    p1 = ((Renko) _data[i]).Price;
                    break;
                }
            double p2 = 0;
            for (int i = _data.Count - 1; i >= 0; --i)
                if (_data[i] != null && ((Renko) _data[i]).Price != 0)
                {
                    p2 = ((Renko) _data[i]).Price;
                    break;
                }
            if (p1 != 0 || p2 != 0)
            {
                upperLimit = Math.Max(p1, p2);
                lowerLimit = (p1 + p2) / 2000;
            }
        }
    }
}
