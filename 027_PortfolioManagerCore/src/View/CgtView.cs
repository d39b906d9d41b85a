/*
 * Shows capital gains rows for one portfolio in an Xceed grid, with a fixed footer row that totals
 * the numeric columns. The constructor builds the grid, columns, row template, header and footer
 * in InitializeComponent, then runs the base class setup. The overridden Grid and
 * ColumnManagerCells properties expose the grid and its header cells to BaseView. RefreshView
 * rebuilds every row from Cgt.GetCGTs for the portfolio id and the StartDateTime to EndDateTime
 * range. A SizeChanged handler grows the grid along with the control.
 */
using PortfolioManager.Core.Model;
using Xceed.Grid;
using System.Drawing;
using System.Windows.Forms;

namespace PortfolioManager.Core.View
{
    public class CgtView : BaseView
    {
        private System.ComponentModel.IContainer components;
        private Xceed.Grid.GridControl grid;
        private Xceed.Grid.DataRow dataRowTemplate1;
        private Xceed.Grid.ColumnManagerRow columnManager;
        private Xceed.Grid.Column colTaxRule;
        private Xceed.Grid.DataCell celldataRowTemplate1column1;
        private Xceed.Grid.ColumnManagerCell taxRuleCellColumn;
        private Xceed.Grid.Column colPosition;
        private Xceed.Grid.DataCell celldataRowTemplate1column11;
        private Xceed.Grid.ColumnManagerCell positionCellColumn;
        private Xceed.Grid.Column colTrades;
        private Xceed.Grid.DataCell celldataRowTemplate1column12;
        private Xceed.Grid.ColumnManagerCell tradesCellColumn;
        private Xceed.Grid.Column colQuantity;
        private Xceed.Grid.DataCell celldataRowTemplate1column13;
        private Xceed.Grid.ColumnManagerCell quantityCellColumn;
        private Xceed.Grid.Column colEntryValue;
        private Xceed.Grid.DataCell celldataRowTemplate1column14;
        private Xceed.Grid.ColumnManagerCell entryValueCellColumn;
        private Xceed.Grid.Column colEnxitValue;
        private Xceed.Grid.DataCell celldataRowTemplate1column15;
        private Xceed.Grid.ColumnManagerCell exitValueCellColumn;
        private Xceed.Grid.Column colProfit;
        private Xceed.Grid.DataCell celldataRowTemplate1column16;
        private Xceed.Grid.ColumnManagerCell profitCellColumn;
        private Xceed.Grid.Column colTaxableAmount;
        private Xceed.Grid.DataCell celldataRowTemplate1column17;
        private Xceed.Grid.ColumnManagerCell taxableAmountCellColumn;
        private Xceed.Grid.Column colGst;
        private Xceed.Grid.DataCell celldataRowTemplate1column18;
        private Xceed.Grid.ColumnManagerCell gstCellColumn;
        private Xceed.Grid.SummaryRow totalRow;
        private Xceed.Grid.SummaryCell cellsummaryRow1TaxRule;
        private Xceed.Grid.SummaryCell cellsummaryRow1Position;
        private Xceed.Grid.SummaryCell cellTotalRowTrades;
        private Xceed.Grid.SummaryCell cellTotalRowQuantity;
        private Xceed.Grid.SummaryCell cellTotalRowEntryValue;
        private Xceed.Grid.SummaryCell cellTotalRowExitValue;
        private Xceed.Grid.SummaryCell cellTotalRowProfit;
        private Xceed.Grid.SummaryCell cellTotalRowTaxableAmount;
        private Xceed.Grid.SummaryCell cellTotalRowGst;

        protected override GridControl Grid { get { return this.grid; } }
        protected override Xceed.Grid.Collections.CellList ColumnManagerCells { get { return this.columnManager.Cells; } }

        public CgtView(int portfolioId) : base(portfolioId)
        {
            InitializeComponent();
            // Runs after InitializeComponent because Grid and ColumnManagerCells return fields
            // that stay null until that method creates them.
            BaseViewInitBlock();
        }

        public override void RefreshView()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate rows.
            this.grid.DataRows.Clear();
            var cgts = Cgt.GetCGTs(this.portfolioId, this.StartDateTime, this.EndDateTime);
            foreach (var cgt in cgts)
            {
                var newRow = this.grid.DataRows.AddNew();
                // Cell keys must match the names passed to Initialize in InitializeComponent; a
                // key with no matching cell fails the lookup.
                newRow.Cells["Tax Rule"].Value = cgt.TaxRule;
                // The Position column is declared as a string, so the value is converted with
                // ToString.
                newRow.Cells["Position"].Value = cgt.Position.ToString();
                newRow.Cells["Trades"].Value = cgt.Trades;
                newRow.Cells["Quantity"].Value = cgt.Quantity;
                newRow.Cells["Entry Value"].Value = cgt.EntryValue;
                newRow.Cells["Exit Value"].Value = cgt.ExitValue;
                newRow.Cells["Profit"].Value = cgt.Profit;

                // Called only after Profit holds this row's value.
                XceedGridHelper.ColorDecimalCell(newRow.Cells["Profit"]);

                newRow.Cells["Taxable Amount"].Value = cgt.TaxableAmount;
                newRow.Cells["Gst"].Value = cgt.Gst;
                newRow.Visible = true;
                // EndEdit commits the new row, so the footer's Sum cells can include it.
                newRow.EndEdit();
            }

            // The footer Profit cell sums the Profit column itself, so it is coloured once, after
            // all rows are added.
            XceedGridHelper.ColorDecimalCell(this.totalRow.Cells["Profit"]);

            // Leaves no row selected after a refill; CurrentRow can be null, for example when no
            // rows were added.
            if (this.grid.CurrentRow != null)
            {
                this.grid.CurrentRow.IsSelected = false;
                this.grid.CurrentRow = null;
            }

        }

        private void CgtView_SizeChanged(object sender, System.EventArgs e)
        {

            // The grid only grows once the control is larger than MaximumSize. It grows by the
            // change since the last recorded size. Example: previousHeight 300 and Height 340 add
            // 40 pixels to the grid height.
            if (this.Height > this.MaximumSize.Height)
            {
                int heightDelta = this.Height - this.previousHeight;
                this.grid.Height = this.grid.Height + heightDelta;
                this.previousHeight = this.Height;
            }
            if (this.Width > this.MaximumSize.Width)
            {
                int widthDelta = this.Width - this.previousWidth;
                this.grid.Width = this.grid.Width + widthDelta;
                this.previousWidth = this.Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every cell is linked to its column by the column's name string. The footer sums Trades
        /// and Quantity as decimal values and shows them with N0 formatting.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new Xceed.Grid.GridControl();
            this.colTaxRule = new Xceed.Grid.Column();
            this.colPosition = new Xceed.Grid.Column();
            this.colTrades = new Xceed.Grid.Column();
            this.colQuantity = new Xceed.Grid.Column();
            this.colEntryValue = new Xceed.Grid.Column();
            this.colEnxitValue = new Xceed.Grid.Column();
            this.colProfit = new Xceed.Grid.Column();
            this.colTaxableAmount = new Xceed.Grid.Column();
            this.colGst = new Xceed.Grid.Column();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column13 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column14 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column15 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column16 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column17 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column18 = new Xceed.Grid.DataCell();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1TaxRule = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Position = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTrades = new Xceed.Grid.SummaryCell();
            this.cellTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowEntryValue = new Xceed.Grid.SummaryCell();
            this.cellTotalRowExitValue = new Xceed.Grid.SummaryCell();
            this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTaxableAmount = new Xceed.Grid.SummaryCell();
            this.cellTotalRowGst = new Xceed.Grid.SummaryCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.taxRuleCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.positionCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.tradesCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.quantityCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.entryValueCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.exitValueCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.profitCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.taxableAmountCellColumn = new Xceed.Grid.ColumnManagerCell();
            this.gstCellColumn = new Xceed.Grid.ColumnManagerCell();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.colTaxRule);
            this.grid.Columns.Add(this.colPosition);
            this.grid.Columns.Add(this.colTrades);
            this.grid.Columns.Add(this.colQuantity);
            this.grid.Columns.Add(this.colEntryValue);
            this.grid.Columns.Add(this.colEnxitValue);
            this.grid.Columns.Add(this.colProfit);
            this.grid.Columns.Add(this.colTaxableAmount);
            this.grid.Columns.Add(this.colGst);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedFooterRows.Add(this.totalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.Location = new System.Drawing.Point(3, 3);
            this.grid.Name = "grid";
            this.grid.RowSelectorPane.Visible = false;
            this.grid.Size = new System.Drawing.Size(548, 269);
            this.grid.TabIndex = 0;
            // 
            // colTaxRule
            // 
            this.colTaxRule.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTaxRule.VisibleIndex = 0;
            this.colTaxRule.Width = 75;
            this.colTaxRule.Initialize("Tax Rule", typeof(string));
            // 
            // colPosition
            // 
            this.colPosition.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colPosition.VisibleIndex = 1;
            this.colPosition.Width = 51;
            this.colPosition.Initialize("Position", typeof(string));
            // 
            // colTrades
            // 
            this.colTrades.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTrades.VisibleIndex = 2;
            this.colTrades.Width = 43;
            this.colTrades.Initialize("Trades", typeof(int));
            // 
            // colQuantity
            // 
            this.colQuantity.FormatSpecifier = "N0";
            this.colQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colQuantity.Title = "Qty";
            this.colQuantity.VisibleIndex = 3;
            this.colQuantity.Width = 55;
            this.colQuantity.Initialize("Quantity", typeof(int));
            // 
            // colEntryValue
            // 
            this.colEntryValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colEntryValue.VisibleIndex = 4;
            this.colEntryValue.Width = 79;
            this.colEntryValue.Initialize("Entry Value", typeof(decimal));
            // 
            // colEnxitValue
            // 
            this.colEnxitValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colEnxitValue.VisibleIndex = 5;
            this.colEnxitValue.Width = 75;
            this.colEnxitValue.Initialize("Exit Value", typeof(decimal));
            // 
            // colProfit
            // 
            this.colProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colProfit.VisibleIndex = 6;
            this.colProfit.Width = 67;
            this.colProfit.Initialize("Profit", typeof(decimal));
            // 
            // colTaxableAmount
            // 
            this.colTaxableAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTaxableAmount.Title = "Tax. Profit";
            this.colTaxableAmount.VisibleIndex = 7;
            this.colTaxableAmount.Width = 65;
            this.colTaxableAmount.Initialize("Taxable Amount", typeof(decimal));
            // 
            // colGst
            // 
            this.colGst.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colGst.Title = "GST";
            this.colGst.VisibleIndex = 8;
            this.colGst.Width = 66;
            this.colGst.Initialize("Gst", typeof(decimal));
            // 
            // dataRowTemplate1
            // 
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column1);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column11);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column12);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column13);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column14);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column15);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column16);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column17);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column18);
            // 
            // celldataRowTemplate1column1
            // 
            this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column1.NullText = "-";
            this.celldataRowTemplate1column1.ReadOnly = true;
            this.celldataRowTemplate1column1.Initialize("Tax Rule");
            // 
            // celldataRowTemplate1column11
            // 
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.ReadOnly = true;
            this.celldataRowTemplate1column11.Initialize("Position");
            // 
            // celldataRowTemplate1column12
            // 
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.ReadOnly = true;
            this.celldataRowTemplate1column12.Initialize("Trades");
            // 
            // celldataRowTemplate1column13
            // 
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.ReadOnly = true;
            this.celldataRowTemplate1column13.Initialize("Quantity");
            // 
            // celldataRowTemplate1column14
            // 
            this.celldataRowTemplate1column14.FormatSpecifier = "N2";
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.ReadOnly = true;
            this.celldataRowTemplate1column14.Initialize("Entry Value");
            // 
            // celldataRowTemplate1column15
            // 
            this.celldataRowTemplate1column15.FormatSpecifier = "N2";
            this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column15.NullText = "-";
            this.celldataRowTemplate1column15.ReadOnly = true;
            this.celldataRowTemplate1column15.Initialize("Exit Value");
            // 
            // celldataRowTemplate1column16
            // 
            this.celldataRowTemplate1column16.FormatSpecifier = "N2";
            this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column16.NullText = "-";
            this.celldataRowTemplate1column16.ReadOnly = true;
            this.celldataRowTemplate1column16.Initialize("Profit");
            // 
            // celldataRowTemplate1column17
            // 
            this.celldataRowTemplate1column17.FormatSpecifier = "N2";
            this.celldataRowTemplate1column17.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column17.NullText = "-";
            this.celldataRowTemplate1column17.ReadOnly = true;
            this.celldataRowTemplate1column17.Initialize("Taxable Amount");
            // 
            // celldataRowTemplate1column18
            // 
            this.celldataRowTemplate1column18.FormatSpecifier = "N2";
            this.celldataRowTemplate1column18.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.celldataRowTemplate1column18.NullText = "-";
            this.celldataRowTemplate1column18.ReadOnly = true;
            this.celldataRowTemplate1column18.Initialize("Gst");
            // 
            // totalRow
            // 
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.Cells.Add(this.cellsummaryRow1TaxRule);
            this.totalRow.Cells.Add(this.cellsummaryRow1Position);
            this.totalRow.Cells.Add(this.cellTotalRowTrades);
            this.totalRow.Cells.Add(this.cellTotalRowQuantity);
            this.totalRow.Cells.Add(this.cellTotalRowEntryValue);
            this.totalRow.Cells.Add(this.cellTotalRowExitValue);
            this.totalRow.Cells.Add(this.cellTotalRowProfit);
            this.totalRow.Cells.Add(this.cellTotalRowTaxableAmount);
            this.totalRow.Cells.Add(this.cellTotalRowGst);
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.ForeColor = System.Drawing.Color.Black;
            this.totalRow.TextFormat = "Total";
            // 
            // cellsummaryRow1TaxRule
            // 
            this.cellsummaryRow1TaxRule.Initialize("Tax Rule");
            // 
            // cellsummaryRow1Position
            // 
            this.cellsummaryRow1Position.Initialize("Position");
            // 
            // cellTotalRowTrades
            // 
            this.cellTotalRowTrades.FormatSpecifier = "N0";
            this.cellTotalRowTrades.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowTrades.ResultDataType = typeof(decimal);
            this.cellTotalRowTrades.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTrades.Initialize("Trades");
            // 
            // cellTotalRowQuantity
            // 
            this.cellTotalRowQuantity.FormatSpecifier = "N0";
            this.cellTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowQuantity.ResultDataType = typeof(decimal);
            this.cellTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowQuantity.Initialize("Quantity");
            // 
            // cellTotalRowEntryValue
            // 
            this.cellTotalRowEntryValue.FormatSpecifier = "N2";
            this.cellTotalRowEntryValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowEntryValue.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowEntryValue.Initialize("Entry Value");
            // 
            // cellTotalRowExitValue
            // 
            this.cellTotalRowExitValue.FormatSpecifier = "N2";
            this.cellTotalRowExitValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowExitValue.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowExitValue.Initialize("Exit Value");
            // 
            // cellTotalRowProfit
            // 
            this.cellTotalRowProfit.FormatSpecifier = "N2";
            this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowProfit.Initialize("Profit");
            // 
            // cellTotalRowTaxableAmount
            // 
            this.cellTotalRowTaxableAmount.FormatSpecifier = "N2";
            this.cellTotalRowTaxableAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowTaxableAmount.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTaxableAmount.Initialize("Taxable Amount");
            // 
            // cellTotalRowGst
            // 
            this.cellTotalRowGst.FormatSpecifier = "N2";
            this.cellTotalRowGst.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
            this.cellTotalRowGst.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowGst.Initialize("Gst");
            // 
            // columnManager
            // 
            this.columnManager.Cells.Add(this.taxRuleCellColumn);
            this.columnManager.Cells.Add(this.positionCellColumn);
            this.columnManager.Cells.Add(this.tradesCellColumn);
            this.columnManager.Cells.Add(this.quantityCellColumn);
            this.columnManager.Cells.Add(this.entryValueCellColumn);
            this.columnManager.Cells.Add(this.exitValueCellColumn);
            this.columnManager.Cells.Add(this.profitCellColumn);
            this.columnManager.Cells.Add(this.taxableAmountCellColumn);
            this.columnManager.Cells.Add(this.gstCellColumn);
            // 
            // taxRuleCellColumn
            // 
            this.taxRuleCellColumn.Initialize("Tax Rule");
            // 
            // positionCellColumn
            // 
            this.positionCellColumn.Initialize("Position");
            // 
            // tradesCellColumn
            // 
            this.tradesCellColumn.Initialize("Trades");
            // 
            // quantityCellColumn
            // 
            this.quantityCellColumn.Initialize("Quantity");
            // 
            // entryValueCellColumn
            // 
            this.entryValueCellColumn.Initialize("Entry Value");
            // 
            // exitValueCellColumn
            // 
            this.exitValueCellColumn.Initialize("Exit Value");
            // 
            // profitCellColumn
            // 
            this.profitCellColumn.Initialize("Profit");
            // 
            // taxableAmountCellColumn
            // 
            this.taxableAmountCellColumn.Initialize("Taxable Amount");
            // 
            // gstCellColumn
            // 
            this.gstCellColumn.Initialize("Gst");
            // 
            // CgtView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "CgtView";
            this.Size = new System.Drawing.Size(554, 275);
            this.SizeChanged += new System.EventHandler(this.CgtView_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
