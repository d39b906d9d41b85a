/*
 * Modal fixed-size dialog that asks for a security symbol and can also pick a template file. The
 * TextChanged handler forces upper case. Callers set StartedTyping or Security before showing the
 * dialog, then read Security and Template after OK. The Template button starts hidden, and showing
 * it makes the form taller.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	public class SymbolDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// True while the handler rewrites the text, so the TextChanged raised by that rewrite
		/// returns at once instead of recursing.
		/// </summary>
		private bool _suppress = false;
		private string _template;
		private string _startedTyping;

		private System.Windows.Forms.Label _labelSymbol;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox txtSymbol;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Button cmdTemplate;
		public SymbolDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Icon=Preferences.AppIcon;
			TemplateVisible = false;
			txtSymbol.Focus();
			txtSymbol.Select();
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._labelSymbol = new System.Windows.Forms.Label();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.txtSymbol = new System.Windows.Forms.TextBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.cmdTemplate = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _labelSymbol
			// 
			this._labelSymbol.Location = new System.Drawing.Point(8, 16);
			this._labelSymbol.Name = "_labelSymbol";
			this._labelSymbol.Size = new System.Drawing.Size(48, 16);
			this._labelSymbol.TabIndex = 0;
			this._labelSymbol.Text = "Symbol :";
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(168, 16);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(80, 24);
			this.cmdOk.TabIndex = 2;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(168, 48);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(80, 24);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// txtSymbol
			// 
			this.txtSymbol.Location = new System.Drawing.Point(56, 16);
			this.txtSymbol.MaxLength = 20;
			this.txtSymbol.Name = "txtSymbol";
			this.txtSymbol.Size = new System.Drawing.Size(96, 20);
			this.txtSymbol.TabIndex = 5;
			this.txtSymbol.TextChanged += new System.EventHandler(this.txtSymbol_TextChanged);
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Template (*.bct)|*.bct|All Files (*.*)|*.*";
			// 
			// cmdTemplate
			// 
			this.cmdTemplate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdTemplate.Location = new System.Drawing.Point(168, 80);
			this.cmdTemplate.Name = "cmdTemplate";
			this.cmdTemplate.Size = new System.Drawing.Size(80, 24);
			this.cmdTemplate.TabIndex = 6;
			this.cmdTemplate.Text = "Template...";
			this.cmdTemplate.Click += new System.EventHandler(this.cmdTemplate_Click);
			// 
			// SymbolDialog
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoSize = true;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(258, 112);
			this.Controls.Add(this.cmdTemplate);
			this.Controls.Add(this.txtSymbol);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this._labelSymbol);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SymbolDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Display Symbol";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public BelbeNix.BullCharts.Common.Security Security 
		{
			get 
			{
				// Nothing is cached: each read looks up the current text, trimmed, so " BHP " is
				// looked up as "BHP".
				return BelbeNix.ChartsFramework.Data.SourceManager.DataSource.GetSecurity(txtSymbol.Text.Trim());
			}

			set 
			{
				// A null security clears the box; selecting the text lets the next keystroke
				// replace it.
				txtSymbol.Text = (value==null) ? "" : value.Symbol;
				txtSymbol.SelectAll();
				txtSymbol.Focus();
				txtSymbol.Select();
			}
		}

		public string StartedTyping
		{
			get { return _startedTyping;}
			set
			{
				_startedTyping = value;

				// A first key "b" becomes "B" with the caret after it, so further typing appends.
				txtSymbol.Text = value.Trim().ToUpper();
				txtSymbol.Select(txtSymbol.Text.Length, 0);

				txtSymbol.Focus();
				txtSymbol.Select();
			}
		}

		public bool TemplateVisible
		{
			get 
			{ 
				return cmdTemplate.Visible; 
			}

			set 
			{
				cmdTemplate.Visible = value;

				// The button sits at y 80, so the form needs 144 to show it and 110 without it.
				this.Height = value ? 144 : 110;
			}
		}

		public string Template 
		{ 
			get 
			{ 
				return _template; 
			} 

			set 
			{
				_template = value; 
			}
		}

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();		
		}

		private void txtSymbol_TextChanged(object sender, System.EventArgs e)
		{
			if (!_suppress)
			{
				_suppress = true;
				// Assigning Text moves the caret. For example, typing "a" after "BH" leaves the
				// caret at 3, and restoring it keeps the caret after the new "BHA".
				int selstart = txtSymbol.SelectionStart;
				int sellength = txtSymbol.SelectionLength;

				txtSymbol.Text = txtSymbol.Text.ToUpper();

				if (selstart!=-1)
					txtSymbol.Select(selstart, sellength);

				_suppress = false;
			}
		}

		private void cmdTemplate_Click(object sender, System.EventArgs e)
		{
			// Only a non-Cancel result replaces _template, so cancelling keeps any earlier path.
			if(openFileDialog.ShowDialog()!=DialogResult.Cancel)
			{
				_template = openFileDialog.FileName;
			}		
		}
	}
}
