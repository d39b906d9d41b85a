/*
 * A dialog that copies an existing formula under a new name. Setting OriginalFormula fills the
 * name box with a name suggested by the shared parser. OK trims and validates the name, rejects a
 * name the parser already knows, then has the parser copy the original, storing the copy in
 * NewFormula and closing with DialogResult.OK. Every failure shows a message box and keeps the
 * dialog open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.BullScript;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Summary description for FormDuplicateIndicator.
	/// </summary>
	public class FormDuplicateIndicator : System.Windows.Forms.Form
	{
		private BelbeNix.BullScript.Formula _originalFormula;
		private BelbeNix.BullScript.Formula _newFormula;

		private System.Windows.Forms.Label lblToolbarAbbrev;
		private System.Windows.Forms.TextBox txtIndicatorName;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		
		private System.ComponentModel.Container components = null;

		public FormDuplicateIndicator()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The application-wide parser used for name suggestion, name lookup and copying.
		/// </summary>
		private BelbeNix.BullScript.Parser Parser
		{
			get
			{
				return BelbeNix.ChartsFramework.AppRoot.Root.Parser;
			}
		}

		public BelbeNix.BullScript.Formula OriginalFormula
		{
			get
			{
				return _originalFormula;
			}
			set
			{
				_originalFormula=value;
				// A null original leaves the name box unchanged.
				if (_originalFormula != null) 
					txtIndicatorName.Text = Parser.SuggestFormulaName(_originalFormula.Name);
			}
		}

		public BelbeNix.BullScript.Formula NewFormula
		{
			get
			{
				return _newFormula;
			}
			set
			{
				_newFormula=value;
			}
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormDuplicateIndicator));
			this.lblToolbarAbbrev = new System.Windows.Forms.Label();
			this.txtIndicatorName = new System.Windows.Forms.TextBox();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblToolbarAbbrev
			// 
			this.lblToolbarAbbrev.Location = new System.Drawing.Point(8, 8);
			this.lblToolbarAbbrev.Name = "lblToolbarAbbrev";
			this.lblToolbarAbbrev.Size = new System.Drawing.Size(280, 16);
			this.lblToolbarAbbrev.TabIndex = 10;
			this.lblToolbarAbbrev.Text = "Indicator already exists.  Do you wish to make a copy? ";
			// 
			// txtIndicatorName
			// 
			this.txtIndicatorName.Location = new System.Drawing.Point(8, 27);
			this.txtIndicatorName.MaxLength = 20;
			this.txtIndicatorName.Name = "txtIndicatorName";
			this.txtIndicatorName.Size = new System.Drawing.Size(152, 20);
			this.txtIndicatorName.TabIndex = 11;
			this.txtIndicatorName.Text = "";
			// 
			// btOk
			// 
			this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOk.Location = new System.Drawing.Point(98, 53);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(88, 24);
			this.btOk.TabIndex = 98;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(194, 53);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(88, 24);
			this.btCancel.TabIndex = 97;
			this.btCancel.Text = "Cancel";
			// 
			// FormDuplicateIndicator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(290, 81);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btOk,
																		  this.btCancel,
																		  this.txtIndicatorName,
																		  this.lblToolbarAbbrev});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDuplicateIndicator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Copy Indicator";
			this.ResumeLayout(false);

		}

		private void btOk_Click(object sender, System.EventArgs e)
		{
			string name = txtIndicatorName.Text.Trim();

			string errorMessage = BelbeNix.BullScript.ScriptHelper.IsValidFormulaName(name);
			// A null result means the name is acceptable; otherwise the text is the message shown.
			if (errorMessage != null) 
			{
				MessageBox.Show( errorMessage, Preferences.AppName, MessageBoxButtons.OK,MessageBoxIcon.Error );
				return;
			}

			// Check if a formula with this name already exists.
			if (Parser[name] != null) 
			{
				MessageBox.Show( "The indicator name exists. Please change it.", 
					Preferences.AppName, MessageBoxButtons.OK,MessageBoxIcon.Error );
				return;
			}

			// Create a copy of the formula
			try 
			{
				// OriginalFormula must be set before OK, since the copy uses its Name. Only
				// ParseException is caught here.
				_newFormula = Parser.CopyFormula( _originalFormula.Name, name );
			} 
			catch( ParseException ex ) 
			{
				MessageBox.Show( ex.ToString(), Preferences.AppName, MessageBoxButtons.OK,MessageBoxIcon.Error );
				return;
			}

			// Cancel closes through its designer DialogResult and leaves NewFormula as it was.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
