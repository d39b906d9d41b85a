/*
 * Draws vertical lines at fixed offsets from one placed date: each visible level's value,
 * truncated to an integer, is a number of TickType units past the start point. Only the start date
 * matters, so moves, nudges and handle drags act on the horizontal axis alone, and dragging any
 * handle shifts the whole set. HitTestIndex, the tooltip, both paint paths and HandleVirtualPos
 * all repeat the same start-plus-offset date arithmetic.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class TimeSeriesWidget : Widget, ISerializable, IPropertyLevels, IPropertyLabels,
        IPropertyMultiPane, IPropertyTickType
    {
        /// <summary>
        /// A horizontal-only point; its date is the origin that every level offset is added to.
        /// </summary>
        HorzVirtualPoint _start;

        LevelCollection _levels;
        bool _showLabels;
        FontInfo _font;
        bool _multiPane;
        /// <summary>
        /// The unit for level offsets, passed to every AddTicks call; a level of 5 means five of
        /// these units past the start.
        /// </summary>
        TimeDelta _tickType;

        public TimeSeriesWidget(string defTemplateName, LevelCollection defTemplate)
        {
            // Levels come from the Fixed category, so Level holds an absolute offset rather than a
            // percentage.
            _levels = LevelTemplates.GetDefaultTemplate(this, LevelCategory, defTemplateName, defTemplate);
        }

        #region Serialization

        protected TimeSeriesWidget(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(TimeSeriesWidget));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(TimeSeriesWidget));
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            TimeSeriesWidget w = (TimeSeriesWidget)base.Clone();
            // The clone is given the result of _levels.Clone() instead of keeping the original's
            // collection reference.
            w._levels = _levels.Clone();
            return w;
        }

        #endregion

        #region public properties

        public override string Name
        {
            get
            {
                return "Time Series";
            }
        }

        public LevelCollection LevelCollection
        {
            get { return _levels; }
            set { _levels = value; }
        }

        public string LevelName
        {
            get { return "Line"; }
        }

        public bool HasNonLevelItems
        {
            get { return false; }
        }

        public LevelCategory LevelCategory
        {
            get { return LevelCategory.Fixed; }
        }

        public TimeDelta TickType
        {
            get { return _tickType; }
            set { _tickType = value; }
        }

        public override int Handles
        {
            // One handle for the start plus one for every level, hidden ones included;
            // HandleVirtualPos maps handle k to level k-1.
            get { return 1 + _levels.Count; }
        }

        public VirtualPoint Start
        {
            get { return _start; }
        }

        public bool MultiPane
        {
            get { return _multiPane; }
            set { _multiPane = value; }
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
                if (value == null) throw new ArgumentNullException();

                _font = value;
            }
        }

        #endregion

        public override string ToolTip(System.Drawing.Point cursor)
        {
            int n = HitTestIndex(cursor, DefaultHitRadius, false);
            // HitTestIndex returns the hit level's offset rather than its index, so n is added
            // directly to the start date here.
            if (n != int.MinValue)
            {
                DateTime date = TimeAxis.AddTicks(_start.X, n, TickType);
                return string.Format("{0}\r\nOffset: {1} {2}%\r\nDate: {3}", Name, n, TickTypeString, date.ToString(TimeAxis.FormatString));
            }

            else return Name;
        }

        #region Position / move

        public override int PrePlaceRequired
        {
            get { return 1; }
        }

        public override VirtualPoint[] VirtualPoints
        {
            get
            {
                return new VirtualPoint[] { _start };
            }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // Only the first point is used.
            _start = new HorzVirtualPoint(points[0], "Start");

            return 0;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // Vertical deltas are ignored because the widget has no price coordinate.
            _start.NudgeLeftRight(deltaX, TimeAxis);
        }

        public override void SetAnchor()
        {
            _start.SetAnchor();
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            _start.MoveXFromAnchor(deltaX, TimeAxis);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            // The handle index is ignored, so dragging any level handle moves the start and, with
            // it, every line.
            MoveFromAnchor(deltaX, deltaY);
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            // Only handle 0 can be set directly, because level handles have no position of their
            // own.
            if (handle == 0)
            {
                _start.X = date;
            }
        }

        public override System.Windows.Forms.Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            DateTime vDate = _start.X;
            // A hidden level's handle reports the start date itself; the price is NaN because the
            // lines span the full pane height.
            if (handleIndex > 0)
            {
                bool visible = _levels[handleIndex - 1].Visible;
                if (visible)
                    vDate = TimeAxis.AddTicks(vDate, (int)_levels[handleIndex - 1].Level, TickType);
            }

            return new DatePrice(vDate, double.NaN);
        }

        #endregion

        #region HitTest

        public override bool HitTest(System.Drawing.Point testPoint, int hitRadius, bool selected)
        {
            return HitTestIndex(testPoint, hitRadius, selected) != int.MinValue;
        }

        /// <summary>
        /// Only horizontal distance is tested, inclusive of hitRadius, because each line spans the
        /// pane; levels are checked in collection order and the first match wins.
        /// </summary>
        public int HitTestIndex(System.Drawing.Point testPoint, int hitRadius, bool selected)
        {
            int lvlx;

            foreach (LevelItem item in _levels)
            {
                if (item.Visible)
                {
                    // Example: a level of 8.9 truncates to 8, so its line sits 8 TickType units
                    // after the start.
                    DateTime date = TimeAxis.AddTicks(_start.X, (int)item.Level, TickType);
                    lvlx = TimeAxis.TransformTime(date);
                    if (Math.Abs(testPoint.X - lvlx) <= hitRadius)
                        return (int)item.Level;
                }
            }

            return int.MinValue;
        }

        #endregion

        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using (Font font = di.CreateFont(Font))
            using (di.CreatePen(Pen))
            {
                _ = GetPosition(_start); //start

                string format = _levels.FormatString;

                _levels.UpdateColor(Pen.Color);

                foreach (LevelItem item in _levels)
                {
                    if (!item.Visible) continue;

                    using (Pen ip = di.CreatePen(item.Pen))
                    {
                        DateTime date = TimeAxis.AddTicks(_start.X, (int)item.Level, TickType);
                        int xLevel = TimeAxis.TransformTime(date);
                        // In multi-pane mode the lines are drawn by OnPaintMultiPane instead, and
                        // only the labels are still drawn here.
                        if (!_multiPane)
                            g.DrawLine(ip, xLevel, ValueAxis.PhysicalTop, xLevel, ValueAxis.PhysicalBottom);

                        if (_showLabels)
                            using (StringFormat sf = new StringFormat())
                            using (Brush b = new SolidBrush(ip.Color))
                            {
                                // Far line alignment puts the label's bottom edge on the axis
                                // bottom, with the text starting at the line's x; the text is the
                                // truncated offset.
                                sf.LineAlignment = StringAlignment.Far;
                                di.DrawString(((int)item.Level).ToString(), font, b, xLevel, ValueAxis.PhysicalBottom, sf, Pane.BackColor);
                            }
                    }
                }
            }

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        }

        #region IPropertyMultiPane Members

        /// <summary>
        /// Places lines exactly as OnPaint does, but draws them through DrawMultiPaneVertLine and
        /// without labels.
        /// </summary>
        public void OnPaintMultiPane(DrawInfo di)
        {
            using (di.CreatePen(Pen))
            {
                _ = GetPosition(_start); //start

                _levels.UpdateColor(Pen.Color);

                foreach (LevelItem item in _levels)
                {
                    if (!item.Visible) continue;

                    using (Pen ip = di.CreatePen(item.Pen))
                    {
                        DateTime date = TimeAxis.AddTicks(_start.X, (int)item.Level, TickType);
                        int xLevel = TimeAxis.TransformTime(date);
                        DrawMultiPaneVertLine(di, xLevel, ip);
                    }
                }
            }
        }

        #endregion

        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                case Setting.Selectable:
                    return false;

                case Setting.IsEditable:
                    return false;

                case Setting.LevelCollection:
                    // Factory default levels use AbsFibLevels, and new widgets start neither
                    // selectable nor editable.
                    return new LevelCollection(LevelCollection.AbsFibLevels, false);

                default:
                    return base.GetFactoryDefaultSetting(setting);
            }
        }

        public override System.Drawing.Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
        {
            // A single start point, placed at the mouse.
            return new System.Drawing.Point[] { mouse };
        }
    }
}
