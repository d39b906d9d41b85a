/*
 * A UserControl base for the editor panels that styles return from CreateParamPropertyEditor and
 * CreateColorPropertyEditor. It applies the shared themes on construction and gives subclasses
 * OnValueChanged for raising ValueChanged. ValidateForm accepts input unless a subclass overrides
 * it.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace BelbeNix.Charts.Widgets
{
	public class BaseProps : UserControl
	{
		#region Components Designer
		private System.ComponentModel.Container components = null;

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose ();
			}
			base.Dispose (disposing);
		}
		
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
		}
		#endregion
		
		#region Contruction
		public BaseProps ()
		{
			InitializeComponent ();

			// Themes are applied after InitializeComponent, so the component container already
			// exists.
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}
		#endregion
		
		#region Events
		public event EventHandler ValueChanged;
		protected virtual	void OnValueChanged (EventArgs e)
		{
			if (ValueChanged != null) ValueChanged (this,e);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Subclasses override this to reject input; the base always accepts.
		/// </summary>
		public virtual bool ValidateForm()
		{
			return true;
		}
		#endregion
		}
}
