/*
 * Property panel that shows and edits the settings of marker plots. The constructor fills the icon
 * list with glyphs drawn in the icon font and fills the size list with every IconSize value.
 * Assigning MarkerPlotInfo loads one plot's values into the controls. Each control's change
 * handler then writes the new value to every entry in CurrentApplyList and raises OnPlotChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Property panel for marker plots.
	/// </summary>
	public class MarkerPlotProps : PlotProps
	{	
		private MarkerPlotInfo plotInfo;
		private ColorBox plotColorBox;
		private ComboBox cmbIcon;
		private Label lblColor;
		private Label lblIcon;
		private Label lblPosition;
		private ComboBox cmbSize;
		private Panel panelPos;
		private RadioButton radioBelow;
		private RadioButton radioAbove;
		private Label lblLabels;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox txtLabel;
		private System.Windows.Forms.Button cmdFont;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbShow;
		private System.ComponentModel.IContainer components;

		// Indices into label show options.
		private const int IconAndLabel = 0;
		/// <summary>
		/// These values are positions in cmbShow's item list ("Full Label", "Abbreviate Text", "No
		/// Label"), so they must follow that item order.
		/// </summary>
		private const int IconOnly = 2;
		private const int Abbreviate = 1;
		
		public MarkerPlotProps()
		{
			InitializeComponent();
		
			// The icon font is three points larger than the combo's own font so the glyphs stay
			// readable.
			cmbIcon.Font = new System.Drawing.Font(IconWidget.IconFontName, cmbIcon.Font.Size + 3);
			cmbIcon.Items.Clear();
			cmbIcon.Items.AddRange(IconWidget.IconCharList);
			// IconCharList must not be empty, because the first item is measured. With
			// OwnerDrawFixed, every row uses this measured height.
			Size itemSize = TextRenderer.MeasureText(cmbIcon.Items[0].ToString(), cmbIcon.Font);
			cmbIcon.ItemHeight = itemSize.Height;
			
			foreach (IconSize iconSize in Enum.GetValues(typeof(IconSize))) 
			{
				cmbSize.Items.Add(iconSize);
			}

			BelbeNix.Controls.Themes.ApplyThemes(this);
		}


		#region Component Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.plotColorBox = new BelbeNix.Controls.ColorBox();
			this.lblColor = new System.Windows.Forms.Label();
			this.cmbIcon = new System.Windows.Forms.ComboBox();
			this.lblIcon = new System.Windows.Forms.Label();
			this.lblPosition = new System.Windows.Forms.Label();
			this.cmbSize = new System.Windows.Forms.ComboBox();
			this.panelPos = new System.Windows.Forms.Panel();
			this.radioBelow = new System.Windows.Forms.RadioButton();
			this.radioAbove = new System.Windows.Forms.RadioButton();
			this.lblLabels = new System.Windows.Forms.Label();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.txtLabel = new System.Windows.Forms.TextBox();
			this.cmdFont = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbShow = new System.Windows.Forms.ComboBox();
			this.panelPos.SuspendLayout();
			this.SuspendLayout();
			// 
			// plotColorBox
			// 
			this.plotColorBox.Color = System.Drawing.SystemColors.WindowText;
			this.plotColorBox.Location = new System.Drawing.Point(72, 0);
			this.plotColorBox.Name = "plotColorBox";
			this.plotColorBox.Size = new System.Drawing.Size(104, 24);
			this.plotColorBox.TabIndex = 31;
			this.toolTip.SetToolTip(this.plotColorBox, "Colour of the marker icon.");
			this.plotColorBox.ColorChanged += new System.EventHandler(this.plotColorBox_ColorChanged);
			// 
			// lblColor
			// 
			this.lblColor.Location = new System.Drawing.Point(0, 0);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(80, 16);
			this.lblColor.TabIndex = 29;
			this.lblColor.Text = "Colour:";
			// 
			// cmbIcon
			// 
			this.cmbIcon.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbIcon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbIcon.ItemHeight = 15;
			this.cmbIcon.Location = new System.Drawing.Point(72, 32);
			this.cmbIcon.Name = "cmbIcon";
			this.cmbIcon.Size = new System.Drawing.Size(40, 21);
			this.cmbIcon.TabIndex = 32;
			this.toolTip.SetToolTip(this.cmbIcon, "Picture (icon) shown when marker is triggered.");
			this.cmbIcon.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbIcon_DrawItem);
			this.cmbIcon.SelectedIndexChanged += new System.EventHandler(this.cmbIcon_SelectedIndexChanged);
			// 
			// lblIcon
			// 
			this.lblIcon.Location = new System.Drawing.Point(0, 32);
			this.lblIcon.Name = "lblIcon";
			this.lblIcon.Size = new System.Drawing.Size(64, 16);
			this.lblIcon.TabIndex = 33;
			this.lblIcon.Text = "Icon:";
			// 
			// lblPosition
			// 
			this.lblPosition.Location = new System.Drawing.Point(0, 64);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new System.Drawing.Size(80, 16);
			this.lblPosition.TabIndex = 36;
			this.lblPosition.Text = "Position:";
			// 
			// cmbSize
			// 
			this.cmbSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSize.Location = new System.Drawing.Point(112, 32);
			this.cmbSize.Name = "cmbSize";
			this.cmbSize.Size = new System.Drawing.Size(64, 21);
			this.cmbSize.TabIndex = 41;
			this.toolTip.SetToolTip(this.cmbSize, "Size of icon.");
			this.cmbSize.SelectedIndexChanged += new System.EventHandler(this.cmbSize_SelectedIndexChanged);
			// 
			// panelPos
			// 
			this.panelPos.Controls.Add(this.radioBelow);
			this.panelPos.Controls.Add(this.radioAbove);
			this.panelPos.Location = new System.Drawing.Point(72, 64);
			this.panelPos.Name = "panelPos";
			this.panelPos.Size = new System.Drawing.Size(104, 16);
			this.panelPos.TabIndex = 42;
			// 
			// radioBelow
			// 
			this.radioBelow.Location = new System.Drawing.Point(56, 0);
			this.radioBelow.Name = "radioBelow";
			this.radioBelow.Size = new System.Drawing.Size(64, 16);
			this.radioBelow.TabIndex = 40;
			this.radioBelow.Text = "Below";
			this.toolTip.SetToolTip(this.radioBelow, "Draw marker below line.");
			this.radioBelow.CheckedChanged += new System.EventHandler(this.radioBelow_CheckedChanged);
			// 
			// radioAbove
			// 
			this.radioAbove.Location = new System.Drawing.Point(0, 0);
			this.radioAbove.Name = "radioAbove";
			this.radioAbove.Size = new System.Drawing.Size(56, 16);
			this.radioAbove.TabIndex = 39;
			this.radioAbove.Text = "Above";
			this.toolTip.SetToolTip(this.radioAbove, "Draw marker above line.");
			this.radioAbove.CheckedChanged += new System.EventHandler(this.radioAbove_CheckedChanged);
			// 
			// lblLabels
			// 
			this.lblLabels.Location = new System.Drawing.Point(0, 120);
			this.lblLabels.Name = "lblLabels";
			this.lblLabels.Size = new System.Drawing.Size(64, 16);
			this.lblLabels.TabIndex = 43;
			this.lblLabels.Text = "Label Text:";
			// 
			// txtLabel
			// 
			this.txtLabel.Location = new System.Drawing.Point(72, 120);
			this.txtLabel.Multiline = true;
			this.txtLabel.Name = "txtLabel";
			this.txtLabel.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLabel.Size = new System.Drawing.Size(104, 40);
			this.txtLabel.TabIndex = 45;
			this.txtLabel.TextChanged += new System.EventHandler(this.txtLabel_TextChanged);
			// 
			// cmdFont
			// 
			this.cmdFont.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdFont.Location = new System.Drawing.Point(128, 160);
			this.cmdFont.Name = "cmdFont";
			this.cmdFont.Size = new System.Drawing.Size(48, 16);
			this.cmdFont.TabIndex = 46;
			this.cmdFont.Text = "Font";
			this.cmdFont.Click += new System.EventHandler(this.cmdFont_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 48;
			this.label1.Text = "Show Label:";
			// 
			// cmbShow
			// 
			this.cmbShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbShow.Items.AddRange(new object[] {
            "Full Label",
            "Abbreviate Text",
            "No Label"});
			this.cmbShow.Location = new System.Drawing.Point(72, 88);
			this.cmbShow.Name = "cmbShow";
			this.cmbShow.Size = new System.Drawing.Size(104, 21);
			this.cmbShow.TabIndex = 49;
			this.cmbShow.SelectedIndexChanged += new System.EventHandler(this.cmbShow_SelectedIndexChanged);
			// 
			// MarkerPlotProps
			// 
			this.Controls.Add(this.cmbShow);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmdFont);
			this.Controls.Add(this.txtLabel);
			this.Controls.Add(this.lblLabels);
			this.Controls.Add(this.panelPos);
			this.Controls.Add(this.cmbSize);
			this.Controls.Add(this.lblPosition);
			this.Controls.Add(this.lblIcon);
			this.Controls.Add(this.cmbIcon);
			this.Controls.Add(this.plotColorBox);
			this.Controls.Add(this.lblColor);
			this.Name = "MarkerPlotProps";
			this.Size = new System.Drawing.Size(179, 176);
			this.panelPos.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returns the same object as MarkerPlotInfo, typed as the base class.
		/// </summary>
		public override PlotInfo PlotInfo
		{ 
			get { return plotInfo; }
		}

		public MarkerPlotInfo MarkerPlotInfo
		{
			get { return plotInfo; }
			set
			{
				plotInfo = value;
				plotColorBox.Color = plotInfo.Pen.Color;
				// If the plot's icon is not in the list, IndexOf gives -1 and the selection is
				// cleared. The icon handler ignores that case.
				cmbIcon.SelectedIndex = cmbIcon.Items.IndexOf(plotInfo.Icon);
				// An unknown size leaves the previous size selection in place instead of clearing
				// it.
				if (cmbSize.Items.IndexOf(plotInfo.IconSize) != -1)
					cmbSize.SelectedIndex = cmbSize.Items.IndexOf(plotInfo.IconSize);
				radioAbove.Checked = plotInfo.DrawAbove;
				radioBelow.Checked = !plotInfo.DrawAbove;
				txtLabel.Text = plotInfo.Label;
				// Abbreviate is checked first, so it wins when both flags are set. For example,
				// Abbreviate true with ShowLabels true selects index 1.
				if (plotInfo.Abbreviate)
					cmbShow.SelectedIndex = Abbreviate;
				else if (plotInfo.ShowLabels)
					cmbShow.SelectedIndex = IconAndLabel;
				else
					cmbShow.SelectedIndex = IconOnly;
				// With "No Label" the label text and font controls are disabled.
				txtLabel.Enabled = cmbShow.SelectedIndex != IconOnly;
				cmdFont.Enabled = txtLabel.Enabled;
			}
		}

		private void plotColorBox_ColorChanged(object sender, EventArgs e)
		{
            foreach (MarkerPlotInfo info in CurrentApplyList)
                info.Pen.Color = plotColorBox.Color;
			OnPlotChanged(new EventArgs());
		}

		private void cmbIcon_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbIcon.SelectedIndex != -1)
			{
				foreach (MarkerPlotInfo info in CurrentApplyList)
					info.Icon = (string)cmbIcon.Items[cmbIcon.SelectedIndex];
			}
			OnPlotChanged(new EventArgs());
		}

		private void cmbSize_SelectedIndexChanged(object sender, EventArgs e)
		{
            foreach (MarkerPlotInfo info in CurrentApplyList)
                info.IconSize = (IconSize)cmbSize.Items[cmbSize.SelectedIndex];
			OnPlotChanged(new EventArgs());
		}

		/// <summary>
		/// Toggling the pair raises both radio handlers. Both write the same DrawAbove value:
		/// choosing Below sets false from each handler.
		/// </summary>
		private void radioAbove_CheckedChanged(object sender, EventArgs e)
		{
			foreach (MarkerPlotInfo info in CurrentApplyList)
				info.DrawAbove = radioAbove.Checked;
			OnPlotChanged(new EventArgs());
		}

		private void radioBelow_CheckedChanged(object sender, EventArgs e)
		{
			foreach (MarkerPlotInfo info in CurrentApplyList)
				info.DrawAbove = !radioBelow.Checked;
			OnPlotChanged(new EventArgs());
		}

		private void txtLabel_TextChanged(object sender, EventArgs e)
		{
			foreach (MarkerPlotInfo info in CurrentApplyList)
				info.Label = txtLabel.Text;
			OnPlotChanged(new EventArgs());
		}

		private void cmbIcon_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Index -1 occurs when the closed combo has no selection; the background and focus
			// rectangle are still drawn.
			e.DrawBackground();
			if (e.Index != -1)
			{
				using (Brush foreBrush = new SolidBrush(e.ForeColor))
				{
					string iconChar = cmbIcon.Items[e.Index].ToString();
					e.Graphics.DrawString(iconChar, cmbIcon.Font, foreBrush, e.Bounds);
				}
			}
			e.DrawFocusRectangle();
		}

		private void cmdFont_Click(object sender, System.EventArgs e)
		{
			// The dialog opens with the loaded plot's font, but the chosen font is copied to every
			// plot in the apply list.
			FontInfo fontInfo = plotInfo.Font;
			System.Drawing.Font f = new System.Drawing.Font(fontInfo.FontFamily, fontInfo.Size, fontInfo.Style);
			fontDialog.Font = f;

			DialogResult result = fontDialog.ShowDialog();
			// Cancelling changes nothing and raises no event.
			if (result == DialogResult.OK)
			{
				f = fontDialog.Font;
				foreach (MarkerPlotInfo info in CurrentApplyList)
				{
					info.Font.FontFamily = f.Name;
					info.Font.Size = f.Size;
					info.Font.Style = f.Style;
				}

				OnPlotChanged(new EventArgs());
			}	
		}

		private void cmbShow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			foreach (MarkerPlotInfo info in CurrentApplyList)
			{
				// Index 0 gives ShowLabels true and Abbreviate false. Index 1 gives Abbreviate
				// only, and index 2 clears both. These round-trip through the MarkerPlotInfo
				// setter.
				info.Abbreviate = cmbShow.SelectedIndex == Abbreviate;
				info.ShowLabels = cmbShow.SelectedIndex == IconAndLabel;
			}
			txtLabel.Enabled = cmbShow.SelectedIndex != IconOnly;
			cmdFont.Enabled = txtLabel.Enabled;
			OnPlotChanged(new EventArgs());
		}	
	}
}
