/*
 * Form that shows indicator content as HTML in a WebBrowser filling the window, at a screen
 * position passed to the constructor. updateContents replaces the browser's document text.
 * ShowInactiveTopmost shows the window without taking focus and moves it above other windows
 * through user32 calls. ShowWithoutActivation returning true also keeps ordinary Show calls from
 * activating it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts
{
	/// <summary>
    /// Displays the indicator
	/// </summary>
	public class IndicatorReport : System.Windows.Forms.Form
	{
		private System.Windows.Forms.WebBrowser indicatorContents;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private Point _location;
        /// <summary>
        /// Win32 values for showing without activating, for the topmost z-order slot, and for the
        /// flag that stops SetWindowPos from activating the window.
        /// </summary>
        private const int SW_SHOWNOACTIVATE = 4;
        private const int HWND_TOPMOST = -1;
        private const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(int hWnd, int hWndInsertAfter,
           int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        public string rawContents = "";
        public string IndicatorName = "";

        public IndicatorReport(System.Drawing.Point location)
		{
            _location = location;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Set after InitializeComponent; the Manual StartPosition set there makes the form use
            // this location instead of choosing its own.
            Location = _location;
		}
        public void updateContents(String contents)
        {
            indicatorContents.DocumentText = contents;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// The window's current position and size are passed back unchanged, so only its z-order
        /// changes. Any exception from the native calls is swallowed and the method returns
        /// normally.
        /// </summary>
        public void ShowInactiveTopmost()
        {
            IndicatorReport frm = this;
            try
            {
                ShowWindow(frm.Handle, SW_SHOWNOACTIVATE);
                SetWindowPos(frm.Handle.ToInt32(), HWND_TOPMOST,
                frm.Left, frm.Top, frm.Width, frm.Height,
                SWP_NOACTIVATE);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// components holds designer-created components and is disposed only on an explicit
			// Dispose, not during finalization.
			if( disposing )
			{
				if(components != null)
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
            this.indicatorContents = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();

            this.indicatorContents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.indicatorContents.Location = new System.Drawing.Point(0, 0);
            this.indicatorContents.MinimumSize = new System.Drawing.Size(20, 20);
            this.indicatorContents.Name = "indicatorContents";
            this.indicatorContents.Size = new System.Drawing.Size(130, 154);
            this.indicatorContents.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(130, 154);
            this.Controls.Add(this.indicatorContents);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IndicatorReport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Indicator Report";
            this.ResumeLayout(false);

        }
		#endregion
	}
}
