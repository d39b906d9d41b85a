/*
 * A resizable message box built in code. A read-only, vertically scrolling text box fills the
 * form, and a panel docked at the bottom lays its buttons out from right to left. Show sets the
 * text and caption, adds the buttons for the chosen MessageBoxButtons, and returns the result of
 * ShowDialog. Each button carries its own DialogResult, so pressing one closes the form and
 * returns that value.
 */
using System;
using System.Windows.Forms;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// A message box whose text scrolls, for messages too long for MessageBox.
	/// </summary>
	public class ScrollableMessageBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.FlowLayoutPanel pnlButtons;

		public ScrollableMessageBox()
		{
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.txtMessage.Multiline = true;
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			// Right to left means the first button added sits rightmost. Cancel is added before
			// OK, so it appears to the right of OK.
			this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.pnlButtons.Height = 35;
			this.ClientSize = new System.Drawing.Size(460, 320);
			// Docking handles controls in reverse order of adding. The panel is placed at the
			// bottom first, and Fill then takes only the space above it.
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.pnlButtons);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Shows the text modally with the buttons of a MessageBox; returns the one pressed.
		/// </summary>
		public DialogResult Show(string text, string caption, MessageBoxButtons buttons)
		{
			this.txtMessage.Text = text;
			this.Text = caption;
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel:
					AddButton("Cancel", DialogResult.Cancel);
					AddButton("OK", DialogResult.OK);
					break;
				case MessageBoxButtons.YesNo:
					AddButton("No", DialogResult.No);
					AddButton("Yes", DialogResult.Yes);
					break;
				// Any other value, such as YesNoCancel or AbortRetryIgnore, gets a single OK
				// button.
				default:
					AddButton("OK", DialogResult.OK);
					break;
			}
			// Closing the form from its title bar returns DialogResult.Cancel.
			return ShowDialog();
		}

		private void AddButton(string text, DialogResult result)
		{
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			this.pnlButtons.Controls.Add(button);
		}
	}
}
