/*
 * Collects a product key in a text box that converts input to upper case. It returns the key
 * through ProductKey when the dialog closes with OK. Activate is enabled only while the text is
 * exactly 23 characters, checked at construction and on every change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelbeNix.Controls.Activation
{
	public partial class ProductKeyForm : System.Windows.Forms.Form
	{
		private string _productKey = "";
		private string _productName = "";
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button activateButton;
		private System.Windows.Forms.TextBox keyBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;

		public ProductKeyForm(string productName)
		{
			InitializeComponent();

			_productName = productName;
			keyBox1.CharacterCasing = CharacterCasing.Upper;
			// Fills the %ProductName% placeholder in the designer-set label text.
			label2.Text = label2.Text.Replace("%ProductName%", _productName);
			label3.Text = label3.Text.Replace("%ProductName%", _productName);

			// Runs once here so Activate starts disabled while the box is empty.
			CheckKeyBox();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void keyBox_TextChanged(object sender, System.EventArgs e)
		{
			CheckKeyBox();
		}

		public string ProductKey
		{
			get{ return _productKey; }
		}

		private void activateButton_Click(object sender, System.EventArgs e)
		{
			// The key is copied only on Activate. If the form is reopened and cancelled,
			// ProductKey keeps the last accepted value.
			_productKey = String.Format("{0}", keyBox1.Text);
			DialogResult = DialogResult.OK;
		}

		private void CheckKeyBox()
		{
			int len = keyBox1.Text.Length;
			// Only the length is checked: any 23 characters, spaces included, enable the button.
			activateButton.Enabled = (len == 23);
		}

		private void ProductKeyForm_Load(object sender, System.EventArgs e)
		{
			keyBox1.Select();
		}
	}
}
