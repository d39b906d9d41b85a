/*
 * Shows the support phone number and an e-mail link in a small dialog with only an OK button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Help > Contact: how to reach support, with a link that opens a message to it.
	/// </summary>
	public class FormContactUs : Form
	{
		private const string SupportEmail = "support@vendor.example";
		private const string SupportPhone = "+61 2 5550 0100";

		public FormContactUs()
		{
			DialogHelper.SetUp(this, "Contact Us", 320, 110);
			Icon = Preferences.AppIcon;

			Label lblPhone = new Label();
			lblPhone.Text = "Support: " + SupportPhone;
			lblPhone.SetBounds(12, 12, 296, 20);
			LinkLabel lnkEmail = new LinkLabel();
			lnkEmail.Text = SupportEmail;
			lnkEmail.SetBounds(12, 40, 296, 20);
			lnkEmail.LinkClicked += delegate
			{
				// The mailto link goes to whatever mail program the system has registered; if
				// starting it fails for any reason, a warning is shown instead of an error.
				try { Process.Start("mailto:" + SupportEmail); }
				catch { MessageBox.Show("Could not open the e-mail program.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
			};
			Controls.AddRange(new Control[] { lblPhone, lnkEmail });
			// With no handler, OK just closes the dialog with OK.
			DialogHelper.AddOkCancel(this, null, false);
		}
	}
}
