/*
 * Provides a Gann line whose only stored anchor is the start point. The end point is derived from
 * a value offset (rise) and a count of time ticks (run), and UpdateEndPoint rebuilds it. Because
 * _end is not serialized, deserialization and every paint, hit test and handle query recompute it
 * first. Dragging the end handle works the other way, turning the new end position back into rise
 * and run. The line is drawn as a ray from start through end to the chart edge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;

using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.BullScript;

using Defaults = BelbeNix.BullCharts.Common.Defaults;
using Setting = BelbeNix.BullCharts.Common.Setting;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Adds a Gann Line to the display
    /// </summary>
    [Serializable]
    public class GannLineWidget : Widget, ISerializable, IDeserializationCallback, IPropertyTickType, IPropertyFlipHorz, IPropertyFlipVert
    {		

        /// <summary>
        /// The start is the only serialized and virtual point; everything else about the line comes
        /// from it plus rise and run.
        /// </summary>
        protected VirtualPoint _start;

        /// <summary>
        /// This field is recreated in OnDeserialization and overwritten by UpdateEndPoint, so it
        /// never has to be stored.
        /// </summary>
        [NonSerialized]
        protected VirtualPoint _end;

		#region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Widget"/> class.
        /// </summary>
		public GannLineWidget() : base()
		{
		}

        public virtual void OnDeserialization(object sender)
		{
            // The placeholder date and value are replaced at once by UpdateEndPoint, using the
            // restored start, rise and run.
            _end = new VirtualPoint(DateTime.MinValue, 0, "Handle");
            UpdateEndPoint();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class from a serialized stream.
		/// </summary>
        protected GannLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            Serialization.DeSerialize(this, info, context, typeof(GannLineWidget));
		}
 
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
            Serialization.Serialize(this, info, context, typeof(GannLineWidget));
		}
		#endregion

        #region IRenderable

        public override string Name { get { return "Gann Line"; } }

        /// <summary>
        /// Handle 0 is the start and handle 1 is the derived end point.
        /// </summary>
        public override int Handles { get { return 2; } }

        /// <summary>
        /// Fine-tuned y position of grid
        /// </summary>
        private double _rise = 1.0;

        /// <summary>
        /// Gets/Sets the Value offset of the line
        /// </summary>
        public double Rise
        {
            get { return _rise; }
            set
            {
                // Changing rise or run moves the end point at once, so handles and tooltips show
                // the new position.
                _rise = value;
                UpdateEndPoint();
            }
        }

        /// <summary>
        /// Fine-tuned x offset of grid
        /// </summary>
        private int _run = 10;

        /// <summary>
        /// Gets/Sets the time offset of the line in ticks
        /// </summary>
        public int Run
        {
            get { return _run; }
            set
            {
                _run = value;
                UpdateEndPoint();
            }
        }
        
        private TimeDelta _tickType;
        
        public TimeDelta TickType { get { return _tickType; } set { _tickType = value; } }

        public override string ToolTip(Point cursor)
        {
            return string.Format("{0}\r\nRise: {1}\r\nRun: {2} {3}", Name,
                 Rise.ToString(ValueAxis.FormatString), Run, TickTypeString);
        }
        #endregion

        #region IPropertyFlipVert
        
        public void FlipVertical()
        {
            // Only the sign is flipped; _end catches up on the next paint, hit test or handle
            // query, each of which calls UpdateEndPoint.
            _rise = -_rise;
        }
        
        #endregion

        #region IPropertyFlipHorz
        
        public void FlipHorizontal()
        {
            _run = -_run;
        }
        
        #endregion

        public override int PrePlaceRequired { get { return 1; } }

        /// <summary>
        /// _end is left out because it can always be rebuilt from _start.
        /// </summary>
        public override VirtualPoint[] VirtualPoints { get { return new VirtualPoint[]{_start}; } }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            // _start is taken from the single placement point, as PrePlaceRequired asks.
            _start = new VirtualPoint(points[0], "Start");

            try
            {
                // The first end guess is offset by 100 in the axes' transformed coordinates;
                // UpdateEndPoint below replaces both of its coordinates.
                _end = new VirtualPoint(
                                TimeAxis.TransformPosition(TimeAxis.TransformTime(points[0].X) + 100),
                                ValueAxis.TransformPosition(ValueAxis.TransformValue(points[0].Y) - 100),"End");
                // If a transform throws, the rest of this block is skipped, and rise and run keep
                // their field values.
                _rise = (double)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.gann_line_rise, typeof(double),
                   this.GetFactoryDefaultSetting(Setting.gann_line_rise));
                _run = (int)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.gann_line_run, typeof(int),
                   this.GetFactoryDefaultSetting(Setting.gann_line_run));
            }
            catch
            {// eat transform exceptions if the position is a min/max date, or a NaN value
            }

            UpdateEndPoint();
            return 0;
        }

        public override void NudgeWidget(int deltaX, int deltaY)
        {
            // Only the start moves; the end follows because it is derived.
            _start.NudgeLeftRight(deltaX, TimeAxis);
            _start.NudgeUpDown(deltaY, ValueAxis);
        }

        public override void SetAnchor()
        {
            // The end is refreshed before anchoring so a later end-handle drag starts from the
            // current rise and run.
            UpdateEndPoint();
            _start.SetAnchor();
            _end.SetAnchor();
        }

        protected void UpdateEndPoint()
        {
            // Requires _end to exist, which it does after PlaceOnPane or OnDeserialization. The
            // end's value is the start's value plus rise, and its time is run ticks of TickType
            // after the start.
            _end.Y = _start.Y + _rise;
            _end.X = TimeAxis.AddTicks(_start.X , _run, this.TickType);
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            _start.MoveXFromAnchor(deltaX, TimeAxis);
            _start.MoveYFromAnchor(deltaY, ValueAxis);
            // Rise itself is unchanged here; RoundRise only trims a tiny floating-point excess.
            RoundRise();
        }

        public override void MoveHandleTo(int handle, DateTime date, double value)
        {
            switch (handle)
            {
                case 0:
                    _start.X = date; _start.Y = value;
                    break;
                case 1:
                    _end.X = date; _end.Y = value;
                    // Dragging the end turns its new position back into rise and run, the fields
                    // the widget keeps. Handle numbers other than 0 and 1 are ignored.
                    _rise = _end.Y - _start.Y;
                    _run = TimeAxis.TicksBetween(_start.X, _end.X, TickType);
                    RoundRise();
                    break;
            }
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            switch (handleIndex)
            {
                case 0:
                    MoveFromAnchor(deltaX, deltaY);
                    break;
                case 1:
                    _end.MoveXFromAnchor(deltaX, TimeAxis);
                    _end.MoveYFromAnchor(deltaY, ValueAxis);
                    _rise = _end.Y - _start.Y;
                    _run = TimeAxis.TicksBetween(_start.X, _end.X, TickType);
                    RoundRise();
                    break;
            }
        }

        private void RoundRise()
        {
            double d = Math.Round(_rise, 6);
            // Rise is rounded to 6 decimals only when the rounded value maps to the same axis
            // position. For example, 1.0000000001 becomes 1.0 when both transform to the same
            // coordinate.
            if (d != _rise && ValueAxis.TransformValue(d) - ValueAxis.TransformValue(_rise) == 0)
                _rise = d;
        }

        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            if (handleIndex == 1)
            {
                // The end is refreshed so the returned position matches the current rise and run.
                UpdateEndPoint();
                return _end.DatePrice;
            }
            else
                return _start.DatePrice;
        }

        public override Cursor HandleCursor(int handle)
        {
            if (handle == 0) return Cursors.SizeAll;

            // The cursor direction follows the sign of rise times run. Rise 1 and run 10 give 10,
            // which is positive, so the cursor is NWSE; a zero or negative product gives NESW.
            double m = _rise * _run;
            return m > 0.0 ? Cursors.SizeNWSE : Cursors.SizeNESW;
        }

        #region GannLine

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            UpdateEndPoint();
            Point start = GetPosition(_start);
            Point end = GetPosition(_end);

            // The final flag lets the test run past the end point, matching the ray that OnPaint
            // draws.
            return Geometry.PointNearLine(start, end, testPoint, hitRadius, false, true);
        }

        protected override void OnPaint(DrawInfo di)
        {
            UpdateEndPoint();

			Graphics g = di.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = di.CreatePen(Pen))
            {
                Point start = GetPosition(_start);
                Point end = GetPosition(_end);

                Point origin = start;
                Point extended = end;

                int xDiff = end.X - start.X;
                int yDiff = end.Y - start.Y;

                // The line is drawn from start through end as far as the chart rectangle, not just
                // to the end point.
                extended = Geometry.ExtendRayToBoundary(start, end,
                    Rectangle.FromLTRB(TimeAxis.PhysicalLeft, ValueAxis.PhysicalTop, TimeAxis.PhysicalRight, ValueAxis.PhysicalBottom));
                g.DrawLine(pen, origin, extended);
            }
            g.SmoothingMode = SmoothingMode.None;
        }
        #endregion

        #region Defaults


        public override object GetFactoryDefaultSetting(Setting setting)
        {
            switch (setting)
            {
                // These factory values match the field initializers of 1.0 and 10.
                case Setting.gann_line_rise : return 1.0;
                case Setting.gann_line_run : return 10;
            }
            return base.GetFactoryDefaultSetting(setting);
        }

  
        protected override void LoadDefaults()
        {
            base.LoadDefaults();

            // Stored defaults replace rise and run after the base defaults load; the factory
            // values are used when nothing is stored.
            _rise = (double)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.gann_line_rise, typeof(double),
                this.GetFactoryDefaultSetting(Setting.gann_line_rise));
            _run = (int)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.gann_line_run, typeof(int),
                this.GetFactoryDefaultSetting(Setting.gann_line_run));
        }
        #endregion

        public override Point[] PreplacePoints_For_Copy_Paste(Point mouse) // runs when converting from xml to widget
        {
            return new Point[] { mouse };
        }
    }
}
