namespace BelbeNix.Controls
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The gdi32 entry points DrawXOR draws with.
	/// </summary>
	public sealed class GDI32
	{
		private GDI32() {}

		public const int PS_SOLID = 0;
		/// <summary>
		/// With this mode, drawing the same shape a second time restores the pixels under it, so an
		/// outline is erased by redrawing it.
		/// </summary>
		public const int R2_NOTXORPEN = 10;

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll")]
		public static extern int SetROP2(IntPtr hdc, int fnDrawMode);
		[DllImport("gdi32.dll")]
		public static extern bool Rectangle(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
		[DllImport("gdi32.dll")]
		public static extern bool MoveToEx(IntPtr hdc, int X, int Y, ref Point lpPoint);
		[DllImport("gdi32.dll")]
		public static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);
	}
}
