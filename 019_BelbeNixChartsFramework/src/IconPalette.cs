/*
 * Floating tool window with one 24-pixel button per icon character, laid out five to a row.
 * Clicking a button sets the main window's IconChar to that button's text. The button matching the
 * current IconChar gets focus when the window opens.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

using BelbeNix.Charts.Widgets;

namespace BelbeNix.ChartsFramework
{
	// Floating window that shows the available icons
	public class IconPalette : System.Windows.Forms.Form
	{
		private AppRoot _appRoot;
		private Button[] buttons;
		private System.ComponentModel.Container components;

		public IconPalette (AppRoot appRoot)
		{
			_appRoot = appRoot;

			// Required for Windows Form Designer support
			InitializeComponent();

			string[] charList = IconWidget.IconCharList;

			SuspendLayout();
			this.buttons = new System.Windows.Forms.Button [charList.Length];
			Button selected = null;
			for (int n = 0; n < buttons.Length; n++)
			{
				// Five columns per row. For example, n = 7 gives column 2 and row 1, so the button
				// goes at (52, 28).
				int col = n % 5;
				int row = n / 5;

				buttons[n] = new System.Windows.Forms.Button ();
				// Each button uses the icon font so its text shows as the icon glyph.
				buttons[n].Font = new System.Drawing.Font (IconWidget.IconFontName, 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
				buttons[n].Location = new System.Drawing.Point (4 + 24*col, 4 + 24*row);
				buttons[n].Size = new System.Drawing.Size (24, 24);
				buttons[n].TabIndex = 0;
				buttons[n].Text = charList[n];
				buttons[n].Click += new System.EventHandler (buttons_Click);

				Controls.Add (buttons[n]);

				// Compares the button's text with the main window's current IconChar to find the
				// button to focus.
				if (charList[n] == _appRoot.FormMDI.IconChar)
					selected = buttons[n];
			}
			ResumeLayout (false);

			if (selected != null)
				ActiveControl = selected;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(130, 154);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "IconPalette";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Icon Palette";

		}
		#endregion

		private void buttons_Click(object sender, System.EventArgs e)
		{
			// Apply new icon, null pointer check added as occurring in rare circumstances.
			if (_appRoot != null && _appRoot.FormMDI != null)
				_appRoot.FormMDI.IconChar = ((Button) sender).Text;
		}
	}
}
