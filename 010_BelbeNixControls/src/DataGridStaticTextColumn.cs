using System;
using System.Windows.Forms;
using System.Drawing;

namespace BelbeNix.Controls {
	/// <summary>
	/// This custom DataGridColumn is Read-Only. The cell cannot be edited, no textboxes will be
	/// opened, etc.  Data results are strictly display.
	/// 
	/// DataAlignment sets the alignment of the data separately from the column header alignment,
	/// for example when the header is long but only numeric data appears underneath that header.
	/// 
	/// --Example: Right-Aligns the data output:
	/// 
	/// namespace MyProject {
	///		public class RightAlignText : DataGridStaticTextColumn{
	///			public RightAlignText() : base(){
	///				DataAlignment = HorizontalAlignment.Right;
	///			}
	///		}
	/// }
	/// </summary>
	public class DataGridStaticTextColumn : DataGridTextBoxColumn
	{
		/// <summary>
		///		The alignment of the data, which is different from the
		///		header text.
		/// </summary>
		private HorizontalAlignment _dataAlign;

		/// <summary>
		/// This function overrides the Edit function so that the cells in this column can't be edited.
		/// </summary>
		protected override void Edit( CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible ) {}

		/// <summary>
		///		Get/Set the alignment of the data, which will be different
		///		from the header text.
		/// </summary>
		public HorizontalAlignment DataAlignment {
			get
			{
				return _dataAlign;
			}
			set
			{
				_dataAlign = value;
			}
		}

		/// <summary>
		/// This function overrides the Paint function so that we can draw the data differently
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight) 
		{
			string text = GetText(GetColumnValueAtRow(source, rowNum));
			int borderWidth = 1;
			Rectangle gridCell = bounds;

			using (StringFormat GridCellFormat = new StringFormat())
			{
				if (alignToRight)
				{
					GridCellFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}

				switch (DataAlignment)
				{
					case HorizontalAlignment.Right:
						GridCellFormat.Alignment = StringAlignment.Far;
						break;

					case HorizontalAlignment.Left:
						GridCellFormat.Alignment = StringAlignment.Near;
						break;

					case HorizontalAlignment.Center:
						GridCellFormat.Alignment = StringAlignment.Center;
						break;
				}

				GridCellFormat.FormatFlags |= StringFormatFlags.NoWrap;
				
				// Paint the rectangle in the desired backcolor and forecolor
				g.FillRectangle(backBrush, gridCell);
				// The text is moved down two border widths so it does not touch the cell's top
				// edge.
				gridCell.Offset(0, borderWidth * 2);
				gridCell.Height -= borderWidth * 2;
				g.DrawString(text, DataGridTableStyle.DataGrid.Font, foreBrush, gridCell, GridCellFormat);
			}
		}

		/// <summary>
		///		Returns the text to show for the value in a cell.
		///		Any cell with a DBNull.Value is replaced with NullText; formattable
		///		values use the column's Format.
		/// </summary>
		private string GetText(object value) 
		{
			if ((value is System.DBNull))
			{
				return NullText;
			}

			// When formatting with the column's Format throws, the value's plain ToString is used
			// instead.
			if ((Format != null) && (Format.Length != 0) && (value is IFormattable))
			{
			  
				try
				{
					return ((IFormattable)value).ToString(Format, FormatInfo);
				}
				catch(Exception)
				{}
			}

			if (value != null)
				return value.ToString();
			
			return "";
		}
	}
}
