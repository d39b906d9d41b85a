namespace BelbeNix.Charts.Widgets
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Runtime.Serialization;

	using BelbeNix.BullCharts.Common;
	using BelbeNix.Utils;
	using BelbeNix.Controls;

	/// <summary>
	/// Implementation of a text annotation widget
	/// </summary>
	[Serializable]
	public class TextWidget : Widget,
		ISerializable,
		IPropertyTextBox
	{
		#region Implementation

		/// <summary>
		/// Initial location of text
		/// </summary>
		protected VirtualPoint _pos;

		/// <summary>
		/// Actual text to be displayed on graph
		/// </summary>
		protected string _text = "";

		/// <summary>
		/// Dimensions of text already rendered
		/// </summary>
		protected SizeF _size = SizeF.Empty;

		/// <summary>
		/// Indicates that the size is not the as-rendered size
		/// </summary>
		protected bool _useDefSize = true;
		
		protected FontInfo _font;
		
		/// <summary>
		/// Location of top left corner of text (in pixels)
		/// </summary>
		protected Point _location = Point.Empty;
		
		private Color _borderColor;
		private Color _backgroundColor;

		private bool _showBorder;
		private bool _showBackground;

		protected static FontInfo MinimisedFont = new FontInfo("Wingdings", 17);
		protected static readonly string MinimisedIcon = "2";
		protected bool _minimised;

		/// <summary>
		/// Show the properties dialog when the widget is placed
		/// </summary>
		public bool ShowProps = true;

		/// <summary>
		/// Size of text when dragging inital size
		/// </summary>
		[NonSerialized]
		protected SizeF _sizeAnchor;

		[NonSerialized]
		protected SizeF _handleSize;

		#endregion

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public TextWidget()
		{
		}

		/// <summary>
		/// Constructor for Serialization
		/// </summary>
		protected TextWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            Serialization.DeSerialize(this, info, context, typeof(TextWidget)); 
		}

		/// <summary>
		/// Serializable implementation
		/// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		override public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(TextWidget));
		}

		#endregion
		
		#region IClonable

		override public object Clone()
		{
			TextWidget newWidget = (TextWidget) base.Clone();

			newWidget._font = _font.Clone();

			return newWidget;
		}

		#endregion

		#region IWidget

		/// <summary>
		/// Name of widget
		/// </summary>
		override public string Name
		{
			get{ return "Note"; }
		}
		
		/// <summary>
		/// Number of handles widget has
		/// </summary>
		override public int Handles
		{
			get{ return 4;}
		}

		/// <summary>
		/// Provide tooltip for hit point
		/// </summary>
		override public string ToolTip(Point cursor)
		{
			if(!AnchorToDate)
				return string.Format("{0}\r\nLocation: ({1}, {2})", _text, _location.X.ToString(), _location.Y.ToString());
			else
				return string.Format("{0}\r\n{1}", _text, _pos.ToolTip());
		}

		/// <summary>
		/// Text to be displayed
		/// </summary>
		public string Text
		{
			get { return _text;}
			// Clearing the size makes the next paint remeasure the text.
			set { _text = value; _size = SizeF.Empty;}
		}

		/// <summary>
		/// Font to display text in
		/// </summary>
		public FontInfo Font
		{
			get{ return _font;}
			set
			{
				if(value == null)
					throw new ArgumentNullException();

				_font = value;
				_size = SizeF.Empty;
			}
		}

		/// <summary>
		/// Minimised as an icon
		/// </summary>
		public bool Minimised
		{
			get { return _minimised;}
			set { _minimised = value; _size = SizeF.Empty;}
		}


		/// <summary>
		/// Display border around text
		/// </summary>
		public bool ShowBorder
		{
			get { return _showBorder;}
			set { _showBorder = value;}
		}
		
		/// <summary>
		/// Display background behind text
		/// </summary>
		public bool ShowBackground
		{
			get { return _showBackground;}
			set { _showBackground = value;}
		}

		/// <summary>
		/// Border Colour
		/// </summary>
		public Color BorderColor
		{
			get { return _borderColor;}
			set { _borderColor = value;}
		}
		
		/// <summary>
		/// Background color
		/// </summary>
		public Color BackgroundColor
		{
			get { return _backgroundColor;}
			set { _backgroundColor = value;}
		}

		/// <summary>
		/// Anchors the widget to time, and the pixel location is calculated
		/// otherwise it is anchored to a pixel location and the timestamp is calculated
		/// </summary>
		override public bool AnchorToDate
		{
			get{ return _anchorToDate;}
			set 
			{
				if(_anchorToDate != value)
				{
					// When switching modes, the representation that was in charge is turned into
					// the other: leaving date anchoring captures pixels, and entering it rebuilds
					// the date and price from pixels.
					if(_anchorToDate)
						_location = GetPosition(_pos);
					else
						_pos = new VirtualPoint(TimeAxis.TransformPosition(_location.X), ValueAxis.TransformPosition(_location.Y), _pos.Name);
					
					_anchorToDate = value;
				}
			}
		}

        /// <summary>
        /// Number of clicks required after initial placement, before drag can be initiated
        /// </summary>
        override public int PrePlaceRequired
        {
            get{ return 1;}
        }

		/// <summary>
		/// References to all points on widget
		/// </summary>
		override public VirtualPoint[] VirtualPoints
		{
			get
			{
				return new VirtualPoint[] {_pos};
			}
		}

        /// <summary>
		/// Add point to widget
		/// </summary>
		/// <param name="points">New values for points</param>
		/// <returns>Description of behaviour for Pane after placement</returns>
		override public int PlaceOnPane(VirtualPoint[] points)
		{
			_pos = new VirtualPoint(points[0], "Text");
			_location = GetPosition(_pos);

            // A ShowProps of false skips the dialog once and then resets itself. Cancelling the
            // dialog cancels placement.
            if(!ShowProps)
            {
                ShowProps = true;
                return Placement.DontDragWidget;
            }

			return ShowProperties(null)==DialogResult.Cancel ? Placement.CancelPlacement : Placement.DontDragWidget;
		}

		/// <summary>
		/// Increment/Decrement all positions
		/// </summary>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void NudgeWidget(int deltaX, int deltaY)
		{
			_pos.NudgeLeftRight(deltaX, TimeAxis);
			_pos.NudgeUpDown(deltaY, ValueAxis);
			_location = GetPosition(_pos);
		}
		
		/// <summary>
		/// Prepare to move by storing intitial positions
		/// </summary>
		override public void SetAnchor()
		{
			_sizeAnchor = _size;
			_pos.SetAnchor();
		}

		/// <summary>
		/// Incrementally move positions from stored position
		/// </summary>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void MoveFromAnchor(int deltaX, int deltaY)
		{
			_pos.MoveXFromAnchor(deltaX, TimeAxis);
			_pos.MoveYFromAnchor(deltaY, ValueAxis);

			_location = GetPosition(_pos);
		}
		
		/// <summary>
		/// Incrementally move handle positions from stored position
		/// </summary>
		/// <param name="handleIndex">Index of point to move</param>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// A minimised note has no edges to resize, so any handle moves the whole note.
			if(_minimised)
				MoveFromAnchor(deltaX, deltaY);
			else
			{
				// Handles 2 and 3 are on the right edge and stretch the width. Handles 0 and 1 are
				// on the left, so they shrink the width and move the origin.
				if(handleIndex > 1)
					_size.Width = _sizeAnchor.Width + deltaX;
				else
				{
					_size.Width = _sizeAnchor.Width - deltaX;
					// When the minimum width stops the shrink, the origin moves only as far as the
					// clamped width allows, so the right edge stays fixed. For example, with an
					// anchored width of 50, a minimum of 30 and deltaX 40, the width goes to 10
					// and the origin moves 40 + 10 - 30 = 20.
					if(_size.Width < _minimumSize.Width)
						 _pos.MoveXFromAnchor((int) (deltaX + _size.Width - _minimumSize.Width), TimeAxis);
					else
						_pos.MoveXFromAnchor(deltaX, TimeAxis);

				}
				if(_size.Width < _minimumSize.Width)
					_size.Width = _minimumSize.Width;

				// Odd handles are on the bottom edge. Even handles are on the top, so they move
				// the origin vertically with the same clamp.
				if(handleIndex % 2 == 1)
					_size.Height = _sizeAnchor.Height + deltaY;
				else
				{
					_size.Height = _sizeAnchor.Height - deltaY;
					if(_size.Height < _minimumSize.Height)
						 _pos.MoveYFromAnchor((int) (deltaY + _size.Height - _minimumSize.Height), ValueAxis);
					else
						_pos.MoveYFromAnchor(deltaY, ValueAxis);

				}
				if(_size.Height < _minimumSize.Height)
					_size.Height = _minimumSize.Height;

				// A manual size stops the size from being remeasured when the note is painted.
				_useDefSize = false;
				_location = GetPosition(_pos);
			}
		}
		
		/// <summary>
		/// Move handle to new location
		/// </summary>
		/// <param name="handle">Index of handle to move</param>
		/// <param name="date">Date to move handle to</param>
		/// <param name="value">(Scale) value to move handle to</param>
		override public void MoveHandleTo(int handle, DateTime date, double value)
		{
            _pos.X = date;
            _pos.Y = value;
			_location = GetPosition(_pos);
		}
		
		/// <summary>
		/// Pixel location of handle
		/// </summary>
		override public Point HandlePosition(int handleIndex)
		{
		    Point result = GetPosition();
			// Handles spread out only after the first paint has measured the note; until then all
			// four sit at the origin.
			if(_size != SizeF.Empty)
			{
				if(handleIndex > 1)
					result.X += (int) Math.Ceiling(_handleSize.Width);

				if(handleIndex % 2 == 1)
					result.Y += (int) Math.Ceiling(_handleSize.Height);
			}
			return result;
		}

		/// <summary>
		/// Provide virtual point of speicifed handle
		/// </summary>
		/// <param name="handleIndex">Index of handle</param>
		/// <returns>VirtualPoint of handle, usually handles are bound by a point</returns>
		override public DatePrice HandleVirtualPos(int handleIndex)
		{
			return _pos.DatePrice;
		}

		/// <summary>
		/// Cursor to represent handle
		/// </summary>				 
		/// <param name="handle">Index of handle to drag</param>
		/// <returns>Appropriate cursor</returns>
		override public Cursor HandleCursor(int handle)
		{
			if(handle == 0 || handle == 3)
				return Cursors.SizeNWSE;
			
			return Cursors.SizeNESW;
		}

		/// <summary>
		/// Determines whether the point hits close enough to this widget to 'select' it 
		/// </summary>
		/// <param name="testPoint">Point to test hit for</param>
		/// <param name="hitRadius">Area around the point that hit is confirmed</param>
		/// <param name="selected">Indicates whether the widget is selected</param>
		/// <returns>True if hit, otherwise false</returns>
		override public bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			Point result = GetPosition();
			
			// The hit test uses the size from the last paint, so a note that has never been
			// painted cannot be hit.
			Rectangle bounds = new Rectangle(result, new Size((int) _handleSize.Width, (int) _handleSize.Height));

			return bounds.Contains(testPoint);
		}
		#endregion

		#region TextWidget implementation

		/// <summary>
		/// Pixel position of top left corner of text
		/// </summary>
		protected Point GetPosition()
		{
			Synchronize();

			Point result = Point.Empty;
			
			if(_anchorToDate)
				result = GetPosition(_pos);
			else
			{
				// An empty location means it has not been placed yet, so it is seeded from the
				// date point.
				if(_location == Point.Empty)
					_location = GetPosition(_pos);

				result = _location;
			}

			return result;
		}

		/// <summary>
		/// In pixel-anchored mode the pixel location rules, and once it is set the date and price
		/// are rederived from it on every position read.
		/// </summary>
		private void Synchronize()
		{
			if(!_anchorToDate && _location != Point.Empty)
			{
				_pos.X = TimeAxis.TransformPosition(_location.X);
				_pos.Y = ValueAxis.TransformPosition(_location.Y);
			}
		}

		/// <summary>
		/// readjusts the width of the text box according to the text and
		/// its defined width
		/// </summary>
		/// <param name="di">Drawing info</param>
		public virtual void ResetWrapWidth(DrawInfo di)
		{
			using(Font font = di.CreateFont(Font))
			{
				_size = di.Graphics.MeasureString(_text, font, PropertyBoxWidth);
				_useDefSize = true;
			}
		}

		/// <summary>
		/// Width of the text property box
		/// </summary>
		protected static int PropertyBoxWidth = 352;
		/// <summary>
		/// Resizing never goes below 30 by 16 pixels.
		/// </summary>
		protected readonly SizeF _minimumSize = new SizeF(30,16);

		#endregion

		#region Paint

		override protected void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			using(Pen pen = di.CreatePen(BorderColor))
			using(Brush brush = di.CreateBrush(Pen.Color))
			using(Font font = di.CreateFont(_minimised?MinimisedFont:_font))
			{
				// The note is remeasured at the property box width whenever a text, font or
				// minimise change cleared the size, or no manual size has been set.
				if(_size == SizeF.Empty || _useDefSize)
				{
					ResetWrapWidth(di);
				}


				string text = _minimised? MinimisedIcon : _text;
				Point position = GetPosition();
				if(_minimised)
				{
					SizeF size = g.MeasureString(text, font);
					g.DrawString(text, font, brush, position);
					// The handle and hit area follow what was drawn: the icon's size when
					// minimised, otherwise the box size.
					_handleSize = size;
				}
				else
				{
					RectangleF area = new RectangleF(position, _size);
					if(ShowBackground)
					{
						g.FillRectangle(new SolidBrush(BackgroundColor), area);
						g.DrawString(text, font, brush, area);
					}
					else
						di.DrawString(text, font, brush, area, Pane.BackColor);
					
					_handleSize = _size;
					
					if(ShowBorder)
						g.DrawRectangle(pen, new Rectangle(position.X, position.Y, (int) _size.Width, (int) _size.Height));
				}
			}
			g.SmoothingMode = SmoothingMode.None;
		}


		#endregion
		
		/// <summary>
		/// Set default settings with previously used values
		/// </summary>
		override protected void LoadDefaults()
		{
			base.LoadDefaults();
			_font = (FontInfo) Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.Font, typeof(FontInfo), GetFactoryDefaultSetting(Setting.Font));
			_anchorToDate = (bool) Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.AnchorToDate, typeof(bool), GetFactoryDefaultSetting(Setting.AnchorToDate));
		}

        /// <summary>
		/// Store all points for widget during initial placement
		/// </summary>
		/// <param name="mouse">The point the mouse was clicked on the canvas</param> 
		/// <returns>An array of points represent all the points for this widget</returns>
		override public System.Drawing.Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
		{
			Point[] points = new Point[1];

			points[0] = mouse;

			return points;
		}
	}
}
