using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A checked list box whose items the owner draws through DrawItemEx; without a DrawItemEx
	/// handler it draws as a plain CheckedListBox.
	/// </summary>
	public class CheckedListBoxEx : CheckedListBox
	{
		public delegate void CheckedDrawItemEventHandler(object sender, CheckedDrawItemEventArgs e);

		public event CheckedDrawItemEventHandler DrawItemEx;

		/// <summary>
		/// A single click ticks the box (CheckOnClick).
		/// </summary>
		public bool SingleClickTick
		{
			get { return CheckOnClick; }
			set { CheckOnClick = value; }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (DrawItemEx == null)
			{
				base.OnDrawItem(e);
				return;
			}
			DrawItemEx(this, new CheckedDrawItemEventArgs(this, e));
		}

		/// <summary>
		/// The item being drawn, its check box and the space right of the box for its text.
		/// </summary>
		public class CheckedDrawItemEventArgs : DrawItemEventArgs
		{
			private CheckedListBoxEx _list;

			public CheckedDrawItemEventArgs(CheckedListBoxEx list, DrawItemEventArgs e)
				: base(e.Graphics, e.Font, e.Bounds, e.Index, e.State, e.ForeColor, e.BackColor)
			{
				_list = list;
			}

			public object Item
			{
				get { return Index >= 0 && Index < _list.Items.Count ? _list.Items[Index] : null; }
			}

			private int BoxSize
			{
				get { return Math.Min(13, Bounds.Height); }
			}

			/// <summary>
			/// The item's area right of its check box.
			/// </summary>
			public Rectangle ItemBounds
			{
				get { return new Rectangle(Bounds.X + BoxSize + 4, Bounds.Y, Math.Max(0, Bounds.Width - BoxSize - 4), Bounds.Height); }
			}

			public void DrawCheckbox()
			{
				if (Index < 0)
					return;
				Rectangle box = new Rectangle(Bounds.X + 1, Bounds.Y + (Bounds.Height - BoxSize) / 2, BoxSize, BoxSize);
				ButtonState state = ButtonState.Flat;
				CheckState check = _list.GetItemCheckState(Index);
				if (check == CheckState.Checked)
					state |= ButtonState.Checked;
				else if (check == CheckState.Indeterminate)
					state |= ButtonState.Checked | ButtonState.Inactive;
				if (!_list.Enabled)
					state |= ButtonState.Inactive;
				ControlPaint.DrawCheckBox(Graphics, box, state);
			}

			/// <summary>
			/// Draws the item's own text in the given colour and rectangle.
			/// </summary>
			public void DrawText(Color color, Rectangle bounds)
			{
				if (Index < 0)
					return;
				TextRenderer.DrawText(Graphics, _list.GetItemText(Item), Font, bounds, color,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}

			/// <summary>
			/// Draws the text in the given colour right of the check box.
			/// </summary>
			public void DrawText(string text, Color color)
			{
				TextRenderer.DrawText(Graphics, text, Font, ItemBounds, color,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}
		}
	}
}
