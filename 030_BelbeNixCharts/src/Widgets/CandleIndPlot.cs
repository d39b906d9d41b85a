/*
 * Draws candlesticks from open, high, low and close columns: a wick from low to high and a body
 * between open and close, whose width follows the time axis interval. Mode selects how each candle
 * is coloured. It can use open versus close, a comparison with the previous candle's close, or
 * whether the high and low moved together, with color2 and color3 as the two signal colours. Paint
 * carries the previous candle's close, low and high pixel positions from row to row, so candles
 * are drawn strictly in row order. HitTestIndex uses the same geometry to find the candle under a
 * point, and HandleYPos places a candle's handle midway between open and close.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class CandleIndPlot : Plot, ISerializable
    {
        private DataSet _dataSet;
        private int _colOpen, _colHigh, _colLow, _colClose;
        /// <summary>
        /// Signal colours for Modes 1 to 4, chosen by the comparisons in OnPaint; with any other
        /// Mode value the candle keeps the pen colour.
        /// </summary>
        public Color color2;
        public Color color3;
        public int Mode;

        #region Construction

        public CandleIndPlot(DataSet dataSet, int colOpen, int colHigh,
            int colLow, int colClose)
        {
            this._dataSet = dataSet;
            // The close column also serves as the base class's data column.
            this._dataCol = colClose;
            _colOpen = colOpen;
            _colHigh = colHigh;
            _colLow = colLow;
            _colClose = colClose;
        }


        public override void FlagRequiredColumns(DataSet ds, bool[] columns)
        {
            if (ds == _dataSet)
            {
                FlagColumn(columns, _colClose);
                FlagColumn(columns, _colOpen);
                FlagColumn(columns, _colHigh);
                FlagColumn(columns, _colLow);
            }
        }

        #endregion


        #region Serialization

        protected CandleIndPlot(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(CandleIndPlot));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(CandleIndPlot));
        }


        #endregion Serialization


        public override DataSet DataSet
        {
            get { return _dataSet; }
        }

        public override TitleInfoPointCollection TitleInfo
        {
            get { return null; }
        }

        /// <summary>
        /// High and low are reported to the base class as this plot's largest and smallest columns.
        /// </summary>
        protected override int MaxColumn
        {
            get { return _colHigh; }
        }

        protected override int MinColumn
        {
            get { return _colLow; }
        }

        /// <summary>
        /// Walks the widened row range in order. Rows with a null high, low, open or close draw
        /// nothing, because both the wick and the body are drawn inside the open/close check.
        /// </summary>
        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            _dataSet.PrepareData();

            int xp, yp1, yp2, yp3, yp4;
            int yClose = 0;
            // All last* values are pixel y positions of the previous drawn candle, and a lastClose
            // of -1 means there is none yet.
            int lastClose = -1;
            int lastLow = 0;
            int lastBarsYHigh = 0;
            int yOpen;
            int start = _start == 0 ? _start : _start - 1;
            int end = _end == _dataSet.Count ? _end : _end + 1;
            // Line width, calculate if necessary
            int halfLineWidth = Math.Max((int)(0.35f * TimeAxis.ApproxIntervalWidth), 1);

            // halfLineWidth above is 35% of the interval width, at least 1: an interval of 10 px
            // gives 3, so the body runs from xp-3 to xp+3. These starting brushes and pen are
            // replaced for each candle and disposed after the loop.
            Brush fillBrush = di.CreateBrush(Pen.Color);
            Brush fillBrush2 = di.CreateBrush(Pen.Color);
            Pen pen = di.CreatePen(Pen);
            Color penColour = Pen.Color;

            using (Pen pen2 = di.CreatePen(Pen))
            using (Brush lineBrush = di.CreateBrush(Pen.Color))
            using (Brush backgroundBrush = di.CreateBrush(Pane.BackColor))
            {
                for (int i = start; i < end; i++)
                {
                    DateTime t = (DateTime)_dataSet[i, _timeCol];
                    object vOpen = _dataSet[i, _colOpen];
                    object vHigh = _dataSet[i, _colHigh];
                    object vLow = _dataSet[i, _colLow];
                    object vClose = _dataSet[i, _colClose];

                    xp = TimeAxis.TransformTime(t);

                    if (vHigh != null && vLow != null)
                    {
                        yp2 = ValueAxis.TransformValue((double)vHigh);
                        yp3 = ValueAxis.TransformValue((double)vLow);
                        if (vClose != null && vOpen != null)
                        {
                            yClose = ValueAxis.TransformValue((double)vClose);
                            yOpen = ValueAxis.TransformValue((double)vOpen);
                            // yp1 is the upper pixel edge of the body and yp4 the lower, whichever
                            // of open and close each comes from.
                            yp1 = Math.Min(yOpen, yClose);
                            yp4 = Math.Max(yOpen, yClose);
                            int xp1 = xp - halfLineWidth;
                            int xp2 = xp + halfLineWidth;
                            switch (Mode)
                            {
                                case 0:
                                    // Mode 0 uses the pane background when the close pixel lies
                                    // above the open, otherwise the pen colour. The pen is rebuilt
                                    // from the plot's pen, so the outline keeps that colour.
                                    penColour = yClose < yOpen ? Pane.BackColor : Pen.Color;
                                    pen.Dispose();
                                    pen = di.CreatePen(Pen);
                                    break;
                                case 1:
                                    // Mode 1 compares this close pixel with the previous candle's:
                                    // larger gives color3, smaller gives color2, and equal or
                                    // first candle gives the pen colour.
                                    if (lastClose == -1) penColour = Pen.Color;
                                    else if (yClose > lastClose) penColour = color3;
                                    else if (yClose < lastClose) penColour = color2;
                                    else penColour = Pen.Color;
                                    break;
                                case 2:
                                    // Mode 2 compares close with open of the same candle, but the
                                    // first candle always gets the pen colour.
                                    if (lastClose == -1) penColour = Pen.Color;
                                    else if (yClose > yOpen) penColour = color3;
                                    else if (yClose < yOpen) penColour = color2;
                                    else penColour = Pen.Color;
                                    break;

                                case 3:
                                case 4:
                                    // Modes 3 and 4 give color2 when both low and high pixels are
                                    // smaller than the previous candle's, and color3 when both are
                                    // larger. Any other case keeps the previous candle's colour,
                                    // which starts as the pen colour.
                                    if (yp3 < lastLow)
                                    {
                                        if (yp2 < lastBarsYHigh)
                                            penColour = color2;
                                    }
                                    else if (yp3 != lastLow)
                                    {
                                        if (yp2 > lastBarsYHigh)
                                            penColour = color3;
                                    }
                                    break;
                            }
                            lastClose = yClose;
                            lastLow = yp3;
                            lastBarsYHigh = yp2;
                            // fillBrush2 may be the same object as fillBrush, so it is disposed
                            // only when it is a separate brush; this avoids disposing one brush
                            // twice.
                            if (fillBrush2 != fillBrush) fillBrush2.Dispose();
                            fillBrush.Dispose();
                            fillBrush = di.CreateBrush(penColour);
                            // A close pixel above the open gives a hollow body filled with the
                            // pane background; otherwise the body is filled solid in penColour.
                            fillBrush2 = yClose < yOpen ? di.CreateBrush(Pane.BackColor) : fillBrush;

                            // In Mode 4, candles coloured color2 swap hollow and solid bodies; the
                            // replaced brush is disposed unless it is fillBrush.
                            if (Mode == 4 && penColour == color2)
                            {
                                Brush oldBrush = fillBrush2;
                                if (yClose < yOpen && ((SolidBrush)fillBrush2).Color == Pane.BackColor)
                                    fillBrush2 = fillBrush;
                                else
                                    fillBrush2 = di.CreateBrush(Pane.BackColor);
                                if (oldBrush != fillBrush) oldBrush.Dispose();
                            }

                            // Modes above 0 draw the wick and outline in penColour, while Mode 0
                            // keeps the plot pen.
                            if (Mode > 0)
                            {
                                pen.Dispose();
                                pen = di.CreatePen(penColour);
                            }
                            g.DrawLine(pen, xp, yp3, xp, yp2);
                            g.FillRectangle(fillBrush2, xp1, yp1, xp2 - xp1, yp4 - yp1);
                            // A body of zero height is drawn as a horizontal line instead of a
                            // rectangle.
                            if (yp4 == yp1)
                                g.DrawLine(pen, xp1, yp1, xp2, yp4);
                            else
                                g.DrawRectangle(pen, xp1, yp1, xp2 - xp1, yp4 - yp1);
                        }
                    }
                }
                if (fillBrush2 != fillBrush) fillBrush2.Dispose();
                fillBrush.Dispose();
                pen.Dispose();
            }
        }

        /// <summary>
        /// Returns the first row in the widened range whose wick is within hitRadius of the point,
        /// or whose body grown by hitRadius on every side contains it; otherwise -1. Rows with a
        /// null high or low are skipped, and the body is tested only when open and close are both
        /// present.
        /// </summary>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            _dataSet.PrepareData();

            int xp, yp1, yp2;
            int yClose = 0;

            int start = _start == 0 ? _start : _start - 1;
            int end = _end == _dataSet.Count ? _end : _end + 1;
            // Line width, calculate if necessary
            int halfLineWidth = Math.Max((int)(0.35f * TimeAxis.ApproxIntervalWidth), 1);

            for (int i = start; i < end; i++)
            {
                DateTime t = (DateTime)_dataSet[i, _timeCol];
                object vOpen = _dataSet[i, _colOpen];
                object vHigh = _dataSet[i, _colHigh];
                object vLow = _dataSet[i, _colLow];
                object vClose = _dataSet[i, _colClose];

                xp = TimeAxis.TransformTime(t);
                if (vHigh != null && vLow != null)
                {
                    yp1 = ValueAxis.TransformValue((double)vHigh);
                    yp2 = ValueAxis.TransformValue((double)vLow);
                    if (Geometry.PointNearVLine(xp, yp1, yp2, testPoint, hitRadius))
                    {
                        return i;
                    }
                    if (vClose != null && vOpen != null)
                    {
                        yClose = ValueAxis.TransformValue((double)vClose);
                        int yOpen = ValueAxis.TransformValue((double)vOpen);
                        int y1 = Math.Min(yOpen, yClose);
                        int y2 = Math.Max(yOpen, yClose);
                        int x1 = xp - halfLineWidth;
                        int x2 = xp + halfLineWidth;
                        Rectangle rect = Geometry.MakeRect(x1, y1, x2, y2);
                        rect.Inflate(hitRadius, hitRadius);
                        if (rect.Contains(testPoint))
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the midpoint of open and close in data units, with a missing value replaced by
        /// the other. Open 10 and close 12 give 11, open null and close 12 give 12, and both null
        /// give NaN.
        /// </summary>
        protected override double HandleYPos(DataSet dataSet, int index)
        {
            object vOpen = dataSet[index, _colOpen];
            object vClose = dataSet[index, _colClose];
            if (vOpen == null) { vOpen = vClose; }
            if (vClose == null) { vClose = vOpen; }
            if (vOpen == null || vClose == null)
            {
                return double.NaN;
            }
            return (((double)vOpen + (double)vClose) / 2);
        }

        public override PlotInfo CreatePlotInfo()
        {
            // Returns a SimplePlotInfo for this plot rather than a candle-specific info type.
            return new SimplePlotInfo(this);
        }
    }
}
