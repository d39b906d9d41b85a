/*
 * Chooses the colour of each interval row in a chart style from an IntervalColorInfo setting: by
 * custom colouring, symbol number, close against open, close against the previous close, high/low
 * comparison with the previous row, or alternating time groups. GetColor is called once per row in
 * drawing order and stores its result in _prevColor. The HighLowTrend method reads that value back
 * as both its inside and outside colour, so a drawing pass calls ResetPrevColor first and then
 * walks the rows forward. CheckState prepares the custom colouring data before use, and Clone and
 * the serialization members carry the colour settings along with the style.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public abstract class ColoredStyle : BaseStyle, ISerializable
    {
        /// <summary>
        /// The default constructor creates this; the deserialization constructor does not, and
        /// leaves it to Serialization.DeSerialize.
        /// </summary>
        private IntervalColorInfo _colorInfo;

        /// <summary>
        /// Not persisted, but the field initializer runs in both constructors, so a deserialized
        /// style also starts with Black.
        /// </summary>
        [NonSerialized]
        private Color _prevColor = Color.Black;

        protected ColoredStyle()
        {
            _colorInfo = new IntervalColorInfo();
        }

        protected ColoredStyle(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof (ColoredStyle));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof (ColoredStyle));
        }

        public override object Clone()
        {
            ColoredStyle clone = (ColoredStyle) base.Clone();
            // A null colour setting is left as the base clone produced it; otherwise the clone
            // receives the object returned by IntervalColorInfo.Clone instead of this style's own
            // instance.
            if (_colorInfo != null)
            {
                clone._colorInfo = _colorInfo.Clone();
            }
            return clone;
        }

        ///<summary>
        ///<para>The colouring settings applied to the intervals of this style.</para>
        ///</summary>
        public IntervalColorInfo ColorInfo
        {
            get { return _colorInfo; }
            set { _colorInfo = value; }
        }

        /// <summary>
        /// Called at the start of a drawing pass so that HighLowTrend's first inside or outside
        /// result starts from Black, not from the last row of an earlier pass.
        /// </summary>
        protected void ResetPrevColor()
        {
            _prevColor = Color.Black;
        }

        /// <summary>
        /// Without a plot, the editor gets no chart and a white background; otherwise it reads both
        /// from the pane.
        /// </summary>
        public override BaseProps CreateColorPropertyEditor()
        {
            return new IntervalColorProps
                       {
                           Chart = Plot == null ? null : Pane.Chart,
                           ColoredStyle = this,
                           PaneBackColor = Plot == null ? Color.White : Pane.BackColor
                       };
        }

        protected override void CheckState()
        {
            base.CheckState();
            // Custom colouring looks up colours by row index in its own data set, so that set is
            // prepared here before any GetColor call.
            if (_colorInfo.Method == IntervalColorMethod.CustomColoring && _colorInfo.CustomColoring != null)
            {
                _colorInfo.CustomColoring.DataSet.PrepareData();
            }
        }

        ///<summary>
        ///<para>Returns the colour in which the specified row is drawn.</para>
        ///</summary>
        public Color GetColor(int index, DataRow curRow, DataRow prevRow, DataSet dataSet)
        {
            // Rows that are not interval rows take the pen colour and leave _prevColor unchanged.
            if (!(curRow is IntervalDataRow))
            {
                return Pen.Color;
            }

            // Custom colouring ignores the row values and uses only the index; _prevColor is not
            // updated on this path.
            if (_colorInfo.Method == IntervalColorMethod.CustomColoring && _colorInfo.CustomColoring != null)
            {
                return _colorInfo.CustomColoring.GetColor(index);
            }

            Color inside = _colorInfo.Inside;
            Color outside = _colorInfo.Outside;
            // Under HighLowTrend, an inside or outside bar repeats the previous result, so a run
            // of such bars keeps the colour of the last up or down bar; for example, Up followed
            // by an inside bar gives Up again.
            if (_colorInfo.Method == IntervalColorMethod.HighLowTrend)
            {
                inside = _prevColor;
                outside = _prevColor;
            }

            IntervalDataRow cur = curRow as IntervalDataRow;
            IntervalDataRow prev = prevRow as IntervalDataRow;
            Color color = Pen.Color;

            switch (_colorInfo.Method)
            {
                case IntervalColorMethod.Simple:
                    // Example: symbol number 6 gives 6 % 4 = 2, which is Red, while 0 keeps the
                    // pen colour. Negative numbers give negative remainders, so -1 to -3 fall to
                    // DarkGreen.
                    int symbolNum = (int) cur[IntervalCol.SymbolNum];
                    if (symbolNum != 0)
                    {
                        switch (symbolNum % 4)
                        {
                            case 0:
                                color = Color.Purple;
                                break;
                            case 1:
                                color = Color.Blue;
                                break;
                            case 2:
                                color = Color.Red;
                                break;
                            default:
                                color = Color.DarkGreen;
                                break;
                        }
                    }
                    else
                    {
                        color = Pen.Color;
                    }
                    break;

                case IntervalColorMethod.CloseVsOpen:
                    // When close equals open, the inside colour is used.
                    if (cur.Close > cur.Open)
                    {
                        color = _colorInfo.Up;
                    }
                    else if (cur.Close < cur.Open)
                    {
                        color = _colorInfo.Down;
                    }
                    else
                    {
                        color = _colorInfo.Inside;
                    }
                    break;

                case IntervalColorMethod.PriceChange:
                    // The first visible row has no previous row and takes the inside colour.
                    if (prev == null)
                    {
                        color = _colorInfo.Inside;
                    }
                    else if (cur.Close > prev.Close)
                    {
                        color = _colorInfo.Up;
                    }
                    else if (cur.Close < prev.Close)
                    {
                        color = _colorInfo.Down;
                    }
                    else
                    {
                        color = _colorInfo.Inside;
                    }
                    break;

                case IntervalColorMethod.HighLowInsideOutside:
                case IntervalColorMethod.HighLowTrend:
                    // With no previous row, the pen colour is returned directly, and the
                    // _prevColor update at the end is skipped.
                    if (prev == null)
                    {
                        return Pen.Color;
                    }
                    // A higher high with a higher low is Up, and a higher high with a lower or
                    // equal low is outside. An equal high is outside only if the low drops,
                    // otherwise inside. A lower high with a lower low is Down, otherwise inside.
                    // Example: previous 10/5 and current 12/4 gives outside.
                    if (cur.High > prev.High)
                    {
                        color = cur.Low > prev.Low ? _colorInfo.Up : outside;
                    }
                    else if (cur.High == prev.High)
                    {
                        color = cur.Low < prev.Low ? outside : inside;
                    }
                    else if (cur.Low < prev.Low)
                    {
                        color = _colorInfo.Down;
                    }
                    else
                    {
                        color = inside;
                    }
                    break;

                case IntervalColorMethod.Alternate:
                    int group = 0;
                    DateTime time = curRow.Time;
                    BelbeNix.Data.Period period = TimeAxis.Period;
                    if (period == BelbeNix.Data.Period.Daily)
                    {
                        // The cast applies to TotalDays before the division, so this is whole days
                        // since 1 Jan 1900 divided by 7. Day 14 gives group 2 and the Up colour;
                        // day 7 gives group 1 and Down.
                        group = (int) (time - new DateTime(1900, 1, 1)).TotalDays/7;
                    }
                    else
                    {
                        // Each unit groups by a coarser span: minute bars alternate by hour of
                        // day, hour bars by day, weekly bars by month, monthly bars by year, and
                        // yearly bars by blocks of the period's quantity in years. Units not
                        // listed leave group at 0, which gives Up.
                        switch (BelbeNix.Data.PeriodInfo.GetUnit(period))
                        {
                            case BelbeNix.Data.PeriodUnit.Minute:
                                group = time.Hour;
                                break;
                            case BelbeNix.Data.PeriodUnit.Hour:
                                group = (int) (time - new DateTime(1900, 1, 1)).TotalDays;
                                break;
                            case BelbeNix.Data.PeriodUnit.Week:
                                group = time.Year*12 + time.Month;
                                break;
                            case BelbeNix.Data.PeriodUnit.Month:
                                group = time.Year;
                                break;
                            case BelbeNix.Data.PeriodUnit.Year:
                                group = time.Year/BelbeNix.Data.PeriodInfo.GetQuantity(period);
                                break;
                        }
                    }
                    // Even groups take Up and odd groups take Down, so the colour flips whenever
                    // the group number changes.
                    color = group%2 == 0 ? _colorInfo.Up : _colorInfo.Down;
                    break;
            }

            // Stored for the next call's HighLowTrend case; every early return above skips this.
            _prevColor = color;
            return color;
        }
    }
}
