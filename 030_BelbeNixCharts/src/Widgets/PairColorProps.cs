/*
 * Shows two color pickers that edit FirstColor and SecondColor of any IPairColorStyle; KagiStyle
 * labels them Thick and Thin. Callers set the labels and then assign Style. After that, each
 * change in either picker writes both colors into the style and calls OnValueChanged.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Controls;

#endregion

namespace BelbeNix.Charts.Widgets
{
	public class PairColorProps : BaseProps
	{
		#region Designer components

		private BelbeNix.Controls.ColorBox colorBox2;
		private BelbeNix.Controls.ColorBox colorBox1;
		private BelbeNix.Controls.HorzRule horzRule2;
		private System.Windows.Forms.Label lblColorsHr;
		private System.Windows.Forms.Label lblSecond;
		private System.Windows.Forms.Label lblFirst;
		private System.ComponentModel.Container components;

		#endregion

		public PairColorProps()
		{
			InitializeComponent();

			// Initialize theme colors
			Themes.ApplyThemes(this);
		}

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

		private void InitializeComponent()
		{
			this.colorBox2 = new BelbeNix.Controls.ColorBox();
			this.colorBox1 = new BelbeNix.Controls.ColorBox();
			this.lblSecond = new System.Windows.Forms.Label();
			this.lblFirst = new System.Windows.Forms.Label();
			this.horzRule2 = new BelbeNix.Controls.HorzRule();
			this.lblColorsHr = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// colorBox2
			// 
			this.colorBox2.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox2.Location = new System.Drawing.Point(80, 56);
			this.colorBox2.Name = "colorBox2";
			this.colorBox2.Size = new System.Drawing.Size(88, 24);
			this.colorBox2.TabIndex = 54;
			this.colorBox2.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// colorBox1
			// 
			this.colorBox1.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox1.Location = new System.Drawing.Point(80, 24);
			this.colorBox1.Name = "colorBox1";
			this.colorBox1.Size = new System.Drawing.Size(88, 24);
			this.colorBox1.TabIndex = 53;
			this.colorBox1.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// lblSecond
			// 
			this.lblSecond.Location = new System.Drawing.Point(8, 56);
			this.lblSecond.Name = "lblSecond";
			this.lblSecond.Size = new System.Drawing.Size(48, 16);
			this.lblSecond.TabIndex = 50;
			this.lblSecond.Text = "Second:";
			// 
			// lblFirst
			// 
			this.lblFirst.Location = new System.Drawing.Point(8, 24);
			this.lblFirst.Name = "lblFirst";
			this.lblFirst.Size = new System.Drawing.Size(48, 16);
			this.lblFirst.TabIndex = 49;
			this.lblFirst.Text = "First:";
			// 
			// horzRule2
			// 
			this.horzRule2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.horzRule2.Location = new System.Drawing.Point(48, 8);
			this.horzRule2.Name = "horzRule2";
			this.horzRule2.Size = new System.Drawing.Size(120, 2);
			this.horzRule2.TabIndex = 48;
			this.horzRule2.Text = "horzRule2";
			// 
			// lblColorsHr
			// 
			this.lblColorsHr.Name = "lblColorsHr";
			this.lblColorsHr.Size = new System.Drawing.Size(48, 16);
			this.lblColorsHr.TabIndex = 47;
			this.lblColorsHr.Text = "Colours";
			// 
			// PairColorProps
			// 
			this.Controls.Add(this.colorBox2);
			this.Controls.Add(this.colorBox1);
			this.Controls.Add(this.lblSecond);
			this.Controls.Add(this.lblFirst);
			this.Controls.Add(this.horzRule2);
			this.Controls.Add(this.lblColorsHr);
			this.Name = "PairColorProps";
			this.Size = new System.Drawing.Size(168, 80);
			this.ResumeLayout(false);
		}

		#endregion

		public string FirstLabel
		{
			get
			{
				// Drops the last character, which is the colon the setter appends: "Thick:" reads
				// back as "Thick".
				return lblFirst.Text.Substring(0, lblFirst.Text.Length - 1);
			}
			set
			{
				lblFirst.Text = value + ":";
			}
		}

		public string SecondLabel
		{
			get
			{
				return lblSecond.Text.Substring(0, lblSecond.Text.Length - 1);
			}
			set
			{
				lblSecond.Text = value + ":";
			}
		}

		IPairColorStyle _style;

		public IPairColorStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
				// The handlers are detached while the boxes load the style's colors, so that
				// loading does not call PropertyChanged and write back. They are reattached
				// afterwards. value must not be null.
				colorBox1.ColorChanged -= new System.EventHandler(this.PropertyChanged);
				colorBox2.ColorChanged -= new System.EventHandler(this.PropertyChanged);
				colorBox1.Color = _style.FirstColor;
				colorBox2.Color = _style.SecondColor;
				colorBox1.ColorChanged += new System.EventHandler(this.PropertyChanged);
				colorBox2.ColorChanged += new System.EventHandler(this.PropertyChanged);
			}
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			// Both colors are copied each time, whichever box changed.
			_style.FirstColor = colorBox1.Color;
			_style.SecondColor = colorBox2.Color;

			OnValueChanged(EventArgs.Empty);
		}
	}
}
