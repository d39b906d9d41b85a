/*
 * Shows a portfolio's income entries in an Xceed grid whose fixed footer sums the Amount column.
 * The constructor builds the designer controls and then runs the base class's init block.
 * RefreshView clears the grid and refills it from Model.Income for portfolioId and the
 * StartDateTime–EndDateTime range. The SizeChanged handler grows the grid by each size change, but
 * only once the control is larger than MaximumSize.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using Xceed.Grid;

namespace PortfolioManager.Core.View
{
    public class IncomeView : BaseView
    {
        /// <summary>
        /// Returns the grid built in InitializeComponent, so it is null until the constructor has
        /// run it.
        /// </summary>
        protected override GridControl Grid
        {
            get
            {
                return grid;
            }
        }

        /// <summary>
        /// Gives the base class the header cells of the column manager row, one per column.
        /// </summary>
        protected override Xceed.Grid.Collections.CellList ColumnManagerCells
        {
            get
            {
                return this.columnManager.Cells;
            }
        }

        public IncomeView(int portfolioId) : base(portfolioId)
        {            
            InitializeComponent();
            // Runs after InitializeComponent, so grid and columnManager are already set when the
            // base block runs.
            BaseViewInitBlock();
        }

        public override void RefreshView()
        {
            // Clearing first keeps a refresh from appending a second copy of every row.
            this.grid.DataRows.Clear();

            foreach (var item in Model.Income.GetAllIncomes(portfolioId, StartDateTime, EndDateTime))
            {               
                var row = grid.DataRows.AddNew();
                row.Cells["Symbol"].Value = item.Symbol;
                // Type and Position become strings to match their string columns, while Date and
                // Amount keep their types so the "d" and "N2" formats and the footer Sum apply.
                row.Cells["Type"].Value = item.Type.ToString();
                row.Cells["Position"].Value = item.Position.ToString();
                row.Cells["Date"].Value = item.Date;
                row.Cells["Amount"].Value = item.Amount;
                row.Visible = true;
                // Commits the values written to the new row.
                row.EndEdit();
            }

            // Clear selected row because on tab change the row is still set to selected
            if (grid.CurrentRow != null)
            {
                grid.CurrentRow.IsSelected = false;
                grid.CurrentRow = null;
            }
        }

        /// <summary>
        /// Adds each change in size to the grid once the control exceeds MaximumSize, keeping its
        /// margins fixed.
        /// </summary>
        private void IncomeView_SizeChanged(object sender, EventArgs e)
        {
            // Incremental width resizing is for scrollbar
            if (this.Height > MaximumSize.Height)
            {
                // For example, previousHeight 300 and Height 320 give heightDiff 20, so the grid
                // grows by 20.
                var heightDiff = this.Height - this.previousHeight;
                grid.Height += heightDiff;

                // Keeps the scrollbar shrinking so it doesnt go outside the view
                if (grid.Height > Height)
                {
                    // Caps the grid 5 pixels short of the control's height.
                    grid.Height = this.Height - 5;
                }

                this.previousHeight = this.Height;
            }

            if (this.Width > MaximumSize.Width)
            {
                var widthDiff = this.Width - previousWidth;
                // Width has no cap, unlike height.
                grid.Width += widthDiff;
                this.previousWidth = this.Width;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose, but base.Dispose always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private GridControl grid;
        private Xceed.Grid.DataRow dataRowTemplate1;
        private ColumnManagerRow columnManager;
        private Column colSymbol;
        private DataCell celldataRowTemplate1column1;
        private ColumnManagerCell cellcolumnManagerRow1column1;
        private Column colType;
        private DataCell celldataRowTemplate1column11;
        private ColumnManagerCell cellcolumnManagerRow1column11;
        private Column colPosition;
        private DataCell celldataRowTemplate1column12;
        private ColumnManagerCell cellcolumnManagerRow1column12;
        private Column colDate;
        private DataCell celldataRowTemplate1column13;
        private ColumnManagerCell cellcolumnManagerRow1column13;
        private Column colAmount;
        private DataCell celldataRowTemplate1column14;
        private ColumnManagerCell cellcolumnManagerRow1column14;

        private SummaryRow totalRow;
        private SummaryCell cellsummaryRow1Symbol;
        private SummaryCell cellsummaryRow1Type;
        private SummaryCell cellsummaryRow1Position;
        private SummaryCell cellsummaryRow1Date;
        /// <summary>
        /// The only footer cell with a StatFunction: it sums Amount and formats the total as "N2".
        /// </summary>
        private SummaryCell totalRowAmount;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new Xceed.Grid.GridControl();
            this.colSymbol = new Xceed.Grid.Column();
            this.colType = new Xceed.Grid.Column();
            this.colPosition = new Xceed.Grid.Column();
            this.colDate = new Xceed.Grid.Column();
            this.colAmount = new Xceed.Grid.Column();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column13 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column14 = new Xceed.Grid.DataCell();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1Symbol = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Type = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Position = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Date = new Xceed.Grid.SummaryCell();
            this.totalRowAmount = new Xceed.Grid.SummaryCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column13 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column14 = new Xceed.Grid.ColumnManagerCell();
            this.grid.BeginInit();
            this.dataRowTemplate1.BeginInit();
            this.totalRow.BeginInit();
            this.columnManager.BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.colSymbol);
            this.grid.Columns.Add(this.colType);
            this.grid.Columns.Add(this.colPosition);
            this.grid.Columns.Add(this.colDate);
            this.grid.Columns.Add(this.colAmount);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedFooterRows.Add(this.totalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = DashStyle.Dot;
            this.grid.Location = new System.Drawing.Point(3, 3);
            this.grid.Name = "grid";
            this.grid.RowSelectorPane.Visible = false;
            this.grid.Size = new System.Drawing.Size(573, 289);
            this.grid.TabIndex = 0;
            // 
            // colSymbol
            // 
            this.colSymbol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colSymbol.VisibleIndex = 0;
            this.colSymbol.Width = 53;
            this.colSymbol.Initialize("Symbol", typeof(string));
            // 
            // colType
            // 
            this.colType.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colType.VisibleIndex = 1;
            this.colType.Width = 51;
            this.colType.Initialize("Type", typeof(string));
            // 
            // colPosition
            // 
            this.colPosition.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colPosition.VisibleIndex = 2;
            this.colPosition.Width = 53;
            this.colPosition.Initialize("Position", typeof(string));
            // 
            // colDate
            // 
            this.colDate.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colDate.VisibleIndex = 3;
            this.colDate.Width = 46;
            this.colDate.Initialize("Date", typeof(DateTime));
            // 
            // colAmount
            // 
            this.colAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colAmount.VisibleIndex = 4;
            this.colAmount.Width = 138;
            this.colAmount.Initialize("Amount", typeof(decimal));
            // 
            // dataRowTemplate1
            // 
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column1);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column11);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column12);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column13);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column14);
            // 
            // celldataRowTemplate1column1
            // 
            this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column1.NullText = "-";
            this.celldataRowTemplate1column1.ReadOnly = true;
            this.celldataRowTemplate1column1.Initialize("Symbol");
            // 
            // celldataRowTemplate1column11
            // 
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.ReadOnly = true;
            this.celldataRowTemplate1column11.Initialize("Type");
            // 
            // celldataRowTemplate1column12
            // 
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.ReadOnly = true;
            this.celldataRowTemplate1column12.Initialize("Position");
            // 
            // celldataRowTemplate1column13
            // 
            this.celldataRowTemplate1column13.FormatSpecifier = "d";
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.ReadOnly = true;
            this.celldataRowTemplate1column13.Initialize("Date");
            // 
            // celldataRowTemplate1column14
            // 
            this.celldataRowTemplate1column14.FormatSpecifier = "N2";
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.ReadOnly = true;
            this.celldataRowTemplate1column14.Initialize("Amount");
            // 
            // totalRow
            // 
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.CanBeCurrent = false;
            this.totalRow.Cells.Add(this.cellsummaryRow1Symbol);
            this.totalRow.Cells.Add(this.cellsummaryRow1Type);
            this.totalRow.Cells.Add(this.cellsummaryRow1Position);
            this.totalRow.Cells.Add(this.cellsummaryRow1Date);
            this.totalRow.Cells.Add(this.totalRowAmount);
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.ForeColor = System.Drawing.Color.Black;
            this.totalRow.TextFormat = "Total";
            // 
            // cellsummaryRow1Symbol
            // 
            this.cellsummaryRow1Symbol.Initialize("Symbol");
            // 
            // cellsummaryRow1Type
            // 
            this.cellsummaryRow1Type.Initialize("Type");
            // 
            // cellsummaryRow1Position
            // 
            this.cellsummaryRow1Position.Initialize("Position");
            // 
            // cellsummaryRow1Date
            // 
            this.cellsummaryRow1Date.Initialize("Date");
            // 
            // totalRowAmount
            // 
            this.totalRowAmount.FormatSpecifier = "N2";
            this.totalRowAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.totalRowAmount.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.totalRowAmount.Initialize("Amount");
            // 
            // columnManager
            // 
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column1);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column11);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column12);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column13);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column14);
            // 
            // cellcolumnManagerRow1column1
            // 
            this.cellcolumnManagerRow1column1.Initialize("Symbol");
            // 
            // cellcolumnManagerRow1column11
            // 
            this.cellcolumnManagerRow1column11.Initialize("Type");
            // 
            // cellcolumnManagerRow1column12
            // 
            this.cellcolumnManagerRow1column12.Initialize("Position");
            // 
            // cellcolumnManagerRow1column13
            // 
            this.cellcolumnManagerRow1column13.Initialize("Date");
            // 
            // cellcolumnManagerRow1column14
            // 
            this.cellcolumnManagerRow1column14.Initialize("Amount");
            // 
            // IncomeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "IncomeView";
            this.Size = new System.Drawing.Size(579, 295);
            this.SizeChanged += new System.EventHandler(this.IncomeView_SizeChanged);
            this.grid.EndInit();
            this.dataRowTemplate1.EndInit();
            this.totalRow.EndInit();
            this.columnManager.EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
