using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A button that can be kept from taking focus and from answering keys, for the small
	/// buttons drawn on chart panes.
	/// </summary>
	public class ButtonEx : Button
	{
		private bool _ignoreKeyboard = false;

		/// <summary>
		/// When set, key down, press and up messages are swallowed before the button sees them.
		/// </summary>
		public bool IgnoreKeyboard
		{
			get { return _ignoreKeyboard; }
			set { _ignoreKeyboard = value; }
		}

		public bool Selectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		protected override bool ProcessKeyEventArgs(ref Message m)
		{
			return _ignoreKeyboard || base.ProcessKeyEventArgs(ref m);
		}
	}
}
