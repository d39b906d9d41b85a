/*
 * Wraps an owner-drawn drop-down list whose items are Dash objects. Each item is drawn as a sample
 * line in the item's foreground colour at LineWidth. The list starts with five standard styles and
 * four custom patterns, with the first one selected. Every change of the inner selection raises
 * DashStyleChanged, whether it comes from the user, from selectItemByIndex or from the Dash
 * setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// UserControl to select dash style
	/// </summary>
	[DefaultProperty("Dash"), DefaultEvent("DashStyleChanged")]
	public class DashStyleBox : System.Windows.Forms.UserControl 
	{
		private System.Windows.Forms.ComboBox cmbStyle;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event EventHandler DashStyleChanged;

		private int lineWidth=2;

		/// <summary>
		/// Initializes a new instance of <see cref="DashStyleBox"/>.
		/// </summary>
		public DashStyleBox() 
		{
			InitializeComponent();
			cmbStyle.Items.AddRange(new object[] {
													 new Dash(DashStyle.Solid),
													 new Dash(DashStyle.Dash),
													 new Dash(DashStyle.Dot),
													 new Dash(DashStyle.DashDot),
													 new Dash(DashStyle.DashDotDot),
													 new Dash(new float[] {3,3}),
													 new Dash(new float[] {4,4}),
													 new Dash(new float[] {6,3}),
													 new Dash(new float[] {6,6})});
			// This selection runs the index-changed handler, but no DashStyleChanged subscriber
			// can be attached yet during construction.
			cmbStyle.SelectedIndex=0;
		}

		public void selectItemByIndex(int index)
		{
			// Only the upper bound is checked, so an index past the last item is ignored.
			if(cmbStyle.Items.Count>index)
				cmbStyle.SelectedIndex=index;
		}

		public void removeItem(int index)
		{
			if(cmbStyle.Items.Count>index)
				cmbStyle.Items.RemoveAt(index);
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.cmbStyle = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cmbStyle
            // 
            this.cmbStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStyle.Name = "cmbStyle";
            this.cmbStyle.Size = new System.Drawing.Size(104, 21);
            this.cmbStyle.TabIndex = 0;
            this.cmbStyle.Click += new System.EventHandler(this.cmbStyle_Click);
            this.cmbStyle.SelectedIndexChanged += new System.EventHandler(this.cmbStyle_SelectedIndexChanged);
            this.cmbStyle.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbStyle_DrawItem);
            // 
            // DashStyleBox
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmbStyle});
            this.Name = "DashStyleBox";
            this.Size = new System.Drawing.Size(104, 21);
            this.ResumeLayout(false);
        }
		#endregion

		private void cmbStyle_DrawItem(object sender, DrawItemEventArgs e)
		{
			// http://msdn.microsoft.com/en-us/magazine/cc301752.aspx
		    if (Enabled)
                e.DrawBackground();
		    else
		    {
                // When the control is disabled, the item area is filled with the control colour
                // instead of the normal or highlighted background.
                SolidBrush fillBrush = new SolidBrush(SystemColors.Control);
                e.Graphics.FillRectangle(fillBrush, e.Bounds);
            }

			if(e.Index!=-1)
			{
				// The pen takes the item's style, and for custom dashes its pattern, through
				// Dash.SetPen. The line is then drawn across the vertical middle of the item,
				// inset 5 pixels at each end.
				Pen pen = new Pen(e.ForeColor);
				pen.Width=LineWidth;
				((Dash)cmbStyle.Items[e.Index]).SetPen(pen);
				int y=(e.Bounds.Top + e.Bounds.Bottom)/2;
				e.Graphics.DrawLine(pen, e.Bounds.Left+5, y, e.Bounds.Right-5, y);
			}
			e.DrawFocusRectangle();
		}

		private void cmbStyle_Click(object sender, EventArgs e)
		{
		}

		private void cmbStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnDashStyleChanged(new EventArgs());
		}

		/// <summary>
		/// Raises the DashStyleChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected void OnDashStyleChanged(EventArgs e) 
		{
			if (DashStyleChanged != null) 
			{
				DashStyleChanged(this, e);
			}
		}

		/// <summary>
		/// Gets or sets a Dash to display.
		/// </summary>
		public Dash Dash 
		{
			get 
			{
				if (cmbStyle.SelectedIndex==-1)
					return null;
				else
					return (Dash) cmbStyle.Items[cmbStyle.SelectedIndex];
			}
			set 
			{
				if (value == null) 
				{
					return;
				}
				// IndexOf relies on Dash.Equals, so an equal dash selects the existing entry. For
				// example, setting new Dash(new float[]{4,4}) selects index 6 instead of adding a
				// tenth item. A null value leaves the selection as it is.
				int index = cmbStyle.Items.IndexOf(value);
				if (index == -1) 
				{
					index = cmbStyle.Items.Add(value);
				}
				cmbStyle.SelectedIndex = index;
			}
		}

		public int LineWidth
		{
			get {return lineWidth;}
			// Invalidating makes the list redraw its samples at the new width.
			set {lineWidth = value;cmbStyle.Invalidate();}
		}

		/// <summary>
		/// DrawItem and the Dash getter cast every item to Dash, so anything added through this
		/// collection must be a Dash.
		/// </summary>
		public ComboBox.ObjectCollection Items
		{
			get{return cmbStyle.Items;}
		}
	}
}
