/*
 * Shows a system summary dialog: a SummaryInfo control fills a resizable panel, and the OK button
 * sets DialogResult.OK, which closes the dialog when it is shown modally.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Common;

#endregion

namespace BelbeNix.ChartsFramework.Helpers
{	
	public class FormDiagSummary : Form
	{
		private System.ComponentModel.IContainer components = null;
		private SummaryInfo summaryInfo1;
		private Panel panel1;
		private Button btOK;

		public FormDiagSummary()
		{			
			InitializeComponent();
		}

		#region Private Methods
		/// <summary>
		/// Frees the designer container only on explicit disposal; base disposal runs either way.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
	
		private void InitializeComponent()
		{			
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
				typeof(FormDiagSummary));
			this.panel1 = new System.Windows.Forms.Panel();
			this.btOK = new System.Windows.Forms.Button();
			this.summaryInfo1 = new SummaryInfo();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.summaryInfo1);
			this.panel1.Location = new System.Drawing.Point(6, 12);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(458, 428);
			this.panel1.TabIndex = 29;
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(403, 4);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(60, 20);
			this.btOK.TabIndex = 31;
			this.btOK.Text = "OK";
			this.btOK.UseVisualStyleBackColor = true;
			// 
			// summaryInfo1
			// 
			this.summaryInfo1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.summaryInfo1.Location = new System.Drawing.Point(0, 0);
			this.summaryInfo1.Name = "summaryInfo1";
			this.summaryInfo1.Size = new System.Drawing.Size(458, 428);
			this.summaryInfo1.TabIndex = 28;
			// 
			// FormDiagSummary
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(471, 447);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(479, 481);
			this.Name = "FormDiagSummary";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "System Summary";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
