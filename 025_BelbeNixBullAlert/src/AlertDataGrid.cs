/*
 * Displays an AlertList in a read-only, full-row-select grid whose columns are built in code
 * rather than generated from the bound type. Assigning AlertList binds the list and creates the
 * columns on the first bind. It also carries any user sort across the rebinding. ViewAllColumns
 * switches between a wide layout with fixed pixel widths and a compact layout sized from the
 * header text. Each column finds its value through DataPropertyName, so it shows whichever
 * property of the bound alert carries that name, and CopySymbolsToClipboard reads alerts back from
 * the bound list by row index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;

namespace BelbeNix.BullAlert
{
    public class AlertDataGrid : DataGridViewEx
    {
        /// <summary>
        /// Starts true, so the wide layout is used unless the flag is cleared before the columns
        /// are first built.
        /// </summary>
        private bool _viewAllColumns = true;
        private AlertList _alertList;
        private ISecurityInfoProvider _securityInfoProvider;
        /// <summary>
        /// Shared by the numeric columns: digit grouping with up to three decimals, so 1234.5678
        /// shows as 1,234.568 in an English culture.
        /// </summary>
        private string _formatString = "#,###.###";
        

        [Browsable(true)]
        public bool ViewAllColumns
        {
            get { return _viewAllColumns; }
            set
            {
                // Rebuilds only on an actual change, because BuildColumns clears every column
                // along with any widths or order the user set.
                if (_viewAllColumns != value)
                {
                    _viewAllColumns = value;
                    BuildColumns();
                }
            }
        }

        [Browsable(false)]
        public AlertList AlertList
        {
            get { return _alertList; }
            set
            {
                // To keep the sorted status
                DataGridViewColumn col = this.SortedColumn;
                SortOrder so = this.SortOrder;

                _alertList = value;
                this.DataSource = _alertList;

                // Columns are built once, on the first bind. Later assignments keep the existing
                // columns, so their widths and user order survive a list swap.
                if (this.Columns.Count == 0)
                {
                    BuildColumns();
                }

                // To keep the sorted status
                if ((col != null) && (so != SortOrder.None))
                {
                    // Converts the grid's SortOrder to the ListSortDirection that Sort expects.
                    // None was already excluded by the condition above.
                    ListSortDirection d = (so == SortOrder.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    this.Sort(col, d);
                }

                // Clearing the current cell leaves no row focused after the rebind.
                this.CurrentCell = null;
            }
        }

        [Browsable(false)]
        public ISecurityInfoProvider SecurityInfoProvider
        {
            get { return _securityInfoProvider; }
            set { _securityInfoProvider = value; }
        }

        public AlertDataGrid()
        {
            InitGrid();
        }

        public void InitGrid()
        {
            // Without this, the grid would add a column for every public property of the bound
            // item, next to the ones BuildColumns creates.
            AutoGenerateColumns = false;

            RowHeadersVisible = false;
            // Row height follows the font. "Qy" spans both the capital height and a descender, and
            // 4 pixels of padding are added.
            RowTemplate.Height = TextRenderer.MeasureText("Qy", Font).Height + 4;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            AllowUserToAddRows = false;
            AllowUserToResizeRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = true;

            ReadOnly = true;

            // Set column default properties            
            ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            // Set Grid style
            GridColor = Color.LightGray;
            BackgroundColor = Color.White;

            // Set default cell property
            DefaultCellStyle.DataSourceNullValue = "N/A";

            // Seting column alignment
            ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Clears and recreates all columns for the current ViewAllColumns value. The wide branch
        /// uses fixed pixel widths, while the compact branch measures each header in the grid's
        /// font and adds TabStop. Both branches end with the same Description column. For example,
        /// if "Symbol" measures 42 pixels, the compact Symbol column is 62 pixels wide.
        /// </summary>
        private void BuildColumns()
        {
            this.Columns.Clear();
            Font f = this.Font;
            // Padding in pixels added to each measured header width in the compact layout and for
            // Description.
            int TabStop = 20;

            if (_viewAllColumns)
            {
                DataGridViewTextBoxColumn colHit = new DataGridViewTextBoxColumn();
                colHit.Name = "Hit";
                colHit.HeaderText = "Hit";
                colHit.DataPropertyName = "Hit";
                colHit.Width = 45;
                Columns.Add(colHit);

                DataGridViewTextBoxColumn colActive = new DataGridViewTextBoxColumn();
                colActive.Name = "Active";
                colActive.HeaderText = "Active";
                colActive.DataPropertyName = "ActiveString";
                colActive.Width = 65;
                Columns.Add(colActive);

                DataGridViewTextBoxColumn colSymbol = new DataGridViewTextBoxColumn();
                colSymbol.Name = "Symbol";
                colSymbol.HeaderText = "Symbol";
                colSymbol.DataPropertyName = "ViewSymbol";
                colSymbol.Width = 70;
                colSymbol.SortMode = DataGridViewColumnSortMode.Automatic;
                Columns.Add(colSymbol);

                DataGridViewTextBoxColumn colDiffPer = new DataGridViewTextBoxColumn();
                colDiffPer.Name = "DiffToTarget_Percent";
                colDiffPer.HeaderText = "Gap %";
                colDiffPer.DataPropertyName = "DiffToTarget_Percent";
                // F2 gives two fixed decimals, so 3.14159 shows as 3.14.
                colDiffPer.DefaultCellStyle.Format = "F2";
                colDiffPer.Width = 70;
                Columns.Add(colDiffPer);

                DataGridViewTextBoxColumn colDiff = new DataGridViewTextBoxColumn();
                colDiff.Name = "DiffToTarget";
                colDiff.HeaderText = "Gap +/-";
                colDiff.DataPropertyName = "DiffToTraget";
                colDiff.DefaultCellStyle.Format = _formatString;
                colDiff.Width = 80;
                Columns.Add(colDiff);

                DataGridViewTextBoxColumn colType = new DataGridViewTextBoxColumn();
                colType.Name = "Type";
                colType.HeaderText = "Type";
                colType.DataPropertyName = "ConditionField";
                colType.Width = 60;
                colType.SortMode = DataGridViewColumnSortMode.Automatic;
                Columns.Add(colType);

                DataGridViewTextBoxColumn colLastPrice = new DataGridViewTextBoxColumn();
                colLastPrice.Name = "LastPrice";
                colLastPrice.HeaderText = "Last Value";
                colLastPrice.DataPropertyName = "LastValue";
                colLastPrice.DefaultCellStyle.Format = _formatString;
                colLastPrice.Width = 80;
                Columns.Add(colLastPrice);

                DataGridViewTextBoxColumn colCondition = new DataGridViewTextBoxColumn();
                colCondition.Name = "Condition";
                colCondition.HeaderText = "Condition";
                colCondition.DataPropertyName = "ConditionString";
                colCondition.Width = 80;
                Columns.Add(colCondition);

                DataGridViewTextBoxColumn colValue = new DataGridViewTextBoxColumn();
                colValue.Name = "Value";
                colValue.HeaderText = "Target";
                colValue.DataPropertyName = "AlertTargetValue";
                colValue.Width = 90;
                colValue.DefaultCellStyle.Format = _formatString;
                Columns.Add(colValue);

                DataGridViewTextBoxColumn colTriggerPrice = new DataGridViewTextBoxColumn();
                colTriggerPrice.Name = "TriggeredValue";
                colTriggerPrice.HeaderText = "Triggered Value";
                colTriggerPrice.DataPropertyName = "TriggeredValueString";
                colTriggerPrice.DefaultCellStyle.Format = _formatString;
                colTriggerPrice.Width = 140;
                Columns.Add(colTriggerPrice);

                DataGridViewTextBoxColumn colLastScanTime = new DataGridViewTextBoxColumn();
                colLastScanTime.Name = "TriggeredDataTime";
                colLastScanTime.HeaderText = "Triggered Date";
                colLastScanTime.DataPropertyName = "TriggeredDataTime";
                colLastScanTime.Width = 120;
                Columns.Add(colLastScanTime);

                DataGridViewTextBoxColumn colFrequency = new DataGridViewTextBoxColumn();
                colFrequency.Name = "When";
                colFrequency.HeaderText = "When";
                colFrequency.DataPropertyName = "Frequency";
                colFrequency.Width = 80;
                Columns.Add(colFrequency);

                DataGridViewTextBoxColumn colNotifyMethond = new DataGridViewTextBoxColumn();
                colNotifyMethond.Name = "Notify";
                colNotifyMethond.HeaderText = "Notify";
                colNotifyMethond.DataPropertyName = "NotifyMethod";
                colNotifyMethond.Width = 80;
                Columns.Add(colNotifyMethond);

                DataGridViewTextBoxColumn colDataSource = new DataGridViewTextBoxColumn();
                colDataSource.Name = "DataSource";
                colDataSource.HeaderText = "Data Source";
                colDataSource.DataPropertyName = "DataSourceString";
                colDataSource.Width = 80;
                Columns.Add(colDataSource);
            }
            else
            {
                // The compact Hit column has no header and is just wide enough for a "*" plus 5
                // pixels.
                DataGridViewTextBoxColumn colHit = new DataGridViewTextBoxColumn();
                colHit.Name = "Hit";
                colHit.HeaderText = "";
                colHit.DataPropertyName = "Hit";
                colHit.Width = TextRenderer.MeasureText("*", f).Width + 5;
                Columns.Add(colHit);

                DataGridViewTextBoxColumn colSymbol = new DataGridViewTextBoxColumn();
                colSymbol.Name = "Symbol";
                colSymbol.HeaderText = "Symbol";
                colSymbol.DataPropertyName = "ViewSymbol";
                colSymbol.Width = TextRenderer.MeasureText("Symbol", f).Width + TabStop;
                colSymbol.SortMode = DataGridViewColumnSortMode.Automatic;
                Columns.Add(colSymbol);

                DataGridViewTextBoxColumn colDiff = new DataGridViewTextBoxColumn();
                colDiff.Name = "DiffToTarget";
                colDiff.HeaderText = "Gap +/-";
                colDiff.DataPropertyName = "DiffToTraget";
                colDiff.DefaultCellStyle.Format = _formatString;
                colDiff.Width = TextRenderer.MeasureText("Gap +/-", f).Width + TabStop;
                Columns.Add(colDiff);

                DataGridViewTextBoxColumn colValue = new DataGridViewTextBoxColumn();
                colValue.Name = "Value";
                colValue.HeaderText = "Target";
                colValue.DataPropertyName = "AlertTargetValue";
                colValue.Width = TextRenderer.MeasureText("Target", f).Width + TabStop;
                colValue.DefaultCellStyle.Format = _formatString;
                Columns.Add(colValue);
            }

            // Added after either branch, so Description is always the last column and the only one
            // aligned left.
            DataGridViewTextBoxColumn colDescription = new DataGridViewTextBoxColumn();
            colDescription.Name = "Description";
            colDescription.HeaderText = "Description";
            colDescription.DataPropertyName = "Description";
            colDescription.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            colDescription.Width = TextRenderer.MeasureText("Description", f).Width + TabStop;
            Columns.Add(colDescription);

        }

        public DataGridViewInfo GetColumnInfoCollection()
        {
            return new DataGridViewInfo(this);
        }

        /// <summary>
        /// Puts one symbol per line on the clipboard, each followed by CRLF, keeping only the first
        /// occurrence of a symbol. With selectedOnly false every row is taken, otherwise only
        /// selected rows. When no row qualifies, the clipboard receives an empty string.
        /// </summary>
        public void CopySymbolsToClipboard(bool selectedOnly)
        {
            List<string> symbols = new List<string>();
            StringBuilder symbolBuilder = new StringBuilder();
            int count = Rows.Count;
            for (int i = 0; i < count; i++)
            {
                if (selectedOnly == false || this.Rows[i].Selected)
                {
                    // Dupliated symbol make BullAlert crash
                    string nextSymbol = _alertList[i].AlertSymbol;
                    if (symbols.Contains(nextSymbol) == false)
                    {
                        symbolBuilder.Append(_alertList[i].AlertSymbol).Append("\r\n");
                        symbols.Add(nextSymbol);
                    }
                }
            }
            // WinForms clipboard calls must run on an STA thread.
            Clipboard.SetDataObject(symbolBuilder.ToString());
        }
    }
}
