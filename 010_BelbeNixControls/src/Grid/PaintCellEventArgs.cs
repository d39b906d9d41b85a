/*
 * Carries the paint state of one grid cell for the PaintCell event and provides helpers that draw
 * that cell. The grid creates an instance with a Graphics, then calls NewState for each cell to
 * set the row, column, format (read from the View) and bounds. The bounds are either passed in or
 * computed from the grid's column and row geometry. BackColor and ForeColor work out colors from
 * the edit, selection, focus and format state, and DrawBackground, DrawText and the two highlight
 * variants paint with those colors. The highlight methods split the text into runs drawn side by
 * side, bold where it matches case-insensitively, and drawString cuts each run at the cell's right
 * edge.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// Provides data for the PaintCell event of the Grid class.
	/// </summary>
	public class PaintCellEventArgs : EventArgs
	{
		/// <summary>
		/// View row and column of the cell currently described; only NewState sets them, so one
		/// instance can be reused cell after cell.
		/// </summary>
		private int _row;
		private int _column;
		private Graphics _graphics;
		private Grid _grid;
		/// <summary>
		/// Fetched from the grid's View in NewState; it supplies the colors, font and StringFormat
		/// used by every draw helper.
		/// </summary>
		CellFormat _format;
		Rectangle _bounds;
		/// <summary>
		/// NewState does not touch this flag, so it keeps its value from one cell to the next
		/// unless someone resets it.
		/// </summary>
		bool _handled;

		public PaintCellEventArgs(Grid grid, Graphics graphics)
		{
			_graphics = graphics;
			_grid = grid;
		}

		/// <summary>
		/// Uses the bounds exactly as the caller passes them; only the format is looked up.
		/// </summary>
		internal void NewState(int row, int column, Rectangle bounds)
		{
			_row = row;
			_column = column;
			_format = _grid.View.GetFormat(_row, _column);
			_bounds = bounds;
		}

		internal void NewState(int row, int column, int xoffs, int yoffs)
		{
			_row = row;
			_column = column;
			_format = _grid.View.GetFormat(_row, _column);
			// Bounds are the column's left plus xoffs and the row's top plus yoffs, sized to that
			// column's width and row's height; e.g. column left 120, xoffs -40 and width 80 give X
			// 80 with the right edge at 160.
			_bounds = new Rectangle(_grid.GetColumnLeft(_column) + xoffs,
				_grid.GetRowTop(_row) + yoffs,
				_grid.GetColumnWidth(_column),
				_grid.GetRowHeight(_row));
		}

		public bool HasColorFormat
		{
			// Any back color other than White counts as a custom format color; this decides
			// whether selected cells keep the format color and whether ForeColor switches to
			// ContrastColor.
			get { return _format.BackColor != System.Drawing.Color.White; }
		}

		/// <summary>
		/// Indicates whether the event has been handled. If so, default behavior
		/// is not performed.
		/// </summary>
		public bool Handled
		{
			get { return _handled; }
			set { _handled = value; }
		}

		/// <summary>
		/// Gets the view row for the cell that hit-tests the point.
		/// </summary>
		public int Row
		{
			get { return _row; }
		}

		/// <summary>
		/// Gets the view column for the cell that hit-tests the point.
		/// </summary>
		public int Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Gets the grid being hit-tested.
		/// </summary>
		public Grid Grid
		{
			get { return _grid; }
		}

		/// <summary>
		/// Gets the graphics object in which to draw parts of the cell.
		/// </summary>
		public Graphics Graphics
		{
			get { return _graphics; }
		}

		public CellFormat Format
		{
			get { return _format; }
		}

		/// <summary>
		/// Gets the region that the cell comprises in client coordinates.
		/// </summary>
		public Rectangle Bounds
		{
			get { return _bounds; }
		}

		public Color BackColor
		{
			get
			{
				// Checks run in order and the first match wins: the edited cell, then any other
				// cell of the edited row (format color, so row editing overrides selection
				// coloring), then selection, then the plain format color.
				if (_grid.IsBeingEdited(Row, Column))
				{
					//Painting above causes the editor to not redraw its corner
					return _grid.BackColor;
				}
				else if (_grid.IsRowBeingEdited(Row))
				{
					return _format.BackColor;
				}
				else if (_grid.IsSelected(Row, Column))
				{
					// For a selected cell a custom format color beats the system colors; otherwise
					// Highlight is used when the grid has focus and Control when it does not.
					if (HasColorFormat)
					{
						return _format.BackColor;
					}
					else if (_grid.Focused)
					{
						return Color.FromKnownColor(KnownColor.Highlight);
					}
					return Color.FromKnownColor(KnownColor.Control);
				}
				else
				{
					return _format.BackColor;
				}
			}
		}
      
		private Color ContrastColor(Color color)
		{

			// Darkness is one minus the luma from weights 0.299/0.587/0.114 over 0-255 channels,
			// so white gives 0 and black gives 1; pure blue (0,0,255) has luma 29.07 and darkness
			// about 0.886, so it gets light text.
			double darkness = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
			int value;
			// Light backgrounds get black text (gray 90 if selected); dark backgrounds get gray
			// 200 (white if selected).
			if (darkness < 0.5)
			{
				value = _grid.IsSelected(Row, Column) ? 90 : 0;
			}
			else
			{
				value = _grid.IsSelected(Row, Column) ? 255 : 200;
			}
						
			return Color.FromArgb(value, value, value);
		}

		public Color ForeColor
		{
			get
			{
				// Selected cells use a contrast color against BackColor when colored, otherwise
				// HighlightText when focused or WindowText when not; unselected cells use contrast
				// only when colored, otherwise the format's own Color.
				if (_grid.IsSelected(Row, Column))
				{
					if (HasColorFormat)
					{
						return ContrastColor(BackColor);
					}
					else if (_grid.Focused || HasColorFormat)
					{
						return Color.FromKnownColor(KnownColor.HighlightText);
					}
					else
					{
						return Color.FromKnownColor(KnownColor.WindowText);
					}

				}
				else
				{
					return HasColorFormat ? ContrastColor(BackColor) : _format.Color;
				}
			}
		}

		public string Text
		{
			// Read from the grid on each access rather than stored, so it always follows the
			// current row and column.
			get { return _grid.CellText(_row, _column); }
		}

		public void DrawBackground()
		{
			Color color = BackColor;
			// The fill is skipped when it would match the grid's own background, except for the
			// edited cell, which BackColor paints in the grid BackColor.
			if (color != _grid.BackColor || _grid.IsBeingEdited(Row, Column))
			{
				using (SolidBrush brush = new SolidBrush(color))
				{
					Graphics.FillRectangle(brush, Bounds);
				}
			}
		}

		public void DrawText(string text)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			// The 1-pixel inset on each side leaves no room to draw when the bounds are 2 pixels
			// or smaller.
			if (Bounds.Width <= 2 || Bounds.Height <= 2)
			{
				return;
			}
			Rectangle cb = Bounds;
			cb.Inflate(-1, -1);
			using (SolidBrush brush = new SolidBrush(ForeColor))
			{
				// Wrapping, alignment and trimming all come from the format's StringFormat,
				// applied inside the inset rectangle.
				_graphics.DrawString(text, _format.Font, brush, cb,
					_format.StringFormat);
			}
		}

        public void DrawTextWithHighLight2(string text, string highlightWords)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }
            if (Bounds.Width <= 2 || Bounds.Height <= 2)
            {
                return;
            }
            // Both the text and the highlight list are split on space, tab and newline with empty
            // entries dropped, so each word is tested on its own against each highlight term.
            string[] arrHighLightWords = highlightWords.Split(new char[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[] arrWords = text.Split(new char[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries); // split word with ' ' tag
            int nextX = 0;
            int stringWidth = 0;
            Color foreColor = ForeColor;
            // The bold font is created here and disposed at the end of the method; the normal font
            // belongs to the format and is not disposed.
            Font boldFont = new Font(_format.Font, FontStyle.Bold);
            string subString = "";
            Font normalFont = _format.Font;
            int spaceWidth = (int)Math.Round(_graphics.MeasureString(" ", normalFont, new PointF(0, 0), new StringFormat(_format.StringFormat)).Width, 0);

          
            Rectangle subRect;
            int idx = -1;
            Rectangle rect = Bounds;
            rect.Inflate(-1, -1);
            Color color = ForeColor; bool bHasHighlight=false;
            // nextX advances by each run's measured width as returned by drawString; no separate
            // space width is added between words.
            foreach (string word in arrWords)
            {
                 bHasHighlight = false;
                string wordLower = word.ToLower();
                // find each word has highlight word
                foreach (string highlightWord in arrHighLightWords)
                {
                    string currLightWord = highlightWord.ToLower();
                    // Lower-casing both sides makes the match case-insensitive; only the first
                    // occurrence within the word is used, and the break below stops at the first
                    // highlight term that matches.
                    idx = wordLower.IndexOf(currLightWord);
                    int currLen = currLightWord.Length;
                    if (idx > -1)
                    {
                        // Example: word "Foobar" with term "foo" gives idx 0, so "Foo" is drawn
                        // bold and "bar" normal; "xfoo" gives idx 1, so "x" is normal, "foo" bold
                        // and the rest empty.
                        if (idx == 0)  // found highlight at start of current word
                        {
                            
                          subString = word.Substring(idx, currLen);  // got subString to draw with highlight words
                          stringWidth = (int)Math.Round(_graphics.MeasureString(subString, boldFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);                          
                          // Highlight pieces get the full inner width as their rectangle;
                          // drawString trims it at the cell's right edge.
                          subRect = new Rectangle(rect.X + nextX, rect.Y, rect.Width, rect.Height);
                          nextX += drawString(subString , boldFont, color, subRect, _format.StringFormat);

                          subString = word.Substring(idx + currLen);  // got rest of the word to draw with normal font
                          stringWidth = (int)Math.Round(_graphics.MeasureString(subString, normalFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
                          subRect = new Rectangle(rect.X + nextX, rect.Y, rect.Width, rect.Height);
                          nextX += drawString(subString, normalFont, foreColor, subRect, _format.StringFormat);
                        }
                        else  //  idx >= 1
                        {
                             subString = word.Substring(0, idx);  // get subString before highlight word to draw
                             stringWidth = (int)Math.Round(_graphics.MeasureString(subString, normalFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
                             subRect = new Rectangle(rect.X + nextX, rect.Y, rect.Width, rect.Height);
                             nextX += drawString(subString, normalFont, foreColor,subRect, _format.StringFormat);

                             subString = word.Substring(idx, currLen);  // got subString to draw with highlight words
                             stringWidth = (int)Math.Round(_graphics.MeasureString(subString, boldFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
                             subRect = new Rectangle(rect.X + nextX, rect.Y, rect.Width, rect.Height);
                             nextX += drawString(subString , boldFont, color, subRect, _format.StringFormat);

                             subString = word.Substring(idx + currLen);  // got rest of the word to draw with normal font
                             stringWidth = (int)Math.Round(_graphics.MeasureString(subString, normalFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
                             subRect = new Rectangle(rect.X + nextX, rect.Y, rect.Width, rect.Height);
                             nextX += drawString(subString, normalFont, foreColor, subRect, _format.StringFormat);
                        }
                        bHasHighlight = true;
                        break;
                    }
                }
                // if no highlight for the whole word, draw the word with normal font and foreColor
                if (!bHasHighlight)
                {
                    subString = word;
                    stringWidth = (int)Math.Round(_graphics.MeasureString(subString, normalFont, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
                    // Plain words get a rectangle exactly as wide as their measured width, also
                    // trimmed by drawString if it runs past the right edge.
                    subRect = new Rectangle(rect.X + nextX, rect.Y, stringWidth, rect.Height);
                    nextX += drawString(subString, normalFont, foreColor, subRect, _format.StringFormat);
                }
            } // foreach
            boldFont.Dispose();
        } // DrawTextWithHighLight2
        
        /// <summary>
        /// Draws one run and returns its measured width so the caller can place the next run; the
        /// width is returned even when nothing is drawn, so later runs keep moving right and are
        /// skipped as well.
        /// </summary>
        private int drawString(string txt, Font font, Color color, Rectangle rect, StringFormat stringFormat)
        {
            int nWidth = rect.Width;
            // Runs that start at or past the right edge of Bounds are not drawn, and runs that
            // cross it are cut to the remaining width; e.g. Bounds X 10 and width 100 (edge 110)
            // with a run at X 90 and width 50 give width 20.
            if (rect.X >= (Bounds.X + Bounds.Width))
            {
                nWidth = -1;
            }
            else if (rect.X < (Bounds.X + Bounds.Width))
            {
                if ((rect.X + rect.Width) > (Bounds.X + Bounds.Width))
                {
                    nWidth = (Bounds.X + Bounds.Width) - rect.X;
                    if (nWidth > rect.Width)
                    {
                        nWidth = rect.Width;
                    }
                }
            }
            if (nWidth > -1)
            {
                rect.Width = nWidth;
                using (SolidBrush brush = new SolidBrush(color))
                {
                    _graphics.DrawString(txt, font, brush, rect, stringFormat);
                }
            }
            return (int)Math.Round(_graphics.MeasureString(txt, font, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
        }

		/// <summary>
		/// Unlike the word-based variant above, treats highlightWord as one phrase with its spaces
		/// included and marks each occurrence across the whole text.
		/// </summary>
		public void DrawTextWithHighLight(string text, string highlightWord)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			if (Bounds.Width <= 2 || Bounds.Height <= 2)
			{
				return;
			}

            // A phrase made only of spaces falls back to plain DrawText.
            if (highlightWord.Replace(" ","").Length==0)
            {
                DrawText(text);
                return;
            }
            // setup rectangle to draw
            Rectangle rect = Bounds;
            rect.Inflate(-1, -1);

            // convert to lower for caseinsensitive compare
            string textLower = text.ToLower();
            string highlightWordLower = highlightWord.ToLower();
            
            // to highlight search keyword, change the look
            Font fontBold = new Font(_format.Font, FontStyle.Bold);

            // substring to draw
            string substring = "";

            // font to draw 
            Font fontNormal = _format.Font;

            // calculate x
            int x = 0;
            Rectangle subRect;
            int idx = -1;
            int spaceWidth = (int)Math.Round(_graphics.MeasureString(" ", fontNormal, new PointF(0f, 0f), new StringFormat(_format.StringFormat)).Width, 0);
            int w = 0;

            // foreColor
            Color foreColor = ForeColor;
            // Each pass removes one run from the front of text: the text before the next match,
            // the match itself, or the whole remainder once no match is left, so the loop always
            // ends.
            while (textLower.Length > 0)
            {
                // colors to highlight
                fontNormal = _format.Font;
                Color currColor = ForeColor;

                idx = textLower.IndexOf(highlightWordLower);
                if (idx ==-1)
                {
                    substring = text;
                }
                else
                {
                    substring = text.Substring(0, idx); // text before the search keyword
                }
                // text starts with the search keyword, draw it bold
                if (substring.Length == 0)
                {
                    // The slice is taken from text, so the original casing is drawn; e.g. text
                    // "Foobar foo" with phrase "foo" draws "Foo" bold, then "bar " normal, then
                    // "foo" bold, and text becomes empty.
                    substring = text.Substring(0, highlightWordLower.Length);
                    if (highlightWordLower.Length == text.Length)
                    {
                        text = "";
                        textLower = "";
                    }
                    else
                    {
                        text = text.Substring(highlightWordLower.Length);
                        textLower = textLower.Substring(highlightWordLower.Length);
                    }
                    fontNormal = fontBold;
                    // The match keeps the normal text color; only the bold font sets it apart.
                    currColor = foreColor;
                }
                else if(idx == -1)// search key word not found, end loop
                {
                    text = "";
                    textLower = "";
                }
                else // found search keyword, continue from it
                {                    
                    // Both strings are trimmed at the same index, so textLower stays the lower-case twin
                    // of text.
                    text = text.Substring(textLower.IndexOf(highlightWordLower));
                    textLower = textLower.Substring(textLower.IndexOf(highlightWordLower));
                }

                if (x > 0)
                    x = x - spaceWidth; // remove right side space for each word, not include one
                // x is relative to the previous run's rectangle, which becomes rect below, so
                // positions add up and the available width shrinks run by run.
                w = rect.Width - x;
                if (w == 0) w = -1;
                
                subRect = new Rectangle(rect.X + x, rect.Y, w, rect.Height);

                using (SolidBrush brush = new SolidBrush(currColor))
                {
                    _graphics.DrawString(substring, fontNormal, brush, subRect, _format.StringFormat);
                }
               // next drawing rectangle
                rect = subRect;
                // x becomes this run's width measured with trailing spaces; the next pass
                // subtracts spaceWidth from it before placing the following run.
                x = (int)Math.Round(_graphics.MeasureString(substring, fontNormal, new PointF(0f, 0f), new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).Width, 0);
              


            } // while
            fontBold.Dispose();
		}
	}
}
