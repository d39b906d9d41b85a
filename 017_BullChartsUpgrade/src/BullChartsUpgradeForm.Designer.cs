namespace BullChartsUpgrade
{
    partial class BullChartsUpgradeForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BullChartsUpgradeForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.UpgradeBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.ProcessLbl = new System.Windows.Forms.Label();
            this.RollbackBtn = new System.Windows.Forms.Button();
            this.migrateBCUserDataChkBx = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(25, 39);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(343, 22);
            this.progressBar1.TabIndex = 0;
            // 
            // UpgradeBtn
            // 
            this.UpgradeBtn.Location = new System.Drawing.Point(215, 94);
            this.UpgradeBtn.Name = "UpgradeBtn";
            this.UpgradeBtn.Size = new System.Drawing.Size(67, 26);
            this.UpgradeBtn.TabIndex = 1;
            this.UpgradeBtn.Text = "Upgrade";
            this.UpgradeBtn.UseVisualStyleBackColor = true;
            this.UpgradeBtn.Click += new System.EventHandler(this.Upgrade_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(298, 94);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(70, 26);
            this.CancelBtn.TabIndex = 2;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // ProcessLbl
            // 
            this.ProcessLbl.AutoSize = true;
            this.ProcessLbl.Location = new System.Drawing.Point(27, 14);
            this.ProcessLbl.Name = "ProcessLbl";
            this.ProcessLbl.Size = new System.Drawing.Size(35, 13);
            this.ProcessLbl.TabIndex = 3;
            this.ProcessLbl.Text = "label1";
            // 
            // RollbackBtn
            // 
            this.RollbackBtn.Location = new System.Drawing.Point(124, 94);
            this.RollbackBtn.Name = "RollbackBtn";
            this.RollbackBtn.Size = new System.Drawing.Size(75, 26);
            this.RollbackBtn.TabIndex = 4;
            this.RollbackBtn.Text = "Rollback";
            this.RollbackBtn.UseVisualStyleBackColor = true;
            this.RollbackBtn.Click += new System.EventHandler(this.RollbackBtn_Click);
            // 
            // migrateBCUserDataChkBx
            // 
            this.migrateBCUserDataChkBx.AutoSize = true;
            this.migrateBCUserDataChkBx.Location = new System.Drawing.Point(25, 68);
            this.migrateBCUserDataChkBx.Name = "migrateBCUserDataChkBx";
            this.migrateBCUserDataChkBx.Size = new System.Drawing.Size(219, 17);
            this.migrateBCUserDataChkBx.TabIndex = 5;
            this.migrateBCUserDataChkBx.Text = "Migrate BCUserData (Portfolio Database)";
            this.migrateBCUserDataChkBx.UseVisualStyleBackColor = true;
            this.migrateBCUserDataChkBx.CheckedChanged += new System.EventHandler(this.migrateBCUserDataChkBx_CheckedChanged);
            // 
            // BullChartsUpgradeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 132);
            this.Controls.Add(this.migrateBCUserDataChkBx);
            this.Controls.Add(this.RollbackBtn);
            this.Controls.Add(this.ProcessLbl);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.UpgradeBtn);
            this.Controls.Add(this.progressBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BullChartsUpgradeForm";
            this.Text = "BullCharts {1} Upgrade";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button UpgradeBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label ProcessLbl;
        private System.Windows.Forms.Button RollbackBtn;
        private System.Windows.Forms.CheckBox migrateBCUserDataChkBx;
    }
}
