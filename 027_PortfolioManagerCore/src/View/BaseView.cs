/*
 * Base control for grid-based portfolio views: it saves and restores each view type's column
 * order, widths and sort directions, exports the visible grid to CSV, prints it, and shows header
 * tooltips. Column layouts go into one static dictionary shared by every view: SaveViewState
 * records the current view's layout there and SaveViewStateToFile writes it to disk, while
 * LoadViewStateFromFile reads it back and LoadViewState applies it. Derived views must override
 * Grid, ColumnManagerCells and RefreshView, because the base versions throw
 * NotImplementedException. Errors in the view-state methods are swallowed, so a failure leaves the
 * existing state unchanged.
 */
namespace PortfolioManager.Core.View
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Xceed.Grid;
    using System.Drawing.Printing;
    using Xceed.Grid.Reporting;
    using System.Drawing;
    using BelbeNix.BullCharts.Common;
    using BelbeNix.Common;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Reflection;
    using System.Globalization;

    public class BaseView : UserControl
    {
        #region Data Members
        protected ToolTip toolTip;
        public EventHandler<PortfolioChangedEventArgs> PortfolioChangedEventHandler;
        protected int portfolioId;

        protected int previousHeight;

        protected int previousWidth;

        protected IDataSource _dataSource;
        protected ISecurityInfoProvider _securityInfoProvider;
        protected IUniqueIdProvider _idProvider;
        /// <summary>
        /// AsOfDateTime defaults to DateTime.MinValue, while the start and end dates default to
        /// DateTime.MaxValue.
        /// </summary>
        protected DateTime asOfDateTime = DateTime.MinValue;
        protected DateTime startDateTime = DateTime.MaxValue;
        protected DateTime endDateTime = DateTime.MaxValue;

        /// <summary>
        /// Holds one layout list per view, keyed by Type.Name without its namespace, so two
        /// same-named view types in different namespaces share an entry.
        /// </summary>
        private static Dictionary<string, List<ColumnInfo>> globalColumnsStates = new Dictionary<string, List<ColumnInfo>>();

        #endregion

        public BaseView()
        {
            // The delays are in milliseconds: a tooltip appears after 1 ms, reappears after 1 ms,
            // and stays up for 10 seconds.
            toolTip = new ToolTip();
            toolTip.AutoPopDelay = 10000;
            toolTip.InitialDelay = 1;
            toolTip.ReshowDelay = 1;
        }


        public BaseView(int portfolioId)
            : this()
        {
            this.portfolioId = portfolioId;
        }

        /// <summary>
        /// Call this only once the derived grid exists, because ColumnManagerCells throws in the
        /// base class. Hooking every header cell's enter and leave events is what makes the column
        /// tooltips work.
        /// </summary>
        public void BaseViewInitBlock()
        {
            this.previousWidth = this.Width;
            this.previousHeight = this.Height;

            foreach (Cell cell in this.ColumnManagerCells)
            {
                cell.MouseEnter += new EventHandler(colMgrCell_MouseEnter);
                cell.MouseLeave += new EventHandler(colMgrCell_MouseLeave);
            }
        }

        private static string globalSavedFilePath
        {
            get
            {
                // The file sits beside the running assembly, so an assembly file "Core.dll" gets
                // the state file "Core.dll.viewstates.bin".
                return Assembly.GetExecutingAssembly().Location + ".viewstates.bin";
            }
        }

        /// <summary>
        /// Writes only layouts already recorded by SaveViewState, so each open view should call
        /// SaveView first. FileMode.Create overwrites any earlier file, and any I/O or
        /// serialization error is silently ignored.
        /// </summary>
        public static void SaveViewStateToFile()
        {
            try
            {
                using (FileStream writeFile = new FileStream(globalSavedFilePath, FileMode.Create))
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(writeFile, globalColumnsStates);
                }
            }
            catch { }
        }

        /// <summary>
        /// On success the whole dictionary is replaced. A missing file, a bad file or a rejected
        /// type throws inside the try, so the dictionary in memory is kept.
        /// </summary>
        public static void LoadViewStateFromFile()
        {
            try
            {
                using (FileStream readFile = new FileStream(globalSavedFilePath, FileMode.Open))
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    // The binder limits which types the formatter will create while reading the
                    // file.
                    serializer.Binder = new ViewStateBinder();

                    globalColumnsStates = (Dictionary<string, List<ColumnInfo>>)serializer.Deserialize(readFile);

                }
            }
            catch { }
        }

        /// <summary>
        /// Resolves each serialized type name and rejects any type that IsAllowed refuses, which
        /// aborts the whole load.
        /// </summary>
        private sealed class ViewStateBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve, and that null is
                // rejected the same way as a refused type.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in view state file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// An array is judged by its element type. Types from this assembly, primitives, enums
            /// and string pass. A generic type passes only if it comes from the core library's
            /// System.Collections.Generic namespace and every type argument passes too, so
            /// List&lt;string&gt; is accepted while a generic type from elsewhere is not.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.Assembly == typeof(BaseView).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }

                if (type.IsGenericType && type.Assembly == typeof(string).Assembly && type.Namespace == "System.Collections.Generic")
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Records the current grid layout under this view's type name. An override of Grid that
        /// throws leaves the entry untouched, because the exception is caught.
        /// </summary>
        public void SaveViewState()
        {
            try
            {
                Type type = this.GetType();

                globalColumnsStates[type.Name] = this.GetColumnsState();
            }
            catch { }
        }

        /// <summary>
        /// A missing or null entry leaves the grid as it is, and errors while applying a layout are
        /// swallowed.
        /// </summary>
        public void LoadViewState()
        {
            try
            {
                Type type = this.GetType();

                if (globalColumnsStates.ContainsKey(type.Name))
                {
                    List<ColumnInfo> columnInfoList = globalColumnsStates[type.Name];

                    if (columnInfoList != null)
                    {
                        this.SetColumnsState(columnInfoList);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the columns in display order, with field name, width and sort direction;
        /// visibility is not recorded. It returns an empty list when Grid is null.
        /// </summary>
        public List<ColumnInfo> GetColumnsState()
        {
            List<ColumnInfo> ret = new List<ColumnInfo>();

            GridControl gc = this.Grid;
            if (gc != null)
            {
                Column[] columns = new Column[gc.Columns.Count];
                for (int i = 0; i < columns.Length; i++)
                {
                    // Each column is placed by its VisibleIndex, so this relies on those indexes
                    // running from 0 to Count-1. For example, A at 2, B at 0 and C at 1 gives the
                    // order B, C, A.
                    columns[gc.Columns[i].VisibleIndex] = gc.Columns[i];
                }

                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnInfo colInfo = new ColumnInfo();

                    colInfo.FieldName = columns[i].FieldName;
                    colInfo.Width = columns[i].Width;
                    colInfo.SortDirection = columns[i].SortDirection;

                    ret.Add(colInfo);
                }
            }

            return ret;
        }

        /// <summary>
        /// List position becomes the column's VisibleIndex, so a list produced by GetColumnsState
        /// restores the same display order. Columns are looked up by field name, and the list must
        /// not be null.
        /// </summary>
        public void SetColumnsState(List<ColumnInfo> columnsState)
        {
            GridControl gc = this.Grid;
            if (gc != null)
            {
                for (int i = 0; i < columnsState.Count; i++)
                {
                    string fieldName = columnsState[i].FieldName;

                    gc.Columns[fieldName].VisibleIndex = i;
                    gc.Columns[fieldName].Width = columnsState[i].Width;
                    gc.Columns[fieldName].SortDirection = columnsState[i].SortDirection;
                }
            }
        }

        /// <summary>
        /// RefreshView runs outside any try block, so a view that doesn't override it throws here.
        /// </summary>
        public void LoadView()
        {
            this.LoadViewState();
            this.RefreshView();
        }

        public void SaveView()
        {
            this.SaveViewState();
        }

        public virtual void RefreshView() { throw new NotImplementedException(); }

        /// <summary>
        /// Writes the visible columns in display order: a header row of field names, then one line
        /// per data row. It does nothing when Grid is null or the dialog is cancelled.
        /// </summary>
        public virtual void ExportCSV(string defaultFileName)
        {
            GridControl gc = this.Grid;

            if (gc != null)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "csv files (*.csv)|*.csv";
                sfd.RestoreDirectory = true;
                if (defaultFileName != null)
                {
                    sfd.FileName = defaultFileName;
                }

                if (DialogResult.OK == sfd.ShowDialog())
                {
                    Column[] columns = new Column[gc.Columns.Count];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        columns[gc.Columns[i].VisibleIndex] = gc.Columns[i];
                    }

                    using (StreamWriter writer = new StreamWriter(sfd.OpenFile()))
                    {
                        List<string> cellValueList = new List<string>();

                        for (int i = 0; i < columns.Length; i++)
                        {
                            if (columns[i].Visible)
                            {
                                cellValueList.Add(columns[i].FieldName);
                            }
                        }

                        writer.WriteLine(String.Join(",", cellValueList.ToArray()));

                        int rowNum = gc.DataRows.Count;
                        CultureInfo exportCulture = ExportCulture();
                        for (int index = 0; index < rowNum; index++)
                        {
                            cellValueList.Clear();

                            for (int i = 0; i < columns.Length; i++)
                            {
                                if (columns[i].Visible)
                                {
                                    Cell cell = (gc.DataRows[index]).Cells[columns[i].FieldName];
                                    Object value = (gc.DataRows[index]).Cells[columns[i].FieldName].Value;

                                    if (value != null)
                                    {
                                        if (value is string)
                                        {
                                            // Strings are always quoted, with inner quotes
                                            // doubled, so He said "hi" becomes "He said ""hi""".
                                            cellValueList.Add(string.Format("\"{0}\"", (((string)value).Replace("\"", "\"\""))));
                                        }
                                        else if (cell.FormatSpecifier == null || cell.FormatSpecifier == String.Empty)
                                        {
                                            // Commas are removed from non-string values so they
                                            // can't split a field. Under the export culture, a
                                            // value of 1234.5 formatted with "N2" gives
                                            // "1,234.50", which is written as "1234.50".
                                            cellValueList.Add(Convert.ToString(value, exportCulture).Replace(",", ""));
                                        }
                                        else
                                        {

                                            cellValueList.Add(string.Format(exportCulture, "{0:" + cell.FormatSpecifier + "}", value).Replace(",", ""));
                                        }
                                    }
                                    else
                                    {
                                        // A null value becomes an empty field, which keeps the
                                        // column count the same on every row.
                                        cellValueList.Add("");
                                    }
                                }
                            }

                            writer.WriteLine(string.Join(",", cellValueList.ToArray()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the current culture with "." as the decimal separator and "," as the
        /// group separator for numbers, currency and percentages. Working on a clone leaves
        /// CurrentCulture unchanged. Setting the group separator to "," means the comma removal in
        /// ExportCSV strips grouping completely.
        /// </summary>
        private static CultureInfo ExportCulture()
        {
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            NumberFormatInfo nfi = culture.NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = ",";
            nfi.CurrencyDecimalSeparator = ".";
            nfi.CurrencyGroupSeparator = ",";
            nfi.PercentDecimalSeparator = ".";
            nfi.PercentGroupSeparator = ",";
            return culture;
        }

        public virtual void Print(string title, bool doesPrintPreview)
        {
            GridControl gc = this.Grid;

            if (gc != null)
            {
                // Report settings are set on the grid before the Report is built from it.
                gc.ReportSettings.Title = title;
                gc.ReportSettings.ColumnLayout = ColumnLayout.RepeatRowsVertically;
                gc.ReportSettings.Landscape = true;
                // Margins are in hundredths of an inch, so 50 gives half an inch on each side.
                gc.ReportSettings.Margins = new Margins(50, 50, 50, 50);

                Xceed.Grid.Reporting.Report report = new Xceed.Grid.Reporting.Report(gc);

                report.ReportStyleSheet.PageHeader.Font = new Font("Tahoma", 12, FontStyle.Bold);
                report.ReportStyleSheet.PageHeader.BottomBorder.Thickness = Xceed.Grid.Reporting.ReportLineThickness.OneHalf;
                report.ReportStyleSheet.PageHeader.LeftElement.TextFormat = "%Title%";

                // The summary row is styled only when the grid style has one.
                if (((Xceed.Grid.Reporting.GroupReportStyle)report.ReportStyleSheet.Grid).SummaryRow != null)
                {
                    (((Xceed.Grid.Reporting.GroupReportStyle)report.ReportStyleSheet.Grid).SummaryRow).TopBorder.Thickness = Xceed.Grid.Reporting.ReportLineThickness.OneHalf;
                    (((Xceed.Grid.Reporting.GroupReportStyle)report.ReportStyleSheet.Grid).SummaryRow).BottomBorder.Thickness = Xceed.Grid.Reporting.ReportLineThickness.Triple;
                }

                if (doesPrintPreview)
                {
                    report.PrintPreview();
                }
                else
                {
                    report.Print(true);
                }
            }
        }

        /// <summary>
        /// Stores the providers for derived views to use. Nothing here checks them for null.
        /// </summary>
        public void SetDataSourceParameters(IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
        {
            this._dataSource = dataSource;
            this._securityInfoProvider = securityInfoProvider;
            this._idProvider = idProvider;
        }

        #region Properties

        /// <summary>
        /// Nearly every grid operation here reads this property, so a derived view that doesn't
        /// override it cannot export, print or save its layout.
        /// </summary>
        protected virtual GridControl Grid { get { throw new NotImplementedException(); } }

        protected virtual Xceed.Grid.Collections.CellList ColumnManagerCells { get { throw new NotImplementedException(); } }

        protected void colMgrCell_MouseEnter(object sender, EventArgs e)
        {
            // Only header cells with a value get a tooltip. The text defaults to the cell's value
            // and is replaced by the description from Fields.ToolTipDescLookup when one exists for
            // that field name.
            if (sender is ColumnManagerCell)
            {
                ColumnManagerCell cell = (ColumnManagerCell)sender;

                if (cell.Value != null)
                {
                    String text = cell.Value.ToString();

                    if (Fields.ToolTipDescLookup.ContainsKey(cell.FieldName))
                    {
                        text = Fields.ToolTipDescLookup[cell.FieldName];
                    }

                    // Reactivating is needed because MouseLeave deactivates the tooltip.
                    this.toolTip.Active = true;

                    this.toolTip.Show(text, Grid);
                }
            }
        }

        protected void colMgrCell_MouseLeave(object sender, EventArgs e)
        {
            this.toolTip.Active = false;
        }

        public int PortfolioId
        {
            get
            {
                return portfolioId;
            }
            set
            {
                portfolioId = value;
            }
        }

        public DateTime AsOfDateTime
        {
            get
            {
                return asOfDateTime;
            }
            set
            {
                // Each change is logged before the new value is stored.
                Logger.Log("Update BaseView: AsOfDateTime value: " + value);

                asOfDateTime = value;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                startDateTime = value;
            }
        }

        public DateTime EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                endDateTime = value;
            }
        }
        #endregion
    }

}
