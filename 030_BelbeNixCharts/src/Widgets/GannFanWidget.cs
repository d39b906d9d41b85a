/*
 * Draws a Gann fan: several rays from the start point, with slopes scaled from the start-to-end
 * line by each visible level in a level collection. The start, end, rise and run handling comes
 * from the base Gann line. HitTestIndex and OnPaint repeat the same per-level geometry, so a
 * change to one must be made in the other, or hit tests will no longer match what is drawn.
 * Labels, the extend-forward flag, the font and the levels are stored fields. Deserialization
 * rebuilds any missing levels, and Clone gives the copy its own collection.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.BullScript;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Adds a Gann Fan to the display
    /// </summary>
    [Serializable]
    public class GannFanWidget : GannLineWidget, ISerializable, IDeserializationCallback, IPropertyLabels, IPropertyLevels, IPropertyExtendForward
    {		
		#region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Widget"/> class.
        /// </summary>
		public GannFanWidget() : base()
		{
            // New fans start from the "Gann" template for the Ratio category, with the built-in
            // Gann ratio levels passed in as the fallback collection.
            _levels = LevelTemplates.GetDefaultTemplate(this, this.LevelCategory, "Gann",
                    new LevelCollection(LevelCollection.RatioGannLevels, false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class from a serialized stream.
		/// </summary>
        protected GannFanWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            // The field is set before DeSerialize runs, so the value stays true unless that call
            // assigns it.
            _extendForward = true;
            Serialization.DeSerialize(this, info, context, typeof(GannFanWidget));
		}
 
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base fields are written first and this class's fields second, the same order the
			// deserializing constructor reads them in.
			base.GetObjectData (info, context);
            Serialization.Serialize(this, info, context, typeof(GannFanWidget));
		}


        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Streams without levels leave _levels null; the base call has already rebuilt _end,
            // so Pen and the axes are usable here.
            if (_levels == null)
            {
                // for backwards compatibility to when fan line did not have user defined levels
                _levels = LevelTemplates.GetDefaultTemplate(this, this.LevelCategory, "Gann",
                        new LevelCollection(LevelCollection.RatioGannLevels, false));
                // Each rebuilt level gets its own clone of the widget pen, so restyling one level
                // does not change another level or the widget.
                foreach (LevelItem item in _levels)
                    item.Pen = Pen.Clone();
            }
        }

        public override object Clone()
        {
            GannFanWidget g = (GannFanWidget)base.Clone();
            // The copy's levels are replaced with _levels.Clone() instead of whatever base.Clone
            // left in the field.
            g._levels = this._levels.Clone();
            return g;
        }
		#endregion

        #region IRenderable

        public override string Name { get { return "Gann Fan"; } }
		
		public override string ToolTip(Point cursor)
		{
            double m = HitTestIndex(cursor, DefaultHitRadius, false);
            if (m == 0.0) 
                return base.ToolTip(cursor);

            // HitTestIndex returns a level of 1 or more as positive and the reciprocal of a
            // smaller level as negative. A level of 2 gives m = 2 and "1x2"; a level of 0.5 gives
            // m = -2 and "2x1"; a level of 1 gives "1x1".
            string slope = string.Format(m > 1.0 ? "1x{0}" : "{0}x1", Math.Abs(m));
            return base.ToolTip(cursor) + "\r\nFan Line: " + slope;
		}

        #endregion

        #region IPropertyLabels

        private bool _showLabels = false;
        public bool ShowLabels { get { return _showLabels; } set { _showLabels = value; } }
        #endregion

        #region IPropertyExtendForward

        private bool _extendForward = false;
        public bool ExtendForward { get { return _extendForward; } set { _extendForward = value; } }
        #endregion

        #region IPropertyLevels

        /// <summary>
        /// Only the label drawing in OnPaint reads this font; the setter throws on null so
        /// CreateFont always gets a value.
        /// </summary>
        private FontInfo _font;
        /// <summary>
        /// Gets/Sets the font used to display the level labels
        /// </summary>
        public FontInfo Font { get { return _font; } set { if (value == null) throw new ArgumentNullException(); _font = value; } }

        private LevelCollection _levels;
        /// <summary>
        /// Gets/Sets the collection of Levels in the fan
        /// </summary>
        public LevelCollection LevelCollection { get { return _levels; } set { _levels = value; } }

        public string LevelName { get { return "Fan Line"; } }

        public bool HasNonLevelItems { get { return false; } }

        public LevelCategory LevelCategory { get { return LevelCategory.Ratio; } }
        #endregion

        #region GannLine

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Any nonzero slope index counts as a hit, and a zero index counts as a miss.
            return HitTestIndex(testPoint, hitRadius, selected) != 0.0;
        }
        /// <summary>
        /// Returns 0.0 (if HitTest fails), or the slope index if a line was matched
        /// </summary>
        public double HitTestIndex(Point testPoint, int hitRadius, bool selected)
        {
            // _end is rebuilt from the current rise and run before converting to pixels, so a
            // stale end point cannot shift the fan.
            UpdateEndPoint();
            Point start = GetPosition(_start);
            Point end = GetPosition(_end);

            Point origin = start;
            Point extended = end;

            double dist = Geometry.Distance(start, end);
            // riseI holds the horizontal pixel span and runI the vertical span of the start-to-end
            // line.
            int riseI = end.X - start.X;
            int runI = end.Y - start.Y;
            Rectangle chartRect = Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom);
            // Levels are tested in collection order, and the first line within hitRadius decides
            // the result.
            foreach (LevelItem item in _levels)
            {
                double d = (double)item.Level;
                if (!item.Visible || d <= 0)
                    continue;

                // A level d of 1 or more keeps end.X and divides the vertical span by d. For start
                // (100,200), end (200,100) and d = 2, the point is (200,150).
                if (d >= 1.0)
                {
                    extended = new Point(end.X, (int)(start.Y + runI / d));
                    if (!ExtendForward)
                        extended = ExtendPoint(dist, start, extended);

                    // Passing ExtendForward as the last flag lets the test run past the end point
                    // only when the line is drawn to the chart edge.
                    if (Geometry.PointNearLine(origin, extended, testPoint, hitRadius, false, ExtendForward))
                        return d;
                }
                else
                {
                    // For a level below 1, the reciprocal divides the horizontal span instead.
                    // With the same points and level 0.5, d becomes 2 and the point is (150,100).
                    d = 1.0 / d;
                    extended = new Point((int)(start.X + riseI / d), end.Y);
                    if (!ExtendForward)
                        extended = ExtendPoint(dist, start, extended);

                    if (Geometry.PointNearLine(origin, extended, testPoint, hitRadius, false, ExtendForward))
                        return -d;
                }
            }
            return 0.0;
        }

        protected override void OnPaint(DrawInfo di)
        {
            UpdateEndPoint();

			Graphics g = di.Graphics;
            Point start = GetPosition(_start);
            Point end = GetPosition(_end);

            Point origin = start;
            Point extended = end;

            double dist = Geometry.Distance(start, end);
            int riseI = end.X - start.X;
            int runI = end.Y - start.Y;
            Rectangle chartRect = Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom);

            // The level colours are updated from the widget pen before the loop reads each item's
            // pen.
            _levels.UpdateColor(Pen.Color);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (LevelItem item in _levels)
            {
                double d = (double)item.Level;
                if (!item.Visible || d <= 0)
                    continue;

                // Each level draws with a pen made from its own LevelItem pen, and the pen is
                // disposed after that level.
                using (Pen pen = di.CreatePen(item.Pen))
                {
                    if (d >= 1.0)
                    {
                        extended = new Point(end.X, (int)(start.Y + runI / d));
                        // With extend-forward, the ray runs from start through the level point to
                        // the chart rectangle's edge. Otherwise it has the length of the base
                        // line.
                        if (ExtendForward)
                            extended = Geometry.ExtendRayToBoundary(start, extended, chartRect);
                        else
                            extended = ExtendPoint(dist, start, extended);

                        g.DrawLine(pen, origin, extended);
                        continue;
                    }
                    d = 1.0 / d;
                    extended = new Point((int)(start.X + riseI / d), end.Y);
                    if (ExtendForward)
                        extended = Geometry.ExtendRayToBoundary(start, extended, chartRect);
                    else
                        extended = ExtendPoint(dist, start, extended);

                    g.DrawLine(pen, origin, extended);
                }
            }
            g.SmoothingMode = SmoothingMode.None;
            if (ShowLabels)
            {
                using (Font font = di.CreateFont(Font))
                {
                    using (StringFormat format = new StringFormat())
                    {
                        using (SolidBrush brush = new SolidBrush(Color.Black))
                        {
                            format.Alignment = StringAlignment.Center;
                            format.LineAlignment = StringAlignment.Center;
                            foreach (LevelItem item in _levels)
                            {
                                // Casting to int drops fractions, so levels below 1 are skipped
                                // here. A level of 2.5 is labelled as 2.
                                int i = (int)item.Level;
                                if (!item.Visible || i <= 0)
                                    continue;

                                brush.Color = item.Pen.Color;
                                // Each whole level i labels both its own line ("1xi") and the
                                // mirrored line ("ix1"), using integer division of the pixel
                                // spans. For level 2, the labels sit past (end.X, start.Y +
                                // runI/2) and (start.X + riseI/2, end.Y).
                                extended = new Point(end.X, start.Y + runI / i);
                                DrawLabel(di, dist, start, extended, font, brush, format, "1x" + i);
                                extended = new Point(start.X + riseI / i, end.Y);
                                DrawLabel(di, dist, start, extended, font, brush, format, i + "x1");
                            }
                            // The base start-to-end line always gets a "1x1" label, whatever
                            // levels are visible.
                            DrawLabel(di, dist, start, end, font, brush, format, "1x1");
                        }
                    }
                }
            }
        }

        private void DrawLabel(DrawInfo di, double len, Point start, Point end, Font font, Brush brush, StringFormat format, string label)
        {
            // Labels go 20% past the line length when extended, or 20 pixels past otherwise. A
            // 100-pixel line puts both at 120; a 200-pixel line puts them at 240 and 220.
            double dist = ExtendForward ? len * 1.2 : len + 20;
            Point pt = ExtendPoint(dist, start, end);
            di.DrawString(label, font, brush, pt, format, Pane.BackColor);
        }



        /// <summary>
        /// Returns the point at distance reqDist from start in the direction of end, by linear
        /// interpolation with ratio reqDist/dist. For start (0,0), end (30,40) and reqDist 100, the
        /// ratio is 2 and the result is (60,80). A zero-length line returns start.
        /// </summary>
        private Point ExtendPoint(double reqDist, Point start, Point end)
        {
            double dist = Geometry.Distance(start, end);
            if (dist == 0)
                return start;

            float ratio = (float)(reqDist / dist);
            float ratio2 = 1f - ratio;
            return new Point((int)(start.X * ratio2 + end.X * ratio), (int)(start.Y * ratio2 + end.Y * ratio));
        }
        #endregion

        #region Defaults

        public override object GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting setting)
        {
            switch (setting)
            {
                // Fan-specific factory defaults; any other setting falls through to the Gann line
                // defaults.
                case BullCharts.Common.Setting.gann_fan_extend : return true;
                case BullCharts.Common.Setting.gann_fan_show_labels : return false;
                case BullCharts.Common.Setting.gann_fan_levels : return new LevelCollection(LevelCollection.RatioGannLevels, false);
            }
            return base.GetFactoryDefaultSetting(setting);
        }
        #endregion

        

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse) // runs when converting from xml to widget
        {
            // A pasted fan needs one placement point, in line with the base PrePlaceRequired of 1.
            return new Point[] { mouse };
        }
    }
}
