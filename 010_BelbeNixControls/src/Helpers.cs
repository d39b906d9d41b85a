using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Mouse helpers shared by the grids and lists.
	/// </summary>
	public sealed class Helpers
	{
		private Helpers() {}

		/// <summary>
		/// True once the pointer has moved the system drag distance from the press point, so a
		/// drag may start; a smaller move still counts as a click.
		/// </summary>
		public static bool CanStartDrag(Point start, int x, int y)
		{
			Size d = SystemInformation.DragSize;
			return Math.Abs(x - start.X) >= d.Width || Math.Abs(y - start.Y) >= d.Height;
		}
	}
}
