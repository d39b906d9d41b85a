/*
 * Draws horizontal price levels between two chart points, each level's price being a percentage
 * blend of the two points' prices, with optional labels and optional extension to the pane edges.
 * ToolTip, HitTestIndex and OnPaint each reorder the two points by X, so the earlier point carries
 * the 100% price and the later point the 0% price. HitTestIndex maps a cursor to a level index, to
 * int.MaxValue for the connecting line of a selected widget, or to -1, and both HitTest and
 * ToolTip are built on it. The _name value picks the factory level set and the defaults registry
 * key, so this one class serves several named retracements.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// A widget drawing a retracement
    /// </summary>
    [Serializable]
    public class PriceRetracementWidget: BasicLineWidget, ISerializable,  
        IPropertyExtendForward, IPropertyExtendBackward, IPropertyLabels, IPropertyLevels
    {
        #region member fields
        /// <summary>
        /// Percent levels; each visible item gives one line, and its position in the collection is
        /// the index HitTestIndex returns.
        /// </summary>
        private LevelCollection _levels;
        private bool _extendStart;
        private bool _extendEnd;
        private bool _showLabels;
        private FontInfo _font;
        /// <summary>
        /// Passed as-is to Geometry.LabelPosition; the factory default is "left".
        /// </summary>
        private string _retracementLabelAlignment;
        /// <summary>
        /// Read by GetFactoryDefaultSetting and DefaultsRegKey, so it selects both the default
        /// levels and the key the defaults are stored under.
        /// </summary>
        private string _name = "Price Retracement";
        #endregion

        public PriceRetracementWidget(string name, string defTemplateName, LevelCollection defTemplate)
        {
            // Assigned first because GetFactoryDefaultSetting and DefaultsRegKey, both used below,
            // read _name.
            _name = name;

            _levels = LevelTemplates.GetDefaultTemplate(
                this, LevelCategory, defTemplateName, defTemplate);

            // Looks up the stored alignment under this widget's own key, falling back to the
            // factory value for the same setting.
            _retracementLabelAlignment = (string)
                Defaults.GetDefault(
                    WidgetRegistryPath, DefaultsRegKey,
                    BelbeNix.BullCharts.Common.Setting.RetracementLabelAlignment,
                    typeof(string), GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting.RetracementLabelAlignment));

            LoadDefaults();
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected PriceRetracementWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base state is restored by the base constructor before this type's fields are
            // filled in.
            Serialization.DeSerialize(this, info, context, typeof(PriceRetracementWidget));
        }

        /// <summary>
        /// Serialization support
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, matching the order in which the serialization
            // constructor reads it back.
            base.GetObjectData(info, context);

            Serialization.Serialize(this, info, context, typeof(PriceRetracementWidget));
        }

        /// <summary>
        /// Widget cloning
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            PriceRetracementWidget clone = (PriceRetracementWidget) base.Clone();
            // Gives the clone its own level collection, so editing the clone's levels leaves this
            // widget's levels unchanged.
            clone._levels = _levels.Clone();
            return clone;
        }

        #region overrides
        /// <summary>
        /// name of the widget
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// whether to extend start to the left
        /// </summary>
        public bool ExtendForward
        {
            // Backed by _extendEnd, which OnPaint uses to run each level line on to
            // TimeAxis.PhysicalRight.
            get { return _extendEnd; }
            set { _extendEnd = value; }
        }

        /// <summary>
        /// whether to extend end to the right
        /// </summary>
        public bool ExtendBackward
        {
            // Backed by _extendStart, which OnPaint uses to start each level line at
            // TimeAxis.PhysicalLeft.
            get { return _extendStart; }
            set { _extendStart = value; }
        }

        /// <summary>
        /// whether showing labels
        /// </summary>
        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; }
        }

        /// <summary>
        /// retracement label alignment
        /// </summary>
        public string RetracementLabelAlignment
        {
            get { return _retracementLabelAlignment; }
            set { _retracementLabelAlignment = value; }
        }

        /// <summary>
        /// font
        /// </summary>
        public FontInfo Font
        {
            get { return _font; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _font = value;
            }
        }

        /// <summary>
        /// level collection
        /// </summary>
        public LevelCollection LevelCollection
        {
            get { return _levels; }
            set { _levels = value; }
        }

        /// <summary>
        /// level name
        /// </summary>
        public string LevelName
        {
            get { return "Retracement"; }
        }

        /// <summary>
        /// whether the level widget has non-level items
        /// </summary>
        public bool HasNonLevelItems
        {
            // False because every item this widget draws is a level line.
            get { return false; }
        }

        /// <summary>
        /// level category
        /// </summary>
        public LevelCategory LevelCategory
        {
            get { return LevelCategory.Percent; }
        }

        /// <summary>
        /// The tooltip text
        /// </summary>
        /// <param name="cursor">cursor position</param>
        /// <returns>tooltip text</returns>
        public override string ToolTip(Point cursor)
        {
            // int.MaxValue and -1 both fail the range test below, so only a level hit produces the
            // detailed tooltip.
            int index = HitTestIndex(cursor, DefaultHitRadius, false);
            if (index >= 0 && index < _levels.Count)
            {
                VirtualPoint start = _start;
                VirtualPoint end = _end;
                // Swaps the points so that start is the earlier one in time, matching HitTestIndex
                // and OnPaint.
                if (end.X < start.X)
                {
                    VirtualPoint tmp = end;
                    end = start;
                    start = tmp;
                }
                double level = _levels[index].Level;
                // For example, start.Y 100, end.Y 200 and level 38.2 give 100*0.382 + 200*0.618 =
                // 161.8; a level of 0 gives the later point's price.
                double price = start.Y * (level / 100) + end.Y * (1 - level / 100);
                return string.Format("{0}\r\nLevel: {1:N1}%\r\nPrice: {2}",
                    Name, level, price.ToString(ValueAxis.FormatString));
            }
            
            return Name;
        }

        /// <summary>
        /// hit if test point lies close to widget line
        /// </summary>
        /// <param name="testPoint">test point</param>
        /// <param name="hitRadius">test pixel radius</param>
        /// <param name="selected">expand radius for selected widgets</param>
        /// <returns>hit</returns>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Any result other than -1 counts as a hit, including int.MaxValue for the connecting
            // line.
            return HitTestIndex(testPoint, hitRadius, selected) != -1;
        }

        public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            VirtualPoint start = _start;
            VirtualPoint end = _end;
            if (end.X < start.X)
            {
                VirtualPoint tmp = end;
                end = start;
                start = tmp;
            }
            Point sp = GetPosition(start);
            Point ep = GetPosition(end);

            // Points more than hitRadius left of the earlier point miss at once. There is no
            // right-hand bound, so further right a level matches on Y alone.
            if (testPoint.X < sp.X - hitRadius)
            {
                return - 1;
            }

            // The index advances for hidden levels too, so it always matches the item's position
            // in _levels.
            int index = 0;
            foreach (LevelItem level in _levels)
            {
                if (level.Visible)
                {
                    double levelVal = level.Level;
                    double yVal = start.Y * (levelVal / 100) + end.Y * (1 - levelVal / 100);
                    int     yPt = ValueAxis.TransformValue(yVal);

                    // Only a vertical band of plus or minus hitRadius pixels around the level's
                    // screen Y is tested.
                    if (testPoint.Y >= yPt - hitRadius && testPoint.Y <= yPt + hitRadius)
                    {
                        return index;
                    }
                }
                ++index;
            }

            // The diagonal between the points is hittable only while the widget is selected.
            if (selected && Geometry.PointNearLine(sp, ep, testPoint, hitRadius, false, false))
            {
                return int.MaxValue;
            }

            return -1;
        }

        /// <summary>
        /// Paint methods
        /// </summary>
        /// <param name="di"></param>
        public override void PaintHandles(DrawInfo di)
        {
            Graphics g = di.Graphics;
            // Antialiasing is switched on only for the diagonal and is reset before
            // base.PaintHandles draws the handles.
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The unordered points are used here, since the ordering does not change a straight
            // line between them.
            Point start = GetPosition(_start);
            Point end = GetPosition(_end);
            using (Pen pen = di.CreateHandlePen())
            {
                g.DrawLine(pen, start, end);
            }

            g.SmoothingMode = SmoothingMode.None;

            base.PaintHandles(di);
        }

        /// <summary>
        /// do drawing - must be overrided by child classes
        /// </summary>
        /// <param name="di">drawing info</param>
        protected override void OnPaint(DrawInfo di)
        {
            // Get a graphics object
            Graphics g = di.Graphics;

            using (Font font = di.CreateFont(Font))
            {
                VirtualPoint start = _start;
                VirtualPoint end = _end;
                if (end.X < start.X)
                {
                    VirtualPoint tmp = end;
                    end = start;
                    start = tmp;
                }

                Point startPos = GetPosition(start);
                Point endPos = GetPosition(end);

                // x coords of drawing limits
                int xStart = TimeAxis.PhysicalLeft;
                int xEnd = TimeAxis.PhysicalRight;

                StringFormat format = new StringFormat();

                string alignment = this.RetracementLabelAlignment;
                // One X position, computed from the two point positions, the extend flags and the
                // alignment, is shared by every label.
                int lblPos = Geometry.LabelPosition(format, startPos.X, endPos.X, 
                    _extendStart, _extendEnd, alignment);
                // Builds a composite format; with value format N2 and level format N1 it becomes
                // "{0:N2} [{1:N1}%]" and prints as "161.80 [38.2%]".
                string tmplabel = "{0:" + ValueAxis.FormatString + "} [{1:" + _levels.FormatString + "}%]";

                // Applies the widget's Pen colour to the collection before any level pen is
                // created inside the loop.
                _levels.UpdateColor(Pen.Color);
                foreach (LevelItem level in _levels)
                {
                    if (level.Visible)
                    {
                        using (Pen pen = di.CreatePen(level.Pen))
                        {
                            // Calc Level
                            double levelVal = level.Level;
                            // This is the same blend as ToolTip and HitTestIndex, so drawn lines,
                            // hit bands and tooltip prices agree.
                            double yVal = start.Y * (levelVal / 100) + end.Y * (1 - levelVal / 100);
                            int yPt = ValueAxis.TransformValue(yVal);

                            // Draw line
                            g.DrawLine(pen, _extendStart ? xStart : startPos.X, yPt, _extendEnd ? xEnd : endPos.X, yPt);

                            if (_showLabels)
                            {
                                // Argument 0 is the price and argument 1 is the percent, matching
                                // the placeholders in tmplabel.
                                string label = string.Format(tmplabel, yVal, levelVal);
                                using (Brush brush = new SolidBrush(pen.Color))
                                {
                                    di.DrawString(label, font, brush, lblPos, yPt, format, Pane.BackColor);
                                }
                            }
                        }
                    }
                }
        }
        }

        /// <summary>
        /// factory widget settings
        /// required for the LoadDefaults method
        /// </summary>
        /// <param name="setting">Identifier for the setting</param>
        /// <returns>Default Setting value</returns>
        public override object GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting setting)
        {
            switch (setting)
            {
                case BelbeNix.BullCharts.Common.Setting.InitFramePositionSetting:
                    // Returns true for this setting here.
                    return true;
                case BelbeNix.BullCharts.Common.Setting.RetracementLabelAlignment:
                    return "left";
                case BelbeNix.BullCharts.Common.Setting.ShowLabels:
                    return true;
                case BelbeNix.BullCharts.Common.Setting.LevelCollection:
                    // Only these three exact names have a preset level set; any other name falls
                    // through to an empty collection.
                    if (_name == "Fibonacci Retracement")
                    {
                        return new LevelCollection(LevelCollection.FibLevels, true);
                    }
                    else if (_name == "Gann Retracement")
                    {
                        // Unlike the other two presets, the Gann set is built with false as its
                        // second argument.
                        return new LevelCollection(LevelCollection.GannLevels, false);
                    }
                    else if (_name == "Price Retracement")
                    {
                        return new LevelCollection(LevelCollection.QuadLevels, true);
                    }
                    return new LevelCollection();
                default:
                    return base.GetFactoryDefaultSetting(setting);
            }
        }

        public override string DefaultsRegKey
        {
            // Drops the spaces, so "Fibonacci Retracement" is stored under "FibonacciRetracement"
            // and each named variant keeps separate defaults.
            get { return _name.Replace(" ", ""); }
        }
        #endregion
    }
}
