using Xceed.Grid;

namespace PortfolioManager.Core.View
{
    partial class PortfolioReturnView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override GridControl Grid
        {
            get
            {
                return grid;
            }
        }

        ///////////////////////////////////
        // KEEP IN EACH VIEW
        // ie. tell me what cells to hide for this view?
        ///////////////////////////////////
        protected override Xceed.Grid.Collections.CellList ColumnManagerCells
        {
            get
            {
                return columnManager.Cells;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.colProfit = new Xceed.Grid.Column();
            this.colReturn = new Xceed.Grid.Column();
            this.colTROneDay = new Xceed.Grid.Column();
            this.colTROneWeek = new Xceed.Grid.Column();
            this.TRFourWeeks = new Xceed.Grid.Column();
            this.colTRThreeMonths = new Xceed.Grid.Column();
            this.colTROneYear = new Xceed.Grid.Column();
            this.colTRThreeYears = new Xceed.Grid.Column();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column13 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column14 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column15 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column16 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column2 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column3 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column4 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column5 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column6 = new Xceed.Grid.DataCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column13 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column14 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column15 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column16 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column2 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column3 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column4 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column5 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column6 = new Xceed.Grid.ColumnManagerCell();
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
            this.grid.Columns.Add(this.colProfit);
            this.grid.Columns.Add(this.colReturn);
            this.grid.Columns.Add(this.colTROneDay);
            this.grid.Columns.Add(this.colTROneWeek);
            this.grid.Columns.Add(this.TRFourWeeks);
            this.grid.Columns.Add(this.colTRThreeMonths);
            this.grid.Columns.Add(this.colTROneYear);
            this.grid.Columns.Add(this.colTRThreeYears);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.grid.Location = new System.Drawing.Point(3, 4);
            this.grid.Name = "grid";
            this.grid.RowSelectorPane.Visible = false;
            this.grid.Size = new System.Drawing.Size(764, 297);
            this.grid.TabIndex = 0;
            // 
            // colSymbol
            // 
            this.colSymbol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colSymbol.SortDirection = Xceed.Grid.SortDirection.None;
            this.colSymbol.VisibleIndex = 0;
            this.colSymbol.Width = 65;
            this.colSymbol.Initialize("Symbol", typeof(string));
            // 
            // colType
            // 
            this.colType.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colType.SortDirection = Xceed.Grid.SortDirection.None;
            this.colType.VisibleIndex = 1;
            this.colType.Width = 65;
            this.colType.Initialize("Type", typeof(string));
            // 
            // colPosition
            // 
            this.colPosition.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colPosition.SortDirection = Xceed.Grid.SortDirection.None;
            this.colPosition.VisibleIndex = 2;
            this.colPosition.Width = 62;
            this.colPosition.Initialize("Position", typeof(string));
            // 
            // colLastPrice
            // 
            this.colLastPrice.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colLastPrice.SortDirection = Xceed.Grid.SortDirection.None;
            this.colLastPrice.Title = "Last";
            this.colLastPrice.VisibleIndex = 3;
            this.colLastPrice.Width = 69;
            this.colLastPrice.Initialize("Last Price", typeof(System.Decimal));
            // 
            // colProfit
            // 
            this.colProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colProfit.SortDirection = Xceed.Grid.SortDirection.None;
            this.colProfit.Title = "Profit (Est.)";
            this.colProfit.VisibleIndex = 4;
            this.colProfit.Width = 89;
            this.colProfit.Initialize("Profit (Estimate)", typeof(System.Decimal));
            // 
            // colReturn
            // 
            this.colReturn.FormatSpecifier = "N3";
            this.colReturn.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colReturn.SortDirection = Xceed.Grid.SortDirection.None;
            this.colReturn.VisibleIndex = 5;
            this.colReturn.Width = 68;
            this.colReturn.Initialize("Return %", typeof(System.Decimal));
            // 
            // colTROneDay
            // 
            this.colTROneDay.FormatSpecifier = "N3";
            this.colTROneDay.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTROneDay.SortDirection = Xceed.Grid.SortDirection.None;
            this.colTROneDay.VisibleIndex = 6;
            this.colTROneDay.Width = 63;
            this.colTROneDay.Initialize("TR 1d %", typeof(System.Decimal));
            // 
            // colTROneWeek
            // 
            this.colTROneWeek.FormatSpecifier = "N3";
            this.colTROneWeek.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTROneWeek.SortDirection = Xceed.Grid.SortDirection.None;
            this.colTROneWeek.VisibleIndex = 7;
            this.colTROneWeek.Width = 67;
            this.colTROneWeek.Initialize("TR 1wk %", typeof(System.Decimal));
            // 
            // TRFourWeeks
            // 
            this.TRFourWeeks.FormatSpecifier = "N3";
            this.TRFourWeeks.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.TRFourWeeks.SortDirection = Xceed.Grid.SortDirection.None;
            this.TRFourWeeks.VisibleIndex = 8;
            this.TRFourWeeks.Width = 70;
            this.TRFourWeeks.Initialize("TR 4wks %", typeof(System.Decimal));
            // 
            // colTRThreeMonths
            // 
            this.colTRThreeMonths.FormatSpecifier = "N3";
            this.colTRThreeMonths.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTRThreeMonths.SortDirection = Xceed.Grid.SortDirection.None;
            this.colTRThreeMonths.VisibleIndex = 9;
            this.colTRThreeMonths.Width = 73;
            this.colTRThreeMonths.Initialize("TR 3mths %", typeof(System.Decimal));
            // 
            // colTROneYear
            // 
            this.colTROneYear.FormatSpecifier = "N3";
            this.colTROneYear.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTROneYear.SortDirection = Xceed.Grid.SortDirection.None;
            this.colTROneYear.VisibleIndex = 10;
            this.colTROneYear.Width = 60;
            this.colTROneYear.Initialize("TR 1yr %", typeof(System.Decimal));
            // 
            // colTRThreeYears
            // 
            this.colTRThreeYears.FormatSpecifier = "N3";
            this.colTRThreeYears.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTRThreeYears.SortDirection = Xceed.Grid.SortDirection.None;
            this.colTRThreeYears.VisibleIndex = 11;
            this.colTRThreeYears.Width = 66;
            this.colTRThreeYears.Initialize("TR 3yrs %", typeof(System.Decimal));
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
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column2);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column3);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column4);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column5);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column6);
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
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.ReadOnly = true;
            this.celldataRowTemplate1column11.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column11.Initialize("Type");
            // 
            // celldataRowTemplate1column12
            // 
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.ReadOnly = true;
            this.celldataRowTemplate1column12.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column12.Initialize("Position");
            // 
            // celldataRowTemplate1column13
            // 
            this.celldataRowTemplate1column13.FormatSpecifier = "N3";
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.ReadOnly = true;
            this.celldataRowTemplate1column13.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column13.Initialize("Last Price");
            // 
            // celldataRowTemplate1column14
            // 
            this.celldataRowTemplate1column14.FormatSpecifier = "N2";
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.ReadOnly = true;
            this.celldataRowTemplate1column14.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column14.Initialize("Profit (Estimate)");
            // 
            // celldataRowTemplate1column15
            // 
            this.celldataRowTemplate1column15.FormatSpecifier = "N2";
            this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column15.NullText = "-";
            this.celldataRowTemplate1column15.ReadOnly = true;
            this.celldataRowTemplate1column15.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column15.Initialize("Return %");
            // 
            // celldataRowTemplate1column16
            // 
            this.celldataRowTemplate1column16.FormatSpecifier = "N2";
            this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column16.NullText = "-";
            this.celldataRowTemplate1column16.ReadOnly = true;
            this.celldataRowTemplate1column16.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column16.Initialize("TR 1d %");
            // 
            // celldataRowTemplate1column2
            // 
            this.celldataRowTemplate1column2.FormatSpecifier = "N2";
            this.celldataRowTemplate1column2.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column2.NullText = "-";
            this.celldataRowTemplate1column2.ReadOnly = true;
            this.celldataRowTemplate1column2.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column2.Initialize("TR 1wk %");
            // 
            // celldataRowTemplate1column3
            // 
            this.celldataRowTemplate1column3.FormatSpecifier = "N2";
            this.celldataRowTemplate1column3.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column3.NullText = "-";
            this.celldataRowTemplate1column3.ReadOnly = true;
            this.celldataRowTemplate1column3.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column3.Initialize("TR 4wks %");
            // 
            // celldataRowTemplate1column4
            // 
            this.celldataRowTemplate1column4.FormatSpecifier = "N2";
            this.celldataRowTemplate1column4.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column4.NullText = "-";
            this.celldataRowTemplate1column4.ReadOnly = true;
            this.celldataRowTemplate1column4.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column4.Initialize("TR 3mths %");
            // 
            // celldataRowTemplate1column5
            // 
            this.celldataRowTemplate1column5.FormatSpecifier = "N2";
            this.celldataRowTemplate1column5.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column5.NullText = "-";
            this.celldataRowTemplate1column5.ReadOnly = true;
            this.celldataRowTemplate1column5.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column5.Initialize("TR 1yr %");
            // 
            // celldataRowTemplate1column6
            // 
            this.celldataRowTemplate1column6.FormatSpecifier = "N2";
            this.celldataRowTemplate1column6.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column6.NullText = "-";
            this.celldataRowTemplate1column6.ReadOnly = true;
            this.celldataRowTemplate1column6.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column6.Initialize("TR 3yrs %");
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
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column2);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column3);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column4);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column5);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column6);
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
            this.cellcolumnManagerRow1column14.Initialize("Profit (Estimate)");
            // 
            // cellcolumnManagerRow1column15
            // 
            this.cellcolumnManagerRow1column15.Initialize("Return %");
            // 
            // cellcolumnManagerRow1column16
            // 
            this.cellcolumnManagerRow1column16.Initialize("TR 1d %");
            // 
            // cellcolumnManagerRow1column2
            // 
            this.cellcolumnManagerRow1column2.Initialize("TR 1wk %");
            // 
            // cellcolumnManagerRow1column3
            // 
            this.cellcolumnManagerRow1column3.Initialize("TR 4wks %");
            // 
            // cellcolumnManagerRow1column4
            // 
            this.cellcolumnManagerRow1column4.Initialize("TR 3mths %");
            // 
            // cellcolumnManagerRow1column5
            // 
            this.cellcolumnManagerRow1column5.Initialize("TR 1yr %");
            // 
            // cellcolumnManagerRow1column6
            // 
            this.cellcolumnManagerRow1column6.Initialize("TR 3yrs %");
            // 
            // PortfolioReturnView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "PortfolioReturnView";
            this.Size = new System.Drawing.Size(770, 304);
            this.SizeChanged += new System.EventHandler(this.PortfolioReturnView_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private Xceed.Grid.GridControl grid;

        private Xceed.Grid.DataRow dataRowTemplate1;
        private Xceed.Grid.ColumnManagerRow columnManager;
        private Xceed.Grid.Column colSymbol;
        private Xceed.Grid.DataCell celldataRowTemplate1column1;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;
        private Xceed.Grid.Column colType;
        private Xceed.Grid.DataCell celldataRowTemplate1column11;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;
        private Xceed.Grid.Column colPosition;
        private Xceed.Grid.DataCell celldataRowTemplate1column12;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;
        private Xceed.Grid.Column colLastPrice;
        private Xceed.Grid.DataCell celldataRowTemplate1column13;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column13;
        private Xceed.Grid.Column colProfit;
        private Xceed.Grid.DataCell celldataRowTemplate1column14;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column14;
        private Xceed.Grid.Column colReturn;
        private Xceed.Grid.DataCell celldataRowTemplate1column15;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column15;
        private Xceed.Grid.Column colTROneDay;
        private Xceed.Grid.Column colTROneWeek;
        private Xceed.Grid.Column TRFourWeeks;
        private Xceed.Grid.Column colTRThreeMonths;
        private Xceed.Grid.Column colTROneYear;
        private Xceed.Grid.Column colTRThreeYears;
        private Xceed.Grid.DataCell celldataRowTemplate1column16;
        private Xceed.Grid.DataCell celldataRowTemplate1column2;
        private Xceed.Grid.DataCell celldataRowTemplate1column3;
        private Xceed.Grid.DataCell celldataRowTemplate1column4;
        private Xceed.Grid.DataCell celldataRowTemplate1column5;
        private Xceed.Grid.DataCell celldataRowTemplate1column6;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column16;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column2;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column3;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column4;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column5;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column6;
    }
}
