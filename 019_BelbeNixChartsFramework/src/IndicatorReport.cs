/*
 * Floating window, not shown in the taskbar, that displays indicator contents as HTML in a
 * WebBrowser filling it. The caller gives its screen position when creating it and replaces the
 * page through updateContents.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.ChartsFramework
{
	// Floating window that shows the indicator contents
	public class IndicatorReport : System.Windows.Forms.Form
	{
		private AppRoot _appRoot;
		private Point _location;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser indicatorContents;

		public IndicatorReport (AppRoot appRoot, Point location)
		{
			_appRoot = appRoot;
			_location = location;

			// Required for Windows Form Designer support
			InitializeComponent();
			// The Manual start position set in InitializeComponent keeps this caller-given
			// location when the window is shown.
			Location = _location;
		}

		public void updateContents(string contents) 
		{
			// Each call replaces the whole page with the given HTML.
			indicatorContents.DocumentText = contents;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.indicatorContents = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// indicatorContents
			// 
			this.indicatorContents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.indicatorContents.Location = new System.Drawing.Point(0, 0);
			this.indicatorContents.MinimumSize = new System.Drawing.Size(20, 20);
			this.indicatorContents.Name = "indicatorContents";
			this.indicatorContents.Size = new System.Drawing.Size(130, 154);
			this.indicatorContents.TabIndex = 0;
			// 
			// IndicatorReport
			// 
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
