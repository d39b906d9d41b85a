/*
 * A search window runs a name or symbol query against the data source and shows the matching
 * securities in a grid. The returned SecurityList goes into one SymbolGridData object, which
 * supplies both the grid's rows and its cell format. Selecting, double-clicking or right-clicking
 * a row turns the grid's view row back into a list entry through GetRowSecurity. The resulting
 * security is then passed to the MDI form's symbol bar or stored as its pending security.
 * Double-clicking first makes sure a chart window exists when the selected form has no symbol.
 * Most IFormChild members return fixed values or just store what is assigned.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using BelbeNix.BullCharts.Common;
using BelbeNix.Controls.Grid;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// A Simple Form for User to search a symbol
	/// </summary>
	public class FormSearchSymbol : System.Windows.Forms.Form, IFormChild
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtSearchTerm;
		private System.Windows.Forms.RadioButton rbCompanyName;
		private System.Windows.Forms.RadioButton rbSymbol;
		private System.Windows.Forms.Button btSearch;
		private Guid _guid = Guid.NewGuid();
		private string _tabName;
		private string _statusText;
		private WindowStateInfo _oldWindowStateInfo;
		private bool _allChartSync = true;
		private EventHandler _titleBarClicked;

		private SymbolGridData _gridData;
		private BelbeNix.Controls.Grid.Grid symbolGrid;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormSearchSymbol()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The designer's placeholder TestGridData and SimpleGridFormat are replaced by this
			// single object, which btSearch_Click later fills through SymbolList.
			_gridData = new SymbolGridData(null);
			symbolGrid.GridData = _gridData;
			symbolGrid.GridFormat = _gridData;
			symbolGrid.SortColumn = 0;
			symbolGrid.SearchColumn = 1;
			symbolGrid.SortDirection = SortDirection.Up;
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
			BelbeNix.Controls.Grid.TestGridData testGridData1 = new BelbeNix.Controls.Grid.TestGridData();
			BelbeNix.Controls.Grid.SimpleGridFormat simpleGridFormat1 = new BelbeNix.Controls.Grid.SimpleGridFormat();
			BelbeNix.Controls.Grid.CellFormat cellFormat1 = new BelbeNix.Controls.Grid.CellFormat();
			System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSearchSymbol));
			this.label1 = new System.Windows.Forms.Label();
			this.txtSearchTerm = new System.Windows.Forms.TextBox();
			this.rbCompanyName = new System.Windows.Forms.RadioButton();
			this.rbSymbol = new System.Windows.Forms.RadioButton();
			this.btSearch = new System.Windows.Forms.Button();
			this.symbolGrid = new BelbeNix.Controls.Grid.Grid();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Search Term:";
			// 
			// txtSearchTerm
			// 
			this.txtSearchTerm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSearchTerm.Location = new System.Drawing.Point(8, 32);
			this.txtSearchTerm.Name = "txtSearchTerm";
			this.txtSearchTerm.Size = new System.Drawing.Size(152, 20);
			this.txtSearchTerm.TabIndex = 1;
			// 
			// rbCompanyName
			// 
			this.rbCompanyName.Checked = true;
			this.rbCompanyName.Location = new System.Drawing.Point(8, 57);
			this.rbCompanyName.Name = "rbCompanyName";
			this.rbCompanyName.Size = new System.Drawing.Size(104, 24);
			this.rbCompanyName.TabIndex = 2;
			this.rbCompanyName.TabStop = true;
			this.rbCompanyName.Text = "Name";
			// 
			// rbSymbol
			// 
			this.rbSymbol.Location = new System.Drawing.Point(128, 57);
			this.rbSymbol.Name = "rbSymbol";
			this.rbSymbol.Size = new System.Drawing.Size(72, 24);
			this.rbSymbol.TabIndex = 3;
			this.rbSymbol.Text = "Symbol";
			// 
			// btSearch
			// 
			this.btSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSearch.Location = new System.Drawing.Point(167, 30);
			this.btSearch.Name = "btSearch";
			this.btSearch.Size = new System.Drawing.Size(75, 23);
			this.btSearch.TabIndex = 4;
			this.btSearch.Text = "Search";
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			// 
			// symbolGrid
			// 
			this.symbolGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.symbolGrid.BackColor = System.Drawing.Color.White;
			this.symbolGrid.GridData = testGridData1;
			cellFormat1.BackColor = System.Drawing.Color.White;
			cellFormat1.Color = System.Drawing.Color.Black;
			cellFormat1.Font = new System.Drawing.Font("Arial", 9F);
			cellFormat1.FormatProvider = null;
			cellFormat1.FormatString = null;
			stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
			stringFormat1.FormatFlags = ((System.Drawing.StringFormatFlags)((System.Drawing.StringFormatFlags.FitBlackBox 
				| System.Drawing.StringFormatFlags.NoWrap)));
			stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
			stringFormat1.Trimming = System.Drawing.StringTrimming.None;
			cellFormat1.StringFormat = stringFormat1;
			simpleGridFormat1.Format = cellFormat1;
			this.symbolGrid.GridFormat = simpleGridFormat1;
			this.symbolGrid.Location = new System.Drawing.Point(0, 80);
			this.symbolGrid.Name = "symbolGrid";
			this.symbolGrid.NoHorizontalScrollBar = false;
			this.symbolGrid.RowHeadingsVisible = false;
			this.symbolGrid.SearchColumn = -1;
			this.symbolGrid.Selection = new System.Drawing.Point(-1, -1);
			this.symbolGrid.SelectionMode = BelbeNix.Controls.Grid.SelectionMode.Row;
			this.symbolGrid.Size = new System.Drawing.Size(248, 272);
			this.symbolGrid.SortColumn = -1;
			this.symbolGrid.SortDirection = BelbeNix.Controls.Grid.SortDirection.None;
			this.symbolGrid.SyncRoot = this.symbolGrid;
			this.symbolGrid.TabIndex = 5;
			this.symbolGrid.SelectionChanged += new System.EventHandler(this.symbolGrid_SelectionChanged);
			this.symbolGrid.PaintCell += new BelbeNix.Controls.Grid.PaintCellEventHandler(this.symbolGrid_PaintCell);
			this.symbolGrid.DoubleClick += new System.EventHandler(this.symbolGrid_DoubleClick);
			this.symbolGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.symbolGrid_KeyDown);
			this.symbolGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.symbolGrid_MouseUp);
			// 
			// FormSearchSymbol
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 358);
			this.Controls.Add(this.symbolGrid);
			this.Controls.Add(this.btSearch);
			this.Controls.Add(this.rbSymbol);
			this.Controls.Add(this.rbCompanyName);
			this.Controls.Add(this.txtSearchTerm);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(216, 208);
			this.Name = "FormSearchSymbol";
			this.Text = "Quick Symbol Search";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Button, Symbol List Handlers
		private void btSearch_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only term shows a message and runs no query.
			if (txtSearchTerm.Text.Trim() == "")
			{
				MessageBox.Show("Please input Search Term.");
				return;
			}

			string searchTerm = txtSearchTerm.Text.Trim();

			// A trailing wildcard is added unless the term already starts or ends with one: "BHP"
			// becomes "BHP%", "%BHP" stays as is, and "B%P" becomes "B%P%".
			if (!(searchTerm.StartsWith("%") || searchTerm.EndsWith("%")))
				searchTerm = searchTerm + "%";

			// Name matching is the default because rbCompanyName starts checked. Assigning the
			// list replaces whatever the grid showed before.
			SecurityList list = Data.SourceManager.DataSource.SearchSecurityByName(searchTerm, rbSymbol.Checked ? SearchColumn.Symbol : SearchColumn.Name);
			_gridData.SymbolList = list;
		}

		/// <summary>
		/// Opens a new chart window when no form is selected or the selected one has no symbol. It
		/// uses the selected row, or else the first row of the list. With neither available,
		/// nothing happens.
		/// </summary>
		private void EnsureSymbolTargetReady()
		{
            if (AppRoot.Root.SelectedForm == null || !AppRoot.Root.SelectedForm.HasSymbol)
            {
                // User possibly deleted active symbol, replace with current selection
                Security selectedSecurity = GetSelectedSymbolName();
                // This reads Count on the list only once a search has filled SymbolList.
                if (selectedSecurity == null && _gridData.SymbolList != null && _gridData.SymbolList.Count > 0)
                    selectedSecurity = _gridData.SymbolList[0];

                if (selectedSecurity != null)
                    AppRoot.Root.FormMDI.NewChartWindow(null, selectedSecurity);
            }
		}

		private void symbolGrid_DoubleClick(object sender, System.EventArgs e)
		{
			StopSlideShow();
			EnsureSymbolTargetReady();

			// Blank symbols are skipped, and so is the security already on the symbol bar, so it
			// is not set again.
			Security security = GetSelectedSymbolName(); 
			if (security != null && security.Symbol.Trim()!= "" 
                && !security.Equals(AppRoot.Root.FormMDI.SymbolBarSecurity))
				AppRoot.Root.FormMDI.SetSymbol(security); 
		}

		/// <summary>
		/// Follows the same rules as a double-click but never opens a chart window, so moving
		/// through rows only changes the symbol of an existing target.
		/// </summary>
		private void symbolGrid_SelectionChanged(object sender, System.EventArgs e)
		{
			StopSlideShow();

			Security security = GetSelectedSymbolName(); 
            if (security != null && security.Symbol.Trim()!="" && !security.Equals(AppRoot.Root.FormMDI.SymbolBarSecurity))
            	AppRoot.Root.FormMDI.SetSymbol(security); 
        }

		private void symbolGrid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Marking the key handled keeps the grid from also acting on the space.
			if (e.KeyData == Keys.Space)
			{
				ToggleSlideShow();
				e.Handled = true;
			}
		}

		private void symbolGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			StopSlideShow();

			if (e.Button == MouseButtons.Right)
			{
				// A right-click only records the row as the MDI form's pending security; it does
				// not change the current symbol.
				if (_gridData.SymbolList == null)
					return;
				Security security = GetSelectedSymbolName();
				if (security != null && security.Symbol.Trim()!= "")
                    AppRoot.Root.FormMDI.PendingSecurity = security;
			}
		}

		#endregion

		#region Symbol Source Management (and helpers)

		private Security GetSelectedSymbolName()
		{
			return GetRowSecurity(symbolGrid.Selection.Y);
		}

		private SecurityList GetSelectedSymbols()
		{
			SecurityList list = new SecurityList();

			// Selections gives row numbers as strings. Each one is parsed and mapped, and rows
			// that map to no security are left out.
			foreach (string row in symbolGrid.Selections )
			{
				Security security = GetRowSecurity(int.Parse(row));
				if (security != null)
					list.Add(security);
			}

			return list;
		}

		/// <summary>
		/// Turns a view row, which may be reordered by sorting, into a list index through
		/// View.DataRow. A negative row, such as the -1 of an empty selection, or an index outside
		/// the list returns null.
		/// </summary>
		private Security GetRowSecurity(int row)
		{
			if (row< 0)
				return null;
			int trueRow = symbolGrid.View.DataRow(row);
			if (trueRow< 0 || trueRow>=_gridData.SymbolList.Count)
				return null;
			return _gridData.SymbolList[trueRow];
		}

		/// <summary>
		/// The default painting is replaced: the background is drawn, text is drawn unless the cell
		/// is being edited, and the security's tag is drawn in the column that shows data column 0.
		/// Handled stops the grid from painting over it.
		/// </summary>
		private void symbolGrid_PaintCell(object sender, BelbeNix.Controls.Grid.PaintCellEventArgs e)
		{
			e.DrawBackground();

			if (!symbolGrid.IsBeingEdited(e.Row, e.Column))
			{
				e.DrawText(e.Text);
			}
			if (e.Column == symbolGrid.View.ViewCol(0))
			{
				Security security = GetRowSecurity(e.Row);
				if (security != null)
					security.DrawTag(e.Graphics, e.Bounds);
			}
			e.Handled = true;
		}

		/// <summary>
		/// Moves an existing selection to the column that shows data column 0 and keeps the row. It
		/// does nothing when there is no selection.
		/// </summary>
		private void SelectSymbolColumn()
		{
			if (symbolGrid.Selection != Grid.NoSelection)
				symbolGrid.Selection = new System.Drawing.Point(symbolGrid.View.ViewCol(0), symbolGrid.Selection.Y);
		}

		#endregion

		#region Slide Show management
		public void ToggleSlideShow()
		{
		}

		private void StartSlideShow()
		{
		}

		private void StopSlideShow()
		{
		}

		private void timerSlideShow_Tick(object sender, EventArgs e)
		{
		}

		private int NextSlideShowRow()
        { return 0; }
        #endregion

        #region IFormChild

        public bool HasSymbol
        {
            get { return false; }
        }

        public Security Security
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Falls back to "$search" until a name is assigned; assigning null brings the fallback
        /// back.
        /// </summary>
        public string TabName
        {
            get
            {
                if (_tabName != null)
                    return _tabName;
                return "$search";
            }
            set { _tabName = value; }
        }

        /// <summary>
        /// The argument is ignored, so every tab gets the same caption.
        /// </summary>
        public string FormatTabName(string tabName)
        {
            return "Quick Symbol Search";
        }

        public string TabNameFormatters
        {
            get { return ""; }
        }

        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value; }
        }

        public void DatabaseUpdated()
        {
        }

        public object Serialize()
        {
            return null;
        }

        public void ServerUp()
        {
        }

        public void ServerDown()
        {
        }

        public bool IsDirty
        {
            get { return false; }
        }

        public bool CanSave
        {
            get { return true; }
        }

        public DialogResult PromptSaveForClose(bool ask)
        {
            return DialogResult.OK;
        }

        public void SuppressPromptSave()
        {
        }

        /// <summary>
        /// A new Guid is created for each instance when it is built, and it can be replaced through
        /// the setter.
        /// </summary>
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public WindowStateInfo OldWindowStateInfo
        {
            get { return _oldWindowStateInfo; }
            set { _oldWindowStateInfo = value; }
        }

        public bool AllChartSync
        {
            get { return _allChartSync; }
            set { _allChartSync = value; }
        }

        public bool ShowProgressBar
        {
            get { return false; }
        }

        public EventHandler TitleBarClicked
        {
            get { return _titleBarClicked; }
            set { _titleBarClicked = value; }
        }

        public void UpdateButtonStates()
        {
        }

        public void ItemClick(string itemName, object item)
        {
        }

        public bool CanSeeItem(string itemName, object item)
        {
            return false;
        }

        #endregion

        public System.Drawing.Printing.PrintDocument PrintDocument
        {
            get { return null; }
        }
    }

}
