/*
 * Shows one grid row per portfolio security with that day's quote figures as of a chosen date.
 * RefreshView clears the grid and loads the portfolio's symbols. It asks BullStoreHelper for
 * quotes for all of them in one comma-joined call, then fills each row from Quote.GetQuote.
 * InitializeComponent builds the grid, and the Grid and ColumnManagerCells overrides hand it to
 * BaseView. A SizeChanged handler grows the grid with the control.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using PortfolioManager.Core.Model;

namespace PortfolioManager.Core.View
{
	public class QuoteView : BaseView
	{
		private IContainer components;

		private GridControl grid;

		private DataRow dataRowTemplate1;

		private ColumnManagerRow columnManager;

		private Column colDate;

		private DataCell celldataRowTemplate1column1;

		private ColumnManagerCell cellcolumnManagerRow1column1;

		private Column colSymbol;

		private DataCell celldataRowTemplate1column11;

		private ColumnManagerCell cellcolumnManagerRow1column11;

		private Column colClose;

		private DataCell celldataRowTemplate1column12;

		private ColumnManagerCell cellcolumnManagerRow1column12;

		private Column colChange;

		private DataCell celldataRowTemplate1column2;

		private ColumnManagerCell cellcolumnManagerRow1column2;

		private Column colChangeP;

		private DataCell celldataRowTemplate1column21;

		private ColumnManagerCell cellcolumnManagerRow1column21;

		private Column colVolume;

		private DataCell celldataRowTemplate1column22;

		private ColumnManagerCell cellcolumnManagerRow1column22;

		private Column colHigh;

		private DataCell celldataRowTemplate1column23;

		private ColumnManagerCell cellcolumnManagerRow1column23;

		private Column colLow;

		private DataCell celldataRowTemplate1column24;

		private ColumnManagerCell cellcolumnManagerRow1column24;

		private Column colValue;

		private DataCell celldataRowTemplate1column25;

		private ColumnManagerCell cellcolumnManagerRow1column25;

		private Column colTrades;

		private DataCell celldataRowTemplate1column26;

		private ColumnManagerCell cellcolumnManagerRow1column26;

		private Column colOpen;

		private DataCell celldataRowTemplate1column27;

		private ColumnManagerCell cellcolumnManagerRow1column27;

		protected override GridControl Grid
		{
			get
			{
				return this.grid;
			}
		}

		protected override CellList ColumnManagerCells
		{
			get
			{
				return this.columnManager.Cells;
			}
		}


		/// <summary>
		/// InitializeComponent runs first so grid and columnManager exist before BaseViewInitBlock
		/// runs, since the overrides above return those fields.
		/// </summary>
		public QuoteView(Int32 portfolioId) :base(portfolioId)
		{
			this.InitializeComponent();
			this.BaseViewInitBlock();
		}

		/// <summary>
		/// Joins symbols with commas and no trailing comma: AAA then BBB gives "AAA,BBB". An empty
		/// collection gives "", and duplicates are kept.
		/// </summary>
		private string getAllSymbols(Collection<PortfolioSecurity> transactions)
		{
			string allSymbols = "";
			foreach (var txn in transactions)
			{
				if (allSymbols.Length > 0)
				{
					allSymbols += ",";
				}
				allSymbols += txn.Symbol;
			}
			return allSymbols;
		}

		public override void RefreshView()
		{
			this.grid.DataRows.Clear();

			Collection<PortfolioSecurity> transactions = Transaction.GetPortfolioSymbolList(this.portfolioId, this.asOfDateTime);
			// The date is formatted as yyyyMMdd, so 5 March 2020 becomes "20200305". The same
			// string is the date key used with quoteDataDict below.
			BullStoreHelper.getQuotesFromApi(getAllSymbols(transactions), this.asOfDateTime.ToString("yyyyMMdd"));
			foreach (PortfolioSecurity item in transactions)
			{
				Xceed.Grid.DataRow row = this.grid.DataRows.AddNew();
				row.Cells["Symbol"].Value = item.Symbol;
				// A listed security always gets a quote lookup. A delisted one gets a lookup only
				// if quoteDataDict has data for its symbol and date; otherwise its row is grayed
				// and shows only the symbol.
				if (!(item.IsDelisted) || BullStoreHelper.getDataFromDict(BullStoreHelper.quoteDataDict, item.Symbol, this.asOfDateTime.ToString("yyyyMMdd")) != null)
				{

					Quote quote = Quote.GetQuote(item.Symbol, this.AsOfDateTime.Date);

					// A null quote leaves every cell but Symbol showing the "-" NullText, without
					// graying the row.
					if (quote != null)
					{
						row.Cells["Date"].Value = quote.Date;
						row.Cells["Open"].Value = quote.Open;
						row.Cells["High"].Value = quote.High;
						row.Cells["Low"].Value = quote.Low;
						row.Cells["Close"].Value = quote.Close;
						row.Cells["Volume"].Value = quote.Volume;
						row.Cells["Value"].Value = quote.Value;
						row.Cells["Trades"].Value = quote.Trades;
						row.Cells["Change +/-"].Value = quote.Movement;
						XceedGridHelper.ColorDecimalCell(row.Cells["Change +/-"]);
						row.Cells["Change %"].Value = quote.MovementPercent;
						XceedGridHelper.ColorDecimalCell(row.Cells["Change %"]);
					}
				}
				else
				{
					row.BackColor = Color.LightGray;
				}
				row.Visible = true;
				row.EndEdit();
			}

			// Clears any current row so no row is left selected after a refresh.
			if (this.grid.CurrentRow != null)
			{
				this.grid.CurrentRow.IsSelected = false;
				this.grid.CurrentRow = null;
			}
		}

		/// <summary>
		/// Only past MaximumSize, the grid grows by the change since the last stored size. With
		/// previousHeight 300, Height 350 and grid 280, the grid becomes 330. Height is capped at
		/// Height minus 5, but width is not capped.
		/// </summary>
		private void QuoteView_SizeChanged(object sender, EventArgs e)
		{
			if (this.Height > this.MaximumSize.Height)
			{
				// set fix portfoliography grid height
				int diffH = this.Height - this.previousHeight;
				this.grid.Height = this.grid.Height + diffH;
				if (this.grid.Height > this.Height)
					this.grid.Height = this.Height - 5;
				this.previousHeight = this.Height;
			}

			if (this.Width > this.MaximumSize.Width)
			{
				// set fix portfoliography grid width
				int diffW = this.Width - this.previousWidth;
				this.grid.Width = this.grid.Width + diffW;
				this.previousWidth = this.Width;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The names given to Initialize are the keys RefreshView uses in row.Cells, so they must
		/// match. VisibleIndex sets the display order Date, Symbol, Close, +/-, %, Open, High, Low,
		/// Volume, Value, Trades, which differs from the order the columns are added.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new Xceed.Grid.GridControl();
			this.colDate = new Xceed.Grid.Column();
			this.colSymbol = new Xceed.Grid.Column();
			this.colClose = new Xceed.Grid.Column();
			this.colChange = new Xceed.Grid.Column();
			this.colChangeP = new Xceed.Grid.Column();
			this.colVolume = new Xceed.Grid.Column();
			this.colHigh = new Xceed.Grid.Column();
			this.colLow = new Xceed.Grid.Column();
			this.colValue = new Xceed.Grid.Column();
			this.colTrades = new Xceed.Grid.Column();
			this.colOpen = new Xceed.Grid.Column();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column2 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column21 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column22 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column23 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column24 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column25 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column26 = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1column27 = new Xceed.Grid.DataCell();
			this.columnManager = new Xceed.Grid.ColumnManagerRow();
			this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column2 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column21 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column22 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column23 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column24 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column25 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column26 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column27 = new Xceed.Grid.ColumnManagerCell();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
			this.SuspendLayout();

			// grid
			this.grid.AllowCellNavigation = false;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.grid.Columns.Add(this.colDate);
			this.grid.Columns.Add(this.colSymbol);
			this.grid.Columns.Add(this.colClose);
			this.grid.Columns.Add(this.colChange);
			this.grid.Columns.Add(this.colChangeP);
			this.grid.Columns.Add(this.colVolume);
			this.grid.Columns.Add(this.colHigh);
			this.grid.Columns.Add(this.colLow);
			this.grid.Columns.Add(this.colValue);
			this.grid.Columns.Add(this.colTrades);
			this.grid.Columns.Add(this.colOpen);
			this.grid.DataRowTemplate = this.dataRowTemplate1;
			this.grid.FixedHeaderRows.Add(this.columnManager);
			this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			this.grid.Location = new System.Drawing.Point(3, 3);
			this.grid.Name = "grid";
			this.grid.RowSelectorPane.Visible = false;
			this.grid.Size = new System.Drawing.Size(670, 280);
			this.grid.TabIndex = 0;

			// colDate
			this.colDate.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colDate.SortDirection = Xceed.Grid.SortDirection.None;
			this.colDate.VisibleIndex = 0;
			this.colDate.Width = 56;
			this.colDate.Initialize("Date", typeof(System.DateTime));

			// colSymbol
			this.colSymbol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colSymbol.SortDirection = Xceed.Grid.SortDirection.None;
			this.colSymbol.VisibleIndex = 1;
			this.colSymbol.Width = 60;
			this.colSymbol.Initialize("Symbol", typeof(string));

			// colClose
			this.colClose.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colClose.SortDirection = Xceed.Grid.SortDirection.None;
			this.colClose.VisibleIndex = 2;
			this.colClose.Width = 49;
			this.colClose.Initialize("Close", typeof(decimal));

			// colChange
			this.colChange.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colChange.SortDirection = Xceed.Grid.SortDirection.None;
			this.colChange.Title = "+/-";
			this.colChange.VisibleIndex = 3;
			this.colChange.Width = 71;
			this.colChange.Initialize("Change +/-", typeof(decimal));

			// colChangeP
			this.colChangeP.FormatSpecifier = "N3";
			this.colChangeP.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colChangeP.SortDirection = Xceed.Grid.SortDirection.None;
			this.colChangeP.Title = "%";
			this.colChangeP.VisibleIndex = 4;
			this.colChangeP.Width = 65;
			this.colChangeP.Initialize("Change %", typeof(decimal));

			// colVolume
			this.colVolume.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colVolume.SortDirection = Xceed.Grid.SortDirection.None;
			this.colVolume.VisibleIndex = 8;
			this.colVolume.Width = 66;
			this.colVolume.Initialize("Volume", typeof(decimal));

			// colHigh
			this.colHigh.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colHigh.SortDirection = Xceed.Grid.SortDirection.None;
			this.colHigh.VisibleIndex = 6;
			this.colHigh.Width = 42;
			this.colHigh.Initialize("High", typeof(decimal));

			// colLow
			this.colLow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colLow.SortDirection = Xceed.Grid.SortDirection.None;
			this.colLow.VisibleIndex = 7;
			this.colLow.Width = 38;
			this.colLow.Initialize("Low", typeof(decimal));

			// colValue
			this.colValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colValue.SortDirection = Xceed.Grid.SortDirection.None;
			this.colValue.VisibleIndex = 9;
			this.colValue.Width = 65;
			this.colValue.Initialize("Value", typeof(decimal));

			// colTrades
			this.colTrades.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colTrades.SortDirection = Xceed.Grid.SortDirection.None;
			this.colTrades.VisibleIndex = 10;
			this.colTrades.Width = 62;
			this.colTrades.Initialize("Trades", typeof(decimal));

			// colOpen
			this.colOpen.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.colOpen.SortDirection = Xceed.Grid.SortDirection.None;
			this.colOpen.VisibleIndex = 5;
			this.colOpen.Width = 50;
			this.colOpen.Initialize("Open", typeof(decimal));

			// dataRowTemplate1
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column1);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column11);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column12);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column2);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column21);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column22);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column23);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column24);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column25);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column26);
			this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column27);

			// celldataRowTemplate1column1
			this.celldataRowTemplate1column1.FormatSpecifier = "d";
			this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column1.NullText = "-";
			this.celldataRowTemplate1column1.ReadOnly = true;
			this.celldataRowTemplate1column1.Initialize("Date");

			// celldataRowTemplate1column11
			this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column11.NullText = "-";
			this.celldataRowTemplate1column11.ReadOnly = true;
			this.celldataRowTemplate1column11.Initialize("Symbol");

			// celldataRowTemplate1column12
			this.celldataRowTemplate1column12.AccessibleName = "colClose";
			this.celldataRowTemplate1column12.FormatSpecifier = "N3";
			this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column12.NullText = "-";
			this.celldataRowTemplate1column12.ReadOnly = true;
			this.celldataRowTemplate1column12.Initialize("Close");

			// celldataRowTemplate1column2
			this.celldataRowTemplate1column2.FormatSpecifier = "N2";
			this.celldataRowTemplate1column2.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column2.NullText = "-";
			this.celldataRowTemplate1column2.ReadOnly = true;
			this.celldataRowTemplate1column2.Initialize("Change +/-");

			// celldataRowTemplate1column21
			this.celldataRowTemplate1column21.FormatSpecifier = "N2";
			this.celldataRowTemplate1column21.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column21.NullText = "-";
			this.celldataRowTemplate1column21.ReadOnly = true;
			this.celldataRowTemplate1column21.Initialize("Change %");

			// celldataRowTemplate1column22
			this.celldataRowTemplate1column22.FormatSpecifier = "N0";
			this.celldataRowTemplate1column22.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column22.NullText = "-";
			this.celldataRowTemplate1column22.ReadOnly = true;
			this.celldataRowTemplate1column22.Initialize("Volume");

			// celldataRowTemplate1column23
			this.celldataRowTemplate1column23.FormatSpecifier = "N3";
			this.celldataRowTemplate1column23.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column23.NullText = "-";
			this.celldataRowTemplate1column23.ReadOnly = true;
			this.celldataRowTemplate1column23.Initialize("High");

			// celldataRowTemplate1column24
			this.celldataRowTemplate1column24.FormatSpecifier = "N3";
			this.celldataRowTemplate1column24.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column24.NullText = "-";
			this.celldataRowTemplate1column24.ReadOnly = true;
			this.celldataRowTemplate1column24.Initialize("Low");

			// celldataRowTemplate1column25
			this.celldataRowTemplate1column25.FormatSpecifier = "N0";
			this.celldataRowTemplate1column25.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column25.NullText = "-";
			this.celldataRowTemplate1column25.ReadOnly = true;
			this.celldataRowTemplate1column25.Initialize("Value");

			// celldataRowTemplate1column26
			this.celldataRowTemplate1column26.FormatSpecifier = "N0";
			this.celldataRowTemplate1column26.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column26.NullText = "-";
			this.celldataRowTemplate1column26.ReadOnly = true;
			this.celldataRowTemplate1column26.Initialize("Trades");

			// celldataRowTemplate1column27
			this.celldataRowTemplate1column27.FormatSpecifier = "N3";
			this.celldataRowTemplate1column27.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
			this.celldataRowTemplate1column27.NullText = "-";
			this.celldataRowTemplate1column27.ReadOnly = true;
			this.celldataRowTemplate1column27.Initialize("Open");

			// columnManager
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column1);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column11);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column12);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column2);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column21);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column22);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column23);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column24);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column25);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column26);
			this.columnManager.Cells.Add(this.cellcolumnManagerRow1column27);
			this.cellcolumnManagerRow1column1.Initialize("Date");
			this.cellcolumnManagerRow1column11.Initialize("Symbol");
			this.cellcolumnManagerRow1column12.Initialize("Close");
			this.cellcolumnManagerRow1column2.Initialize("Change +/-");
			this.cellcolumnManagerRow1column21.Initialize("Change %");
			this.cellcolumnManagerRow1column22.Initialize("Volume");
			this.cellcolumnManagerRow1column23.Initialize("High");
			this.cellcolumnManagerRow1column24.Initialize("Low");
			this.cellcolumnManagerRow1column25.Initialize("Value");
			this.cellcolumnManagerRow1column26.Initialize("Trades");
			this.cellcolumnManagerRow1column27.Initialize("Open");

			// QuoteView
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = "QuoteView";
			this.Size = new System.Drawing.Size(676, 286);
			this.SizeChanged += new System.EventHandler(this.QuoteView_SizeChanged);

			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
