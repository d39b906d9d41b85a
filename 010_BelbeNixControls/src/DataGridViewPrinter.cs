/*
 * Prints the rows of a DataView as a ruled grid, one page per call, taking column count, header
 * texts, fonts, colours and alignment from a DataGridView. PaintPage is meant for a PrintPage
 * handler: it draws the header band and then the rows of the page chosen by PageNumber, which
 * nothing here advances. It returns whether rows remain after that page. Row height is the data
 * font size plus a fixed leeway, and every column gets an equal share of the margin width.
 * DrawRows records each row's bottom edge in _lines, and DrawGridLines then rules the grid from
 * those edges.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace BelbeNix.Controls
{
	/// <summary>
	/// To print a DataViewGrid object, you can use this
	/// class.
	/// </summary>
	public class DataGridViewPrinter
	{
        /// <summary>
        /// The rows printed; indices go into this view, so its sort and filter decide order and
        /// page contents.
        /// </summary>
        DataView _dataView = null;
        /// <summary>
        /// Read only as the header-text fallback in DrawHeader.
        /// </summary>
        DataTable _table = null; // In case of the DataGridView is empty.

        DataGridView _dataGridView = null;

        /// <summary>
        /// Points added to a font size to get the height of a header or row band.
        /// </summary>
        const int kVerticalCellLeeway = 10;

        Rectangle _margin;

        /// <summary>
        /// One-based; DrawRows skips (PageNumber - 1) * rowsPerPage rows before drawing.
        /// </summary>
        public int PageNumber = 1;

		/// <summary>
		/// Boxed float bottoms of the row bands on the current page, cleared and refilled by each
		/// DrawRows call and read by DrawGridLines.
		/// </summary>
		ArrayList _lines = new ArrayList();

		/// <summary>
		/// For example, a largest header font of 12 points gives a band of 22.
		/// </summary>
		float HeaderHeight
		{
			get
			{
				return LargestSizeInPoints() + kVerticalCellLeeway;
			}
		}

		// Use the font that is cached for data, because it 
		//is certain.
		Font DataFont
		{
			get
			{
				return _dataGridView.DefaultCellStyle.Font;
			}
		}

		public DataGridViewPrinter(DataView dataView,
			DataGridView dataGridView)
		{
			_dataView = dataView;
			_dataGridView = dataGridView;
            _table = dataView.Table;
		}

        /// <summary>
        /// Supported in case of the DataGridView is empty.
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="dataGridView">DataGridView</param>
        public DataGridViewPrinter(DataTable dataTable,
            DataGridView dataGridView)
        {
            _dataView = dataTable.DefaultView;
            _dataGridView = dataGridView;
            _table = dataTable;
        }
	
		/// <summary>
		/// Any exception is shown in a message box and reported as false, which ends the page
		/// sequence.
		/// </summary>
		public bool PaintPage(PrintPageEventArgs e, Rectangle margin)
		{
            Graphics g = e.Graphics;

            _margin = margin;

			try
			{
				DrawHeader(g);
				return DrawRows(g);
			}
			catch ( Exception exc)
			{
				MessageBox.Show(exc.Message.ToString());
				return false;
					
			}
		}

		/// <summary>
		/// For example, margin height 1000, header band 22 and a 10-point data font give (1000 -
		/// 22) / 20 = 48.9, floored to 48 rows.
		/// </summary>
		int RowsPerPage(Rectangle margin )
		{
			return (int)Math.Floor((margin.Height - HeaderHeight) /
				(DataFont.SizeInPoints + kVerticalCellLeeway));
		}

		/// <summary>
		/// For example, 100 rows at 48 per page give ceil(2.08) = 3 pages.
		/// </summary>
		public int PageCount(Rectangle margin)
		{
			return (int)Math.Ceiling((float)_dataView.Count /
				(float)RowsPerPage(margin));
		}

		/// <summary>
		/// Starts from the grid-wide header font and raises the value for any column whose header
		/// cell sets its own font; columns without one are skipped.
		/// </summary>
		float LargestSizeInPoints()
		{
			float largest = _dataGridView.ColumnHeadersDefaultCellStyle.Font.SizeInPoints;
      
			foreach (DataGridViewColumn column in _dataGridView.Columns)
			{
				if (column.HeaderCell.Style.Font != null)
				{
					if (column.HeaderCell.Style.Font.SizeInPoints > largest)
					{
						largest = column.HeaderCell.Style.Font.SizeInPoints;
					}
				}
			}
			return largest;
		}

		private void DrawHeader(Graphics g)
		{
            using (SolidBrush sb = new SolidBrush(_dataGridView.RowHeadersDefaultCellStyle.ForeColor))
            using (SolidBrush sbHeader = new SolidBrush(_dataGridView.RowHeadersDefaultCellStyle.BackColor))
            using (Pen p = new Pen(_dataGridView.GridColor, 1))
            using (StringFormat format = new StringFormat())
            {
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap |
                    StringFormatFlags.LineLimit;

                // Integer division, so leftover pixels stay blank at the right: 1000 / 3 gives 333
                // per column.
                int columnWidth = _margin.Width / _dataGridView.Columns.Count;
                float step = _margin.Left;

                RectangleF r = new RectangleF();
                r.X = _margin.Left;
                r.Y = _margin.Top;
                r.Height = LargestSizeInPoints() + kVerticalCellLeeway;
                r.Width = _margin.Width;
                g.FillRectangle(sbHeader, r);

                for (int colCounter = 0;
                        colCounter < _dataGridView.Columns.Count; colCounter++)
                {
                    string header;
                    // If reading the header text throws, the table column at the same index
                    // supplies the text.
                    try
                    {
                        header = _dataGridView.Columns[colCounter].HeaderText;
                    }
                    catch (Exception ex)
                    {
                        header = _table.Columns[colCounter].ToString();
                    }

                    // The text box uses each column's own inherited font height, not the band
                    // height.
                    RectangleF r3 = new RectangleF(step, _margin.Top,
                        columnWidth, _dataGridView.Columns[colCounter]
                        .InheritedStyle.Font.SizeInPoints + kVerticalCellLeeway);

                    g.DrawString(header,
                        _dataGridView.Columns[colCounter].InheritedStyle.Font, sb, r3, format);

                    step += columnWidth;
                }
            }
		}

		bool DrawRows(Graphics g)
        {
            _lines.Clear();
			int top = _margin.Top;
			int rowsPerPage = RowsPerPage(_margin);
			// Index in the view of this page's first row, e.g. page 3 at 48 rows per page starts
			// at 96.
			int rowOfPage = (PageNumber - 1) * rowsPerPage;
			int columnCount = _dataGridView.Columns.Count;

			using (SolidBrush sb = new SolidBrush(_dataGridView.DefaultCellStyle.ForeColor))
			using (SolidBrush defaultCellStyleSb = new SolidBrush(_dataGridView.DefaultCellStyle.BackColor))
			using (SolidBrush alternatingRowsDefaultCellStyleSb = new
				SolidBrush(_dataGridView.AlternatingRowsDefaultCellStyle.BackColor))
			using (StringFormat format = new StringFormat())
			{
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap |
					StringFormatFlags.LineLimit;

				int columnWidth = _margin.Width / _dataGridView.Columns.Count;
				RectangleF r = new RectangleF(0, 0, 0, 0);

				// Stops at page capacity or at the end of the view, whichever comes first.
				for (int rowCounter = 0;
					rowCounter < rowsPerPage && rowOfPage +
					rowCounter < _dataView.Count;
					rowCounter++)
				{
					int actualRow = rowOfPage + rowCounter;
					DataRowView row = (DataRowView)_dataView[actualRow];

                    r.X = _margin.Left;
					r.Y = _margin.Top + rowCounter * (DataFont.SizeInPoints +
						kVerticalCellLeeway) + HeaderHeight;
					r.Height = DataFont.SizeInPoints + kVerticalCellLeeway;
					r.Width = _margin.Width;
					// Stored as a float; DrawGridLines unboxes each entry as float, so another
					// type here would fail there.
					_lines.Add(r.Bottom);

					// Shading follows the position on the page, so every page starts with the
					// default back colour.
					if (rowCounter % 2 == 0)
					{
						g.FillRectangle(defaultCellStyleSb, r);
					}
					else
					{
						g.FillRectangle(alternatingRowsDefaultCellStyleSb , r);
					}

					for (int colCounter = 0; colCounter < columnCount;
						colCounter ++)
					{
						// Calculate the left of the current cell.
						int left = _margin.Left + _margin.Width *
							colCounter / columnCount;

						RectangleF r3 = new RectangleF(left, r.Y,
							columnWidth, r.Height);

						string toPrint = row[colCounter].ToString();

						// Double and Int32 values in text box columns use the column's format
						// string and provider; other values use ToString.
						if (_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn != null && row[colCounter] is Double)
							toPrint = ((Double)row[colCounter]).ToString((_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn).DefaultCellStyle.Format,
								(_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn).DefaultCellStyle.FormatProvider);

						if (_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn != null && row[colCounter] is Int32)
							toPrint = ((Int32)row[colCounter]).ToString((_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn).DefaultCellStyle.Format,
								(_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn).DefaultCellStyle.FormatProvider);

						// Only the horizontal part of the alignment is used; the vertical part is
						// ignored.
						if (_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn != null)
						{
							switch ((_dataGridView.Columns[colCounter] as DataGridViewTextBoxColumn).DefaultCellStyle.Alignment)
							{
								case DataGridViewContentAlignment.TopLeft:
								case DataGridViewContentAlignment.MiddleLeft:
								case DataGridViewContentAlignment.BottomLeft:
									format.Alignment = StringAlignment.Near;
									break;
								case DataGridViewContentAlignment.TopCenter:
								case DataGridViewContentAlignment.MiddleCenter:
								case DataGridViewContentAlignment.BottomCenter:
									format.Alignment = StringAlignment.Center;
									break;
								case DataGridViewContentAlignment.TopRight:
								case DataGridViewContentAlignment.MiddleRight:
								case DataGridViewContentAlignment.BottomRight:
									format.Alignment = StringAlignment.Far;
									break;
							}
						}

						g.DrawString(toPrint,
							DataFont, sb, r3, format);
						// The StringFormat is shared by all cells, so alignment is reset before
						// the next one.
						format.Alignment = StringAlignment.Near;
					}
					// After the loop this is the bottom of the last row drawn, the lower end of
					// the vertical lines; with no rows it stays at the margin top.
					top = (int)r.Bottom;
				}

				DrawGridLines(g, _lines, columnWidth, top);
			}

            // For example, 100 rows at 48 per page: page 2 gives 96 < 100, true; page 3 gives 144,
            // false.
            return (rowOfPage + rowsPerPage < _dataView.Count);
		}

		/// <summary>
		/// Draws a horizontal line at each recorded row bottom and vertical lines from the margin
		/// top to bottom; nothing is drawn when cell borders are off.
		/// </summary>
		private void DrawGridLines(Graphics g, ArrayList lines,
			int columnWidth, int bottom)
		{
			if (_dataGridView.CellBorderStyle ==
				DataGridViewCellBorderStyle.None)
			{
				return;
			}

			using (Pen p = new Pen(_dataGridView.GridColor, 1))
			{
				for (int counter = 0; counter < lines.Count; counter++)
				{
					g.DrawLine(p, _margin.Left, (float)lines[counter],
						_margin.Right, (float)lines[counter]);
				}

				// Runs to Count inclusive, so the right edge of the last column also gets a line.
				for (int counter = 0;
					counter <= _dataGridView.Columns.Count;
					counter++)
				{
					// El left de la columna.
					float left = _margin.Left + _margin.Width *
						counter / _dataGridView.Columns.Count;

					g.DrawLine(p, left, _margin.Top,
						left, bottom);
				}
			}
		}
   
	}
}
