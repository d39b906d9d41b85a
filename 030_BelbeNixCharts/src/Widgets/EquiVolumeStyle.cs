using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Utils;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class EquiVolumeStyle : ColoredStyle, ISerializable
    {
        public EquiVolumeStyle()
            : base()
        {
        }

        protected EquiVolumeStyle(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof (EquiVolumeStyle));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData (info, context);
            Serialization.Serialize(this, info, context, typeof (EquiVolumeStyle));
        }

        ///<summary>
        ///<para>Renders a <see cref="EquiVolumeStyle">Equivolume</see> plot onto a <see cref="Graphics" /> surface.</para>
        ///</summary>
        ///<param name="di">A <see cref="DrawInfo" /> structure containing information
        ///about the draw operation.</param>
        public override void Paint(DrawInfo di)
        {
            CheckState();

            Graphics graphics = di.Graphics;

            graphics.SmoothingMode = SmoothingMode.None;
            IList data = _dataSet.Data;

            IntervalDataRow curRow = null;
            IntervalDataRow prevRow = null;
            IntervalDataRow nextRow = null;

            if (data.Count == 0)
            {
                return;
            }

            int nextX;

            // When the visible range starts past the last row, the right edge of the axis is used
            // as the first x.
            if (_start == data.Count)
            {
                nextX = TimeAxis.PhysicalNonLinEnd();
            }
            else
            {
                nextRow = (IntervalDataRow) data[_start];
                nextX = TimeAxis.TransformTime(nextRow.Time, Period);
            }

            // Stops one row after the visible end so the last visible box also gets its right
            // edge, unless the end is already the row count.
            int endIndex = (_end == data.Count ? _end : _end + 1);
            if (_start > 0)
            {
                prevRow = (IntervalDataRow) data[_start - 1];
            }

            int prevY2 = 0;
            int prevY1 = 0;
            Color prevColor = Color.Empty;
            bool plottedLine = false;
            bool joinLines = false;

            using (Pen pen = di.CreatePen(Pen))
            {
                using (Brush backBrush = di.CreateBrush(Pane.BackColor))
                {
                    // Trend colouring must begin fresh on each paint, since GetColor carries
                    // colour from bar to bar.
                    ResetPrevColor();

                    pen.StartCap = LineCap.Square;
                    pen.EndCap = LineCap.Square;
                    for (int i = _start; i < endIndex; i++)
                    {
                        // Each box runs from this row's x to the next row's x; for the last row
                        // the right end of the axis is used.
                        curRow = nextRow;
                        int lastX = nextX;
                        if (i + 1 == data.Count)
                        {
                            nextX = TimeAxis.PhysicalNonLinEnd();
                        }
                        else
                        {
                            nextRow = (IntervalDataRow) data[i + 1];
                            nextX = TimeAxis.TransformTime(nextRow.Time, Period);
                        }
                        // Rows with no close value are not drawn and do not become prevRow, so
                        // colour comparisons skip over them.
                        if (curRow[IntervalCol.Close] != null)
                        {
                            int y2 = ValueAxis.TransformValue(curRow.High);
                            int y1 = ValueAxis.TransformValue(curRow.Low);

                            pen.Color = di.GetColor(GetColor(i, curRow, prevRow, _dataSet));

                            Rectangle r = Geometry.MakeRect(lastX, y2, nextX, y1);

                            // The box is filled with the pane background before its outline is
                            // drawn, which hides anything behind it.
                            graphics.FillRectangle(backBrush, r);
                            graphics.DrawRectangle(pen, r);

                            Color curColor = pen.Color;

                            // joinLines is never set true here, so this block, which draws a
                            // half-transparent line where the colour changes, does not run.
                            if (joinLines)
                            {
                                if (plottedLine && curColor != prevColor)
                                {
                                    pen.Color = Color.FromArgb(128, prevColor);
                                    graphics.DrawLine(pen, lastX, prevY1, lastX, prevY2);
                                }
                                prevColor = curColor;
                                prevY1 = y1;
                                prevY2 = y2;

                                plottedLine = true;
                            }

                            prevRow = curRow;
                        } else
                        {
                            plottedLine = false;
                        }
                    }
                }
            }
        }

        ///<summary>
        ///<para>Returns the index into the parent DataSet of the data object whose display 
        ///is closest to the specified test point.</para>
        ///</summary>
        ///<param name="testPoint">The test <see cref="Point" />.</param>
        ///<param name="hitRadius">The distance from a data point's display within which the
        ///testPoint shall be considered a hit on the data point.</param>
        ///<returns>The index into the parent DataSet of nearest data point.</returns>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            CheckState();

            IList data = _dataSet.Data;
            if (data.Count == 0)
            {
                return -1;
            }

            IntervalDataRow prevRow = null;
            IntervalDataRow nextRow = null;

            int curX;

            if (_start == data.Count)
            {
                curX = TimeAxis.PhysicalNonLinEnd();
            }
            else
            {
                nextRow = (IntervalDataRow) data[_start];
                curX = TimeAxis.TransformTime(nextRow.Time, Period);
            }

            // Uses the same visible bounds as Paint so hits match the drawn boxes.
            int endIndex = (_end == _dataSet.Count  ? _end : _end + 1);

            for (int i = _start; i < endIndex; i++)
            {
                prevRow = nextRow;
                int lastX = curX;
                if (i + 1 == data.Count)
                {
                    curX = TimeAxis.PhysicalNonLinEnd();
                }
                else
                {
                    nextRow = (IntervalDataRow) data[i + 1];
                    curX = TimeAxis.TransformTime(nextRow.Time, Period);
                }
                // Rows with no close value are not drawn, so they can never be hit.
                if (prevRow[IntervalCol.Close] != null)
                {
                    int y2 = ValueAxis.TransformValue(prevRow.High);
                    int y1 = ValueAxis.TransformValue(prevRow.Low);
                    int top = Math.Min(y2, y1);
                    int bottom = Math.Max(y2, y1);
                    // The first box whose rectangle, widened by hitRadius on every side, holds the
                    // point wins, even when boxes next to it overlap that widened area.
                    if (testPoint.X >= lastX - hitRadius
                        && testPoint.X <= curX + hitRadius
                        && testPoint.Y >= top - hitRadius
                        && testPoint.Y <= bottom + hitRadius)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        ///<summary>
        ///<para>Computes cumulative offsets for non-linear gapping calculations.</para>
        ///</summary>
        ///<param name="dates">A non-null reference to an <see cref="IList">IList</see> to which the times of the non-linear data will be appended. 
        ///The times correspond to the non-linear data offsets parallelly appended to the offsets IList.</param>
        ///<param name="offsets">A non-null reference to an <see cref="IList">IList</see> to which the cumulative non-linear data offsets will be appended. 
        ///The offsets are parallel to the times appended to the dates IList.</param>
        ///<param name="stdTickWidth"></param>
        public override void BuildNonLinearOffsets(IList dates, IList offsets, ref double stdTickWidth)
        {
            CheckState();

            // Cumulative volume this far.
            double accDataPoints = 0;
            int nonZeroVolCount = 0;
            foreach (IntervalDataRow row in _intDataSet.Data)
            {
                accDataPoints += row.Volume;
                dates.Add(row.Time);
                offsets.Add(accDataPoints);
                if (row.Volume > 0.0d)
                {
                    ++nonZeroVolCount;
                }
            }

            // Standard tick width is the mean volume of bars that traded, e.g. 400 / 2 = 200; it
            // falls back to 1 when no bar has volume so it is never zero.
            stdTickWidth = (nonZeroVolCount == 0 ? 1.0d : accDataPoints/nonZeroVolCount);
        }

        ///<summary>
        ///<para>Returns the <see cref="NonLinGap">NonLinGap</see> of this IntervalStyle.</para>
        ///</summary>
        public override NonLinGap GapMode
        {
            // Right gapping puts the gap of each bar to its right, which matches boxes drawn from
            // a row's time to the next row's time.
            get { return NonLinGap.Right; }
        }
    }
}
