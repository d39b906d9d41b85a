using System;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Drawing;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Static helpers that draw with NOT-XOR, so drawing the same shape twice restores the pixels
	/// underneath. This is how a rubber band is erased.
	/// </summary>
	public sealed class DrawXOR
	{
		private DrawXOR()
		{
		}

		/// <summary>
		/// ToArgb gives 0xAARRGGBB while GDI expects 0x00BBGGRR: red and blue swap and alpha is
		/// dropped. For example, 0xFF112233 becomes 0x332211.
		/// </summary>
		static int ArgbToRGB(Int32 rgb)
		{
			return ((rgb >> 16) & 0xFF) | (rgb & 0xFF00) | ((rgb << 16) & 0xFF0000);
		}

		public static void DrawReversibleFrame(Graphics graphics, Pen pen, 
			System.Drawing.Rectangle rectangle)
		{
			// The Graphics cannot be used until ReleaseHdc is called below.
			IntPtr hdc = graphics.GetHdc();

			// Create a pen with left, top, right, bottom
			// dimensions of borderness and RGB colour attributes
			IntPtr clrPen = GDI32.CreatePen( GDI32.PS_SOLID,
				(int)pen.Width, ArgbToRGB(pen.Color.ToArgb()));
        
			// Select the pen into the device context
			IntPtr hPenOld = GDI32.SelectObject( hdc, clrPen);

			// Draw the line using DrawXOR.
			// Set the drawing mode to R2_NOTXORPEN]
			GDI32.SetROP2( hdc, GDI32.R2_NOTXORPEN );
			// GDI takes the right and bottom edges instead of a width and height.
			GDI32.Rectangle(hdc, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
        
			// Restore the previous pen before deleting ours.
			GDI32.SelectObject( hdc, hPenOld );
			// The pen is deleted only after the old pen is selected back, because GDI cannot
			// delete an object that is still selected.
			GDI32.DeleteObject( clrPen );
        
			// Release the device context.
			graphics.ReleaseHdc( hdc );
		}

		private static Point nullPoint = new Point(0, 0);

		public static void DrawReversibleLine(Graphics graphics, Pen pen,
			int x1, int y1,
			int x2, int y2 )
		{
			IntPtr hdc = graphics.GetHdc();

			// Create a pen with left, top, right, bottom
			// dimensions of borderness and RGB colour attributes
			IntPtr clrPen = GDI32.CreatePen( GDI32.PS_SOLID,
				(int)pen.Width, ArgbToRGB(pen.Color.ToArgb()));
        
			// Select the pen into the device context
			IntPtr hPenOld = GDI32.SelectObject( hdc, clrPen);

			// Draw the line using DrawXOR.
			// Set the drawing mode to R2_NOTXORPEN]
			GDI32.SetROP2( hdc, GDI32.R2_NOTXORPEN );
			// The previous position is written into nullPoint and not used.
			GDI32.MoveToEx( hdc, x1, y1, ref nullPoint );
			GDI32.LineTo( hdc, x2, y2 );

			// Restore the previous pen before deleting ours.
			GDI32.SelectObject( hdc, hPenOld );
			GDI32.DeleteObject( clrPen );
        
			// Release the device context.
			graphics.ReleaseHdc( hdc );
		}
	};
}
