using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// UserControl to select a line thickness
	/// </summary>
	[DefaultProperty("Thickness"), DefaultEvent("ThicknessChanged")]
	public class ThicknessBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox cmbThickness;

		public event EventHandler ThicknessChanged;

		/// <summary>
		/// Initializes a new instance of <see cref="ThicknessBox"/>.
		/// </summary>
		public ThicknessBox()
		{
			cmbThickness = new System.Windows.Forms.ComboBox();
			cmbThickness.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			cmbThickness.DrawMode = DrawMode.OwnerDrawFixed;
			cmbThickness.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbThickness.Size = new Size(104, 21);
			cmbThickness.SelectedIndexChanged += new EventHandler(cmbThickness_SelectedIndexChanged);
			cmbThickness.DrawItem += new DrawItemEventHandler(cmbThickness_DrawItem);
			for (int i = 1; i <= 10; i++)
				cmbThickness.Items.Add(i);
			cmbThickness.SelectedIndex = 0;
			Controls.Add(cmbThickness);
			Name = "ThicknessBox";
			Size = new Size(104, 21);
		}

		private void cmbThickness_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index != -1)
			{
				// Each item is drawn as a horizontal line of its own thickness, as DashStyleBox
				// draws its dashes.
				int thickness = (int)cmbThickness.Items[e.Index];
				using (Pen pen = new Pen(Enabled ? e.ForeColor : SystemColors.GrayText, thickness))
				{
					int y = (e.Bounds.Top + e.Bounds.Bottom) / 2;
					e.Graphics.DrawLine(pen, e.Bounds.Left + 5, y, e.Bounds.Right - 5, y);
				}
			}
			e.DrawFocusRectangle();
		}

		private void cmbThickness_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ThicknessChanged != null)
				ThicknessChanged(this, new EventArgs());
		}

		/// <summary>
		/// Gets or sets the thickness in pixels; 0 when none is selected. A thickness not in the
		/// list is added; 0 or less clears the selection.
		/// </summary>
		public int Thickness
		{
			get
			{
				if (cmbThickness.SelectedIndex == -1)
					return 0;
				return (int)cmbThickness.Items[cmbThickness.SelectedIndex];
			}
			set
			{
				if (value <= 0)
				{
					cmbThickness.SelectedIndex = -1;
					return;
				}
				int index = cmbThickness.Items.IndexOf(value);
				if (index == -1)
					index = cmbThickness.Items.Add(value);
				cmbThickness.SelectedIndex = index;
			}
		}
	}
}
