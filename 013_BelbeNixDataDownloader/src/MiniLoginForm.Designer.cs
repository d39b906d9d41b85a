namespace BelbeNix.Data.Downloader
{
    partial class MiniLoginForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiniLoginForm));
            this.pwdTb = new System.Windows.Forms.TextBox();
            this.uidTb = new System.Windows.Forms.TextBox();
            this.passwordLbl = new System.Windows.Forms.Label();
            this.userIdLbl = new System.Windows.Forms.Label();
            this.savePwdBtwSessionsCkb = new System.Windows.Forms.CheckBox();
            this.okBt = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pwdTb
            // 
            this.pwdTb.Location = new System.Drawing.Point(77, 38);
            this.pwdTb.Name = "pwdTb";
            this.pwdTb.Size = new System.Drawing.Size(156, 20);
            this.pwdTb.TabIndex = 7;
            this.pwdTb.UseSystemPasswordChar = true;
            // 
            // uidTb
            // 
            this.uidTb.Location = new System.Drawing.Point(77, 12);
            this.uidTb.Name = "uidTb";
            this.uidTb.Size = new System.Drawing.Size(156, 20);
            this.uidTb.TabIndex = 6;
            // 
            // passwordLbl
            // 
            this.passwordLbl.AutoSize = true;
            this.passwordLbl.Location = new System.Drawing.Point(15, 41);
            this.passwordLbl.Name = "passwordLbl";
            this.passwordLbl.Size = new System.Drawing.Size(56, 13);
            this.passwordLbl.TabIndex = 5;
            this.passwordLbl.Text = "Password:";
            // 
            // userIdLbl
            // 
            this.userIdLbl.AutoSize = true;
            this.userIdLbl.Location = new System.Drawing.Point(15, 15);
            this.userIdLbl.Name = "userIdLbl";
            this.userIdLbl.Size = new System.Drawing.Size(46, 13);
            this.userIdLbl.TabIndex = 4;
            this.userIdLbl.Text = "User ID:";
            // 
            // savePwdBtwSessionsCkb
            // 
            this.savePwdBtwSessionsCkb.AutoSize = true;
            this.savePwdBtwSessionsCkb.Location = new System.Drawing.Point(18, 64);
            this.savePwdBtwSessionsCkb.Name = "savePwdBtwSessionsCkb";
            this.savePwdBtwSessionsCkb.Size = new System.Drawing.Size(186, 17);
            this.savePwdBtwSessionsCkb.TabIndex = 8;
            this.savePwdBtwSessionsCkb.Text = "Save password between sessions";
            this.savePwdBtwSessionsCkb.UseVisualStyleBackColor = true;
            // 
            // okBt
            // 
            this.okBt.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBt.Location = new System.Drawing.Point(158, 87);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(75, 23);
            this.okBt.TabIndex = 9;
            this.okBt.Text = "OK";
            this.okBt.UseVisualStyleBackColor = true;
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // MiniLoginForm
            // 
            this.AcceptButton = this.okBt;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(256, 122);
            this.Controls.Add(this.okBt);
            this.Controls.Add(this.savePwdBtwSessionsCkb);
            this.Controls.Add(this.pwdTb);
            this.Controls.Add(this.uidTb);
            this.Controls.Add(this.passwordLbl);
            this.Controls.Add(this.userIdLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiniLoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login Id";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox pwdTb;
        private System.Windows.Forms.TextBox uidTb;
        private System.Windows.Forms.Label passwordLbl;
        private System.Windows.Forms.Label userIdLbl;
        private System.Windows.Forms.CheckBox savePwdBtwSessionsCkb;
        private System.Windows.Forms.Button okBt;
    }
}
