/*
 * A small, topmost, centred window with one progress bar and no control box, shown while scripts
 * load; setProgressBar sets the bar's value and ignores its message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.BullScript
{
    public class ProgressForm : Form
    {
        private ProgressBar progressBar_;
        
        private System.ComponentModel.IContainer components = null;

        public ProgressForm()
        {
            InitializeComponent();
            
        }

        public void setProgressBar(int num, String message)
        {
            // The value must lie within the bar's default 0 to 100 range, otherwise the
            // ProgressBar throws.
            progressBar_.Value = num;
        }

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
            this.progressBar_ = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar_
            // 
            this.progressBar_.Location = new System.Drawing.Point(12, 12);
            this.progressBar_.Name = "progressBar_";
            this.progressBar_.Size = new System.Drawing.Size(212, 23);
            this.progressBar_.TabIndex = 0;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(236, 48);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar_);
            this.Name = "ProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ProgressForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
    }
}
