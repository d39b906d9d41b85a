/*
 * Holds the colours, font and text layout used to draw a grid cell; every property setter stores
 * the value and then calls OnFormatChanged.
 */
using System;
using System.Drawing;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// Colours, font and text formatting used to draw a grid cell.
	/// </summary>
	public class CellFormat
	{
		/// <summary>
		/// Shared by every instance that has no font of its own, so disposing it through one
		/// instance would affect all of them.
		/// </summary>
		static private readonly Font DefaultFont = new Font("Arial", 9);
		private Color _color = Color.Black;
		private Color _backColor = Color.White;
		private Font _font;
		private StringFormat _stringFormat;
		private string _formatString;
		private IFormatProvider _formatProvider;

		public CellFormat()
		{
			// Text is laid out on a single line with no trimming, and FitBlackBox lets glyphs
			// extend past the layout rectangle.
			this._stringFormat = new StringFormat();
			this._stringFormat.Trimming = StringTrimming.None;
			this._stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
			this._stringFormat.FormatFlags |= StringFormatFlags.FitBlackBox;
		}
		
		public Color Color
		{
			get { return this._color; }
			set 
			{ 
				this._color = value;
				this.OnFormatChanged();
			}
		}

		public Color BackColor
		{
			get { return this._backColor; }
			set 
			{ 
				this._backColor = value;
				this.OnFormatChanged();
			}
		}
		public Font Font
		{
			get 
			{ 
				// A font that was never set, or was set to null, falls back to DefaultFont.
				if (this._font != null)
					return this._font;
				return DefaultFont;
			}
			set 
			{ 
				this._font = value;
				this.OnFormatChanged();
			}
		}

		public StringFormat StringFormat
		{
			get { return this._stringFormat; }
			set 
			{ 
				this._stringFormat = value;
				this.OnFormatChanged();
			}
		}

		public string FormatString
		{
			get { return this._formatString; }
			set 
			{ 
				this._formatString = value;
				this.OnFormatChanged();
			}
		}

		public IFormatProvider FormatProvider
		{
			get { return this._formatProvider; }
			set 
			{ 
				this._formatProvider = value;
				this.OnFormatChanged();
			}
		}

		
		public void OnFormatChanged()
		{
		}
	}
}
