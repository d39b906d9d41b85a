using System.ComponentModel;
using Xceed.Grid;
namespace PortfolioManager.Core.View
{
	public class FundamentalView : BaseView {
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.grid = new Xceed.Grid.GridControl();
            this.colSymbol = new Xceed.Grid.Column();
            this.colLastPrice = new Xceed.Grid.Column();
            this.colEarningsPShare = new Xceed.Grid.Column();
            this.colDivYieldPercent = new Xceed.Grid.Column();
            this.colDividendPShare = new Xceed.Grid.Column();
            this.colDivPayDate = new Xceed.Grid.Column();
            this.colExDate = new Xceed.Grid.Column();
            this.colMarketCap = new Xceed.Grid.Column();
            this.colPERatio = new Xceed.Grid.Column();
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
            this.grid.Columns.Add(this.colLastPrice);
            this.grid.Columns.Add(this.colEarningsPShare);
            this.grid.Columns.Add(this.colDivYieldPercent);
            this.grid.Columns.Add(this.colDividendPShare);
            this.grid.Columns.Add(this.colDivPayDate);
            this.grid.Columns.Add(this.colExDate);
            this.grid.Columns.Add(this.colMarketCap);
            this.grid.Columns.Add(this.colPERatio);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.grid.Location = new System.Drawing.Point(3, 3);
            this.grid.Name = "grid";
            this.grid.RowSelectorPane.Visible = false;
            this.grid.Size = new System.Drawing.Size(698, 267);
            this.grid.TabIndex = 0;
            // 
            // colSymbol
            // 
            this.colSymbol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colSymbol.SortDirection = Xceed.Grid.SortDirection.None;
            this.colSymbol.VisibleIndex = 0;
            this.colSymbol.Width = 47;
            this.colSymbol.Initialize("Symbol", typeof(string));
            // 
            // colLastPrice
            // 
            this.colLastPrice.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colLastPrice.SortDirection = Xceed.Grid.SortDirection.None;
            this.colLastPrice.Title = "Last";
            this.colLastPrice.VisibleIndex = 1;
            this.colLastPrice.Width = 50;
            this.colLastPrice.Initialize("Last Price", typeof(decimal));
            // 
            // colEarningsPShare
            // 
            this.colEarningsPShare.FormatSpecifier = "N3";
            this.colEarningsPShare.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colEarningsPShare.SortDirection = Xceed.Grid.SortDirection.None;
            this.colEarningsPShare.VisibleIndex = 2;
            this.colEarningsPShare.Width = 84;
            this.colEarningsPShare.Initialize("Earnings/Share", typeof(decimal));
            // 
            // colDivYieldPercent
            // 
            this.colDivYieldPercent.FormatSpecifier = "N4";
            this.colDivYieldPercent.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colDivYieldPercent.SortDirection = Xceed.Grid.SortDirection.None;
            this.colDivYieldPercent.Title = "Div. Yield";
            this.colDivYieldPercent.VisibleIndex = 4;
            this.colDivYieldPercent.Width = 92;
            this.colDivYieldPercent.Initialize("Dividend Yield %", typeof(decimal));
            // 
            // colDividendPShare
            // 
            this.colDividendPShare.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colDividendPShare.SortDirection = Xceed.Grid.SortDirection.None;
            this.colDividendPShare.Title = "Div. /Share";
            this.colDividendPShare.VisibleIndex = 5;
            this.colDividendPShare.Width = 86;
            this.colDividendPShare.Initialize("Dividend/Share", typeof(decimal));
            // 
            // colDivPayDate
            // 
            this.colDivPayDate.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colDivPayDate.SortDirection = Xceed.Grid.SortDirection.None;
            this.colDivPayDate.Title = "Div. Pay Date";
            this.colDivPayDate.VisibleIndex = 6;
            this.colDivPayDate.Width = 93;
            this.colDivPayDate.Initialize("Dividend Payable Date", typeof(System.DateTime));
            // 
            // colExDate
            // 
            this.colExDate.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colExDate.SortDirection = Xceed.Grid.SortDirection.None;
            this.colExDate.VisibleIndex = 7;
            this.colExDate.Width = 61;
            this.colExDate.Initialize("Ex Date", typeof(System.DateTime));
            // 
            // colMarketCap
            // 
            this.colMarketCap.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colMarketCap.SortDirection = Xceed.Grid.SortDirection.None;
            this.colMarketCap.VisibleIndex = 8;
            this.colMarketCap.Width = 112;
            this.colMarketCap.Initialize("Market Cap", typeof(decimal));
            // 
            // colPERatio
            // 
            this.colPERatio.FormatSpecifier = "N2";
            this.colPERatio.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colPERatio.SortDirection = Xceed.Grid.SortDirection.None;
            this.colPERatio.VisibleIndex = 3;
            this.colPERatio.Width = 58;
            this.colPERatio.Initialize("PE Ratio", typeof(decimal));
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
            this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column1.NullText = "-";
            this.celldataRowTemplate1column1.ReadOnly = true;
            this.celldataRowTemplate1column1.Initialize("Symbol");
            this.celldataRowTemplate1column11.FormatSpecifier = "N3";
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.ReadOnly = true;
            this.celldataRowTemplate1column11.Initialize("Last Price");
            this.celldataRowTemplate1column12.FormatSpecifier = "N2";
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.ReadOnly = true;
            this.celldataRowTemplate1column12.Initialize("Earnings/Share");
            this.celldataRowTemplate1column13.FormatSpecifier = "N2";
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.ReadOnly = true;
            this.celldataRowTemplate1column13.Initialize("Dividend Yield %");
            this.celldataRowTemplate1column14.FormatSpecifier = "N2";
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.ReadOnly = true;
            this.celldataRowTemplate1column14.Initialize("Dividend/Share");
            this.celldataRowTemplate1column15.FormatSpecifier = "d";
            this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column15.NullText = "-";
            this.celldataRowTemplate1column15.ReadOnly = true;
            this.celldataRowTemplate1column15.Initialize("Dividend Payable Date");
            this.celldataRowTemplate1column16.FormatSpecifier = "d";
            this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column16.NullText = "-";
            this.celldataRowTemplate1column16.ReadOnly = true;
            this.celldataRowTemplate1column16.Initialize("Ex Date");
            this.celldataRowTemplate1column17.FormatSpecifier = "N0";
            this.celldataRowTemplate1column17.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column17.NullText = "-";
            this.celldataRowTemplate1column17.ReadOnly = true;
            this.celldataRowTemplate1column17.Initialize("Market Cap");
            this.celldataRowTemplate1column18.AccessibleName = "colPERatio";
            this.celldataRowTemplate1column18.FormatSpecifier = "N2";
            this.celldataRowTemplate1column18.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column18.NullText = "-";
            this.celldataRowTemplate1column18.ReadOnly = true;
            this.celldataRowTemplate1column18.Initialize("PE Ratio");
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
            this.cellcolumnManagerRow1column1.Initialize("Symbol");
            this.cellcolumnManagerRow1column11.Initialize("Last Price");
            this.cellcolumnManagerRow1column12.Initialize("Earnings/Share");
            this.cellcolumnManagerRow1column13.Initialize("Dividend Yield %");
            this.cellcolumnManagerRow1column14.Initialize("Dividend/Share");
            this.cellcolumnManagerRow1column15.Initialize("Dividend Payable Date");
            this.cellcolumnManagerRow1column16.Initialize("Ex Date");
            this.cellcolumnManagerRow1column17.Initialize("Market Cap");
            this.cellcolumnManagerRow1column18.Initialize("PE Ratio");
            // 
            // FundamentalView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "FundamentalView";
            this.Size = new System.Drawing.Size(704, 273);
            this.SizeChanged += new System.EventHandler(this.FundamentalView_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion
		
		#region members
		private IContainer components;

		private Xceed.Grid.GridControl grid;
		private Xceed.Grid.DataRow dataRowTemplate1;
		private Xceed.Grid.ColumnManagerRow columnManager;

		private Xceed.Grid.Column colSymbol;
		private Xceed.Grid.DataCell celldataRowTemplate1column1;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;

		private Xceed.Grid.Column colLastPrice;
		private Xceed.Grid.DataCell celldataRowTemplate1column11;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;

		private Xceed.Grid.Column colEarningsPShare;
		private Xceed.Grid.DataCell celldataRowTemplate1column12;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;

		private Xceed.Grid.Column colDivYieldPercent;
		private Xceed.Grid.DataCell celldataRowTemplate1column13;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column13;

		private Xceed.Grid.Column colDividendPShare;
		private Xceed.Grid.DataCell celldataRowTemplate1column14;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column14;

		private Xceed.Grid.Column colDivPayDate;
		private Xceed.Grid.DataCell celldataRowTemplate1column15;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column15;

		private Xceed.Grid.Column colExDate;
		private Xceed.Grid.DataCell celldataRowTemplate1column16;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column16;

		private Xceed.Grid.Column colMarketCap;
		private Xceed.Grid.DataCell celldataRowTemplate1column17;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column17;

		private Xceed.Grid.Column colPERatio;
		private Xceed.Grid.DataCell celldataRowTemplate1column18;
		private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column18;
		#endregion
		
		#region Protected Properties
		protected override GridControl Grid
		{
			get
			{ return this.grid; }
		}
		protected override Xceed.Grid.Collections.CellList ColumnManagerCells
		{
			get
			{ return columnManager.Cells; }
		}
		#endregion
		
		public FundamentalView(int portfolioId)
			: base (portfolioId)
		{
			InitializeComponent();
			
			BaseViewInitBlock();
		}
		
		#region Public Methods
		public override void RefreshView()
		{
			grid.DataRows.Clear();

			foreach (Model.Fundamental fundamental in Model.Fundamental.GetFundamentals(this.portfolioId, this.AsOfDateTime))
			{
				var newRow = grid.DataRows.AddNew();
				
				newRow.Cells["Symbol"].Value = fundamental.Symbol;
				
				if (fundamental.IsDelisted)
				{
					newRow.BackColor = System.Drawing.Color.LightGray;
				}
				else
				{
					newRow.Cells["Last Price"].Value = fundamental.LastPrice;
					newRow.Cells["Earnings/Share"].Value = fundamental.EarningPerShare;
					newRow.Cells["Dividend Yield %"].Value = fundamental.DivYieldPercent;
					newRow.Cells["Ex Date"].Value = fundamental.ExDate;
					newRow.Cells["Market Cap"].Value = fundamental.MarketCap;
					newRow.Cells["Dividend/Share"].Value = fundamental.DivPerShare;
					newRow.Cells["Dividend Payable Date"].Value = fundamental.DivPayDate;
					newRow.Cells["PE Ratio"].Value = fundamental.PERatio;
				}

				newRow.Visible = true;
				newRow.EndEdit();
			}

			if (grid.CurrentRow != null)
			{
				grid.CurrentRow.IsSelected = false;
				grid.CurrentRow = null;
			}
		}
		#endregion
		
		#region Private Methods
		private void FundamentalView_SizeChanged(object sender, System.EventArgs e)
		{
			if (this.Height > this.MaximumSize.Height)
			{
				int hDiff = this.Height - previousHeight;
				grid.Height += hDiff;
				
				if (grid.Height > this.Height)
				{
					grid.Height = this.Height - 5;
				}
				
				previousHeight = this.Height;
			}
			
			if (this.Width > this.MaximumSize.Width)
			{
				int wDiff = this.Width - previousWidth;
				grid.Width += wDiff;
				
				previousWidth = this.Width;
			}
		}
		#endregion
		
		#region Clean Up
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		#endregion
	}
}
