using System;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Gives a form's controls the system's visual style.
	/// </summary>
	public sealed class Themes
	{
		private Themes() {}

		/// <summary>
		/// Sets every standard button, check box, radio button and group box under the control to
		/// FlatStyle.System, so they draw with the current Windows theme. Buttons with an image
		/// or a flat/popup look keep their style, since the system style would drop them.
		/// </summary>
		public static void ApplyThemes(Control control)
		{
			if (control == null)
				return;
			ButtonBase button = control as ButtonBase;
			if (button != null && button.FlatStyle == FlatStyle.Standard && button.Image == null && button.ImageIndex < 0 && string.IsNullOrEmpty(button.ImageKey))
				button.FlatStyle = FlatStyle.System;
			else if (control is GroupBox && ((GroupBox)control).FlatStyle == FlatStyle.Standard)
				((GroupBox)control).FlatStyle = FlatStyle.System;
			foreach (Control child in control.Controls)
				ApplyThemes(child);
		}
	}
}
