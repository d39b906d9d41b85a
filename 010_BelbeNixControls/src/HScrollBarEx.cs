using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// The horizontal partner of VScrollBarEx: it can be kept from taking focus and from
	/// answering keys.
	/// </summary>
	public class HScrollBarEx : HScrollBar
	{
		private bool _ignoreKeyboard = false;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (_ignoreKeyboard) e.Handled = true; else base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (_ignoreKeyboard) e.Handled = true; else base.OnKeyPress(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (_ignoreKeyboard) e.Handled = true; else base.OnKeyUp(e);
		}

		public bool Selectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		public bool IgnoreKeyboard
		{
			get { return _ignoreKeyboard; }
			set { _ignoreKeyboard = value; }
		}
	}
}
