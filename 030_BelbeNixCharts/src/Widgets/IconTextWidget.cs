/*
 * Draws a glyph in the Wingdings icon font followed by a text box, building on the inherited text
 * widget's position, size and text fields. The combined size lives in _size, and it is cleared
 * whenever IconSize changes. OnPaint recalculates it from the glyph and the wrapped text when it
 * is empty or when _useDefSize is set. OnPaint also records _handleSize, which HitTest and
 * HandlePosition then use, so hit testing reflects the last paint. Dragging a handle resizes the
 * box, moving the anchor point for left or top handles and clamping to the minimum size.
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
	/// 
	[Serializable] 
  public class IconTextWidget : TextWidget, ISerializable
	{
		// serialized fields (do not rename)
    IconSize _iconSize;
		/// <summary>
		/// These hold the icon character and colour; an empty colour makes IconColor fall back to
		/// the pen colour.
		/// </summary>
		string _char = "J";
		Color _iconColor = Color.Empty;

		/// <summary>
		/// _x_factor shifts the hit box and the handles 10 pixels left of the position, and
		/// _y_factor shifts the handles 1 pixel down.
		/// </summary>
		[NonSerialized] private const int _x_factor = 10;
		[NonSerialized] private const int _y_factor = 1;
		/// <summary>
		/// This size is used for the handles and the hit box when the widget is minimised or has no
		/// text.
		/// </summary>
		[NonSerialized] private Size _regularIconSize = new Size(20, 20);

		/// <summary>Default constructor.</summary>
    public IconTextWidget()
		{}

		/// <summary>Deserialisation constructor.</summary>
    protected IconTextWidget(SerializationInfo info, StreamingContext context)
        : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(IconTextWidget));
		}

		/// <summary>Implementation of ISerializable interface.</summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(IconTextWidget));
		}

		/// <summary>Override. Returns "Icon".</summary>
    public override string Name
		{
			get { return "Icon"; }
		}

		/// <summary>Override. Returns 4.</summary>
    public override int Handles
		{
            get { return 4; }
		}
	
		/// <summary>Override. Returns formatted display points values.</summary>
		public override string ToolTip(Point cursor)
		{
			// When the widget is not anchored to a date, the tooltip shows the stored pixel
			// location; otherwise it shows the virtual point's own tooltip. Blank or whitespace
			// text is shown as "Icon".
			if (!_anchorToDate)
				return String.Format("{0}\r\nLocation: ({1}, {2})", (_text.Trim().Length == 0) ? "Icon" : _text, _location.X.ToString(), _location.Y.ToString());
			else
				return String.Format("{0}\r\n{1}", (_text.Trim().Length == 0) ? "Icon" : _text, _pos.ToolTip());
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
		public IconSize IconSize
		{
			get { return _iconSize; }
			set 
			{ 
				_iconSize = value;
				// Clearing _size makes the next OnPaint recompute it from the new glyph size.
				_size = SizeF.Empty;
			}
		}

		/// <summary>
		/// Property that gets/sets this widgets icon color.
		/// </summary>
		public Color IconColor
		{
			get { return (_iconColor == Color.Empty)? Pen.Color : _iconColor; }
			set { _iconColor = value; }
		}

		/// <summary>
		/// Gets the position at which just the icon should be drawn.
		/// </summary>
		/// <returns>A Point representing the x,y of the icon.</returns>
		Point GetStartDrawingPoint(DrawInfo di)
		{
							
			// The glyph is measured in the icon font and the position is shifted left by half its
			// width to centre the glyph horizontally; for example, a width of 24 at x 200 starts
			// drawing at x 188.
			using (Font iconFont = di.CreateFont(IconFontName, (int)_iconSize))
			{
				SizeF isz = di.Graphics.MeasureString(_char, iconFont);
				Point first = GetPosition();
				first = new Point(first.X - (int)isz.Width / 2, first.Y);

				return first;
			}
		}


		// serial number 2
    public override int PlaceOnPane(VirtualPoint[] points)
		{
			this._pos = new VirtualPoint(points[0], "Icon");
			// The pixel location is cached at placement, and ToolTip shows it when the widget is
			// not anchored to a date.
			_location = GetPosition(_pos);
			return 0;
		}

    
    public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			// The hit box starts 10 pixels left of the position and has the size recorded by the
			// last paint; hitRadius does not widen it.
			Point loc = GetPosition();
			loc = new Point(loc.X - _x_factor, loc.Y);
			Size s = new Size((int)_handleSize.Width, (int)_handleSize.Height);
			Rectangle r = new Rectangle(loc, s);
			return r.Contains(testPoint);
		}

    /// <summary>
    /// Handles 0 and 1 sit on the left, 2 and 3 on the right, and odd indices at the bottom.
    /// Offsets are rounded up, so a 60.2 by 20 box moves the right handles 61 pixels. While _size
    /// is empty, all four handles share the top-left spot.
    /// </summary>
    public override Point HandlePosition(int handleIndex)
		{
			Point hand = GetPosition();
			hand = new Point(hand.X - _x_factor, hand.Y + _y_factor);
			if (_size != SizeF.Empty)
			{
				if (handleIndex > 1)
					hand = new Point(hand.X + (int)Math.Ceiling(_handleSize.Width), hand.Y);
				if (handleIndex % 2 == 1)
					hand = new Point(hand.X, hand.Y + (int)Math.Ceiling(_handleSize.Height));
			}
			return hand;
		}

		// serial number 4
    public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// A minimised widget has no resizable box, so dragging any handle moves it whole.
			if (_minimised) { MoveFromAnchor(deltaX, deltaY); return; }

			if (handleIndex > 1)
				_size.Width = _sizeAnchor.Width + deltaX;
			else
			{
				// Left handles shrink the width as they move right and also shift the position.
				// When the width would drop below the minimum, the shift is reduced so the right
				// edge stays put. For example, with an anchor width of 100, a minimum of 40 and a
				// deltaX of 80, the position moves 60 and the width is clamped to 40.
				_size.Width = _sizeAnchor.Width - deltaX;
				if (_size.Width < _minimumSize.Width)
					_pos.MoveXFromAnchor((int)(deltaX+_size.Width-_minimumSize.Width), TimeAxis);
				else
					_pos.MoveXFromAnchor(deltaX, TimeAxis);
			}
			if (_size.Width < _minimumSize.Width)
				_size.Width = _minimumSize.Width;

			if (handleIndex % 2 == 1)
				_size.Height = _sizeAnchor.Height + deltaY;
			else
			{
				// Top handles, which have even indices, work the same way vertically: they move
				// the position and the height is clamped to the minimum.
				_size.Height = _sizeAnchor.Height - deltaY;
				if (_size.Height < _minimumSize.Height)
					_pos.MoveYFromAnchor((int)(deltaY + _size.Height - _minimumSize.Height), ValueAxis);
				else
					_pos.MoveYFromAnchor(deltaY, ValueAxis);
			}
			if (_size.Height < _minimumSize.Height)
				_size.Height = _minimumSize.Height;

			// A manual resize turns off automatic sizing so that OnPaint keeps the user's size.
			// The cached location is then refreshed, since the position may have moved.
			_useDefSize = false;
			_location = GetPosition(_pos);
		}

		/// <summary>
		/// Resets the widgets wrap width (but not the y settings). Used for the IconTextWidget, whose width
		/// is based on the text, rather than being set by the user.
		/// </summary>
		public override void ResetWrapWidth(DrawInfo di)
		{
			// The box width is the glyph width plus the text width wrapped at PropertyBoxWidth,
			// and its height is the taller of the two. Setting _useDefSize makes every later paint
			// redo this until a handle resize clears it.
			using (Font iconFont = di.CreateFont(IconFontName, (int)_iconSize))
			{
				using (Font f = di.CreateFont(this.Font))
				{
					SizeF isz = di.Graphics.MeasureString(_char, iconFont);
					SizeF sz = di.Graphics.MeasureString(_text, f, PropertyBoxWidth);

					_size = new SizeF(isz.Width + sz.Width, Math.Max(isz.Height, sz.Height));
					_useDefSize= true;
				}
			}
		}

    protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;

			// avoid creating a whole app command for it, use local logic
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen borderPen = di.CreatePen(BorderColor))
			{
				using (Brush iconBrush = di.CreateBrush(IconColor))
				{
					using (Font iconFont = di.CreateFont(IconFontName, (int)_iconSize))
					{
						using (Brush text = di.CreateBrush(Pen.Color))
						{
							using (Font tf = di.CreateFont(_minimised? MinimisedFont : _font))
							{
								// The size is rebuilt from the content when none exists yet or
								// when automatic sizing is on.
								if (_size == SizeF.Empty || this._useDefSize)
									ResetWrapWidth(di);

								SizeF isz = g.MeasureString(_char, iconFont);
								SizeF sz = di.Graphics.MeasureString(_text, tf, PropertyBoxWidth);

								string ss = _text;

								// When minimised, only the glyph is drawn and the handle size
								// falls back to 20 by 20.
								if (_minimised)		// ignore _size
								{
									Point sp = GetStartDrawingPoint(di);
									g.DrawString(_char, iconFont, iconBrush, sp);
									this._handleSize = (SizeF)(_regularIconSize);
								}
								else				// use _size
								{
									Point sp1 = GetStartDrawingPoint(di);

									// r1 holds the glyph and r2 the whole box. r3 is the text area
									// to the right of the glyph, and its width is the box width
									// minus the glyph width.
									RectangleF r1 = new RectangleF(sp1, isz);
									RectangleF r2 = new RectangleF(sp1, _size);
									RectangleF r3 = new RectangleF(new Point(sp1.X + (int)r1.Width, sp1.Y), new SizeF(_size.Width - isz.Width, _size.Height));

									g.DrawString(_char, iconFont, iconBrush, r1);

									// With a background, the text area is filled before the text
									// is drawn. Otherwise the pane background colour is passed to
									// DrawInfo.DrawString.
									if (this.ShowBackground)
									{
										// wysiwyg
										g.FillRectangle(new SolidBrush(BackgroundColor), r3);
										g.DrawString(ss, tf, text, r3);
									}
									else
										di.DrawString(ss, tf, text, r3, this.Pane.BackColor);

									// With empty text the handles use the fixed icon size;
									// otherwise they span the whole box.
									if(ss.Length  == 0)
                    this._handleSize = (SizeF)(_regularIconSize);
                  else
                    this._handleSize = r2.Size;

									// The border surrounds only the text area, not the glyph.
									if (ShowBorder)
										g.DrawRectangle(borderPen, new Rectangle(new Point((int)r3.Location.X, (int)r3.Location.Y), new Size((int)r3.Width, (int)r3.Height)));
								}
							}
						}
					}
				}
			}
			// SmoothingMode is set back to None here, so later drawing on the same Graphics is not
			// antialiased.
			g.SmoothingMode = SmoothingMode.None;
		}

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			// The factory icon size is Medium, and other settings defer to the base class.
			if (setting == Setting.Size_IconWidget)
				return IconSize.Medium;
			else
				return base.GetFactoryDefaultSetting(setting);
		}

		protected override void LoadDefaults()
		{
			base.LoadDefaults();
			// The field is set directly, so unlike the IconSize setter this does not clear the
			// cached _size.
			_iconSize = (IconSize)Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.Size_IconWidget, typeof(IconSize), GetFactoryDefaultSetting(Setting.Size_IconWidget));
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
      // Pasting needs only the mouse position as the single placement point.
      return new Point[] { mouse };
		}


	}
}
