/*
 * Draws one data column as a stepped line. From each value, a horizontal run carries that level to
 * the next point's time. For every plot style other than HorzStep, a vertical riser then joins it
 * to the next value. Paint and HitTestIndex walk the same widened row range and apply the same
 * rule for null values; DottedStep switches the pen to dots.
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

using System.Runtime.Serialization;


namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// DataStyle that implements stepped lines, either plain or dotted, gridded
    /// either horizontally over time, or vertically over price.
    /// </summary>
    [Serializable]
    public class SteppedStyle : ColoredStyle, ISerializable
    {
        public SteppedStyle() : base()
        {
        }

        #region ISerializable implementation
        protected SteppedStyle(SerializationInfo info, 
            StreamingContext context) : base(info, context) 
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(SteppedStyle));
        }

        [System.Security.Permissions.SecurityPermissionAttribute(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            base.GetObjectData(info, context);

            Utils.Serialization.Serialize(this, info, context, typeof(SteppedStyle));
        }
        #endregion

        public override void Paint(DrawInfo di)
        {
            CheckState();

             System.Drawing.Graphics g = di.Graphics;
             g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            bool horz  = Style != PlotStyle.HorzStep;
            DataRow prevRow       = null, 
                    nextRow       = null;
            int locx1             = 0, 
                locx2, 
                locy1             = 0, 
                locy2             = 0;
            DateTime dateTime;
            object dataObj;
            bool draw = false;
            // Widens the range by one row on each side that is not already at the data's edge, so
            // steps entering or leaving the visible span are drawn. For example, _start 10 and
            // _end 20 on 50 rows walks rows 9 to 20.
            int startIndex = _start == 0 ? _start : _start - 1,
                endIndex = _end == _dataSet.Count ? _end : _end + 1;

            // A step needs two points, so fewer than two rows draws nothing.
            if (_dataSet.Count < 2)
                return;

            Pen pen = di.CreatePen(Pen);
            try
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                pen.DashStyle = (Style == PlotStyle.DottedStep) ? 
                    System.Drawing.Drawing2D.DashStyle.Dot : 
                    System.Drawing.Drawing2D.DashStyle.Solid;

                for (int i=startIndex; i<endIndex; ++i)
                {
                    nextRow = (DataRow) _dataSet.Data[i];

                    dateTime = nextRow.Time;
                    dataObj  = nextRow[_dataCol];

                    locx2 = TimeAxis.TransformTime(dateTime, Period);
                    // A null value leaves locy2 at the last non-null level, so the step carries
                    // the previous price across the gap.
                    if (dataObj != null)
                        locy2 = ValueAxis.TransformValue((double) dataObj);

                    if (draw)
                    {
                        // The colour is chosen per segment from the row being reached and prevRow,
                        // the last row that had a value.
                        pen.Color = di.GetColor(GetColor(i, nextRow, prevRow, 
                            _dataSet));
                        
                        // draw "step" down to the price, or out to the time
                        g.DrawLine(pen, locx1, locy1, locx2, locy1);
                        
                        // draw the line to the next price/time
                        if (horz)
                            g.DrawLine(pen, locx2, locy1, locx2, locy2);
                    }
                    locx1 = locx2;
                    locy1 = locy2;
                    // Evaluates as (draw && JoinAcrossNulls) || value present. A non-null value
                    // always enables the next segment, while a null keeps it enabled only when
                    // JoinAcrossNulls is set.
                    draw = draw && JoinAcrossNulls || dataObj != null;
                    // prevRow advances only on rows with values, so the colour test compares
                    // against the last real value.
                    if (dataObj != null)
                        prevRow = nextRow;
                }
            }
            finally
            {
                if (pen != null)
                    pen.Dispose();
            }
        }

        /// <summary>
        /// Returns i - 1 for a hit on a horizontal run, since that run carries row i-1's level, and
        /// i for a hit on the riser that reaches row i. Returns -1 when nothing is within
        /// hitRadius.
        /// </summary>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            CheckState();

            bool horz  = Style != PlotStyle.HorzStep;
            int locy = 0, locx;
            DateTime dateTime;
            object dataObj;
            int prevx=0, prevy=0;
            bool draw = false;
            int startIndex = _start == 0 ? _start : _start - 1,
                endIndex = _end == _dataSet.Count ? _end : _end + 1;

            // Returns -1 when the widened range runs past the end of the data, so no row outside
            // the data set is read.
            if (_dataSet.Count < 2 || 
                _dataSet.Count < endIndex ||
                _dataSet.Count - 1 < startIndex)
                return -1;

            for (int i=startIndex; i<endIndex; ++i)
            {
                // The time cell is cast to DateTime, so the time column must hold DateTime values.
                dateTime = (DateTime) _dataSet[i, _timeCol];
                dataObj  = _dataSet[i, _dataCol];

                locx = TimeAxis.TransformTime(dateTime, Period);
                if (dataObj != null)
                    locy = ValueAxis.TransformValue((double) dataObj);

                if (draw)
                {
                    if (Geometry.PointNearHLine(prevx, locx, prevy, 
                        testPoint, hitRadius))
                    {
                        return i - 1;
                    }
                    
                    if (horz)
                        if (Geometry.PointNearVLine(locx, locy, prevy, 
                            testPoint, hitRadius))
                        {
                            return i;
                        }

                }
                prevx = locx;
                prevy = locy;
                // Same rule as in Paint, so a segment that follows a null is tested only if it
                // would have been drawn.
                draw = draw && JoinAcrossNulls || dataObj != null;
            }

            return -1;
        }
    }
}
