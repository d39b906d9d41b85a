/*
 * A fixed-size dialog that takes a name: its label text can be set, the typed name is read back
 * trimmed, and each edit re-checks whether OK may be pressed.
 */
namespace BelbeNix.Charts.Widgets
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Asks for the name of a level template (new, rename, copy); OK needs a name that is not blank.
	/// </summary>
	public class FormLevelTemplateName : Form
	{
		private Label lblName;
		private TextBox txtName;
		private Button cmdOk;
		private Button cmdCancel;

		public FormLevelTemplateName()
		{
			InitializeComponent();
		}

		public string LabelName
		{
			get { return lblName.Text; }
			set { lblName.Text = value; }
		}

		public string TemplateName
		{
			get { return txtName.Text.Trim(); }
			set { txtName.Text = value; }
		}

		private void txtName_TextChanged(object sender, EventArgs e)
		{
			// The check uses the trimmed text, so a name made only of spaces also disables OK.
			cmdOk.Enabled = TemplateName.Length > 0;
		}

		private void InitializeComponent()
		{
			this.lblName = new Label();
			this.txtName = new TextBox();
			this.cmdOk = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			this.lblName.Location = new Point(8, 12);
			this.lblName.Size = new Size(72, 16);
			this.lblName.Text = "Name:";
			this.txtName.Location = new Point(84, 9);
			this.txtName.Size = new Size(200, 20);
			this.txtName.TextChanged += new EventHandler(this.txtName_TextChanged);
			this.cmdOk.DialogResult = DialogResult.OK;
			this.cmdOk.Location = new Point(128, 40);
			this.cmdOk.Text = "OK";
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(209, 40);
			this.cmdCancel.Text = "Cancel";
			this.AcceptButton = this.cmdOk;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(292, 72);
			this.Controls.AddRange(new Control[] { this.lblName, this.txtName, this.cmdOk, this.cmdCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
