using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Asks whether to save a window's changes before it closes: Yes, No or Cancel, with a box to
	/// stop asking.
	/// </summary>
	public class FormSaveChanges : Form
	{
		private Label lblMessage;
		private CheckBox chkDontPrompt;

		public FormSaveChanges()
		{
			DialogHelper.SetUp(this, Preferences.AppName, 360, 120);

			lblMessage = new Label();
			lblMessage.SetBounds(12, 12, 336, 40);
			chkDontPrompt = new CheckBox();
			chkDontPrompt.Text = "Don't ask again";
			chkDontPrompt.SetBounds(12, 56, 200, 20);
			Controls.Add(lblMessage);
			Controls.Add(chkDontPrompt);

			string[] texts = { "&Yes", "&No", "Cancel" };
			DialogResult[] results = { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
			for (int i = 0; i < texts.Length; i++)
			{
				Button button = new Button();
				button.Text = texts[i];
				button.DialogResult = results[i];
				button.SetBounds(108 + i * 82, 86, 75, 23);
				Controls.Add(button);
				if (i == 0)
					AcceptButton = button;
				if (i == 2)
					CancelButton = button;
			}
		}

		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}

		/// <summary>
		/// The user asked not to be asked again.
		/// </summary>
		public bool DontPrompt
		{
			get { return chkDontPrompt.Checked; }
		}
	}
}
