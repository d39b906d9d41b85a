/*
 * Modal parameter dialog around an ArgumentEditor that the host reaches through the ArgumentEditor
 * property; Cancel closes through CancelButton, and Defaults calls the overridable ShowDefault.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Dialog around an ArgumentEditor for an indicator's parameters; OK closes it only when every
	/// argument is valid. Defaults shows what a host form offers (ShowDefault).
	/// </summary>
	public class IndicatorArguments : Form
	{
		private ArgumentEditor argumentEditor;
		private Button cmdDefaults;
		private Button cmdOK;
		private Button cmdCancel;

		public IndicatorArguments()
		{
			InitializeComponent();
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		public ArgumentEditor ArgumentEditor
		{
			get { return argumentEditor; }
		}

		/// <summary>
		/// Shows the default arguments; a form that keeps defaults overrides it.
		/// </summary>
		protected virtual void ShowDefault()
		{
		}

		private void InitializeComponent()
		{
			this.argumentEditor = new ArgumentEditor();
			this.cmdDefaults = new Button();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// argumentEditor
			// 
			this.argumentEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.argumentEditor.Location = new Point(8, 8);
			this.argumentEditor.Size = new Size(336, 232);
			// 
			// cmdDefaults
			// 
			this.cmdDefaults.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cmdDefaults.Location = new Point(8, 248);
			this.cmdDefaults.Size = new Size(75, 23);
			this.cmdDefaults.Text = "Defaults...";
			this.cmdDefaults.Click += new EventHandler(this.cmdDefaults_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdOK.Location = new Point(188, 248);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(269, 248);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			// 
			// IndicatorArguments
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(352, 280);
			this.Controls.Add(this.argumentEditor);
			this.Controls.Add(this.cmdDefaults);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Parameters";
			this.ResumeLayout(false);
		}

		private void cmdDefaults_Click(object sender, EventArgs e)
		{
			ShowDefault();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// ValidateArgs gives null when every argument passes, else a message; DialogResult is
			// set only in the null case, so a bad value keeps the form open.
			string error = argumentEditor.ValidateArgs();
			if (error != null)
			{
				MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
