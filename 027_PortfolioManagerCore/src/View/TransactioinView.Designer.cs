namespace PortfolioManager.Core.View
{
    partial class TransactioinView
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button newBt;
        private System.Windows.Forms.Button deleteBt;
        private Xceed.Grid.Column lastModifiedCol;
        private Xceed.Grid.Column symbolCol;
        private Xceed.Grid.Column typeCol;
        private Xceed.Grid.Column positionCol;
        private Xceed.Grid.Column quantityCol;
        private Xceed.Grid.Column totalCostCol;
        private Xceed.Grid.Column lastPriceCol;
        private Xceed.Grid.Column marketValueCol;
        private Xceed.Grid.Column profitCol;
        private Xceed.Grid.Column noteCol;
        private Xceed.Grid.Column idCol;
        private Xceed.Grid.DataRow dataRowTemplate;
        private Xceed.Grid.DataCell lastModifyCell;
        private Xceed.Grid.DataCell sysbolCell;
        private Xceed.Grid.DataCell typeCell;
        private Xceed.Grid.DataCell positionCell;
        private Xceed.Grid.DataCell quantityCell;
        private Xceed.Grid.DataCell totalCostCell;
        private Xceed.Grid.DataCell lastPriceCell;
        private Xceed.Grid.DataCell marketValueCell;
        private Xceed.Grid.DataCell profitCell;
        private Xceed.Grid.DataCell noteCell;
        private Xceed.Grid.DataCell idCell;
        private Xceed.Grid.ColumnManagerRow columnManager;
        private Xceed.Grid.ColumnManagerCell lastModifiedColMgrCell;
        private Xceed.Grid.ColumnManagerCell symbolColMgrCell;
        private Xceed.Grid.ColumnManagerCell typeColMgrCell;
        private Xceed.Grid.ColumnManagerCell positionColMgrCell;
        private Xceed.Grid.ColumnManagerCell quantityColMgrCell;
        private Xceed.Grid.ColumnManagerCell totalCostColMgrCell;
        private Xceed.Grid.ColumnManagerCell lastPriceColMgrCell;
        private Xceed.Grid.ColumnManagerCell marketValueMgrCell;
        private Xceed.Grid.ColumnManagerCell profitColMgrCell;
        private Xceed.Grid.ColumnManagerCell noteColMgrCell;
        private Xceed.Grid.ColumnManagerCell idColMgrCell;
        private Xceed.Grid.GridControl grid;
        private System.Windows.Forms.Button editBt;
        private Xceed.Grid.DataCell lastTradeCell;
        private Xceed.Grid.ColumnManagerCell lastTradeColMgrCell;
        private Xceed.Grid.Column lastTradeCol;
        private Xceed.Grid.SummaryRow totalRow;
        private Xceed.Grid.SummaryCell cellSummaryRowLastModified;
        private Xceed.Grid.SummaryCell cellSummaryRowSymbol;
        private Xceed.Grid.SummaryCell cellSummaryRowType;
        private Xceed.Grid.SummaryCell cellSummaryRowPosition;
        private Xceed.Grid.SummaryCell cellTotalRowQuantity;
        private Xceed.Grid.SummaryCell cellTotalRowTotalCost;
        private Xceed.Grid.SummaryCell cellSummaryRowLastPrice;
        private Xceed.Grid.SummaryCell cellTotalRowMarketValue;
        private Xceed.Grid.SummaryCell cellTotalRowProfit;
        private Xceed.Grid.SummaryCell cellSummaryRowNote;
        private Xceed.Grid.SummaryCell cellSummaryRowId;
        private Xceed.Grid.SummaryCell cellTotalRowLastTrade;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.newBt = new System.Windows.Forms.Button();
            this.deleteBt = new System.Windows.Forms.Button();
            this.lastModifiedCol = new Xceed.Grid.Column();
            this.symbolCol = new Xceed.Grid.Column();
            this.typeCol = new Xceed.Grid.Column();
            this.positionCol = new Xceed.Grid.Column();
            this.quantityCol = new Xceed.Grid.Column();
            this.totalCostCol = new Xceed.Grid.Column();
            this.lastPriceCol = new Xceed.Grid.Column();
            this.marketValueCol = new Xceed.Grid.Column();
            this.profitCol = new Xceed.Grid.Column();
            this.noteCol = new Xceed.Grid.Column();
            this.idCol = new Xceed.Grid.Column();
            this.dataRowTemplate = new Xceed.Grid.DataRow();
            this.idCell = new Xceed.Grid.DataCell();
            this.lastModifyCell = new Xceed.Grid.DataCell();
            this.sysbolCell = new Xceed.Grid.DataCell();
            this.typeCell = new Xceed.Grid.DataCell();
            this.positionCell = new Xceed.Grid.DataCell();
            this.quantityCell = new Xceed.Grid.DataCell();
            this.totalCostCell = new Xceed.Grid.DataCell();
            this.lastPriceCell = new Xceed.Grid.DataCell();
            this.lastTradeCell = new Xceed.Grid.DataCell();
            this.marketValueCell = new Xceed.Grid.DataCell();
            this.profitCell = new Xceed.Grid.DataCell();
            this.noteCell = new Xceed.Grid.DataCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.idColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.lastModifiedColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.symbolColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.typeColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.positionColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.quantityColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.totalCostColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.lastPriceColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.lastTradeColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.marketValueMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.profitColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.noteColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.grid = new Xceed.Grid.GridControl();
            this.lastTradeCol = new Xceed.Grid.Column();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellSummaryRowId = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowLastModified = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowSymbol = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowType = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowPosition = new Xceed.Grid.SummaryCell();
            this.cellTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTotalCost = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowLastPrice = new Xceed.Grid.SummaryCell();
            this.cellTotalRowLastTrade = new Xceed.Grid.SummaryCell();
            this.cellTotalRowMarketValue = new Xceed.Grid.SummaryCell();
            this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowNote = new Xceed.Grid.SummaryCell();
            this.editBt = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
            this.SuspendLayout();
            // 
            // newBt
            // 
            this.newBt.Location = new System.Drawing.Point(3, 298);
            this.newBt.Name = "newBt";
            this.newBt.Size = new System.Drawing.Size(75, 23);
            this.newBt.TabIndex = 0;
            this.newBt.Text = "New...";
            this.newBt.UseVisualStyleBackColor = true;
            this.newBt.Click += new System.EventHandler(this.newBt_Click);
            // 
            // deleteBt
            // 
            this.deleteBt.Enabled = false;
            this.deleteBt.Location = new System.Drawing.Point(165, 298);
            this.deleteBt.Name = "deleteBt";
            this.deleteBt.Size = new System.Drawing.Size(75, 23);
            this.deleteBt.TabIndex = 1;
            this.deleteBt.Text = "Delete";
            this.deleteBt.UseVisualStyleBackColor = true;
            this.deleteBt.Click += new System.EventHandler(this.deleteBt_Click);
            // 
            // lastModifiedCol
            // 
            this.lastModifiedCol.FormatSpecifier = "d";
            this.lastModifiedCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastModifiedCol.Title = "Modified";
            this.lastModifiedCol.VisibleIndex = 1;
            this.lastModifiedCol.Width = 64;
            this.lastModifiedCol.Initialize("Last Modified", typeof(System.DateTime));
            // 
            // symbolCol
            // 
            this.symbolCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.symbolCol.Title = "Symbol";
            this.symbolCol.VisibleIndex = 2;
            this.symbolCol.Width = 45;
            this.symbolCol.Initialize("Symbol", typeof(string));
            // 
            // typeCol
            // 
            this.typeCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.typeCol.VisibleIndex = 3;
            this.typeCol.Width = 44;
            this.typeCol.Initialize("Type", typeof(string));
            // 
            // positionCol
            // 
            this.positionCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.positionCol.VisibleIndex = 4;
            this.positionCol.Width = 48;
            this.positionCol.Initialize("Position", typeof(string));
            // 
            // quantityCol
            // 
            this.quantityCol.FormatSpecifier = "N0";
            this.quantityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.quantityCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.quantityCol.Title = "Qty";
            this.quantityCol.VisibleIndex = 5;
            this.quantityCol.Width = 83;
            this.quantityCol.Initialize("Quantity", typeof(int));
            // 
            // totalCostCol
            // 
            this.totalCostCol.FormatSpecifier = "N2";
            this.totalCostCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.totalCostCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.totalCostCol.VisibleIndex = 6;
            this.totalCostCol.Width = 91;
            this.totalCostCol.Initialize("Total Cost", typeof(decimal));
            // 
            // lastPriceCol
            // 
            this.lastPriceCol.FormatSpecifier = "N2";
            this.lastPriceCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.lastPriceCol.NullText = "-";
            this.lastPriceCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastPriceCol.VisibleIndex = 7;
            this.lastPriceCol.Width = 58;
            this.lastPriceCol.Initialize("Last Price", typeof(decimal));
            // 
            // marketValuecol
            // 
            this.marketValueCol.FormatSpecifier = "N2";
            this.marketValueCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.marketValueCol.NullText = "-";
            this.marketValueCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.marketValueCol.Title = "Market Value";
            this.marketValueCol.VisibleIndex = 9;
            this.marketValueCol.Width = 96;
            this.marketValueCol.Initialize("Market Value", typeof(decimal));
            // 
            // profitCol
            // 
            this.profitCol.CanBeSorted = false;
            this.profitCol.FormatSpecifier = "N2";
            this.profitCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.profitCol.NullText = "-";
            this.profitCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.profitCol.Title = "Profit (Est.)";
            this.profitCol.VisibleIndex = 10;
            this.profitCol.Width = 93;
            this.profitCol.Initialize("Profit", typeof(decimal));
            // 
            // noteCol
            // 
            this.noteCol.NullText = "-";
            this.noteCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.noteCol.Title = "Comment";
            this.noteCol.VisibleIndex = 11;
            this.noteCol.Width = 188;
            this.noteCol.Initialize("Note", typeof(string));
            // 
            // idCol
            // 
            this.idCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.idCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.idCol.Visible = false;
            this.idCol.VisibleIndex = 0;
            this.idCol.Width = 19;
            this.idCol.Initialize("Id", typeof(int));
            // 
            // dataRowTemplate
            // 
            this.dataRowTemplate.Visible = false;
            // 
            // idCell
            // 
            this.idCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.idCell.NullText = "-";
            this.idCell.ReadOnly = true;
            this.idCell.Visible = false;
            this.idCell.Click += new System.EventHandler(this.row_Click);
            // 
            // lastModifyCell
            // 
            this.lastModifyCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.lastModifyCell.NullText = "-";
            this.lastModifyCell.ReadOnly = true;
            this.lastModifyCell.Click += new System.EventHandler(this.row_Click);
            // 
            // sysbolCell
            // 
            this.sysbolCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.sysbolCell.NullText = "-";
            this.sysbolCell.ReadOnly = true;
            this.sysbolCell.Click += new System.EventHandler(this.row_Click);
            // 
            // typeCell
            // 
            this.typeCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.typeCell.NullText = "-";
            this.typeCell.ReadOnly = true;
            // 
            // positionCell
            // 
            this.positionCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.positionCell.NullText = "-";
            this.positionCell.ReadOnly = true;
            // 
            // quantityCell
            // 
            this.quantityCell.FormatSpecifier = "N0";
            this.quantityCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.quantityCell.NullText = "-";
            this.quantityCell.ReadOnly = true;
            // 
            // totalCostCell
            // 
            this.totalCostCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.totalCostCell.NullText = "-";
            this.totalCostCell.ReadOnly = true;
            // 
            // lastPriceCell
            // 
            this.lastPriceCell.FormatSpecifier = "N3";
            this.lastPriceCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.lastPriceCell.NullText = "-";
            this.lastPriceCell.ReadOnly = true;
            // 
            // lastTradeCell
            // 
            this.lastTradeCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.lastTradeCell.NullText = "-";
            // 
            // marketValueCell
            // 
            this.marketValueCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.marketValueCell.NullText = "-";
            this.marketValueCell.ReadOnly = true;
            // 
            // profitCell
            // 
            this.profitCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.profitCell.NullText = "-";
            this.profitCell.ReadOnly = true;
            // 
            // noteCell
            // 
            this.noteCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.noteCell.NullText = "-";
            this.noteCell.ReadOnly = true;
            this.noteCell.MouseEnter += new System.EventHandler(this.noteCell_MouseEnter);
            this.noteCell.MouseLeave +=new System.EventHandler(this.noteCell_MouseLeave);
            // 
            // columnManager
            // 
            this.columnManager.Visible = true;
            // 
            // grid
            // 
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.idCol);
            this.grid.Columns.Add(this.lastModifiedCol);
            this.grid.Columns.Add(this.symbolCol);
            this.grid.Columns.Add(this.typeCol);
            this.grid.Columns.Add(this.positionCol);
            this.grid.Columns.Add(this.quantityCol);
            this.grid.Columns.Add(this.totalCostCol);
            this.grid.Columns.Add(this.lastPriceCol);
            this.grid.Columns.Add(this.lastTradeCol);
            this.grid.Columns.Add(this.marketValueCol);
            this.grid.Columns.Add(this.profitCol);
            this.grid.Columns.Add(this.noteCol);
            this.grid.ContextMenuStrip = this.contextMenuStrip;
            this.grid.DataRowTemplate = this.dataRowTemplate;
            this.grid.FixedFooterRows.Add(this.totalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.Location = new System.Drawing.Point(3, 3);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowSelectorPane.Visible = false;
            this.grid.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.grid.Size = new System.Drawing.Size(659, 289);
            this.grid.TabIndex = 2;
            this.grid.UIStyle = Xceed.UI.UIStyle.Default;
            this.grid.CurrentRowChanged += new System.EventHandler(this.grid_CurrentRowChanged);
            this.grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_KeyDown);
            // 
            // lastTradeCol
            // 
            this.lastTradeCol.FormatSpecifier = "d";
            this.lastTradeCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastTradeCol.Title = "Last Traded";
            this.lastTradeCol.VisibleIndex = 8;
            this.lastTradeCol.Width = 66;
            this.lastTradeCol.Initialize("Last Trade", typeof(System.DateTime));
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(108, 48);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // totalRow
            // 
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.CanBeCurrent = false;
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.ForeColor = System.Drawing.Color.Black;
            this.totalRow.TextFormat = "Total";
            this.totalRow.Cells.Add(this.cellTotalRowQuantity);
            this.totalRow.Cells.Add(this.cellTotalRowTotalCost);
            this.totalRow.Cells.Add(this.cellTotalRowMarketValue);
            this.totalRow.Cells.Add(this.cellTotalRowProfit);
            // 
            // cellTotalRowQuantity
            // 
            this.cellTotalRowQuantity.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowQuantity.FormatSpecifier = "N0";
            this.cellTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowQuantity.ResultDataType = typeof(decimal);
            this.cellTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowQuantity.Initialize("Quantity");
            // 
            // cellTotalRowTotalCost
            // 
            this.cellTotalRowTotalCost.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowTotalCost.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowTotalCost.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTotalCost.Initialize("Total Cost");
            // 
            // cellTotalRowMarketValue
            // 
            this.cellTotalRowMarketValue.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowMarketValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowMarketValue.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowMarketValue.Initialize("Market Value");
            // 
            // cellTotalRowProfit
            // 
            this.cellTotalRowProfit.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowProfit.Initialize("Profit");
            // 
            // editBt
            // 
            this.editBt.Enabled = false;
            this.editBt.Location = new System.Drawing.Point(84, 298);
            this.editBt.Name = "editBt";
            this.editBt.Size = new System.Drawing.Size(75, 23);
            this.editBt.TabIndex = 7;
            this.editBt.Text = "Edit...";
            this.editBt.UseVisualStyleBackColor = true;
            this.editBt.Click += new System.EventHandler(this.editBt_Click);
            // 
            // TransactionView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.editBt);
            this.Controls.Add(this.newBt);
            this.Controls.Add(this.deleteBt);
            this.MinimumSize = new System.Drawing.Size(200, 200);
            this.Name = "TransactioinView";
            this.Size = new System.Drawing.Size(666, 324);
            this.Resize += new System.EventHandler(this.StandardView_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
