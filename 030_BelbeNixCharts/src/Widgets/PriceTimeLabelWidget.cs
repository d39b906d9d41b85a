using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;
using System.Linq;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// A widget supporting a text label on the price chart
    /// </summary>
    [Serializable]
    public class PriceTimeLabelWidget: Widget, ISerializable,
        IPropertyTextBox
    {
        #region member fields
        protected VirtualPoint _anchor;
        protected VirtualPoint _text;
        protected FontInfo _font;
        private Color _borderColor;
        private Color _backgroundColor;
        private bool _showBorder;
        private bool _showBackground;
        /// <summary>
        /// _size is not persisted. It stays empty until the first paint measures the text, so
        /// handle placement, hit testing and BoxAnchor all work on a zero size until then.
        /// </summary>
        [NonSerialized] private SizeF _size = Size.Empty;
        #endregion

        public PriceTimeLabelWidget()
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected PriceTimeLabelWidget(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(PriceTimeLabelWidget));
        }

        /// <summary>
        /// Serialization support
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            Serialization.Serialize(this, info, context, typeof(PriceTimeLabelWidget));
        }

        /// <summary>
        /// Widget cloning
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            PriceTimeLabelWidget clone = (PriceTimeLabelWidget) base.Clone();
            // The font is given to the clone as the same reference, not a copy.
            clone._font = _font;
            return clone;
        }

        #region overrides

        public override string Name
        {
            get { return "Price Time Label"; }
        }

        /// <summary>
        /// number of draggable 'handles' the widget has
        /// </summary>
        public override int Handles
        {
            // Handles 0 to 3 are the corners of the text box and handle 4 is the anchor point.
            get { return 5; }
        }

        // Font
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
        /// whether border required
        /// </summary>
        public bool ShowBorder
        {
            get { return _showBorder; }
            set { _showBorder = value; }
        }

        /// <summary>
        /// whether background required
        /// </summary>
        public bool ShowBackground
        {
            get { return _showBackground; }
            set { _showBackground = value; }
        }

        /// <summary>
        /// border color
        /// </summary>
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// background color
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }


        /// <summary>
        /// label text
        /// </summary>
        public virtual string LabelText
        {
            get
            {
                return string.Format(
                    "Price: {0}\r\nTime: {1}", 
                    _anchor.Y.ToString(ValueAxis.FormatString), _anchor.X.ToString(TimeAxis.FormatString));
            }
        }

        /// <summary>
        /// The number of virtual points this widget needs to be placed on a pane
        /// </summary>
        public override int PrePlaceRequired
        {
            get { return 1; }
        }

        /// <summary>
        /// ordered collection of all the widget's virtual points
        /// </summary>
        public override VirtualPoint[] VirtualPoints
        {
            // The order must match PlaceOnPane and the copy-paste points: anchor first, then text.
            get { return new VirtualPoint[] { _anchor, _text }; }
        }

        /// <summary>
        /// Place widget on a pane
        /// </summary>
        /// <param name="points">Collection of points showing where the
        /// mouse was clicked - same as returned by VirtualPoints (when widget placed)</param>
        /// <returns>points still required to place the widget</returns>
        public override int PlaceOnPane(VirtualPoint[] points)
        {
            if (points.Length == 2)
            {
                _anchor = new VirtualPoint(points[0], "Point");
                _text = new VirtualPoint(points[1], "Text");
            }
            else
            {
                _anchor = new VirtualPoint(points[0], "Point");
                // With a single point the text box starts at the anchor position.
                _text = new VirtualPoint(points[0], "Text");
            }

            // Zero means no further points are needed, so one click places the widget.
            return 0;
        }

        /// <summary>
        /// move widget
        /// </summary>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void NudgeWidget(int deltaX, int deltaY)
        {
            _anchor.NudgeLeftRight(deltaX, TimeAxis);
            _anchor.NudgeUpDown(deltaY, ValueAxis);
            _text.NudgeLeftRight(deltaX, TimeAxis);
            _text.NudgeUpDown(deltaY, ValueAxis);
        }

        /// <summary>
        /// Store our anchor points in preparation for
        /// moving widget from its anchor position
        /// </summary>
        public override void SetAnchor()
        {
            _anchor.SetAnchor();
            _text.SetAnchor();
        }

        /// <summary>
        /// Move widget from our anchor points.
        /// We can move in X or Y direction or both
        /// </summary>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            _anchor.MoveXFromAnchor(deltaX, TimeAxis);
            _anchor.MoveYFromAnchor(deltaY, ValueAxis);
            _text.MoveXFromAnchor(deltaX, TimeAxis);
            _text.MoveYFromAnchor(deltaY, ValueAxis);
        }

        /// <summary>
        /// move selected handle
        /// </summary>
        /// <param name="handleIndex">handle index</param>
        /// <param name="deltaX">X delta</param>
        /// <param name="deltaY">Y delta</param>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            if (handleIndex == 4)
            {
                _anchor.MoveXFromAnchor(deltaX, TimeAxis);
                _anchor.MoveYFromAnchor(deltaY, ValueAxis);
            }
            else
            {
                // Any handle other than 4 drags the whole text box; the corners do not resize it.
                _text.MoveXFromAnchor(deltaX, TimeAxis);
                _text.MoveYFromAnchor(deltaY, ValueAxis);
            }
        }

        /// <summary>
        /// move handle to position
        /// </summary>
        /// <param name="handle">handle index</param>
        /// <param name="date">x-axis position</param>
        /// <param name="value">y-axis position</param>
        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            // Every handle index sets the anchor point here, corners included.
            _anchor.X = date;
            _anchor.Y = value;
        }

        /// <summary>
        /// get physical pixel position for a handle
        /// </summary>
        /// <param name="handleIndex">handle index</param>
        /// <returns>position</returns>
        public override Point HandlePosition(int handleIndex)
        {
            if (handleIndex == 4)
            {
                return GetPosition(_anchor);
            }

            Point pos = GetPosition(_text);
            if (_size != SizeF.Empty)
            {
                // Corner layout: 0 is top-left, 1 bottom-left, 2 top-right and 3 bottom-right.
                // Handles above 1 are moved right by the width, and odd handles are moved down by
                // the height.
                if (handleIndex > 1)
                {
                    pos.X += (int) _size.Width;
                }
                if (handleIndex % 2 == 1)
                {
                    pos.Y += (int) _size.Height;
                }
            }
            return pos;
        }

        /// <summary>
        /// horizontal virtual position
        /// </summary>
        /// <param name="handleIndex">handle index</param>
        /// <returns>position</returns>
        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            return _anchor.DatePrice;
        }

        /// <summary>
        /// return cursor for the given handle
        /// </summary>
        /// <param name="handle">handle index</param>
        /// <returns>Cursors.SizeAll</returns>
        public override Cursor HandleCursor(int handle)
        {
            if (handle == 4)
            {
                return Cursors.SizeAll;
            }
            if (handle == 0 || handle == 3)
            {
                return Cursors.SizeNWSE;
            }

            return Cursors.SizeNESW;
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
            Point pos = GetPosition(_anchor);
            Point tp = GetPosition(_text);
            // The box uses the size measured at the last paint, so before any paint only the
            // connector line can be hit.
            Rectangle rect = new Rectangle(tp, new Size((int) _size.Width, (int) _size.Height));

            if (rect.Contains(testPoint))
            {
                return true;
            }
            return Geometry.PointNearLine(pos, BoxAnchor(pos, tp), testPoint, hitRadius, false, false);
        }

        /// <summary>
        /// do drawing of this widget (same as OnPaint)
        /// </summary>
        /// <param name="di">drawing info</param>
        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen pen = di.CreatePen(Pen))
            {
                // Text Brushes
                using (Brush brush = di.CreateBrush(Pen.Color))
                using (Font font = di.CreateFont(_font))
                {
                    // The size is stored on each paint so that later hit tests and handle
                    // positions match the drawn box.
                    _size = di.Graphics.MeasureString(LabelText, font);

                    string text = LabelText;

                    Point anchorPos = GetPosition(_anchor);
                    Point textPos = GetPosition(_text);

                    g.DrawLine(pen, anchorPos, BoxAnchor(anchorPos, textPos));

                    RectangleF rect = new RectangleF(textPos, _size);
                    RectangleF rectBorder = rect;
                    // Background and border use a box grown by one pixel on each side, so the
                    // border does not overlap the text.
                    rectBorder.Inflate(1, 1);


                    if (ShowBackground)
                    {
                        using (Brush backgroundBrush = new SolidBrush(BackgroundColor))
                        {
                            g.FillRectangle(backgroundBrush, rectBorder);
                        }
                        // With a solid background the text is drawn straight onto it; otherwise
                        // di.DrawString is given the pane back colour.
                        g.DrawString(text, font, brush, rect);
                    }
                    else
                    {
                        di.DrawString(text, font, brush, rect, Pane.BackColor);
                    }

                    if (ShowBorder)
                    {
                        using (Pen borderPen = di.CreatePen(Pen))
                        {
                            borderPen.Color = BorderColor;
                            g.DrawRectangle(borderPen, rectBorder.X, rectBorder.Y, rectBorder.Width, rectBorder.Height);
                        }
                    }
                }
            }

            g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Clamps the anchor to the text box, giving the point of the box nearest to it. Example:
        /// anchor (0,0), box at (10,10) sized 50x20 gives (10,10).
        /// </summary>
        private Point BoxAnchor(Point anchor, Point text)
        {
            // Note that text._size never returns empty as it is always referenced from draw method
            Point closestPoint = anchor;
            if (closestPoint.X < text.X)
            {
                closestPoint.X = text.X;
            }
            if (closestPoint.Y < text.Y)
            {
                closestPoint.Y = text.Y;
            }
            if (closestPoint.X > text.X + _size.Width)
            {
                closestPoint.X = text.X + (int) _size.Width;
            }
            if (closestPoint.Y > text.Y + _size.Height)
            {
                closestPoint.Y = text.Y + (int) _size.Height;
            }
            return closestPoint;
        }

        /// <summary>
        /// load widget defaults
        /// </summary>
        /// <remarks>
        /// derived classes should override this adding their own setting
        /// defaults and calling this base method after setting defaults
        /// </remarks>
        protected override void LoadDefaults()
        {
            base.LoadDefaults();
            // The font is read from defaults with the factory font as fallback, so _font is set
            // before the first paint.
            _font = (FontInfo) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey,
                BelbeNix.BullCharts.Common.Setting.Font, typeof(FontInfo), GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting.Font));
        }


        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
        {
            Point[] points = new Point[2];
            Point anchorPos= GetPosition(_anchor);
            Point textPos = GetPosition(_text);

            // The text box keeps the same pixel offset from the anchor, which is placed at the
            // mouse.
            int distanceBW_X = textPos.X - anchorPos.X;
            int distanceBW_Y = textPos.Y - anchorPos.Y;

            points[0] = mouse;
            points[1] = new Point(mouse.X + distanceBW_X, mouse.Y + distanceBW_Y);
            
            return points;
        }

        #endregion
    }
}
