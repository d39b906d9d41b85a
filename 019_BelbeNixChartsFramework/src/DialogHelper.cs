using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The layout the main window's small dialogs share.
	/// </summary>
	internal sealed class DialogHelper
	{
		private DialogHelper() { }

		/// <summary>
		/// A fixed-size dialog of the given client size, centred on its owner, not in the task bar.
		/// </summary>
		public static void SetUp(Form form, string text, int width, int height)
		{
			form.Text = text;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterParent;
			form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
			form.ClientSize = new Size(width, height);
		}

		/// <summary>
		/// OK, and Cancel when asked for, at the bottom right. OK runs onOk, or closes the
		/// dialog with OK when there is none.
		/// </summary>
		public static void AddOkCancel(Form form, EventHandler onOk, bool withCancel)
		{
			int y = form.ClientSize.Height - 32;
			int x = form.ClientSize.Width - 87;
			if (withCancel)
			{
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(x, y, 75, 23);
				form.Controls.Add(cancel);
				form.CancelButton = cancel;
				x -= 81;
			}
			Button ok = new Button();
			ok.Text = "OK";
			if (onOk == null)
				ok.DialogResult = DialogResult.OK;
			else
				ok.Click += onOk;
			ok.SetBounds(x, y, 75, 23);
			form.Controls.Add(ok);
			form.AcceptButton = ok;
		}
	}
}
