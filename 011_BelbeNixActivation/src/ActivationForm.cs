/*
 * Shows the first step of activation as a modal dialog whose result alone steers the caller. Its
 * two button handlers close it with OK or Cancel, and the caller goes on to key entry only on OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace BelbeNix.Controls.Activation
{
	public partial class ActivationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button activateLaterButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;

		private string _productName;

		private System.ComponentModel.Container components = null;

		public ActivationForm(string productName, int daysToExpire)
		{
			InitializeComponent();

			_productName = productName;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void activateLaterButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and makes ShowDialog return this
			// value. Cancel skips key entry, so the caller then decides from the trial count
			// alone.
			DialogResult = DialogResult.Cancel;
		}

		private void nextButton_Click(object sender, System.EventArgs e)
		{
			// OK is the only result on which the caller opens the product-key dialog.
			DialogResult = DialogResult.OK;
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
