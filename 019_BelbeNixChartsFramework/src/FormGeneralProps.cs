/*
 * A dialog that shows chart titles and data on a General tab. When built with showColorTab true,
 * it also lets the user edit the sort order and the colour list on a second tab, which starts from
 * AppRoot.Root.ColorList and the "SortOrder" registry setting. OK first rejects duplicate colours,
 * then writes the sort rule, stores the colour list only if it differs and raises
 * ColorListChanged. Without the colour tab, Cancel is hidden and OK only closes the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Common;
using BelbeNix.Data;

namespace BelbeNix.ChartsFramework
{
	public class FormGeneralProps : System.Windows.Forms.Form
	{
		private TabControl tabControl;
		private TabPage tabGeneral;
		private Button cmdOK;
		private Label lblTitles;
		private Label lblData;
		private TabPage tabColor;
		private Label lbColorOrder;
		private GroupBox groupBox1;
		private RadioButton rdbColor;
		private RadioButton rdbName;
		private RadioButton rdbSymbol;
		private Button cmdCancel;
		private ColorPanel colorPanel;
		private LinkLabel linkRestore;
		/// <summary>
		/// Raised by SaveColorOrder after a changed colour list has been stored in AppRoot.Root and
		/// saved.
		/// </summary>
		public System.EventHandler ColorListChanged;
		private RadioButton rdbComment;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormGeneralProps() : this(false)
		{
		}

        public FormGeneralProps(bool showColorTab)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Removing the tab is what later makes ValidateForm and cmdOK_Click skip all colour
			// and sort-order work. OK moves to Cancel's place so the single button sits at the
			// right edge.
			if (!showColorTab)
			{
				tabControl.TabPages.Remove(tabColor);
				cmdCancel.Enabled = false;
				cmdCancel.Visible = false;
				this.cmdOK.Location = this.cmdCancel.Location;
			}
			else
			{
				PopulateColorPanel();
				PopulateSortOrder();
			}

			Icon = Preferences.AppIcon;
            Themes.ApplyThemes(this);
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGeneralProps));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.lblData = new System.Windows.Forms.Label();
            this.lblTitles = new System.Windows.Forms.Label();
            this.tabColor = new System.Windows.Forms.TabPage();
            this.linkRestore = new System.Windows.Forms.LinkLabel();
            this.colorPanel = new BelbeNix.ChartsFramework.ColorPanel();
            this.lbColorOrder = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdbColor = new System.Windows.Forms.RadioButton();
            this.rdbName = new System.Windows.Forms.RadioButton();
            this.rdbSymbol = new System.Windows.Forms.RadioButton();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.rdbComment = new System.Windows.Forms.RadioButton();
            this.tabControl.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.tabColor.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabGeneral);
            this.tabControl.Controls.Add(this.tabColor);
            this.tabControl.Location = new System.Drawing.Point(8, 7);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(384, 248);
            this.tabControl.TabIndex = 5;
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.lblData);
            this.tabGeneral.Controls.Add(this.lblTitles);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Size = new System.Drawing.Size(376, 222);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // lblData
            // 
            this.lblData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblData.Location = new System.Drawing.Point(144, 16);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(216, 192);
            this.lblData.TabIndex = 1;
            // 
            // lblTitles
            // 
            this.lblTitles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTitles.Location = new System.Drawing.Point(16, 16);
            this.lblTitles.Name = "lblTitles";
            this.lblTitles.Size = new System.Drawing.Size(120, 192);
            this.lblTitles.TabIndex = 0;
            // 
            // tabColor
            // 
            this.tabColor.Controls.Add(this.linkRestore);
            this.tabColor.Controls.Add(this.colorPanel);
            this.tabColor.Controls.Add(this.lbColorOrder);
            this.tabColor.Controls.Add(this.groupBox1);
            this.tabColor.Location = new System.Drawing.Point(4, 22);
            this.tabColor.Name = "tabColor";
            this.tabColor.Size = new System.Drawing.Size(376, 222);
            this.tabColor.TabIndex = 1;
            this.tabColor.Text = "Sort Order";
            this.tabColor.UseVisualStyleBackColor = true;
            // 
            // linkRestore
            // 
            this.linkRestore.AutoSize = true;
            this.linkRestore.Location = new System.Drawing.Point(251, 199);
            this.linkRestore.Name = "linkRestore";
            this.linkRestore.Size = new System.Drawing.Size(119, 13);
            this.linkRestore.TabIndex = 3;
            this.linkRestore.TabStop = true;
            this.linkRestore.Text = "Restore factory defaults";
            this.linkRestore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRestore_LinkClicked);
            // 
            // colorPanel
            // 
            this.colorPanel.ColorList = ((System.Collections.IList)(resources.GetObject("colorPanel.ColorList")));
            this.colorPanel.Location = new System.Drawing.Point(154, 29);
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new System.Drawing.Size(219, 157);
            this.colorPanel.TabIndex = 2;
            // 
            // lbColorOrder
            // 
            this.lbColorOrder.AutoSize = true;
            this.lbColorOrder.Location = new System.Drawing.Point(157, 13);
            this.lbColorOrder.Name = "lbColorOrder";
            this.lbColorOrder.Size = new System.Drawing.Size(66, 13);
            this.lbColorOrder.TabIndex = 1;
            this.lbColorOrder.Text = "Colour Order";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rdbComment);
            this.groupBox1.Controls.Add(this.rdbColor);
            this.groupBox1.Controls.Add(this.rdbName);
            this.groupBox1.Controls.Add(this.rdbSymbol);
            this.groupBox1.Location = new System.Drawing.Point(3, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(142, 114);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sort Order";
            // 
            // rdbColor
            // 
            this.rdbColor.AutoSize = true;
            this.rdbColor.Location = new System.Drawing.Point(16, 67);
            this.rdbColor.Name = "rdbColor";
            this.rdbColor.Size = new System.Drawing.Size(55, 17);
            this.rdbColor.TabIndex = 2;
            this.rdbColor.Text = "Colour";
            this.rdbColor.UseVisualStyleBackColor = true;
            // 
            // rdbName
            // 
            this.rdbName.AutoSize = true;
            this.rdbName.Location = new System.Drawing.Point(16, 42);
            this.rdbName.Name = "rdbName";
            this.rdbName.Size = new System.Drawing.Size(53, 17);
            this.rdbName.TabIndex = 1;
            this.rdbName.Text = "Name";
            this.rdbName.UseVisualStyleBackColor = true;
            // 
            // rdbSymbol
            // 
            this.rdbSymbol.AutoSize = true;
            this.rdbSymbol.Checked = true;
            this.rdbSymbol.Location = new System.Drawing.Point(16, 19);
            this.rdbSymbol.Name = "rdbSymbol";
            this.rdbSymbol.Size = new System.Drawing.Size(59, 17);
            this.rdbSymbol.TabIndex = 0;
            this.rdbSymbol.TabStop = true;
            this.rdbSymbol.Text = "Symbol";
            this.rdbSymbol.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(199, 261);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(88, 24);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Location = new System.Drawing.Point(304, 261);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(88, 24);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // rdbComment
            // 
            this.rdbComment.AutoSize = true;
            this.rdbComment.Location = new System.Drawing.Point(16, 91);
            this.rdbComment.Name = "rdbComment";
            this.rdbComment.Size = new System.Drawing.Size(69, 17);
            this.rdbComment.TabIndex = 3;
            this.rdbComment.Text = "Comment";
            this.rdbComment.UseVisualStyleBackColor = true;
            // 
            // FormGeneralProps
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 294);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.cmdOK);
            this.MinimumSize = new System.Drawing.Size(360, 280);
            this.Name = "FormGeneralProps";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormGeneralProps";
            this.tabControl.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.tabColor.ResumeLayout(false);
            this.tabColor.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		public string Titles
		{
			get{ return lblTitles.Text; }
			set{ lblTitles.Text = Convert(value); }
		}

		public string Data
		{
			get{ return lblData.Text; }
			set{ lblData.Text = Convert(value); }
		}

		/// <summary>
		/// For example, "A&amp;B\r\nC" becomes "A&amp;&amp;B\r\n\r\nC".
		/// </summary>
		private string Convert(string value)
		{
			// & is a access key character and needs to be doubled in a label
			// "\r\n"-> "\r\n\r\n" gives a blank line between entries
			return value.Replace("&", "&&").
				Replace("\r\n", "\r\n\r\n");
		}

        private void PopulateColorPanel()
		{
            colorPanel.ColorList = AppRoot.Root.ColorList;
		}

		/// <summary>
		/// Parses the stored name back into a SortRule, falling back to "Symbol" when nothing is
		/// stored, then checks the matching radio button.
		/// </summary>
		private void PopulateSortOrder()
		{
			SortRule rule = (SortRule) Enum.Parse(typeof(SortRule), 
				Registry.GetSetting("SortOrder", SortRule.Symbol.ToString()));
			if (rule == SortRule.Symbol)
			{
				rdbSymbol.Checked = true;
			}
			else if (rule == SortRule.Name)
			{
				rdbName.Checked = true;
			}
			else if (rule == SortRule.Color)
			{
				rdbColor.Checked = true;
			}
			else if (rule == SortRule.Comment)
			{
				rdbComment.Checked = true;
			}
		}

		/// <summary>
		/// Colours are compared as ARGB integers, so two entries that differ only in alpha count as
		/// distinct. The first repeat shows an error and returns false, which keeps the dialog
		/// open.
		/// </summary>
		private bool ValidateForm()
		{
			// check for duplicated colors
			if (!tabControl.TabPages.Contains(tabColor)) return true;
			// collect all the colors
			Hashtable hash = new Hashtable();
			foreach (int color in colorPanel.ColorList)
			{
				if (hash.Contains(color))
				{
					MessageBox.Show("There are duplicated colour. Please check.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				hash.Add(color, color);
			}

			return true;
		}

		private void SaveSortOrder()
		{
			// If no radio button is checked, the rule stays Symbol.
			SortRule rule = SortRule.Symbol;
			if (rdbSymbol.Checked){ rule = SortRule.Symbol; }
			else if (rdbName.Checked){ rule = SortRule.Name; }
			else if (rdbColor.Checked){ rule = SortRule.Color; }
			else if (rdbComment.Checked) { rule = SortRule.Comment; }
			// save sort oder setting to the registry
			Registry.SaveSetting("SortOrder", rule.ToString());
		}

		/// <summary>
		/// A difference in count marks the list as changed. Otherwise the entries are compared
		/// pairwise, and object.Equals compares boxed ints by value: [255, 16] against [255, 17] is
		/// found changed at index 1, and the loop stops there.
		/// </summary>
		private void SaveColorOrder()
		{
			bool changed = false;
			IList list = colorPanel.ColorList;
			if (list.Count != AppRoot.Root.ColorList.Count)
			{
				changed = true;
			}
			else
			{
				for (int i=0; i<list.Count; i++)
				{
					if (!object.Equals(list[i], AppRoot.Root.ColorList[i]))
					{
						changed = true;
						break;
					}
				}
			}
			if (changed)
			{
			    AppRoot.Root.ColorList = list;
			    AppRoot.Root.SaveColorList();
				if (ColorListChanged != null)
				{
					ColorListChanged(this, EventArgs.Empty);
				}
			}
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// check and see if there are duplicated colors
			if (!ValidateForm()) return;
			if (tabControl.TabPages.Contains(tabColor))
			{
				SaveSortOrder();
				SaveColorOrder();
			}
			Close();
		}

		/// <summary>
		/// Closes without writing the sort order or the colour list.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Only refills the panel; nothing is stored until OK passes validation.
		/// </summary>
		private void linkRestore_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			colorPanel.ColorList = Preferences.DefaultColorList;
		}

    }
}
