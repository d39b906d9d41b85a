/*
 * Draws a single Wingdings character centred on one virtual point given by a time and a value.
 * Placement needs one point, and every move, nudge or handle drag acts on that same point along
 * the time and value axes. The four handles only frame the icon at fixed pixel offsets, and all of
 * them map to the same position. The size setting is cast to int and used as the font size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Common;
#pragma warning disable 169

namespace BelbeNix.Charts.Widgets
{
	/// <summary>Icon widget.</summary>
	[Serializable]
  public class IconWidget : Widget, ISerializable
	{
		// serialized fields (do not rename)
		private VirtualPoint _point;
		private IconSize _size;
		private String _char = "J";

		/// <summary>Default constructor.</summary>
    public IconWidget()
		{}

		/// <summary>Deserialisation constructor.</summary>
    protected IconWidget(SerializationInfo info, StreamingContext context)
        : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(IconWidget));
		}

		/// <summary>Implementation of ISerializable interface.</summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(IconWidget));
		}

		/// <summary>Override. Returns "Icon".</summary>
    public override string Name
		{
			get { return "Icon"; }
		}

		/// <summary>Override. Returns 4.</summary>
    public override int Handles
		{
			get{return 4;}
		}

        public static String IconFontName
        {
            get { return "Wingdings"; }
        }

		public static String[] IconCharList
		{
            get
            {
                return new String[] { "\u008b", "\u008c", "\u008d", "\u008e", "\u008f", "\u0090",
									  "\u0091", "\u0092", "\u0093", "\u0094", "\u0095",
									  "\u00e7", "\u00e8", "\u00e9", "\u00ea", "\u00fc", 
									  "\u00eb", "\u00ec", "\u00ed", "\u00ee", "\u00fb","J","K","L","%","$","M","N","O","Q"};
            }
		}

		/// <summary>
		/// Property that gets/sets this widgets icon character.
		/// </summary>
		public String Char
		{
			get { return _char; }
			set{ _char = value; }
		}

		/// <summary>
		/// Property that gets/sets this widgets icon size.
		/// </summary>
		public IconSize Size
		{
			get { return _size; }

			set 
			{ 
				_size = value;
			}
		}
	
		/// <summary>Override. Returns formatted display points values.</summary>
		public override string ToolTip(Point cursor)
		{
			return String.Format("{0}\r\n{1}", this.Name, this._point.ToolTip());
		}

		// serial number 1
		public override int PrePlaceRequired
		{
			get { return 1; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_point}; }
		}

		// serial number 2
    public override int PlaceOnPane(VirtualPoint[] points)
		{
			_point = new VirtualPoint(points[0], "Icon");
      return 0;
		}

		// serial number 0a
    public override void NudgeWidget(int deltaX, int deltaY)
		{
			_point.NudgeLeftRight(deltaX, TimeAxis);
			_point.NudgeUpDown(deltaY, ValueAxis);
		}

		// serial number 3.
    public override void SetAnchor()
		{
			_point.SetAnchor();
		}

		// serial number 4
    public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_point.MoveXFromAnchor(deltaX, TimeAxis);
			_point.MoveYFromAnchor(deltaY, ValueAxis);
		}

		// serial number 1
    public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Every handle moves the whole icon, since there is only one point.
			MoveFromAnchor(deltaX, deltaY);
		}

		// serial number 4
    public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Any handle index places the single point at the given date and value.
			_point.X = date;
			_point.Y = value;
		}

		// serial number 6
    public override Point HandlePosition(int handleIndex)
		{
			// Handles sit 10 pixels out on each diagonal: index 0 up-left, 1 up-right, 2 down-left
			// and 3 down-right.
			int x = (handleIndex % 2 == 0) ? -10 : 10;
			int y = (handleIndex < 2) ? -10 : 10;
			Point p = GetPosition(_point);
			p.X += x;
			p.Y += y;
			return p;
		}
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Every handle reports the icon's own point, whatever its index.
			return _point.DatePrice;
		}

		// serial number 5
    public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeAll;
		}

    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
            Point p = GetPosition(_point);

            // The hit area is a circle of five times the hit radius. The distance is truncated to
            // int, so with a radius of 3 any point closer than 15 pixels counts as a hit.
            int distance = (int)Geometry.Distance(p, testPoint);

            if (distance < hitRadius*5)
                return true;

            return false;
		}

    protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			// avoid creating a whole app command for it, use local logic
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush brush =  di.CreateBrush(Pen.Color))
			{
				using(Font font = di.CreateFont(IconFontName, (int)_size))
				{
					Point point = GetPosition(_point);
					// The measured size is halved on both axes so that the glyph is centred on the
					// point rather than hung from it.
					SizeF s = g.MeasureString(_char, font);

					// center on drawing point
					g.DrawString(_char, font, brush, point.X - s.Width/2, point.Y - s.Height/2);
				}
			}
			// Antialiasing applies only while the glyph is drawn.
			g.SmoothingMode = SmoothingMode.None;
		}

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			if (setting == Setting.Size_IconWidget)
				return IconSize.Medium;
			else
				return base.GetFactoryDefaultSetting(setting);
		}

		protected override void LoadDefaults()
		{
			base.LoadDefaults();
			// After the base defaults load, the icon size is loaded, falling back to Medium.
			_size = (IconSize)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.Size_IconWidget, typeof(IconSize), GetFactoryDefaultSetting(Setting.Size_IconWidget));
		}
	}
}
