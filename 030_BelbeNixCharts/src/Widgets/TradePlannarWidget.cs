/*
 * Holds four horizontal price levels named Entry, Target, Stop Loss and Break Even, and draws each
 * across the full width of the time axis with its name at the right edge. One array holds the
 * levels and serves as the virtual points, tooltip content, hit-test targets and value-axis tags.
 * Each of these therefore follows the array order set by the four-value constructor.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    #region Trade Plannar Widget

    [SerializableAttribute]
    public class TradePlannarWidget : Widget, ISerializable
    {
        /// <summary>
        /// Each entry pairs a Y value with its display name; the array order fixes the order of
        /// tooltip rows and axis tags.
        /// </summary>
        private VertVirtualPoint[] _lines;

        public TradePlannarWidget()
        {
        }

        public TradePlannarWidget(double entryYVlaue, double targetYValue, double stopLossYValue, double breakEvenYValue)
            : this()
        {
            // Argument order maps directly to Entry, Target, Stop Loss and Break Even.
            _lines = new VertVirtualPoint[]
                     {
                         new VertVirtualPoint(entryYVlaue, "Entry"),
                         new VertVirtualPoint(targetYValue, "Target"),
                         new VertVirtualPoint(stopLossYValue, "Stop Loss"),
                         new VertVirtualPoint(breakEvenYValue, "Break Even")
                     };
        }

        #region Serialization

        protected TradePlannarWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(TradePlannarWidget));
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(TradePlannarWidget));
        }

        #endregion // Serialization
        #region Widget Motion

        /// <summary>
        /// Each line records its own anchor, so a later drag can be measured from it.
        /// </summary>
        public override void SetAnchor()
        {
            for (int i = 0; i < _lines.Length; i++)
            {
                _lines[i].SetAnchor();
            }
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            throw new NotImplementedException();
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            throw new NotImplementedException();
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.Cross;
        }

        public override Cursor MoveCursor()
        {
            return Cursors.Cross;
        }

        #endregion // Widget Motion
        #region Widget Attributes

        public override VirtualPoint[] VirtualPoints
        {
            get
            {
                // Returns the stored array itself, so callers see and can change the live levels.
                return _lines;
            }
        }

        public override int Handles
        {
            get { return 4; }
        }

        public override int PrePlaceRequired
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public override string Name
        {
            get { return "Trade Planner"; }
        }

        /// <summary>
        /// Lists each level on its own row, formatted with the value axis format; with four lines
        /// the tooltip has five rows including the title.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
            StringBuilder txt = new StringBuilder(this.Name);
            for (int i = 0; i < _lines.Length; i++)
            {
                txt.Append(string.Format("\r\n{0}: {1}", _lines[i].Name, _lines[i].Y.ToString(this.ValueAxis.FormatString)));
            }
            return txt.ToString();
        }

        public override bool CanSnapToData
        {
            get { return false; }
        }

        #endregion // Widget Attributes
        #region Paint

        /// <summary>
        /// Only vertical distance is tested, so a point anywhere across the chart width hits when
        /// it is within hitRadius of any level; every line is checked before returning.
        /// </summary>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            bool retVal = false;

            for (int i = 0; i < _lines.Length; i++)
            {
                int yPixel = this.ValueAxis.TransformValue(_lines[i].Y);
                retVal |= Math.Abs(testPoint.Y - yPixel) <= hitRadius;
            }
            return retVal;
        }

        public override void PaintHandles(DrawInfo di)
        {
            base.PaintHandles(di);

            for (int i = 0; i < _lines.Length; i++)
            {
                // Marks every level on the value axis in the widget colour, on top of the base
                // handles.
                this.ValueAxis.DrawTag(di, _lines[i].Y, Color);
            }
        }

        protected override void OnPaint(DrawInfo di)
        {
            // Any exception while painting is caught and discarded, leaving whatever was drawn
            // before it.
            try
            {
                Graphics dc = di.Graphics;

                using (Pen p = di.CreatePen(this.Pen))
                using (Font f = di.CreateFont(new FontInfo("Tahoma", 6.0f, System.Drawing.FontStyle.Italic)))
                using (Brush b = di.CreateBrush(this.Pen.Color))
                {
                    for (int i = 0; i < _lines.Length; i++)
                    {
                        // Each level becomes a pixel row drawn from the axis's physical left to
                        // right, regardless of any time position.
                        int yPixel = this.ValueAxis.TransformValue(_lines[i].Y);

                        // Paint line
                        dc.DrawLine(p, this.TimeAxis.PhysicalLeft, yPixel, this.TimeAxis.PhysicalRight, yPixel);
                        // Paint name. Leave in here as an overview - right justify
                        SizeF size = dc.MeasureString(_lines[i].Name, f);
                        // The name is right-aligned to the clip rectangle using its measured width
                        // in the 6-point italic font, with its top at the line row so the text
                        // sits just below the line.
                        dc.DrawString(_lines[i].Name, f, b, this.ClipRect.Right - size.Width + 1, (float)yPixel);
                    }
                }
            }
            catch { }
        }

        #endregion // Paint
    }

    #endregion // Trade Plannar Widget
}
