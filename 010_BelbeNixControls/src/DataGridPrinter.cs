/*
 * Prints a DataView one page per call, laid out from a DataGridTableStyle. Each page has a header
 * band of column titles, then rows of equal height with alternating backgrounds, then optional
 * grid lines. The caller sets PageNumber before each PaintPage call. The page's first row is
 * derived from PageNumber and the rows per page, and the returned flag tells whether rows remain.
 * All columns share the margin width equally.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Report GDI+ printer for DataTables.
	/// </summary>
	public class DataGridPrinter
	{
		/// <summary>
		/// One-based. PaintPage reads this value but never advances it.
		/// </summary>
		public int PageNumber = 1;

		/// <summary>
		/// Holds the bottom edges of the rows drawn on the current page. DrawRows refills it on
		/// every call, and the list is used for the horizontal grid lines.
		/// </summary>
		ArrayList _lines = new ArrayList();
		DataView _view;
		DataTable _table;
		DataGridTableStyle _tableStyle;
		const int kVerticalCellLeeway = 10;
		Rectangle _margin;

		public DataGridPrinter(DataView dataView, DataGridTableStyle tableStyle)
		{
			_view = dataView;
			_tableStyle = tableStyle;
			_table = dataView.Table;
		}

		public DataGridPrinter(DataTable dataTable, DataGridTableStyle tableStyle)
		{
			_view = dataTable.DefaultView;
			_tableStyle = tableStyle;
			_table = dataTable;
		}

		public bool PaintPage(PrintPageEventArgs e, Rectangle margin)
		{
			Graphics g = e.Graphics;
			_margin = margin;

			try
			{
				DrawHeader(g);
				return DrawRows(g);
			}
			catch (Exception ex)
			{
				// Any drawing failure is shown in a message box and ends printing by returning
				// false.
				MessageBox.Show(ex.Message.ToString());
				return false;
			}
		}

		private int RowsPerPage(Rectangle margin)
		{
			// Each row, like the header, is the font size in points plus 10 tall. For example, a
			// 1000-high margin with a 10-point font gives (1000 - 20) / 20 = 49 rows.
			return (int)Math.Floor((margin.Height - HeaderHeight) / 
				(DataFont.SizeInPoints + kVerticalCellLeeway));
		}

		public int PageCount(Rectangle margin)
		{
			// For example, 100 rows at 49 per page give 3 pages.
			return (int)Math.Ceiling((float)_view.Count / (float)RowsPerPage(margin));
		}

		private Font DataFont
		{
			// Rows are drawn in the header font as well, so row height equals header height.
			get { return _tableStyle.HeaderFont; }
		}

		private float HeaderHeight
		{
			get
			{
				return _tableStyle.HeaderFont.SizeInPoints + kVerticalCellLeeway;
			}
		}

		private void DrawHeader(Graphics g)
		{
			using (SolidBrush data = new SolidBrush(_tableStyle.HeaderForeColor))
			using (SolidBrush header = new SolidBrush(_tableStyle.HeaderBackColor))
			using (Pen grid = new Pen(_tableStyle.GridLineColor, 1f))
			using (StringFormat format = new StringFormat())
			{
				// Memorize common printing data
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;

				// Integer division: a 1000-wide margin with 3 columns gives header cells 333 wide.
				int width = _margin.Width / _tableStyle.GridColumnStyles.Count;
				float left = _margin.Left;

				RectangleF rect = new RectangleF();
				rect.X = _margin.Left;
				rect.Y = _margin.Top;
				rect.Height = _tableStyle.HeaderFont.SizeInPoints + kVerticalCellLeeway;
				rect.Width = _margin.Width;

				// Fill background
				g.FillRectangle(header, rect);

				for(int i = 0; i<_tableStyle.GridColumnStyles.Count; ++i)
				{
					// If reading a column style's header text throws, the DataTable column at the
					// same index supplies the title instead.
					string text;

					// The Work Around
					try
					{ text = _tableStyle.GridColumnStyles[i].HeaderText; }
					catch
					{ text = _table.Columns[i].ToString(); }

					RectangleF rct = new RectangleF(left, 
						_margin.Top,
						width,
						_tableStyle.HeaderFont.SizeInPoints + kVerticalCellLeeway);
					g.DrawString(text, _tableStyle.HeaderFont, data, rct, format);
					left += width;
				}
			}
		}

		private bool DrawRows(Graphics g)
		{
			_lines.Clear();

			int top = _margin.Top;
			int rowsPerPage = RowsPerPage(_margin);
			// For example, page 2 with 49 rows per page starts at row 49.
			int start = (PageNumber - 1) * rowsPerPage;

			int width = _margin.Width / _tableStyle.GridColumnStyles.Count;
			int gridColumnCount = _tableStyle.GridColumnStyles.Count;

			using (SolidBrush data = new SolidBrush(_tableStyle.ForeColor))
			using (SolidBrush bk1 = new SolidBrush(_tableStyle.BackColor))
			using (SolidBrush bk2 = new SolidBrush(_tableStyle.AlternatingBackColor))
			using (StringFormat format = new StringFormat())
			{
				// Memorize common printing data
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;

				RectangleF rect = new RectangleF(0, 0, 0, 0);
				for (int k = 0; k < rowsPerPage && start + k < _view.Count; ++k)
				{
					int i = start + k;
					DataRowView row = _view[i];

					// Map RowStack.Bounds rect
					rect.X = _margin.Left;
					// Rows stack below the header band. Because k counts rows on this page, every
					// page's first row gets BackColor.
					rect.Y = _margin.Top + k * (DataFont.SizeInPoints + kVerticalCellLeeway) + HeaderHeight;
					rect.Height = DataFont.SizeInPoints + kVerticalCellLeeway;
					rect.Width = _margin.Width;
					_lines.Add(rect.Bottom);

					// Draw next row background
					if (k % 2 == 0)
						g.FillRectangle(bk1, rect);
					else
						g.FillRectangle(bk2, rect);

					for (int inc = 0; inc < gridColumnCount; ++inc)
					{
						// Left edges are computed from the full width each time, so rounding does
						// not add up. With a width of 1000 and 3 columns they fall 0, 333 and 666
						// past the margin, matching the vertical grid lines.
						int left = _margin.Left + (_margin.Width * inc) / gridColumnCount;
						// Map a single cell rect
						RectangleF rctColumn = new RectangleF(left, rect.Y, width, rect.Height);

						DataGridTextBoxColumn c = _tableStyle.GridColumnStyles[inc] as DataGridTextBoxColumn;
						object cell = row[_tableStyle.GridColumnStyles[inc].MappingName];

						// DBNull prints as an empty string. Doubles and ints in text box columns
						// are reformatted with the column's Format and FormatInfo.
						string strData = cell.ToString();

						if (c != null && cell is System.Double)
						{
							strData = ((System.Double)cell).ToString(c.Format, c.FormatInfo);
						}
						else if (c != null && cell is System.Int32)
						{
							strData = ((System.Int32)cell).ToString(c.Format, c.FormatInfo);
						}

						if (c != null)
						{
							switch (c.Alignment)
							{
								case HorizontalAlignment.Left:
									format.Alignment = StringAlignment.Near;
									break;

								case HorizontalAlignment.Center:
									format.Alignment = StringAlignment.Center;
									break;

								case HorizontalAlignment.Right:
									format.Alignment = StringAlignment.Far;
									break;
							}
						}

						g.DrawString(strData, DataFont, data, rctColumn, format);
						// Alignment is reset so that a column that is not a text box column draws
						// left-aligned instead of inheriting the previous cell's alignment.
						format.Alignment = StringAlignment.Near;
					} // for(inc) - next cell

					top = (int)rect.Bottom;
				}
				DrawGridLines(g, _lines, width, top);
                // True when rows remain after this page. With 100 rows at 49 per page, page 2
                // gives 98 < 100, which is true; page 3 gives 147 < 100, which is false.
                return ((start + rowsPerPage) < _view.Count);
			}
		}

		private void DrawGridLines(Graphics g, ArrayList lines, int columnwidth, int bottom)
		{
			if(_tableStyle.GridLineStyle==DataGridLineStyle.None)
				return;
			using(Pen grid = new Pen(_tableStyle.GridLineColor, 1f))
			{
				for(int i = 0;i<lines.Count;i++)
					g.DrawLine(grid, _margin.Left, (float)lines[i], _margin.Right, (float)lines[i]);
			    // There is one more vertical line than there are columns, which closes the right
			    // edge. Vertical lines run from the top of the header band to the bottom of the
			    // last row, or have no length when the page has no rows. Horizontal lines fall
			    // only under each row.
			    for(int i = 0; i <= _tableStyle.GridColumnStyles.Count; ++i)
			    {
			        float columnleft = _margin.Left + _margin.Width * i / _tableStyle.GridColumnStyles.Count;
				    g.DrawLine(grid, columnleft, _margin.Top, columnleft, bottom);
                }
			}
		}
	}
}
