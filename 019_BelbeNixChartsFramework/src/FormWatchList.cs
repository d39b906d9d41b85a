/*
 * A properties dialog for a security group. It shows the group's symbols as editable text and, for
 * watch lists only, a choice of sort order. PopulateControls fills the controls at construction
 * and caches the group's securities. Edits to the text or the sort choice set a changed flag. On
 * OK, if something changed and the group is a WatchListGroup, the dialog applies the sort rule,
 * parses the text back into securities through Symbols, updates the group, and asks the owning MDI
 * form to refresh. The file also holds SecurityGroupReader, which picks the group type to build
 * from an XML element name.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Summary description for FormWatchList.
	/// </summary>
	public class FormWatchList : Form
	{
		private SecurityGroup _securityGroup;
		private SecurityList _securities; // used for initial securities as supplied too.
		/// <summary>
		/// Set by text or sort-order edits; cmdOK_Click writes back to the group only when this is
		/// true.
		/// </summary>
		private bool _changed;
		private Button cmdOK;
		private Button cmdCancel;
		private TabControl tabControl;
		private TabPage tabGeneral;
		private Label lblSymbols;
		private TextBox txtSymbols;
		private Label label1;
		private TabPage tabSortOrder;
		private Button cmdDefaults;
		private GroupBox groupBox1;
		private RadioButton rdbColor;
		private RadioButton rdbName;
		private RadioButton rdbSymbol;
		private RadioButton rdbComment;
		private System.ComponentModel.Container components = null;

		public FormWatchList(SecurityGroup sg)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
            Icon =
				Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
			_securityGroup = sg;
			// Must run after InitializeComponent, because it writes into the controls created
			// there.
			this.PopulateControls();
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
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.txtSymbols = new System.Windows.Forms.TextBox();
			this.lblSymbols = new System.Windows.Forms.Label();
			this.tabSortOrder = new System.Windows.Forms.TabPage();
			this.cmdDefaults = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rdbComment = new System.Windows.Forms.RadioButton();
			this.rdbColor = new System.Windows.Forms.RadioButton();
			this.rdbName = new System.Windows.Forms.RadioButton();
			this.rdbSymbol = new System.Windows.Forms.RadioButton();
			this.tabControl.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabSortOrder.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(106, 250);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(140, 35);
			this.cmdOK.TabIndex = 0;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(259, 250);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(128, 35);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			this.tabControl.Controls.Add(this.tabGeneral);
			this.tabControl.Controls.Add(this.tabSortOrder);
			this.tabControl.Location = new System.Drawing.Point(13, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(374, 226);
			this.tabControl.TabIndex = 2;
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.label1);
			this.tabGeneral.Controls.Add(this.txtSymbols);
			this.tabGeneral.Controls.Add(this.lblSymbols);
			this.tabGeneral.Location = new System.Drawing.Point(4, 29);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(366, 193);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "General";
			this.tabGeneral.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(26, 281);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(537, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Please enter a comma, space, or line separated list of symbols";
			// 
			// txtSymbols
			// 
			this.txtSymbols.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			this.txtSymbols.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtSymbols.Location = new System.Drawing.Point(26, 47);
			this.txtSymbols.Multiline = true;
			this.txtSymbols.Name = "txtSymbols";
			this.txtSymbols.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSymbols.Size = new System.Drawing.Size(310, 87);
			this.txtSymbols.TabIndex = 1;
			this.txtSymbols.Text = "BHP,WOW";
			this.txtSymbols.TextChanged += new System.EventHandler(this.txtSymbols_TextChanged);
			// 
			// lblSymbols
			// 
			this.lblSymbols.Location = new System.Drawing.Point(26, 23);
			this.lblSymbols.Name = "lblSymbols";
			this.lblSymbols.Size = new System.Drawing.Size(166, 24);
			this.lblSymbols.TabIndex = 0;
			this.lblSymbols.Text = "Symbols:";
			// 
			// tabSortOrder
			// 
			this.tabSortOrder.Controls.Add(this.cmdDefaults);
			this.tabSortOrder.Controls.Add(this.groupBox1);
			this.tabSortOrder.Location = new System.Drawing.Point(4, 29);
			this.tabSortOrder.Name = "tabSortOrder";
			this.tabSortOrder.Size = new System.Drawing.Size(606, 329);
			this.tabSortOrder.TabIndex = 1;
			this.tabSortOrder.Text = "Sort Order";
			this.tabSortOrder.UseVisualStyleBackColor = true;
			// 
			// cmdDefaults
			// 
			this.cmdDefaults.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.cmdDefaults.Location = new System.Drawing.Point(26, 254);
			this.cmdDefaults.Name = "cmdDefaults";
			this.cmdDefaults.Size = new System.Drawing.Size(140, 35);
			this.cmdDefaults.TabIndex = 2;
			this.cmdDefaults.Text = "Defaults...";
			this.cmdDefaults.Visible = false;
			this.cmdDefaults.Click += new System.EventHandler(this.cmdDefaults_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rdbComment);
			this.groupBox1.Controls.Add(this.rdbColor);
			this.groupBox1.Controls.Add(this.rdbName);
			this.groupBox1.Controls.Add(this.rdbSymbol);
			this.groupBox1.Location = new System.Drawing.Point(26, 20);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(227, 170);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Sort Order";
			// 
			// rdbComment
			// 
			this.rdbComment.AutoSize = true;
			this.rdbComment.Location = new System.Drawing.Point(26, 132);
			this.rdbComment.Name = "rdbComment";
			this.rdbComment.Size = new System.Drawing.Size(103, 24);
			this.rdbComment.TabIndex = 3;
			this.rdbComment.Text = "Comment";
			this.rdbComment.UseVisualStyleBackColor = true;
			// 
			// rdbColor
			// 
			this.rdbColor.AutoSize = true;
			this.rdbColor.Location = new System.Drawing.Point(26, 98);
			this.rdbColor.Name = "rdbColor";
			this.rdbColor.Size = new System.Drawing.Size(80, 24);
			this.rdbColor.TabIndex = 2;
			this.rdbColor.Text = "Colour";
			this.rdbColor.UseVisualStyleBackColor = true;
			this.rdbColor.CheckedChanged += new System.EventHandler(this.sortOrder_CheckedChanged);
			// 
			// rdbName
			// 
			this.rdbName.AutoSize = true;
			this.rdbName.Location = new System.Drawing.Point(26, 61);
			this.rdbName.Name = "rdbName";
			this.rdbName.Size = new System.Drawing.Size(76, 24);
			this.rdbName.TabIndex = 1;
			this.rdbName.Text = "Name";
			this.rdbName.UseVisualStyleBackColor = true;
			this.rdbName.CheckedChanged += new System.EventHandler(this.sortOrder_CheckedChanged);
			// 
			// rdbSymbol
			// 
			this.rdbSymbol.AutoSize = true;
			this.rdbSymbol.Checked = true;
			this.rdbSymbol.Location = new System.Drawing.Point(26, 28);
			this.rdbSymbol.Name = "rdbSymbol";
			this.rdbSymbol.Size = new System.Drawing.Size(86, 24);
			this.rdbSymbol.TabIndex = 0;
			this.rdbSymbol.TabStop = true;
			this.rdbSymbol.Text = "Symbol";
			this.rdbSymbol.UseVisualStyleBackColor = true;
			this.rdbSymbol.CheckedChanged += new System.EventHandler(this.sortOrder_CheckedChanged);
			// 
			// FormWatchList
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(400, 294);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Name = "FormWatchList";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WatchList Properties";
			this.tabControl.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabGeneral.PerformLayout();
			this.tabSortOrder.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public SecurityList Symbols
		{
			get 
			{
				// Records symbols already handled, so a symbol typed twice is looked up and added
				// only once.
				StringCollection arrayList = new StringCollection();

				// first take the symbol list from the textbox, and turn it into a SecurityList
				string symbols = txtSymbols.Text.ToUpper();
				// Spaces, tabs and CRLF all become commas. For example, "bhp wow,\r\nCBA" becomes
				// "BHP,WOW,,CBA", which splits into BHP, WOW, an empty entry and CBA; the empty
				// entry is skipped below.
				string[] array = symbols.Replace(" ", ",").Replace("\t", ",").Replace("\r\n", ",").Split(new char[] {','});
				SecurityList list = new SecurityList();
				foreach (string symbol in array)
				{
					string sym = symbol.Trim();
					if (sym == "")
						continue;
					if (!arrayList.Contains(sym))
					{
						arrayList.Add(sym);
						// The group's own cached securities are tried first and the data source
						// second; a symbol found in neither is dropped from the result without
						// notice.
						Security sec = _securities.FindSecurity(sym);
						if (sec == null)
						{
							// look up in SourceManager
							sec = SourceManager.DataSource.GetSecurity(sym);
						}
						if (sec != null)
							list.Add(sec);

					}
					
				}

				return list;
			}
		}

		/// <summary>
		/// Maps the radio buttons to a SortRule. The getter falls back to BySymbol when none of the
		/// other three is checked, and the setter leaves the buttons as they are for any other
		/// value.
		/// </summary>
		private BelbeNix.BullCharts.Common.SortRule SortRuleSettign
		{
			get
			{
				if (rdbColor.Checked)
					return SortRule.ByColor;
				if (rdbName.Checked)
					return SortRule.ByName;
				if (rdbComment.Checked)
					return SortRule.ByComment;
				return SortRule.BySymbol;
			}
			set
			{
				if (value == SortRule.ByName)
				{
					rdbName.Checked = true;
					return;
				}
				if (value == SortRule.ByColor)
				{
					rdbColor.Checked = true;
					return;
				}
				if (value == SortRule.BySymbol)
				{
					rdbSymbol.Checked = true;
					return;
				}
				if (value == SortRule.ByComment)
				{
					rdbComment.Checked = true;
					return;
				}
			}

		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Only a WatchListGroup receives the edits; for other group types OK simply closes the
			// dialog.
			if (_changed && _securityGroup is WatchListGroup group)
			{
                group.SecuritySortRule = SortRuleSettign;
				// The dialog must be shown with a FormMDI as its Owner for this cast to succeed.
				FormMDI mdi = (FormMDI) Owner;
				// Symbols re-parses the current text on each access, so this list matches what is
				// in the text box at click time.
				group.UpdateSymbolList( Symbols);
                mdi.refreshDynamicWatchlist("unknown", txtSymbols.Text, group,null);

            }
			this.Close();
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void txtSymbols_TextChanged(object sender, EventArgs e)
		{
			_changed = true;
		}
		
		private void PopulateControls()
		{
			_securities = _securityGroup.GetSecurities();

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool first = true;
			foreach (Security security in _securities)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.Append(", ");
				}
				sb.Append(security.Symbol);
			}
			txtSymbols.Text = sb.ToString();
			// Setting the text above raises TextChanged, so the flag is reset here so that merely
			// opening the dialog does not count as a change.
			_changed = false;

			// Sort order applies only to watch lists; other groups lose that tab.
			if (_securityGroup is WatchListGroup)
			{
				SortRuleSettign = ((WatchListGroup)_securityGroup).SecuritySortRule;
			}
			else
			{
				// remove the sort order tab
				this.tabControl.TabPages.Remove(tabSortOrder);
			}

		}


		private void sortOrder_CheckedChanged(object sender, EventArgs e)
		{
			_changed = true;
		}

		private void cmdDefaults_Click(object sender, EventArgs e)
		{
			if (!(_securityGroup is WatchListGroup))
			{
				return;
			}
			using (FormDefaults dlgDefaults = new FormDefaults())
			{
				DefaultList defaultsList = new DefaultList();
				// --- reset to defaults
				defaultsList.AddDefault(GetRegistryPath(), "WatchListGroup", Setting.WatchListSortRule, SortRuleSettign, SortRule.BySymbol);

				dlgDefaults.DefaultList = defaultsList;
				dlgDefaults.IDefaults = _securityGroup as WatchListGroup;
				dlgDefaults.CanSaveSettings = true;
				dlgDefaults.ShowDialog();
				// Values are copied back only if the user chose to replace the current settings.
				// Setting SortRuleSettign checks a radio button, which raises CheckedChanged and
				// marks the dialog changed.
				if (dlgDefaults.ReplaceCurrentSettings == true)
				{
					foreach (DefaultItem item in defaultsList)
					{
						switch(item.Setting)
						{
							case Setting.WatchListSortRule:
								SortRuleSettign = (SortRule)item.CurrentValue;
								break;
						}
					}
				}
			}
		}

		private string GetRegistryPath()
		{
			return Preferences.RegistryPath + "\\SortOrder";
		}
	}

	public class SecurityGroupReader : ISecurityGroupReader
    {
        #region ISecurityGroupReader Members

        /// <summary>
        /// Returns null when the reader is not on an element or the element name is not one of the
        /// listed cases; each matching constructor receives the reader positioned on that element.
        /// </summary>
        public ISecurityGroup ReadXmlSecurityGroup(XmlReader reader)
        {
            SecurityGroup group = null;

            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.Name)
                {
                    case "SecurityType":
                        group = new SecurityTypeGroup(reader);
                        break;
                    case "WatchList":
                        group = new WatchListGroup(reader);
                        break;
                    case "WatchListFolder":
                        group = new WatchListFolder(reader);
                        break;
                    case "DefaultGroup":
                        group = new DefaultGroup(reader);
                        break;
                    case "AllSymbols":
                        group = new AllSymbolsGroup(reader);
                        break;
                    case "MetaStock":
                        group = new MetaStockGroup(reader);
                        break;
                    case "IndustryGroup":
                        group = new IndustryGroup(reader);
                        break;
                    case "IndexComposition":
                        group = new IndexCompositionGroup(reader);
                        break;
                    case "Other":
                        group = new OtherGroup(reader);
                        break;
                }
            }

            return group;
        }

        #endregion
    }
}
