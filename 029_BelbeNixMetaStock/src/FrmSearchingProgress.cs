/*
 * Runs a symbol index rebuild inside a small fixed dialog and shows its progress. Loading the form
 * enables a 10 ms timer. The first tick turns the timer off, subscribes to the index's
 * ProgressChanged, calls RebuildIndexReal on the UI thread, and closes the form when that call
 * returns. Each progress event updates the bar and label and then pumps messages, which lets a
 * Cancel click reach CancelBuild on the same index while the rebuild is still running.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.MetaStock
{
    public class FrmSearchingProgress : System.Windows.Forms.Form
    {
        private SymbolIndex _symbolIndex;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label lblFolder;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FrmSearchingProgress(SymbolIndex symbolIndex)
        {
            if (symbolIndex == null)
            {
                throw new ArgumentNullException();
            }
            _symbolIndex = symbolIndex;
            //
            // Required for Windows Form Designer support.
            //
            InitializeComponent();
            Themes.ApplyThemes(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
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
            this.components = new System.ComponentModel.Container();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.lblFolder = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.progressBar.Location = new System.Drawing.Point(16, 16);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(256, 16);
            this.progressBar.TabIndex = 0;

            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(96, 88);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(88, 24);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);

            this.timer.Interval = 10;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            
            this.lblFolder.Location = new System.Drawing.Point(16, 40);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Size = new System.Drawing.Size(256, 32);
            this.lblFolder.TabIndex = 3;

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(290, 119);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.lblFolder,
                                                                          this.cmdCancel,
                                                                          this.progressBar});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSearchingProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scanning MetaStock Folder";
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is turned off first because the DoEvents calls made during the rebuild
            // would otherwise let it tick again and start a second rebuild.
            timer.Enabled = false;
            _symbolIndex.ProgressChanged += 
                new ProgressEventHandler(SymbolIndex_ProgressChanged);
            _symbolIndex.RebuildIndexReal();
            Close();
        }

        private void SymbolIndex_ProgressChanged(object sender, ProgressEventArgs e)
        {
            // Maximum is set before Value, so a Value above the old Maximum passes ProgressBar's
            // range check.
            progressBar.Maximum = e.UpperBound;
            progressBar.Value = e.Current;
            lblFolder.Text = (e.Message == null ? "" : e.Message) + 
                "\r\nFound: " + _symbolIndex.Count;
            this.Update();
            // Without this pump the UI thread stays inside RebuildIndexReal, and no clicks or
            // repaints are handled until it returns.
            Application.DoEvents();
        }

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            _symbolIndex.CancelBuild();
        }
    }
}
