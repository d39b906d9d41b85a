/*
 * Holds a WinForms editor for a BullScriptScan that works in one of two modes: one script for the
 * whole scan, or a script per column plus a filter script. The Scan setter copies the scan into
 * the controls, and ApplyToScan copies the controls back. ApplyChanges applies them to the live
 * scan, while GetTempScan applies them to a clone. Column tabs are built at runtime and tracked in
 * three parallel lists, with the Filter tab kept last. Edits to the text boxes, the decimals and
 * the mode raise OnScanChanged.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.BullScript;

namespace BelbeNix.BullScan
{
	public class BullScriptScanEditor : ScanEditor
	{
		private BullScriptScan _scan;
		private System.Windows.Forms.Panel panelMode;
		private System.Windows.Forms.RadioButton radioComplete;
		private System.Windows.Forms.RadioButton radioColumns;
		private System.Windows.Forms.Panel panelComplete;
		private System.Windows.Forms.Button cmdEditor;
		private BelbeNix.BullScript.SyntaxTextBox scriptComplete;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabControl tabColumns;
		private System.Windows.Forms.TabPage tabPageFilter;
		private BelbeNix.BullScript.SyntaxTextBox scriptFilter;
		private System.Windows.Forms.Button cmdCheck;
		private System.Windows.Forms.Button cmdAddColumn;
		private System.Windows.Forms.Button cmdRemove;
		private System.Windows.Forms.Panel panelColumns;
		private System.ComponentModel.Container components = null;

		public BullScriptScanEditor(BullScriptScan scan)
		{
			InitializeComponent();
			// Six empty column tabs are built up front, and the Scan setter adds more when a scan
			// has more columns.
			for (int i=0; i<6; i++)
			{
				AddColumnTab();
			}

			// The parameterless constructor passes null here, which leaves _scan null, so Scan
			// must be assigned before GetTempScan or ApplyChanges dereference it.
			if (scan!=null) Scan = scan;

			BelbeNix.Controls.Themes.ApplyThemes(this);
			tabColumns.SelectedIndex = 0;
		}

		public BullScriptScanEditor()
			: this(null)
		{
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelMode = new System.Windows.Forms.Panel();
			this.radioColumns = new System.Windows.Forms.RadioButton();
			this.radioComplete = new System.Windows.Forms.RadioButton();
			this.panelComplete = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.scriptComplete = new BelbeNix.BullScript.SyntaxTextBox();
			this.cmdEditor = new System.Windows.Forms.Button();
			this.tabColumns = new System.Windows.Forms.TabControl();
			this.tabPageFilter = new System.Windows.Forms.TabPage();
			this.scriptFilter = new BelbeNix.BullScript.SyntaxTextBox();
			this.cmdCheck = new System.Windows.Forms.Button();
			this.panelColumns = new System.Windows.Forms.Panel();
			this.cmdAddColumn = new System.Windows.Forms.Button();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.panelMode.SuspendLayout();
			this.panelComplete.SuspendLayout();
			this.tabColumns.SuspendLayout();
			this.tabPageFilter.SuspendLayout();
			this.panelColumns.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMode
			// 
			this.panelMode.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioColumns,
																					this.radioComplete});
			this.panelMode.Name = "panelMode";
			this.panelMode.Size = new System.Drawing.Size(240, 32);
			this.panelMode.TabIndex = 84;
			// 
			// radioColumns
			// 
			this.radioColumns.Location = new System.Drawing.Point(0, 16);
			this.radioColumns.Name = "radioColumns";
			this.radioColumns.Size = new System.Drawing.Size(192, 16);
			this.radioColumns.TabIndex = 1;
			this.radioColumns.Text = "Script each column separately";
			this.radioColumns.CheckedChanged += new System.EventHandler(this.ScriptMode_CheckedChanged);
			// 
			// radioComplete
			// 
			this.radioComplete.Name = "radioComplete";
			this.radioComplete.Size = new System.Drawing.Size(160, 16);
			this.radioComplete.TabIndex = 0;
			this.radioComplete.Text = "Script entire scan";
			this.radioComplete.CheckedChanged += new System.EventHandler(this.ScriptMode_CheckedChanged);
			// 
			// panelComplete
			// 
			this.panelComplete.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.panelComplete.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.label1,
																						this.scriptComplete});
			this.panelComplete.Location = new System.Drawing.Point(0, 40);
			this.panelComplete.Name = "panelComplete";
			this.panelComplete.Size = new System.Drawing.Size(496, 304);
			this.panelComplete.TabIndex = 85;
			// 
			// label1
			// 
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 16);
			this.label1.TabIndex = 86;
			this.label1.Text = "BullScript:";
			// 
			// scriptComplete
			// 
			this.scriptComplete.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.scriptComplete.BackColor = System.Drawing.SystemColors.Window;
			this.scriptComplete.DetectUrls = false;
			this.scriptComplete.Font = new System.Drawing.Font("Courier New", 11F);
			this.scriptComplete.Location = new System.Drawing.Point(0, 16);
			this.scriptComplete.Name = "scriptComplete";
			this.scriptComplete.Size = new System.Drawing.Size(496, 288);
			this.scriptComplete.TabIndex = 85;
			this.scriptComplete.Text = "";
			this.scriptComplete.TextChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// cmdEditor
			// 
			this.cmdEditor.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdEditor.Location = new System.Drawing.Point(0, 352);
			this.cmdEditor.Name = "cmdEditor";
			this.cmdEditor.Size = new System.Drawing.Size(80, 24);
			this.cmdEditor.TabIndex = 83;
			this.cmdEditor.Text = "&Helper";
			this.cmdEditor.Click += new System.EventHandler(this.cmdEditor_Click);
			// 
			// tabColumns
			// 
			this.tabColumns.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tabColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.tabPageFilter});
			this.tabColumns.Location = new System.Drawing.Point(0, 40);
			this.tabColumns.Name = "tabColumns";
			this.tabColumns.SelectedIndex = 0;
			this.tabColumns.Size = new System.Drawing.Size(496, 304);
			this.tabColumns.TabIndex = 86;
			this.tabColumns.Visible = false;
			// 
			// tabPageFilter
			// 
			this.tabPageFilter.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.scriptFilter});
			this.tabPageFilter.Location = new System.Drawing.Point(4, 22);
			this.tabPageFilter.Name = "tabPageFilter";
			this.tabPageFilter.Size = new System.Drawing.Size(488, 278);
			this.tabPageFilter.TabIndex = 0;
			this.tabPageFilter.Text = "Filter";
			// 
			// scriptFilter
			// 
			this.scriptFilter.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.scriptFilter.BackColor = System.Drawing.SystemColors.Window;
			this.scriptFilter.DetectUrls = false;
			this.scriptFilter.Font = new System.Drawing.Font("Courier New", 11F);
			this.scriptFilter.Location = new System.Drawing.Point(104, 16);
			this.scriptFilter.Name = "scriptFilter";
			this.scriptFilter.Size = new System.Drawing.Size(368, 248);
			this.scriptFilter.TabIndex = 85;
			this.scriptFilter.Text = "";
			this.scriptFilter.TextChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// cmdCheck
			// 
			this.cmdCheck.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdCheck.Location = new System.Drawing.Point(88, 352);
			this.cmdCheck.Name = "cmdCheck";
			this.cmdCheck.Size = new System.Drawing.Size(80, 24);
			this.cmdCheck.TabIndex = 87;
			this.cmdCheck.Text = "&Check";
			this.cmdCheck.Click += new System.EventHandler(this.cmdCheck_Click);
			// 
			// panelColumns
			// 
			this.panelColumns.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.panelColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.cmdRemove,
																					   this.cmdAddColumn});
			this.panelColumns.Location = new System.Drawing.Point(280, 344);
			this.panelColumns.Name = "panelColumns";
			this.panelColumns.Size = new System.Drawing.Size(216, 32);
			this.panelColumns.TabIndex = 88;
			// 
			// cmdAddColumn
			// 
			this.cmdAddColumn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdAddColumn.Location = new System.Drawing.Point(48, 8);
			this.cmdAddColumn.Name = "cmdAddColumn";
			this.cmdAddColumn.Size = new System.Drawing.Size(80, 24);
			this.cmdAddColumn.TabIndex = 0;
			this.cmdAddColumn.Text = "Add Column";
			this.cmdAddColumn.Click += new System.EventHandler(this.cmdAddColumn_Click);
			// 
			// cmdRemove
			// 
			this.cmdRemove.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdRemove.Location = new System.Drawing.Point(136, 8);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(80, 24);
			this.cmdRemove.TabIndex = 1;
			this.cmdRemove.Text = "Remove";
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// BullScriptScanEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelColumns,
																		  this.cmdCheck,
																		  this.tabColumns,
																		  this.panelComplete,
																		  this.panelMode,
																		  this.cmdEditor});
			this.Name = "BullScriptScanEditor";
			this.Size = new System.Drawing.Size(496, 376);
			this.panelMode.ResumeLayout(false);
			this.panelComplete.ResumeLayout(false);
			this.tabColumns.ResumeLayout(false);
			this.tabPageFilter.ResumeLayout(false);
			this.panelColumns.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public BullScriptScan Scan
		{
			get { return _scan; }
			// Setting the radio buttons fires ScriptMode_CheckedChanged, so loading a scan also
			// raises OnScanChanged.
			set
			{
				if (value==null) throw new ArgumentNullException("Scan");
				_scan = value;
				bool completeMode = _scan.Mode == BullScriptMode.Complete;

				radioComplete.Checked = completeMode;
				radioColumns.Checked = !completeMode;
				panelComplete.Visible = completeMode;
				panelColumns.Visible = !completeMode;
				tabColumns.Visible = !completeMode;

				if (_scan.Mode == BullScriptMode.Complete)
				{
					scriptComplete.Text = _scan.BullScript;
				}
				else
				{
					int i = 0;
					foreach (BullScriptScan.Column column in _scan.Columns)
					{
						// Column i of the scan fills tab i, and a tab is appended whenever the
						// scan has more columns than there are tabs.
						if (i >= nameList.Count) AddColumnTab();
						((TextBox)nameList[i]).Text = column.Name;
						((SyntaxTextBox)scriptList[i]).Text = column.BullScript;
						((NumericUpDown)dpList[i]).Value = column.Decimals;
						i += 1;
					}
					
					scriptFilter.Text = _scan.Filter;
				}
			}
		}

		public override Scan GetTempScan()
		{
			// The edits go into a clone rather than into _scan, so the caller gets the current
			// edits without the live scan changing.
			BullScriptScan temp = (BullScriptScan)_scan.Clone();
			ApplyToScan(temp);
			return temp;
		}

		public override void ApplyChanges()
		{
			ApplyToScan(_scan);
		}

		public override string TabName
		{
			get { return "BullScript"; }
		}

		/// <summary>
		/// Only the fields of the chosen mode are kept; the other mode's script, filter or columns
		/// are blanked.
		/// </summary>
		private void ApplyToScan(BullScriptScan scan)
		{
			if (radioComplete.Checked)
			{
				scan.Mode = BullScriptMode.Complete;
				scan.BullScript = scriptComplete.Text;
				scan.Columns.Clear();
				scan.Filter = "";
			}
			else
			{
				scan.Mode = BullScriptMode.Columns;
				scan.BullScript = "";
				scan.Filter = scriptFilter.Text;
				scan.Columns.Clear();

				// This finds the last tab whose name or script is non-blank. For example, if tabs
				// 1 and 3 of six have text, last is 3 and columns 0 to 3 are saved, including the
				// empty tab 2, so the column letters stay in place. If every tab is blank, last
				// stays -1 and no columns are saved.
				int last = -1;
				for (int i=0; i<nameList.Count; i++)
				{
					if (((TextBox)nameList[i]).Text.Trim() != "") last = i;
					if (((SyntaxTextBox)scriptList[i]).Text.Trim() != "") last = i;
				}

				for (int i = 0; i <= last; i++)
				{
					BullScriptScan.Column column = new BullScriptScan.Column();
					column.Name = ((TextBox) nameList[i]).Text;
					column.Decimals = (int) ((NumericUpDown) dpList[i]).Value;
					column.BullScript = ((SyntaxTextBox) scriptList[i]).Text;
					scan.Columns.Add(column);
				}
			}
		}

		private void cmdEditor_Click(object sender, System.EventArgs e)
		{
			SyntaxTextBox syntaxBox;

			if (radioComplete.Checked)
			{
				syntaxBox = scriptComplete;
			}
			else
			{
				if (tabColumns.SelectedTab == tabPageFilter)
				{
					syntaxBox = scriptFilter;
				}
				else
				{
					// The selected tab index maps straight into scriptList because the column tabs
					// come before the Filter tab.
					syntaxBox = (SyntaxTextBox) scriptList[tabColumns.SelectedIndex];
				}
			}

			using (ScriptHelper helper = new ScriptHelper())
			{
				helper.Script = syntaxBox.Text;
				helper.ShowName = false;
				// Only the whole-scan box is edited as a complete formula; column and filter
				// scripts are not.
				helper.WholeFormula = syntaxBox == scriptComplete;
				helper.Parser = Parser;

				if (helper.ShowDialog(this.ParentForm) == DialogResult.OK)
				{
					syntaxBox.Text = helper.Script;
					OnScanChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// This overload is for direct calls; the one below matches the EventHandler signature that
		/// control events are wired to.
		/// </summary>
		private void PropertyChanged()
		{
			OnScanChanged(EventArgs.Empty);
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		#region Columns

		/// <summary>
		/// These three lists are parallel: entry i in each list belongs to column tab i, which is
		/// column letter 'A' + i.
		/// </summary>
		private System.Collections.IList nameList = new ArrayList();
		private System.Collections.IList dpList = new ArrayList();
		private System.Collections.IList scriptList = new ArrayList();

		private void AddColumnTab()
		{
			// '@' is the character before 'A', and Count still includes the Filter tab at this
			// point. With only Filter present, Count is 1 and the letter is 'A'; with Filter plus
			// two columns, it is 'C'.
			char letter = (char)('@' + tabColumns.TabPages.Count);
			TabPage tabPage = new TabPage("Column " + letter);
			tabPage.Size = tabPageFilter.Size;

			Label labelName = new Label();
			labelName.Text = "Name:";
			labelName.Location = new Point(8, 16);
			labelName.Size = new Size(64, 16);

			TextBox textName = new TextBox();
			textName.Location = new Point(8, 32);
			textName.Size = new Size(80, 20);
			textName.TextChanged += PropertyChanged;

			Label labelDecimals = new Label();
			labelDecimals.Text = "Decimals:";
			labelDecimals.Location = new Point(8, 64);
			labelDecimals.Size = new Size(64,16);

			NumericUpDown updownDecimals = new NumericUpDown();
			// Each new column defaults to 3 decimals.
			updownDecimals.Value = 3;
			updownDecimals.Minimum = 0;
			updownDecimals.Location = new Point(8, 80);
			updownDecimals.Size = new Size(80, 20);
			updownDecimals.ValueChanged += PropertyChanged;

			SyntaxTextBox scriptBox = new SyntaxTextBox();
			scriptBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			scriptBox.Location = new Point(104, 16);
			scriptBox.Size = scriptFilter.Size;
			scriptBox.TextChanged += PropertyChanged;

			tabPage.Controls.Add(labelName);
			tabPage.Controls.Add(textName);
			tabPage.Controls.Add(labelDecimals);
			tabPage.Controls.Add(updownDecimals);
			tabPage.Controls.Add(scriptBox);

			nameList.Add(textName);
			dpList.Add(updownDecimals);
			scriptList.Add(scriptBox);

			BelbeNix.Controls.Themes.ApplyThemes(tabPage);

			// The Filter tab is removed and then added again after the new tab, so it stays last
			// and column tab indexes keep matching the list indexes.
			tabColumns.TabPages.RemoveAt(tabColumns.TabPages.Count-1);
			tabColumns.TabPages.Add(tabPage);
			tabColumns.TabPages.Add(tabPageFilter);
			// Adding stops at 26 columns, so the letters stay within A to Z.
			cmdAddColumn.Enabled = nameList.Count < 26;
			cmdRemove.Enabled = true;
		}

		/// <summary>
		/// This checks each non-blank column entry, then checks the filter with a dummy colX
		/// variable declared for each of those columns. It returns false and warns on the first
		/// failure.
		/// </summary>
		private bool CheckColumns()
		{
			string script;
			string columnDefinitions = "";
			string filter;

			for (int i=0; i<nameList.Count; i++)
			{
				char letter = (char)('A' + i);
				string exp = ((BelbeNix.BullScript.SyntaxTextBox) nameList[i]).Text.Trim();
				if (exp != "")
				{
					script = BelbeNix.BullScript.ScriptBuilder.CheckUserScript(Parser, exp, true, false);
					if (script != null)
					{
						MessageBox.Show("There was a problem with the script for column " + letter + ":\r\n" + script, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					else
					{
						// For example, if entries 0 and 2 are non-blank, the filter is checked as
						// "colA := 0; colC := 0; " followed by the filter text.
						columnDefinitions += "col" + letter + " := 0; ";
					}
				}
			}

			filter = columnDefinitions + scriptFilter.Text;

			script = BelbeNix.BullScript.ScriptBuilder.CheckUserScript(Parser, filter, true, false);
			if (script != null)
			{
				MessageBox.Show("There was a problem with the filter script:\r\n" + script, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Both radio buttons are wired here, so one mode switch runs this twice. Visibility is
		/// read from radioComplete alone so that both runs agree.
		/// </summary>
		private void ScriptMode_CheckedChanged(object sender, System.EventArgs e)
		{
			bool completeMode = radioComplete.Checked;
			panelComplete.Visible = completeMode;
			panelColumns.Visible = !completeMode;
			tabColumns.Visible = !completeMode;

			PropertyChanged();
		}

		#endregion

		private void cmdCheck_Click(object sender, System.EventArgs e)
		{
			BelbeNix.BullScript.SyntaxTextBox box = scriptComplete;
			// The column and filter scripts are checked as partial scripts; only the whole-scan
			// script counts as complete.
			bool isComplete = true;

			if (radioColumns.Checked)
			{
				isComplete = false;
				if (tabColumns.SelectedTab == tabPageFilter)
				{
					box = scriptFilter;
				}
				else
				{
					box = (SyntaxTextBox) scriptList[tabColumns.SelectedIndex];
				}
			}

			BelbeNix.BullScript.SyntaxChecker.CheckScript(Parser, box, isComplete);
		}

		private void cmdAddColumn_Click(object sender, System.EventArgs e)
		{
			AddColumnTab();
			// The new tab sits at index Count-1 because the Filter tab follows it.
			tabColumns.SelectedIndex = nameList.Count-1;
		}

		private void cmdRemove_Click(object sender, System.EventArgs e)
		{
			if (nameList.Count == 0)
			{
				cmdRemove.Enabled = false;
				return;
			}

			// Only the last column can be removed, and its tab index equals its list index because
			// Filter comes after it. Confirmation is asked only when its script is non-blank.
			int last = nameList.Count-1;
			tabColumns.SelectedIndex = last;

			if (((SyntaxTextBox) scriptList[last]).Text.Trim() != "")
			{
				if (MessageBox.Show("Are you sure you want to delete " + tabColumns.TabPages[last].Text + "?\r\nNote: You may only ever delete the last column.", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel) return;
			}

			nameList.RemoveAt(last);
			dpList.RemoveAt(last);
			scriptList.RemoveAt(last);
			tabColumns.TabPages.RemoveAt(last);
			cmdRemove.Enabled = nameList.Count>0;
		}
	}
}
