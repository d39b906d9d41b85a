/*
 * Shows one portfolio's tax report in an Xceed grid, with a header row and a fixed footer row of
 * totals. RefreshView fetches Model.Tax.GetTaxReport for portfolioId between StartDateTime and
 * EndDateTime and writes one grid row per record, addressing cells by the column names set in
 * InitializeComponent. Double-clicking a data cell runs EditMode, which opens
 * TransactionActivityDialog for that row's transaction, then reloads the grid and reselects a row
 * by its position. The constructor runs InitializeComponent before BaseViewInitBlock, so the Grid
 * and ColumnManagerCells overrides already return built objects when the base setup runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;

namespace PortfolioManager.Core.View
{
    public class TaxReportView : BaseView
   {

      private IContainer components;
      private GridControl grid;
      /// <summary>
      /// Template whose cells define each new data row's format, null text "-" and double-click
      /// handler.
      /// </summary>
      private Xceed.Grid.DataRow dataRowTemplate1;
      private ColumnManagerRow columnManager;
      /// <summary>
      /// On screen, columns follow their VisibleIndex values (Symbol, Type, Position, Entry Date,
      /// and so on), not the order they are declared or added.
      /// </summary>
      private Column symbolCol;
      private DataCell celldataRowTemplate1column1;
      private ColumnManagerCell cellcolumnManagerRow1column1;
      private Column entryDateCol;
      private DataCell celldataRowTemplate1column11;
      private ColumnManagerCell cellcolumnManagerRow1column11;
      private Column exitDateCol;
      private DataCell celldataRowTemplate1column12;
      private ColumnManagerCell cellcolumnManagerRow1column12;
      private Column daysHeldCol;
      private DataCell celldataRowTemplate1column13;
      private ColumnManagerCell cellcolumnManagerRow1column13;
      private Column exitQuantityCol;
      private DataCell celldataRowTemplate1column14;
      private ColumnManagerCell cellcolumnManagerRow1column14;
      private Column entryValueCol;
      private DataCell celldataRowTemplate1column15;
      private ColumnManagerCell cellcolumnManagerRow1column15;
      private Column exitValueCol;
      private DataCell celldataRowTemplate1column16;
      private ColumnManagerCell cellcolumnManagerRow1column16;
      private Column profitCol;
      private DataCell celldataRowTemplate1column17;
      private ColumnManagerCell cellcolumnManagerRow1column17;
      private Column returnCol;
      private Column annualReturnCol;
      private Column taxableAmount;
      private Column taxRuleCol;
      private Column gstCol;
      private Column positionCol;
      private DataCell celldataRowTemplate1column18;
      private DataCell celldataRowTemplate1column2;
      private DataCell celldataRowTemplate1column3;
      private DataCell celldataRowTemplate1column4;
      private DataCell celldataRowTemplate1column5;
      private DataCell celldataRowTemplate1column6;
      private ColumnManagerCell cellcolumnManagerRow1column18;
      private ColumnManagerCell cellcolumnManagerRow1column2;
      private ColumnManagerCell cellcolumnManagerRow1column3;
      private ColumnManagerCell cellcolumnManagerRow1column4;
      private ColumnManagerCell cellcolumnManagerRow1column5;
      private ColumnManagerCell cellcolumnManagerRow1column6;
      /// <summary>
      /// Footer row that sums Exit Quantity, Entry Value, Exit Value, Profit, Taxable Amount, GST
      /// and Brokerage; its other cells have no StatFunction.
      /// </summary>
      private SummaryRow totalRow;
      private SummaryCell cellsummaryRow1Symbol;
      private SummaryCell cellsummaryRow1EntryDate;
      private SummaryCell cellsummaryRow1ExitDate;
      private SummaryCell cellsummaryRow1DaysHeld;
      private SummaryCell celTotalRowExitQuantity;
      private SummaryCell celTotalRowEntryValue;
      private SummaryCell cellTotalRowExitValue;
      private SummaryCell cellTotalRowProfit;
      private SummaryCell cellsummaryRow1Return;
      private SummaryCell cellsummaryRow1AnnualReturn;
      private SummaryCell cellTotalRowTaxableAmount;
      private SummaryCell cellsummaryRow1TaxRule;
      private SummaryCell cellTotalRowGST;
      private SummaryCell cellsummaryRow1Position;
      private Column typeCol;
      private DataCell celldataRowTemplate1column19;
      private ColumnManagerCell cellcolumnManagerRow1column19;
      private SummaryCell cellsummaryRow1Type;
      private Column brokerageCol;
      private DataCell celldataRowTemplate1column110;
      private SummaryCell celltotalRowcolumn1;
      private ColumnManagerCell cellcolumnManagerRow1column110;

      /// <summary>
      /// Both overrides hand this view's grid and header cells to BaseView; they hold nothing until
      /// InitializeComponent has run.
      /// </summary>
      protected override GridControl Grid => this.grid;
      protected override Xceed.Grid.Collections.CellList ColumnManagerCells
      => this.columnManager.Cells;

      public TaxReportView(int portfolioId) : base(portfolioId)
      {
         
         this.InitializeComponent();
         this.BaseViewInitBlock();
      }

      /// <summary>
      /// Once the control's size is past its MaximumSize in a dimension, the grid grows by the
      /// change since the last applied size. For example, with previousHeight 400 and Height 450
      /// the grid gains 50 pixels. A drop that still leaves the size above the limit gives a
      /// negative difference and shrinks the grid.
      /// </summary>
      private void TaxReportView_Resize(object sender, EventArgs e)
      {
         
         if (this.Height > this.MaximumSize.Height)
         {
            int newDifference = this.Height - this.previousHeight;
            this.grid.Height += newDifference;
            this.previousHeight = this.Height;
         }

         if (this.Width > this.MaximumSize.Width)
         {
            int newDifference = this.Width - this.previousWidth;
            this.grid.Width += newDifference;
            this.previousWidth = this.Width;
         }
      }

      public override void RefreshView()
      {
         // Rows are rebuilt from scratch on every call; each indexer name below must match an
         // Initialize name in InitializeComponent exactly.
         this.grid.DataRows.Clear();
         foreach (Model.Tax t in Model.Tax.GetTaxReport(this.portfolioId,
            this.StartDateTime, this.EndDateTime))
         {
            Xceed.Grid.DataRow row = this.grid.DataRows.AddNew();
            row.Cells["Symbol"].Value = t.Symbol;
            // Type and Position are stored as enum names, because EditMode turns them back into
            // enums with Enum.Parse.
            row.Cells["Type"].Value = t.Type.ToString();
            row.Cells["Position"].Value = t.Position.ToString();
            row.Cells["Entry Date"].Value = t.EntryDate;
            row.Cells["Exit Date"].Value = t.ExitDate;
            row.Cells["Days Held"].Value = t.DaysHeld;
            row.Cells["Exit Quantity"].Value = t.ExitQuantity;
            row.Cells["Entry Value"].Value = t.EntryValue;
            row.Cells["Exit Value"].Value = t.ExitValue;
            row.Cells["Profit"].Value = t.Profit;
            XceedGridHelper.ColorDecimalCell(row.Cells["Profit"]);
            row.Cells["Return %"].Value = t.Return;
            XceedGridHelper.ColorDecimalCell(row.Cells["Return %"]);
            row.Cells["Annual Return %"].Value = t.AnnualReturn;
            XceedGridHelper.ColorDecimalCell(row.Cells["Annual Return %"]);
            row.Cells["Taxable Amount"].Value = t.TaxableAmount;
            row.Cells["Tax Rule"].Value = t.TaxRule;
            row.Cells["Brokerage"].Value = t.Brokerage;
            row.Cells["GST"].Value = t.Gst;
            row.Visible = true;
            // Commits the new row's values to the grid.
            row.EndEdit();
         }
         // The footer cells are colored after the loop, so the coloring acts on values taken over
         // all the rows just added.
         XceedGridHelper.ColorDecimalCell(totalRow.Cells["Profit"]);
         XceedGridHelper.ColorDecimalCell(totalRow.Cells["Return %"]);
         XceedGridHelper.ColorDecimalCell(totalRow.Cells["Annual Return %"]);
         // Leaves no row selected after a reload; EditMode selects a row again afterwards.
         if (this.grid.CurrentRow != null)
         {
            this.grid.CurrentRow.IsSelected = false;
            this.grid.CurrentRow = null;
         }
      }

      /// <summary>
      /// Acts only when the current row is a data row, not the header or footer. It looks up the
      /// transaction id from portfolioId plus the row's symbol, type and position.
      /// </summary>
      private void EditMode()
      {
         Row row = this.grid.CurrentRow;
         if (row != null && row is Xceed.Grid.DataRow)
         {
            Xceed.Grid.DataRow gridRow = (Xceed.Grid.DataRow)row;
            int index = this.grid.DataRows.IndexOf(gridRow);
            int cellIndex = gridRow.Cells.IndexOf(this.grid.CurrentCell);
            string symbol = (string)gridRow.Cells["Symbol"].Value;
            Model.TRANSACTION_TYPE transactionType =
                (Model.TRANSACTION_TYPE)Enum.Parse(typeof(Model.TRANSACTION_TYPE),
                (string)gridRow.Cells["Type"].Value);
            Model.TRANSACTION_POSITION transactionPosition =
                (Model.TRANSACTION_POSITION)Enum.Parse(typeof(Model.TRANSACTION_POSITION),
                (string)gridRow.Cells["Position"].Value);
            TransactionActivityDialog dialog =
                new TransactionActivityDialog
                (
                Model.Transaction.GetTransactionId(this.portfolioId, symbol, transactionType,
                transactionPosition), symbol,
                transactionType, transactionPosition, this.AsOfDateTime, this._dataSource
                );

            // The dialog is modal, so RefreshView only runs after the user has closed it.
            dialog.ShowDialog();
            this.RefreshView();
            int count = this.grid.DataRows.Count;
            // The same row position is reselected if it still exists; otherwise the last row is
            // selected. For example, index 5 with 4 rows after the refresh selects row 3, and an
            // empty grid selects nothing.
            if (index < count)
            {
               this.grid.DataRows[index].IsSelected = true;
               this.grid.CurrentRow = this.grid.DataRows[index];
            }
            else
            {
               if (count > 0)
               {
                  this.grid.DataRows[count - 1].IsSelected = true;
                  this.grid.CurrentRow = this.grid.DataRows[count - 1];
               }
            }
         }
      }

      /// <summary>
      /// This handler is attached to the DoubleClick event of every template data cell except
      /// Brokerage.
      /// </summary>
      private void row_doubleClick(object sender, EventArgs e)
      {
         this.EditMode();
      }

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         // The designer container is released only on explicit disposal, before BaseView disposes
         // its own resources.
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.grid = new Xceed.Grid.GridControl();
         this.symbolCol = new Xceed.Grid.Column();
         this.entryDateCol = new Xceed.Grid.Column();
         this.exitDateCol = new Xceed.Grid.Column();
         this.daysHeldCol = new Xceed.Grid.Column();
         this.exitQuantityCol = new Xceed.Grid.Column();
         this.entryValueCol = new Xceed.Grid.Column();
         this.exitValueCol = new Xceed.Grid.Column();
         this.profitCol = new Xceed.Grid.Column();
         this.returnCol = new Xceed.Grid.Column();
         this.annualReturnCol = new Xceed.Grid.Column();
         this.taxableAmount = new Xceed.Grid.Column();
         this.taxRuleCol = new Xceed.Grid.Column();
         this.gstCol = new Xceed.Grid.Column();
         this.positionCol = new Xceed.Grid.Column();
         this.typeCol = new Xceed.Grid.Column();
         this.brokerageCol = new Xceed.Grid.Column();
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
         this.celldataRowTemplate1column2 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column3 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column4 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column5 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column6 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column19 = new Xceed.Grid.DataCell();
         this.celldataRowTemplate1column110 = new Xceed.Grid.DataCell();
         this.totalRow = new Xceed.Grid.SummaryRow();
         this.cellsummaryRow1Symbol = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1EntryDate = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1ExitDate = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1DaysHeld = new Xceed.Grid.SummaryCell();
         this.celTotalRowExitQuantity = new Xceed.Grid.SummaryCell();
         this.celTotalRowEntryValue = new Xceed.Grid.SummaryCell();
         this.cellTotalRowExitValue = new Xceed.Grid.SummaryCell();
         this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1Return = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1AnnualReturn = new Xceed.Grid.SummaryCell();
         this.cellTotalRowTaxableAmount = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1TaxRule = new Xceed.Grid.SummaryCell();
         this.cellTotalRowGST = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1Position = new Xceed.Grid.SummaryCell();
         this.cellsummaryRow1Type = new Xceed.Grid.SummaryCell();
         this.celltotalRowcolumn1 = new Xceed.Grid.SummaryCell();
         this.columnManager = new Xceed.Grid.ColumnManagerRow();
         this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column13 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column14 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column15 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column16 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column17 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column18 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column2 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column3 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column4 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column5 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column6 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column19 = new Xceed.Grid.ColumnManagerCell();
         this.cellcolumnManagerRow1column110 = new Xceed.Grid.ColumnManagerCell();
         ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
         this.SuspendLayout();
         // 
         // grid
         // 
         this.grid.AllowCellNavigation = false;
         this.grid.Columns.Add(this.symbolCol);
         this.grid.Columns.Add(this.entryDateCol);
         this.grid.Columns.Add(this.exitDateCol);
         this.grid.Columns.Add(this.daysHeldCol);
         this.grid.Columns.Add(this.exitQuantityCol);
         this.grid.Columns.Add(this.entryValueCol);
         this.grid.Columns.Add(this.exitValueCol);
         this.grid.Columns.Add(this.profitCol);
         this.grid.Columns.Add(this.returnCol);
         this.grid.Columns.Add(this.annualReturnCol);
         this.grid.Columns.Add(this.taxableAmount);
         this.grid.Columns.Add(this.taxRuleCol);
         this.grid.Columns.Add(this.gstCol);
         this.grid.Columns.Add(this.positionCol);
         this.grid.Columns.Add(this.typeCol);
         this.grid.Columns.Add(this.brokerageCol);
         this.grid.DataRowTemplate = this.dataRowTemplate1;
         this.grid.FixedFooterRows.Add(this.totalRow);
         this.grid.FixedHeaderRows.Add(this.columnManager);
         this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
         this.grid.Location = new System.Drawing.Point(3, 3);
         this.grid.Name = "grid";
         this.grid.ReadOnly = true;
         this.grid.RowSelectorPane.Visible = false;
         this.grid.Size = new System.Drawing.Size(592, 369);
         this.grid.TabIndex = 1;
         // 
         // symbolCol
         // 
         this.symbolCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.symbolCol.VisibleIndex = 0;
         this.symbolCol.Width = 45;
         this.symbolCol.Initialize("Symbol", typeof(string));
         // 
         // entryDateCol
         // 
         this.entryDateCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.entryDateCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.entryDateCol.VisibleIndex = 3;
         this.entryDateCol.Width = 65;
         this.entryDateCol.Initialize("Entry Date", typeof(System.DateTime));
         // 
         // exitDateCol
         // 
         this.exitDateCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.exitDateCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.exitDateCol.VisibleIndex = 4;
         this.exitDateCol.Width = 62;
         this.exitDateCol.Initialize("Exit Date", typeof(System.DateTime));
         // 
         // daysHeldCol
         // 
         this.daysHeldCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.daysHeldCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.daysHeldCol.Title = "Held";
         this.daysHeldCol.VisibleIndex = 5;
         this.daysHeldCol.Width = 43;
         this.daysHeldCol.Initialize("Days Held", typeof(int));
         // 
         // exitQuantityCol
         // 
         this.exitQuantityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.exitQuantityCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.exitQuantityCol.Title = "Exit Qty";
         this.exitQuantityCol.VisibleIndex = 6;
         this.exitQuantityCol.Width = 77;
         this.exitQuantityCol.Initialize("Exit Quantity", typeof(int));
         // 
         // entryValueCol
         // 
         this.entryValueCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.entryValueCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.entryValueCol.VisibleIndex = 7;
         this.entryValueCol.Width = 75;
         this.entryValueCol.Initialize("Entry Value", typeof(decimal));
         // 
         // exitValueCol
         // 
         this.exitValueCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.exitValueCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.exitValueCol.VisibleIndex = 8;
         this.exitValueCol.Width = 74;
         this.exitValueCol.Initialize("Exit Value", typeof(decimal));
         // 
         // profitCol
         // 
         this.profitCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.profitCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.profitCol.VisibleIndex = 9;
         this.profitCol.Width = 70;
         this.profitCol.Initialize("Profit", typeof(decimal));
         // 
         // returnCol
         // 
         this.returnCol.FormatSpecifier = "";
         this.returnCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.returnCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.returnCol.VisibleIndex = 10;
         this.returnCol.Width = 72;
         this.returnCol.Initialize("Return %", typeof(decimal));
         // 
         // annualReturnCol
         // 
         this.annualReturnCol.FormatSpecifier = "N2";
         this.annualReturnCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.annualReturnCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.annualReturnCol.VisibleIndex = 11;
         this.annualReturnCol.Width = 93;
         this.annualReturnCol.Initialize("Annual Return %", typeof(decimal));
         // 
         // taxableAmount
         // 
         this.taxableAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.taxableAmount.SortDirection = Xceed.Grid.SortDirection.None;
         this.taxableAmount.Title = "Tax. Profit ";
         this.taxableAmount.VisibleIndex = 12;
         this.taxableAmount.Width = 91;
         this.taxableAmount.Initialize("Taxable Amount", typeof(decimal));
         // 
         // taxRuleCol
         // 
         this.taxRuleCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.taxRuleCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.taxRuleCol.VisibleIndex = 13;
         this.taxRuleCol.Width = 104;
         this.taxRuleCol.Initialize("Tax Rule", typeof(string));
         // 
         // gstCol
         // 
         this.gstCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.gstCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.gstCol.VisibleIndex = 15;
         this.gstCol.Width = 55;
         this.gstCol.Initialize("GST", typeof(decimal));
         // 
         // positionCol
         // 
         this.positionCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.positionCol.SortDirection = Xceed.Grid.SortDirection.None;
         this.positionCol.VisibleIndex = 2;
         this.positionCol.Width = 48;
         this.positionCol.Initialize("Position", typeof(string));
         // 
         // typeCol
         // 
         this.typeCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.typeCol.VisibleIndex = 1;
         this.typeCol.Width = 43;
         this.typeCol.Initialize("Type", typeof(string));
         // 
         // brokerageCol
         // 
         this.brokerageCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
         this.brokerageCol.VisibleIndex = 14;
         this.brokerageCol.Width = 67;
         this.brokerageCol.Initialize("Brokerage", typeof(decimal));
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
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column2);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column3);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column4);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column5);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column6);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column19);
         this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column110);
         // 
         // celldataRowTemplate1column1
         // 
         this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column1.NullText = "-";
         this.celldataRowTemplate1column1.ReadOnly = true;
         this.celldataRowTemplate1column1.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column1.Initialize("Symbol");
         // 
         // celldataRowTemplate1column11
         // 
         this.celldataRowTemplate1column11.FormatSpecifier = "d";
         this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column11.NullText = "-";
         this.celldataRowTemplate1column11.ReadOnly = true;
         this.celldataRowTemplate1column11.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column11.Initialize("Entry Date");
         // 
         // celldataRowTemplate1column12
         // 
         this.celldataRowTemplate1column12.FormatSpecifier = "d";
         this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column12.NullText = "-";
         this.celldataRowTemplate1column12.ReadOnly = true;
         this.celldataRowTemplate1column12.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column12.Initialize("Exit Date");
         // 
         // celldataRowTemplate1column13
         // 
         this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column13.NullText = "-";
         this.celldataRowTemplate1column13.ReadOnly = true;
         this.celldataRowTemplate1column13.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column13.Initialize("Days Held");
         // 
         // celldataRowTemplate1column14
         // 
         this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column14.NullText = "-";
         this.celldataRowTemplate1column14.ReadOnly = true;
         this.celldataRowTemplate1column14.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column14.Initialize("Exit Quantity");
         // 
         // celldataRowTemplate1column15
         // 
         this.celldataRowTemplate1column15.FormatSpecifier = "N2";
         this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column15.NullText = "-";
         this.celldataRowTemplate1column15.ReadOnly = true;
         this.celldataRowTemplate1column15.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column15.Initialize("Entry Value");
         // 
         // celldataRowTemplate1column16
         // 
         this.celldataRowTemplate1column16.FormatSpecifier = "N2";
         this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column16.NullText = "-";
         this.celldataRowTemplate1column16.ReadOnly = true;
         this.celldataRowTemplate1column16.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column16.Initialize("Exit Value");
         // 
         // celldataRowTemplate1column17
         // 
         this.celldataRowTemplate1column17.FormatSpecifier = "N2";
         this.celldataRowTemplate1column17.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column17.NullText = "-";
         this.celldataRowTemplate1column17.ReadOnly = true;
         this.celldataRowTemplate1column17.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column17.Initialize("Profit");
         // 
         // celldataRowTemplate1column18
         // 
         this.celldataRowTemplate1column18.FormatSpecifier = "N2";
         this.celldataRowTemplate1column18.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column18.NullText = "-";
         this.celldataRowTemplate1column18.ReadOnly = true;
         this.celldataRowTemplate1column18.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column18.Initialize("Return %");
         // 
         // celldataRowTemplate1column2
         // 
         this.celldataRowTemplate1column2.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column2.NullText = "-";
         this.celldataRowTemplate1column2.ReadOnly = true;
         this.celldataRowTemplate1column2.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column2.Initialize("Annual Return %");
         // 
         // celldataRowTemplate1column3
         // 
         this.celldataRowTemplate1column3.FormatSpecifier = "N2";
         this.celldataRowTemplate1column3.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column3.NullText = "-";
         this.celldataRowTemplate1column3.ReadOnly = true;
         this.celldataRowTemplate1column3.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column3.Initialize("Taxable Amount");
         // 
         // celldataRowTemplate1column4
         // 
         this.celldataRowTemplate1column4.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column4.NullText = "-";
         this.celldataRowTemplate1column4.ReadOnly = true;
         this.celldataRowTemplate1column4.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column4.Initialize("Tax Rule");
         // 
         // celldataRowTemplate1column5
         // 
         this.celldataRowTemplate1column5.FormatSpecifier = "N2";
         this.celldataRowTemplate1column5.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column5.NullText = "-";
         this.celldataRowTemplate1column5.ReadOnly = true;
         this.celldataRowTemplate1column5.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column5.Initialize("GST");
         // 
         // celldataRowTemplate1column6
         // 
         this.celldataRowTemplate1column6.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column6.NullText = "-";
         this.celldataRowTemplate1column6.ReadOnly = true;
         this.celldataRowTemplate1column6.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column6.Initialize("Position");
         // 
         // celldataRowTemplate1column19
         // 
         this.celldataRowTemplate1column19.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celldataRowTemplate1column19.NullText = "-";
         this.celldataRowTemplate1column19.DoubleClick += new System.EventHandler(this.row_doubleClick);
         this.celldataRowTemplate1column19.Initialize("Type");
         // 
         // celldataRowTemplate1column110
         // 
         this.celldataRowTemplate1column110.FormatSpecifier = "N2";
         this.celldataRowTemplate1column110.Initialize("Brokerage");
         // 
         // totalRow
         // 
         this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
         this.totalRow.CanBeCurrent = false;
         this.totalRow.Cells.Add(this.cellsummaryRow1Symbol);
         this.totalRow.Cells.Add(this.cellsummaryRow1EntryDate);
         this.totalRow.Cells.Add(this.cellsummaryRow1ExitDate);
         this.totalRow.Cells.Add(this.cellsummaryRow1DaysHeld);
         this.totalRow.Cells.Add(this.celTotalRowExitQuantity);
         this.totalRow.Cells.Add(this.celTotalRowEntryValue);
         this.totalRow.Cells.Add(this.cellTotalRowExitValue);
         this.totalRow.Cells.Add(this.cellTotalRowProfit);
         this.totalRow.Cells.Add(this.cellsummaryRow1Return);
         this.totalRow.Cells.Add(this.cellsummaryRow1AnnualReturn);
         this.totalRow.Cells.Add(this.cellTotalRowTaxableAmount);
         this.totalRow.Cells.Add(this.cellsummaryRow1TaxRule);
         this.totalRow.Cells.Add(this.cellTotalRowGST);
         this.totalRow.Cells.Add(this.cellsummaryRow1Position);
         this.totalRow.Cells.Add(this.cellsummaryRow1Type);
         this.totalRow.Cells.Add(this.celltotalRowcolumn1);
         this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.totalRow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.totalRow.TextFormat = "Total";
         // 
         // cellsummaryRow1Symbol
         // 
         this.cellsummaryRow1Symbol.Initialize("Symbol");
         // 
         // cellsummaryRow1EntryDate
         // 
         this.cellsummaryRow1EntryDate.Initialize("Entry Date");
         // 
         // cellsummaryRow1ExitDate
         // 
         this.cellsummaryRow1ExitDate.Initialize("Exit Date");
         // 
         // cellsummaryRow1DaysHeld
         // 
         this.cellsummaryRow1DaysHeld.Initialize("Days Held");
         // 
         // celTotalRowExitQuantity
         // 
         this.celTotalRowExitQuantity.FormatSpecifier = "N0";
         this.celTotalRowExitQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celTotalRowExitQuantity.ResultDataType = typeof(decimal);
         this.celTotalRowExitQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.celTotalRowExitQuantity.Initialize("Exit Quantity");
         // 
         // celTotalRowEntryValue
         // 
         this.celTotalRowEntryValue.FormatSpecifier = "N2";
         this.celTotalRowEntryValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.celTotalRowEntryValue.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.celTotalRowEntryValue.Initialize("Entry Value");
         // 
         // cellTotalRowExitValue
         // 
         this.cellTotalRowExitValue.FormatSpecifier = "N2";
         this.cellTotalRowExitValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.cellTotalRowExitValue.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.cellTotalRowExitValue.Initialize("Exit Value");
         // 
         // cellTotalRowProfit
         // 
         this.cellTotalRowProfit.FormatSpecifier = "N2";
         this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.cellTotalRowProfit.Initialize("Profit");
         // 
         // cellsummaryRow1Return
         // 
         this.cellsummaryRow1Return.Initialize("Return %");
         // 
         // cellsummaryRow1AnnualReturn
         // 
         this.cellsummaryRow1AnnualReturn.Initialize("Annual Return %");
         // 
         // cellTotalRowTaxableAmount
         // 
         this.cellTotalRowTaxableAmount.FormatSpecifier = "N2";
         this.cellTotalRowTaxableAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.cellTotalRowTaxableAmount.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.cellTotalRowTaxableAmount.Initialize("Taxable Amount");
         // 
         // cellsummaryRow1TaxRule
         // 
         this.cellsummaryRow1TaxRule.Initialize("Tax Rule");
         // 
         // cellTotalRowGST
         // 
         this.cellTotalRowGST.FormatSpecifier = "N2";
         this.cellTotalRowGST.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
         this.cellTotalRowGST.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.cellTotalRowGST.Initialize("GST");
         // 
         // cellsummaryRow1Position
         // 
         this.cellsummaryRow1Position.Initialize("Position");
         // 
         // cellsummaryRow1Type
         // 
         this.cellsummaryRow1Type.Initialize("Type");
         // 
         // celltotalRowcolumn1
         // 
         this.celltotalRowcolumn1.FormatSpecifier = "N2";
         this.celltotalRowcolumn1.StatFunction = Xceed.Grid.StatFunction.Sum;
         this.celltotalRowcolumn1.Initialize("Brokerage");
         // 
         // columnManager
         // 
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column1);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column11);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column12);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column13);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column14);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column15);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column16);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column17);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column18);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column2);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column3);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column4);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column5);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column6);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column19);
         this.columnManager.Cells.Add(this.cellcolumnManagerRow1column110);
         // 
         // cellcolumnManagerRow1column1
         // 
         this.cellcolumnManagerRow1column1.Initialize("Symbol");
         // 
         // cellcolumnManagerRow1column11
         // 
         this.cellcolumnManagerRow1column11.Initialize("Entry Date");
         // 
         // cellcolumnManagerRow1column12
         // 
         this.cellcolumnManagerRow1column12.Initialize("Exit Date");
         // 
         // cellcolumnManagerRow1column13
         // 
         this.cellcolumnManagerRow1column13.Initialize("Days Held");
         // 
         // cellcolumnManagerRow1column14
         // 
         this.cellcolumnManagerRow1column14.Initialize("Exit Quantity");
         // 
         // cellcolumnManagerRow1column15
         // 
         this.cellcolumnManagerRow1column15.Initialize("Entry Value");
         // 
         // cellcolumnManagerRow1column16
         // 
         this.cellcolumnManagerRow1column16.Initialize("Exit Value");
         // 
         // cellcolumnManagerRow1column17
         // 
         this.cellcolumnManagerRow1column17.Initialize("Profit");
         // 
         // cellcolumnManagerRow1column18
         // 
         this.cellcolumnManagerRow1column18.Initialize("Return %");
         // 
         // cellcolumnManagerRow1column2
         // 
         this.cellcolumnManagerRow1column2.Initialize("Annual Return %");
         // 
         // cellcolumnManagerRow1column3
         // 
         this.cellcolumnManagerRow1column3.Initialize("Taxable Amount");
         // 
         // cellcolumnManagerRow1column4
         // 
         this.cellcolumnManagerRow1column4.Initialize("Tax Rule");
         // 
         // cellcolumnManagerRow1column5
         // 
         this.cellcolumnManagerRow1column5.Initialize("GST");
         // 
         // cellcolumnManagerRow1column6
         // 
         this.cellcolumnManagerRow1column6.Initialize("Position");
         // 
         // cellcolumnManagerRow1column19
         // 
         this.cellcolumnManagerRow1column19.Initialize("Type");
         // 
         // cellcolumnManagerRow1column110
         // 
         this.cellcolumnManagerRow1column110.Initialize("Brokerage");
         // 
         // TaxReportView
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.grid);
         this.Name = "TaxReportView";
         this.Size = new System.Drawing.Size(598, 375);
         this.Resize += new System.EventHandler(this.TaxReportView_Resize);
         ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
         this.ResumeLayout(false);

      }

      #endregion

   }
}
