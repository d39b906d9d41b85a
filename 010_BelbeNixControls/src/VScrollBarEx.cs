/*
 * Vertical scroll bar that can swallow all key events and can switch whether it can receive focus.
 * When IgnoreKeyboard is set, each key handler marks the event handled and skips the base handler.
 */
using System.Windows.Forms;

	namespace BelbeNix.Controls
{
	/// <summary>
	/// Summary description for VScrollBarEx.
	/// </summary>
	public class VScrollBarEx : VScrollBar
	{
		private bool _ignoreKeyboard = false;
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(_ignoreKeyboard) 
			{
				e.Handled = true;
				return ;
			}
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(_ignoreKeyboard) 
			{
				e.Handled = true;
				return ;
			}
			base.OnKeyPress (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(_ignoreKeyboard) 
			{
				e.Handled = true;
				return ;
			}
			base.OnKeyUp (e);
		}

		/// <summary>
		/// Toggles the Selectable control style directly, which decides whether the bar can take
		/// focus.
		/// </summary>
		public bool Selectable 
		{
			get 
			{
				return GetStyle(ControlStyles.Selectable);
			}
			set 
			{
				SetStyle(ControlStyles.Selectable,value);
			}
		}

		public bool IgnoreKeyboard
		{
			get 
			{
				return _ignoreKeyboard;
			}
			set 
			{
				_ignoreKeyboard = value;
			}
		}
	}
}
