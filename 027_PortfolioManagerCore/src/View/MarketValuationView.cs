/*
 * A WinForms view that lists one portfolio's market valuations in an Xceed grid, one row per
 * valuation returned for the portfolio and the as-of date. RefreshView clears the grid and refills
 * it. Symbols with no current listing and no performance data for that date show only their symbol
 * on a grey row. Double-clicking any data cell runs EditMode, which opens a modal transaction
 * dialog for that row, then refreshes the grid and selects the same row index again. A size
 * handler grows the grid along with the control.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Reporting;
using PortfolioManager.Core.Model;
using BelbeNix.Common;

#endregion

namespace PortfolioManager.Core.View
{
	public class MarketValuationView : BaseView
	{
		private System.ComponentModel.IContainer components;
		private Xceed.Grid.GridControl grid;
		private Xceed.Grid.Column colSymbol;
		private Xceed.Grid.Column colType;
		private Xceed.Grid.Column colPosition;
		private Xceed.Grid.Column colLastPrice;
		private Xceed.Grid.Column colMarketValue;
		private Xceed.Grid.Column colMVOneDay;
		private Xceed.Grid.Column colMVOneWeek;
		private Xceed.Grid.Column colMVFourWeeks;
		private Xceed.Grid.Column colThreeMonths;
		private Xceed.Grid.Column colOneYear;
		private Xceed.Grid.Column colMVThreeYears;
		private Xceed.Grid.DataRow dataRowTemplate1;
		private Xceed.Grid.DataCell celldataRowTemplate1column1;
		private Xceed.Grid.DataCell celldataRowTemplate1column11;
		private Xceed.Grid.DataCell celldataRowTemplate1column12;
		private Xceed.Grid.DataCell celldataRowTemplate1column13;
		private Xceed.Grid.DataCell celldataRowTemplate1column14;
		private Xceed.Grid.DataCell celldataRowTemplate1column15;
		private Xceed.Grid.DataCell celldataRowTemplate1column16;
		private Xceed.Grid.DataCell celldataRowTemplate1column17;
		private Xceed.Grid.DataCell celldataRowTemplate1column18;
		private Xceed.Grid.DataCell celldataRowTemplate1column19;
		private Xceed.Grid.DataCell celldataRowTemplate1column110;
		private Xceed.Grid.ColumnManagerRow columnManager;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column13;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column14;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column15;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column16;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column17;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column18;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column19;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column110;
		/// <summary>
		/// The Grid and ColumnManagerCells overrides give the base class this view's grid and its
		/// header cells.
		/// </summary>
		protected override Xceed.Grid.GridControl Grid { get { return grid; } }
		protected override Xceed.Grid.Collections.CellList ColumnManagerCells { get { return columnManager.Cells; } }

		public MarketValuationView(int portfolioId) : base(portfolioId)
		{
			// InitializeComponent must run first, because grid and columnManager are null until it
			// does, and ColumnManagerCells would throw.
			InitializeComponent();
			BaseViewInitBlock();
		}

	    public override void RefreshView()
		{
			// The grid is cleared first so repeated refreshes replace the rows rather than append
			// to them.
			grid.DataRows.Clear();
			var marketValuations = MarketValuation.GetMarketValuations(portfolioId, AsOfDateTime);
			foreach (var marketValuation in marketValuations)
			{
				var row = grid.DataRows.AddNew();
				row.Cells["Symbol"].Value = marketValuation.Symbol;
				// A row is greyed only if both checks fail: the symbol is missing from the latest
				// security list and there is no performance entry under the as-of date formatted
				// as an eight-digit yyyyMMdd key. Such rows keep null cells, which the template
				// displays as "-".
				if (!BullStoreHelper.SymbolExistsInTheLastestSecurityList(marketValuation.Symbol) && BullStoreHelper.getDataFromDict(BullStoreHelper.performanceDataDict, marketValuation.Symbol, AsOfDateTime.ToString("yyyyMMdd")) == null)
				{
					row.BackColor = Color.LightGray;
				}
				else
				{
					// Type and Position are stored as enum name strings, because EditMode parses
					// them back with Enum.Parse.
					row.Cells["Type"].Value = marketValuation.Type.ToString();
					row.Cells["Position"].Value = marketValuation.Position.ToString();
					row.Cells["Last Price"].Value = marketValuation.LastPrice;
					row.Cells["Market Value"].Value = marketValuation.MarketValue;
					row.Cells["MV +/- (1d)"].Value = marketValuation.MarketValueMovementOneDayBehind;
					// The value is written before ColorDecimalCell is called, so the colouring
					// works from the new value.
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (1d)"]);
					row.Cells["MV +/- (1wk)"].Value = marketValuation.MarketValueMovementOneWeekBehind;
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (1wk)"]);
					row.Cells["MV +/- (4wks)"].Value = marketValuation.MarketValueMovementFourWeeksBehind;
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (4wks)"]);
					row.Cells["MV +/- (3mths)"].Value = marketValuation.MarketValueMovementThreeMonthsBehind;
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (3mths)"]);
					row.Cells["MV +/- (1yr)"].Value = marketValuation.MarketValueMovementOneYearBehind;
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (1yr)"]);
					row.Cells["MV +/- (3yrs)"].Value = marketValuation.MarketValueMovementThreeYearsBehind;
					XceedGridHelper.ColorDecimalCell(row.Cells["MV +/- (3yrs)"]);
				}
				row.Visible = true;
				// EndEdit commits the row that AddNew created.
				row.EndEdit();
			}
			// After a refresh no row is left current or selected; EditMode selects a row again
			// itself.
			if (grid.CurrentRow != null)
			{
				grid.CurrentRow.IsSelected = false;
				grid.CurrentRow = null;
			}
		}

		/// <summary>
		/// This only acts when the size is beyond MaximumSize. For example, with previousHeight 274
		/// and a new Height of 300, the grid gains 26 pixels; if that made it taller than the
		/// control, its height is set to Height - 5. Width is not capped this way.
		/// </summary>
		private void MarketValuationView_SizeChanged(object sender, System.EventArgs e)
		{
			if (Height > MaximumSize.Height)
			{
				// The difference is measured from the last recorded height, so shrinking gives a
				// negative value and the grid shrinks too.
				int heightdiff = Height - previousHeight;
				grid.Height += heightdiff;
				if (grid.Height > Height)
					grid.Height = Height - 5;
				previousHeight = Height;
			}
			if (Width > MaximumSize.Width)
			{
				int widthdiff = Width - previousWidth;
				grid.Width += widthdiff;
				previousWidth = Width;
			}
		}

		private void EditMode()
		{
			var row = grid.CurrentRow;
			// The type check skips rows that are not data rows, such as header rows.
			if (row != null && row is DataRow)
			{
				DataRow dataRow = (DataRow)row;
				// The row index is saved before RefreshView rebuilds every row, so the selection
				// can be restored by position.
				int index = grid.DataRows.IndexOf(dataRow);
				int columnIndex = dataRow.Cells.IndexOf(grid.CurrentCell);
				string symbol = (string)dataRow.Cells["Symbol"].Value;
				// Type and Position are read back from the cell text, so this parse only works on
				// rows whose else-branch in RefreshView filled them with the enum's ToString(). A
				// greyed row leaves these cells null, so it is skipped here.
				if (dataRow.Cells["Type"].Value == null || dataRow.Cells["Position"].Value == null)
					return;
				TRANSACTION_TYPE type = (TRANSACTION_TYPE)Enum.Parse(typeof(TRANSACTION_TYPE), (string)dataRow.Cells["Type"].Value);
				TRANSACTION_POSITION position = (TRANSACTION_POSITION)Enum.Parse(typeof(TRANSACTION_POSITION), (string)dataRow.Cells["Position"].Value);
				int transactionId = Transaction.GetTransactionId(portfolioId, symbol, type, position);

				// ShowDialog blocks until the dialog closes, so the refresh below shows any
				// changes made in it.
				var transactionForm = new TransactionActivityDialog(transactionId, symbol, type, position, AsOfDateTime, _dataSource);
				transactionForm.ShowDialog();
				// Reload
				RefreshView();
				// Reselect row
				int rowCount = grid.DataRows.Count;
				// If the list got shorter, the last row is selected instead. For example, a saved
				// index of 5 with 4 rows selects index 3. With no rows, nothing is selected.
				if (index < rowCount)
				{
					grid.DataRows[index].IsSelected = true;
					grid.CurrentRow = grid.DataRows[index];
				} else if (rowCount > 0)
				{
					grid.DataRows[rowCount - 1].IsSelected = true;
					grid.CurrentRow = grid.DataRows[rowCount - 1];
				}
			}
		}

		private void row_doubleClick(object sender, System.EventArgs e)
		{
			// Every data cell in the row template has this handler attached to its DoubleClick
			// event.
			EditMode();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
			this.grid = new Xceed.Grid.GridControl();
			this.colSymbol = new Xceed.Grid.Column();
			this.colType = new Xceed.Grid.Column();
			this.colPosition = new Xceed.Grid.Column();
			this.colLastPrice = new Xceed.Grid.Column();
			this.colMarketValue = new Xceed.Grid.Column();
			this.colMVOneDay = new Xceed.Grid.Column();
			this.colMVOneWeek = new Xceed.Grid.Column();
			this.colMVFourWeeks = new Xceed.Grid.Column();
			this.colThreeMonths = new Xceed.Grid.Column();
			this.colOneYear = new Xceed.Grid.Column();
			this.colMVThreeYears = new Xceed.Grid.Column();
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
			this.celldataRowTemplate1column19 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column110 = new Xceed.Grid.DataCell();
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
			this.cellcolumnManagerRow1column19 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column110 = new Xceed.Grid.ColumnManagerCell();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AllowCellNavigation = false;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.grid.Columns.Add(this.colSymbol);
			this.grid.Columns.Add(this.colType);
			this.grid.Columns.Add(this.colPosition);
			this.grid.Columns.Add(this.colLastPrice);
			this.grid.Columns.Add(this.colMarketValue);
			this.grid.Columns.Add(this.colMVOneDay);
			this.grid.Columns.Add(this.colMVOneWeek);
			this.grid.Columns.Add(this.colMVFourWeeks);
			this.grid.Columns.Add(this.colThreeMonths);
			this.grid.Columns.Add(this.colOneYear);
			this.grid.Columns.Add(this.colMVThreeYears);
			this.grid.DataRowTemplate = this.dataRowTemplate1;
			this.grid.FixedHeaderRows.Add(this.columnManager);
			this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			this.grid.Location = new System.Drawing.Point(3, 3);
			this.grid.Name = "grid";
			this.grid.RowSelectorPane.Visible = false;
			this.grid.Size = new System.Drawing.Size(637, 268);
			this.grid.TabIndex = 0;
			// 
			// colSymbol
			// 
			this.colSymbol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colSymbol.SortDirection = Xceed.Grid.SortDirection.None;
			this.colSymbol.VisibleIndex = 0;
			this.colSymbol.Width = 53;
			this.colSymbol.Initialize("Symbol", typeof(string));
			// 
			// colType
			// 
			this.colType.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colType.SortDirection = Xceed.Grid.SortDirection.None;
			this.colType.VisibleIndex = 1;
			this.colType.Width = 56;
			this.colType.Initialize("Type", typeof(string));
			// 
			// colPosition
			// 
			this.colPosition.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colPosition.SortDirection = Xceed.Grid.SortDirection.None;
			this.colPosition.VisibleIndex = 2;
			this.colPosition.Width = 55;
			this.colPosition.Initialize("Position", typeof(string));
			// 
			// colLastPrice
			// 
			this.colLastPrice.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colLastPrice.SortDirection = Xceed.Grid.SortDirection.None;
			this.colLastPrice.Title = "Last";
			this.colLastPrice.VisibleIndex = 3;
			this.colLastPrice.Width = 64;
			this.colLastPrice.Initialize("Last Price", typeof(decimal));
			// 
			// colMarketValue
			// 
			this.colMarketValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colMarketValue.SortDirection = Xceed.Grid.SortDirection.None;
			this.colMarketValue.VisibleIndex = 4;
			this.colMarketValue.Width = 77;
			this.colMarketValue.Initialize("Market Value", typeof(decimal));
			// 
			// colMVOneDay
			// 
			this.colMVOneDay.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colMVOneDay.SortDirection = Xceed.Grid.SortDirection.None;
			this.colMVOneDay.VisibleIndex = 5;
			this.colMVOneDay.Width = 74;
			this.colMVOneDay.Initialize("MV +/- (1d)", typeof(decimal));
			// 
			// colMVOneWeek
			// 
			this.colMVOneWeek.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colMVOneWeek.SortDirection = Xceed.Grid.SortDirection.None;
			this.colMVOneWeek.VisibleIndex = 6;
			this.colMVOneWeek.Width = 78;
			this.colMVOneWeek.Initialize("MV +/- (1wk)", typeof(decimal));
			// 
			// colMVFourWeeks
			// 
			this.colMVFourWeeks.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colMVFourWeeks.SortDirection = Xceed.Grid.SortDirection.None;
			this.colMVFourWeeks.VisibleIndex = 7;
			this.colMVFourWeeks.Width = 79;
			this.colMVFourWeeks.Initialize("MV +/- (4wks)", typeof(decimal));
			// 
			// colThreeMonths
			// 
			this.colThreeMonths.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colThreeMonths.SortDirection = Xceed.Grid.SortDirection.None;
			this.colThreeMonths.VisibleIndex = 8;
			this.colThreeMonths.Width = 85;
			this.colThreeMonths.Initialize("MV +/- (3mths)", typeof(decimal));
			// 
			// colOneYear
			// 
			this.colOneYear.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colOneYear.SortDirection = Xceed.Grid.SortDirection.None;
			this.colOneYear.VisibleIndex = 9;
			this.colOneYear.Width = 76;
			this.colOneYear.Initialize("MV +/- (1yr)", typeof(decimal));
			// 
			// colMVThreeYears
			// 
			this.colMVThreeYears.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colMVThreeYears.SortDirection = Xceed.Grid.SortDirection.None;
			this.colMVThreeYears.VisibleIndex = 10;
			this.colMVThreeYears.Width = 78;
			this.colMVThreeYears.Initialize("MV +/- (3yrs)", typeof(decimal));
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
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column19);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column110);
			// 
			// celldataRowTemplate1column1
			// 
			this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column1.NullText = "-";
			this.celldataRowTemplate1column1.ReadOnly = true;
			this.celldataRowTemplate1column1.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column1.Initialize("Symbol");
			// 
			// celldataRowTemplate1column11
			// 
			this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column11.NullText = "-";
			this.celldataRowTemplate1column11.ReadOnly = true;
			this.celldataRowTemplate1column11.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column11.Initialize("Type");
			// 
			// celldataRowTemplate1column12
			// 
			this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column12.NullText = "-";
			this.celldataRowTemplate1column12.ReadOnly = true;
			this.celldataRowTemplate1column12.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column12.Initialize("Position");
			// 
			// celldataRowTemplate1column13
			// 
			this.celldataRowTemplate1column13.FormatSpecifier = "N3";
			this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column13.NullText = "-";
			this.celldataRowTemplate1column13.ReadOnly = true;
			this.celldataRowTemplate1column13.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column13.Initialize("Last Price");
			// 
			// celldataRowTemplate1column14
			// 
			this.celldataRowTemplate1column14.FormatSpecifier = "N2";
			this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column14.NullText = "-";
			this.celldataRowTemplate1column14.ReadOnly = true;
			this.celldataRowTemplate1column14.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column14.Initialize("Market Value");
			// 
			// celldataRowTemplate1column15
			// 
			this.celldataRowTemplate1column15.FormatSpecifier = "N2";
			this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column15.NullText = "-";
			this.celldataRowTemplate1column15.ReadOnly = true;
			this.celldataRowTemplate1column15.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column15.Initialize("MV +/- (1d)");
			// 
			// celldataRowTemplate1column16
			// 
			this.celldataRowTemplate1column16.FormatSpecifier = "N2";
			this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column16.NullText = "-";
			this.celldataRowTemplate1column16.ReadOnly = true;
			this.celldataRowTemplate1column16.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column16.Initialize("MV +/- (1wk)");
			// 
			// celldataRowTemplate1column17
			// 
			this.celldataRowTemplate1column17.FormatSpecifier = "N2";
			this.celldataRowTemplate1column17.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column17.NullText = "-";
			this.celldataRowTemplate1column17.ReadOnly = true;
			this.celldataRowTemplate1column17.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column17.Initialize("MV +/- (4wks)");
			// 
			// celldataRowTemplate1column18
			// 
			this.celldataRowTemplate1column18.FormatSpecifier = "N2";
			this.celldataRowTemplate1column18.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column18.NullText = "-";
			this.celldataRowTemplate1column18.ReadOnly = true;
			this.celldataRowTemplate1column18.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column18.Initialize("MV +/- (3mths)");
			// 
			// celldataRowTemplate1column19
			// 
			this.celldataRowTemplate1column19.FormatSpecifier = "N2";
			this.celldataRowTemplate1column19.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column19.NullText = "-";
			this.celldataRowTemplate1column19.ReadOnly = true;
			this.celldataRowTemplate1column19.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column19.Initialize("MV +/- (1yr)");
			// 
			// celldataRowTemplate1column110
			// 
			this.celldataRowTemplate1column110.FormatSpecifier = "N2";
			this.celldataRowTemplate1column110.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column110.NullText = "-";
			this.celldataRowTemplate1column110.ReadOnly = true;
			this.celldataRowTemplate1column110.DoubleClick += new System.EventHandler(row_doubleClick);
			this.celldataRowTemplate1column110.Initialize("MV +/- (3yrs)");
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
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column19);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column110);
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
			this.cellcolumnManagerRow1column13.Initialize("Last Price");
			// 
			// cellcolumnManagerRow1column14
			// 
			this.cellcolumnManagerRow1column14.Initialize("Market Value");
			// 
			// cellcolumnManagerRow1column15
			// 
			this.cellcolumnManagerRow1column15.Initialize("MV +/- (1d)");
			// 
			// cellcolumnManagerRow1column16
			// 
			this.cellcolumnManagerRow1column16.Initialize("MV +/- (1wk)");
			// 
			// cellcolumnManagerRow1column17
			// 
			this.cellcolumnManagerRow1column17.Initialize("MV +/- (4wks)");
			// 
			// cellcolumnManagerRow1column18
			// 
			this.cellcolumnManagerRow1column18.Initialize("MV +/- (3mths)");
			// 
			// cellcolumnManagerRow1column19
			// 
			this.cellcolumnManagerRow1column19.Initialize("MV +/- (1yr)");
			// 
			// cellcolumnManagerRow1column110
			// 
			this.cellcolumnManagerRow1column110.Initialize("MV +/- (3yrs)");
			// 
			// MarketValuationView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = "MarketValuationView";
			this.Size = new System.Drawing.Size(643, 274);
			this.SizeChanged += new System.EventHandler(this.MarketValuationView_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
