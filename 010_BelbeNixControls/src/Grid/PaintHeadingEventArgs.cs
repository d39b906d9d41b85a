using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// Provides data for the PaintHeading event of the Grid class.
	/// </summary>
	public class PaintHeadingEventArgs : EventArgs
	{
		private int _number;
		private Graphics _graphics;
		private Grid _grid;
		private HeadingType _headingType;
		private Rectangle _bounds;
		private bool _printing;

		/// <summary>
		/// Constructs a new PaintHeadingEventArgs.
		/// </summary>
		public PaintHeadingEventArgs(Grid grid, Graphics graphics) : this(grid, graphics, false)
		{
		}
		
		/// <summary>
		/// Constructs a new PaintHeadingEventArgs.
		/// </summary>
		public PaintHeadingEventArgs(Grid grid, Graphics graphics, bool printing)
		{
			_graphics = graphics;
			_grid = grid;
			_printing = printing;
		}

		/// <summary>
		/// Swaps only the graphics object; number, type and bounds are kept.
		/// </summary>
		internal void NewState(Graphics g)
		{
			_graphics = g;
		}

		/// <summary>
		/// Sets initial state of the heading event args.
		/// </summary>
		internal void NewState(int number, HeadingType type, Rectangle bounds)
		{
			_number = number;
			_headingType = type;
			_bounds = bounds;
		}

		/// <summary>
		/// Sets initial state of the heading event args.
		/// </summary>
		internal void NewState(int number, HeadingType type, int offset)
		{
			_number = number;
			_headingType = type;
			switch(type)
			{
				default:
					return;
				case HeadingType.Column:
					_bounds = new Rectangle(
						_grid.GetColumnLeft(number) + offset,
						0,_grid.GetColumnWidth(number),
						_grid.ColumnHeadingHeight);
					return;
				case HeadingType.Row:
					_bounds = new Rectangle(
						0,_grid.GetRowTop(number) + offset,
						_grid.RowHeadingWidth,_grid.GetRowHeight(number));
					return;
				case HeadingType.Corner:
					_bounds = new Rectangle(0,0,
						_grid.RowHeadingWidth,
						_grid.ColumnHeadingHeight);
					return;
			}
		}

		/// <summary>
		/// Values that indicate the type of heading the mouse pointer lies over.
		/// </summary>
		public HeadingType HeadingType
		{
			get { return _headingType; }
		}

		/// <summary>
		/// Gets the view row or column number of the heading.
		/// </summary>
		public int Number
		{
			get { return _number; }
		}

		/// <summary>
		/// Gets the grid being hit-tested.
		/// </summary>
		public Grid Grid
		{
			get { return _grid; }
		}

		/// <summary>
		/// Gets whether the heading is being printed.
		/// </summary>
		public bool Printing
		{
			get { return _printing; }
		}

		/// <summary>
		/// Gets the graphics object in which to draw parts of the cell.
		/// </summary>
		public Graphics Graphics
		{
			get { return _graphics; }
		}

		/// <summary>
		/// Gets the region that the heading comprises in client coordinates.
		/// </summary>
		public Rectangle Bounds
		{
			get { return _bounds; }
		}

		public SortDirection SortArrow
		{
			get
			{
				// Compares the number alone, so a row heading can match too; DrawSortArrow draws
				// only on column headings.
				if (_grid.SortColumn != _number)
					return SortDirection.None;
				return _grid.SortDirection;
			}
		}

		public string Text
		{
			get	{ return _grid.View.GetHeading(_number, _headingType); }
		}

		public void DrawBackground()
		{
			Graphics.FillRectangle(SystemBrushes.Control, Bounds);
		}

		public void DrawBorder()
		{
			// Printed headings get a plain black outline, and on-screen headings get a raised 3D
			// border.
			if(Printing)
				Graphics.DrawRectangle(System.Drawing.Pens.Black,Bounds);
			else
				ControlPaint.DrawBorder3D(Graphics, Bounds, Border3DStyle.RaisedInner);
		}

		public void DrawSortArrow()
		{
			if(HeadingType != HeadingType.Column)
				return;
			if(SortArrow == SortDirection.None)
				return;

			Graphics g = Graphics;
			// The arrow fits in an 8-by-7 pixel box whose left edge is 13 pixels in from the right
			// and which is centred vertically. With Right 100, Top 0 and Bottom 20, it spans x
			// 87–94 and y 7–13.
			int x = Bounds.Right - 13;
			int y = (Bounds.Top + Bounds.Bottom)/2 - 3;

			switch(SortArrow)
			{
				// The point is at the top and the base at y+6. Light lines on the right and bottom
				// and dark lines on the left give a bevelled look.
				case SortDirection.Ascending:
					g.DrawLine(SystemPens.ControlLightLight,
						x + 7,y + 6,x,y + 6);
					g.DrawLine(SystemPens.ControlLightLight,
						x + 4,y + 1,x + 7,y + 6);
					g.DrawLine(SystemPens.ControlLightLight,
						x + 4,y,x + 7,y + 5);
					g.DrawLine(SystemPens.ControlDark,
						x + 3,y + 1,x,y + 6);
					g.DrawLine(SystemPens.ControlDark,
						x + 3,y,x,y + 5);
					break;
				// The base is at the top and the point at the bottom.
				case SortDirection.Descending:
					g.DrawLine(SystemPens.ControlLightLight,
						x + 4,y + 6,x + 7,y + 1);
					g.DrawLine(SystemPens.ControlLightLight,
						x + 4,y + 5,x + 7,y);
					g.DrawLine(SystemPens.ControlDark,
						x + 3,y + 6,x,y + 1);
					g.DrawLine(SystemPens.ControlDark,
						x + 3,y + 5,x,y);
					g.DrawLine(SystemPens.ControlDark,
						x + 7,y,x,y);
					break;
			}
		}

		/// <summary>
		/// Always drawn in black with the grid's font, centred, on one line with an ellipsis.
		/// Nothing is drawn when either dimension is 4 pixels or less.
		/// </summary>
		public void DrawText(string text)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			if (Bounds.Width <= 4 || Bounds.Height <= 4)
			{
				return;
			}
			Rectangle cb = Bounds;
			cb.Inflate(-2, -2);
			using(StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;
				_graphics.DrawString(text, _grid.Font, Brushes.Black, cb,
					format);
			}
		}
	}
}
