using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Data;
using System.Collections.Specialized;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Collections;
using DevComponents.DotNetBar;

namespace BelbeNix.BullScan
{
	using Utils = BelbeNix.Common.Utils;
	public class ScanResults : UserControl
	{
		
		// Scan Components
		private Scan _scan;
		private int _maxRows=-1, _barsToLoad, _currentRow=-1;
		private bool _liveScanAvailable, _viewRejects, _matchAllCriteria;
		private Parser _parser;
		private DateTime _scanDate;
		private Point _dragStart=Point.Empty;

		public IList colorList;

		private string _defaultSort="[Score] DESC";
		private IList _queue = new ArrayList();
		private DataTable _rejectsTable;
		private string _status="";

		// Dragging
		Security _dragSymbol;
		private bool _dragArmed;



		
		// Handling of new columns which aren't of a known type
		private System.Collections.Specialized.StringDictionary[] _columnInfo;
		private bool _allTypesSet, _allTypesSetForRejected;
		private bool[] _colTypeSet;
		private Cursor _oldCursor = Cursor.Current;
		private IList _queueWaitingForTypeInfo;
		private ScanExecuter _scanner;
		private Security _currentSymbol;
		private bool _isScanning;
		private DateTime _symbolLastChanged = DateTime.MinValue;
		private SymbolDataGrid dataGrid;
		private DataTable _dataTable;
		private DataView _resultView;
		private DataView _unrestrictedView;
			

		// Controls
		private Timer timerSort;
		private Timer timerProcessQueue;
		private Timer timerSymbolChange;
		private System.ComponentModel.IContainer components;
		private DevComponents.DotNetBar.TabStrip tabStrip;
		private DevComponents.DotNetBar.TabItem tabResults;
		private DevComponents.DotNetBar.TabItem tabRejects;
		private SymbolDataGrid dataGridRejects;

		private int _lastClickRow = -1;

		private Hashtable _keyTable;

		#region Event handling

		public event ScanCompleteEventHandler ScanComplete;
		public event EventHandler StatusChanged;
		public event ScanProgressEventHandler ScanProgressed;
		public event SymbolChangedEventHandler SymbolChanged;
		public event EventHandler ShowContextMenu;
		public event CellContextMenuEventHandler CellContextMenu;
		public event EventHandler LaunchLinkedWindow;
		public event EventHandler CancelFlipper;
		public event WCKeyDownEventHandler KeyDownEx;
		public event EventHandler SelectedTabChanged;
		public SystemShortCutKeyEventHandler SysShortCutKeyEventHandler;
		public event MouseEventHandler MouseClick;

		#endregion

		#region Construction

		public ScanResults()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dataGrid.ReadOnly = true;
			dataGrid.RowHeadersVisible = false;
			dataGrid.RowTemplate.Height = TextRenderer.MeasureText("Qy", Font).Height + 5;
			dataGrid.ColumnHeadersHeight = dataGrid.RowTemplate.Height + (int)(3 * Utils.dpiScale);
			dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGrid.AllowUserToAddRows = false;
			dataGrid.AllowUserToResizeRows = false;
			dataGrid.AllowUserToDeleteRows = false;
			dataGrid.AllowUserToOrderColumns = false;
			this.dataGrid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			this.dataGrid.MultiSelect = true;
			this.dataGrid.GridColor = Color.LightGray;
			this.dataGrid.DefaultCellStyle.DataSourceNullValue = "N/A";
			this._scanDate = DateTime.Today;
			
			dataGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(dataGrid_CellFormatting);

			_dataTable = new DataTable("Results");
			_resultView = _dataTable.DefaultView;
			_unrestrictedView = new DataView(_dataTable);
			_dataTable.Columns.Add("Symbol");
			_dataTable.Columns.Add("Score");

			dataGrid.AutoGenerateColumns = false;
			dataGrid.DataSource = _resultView;

			dataGridRejects.SelectionChanged += new EventHandler(dataGridRejects_SelectionChanged);
			_rejectsTable = new DataTable("Rejects");
			_rejectsTable.Columns.Add("Symbol");
			_rejectsTable.Columns.Add("Reason");
			_rejectsTable.Columns.Add("SymbolRef", typeof(Security));
			_rejectsTable.DefaultView.Sort = "Symbol";

			DataGridViewTextBoxColumn symbol = new DataGridViewTextBoxColumn();
			symbol.Name = "Symbol";
			symbol.HeaderText = "Symbol";
			symbol.DataPropertyName = "Symbol";
			this.dataGridRejects.Columns.Add(symbol);

			DataGridViewTextBoxColumn rejectionReason = new DataGridViewTextBoxColumn();
			rejectionReason.Name = "Reason";
			rejectionReason.HeaderText = "Reason for Rejection";
			rejectionReason.DataPropertyName = "Reason";
			rejectionReason.Width = 400;
			this.dataGridRejects.Columns.Add(rejectionReason);

			dataGridRejects.AutoGenerateColumns = false;
			dataGridRejects.DataSource = _rejectsTable;

			dataGridRejects.ReadOnly = true;
			dataGridRejects.RowHeadersVisible = false;
			dataGridRejects.RowTemplate.Height = dataGrid.RowTemplate.Height;
			dataGridRejects.ColumnHeadersHeight = dataGrid.ColumnHeadersHeight;
			dataGridRejects.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridRejects.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridRejects.AllowUserToAddRows = false;
			dataGridRejects.AllowUserToResizeRows = false;
			dataGridRejects.AllowUserToDeleteRows = false;
			dataGridRejects.AllowUserToOrderColumns = false;
			this.dataGridRejects.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			this.dataGridRejects.GridColor = Color.LightGray;
			this.dataGridRejects.DefaultCellStyle.DataSourceNullValue = "N/A";

			BelbeNix.Controls.Themes.ApplyThemes(this);

			BuildHashtable();

		}

		protected override void Dispose( bool disposing )
		{
			if ( this._scanner != null )
			{
				this._scanner.Cancel();
			}
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerSort = new System.Windows.Forms.Timer(this.components);
			this.timerProcessQueue = new System.Windows.Forms.Timer(this.components);
			this.timerSymbolChange = new System.Windows.Forms.Timer(this.components);
			this.tabStrip = new DevComponents.DotNetBar.TabStrip();
			this.tabResults = new DevComponents.DotNetBar.TabItem(this.components);
			this.tabRejects = new DevComponents.DotNetBar.TabItem(this.components);
			this.dataGrid = new SymbolDataGrid();
			this.dataGridRejects = new SymbolDataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridRejects)).BeginInit();
			this.SuspendLayout();
			// 
			// timerSort
			// 
			this.timerSort.Interval = 10;
			this.timerSort.Tick += new System.EventHandler(this.timerSort_Tick);
			// 
			// timerProcessQueue
			// 
			this.timerProcessQueue.Interval = 150;
			this.timerProcessQueue.Tick += new System.EventHandler(this.timerProcessQueue_Tick);
			// 
			// timerSymbolChange
			// 
			this.timerSymbolChange.Interval = 400;
			this.timerSymbolChange.Tick += new System.EventHandler(this.timerSymbolChange_Tick);
			// 
			// tabStrip
			// 
			this.tabStrip.CanReorderTabs = false;
			this.tabStrip.CloseButtonVisible = false;
			this.tabStrip.ColorScheme.TabBackground = System.Drawing.SystemColors.ControlLight;
			this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabStrip.Location = new System.Drawing.Point(0, 0);
			this.tabStrip.Name = "tabStrip";
			this.tabStrip.SelectedTab = this.tabResults;
			this.tabStrip.Size = new System.Drawing.Size(496, 25);
			this.tabStrip.Style = DevComponents.DotNetBar.eTabStripStyle.RoundHeader;
			this.tabStrip.TabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Bottom;
			this.tabStrip.TabIndex = 7;
			this.tabStrip.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
			this.tabStrip.Tabs.Add(this.tabResults);
			this.tabStrip.Tabs.Add(this.tabRejects);
			this.tabStrip.Text = "tabStrip";
			this.tabStrip.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tabStrip_KeyDown);
			this.tabStrip.SelectedTabChanged += new DevComponents.DotNetBar.TabStrip.SelectedTabChangedEventHandler(this.tabStrip_SelectedTabChanged);
			// 
			// tabResults
			// 
			this.tabResults.Name = "tabResults";
			this.tabResults.Text = "Scan Results";
			this.tabResults.TextColor = System.Drawing.Color.Black;
			// 
			// tabRejects
			// 
			this.tabRejects.Name = "tabRejects";
			this.tabRejects.Text = "Rejects";
			this.tabRejects.TextColor = System.Drawing.Color.Black;
			// 
			// dataGrid
			// 
			this.dataGrid.BackgroundColor = System.Drawing.Color.White;
			this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid.Location = new System.Drawing.Point(0, 25);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.Size = new System.Drawing.Size(496, 351);
			this.dataGrid.TabIndex = 4;
			this.dataGrid.KeyDownEx += new System.Windows.Forms.KeyEventHandler(this.dataGrid_KeyDownEx);
			this.dataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGrid_KeyDown);
			this.dataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellDoubleClick);
			this.dataGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseMove);
			this.dataGrid.MouseUpEx += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseUpEx);
			this.dataGrid.MouseDownEx += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseDownEx);
			this.dataGrid.DataSourceChanged += new System.EventHandler(this.dataGrid_DataSourceChanged);
			// 
			// dataGridRejects
			// 
			this.dataGridRejects.BackgroundColor = System.Drawing.Color.White;
			this.dataGridRejects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridRejects.Location = new System.Drawing.Point(0, 25);
			this.dataGridRejects.Name = "dataGridRejects";
			this.dataGridRejects.Size = new System.Drawing.Size(496, 351);
			this.dataGridRejects.TabIndex = 6;
			this.dataGridRejects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this.dataGridRejects.KeyDownEx += new System.Windows.Forms.KeyEventHandler(this.dataGridRejects_KeyDownEx);
			this.dataGridRejects.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridRejects_KeyDown);
			this.dataGridRejects.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridRejects_KeyUp);
			this.dataGridRejects.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridRejects_MouseUp);
			// 
			// ScanResults
			// 
			this.Controls.Add(this.dataGrid);
			this.Controls.Add(this.dataGridRejects);
			this.Controls.Add(this.tabStrip);
			this.Name = "ScanResults";
			this.Size = new System.Drawing.Size(496, 376);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridRejects)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Properties

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Parser Parser
		{
			get {return _parser;}
			set 
			{
				if (value == null) {throw new ArgumentNullException("Parser");}
				_parser = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Scan Scan
		{
			get {return _scan;}
			set
			{
				// The tables are rebuilt only when a different scan is assigned; assigning the
				// same scan again just reapplies its sort and limit.
				bool scanChanged = _scan != value;
				_scan = value;

				if (scanChanged) 
				{

					// Need to recreate the tables so that the columns get updated properly
					dataGrid.Columns.Clear();
					_dataTable = new DataTable("Results");
					_resultView = _dataTable.DefaultView;
					_unrestrictedView = new DataView(_dataTable);
					dataGrid.DataSource = _resultView;

					dataGrid.Refresh();
				}

				ApplyDefaultSort();
				this.SelectRow(-1);
			}
		}

		public DataGridView PrintingDataGrid
		{
			get 
			{
				if (this.ViewRejects == false)
				{
					return this.dataGrid;
				}
				else
				{
					return this.dataGridRejects;
				}
			}
		}

		public DataTable PrintingDataTable
		{
			get 
			{
				if (this.ViewRejects == false)
				{
					return this._dataTable;
				}
				else
				{
					return this._rejectsTable;
				}
			}
		}

		/// <summary>
		/// Returns the number of securities found in the scan.
		/// </summary>
		public int Count
		{
			get {return this._dataTable.Rows.Count;}
		}

		public bool IsScanning
		{
			get {return this._isScanning;}
		}

		[ReadOnly(true)]
		public DateTime ScanDate
		{
			get {return _scanDate;}
			set {_scanDate = value;}
		}

		public bool MatchAllCriteria
		{
			get {return _matchAllCriteria;}
			set 
			{
			}
		}

		public string Status
		{
			get {return this._status;}
		}

		public int BarsToLoad
		{
			get {return _barsToLoad;}
			set {_barsToLoad = value;}
		}

		public int MaxRows
		{
			get {return _maxRows;}
			set 
			{
				// Setting the same limit again is ignored, which keeps the current selection.
				if (_maxRows == value) {return;}
				_maxRows = value;
				UpdateDataTableSettings();
                FilterForMaxRows();
				this.SelectRow(-1);
			}
		}


		public bool ViewRejects
		{
			get {return this._viewRejects;}
			set 
			{
				if (_viewRejects != value)
				{
					_viewRejects = value;
					this.dataGrid.Visible = !value;
					this.dataGridRejects.Visible = value;
					this.tabStrip.SelectedTabIndex = (value) ? 1 : 0;
				}
			}

		}


		public int ResultGridSelectedRowCount 
		{
			get
			{
				int rows = this.RowCountInResultGrid;
				int count = 0;
				for (int i = 0; i < rows; i++)
				{
					if (dataGrid.Rows[i].Selected == true)
					{
						count = count + 1;
					}

				}
				return count;
			}
		}


		public bool LiveScanAvailable
		{
			get { return _liveScanAvailable; }
			set { _liveScanAvailable = value; }
		}


		public bool GridHasResult
		{
			get 
			{
				if (tabStrip.SelectedTab != tabRejects)
				{
					return Count > 0;
				}
				else
				{
					return this._rejectsTable.Rows.Count > 0;
				}
			}
		}


		/// <summary>
		/// Only the rows that are visible (based on max rows) will be processed e.g. by print, copy and save.
		/// </summary>
		public int RowCountInResultGrid 
		{
			get
			{
				if (this.MaxRows != -1)
				{
					// With MaxRows 10 and 25 rows this gives 10; with no limit (-1) every row
					// counts.
					return Math.Min(MaxRows, this.RowCount);
				}
				else
				{
					return this.RowCount;
				}
			}
		}

		private int SecurityColumnIndex
		{
			get {return _dataTable.Columns.IndexOf("SymbolRef");}
		}  
		#endregion

		#region Scanning

		public bool StartScan()
		{
			// The data store is marked in use for the whole scan and released in
			// scanner_ScanComplete, or here when the scan does not start.
			DButils.updateBullstoreInUse(true);
			this._rejectsTable.Clear();
			this.ViewRejects = false;
			string script = _scan.GetBullScript();
			this.SelectRow(-1);

			//	ensure the operations are valid (must be done before so that columns can be all cleared at this stage) ######
			try {Parser.ParseFormula(script);}
			catch (BelbeNix.BullScript.ParseException pex)
			{
				MessageBox.Show("The scan could not be started. Possible causes include:\r\n" +
								"* Scan may use an indicator that has since been deleted or renamed.\r\n" +
								"* Scan may include some BullScript that is invalid.\r\n\r\nDetails:\r\n" + pex.Message, 
								Preferences.AppName + " - Could not run scan", 
								MessageBoxButtons.OK, 
								MessageBoxIcon.Warning);
				DButils.updateBullstoreInUse(false);
				return false;
			}

			string unsupportedGroups = "";
			foreach (ISecurityGroup group in _scan.SymbolGroups)
			{
				if (!group.SupportsCurrentSource)
				{
					unsupportedGroups += "* " + group.Name + "\r\n";
				}
			}
			if (unsupportedGroups != "")
			{
				DialogResult result = MessageBox.Show("This scan contains the following security groups that\r\nare not supported by the current data source:\r\n" + unsupportedGroups + "\r\nWould you like to scan anyway?\r\n", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				if (result == DialogResult.Cancel)
				{
					DButils.updateBullstoreInUse(false);
					return false;
				}				
			}

			
			// work out the scan date (cherck daily/intraday vs daily and round it using natural candles)
			DateTime currentCandle = RoundScanDate(ScanDate, _scan.Period, _scan.InterdayMode);

			_scanner = new ScanExecuter(Parser, script);
			_scanner.Scan = _scan;
			_scanner.InvokeFrom = this;
			_scanner.ScanDate = currentCandle; // ScanDate is already handled by the main chart window, so don't do it twice
			_scanner.BarsToLoad = BarsToLoad;
			_scanner.ScanComplete += new ScanCompleteEventHandler(scanner_ScanComplete);
			_scanner.LiveScanAvailable = this.LiveScanAvailable;
			_scanner.StatusUpdated += new EventHandler(scanner_StatusUpdated);
			_scanner.ScanProgressed += new ScanProgressEventHandler(scanner_ScanProgressed);
			_scanner.ColumnsFound +=new DictArrayEventHandler(scanner_ColumnsFound);
			_scanner.RowFound +=new RowFoundEventHandler(scanner_RowFound);
			_scanner.RejectFound +=new RejectFoundEventHandler(scanner_RejectFound);

			_oldCursor = this.Cursor;
			// Only the control and grids get the busy cursor, not the form, so the form's own bar
			// stays as it is.
			this.Cursor = Cursors.AppStarting; // Don't apply to the form itself so that the bar stays intact
			this.dataGrid.Cursor = Cursors.AppStarting;
			this.dataGridRejects.Cursor = Cursors.AppStarting;
			_isScanning = _scanner.Run();
			// If the run fails to start, the executor is dropped, so Cancel and Dispose have
			// nothing to stop, and the data store is released.
			if (!_isScanning) {_scanner = null; DButils.updateBullstoreInUse(false);}
			return _isScanning;
		}

		public void CancelScan()
		{
			this._isScanning = false;
			if ( _scanner != null )
			{
				_scanner.Cancel();
			}
			this.SelectRow(-1);
		}

		public static DateTime RoundScanDate(System.DateTime scanDate, Period period, InterdayMode interdayMode)
		{
			// Only periods longer than a day in complete-candle mode are rounded. Midnight dates
			// are moved forward a day, rounded down to the period start, then moved back to the
			// previous weekday, so the date falls on the last complete candle.
			if (period > Period.Day && interdayMode == InterdayMode.LastComplete)
			{
				// the scan dates start as midnight.  In order to round street level into natural levels, we first need to
				// advance the date by 1 day, round to the appropriate natural level, and then decrease by 1 day again

				// add 1 day
				scanDate = scanDate.AddDays(1);

				// ensure on a weekday
				while (scanDate.DayOfWeek == DayOfWeek.Saturday || scanDate.DayOfWeek == DayOfWeek.Sunday) {scanDate = scanDate.AddDays(1);}

				// now round it down
				scanDate = PeriodInfo.RoundDown(scanDate, period);

				// now roll back a day again
				scanDate = scanDate.AddDays(-1);

				// now make sure this is a weekday
				while (scanDate.DayOfWeek == DayOfWeek.Saturday || scanDate.DayOfWeek == DayOfWeek.Sunday) {scanDate = scanDate.AddDays(-1);}
			}
			return scanDate;
		}
		#endregion

		#region Scanning (Event handling)

		private void ProcessQueue()
		{
			foreach (Object item in this._queue)
			{
				if (item is RowFoundEventArgs) {Process_RowFound((RowFoundEventArgs)item);}
				if (item is RejectFoundEventArgs) {Process_RejectFound((RejectFoundEventArgs)item);}
			}
			_queue.Clear();
		}

		private void timerProcessQueue_Tick(object sender, EventArgs e)
		{
			timerProcessQueue.Enabled = false;
			ProcessQueue();
		}


		private void Process_RejectFound(RejectFoundEventArgs e)
		{
			if (!this._isScanning) {return;} // Called after scan has stopped

			// A pending sort is applied first, so the rows added next are trimmed against the
			// up-to-date order.
			if (timerSort.Enabled) {timerSort_Tick(this, EventArgs.Empty);}

			// Set column types
			if (!this._allTypesSetForRejected)
			{
				this._allTypesSetForRejected = true;
				// Rejects share _colTypeSet with results, so a reject pass is only correct if a
				// results pass has cleared the flags beforehand.
				for (int i = 0; i < _colTypeSet.Length; i++)
				{
					if (!_colTypeSet[i])
					{
						object value = null;
						if (e.Data != null) {value = e.Data[i];}
												
						if (value != null)
						{
							_colTypeSet[i] = true;
							this._rejectsTable.Columns[i].DataType = e.Data[i].GetType();
							
							DataGridViewColumn col = this.dataGridRejects.Columns[i];
							col.DefaultCellStyle.Alignment = (value is string) ? DataGridViewContentAlignment.MiddleLeft : DataGridViewContentAlignment.MiddleRight;
						
							// Set Default Text Format
							DataGridViewTextBoxColumn textcol = col as DataGridViewTextBoxColumn;
							if (textcol != null && this._columnInfo[i].ContainsKey("textformat") && this._columnInfo[i]["textformat"].ToLower() != "default") 
							{
								textcol.DefaultCellStyle.Format = this._columnInfo[i]["textformat"];
							}
							else if (textcol != null) 
							{
								if (value is double) {textcol.DefaultCellStyle.Format = "N3";}
								if (value is int) {textcol.DefaultCellStyle.Format = "N0";}
								if (this._columnInfo[i].ContainsKey("dp")) {textcol.DefaultCellStyle.Format = "N" + this._columnInfo[i]["dp"];}
								if (value is DateTime) {textcol.DefaultCellStyle.Format = "d";}
							}
						}
						else
						{
							_allTypesSetForRejected = false; // Still more columns to go; value was null
						}
					}
				}

				if (this._allTypesSetForRejected && this._allTypesSet)
				{
					this.ClearWaitingForTypeQueue();
				}

				for (int i = 0; i < _colTypeSet.Length; i++)
				{
					_colTypeSet[i] = false;
				}
			}
			
			//add the row (or queue it)
			if (this._allTypesSetForRejected)
			{	
				this.AddRejectsRow(e);
			}
			else
			{
				// Spool until all values are not null
				if (_queueWaitingForTypeInfo == null)
				{
					_queueWaitingForTypeInfo = new ArrayList();
				}
				_queueWaitingForTypeInfo.Add(e);
			}	

		}

		private void Process_RowFound(RowFoundEventArgs e)
		{
			if (!this._isScanning) {return;} // Called after scan has stopped

			// A pending sort is applied first, so AddRow trims the row that is really last under
			// the current order.
			if (timerSort.Enabled) {timerSort_Tick(this, EventArgs.Empty);}

			// Set column types
			if (!_allTypesSet)
			{					
				this._allTypesSet = true;
				for (int i = 0; i < _colTypeSet.Length; i++)
				{
					// A column's type can be set only from a non-null value. Rows are spooled
					// until every column has had one, so each column keeps a single type.
					if (!_colTypeSet[i])
					{
						object value = e.Data[i];
						if (value != null)
						{
							_colTypeSet[i] = true;

							/*	if result is exactly 0 then it is ambigious.  Could be an integer equal do 0
							 *	but it could be a double.  If we determine the column type to be int and we later find an actual doubles, then we will get an exception saying the Type could not
							 *	be changed, and the import will fail.  Taking approach of coming double, as it supports doubles and integers. ints will not support doubles.
							 *	The only reason we care is because of any sorts that can be applied to a column - e.g. ints will be sorted differently */
							try
							{
								// A zero Int32 is stored as a double, because the column type
								// cannot change once set, and a later non-integer value would then
								// fail to be added. A double column holds both.
								if ((e.Data[i] is Int32) && ((Int32)e.Data[i] == 0)) {e.Data[i] = 0D;}
								this._dataTable.Columns[i].DataType = e.Data[i].GetType();
							}
							catch
							{
								e.Data[i].GetType().ToString();
								_colTypeSet[i] = false;
								_allTypesSet = false;
								continue;
							}

							DataGridViewColumn col = this.dataGrid.Columns[i];
							col.DefaultCellStyle.Alignment = (value is string) ? DataGridViewContentAlignment.MiddleLeft : DataGridViewContentAlignment.MiddleRight;
						
							// Set Default Text Format
							DataGridViewTextBoxColumn textcol = col as DataGridViewTextBoxColumn;
							if (textcol != null && this._columnInfo[i].ContainsKey("textformat") && this._columnInfo[i]["textformat"].ToLower() != "default") 
							{
								textcol.DefaultCellStyle.Format = this._columnInfo[i]["textformat"];
							}
							else if (textcol != null) 
							{
								if (value is double) {textcol.DefaultCellStyle.Format = "N3";}
								if (value is int) {textcol.DefaultCellStyle.Format = "N0";}
								if (this._columnInfo[i].ContainsKey("dp")) {textcol.DefaultCellStyle.Format = "N" + this._columnInfo[i]["dp"];}
								if (value is DateTime) {textcol.DefaultCellStyle.Format = "d";}
							}
						}
						else
						{
							_allTypesSet = false; // Still more columns to go; value was null
						}
					}
				}

				// Spooled rejects share the queue, so it is flushed only once the rejects table is
				// typed too; a column cannot change its type once the table has rows.
				if (_allTypesSet && this._allTypesSetForRejected) // Now add spooled rows
				{
					this.ClearWaitingForTypeQueue();
				}

				// The per-column flags are reset after each pass. They serve only within the pass,
				// and the next pass, for results or rejects, starts with every column unmarked.
				for (int i = 0; i < _colTypeSet.Length; i++)
				{
					_colTypeSet[i] = false;
				}
			}

			// Add the row or spool it
			if (_allTypesSet)
			{	
				this.AddRow(e);
			}
			else
			{
				// Spool until all values are not null
				if (_queueWaitingForTypeInfo == null)
				{
					_queueWaitingForTypeInfo = new ArrayList();
				}
				_queueWaitingForTypeInfo.Add(e);
			}	

		}

		private bool isDateColumn(string colName)
		{
			// Only names longer than four characters are checked, so "Date" on its own does not
			// match, but "Trade Date" does.
			if (colName.Length > 4)
			{

				colName = colName.ToLower();
				colName = colName.Replace(" ", "");
				colName = colName.Substring(colName.Length - 4);
				if (colName.Equals("date"))
				{
					return true;
				}
			}
			return false;
		}


		private void ClearWaitingForTypeQueue()
		{

			if (_queueWaitingForTypeInfo == null) {return;}

			// Now add the rows
			for (int i = 0; i < _queueWaitingForTypeInfo.Count; i++)
			{
				if (_queueWaitingForTypeInfo[i] is RowFoundEventArgs)
				{
					AddRow((RowFoundEventArgs)_queueWaitingForTypeInfo[i]);
				}
				else
				{
					AddRejectsRow((RejectFoundEventArgs)_queueWaitingForTypeInfo[i]);
				}
			}


			_queueWaitingForTypeInfo = null;
			
		}

		private void AddRow(RowFoundEventArgs e)
		//---------------------------------------------------------------
		//	is adding a new row that is valid (i.e. not one of the rows that
		//	will be deleted)
		//---------------------------------------------------------------
		{						
			object[] newRow = new object[e.Data.Length+1];
			e.Data.CopyTo(newRow,0);
			// The Security object goes in the trailing hidden SymbolRef column, which is added
			// after all the scan columns.
			newRow[newRow.Length-1] = e.Symbol;	//set the reference to the security object
			int scanPosition = this.CurrentRow;
			int currentRowCount = this.RowCount;

			if ((currentRowCount > 0) && (scanPosition > -1) && (this.dataGrid.Rows[this.CurrentRow].Selected == true) )
			{
				string temp = this.dataGrid[0,this.CurrentRow].ToString();		//accessing this value just causes it to scroll a little...seems to help selections revert automatically
			}


			try
			{
				// AcceptChanges makes the new row Unchanged, so it shows in the default view and
				// counts as a live row for the max-rows logic.
				this._dataTable.Rows.Add(newRow).AcceptChanges();
				// The first row would otherwise be selected and become current automatically,
				// which would count as a user selection.
				if (_dataTable.Rows.Count == 1) 
				{
					this.dataGrid.ClearSelection();
					SetCurrentCell(dataGrid, null);
				}
			}
			catch {}

			// Each added row may push the view past MaxRows. The last row in the current sort
			// order is marked Deleted, so the visible count stays at the limit.
			if ((this._resultView.Count > this.MaxRows) && this.MaxRows != -1) 
			{
				this._resultView[this._resultView.Count - 1].Row.Delete();
			}

			// Scroll into view
			try
			{
				this.dataGrid.FirstDisplayedCell = dataGrid[0, 0];
			}
			catch {}
			
		}

		private void AddRejectsRow(RejectFoundEventArgs e)
		//---------------------------------------------------------------
		//	is adding a new row that is valid (i.e. not one of the rows that
		//	will be deleted)
		//---------------------------------------------------------------
		{						
			object[] newRow;
			
			if (e.Data != null)
			{
				// Two extra slots, one for the Reason column and one for SymbolRef; the rejection
				// reason also overwrites the script's second column.
				newRow = new object[e.Data.Length+2];
				e.Data.CopyTo(newRow,0);
				newRow[1] = e.Reason;
				newRow[newRow.Length-1] = e.Symbol;	//set the reference to the security object
			}
			else
			{
				// With no data only the symbol text and reason are filled in. The array is shorter
				// than the column count, so SymbolRef stays empty and GetRejectsSecurities cannot
				// find a Security for this row.
				newRow = new object[this._rejectsTable.Columns.Count - 2];
				newRow[0] = e.Symbol.Symbol;
				newRow[1] = e.Reason;
			}

			int currentRejectCount = this.RowCount;

			if ((currentRejectCount > 0) && (CurrentRow > -1) && (CurrentRow < this.dataGridRejects.RowCount) && (this.dataGridRejects.Rows[this.CurrentRow].Selected == true) )
			{
				string temp = this.dataGridRejects[0,this.CurrentRow].ToString();		//accessing this value just causes it to scroll a little...seems to help selections revert automatically
			}


			try
			{
				this._rejectsTable.Rows.Add(newRow).AcceptChanges();
				if (_rejectsTable.Rows.Count == 1) 
				{
					this.dataGridRejects.ClearSelection();
					SetCurrentCell(this.dataGridRejects, null);
				}
			}
			catch {}

			// Scroll into view
			try
			{
				this.dataGridRejects.FirstDisplayedCell = dataGridRejects[0, 0];
			}
			catch {}
			
		}
		

		private void scanner_ColumnsFound(object sender, DictArrayEventArgs e)
		{

			this._allTypesSet = false;
			this._allTypesSetForRejected = false;
			this._colTypeSet = new bool[e.Data.Length];
			this._columnInfo = e.Data;

			dataGrid.Columns.Clear();
			_dataTable = new DataTable("Results");
			_resultView = _dataTable.DefaultView;
			_unrestrictedView = new DataView(_dataTable);
			// The unrestricted view also includes Deleted rows, so rows trimmed by the max-rows
			// limit stay reachable for symbol lookup and come back when the limit is raised or the
			// sort changes.
			this._unrestrictedView.RowStateFilter = DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent;
									
			dataGridRejects.Columns.Clear();
			_rejectsTable = new DataTable("Rejects");		
			dataGridRejects.DataSource = null;
			dataGridRejects.DataSource = _rejectsTable;

			dataGrid.DataSource = _resultView;

			// Create all the columns (this is done dynamically allowing the rows to be added later
			// as the scan runs)
			int counter = 1;
			foreach (StringDictionary column in e.Data)
			{

				// Add column
				string name = column.ContainsKey("name") ? column["name"] : "Col " + counter.ToString();
				
				string colName = name;
				int duplExt = 0;
				// Duplicate names get a numbered suffix; three columns named "Close" become
				// "Close", "Close 0" and "Close 1".
				while (_dataTable.Columns.Contains(colName))
				{
					colName = name + " " + (duplExt++).ToString();	//make sure no duplicates occur
				}

				_dataTable.Columns.Add(colName);
				_rejectsTable.Columns.Add(colName);

								
				//	Create Regular Column						
				DataGridViewTextBoxColumn cSym,cRej;
			
				// The first column shows the symbol. It is a symbol column over the unrestricted
				// view, so it can resolve the Security even for rows hidden by the row limit.
				if (counter == 1) 
				{
					cSym = new DataGridViewSymbolColumn(_unrestrictedView, e.Data.Length);
					cRej = new DataGridViewSymbolColumn(_unrestrictedView, e.Data.Length);
				}
				else
				{
					cSym = new DataGridViewTextBoxColumn();
					cRej = new DataGridViewTextBoxColumn();
				}

				// In the rejects grid the second column shows the reason for rejection, so it gets
				// the wide width and that header.
				if (counter == 2)
				{
					cSym.Width = (int)(190 * Utils.dpiScale);
					cRej.Width = cSym.Width;
					cRej.HeaderText = "Reason for Rejection";
				}
				else
				{
					cRej.Width = 80;
					cSym.Width = TextRenderer.MeasureText("QQQQQQQQ", Font).Width + 5;
					cRej.HeaderText = name;
				}

				cSym.HeaderText = name;
				cSym.DataPropertyName = colName;
				cRej.DataPropertyName = colName;

				if (dataGrid.Columns.Contains(colName))
				{
					this.dataGrid.Columns.Remove(colName);
				}
				this.dataGrid.Columns.Add(cSym);
				if (this.dataGridRejects.Columns.Contains(colName))
				{
					this.dataGridRejects.Columns.Remove(colName);
				}
				this.dataGridRejects.Columns.Add(cRej);
				counter++;
			}

			// Create symbol column (hidden, with only symbol object)   
			_dataTable.Columns.Add("SymbolRef",typeof(Security));
			// The Reason and SymbolRef columns are added after the script columns, so SymbolRef is
			// always the last column of the rejects table.
			_rejectsTable.Columns.Add("Reason");
			_rejectsTable.Columns.Add("SymbolRef",typeof(Security));
				


			// Apply sorting
			try 
			{
				// Apply it to the main view then the total view (if the property is applied to the main view first, 
				// the sort will actually be 1 item behind when applied to the totals as the sorting is done asynchronously.
				this._resultView.Sort = this._defaultSort;
				// The main view is sorted before the unrestricted view because the sort is applied
				// asynchronously; the other order leaves the unrestricted view one item behind.
				this._unrestrictedView.Sort = this._defaultSort;
			}
			catch (IndexOutOfRangeException)
			{
				MessageBox.Show("Results could not be sorted because the sort column could not be found.\r\n\r\nPossible cause:\r\nThis scan may have been created with an older version\r\nof BullCharts. Try re-setting the scan property.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}


			// Now apply filtering
			UpdateDataTableSettings();


			this.SelectRow(-1);
			this.dataGrid.Refresh();
		}

		private void scanner_RowFound(object sender, RowFoundEventArgs e)
		{
			if (!this._isScanning) {return;} // Called after scan has stopped
			_queue.Add(e);
			timerProcessQueue.Enabled = true;
		}
		private void scanner_RejectFound(object sender, RejectFoundEventArgs e)
		{
			if (!this._isScanning) {return;} // Called after scan has stopped
			_queue.Add(e);
			timerProcessQueue.Enabled = true;
		}

		private void scanner_ScanComplete(object sender, ScanCompleteEventArgs e)
		{			
			// The pending queue is processed first and then the spooled rows are flushed, so rows
			// still waiting when the scan stops are not lost. This runs before _isScanning is
			// cleared, because the Process_ methods ignore rows once it is false.
			this.ProcessQueue();
			this.ClearWaitingForTypeQueue();

			this._isScanning = false;

			if (this.ScanComplete != null)
			{						
				string tempSymbol = "";	

				// Rank follows the grid's current order, starting at 1, and is written into each
				// Security's Comment.
				for (int i = 0; i < this.dataGrid.Rows.Count; i++) //Add RANK to table				
				{
					tempSymbol = dataGrid.Rows[i].Cells[0].Value.ToString();
					Security symbol = e.SecList.FindSecurity(tempSymbol);
					if (symbol != null)
					{
						symbol.Comment = "RANK:" + (i+1);
					}
				}

				// Securities without a rank never made it into the grid (filtered or trimmed), so
				// they are removed from the list before ScanComplete is raised.
				if (e.SecList.Count != this.dataGrid.Rows.Count) //only select the securities that have been added to the grid
				{
					List<Security> secs = new List<Security>();
					foreach (Security security in e.SecList)
					{
						if(security.Comment.IndexOf("RANK:") == -1)
						{
							secs.Add(security);
						}
					}
					foreach (Security security in secs)
					{
						e.SecList.Remove(security);
					}
				}

				this.ScanComplete(this, e);
			}
			_scanner = null;

			if (this.SelectedIndex == -1 && this.RowCount > 0)
			{
				this.SelectedIndex = 0;
			}

			this.Cursor = _oldCursor;
			this.dataGrid.Focus();
			this.dataGrid.Cursor = _oldCursor;
			this.dataGridRejects.Cursor = _oldCursor;

			this.dataGridRejects.ClearSelection();
			SetCurrentCell(dataGrid, null);

			BelbeNix.Common.DButils.updateBullstoreInUse(false);
		}

		private void scanner_StatusUpdated(object sender, EventArgs e)
		{
			if (_scanner != null) // In threaded environments, may have cancelled before event received.
			{
				_status = _scanner.Status;
				// Rows arrive on a worker thread and are only queued here; timerProcessQueue
				// drains them on the UI thread in batches every 150ms, so the grid is never
				// touched off the UI thread.
				if (StatusChanged != null) {this.StatusChanged(this, e);}
			}
		}

		private void scanner_ScanProgressed(object sender, ProgressEventArgs e)
		{
			if (ScanProgressed != null) 
			{
				this.ScanProgressed(this, e);
			}			
		}

		#endregion

		#region Row Selection

		private void OnSymbolChanged(Security symbol)
		{
			this._currentSymbol = symbol;
			DateTime now = DateTime.Now;
			// Symbol changes closer together than the timer interval (400ms) are held back. Only
			// the last one is raised when the timer fires, so holding an arrow key does not redraw
			// the chart for every row.
			if (now - _symbolLastChanged < new TimeSpan(0, 0, 0, 0, this.timerSymbolChange.Interval))
			{
				timerSymbolChange.Stop();
				timerSymbolChange.Start();
			}
			else
			{
				timerSymbolChange.Stop();
				if (this.SymbolChanged != null) {this.SymbolChanged(this, new SymbolChangedEventArgs(symbol));}
			}

			_symbolLastChanged = now;
		}

		private void timerSymbolChange_Tick(object sender, EventArgs e)
		{
			_symbolLastChanged = DateTime.Now;
			timerSymbolChange.Stop();
			if (this.SymbolChanged != null)
			{
				this.SymbolChanged(this, new SymbolChangedEventArgs(CurrentSymbol));
			}
		}

		private int CurrentRow
		//-----------------------------------------------
		//	Returns the current position within the currently applied fiter
		//-----------------------------------------------
		{
			get {return _currentRow;}
		}

		/// <summary>
		/// Returns the number of symbols available in the DataGrid
		/// </summary>
		public int RowCount
		{
			get {return ((DataView)dataGrid.DataSource).Count;}				
		}

		/// <summary>
		/// Index of the selected row or -1 if nothing is selected. The index refers to the row in the grid (any sorting or filtering applied)
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex
		{
			get {return _currentRow;}
			set {this.SelectRow(value);}
		}

		public Security CurrentSymbol
		{
			get 
			{
				if (this._currentSymbol != null) {return this._currentSymbol;}
				
				if (this.RowCount > 0) 
				{
					return SymbolAtRow(0);
				}

				return null;
			}
		}

		public Security SelectAndGetSecurity()
		{
			if (this._currentSymbol == null && this.RowCount > 0)
			{
				SelectRow(0);
			}
			return this.CurrentSymbol;
		}

		private Security SymbolAtRow(int row)
		// -----------------------------------------------------------------
		//	Returns null if an exception was thrown during the lookup, most 
		//	likely due to being out of bounds of the databse.
		//  MEMORY MANAGEMENT: Do not destroy the symbol !
		// -----------------------------------------------------------------
		{
			try
			{
				// The lookup goes through the unrestricted view, so a row index in the grid maps
				// to the same Security only while both views share one sort; timerSort keeps them
				// in step.
				return (Security)this._unrestrictedView[row].Row[this.SecurityColumnIndex];
			}
			catch 
			{
				return null;
			}
		}

		private void SelectRow(int row)
		{
			SelectRow(row, true);
		}

		private void SelectRow(int rowIndex, bool notify)
		//-----------------------------------------------
		//	Ensures the given row is the one highlighted
		//  Then positions at the item so that user can see it on screen
		//	@position index of symbol within data table
		//-----------------------------------------------
		{
			_currentRow = rowIndex;

			if (rowIndex == -1) // No row is currently selected
			{
				this._currentSymbol = null;
				this.dataGrid.ClearSelection();
				return;
			}

			if (this.RowCount == 0) {return;} // no symbols, can't select anything

			// ensure the parameter selects an actual row in the source dataset: row = greater than 0 and less than the number of rows available
			rowIndex = Math.Max(0, Math.Min(RowCount-1, rowIndex));

			// select the row
			try 
			{				
				// Ctrl toggles the row. Shift selects the range from the last clicked row, or from
				// row 0 if there is none. Any other click selects just this row.
				if (Control.ModifierKeys == Keys.Control) // Handle control-click
				{
					if (this.dataGrid.Rows[rowIndex].Selected) {this.dataGrid.Rows[rowIndex].Selected = false;}
					else
					{
						this.SetCurrentCell(this.dataGrid, this.dataGrid.Rows[rowIndex].Cells[0]);
					}
				}
				else if (Control.ModifierKeys == Keys.Shift) // Handle shift-click
				{
					this.SetCurrentCell(this.dataGrid, this.dataGrid.Rows[rowIndex].Cells[0]);
					dataGrid.ClearSelection();
					int lastClick = _lastClickRow > -1 ? _lastClickRow : 0;
					int start = Math.Min(lastClick, rowIndex);
					int end = Math.Max(lastClick, rowIndex);
					for (int i = start; i <= end; i++)
					{
						dataGrid.Rows[i].Selected = true;
					}

				} // End of shift-click handling
				else // Normal click - select the row
				{
					this.dataGrid.ClearSelection();
					this.dataGrid.Rows[rowIndex].Selected = true;
					this.SetCurrentCell(this.dataGrid, this.dataGrid.Rows[rowIndex].Cells[0]);
				}

				// The shift-click anchor is kept unchanged by shift-clicks, so repeated
				// shift-clicks extend from the same row.
				if (Control.ModifierKeys != Keys.Shift)
				{
					_lastClickRow = rowIndex;
				}
			}
			catch {}
			
			// Fire event
			if (notify)
			{
				try
				{
					OnSymbolChanged(SymbolAtRow(rowIndex));
				}
				catch {} // do not redraw chart/indicators if this failed
			}
		}

		/// <summary>
		/// Highlights the next row
		/// </summary>
		/// <param name="loop">If set to true and reaches the last symbol, will highlight and fire event on the first symbol</param>
		/// <returns>True if there are more symbols remaining</returns>
		public bool SelectNextRow(bool loop)
		{
			if (this.RowCount > 0)
			{
				if (CurrentRow < this.RowCount -1)
				{
					// With a row limit, moving down stops at the last visible row, MaxRows-1, even
					// if more rows exist.
					if ((CurrentRow < this.MaxRows -1) || (this.MaxRows == -1)) // check if showing limited rows (e.g. top 10)
					{
						SelectRow(CurrentRow+1);
						return CurrentRow < RowCount -1;
					}
				}

				// Looping wraps only from the absolute last row, not from the last row within
				// MaxRows.
				if (loop && CurrentRow == RowCount -1) // Loop at end back to start
				{
					SelectRow(0);
					return CurrentRow < RowCount -1;
				}
			}

			return false;
		}

		/// <summary>
		/// Highlights the previous row
		/// </summary>
		/// <param name="loop">If set to true and reaches the first symbol, will highlight and fire event on the last symbol</param>
		/// <returns>True if there are more symbols remaining</returns>
		public bool SelectPrevRow(bool loop)
		{
			if (this.RowCount > 0 && CurrentRow > 0)
			{
				SelectRow(CurrentRow-1);
				return true;
			}

			if (loop && RowCount > 1 && CurrentRow == 0)
			{
				SelectRow(RowCount -1);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Because of the DataGridView bug, or at least unexplained behaviour, the current cell does not get hightlighted
		/// when either the focus is lost or the grid is scrolled outside the window. The following method fixes this by
		/// reapplying the row selection after setting the 'current cell' property.
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="cell"></param>
		private void SetCurrentCell(DataGridView grid, DataGridViewCell cell)
		{
			// Setting CurrentCell clears the multi-row selection, so the selected indexes are
			// recorded first and selected again afterwards.
			Collection<int> selectedRows = new Collection<int>();
			foreach (DataGridViewRow row in grid.SelectedRows)
			{
				selectedRows.Add(row.Index);
			}

			grid.CurrentCell = cell;

			foreach (int i in selectedRows)
			{
				grid.Rows[i].Selected = true;
			}
		}

		public void SelectAll()
		{
			if (!this.ViewRejects)
			{
				// Iterate through all loaded items
				int rowCount = RowCountInResultGrid;
				for (int i = 0; i < rowCount; i++)
				{
					// Select items
					this.dataGrid.Rows[i].Selected = true;
				}
			}
		}

		public void SelectAllSameColor()
		{
			SecurityList rows = GetSecurities(true);
			
			// If every selected row has one colour, all visible rows of that colour are selected.
			// Otherwise the selection is cleared.
			if (rows == null || rows.Count == 0) {return;}
			
			// Get first color and compare with all others
			bool allMatched = true;
			Color color = rows[0].DisplayColor;
			foreach (Security security in rows)
			{
				Color checkColor = security.DisplayColor;
				if (checkColor.ToArgb() != color.ToArgb())
				{
					allMatched = false;
					break;
				}
			}
			if (allMatched)
			{
				// Select all in target color
				DataTable table = this._dataTable;
				int symbolCol = this._dataTable.Columns.IndexOf("SymbolRef");
				int rowCount = RowCountInResultGrid;
				for (int i = 0; i < rowCount; i++)
				{
					if (table.DefaultView[i][symbolCol] is Security)
					{
						Color checkColor = ((Security)table.DefaultView[i][symbolCol]).DisplayColor;
						if (checkColor.ToArgb() == color.ToArgb())
						{
							this.dataGrid.Rows[i].Selected = true;
						}
						else
						{
							this.dataGrid.Rows[i].Selected = false;
						}
					}
					else
					{
						this.dataGrid.Rows[i].Selected = false;
					}
				}
			}
			else // Deselect all
			{			
				foreach (DataGridViewRow row in this.dataGrid.SelectedRows)
				{
					row.Selected = false;
				}
			}		
		}

		#endregion

		#region Sorting and filtering
		
		/// <summary>
		/// Handles the sort timer event. Every 10ms this tests to see if the sort order of the temporary
		/// dataset (which contains all rows/symbols) and dataset (which contains only those within the 'maxrows' limit)
		/// are the same. IF they're not the same, then the database has just been sorted (by user or defaul), and the
		/// symbol lookups is incorrect. So if they are different, filtering is again applied to the results, and if the selected
		/// symbol is visible, it is again reselected
		/// </summary>
		private void timerSort_Tick(object sender, EventArgs e)
		{
			if (_dataTable == null || _resultView == null || _unrestrictedView == null) {return;}
			// The grid sorts the main view when a header is clicked, but the unrestricted view
			// keeps its old sort until the max-rows filter is run again. The timer keeps polling
			// until the two sorts differ, then reapplies the filter.
			if (_unrestrictedView.Sort != _resultView.Sort)
			{
				timerSort.Enabled = false;
				this.FilterForMaxRows();

				// Select the symbol. Sorting may have rearranged rows.
				if (this._currentSymbol != null)
				{
					// The current symbol is only searched for among the displayed rows; if it has
					// scrolled out of view it is not reselected.
					for (int i = 0; i < this.dataGrid.DisplayedRowCount(false); i++)
					{
						if (_currentSymbol.Equals(SymbolAtRow(i)))
						{
							SelectRow(i, false);
							break;
						}
					}
				}
			}
		}

		#endregion

		#region DataGrid Events
		private void Control_MouseDown(object sender, MouseEventArgs e)
		{
			if (MouseClick != null) {MouseClick(sender, e);}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Bubble up
			Control_MouseDown(this, e);
		}

		public void CopySymbolsToClipboard(bool selectedOnly)
		{
			bool rejectsTab = this.tabStrip.SelectedTab == this.tabRejects;
			int securityCol = this.SecurityColumnIndex;
			if (rejectsTab)
			{
				this.dataGridRejects.CopySymbolsToClipboard(false, 0);
			}
			else
			{
				this.dataGrid.CopySymbolsToClipboard(selectedOnly, securityCol);
			}			

		}

		public string GetResultString(bool rejects, bool selectedOnly, bool useCSVFormat)
		{
			if (!rejects)
			{
				return this.dataGrid.GetGridString(selectedOnly, useCSVFormat);
			}
			else
			{
				return this.dataGridRejects.GetGridString(false, useCSVFormat);
			}
		}

		public string GetXMLResultString(bool rejects, bool selectedOnly)
		{
			if (!rejects)
			{
				return this.dataGrid.GetGridXMLString(selectedOnly);
			}
			else
			{
				return this.dataGridRejects.GetGridXMLString(false);
			}
		}


		/// <summary>
		/// Encodes a csv cell as follows (based on the standard under RFC4180 (http://tools.ietf.org/html/rfc4180):
		///		If value does not contain a comma, the value left unchanged.
		///		- If value contains a comma, then return "value" i.e. wrapped in double quotes, with inner double quotes doubled
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string CsvEncode(string value)
		{
			// Only values containing a comma are quoted, and any inner quotes are then doubled; a
			// value with quotes but no comma is returned as it is.
			if (value.IndexOf(",") == -1) {return value;}
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		public void CopyToClipBoard(bool selectedRowsOnly)
		{
			Clipboard.SetDataObject(this.GetResultString(this.tabStrip.SelectedTab == this.tabRejects, selectedRowsOnly, false));
		}


		private void tabStrip_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.CheckSystemShortCutKey(e);
		}

		private void tabStrip_SelectedTabChanged(object sender, DevComponents.DotNetBar.TabStripTabChangedEventArgs e)
		{
			this.ViewRejects = (e.NewTab == this.tabRejects);
			if (this.SelectedTabChanged != null) {this.SelectedTabChanged(sender, e);}
		}

		private void dataGridRejects_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.C && e.Control)
			{
				this.SystemShortCutKey(e);
			}
		}

		private void dataGridRejects_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.G:
				case Keys.N:
				case Keys.O:
				case Keys.P:
				case Keys.F4: 
					if (e.Control) {this.SystemShortCutKey(e);}
					break;

				case Keys.F1:
				case Keys.F6: 
				case Keys.F8: 
				case Keys.F9: 
				case Keys.F11: 
					this.SystemShortCutKey(e);
					break;
				
			}
		}

		private void dataGridRejects_KeyDownEx(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Bubble up
			if (this.KeyDownEx != null)
			{
				if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract)
				{
					this.KeyDownEx(this, e);
				}
			}
			e.Handled = true;
		}

		private void dataGridRejects_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && ShowContextMenu != null)
			{
				ShowContextMenu(this, EventArgs.Empty);
			}
			else
			{
				DataGridView.HitTestInfo hit = this.dataGridRejects.HitTest(e.X, e.Y);																					
				this.dataGridRejects.ClearSelection();
				if (hit.RowIndex > -1 && hit.RowIndex < this.dataGridRejects.Rows.Count)
				{
					this.dataGridRejects.Rows[hit.RowIndex].Selected = true;
				}
			}

		}
		private void dataGridRejects_SelectionChanged(object sender, EventArgs e)
		{
		}


		private void dataGrid_MouseUpEx(object sender, MouseEventArgs e)
		{
			this._dragArmed = false;
			_dragSymbol = null;
			_dragStart = Point.Empty;
			CellContextMenuEventArgs cellMenuArgs = null;

			DataGridView.HitTestInfo hit = this.dataGrid.HitTest(e.X, e.Y);
			if (e.Button == System.Windows.Forms.MouseButtons.Left &&
				hit.Type == DataGridViewHitTestType.ColumnHeader)
			{
				timerSort.Enabled = true;
			}

			if (hit.Type == DataGridViewHitTestType.Cell)
			{
				//select the cell
				if (e.Button == MouseButtons.Right)
				{
					if (!this.dataGrid.Rows[hit.RowIndex].Selected)
					{
						SelectRow(hit.RowIndex);
					}

					// On right click, show shortcut menu for cell
					cellMenuArgs = new CellContextMenuEventArgs(this.dataGrid[0, hit.RowIndex].ToString(), this.dataGrid[hit.ColumnIndex, hit.RowIndex].ToString(), hit.RowIndex, hit.ColumnIndex);
				}
				else if (e.Button == MouseButtons.Left)
				{					
					SelectRow(hit.RowIndex);				
				}
			}

			if (cellMenuArgs != null)
			{
				if (CellContextMenu != null) {CellContextMenu(this, cellMenuArgs);}
			}
			else if (e.Button == MouseButtons.Right) 
			{
				// Popup general scan results menu
				if (ShowContextMenu != null) {ShowContextMenu(this, EventArgs.Empty);}
			}			
		}

		private void dataGrid_MouseDownEx(object sender, MouseEventArgs e)
		{
			if (CancelFlipper != null) {CancelFlipper(this, EventArgs.Empty);}

			_dragStart = new Point(e.X, e.Y);
			if (this.dataGrid.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.Cell)
			{
				_dragArmed = false;
				_dragSymbol = this.CurrentSymbol;
			}

			Control_MouseDown(sender, e);
		}

		private void dataGrid_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this._dragArmed && _dragSymbol != null)
			{				
				if (Helpers.CanStartDrag(this._dragStart, e.X, e.Y))
				{
					this._dragArmed = true;
					DataObject data = new DataObject();
					data.SetData(this.GetSecurities(true));
					this.DoDragDrop(data, DragDropEffects.Copy);
				}
			}
		}

		private void dataGrid_KeyDownEx(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.dataGrid_KeyDown(sender, e);
		}

		private void dataGrid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Numeric keys 
			if (e.Control && ((e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D7) || ((e.KeyCode >= Keys.NumPad1 && e.KeyCode <= Keys.NumPad7))))
			{
				switch (e.KeyCode)
				{
					case Keys.D1:
					case Keys.NumPad1:
						this.ApplyColor(Color.Empty);
						return;
					case Keys.D2:
					case Keys.NumPad2:
						this.ApplyColor(Color.FromArgb((int)this.colorList[0]));
						return;
					case Keys.D3:
					case Keys.NumPad3:
						this.ApplyColor(Color.FromArgb((int)this.colorList[1]));
						return;
					case Keys.D4:
					case Keys.NumPad4:
						this.ApplyColor(Color.FromArgb((int)this.colorList[2]));
						return;
					case Keys.D5:
					case Keys.NumPad5:
						this.ApplyColor(Color.FromArgb((int)this.colorList[3]));
						return;
					case Keys.D6:
					case Keys.NumPad6:
						this.ApplyColor(Color.FromArgb((int)this.colorList[4]));
						return;
					case Keys.D7:
					case Keys.NumPad7:
						this.ApplyColor(Color.FromArgb((int)this.colorList[5]));
						return;
				}
				return;
			}

			switch (e.KeyCode)
			{
				// Keys that should move the current position
				case Keys.Prior:
				case Keys.Next:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:	
					
					if (Control.ModifierKeys == Keys.Control)
					{
						this.dataGrid.ClearSelection();
					}

					if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right) 
					{
						this.SelectNextRow(true);
						// Every key that is handled jumps to the Space case, which raises
						// KeyDownEx and marks the key as handled so the grid's own navigation does
						// not run as well.
						goto case Keys.Space;
					}
					else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
					{
						this.SelectPrevRow(true);
						goto case Keys.Space;
					}
					else if (e.KeyCode == Keys.Home)
					{
						this.SelectRow(0);
						goto case Keys.Space;
					}
					else if (e.KeyCode == Keys.End)
					{
						if (this.MaxRows == -1) {this.SelectRow(this.RowCount - 1);}
						else {this.SelectRow(Math.Min(this.MaxRows-1, this.RowCount - 1));}
						goto case Keys.Space;
					}
					else if (e.KeyCode == Keys.Prior) 
					{
						this.SelectRow(Math.Max(0, CurrentRow - dataGrid.DisplayedRowCount(false)));
						goto case Keys.Space;
					}
					else if (e.KeyCode == Keys.Next)
					{
						if (this.MaxRows == -1) {this.SelectRow(Math.Min(this.RowCount-1, CurrentRow + dataGrid.DisplayedRowCount(false)));}
						else {this.SelectRow(Math.Min(this.MaxRows-1, Math.Min(this.RowCount - 1, CurrentRow + dataGrid.DisplayedRowCount(false))));}
						goto case Keys.Space;
					}
					goto case Keys.Space; // Default behaviour; do nothing more
					

				case Keys.A:
					if (e.Control == true && e.Shift == true)
					{
						this.SelectAllSameColor();
					}
						
					goto case Keys.Space; // Default behaviour; do nothing more

				case Keys.C:
				case Keys.G:
				case Keys.N:
				case Keys.O:
				case Keys.P:
				case Keys.F4: 
					if (e.Control) {this.SystemShortCutKey(e);}
					goto case Keys.Space;
			
				case Keys.F1:
				case Keys.F6: 
				case Keys.F8: 
				case Keys.F9: 
				case Keys.F11: 
					this.SystemShortCutKey(e);
					goto case Keys.Space;

				default:
					e.Handled = false;
					return;

					// Keys that should not move the current position
				case Keys.Space:
				case Keys.Add:
				case Keys.Subtract:
					// Navigation and +/- keys stop the flipper; Space does not, since Space is
					// passed on through KeyDownEx.
					if (CancelFlipper != null && e.KeyCode != Keys.Space) {CancelFlipper(this, EventArgs.Empty);}
					if (this.KeyDownEx != null)
					{
						if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract) 
						{
							this.KeyDownEx(this, e);
						}
					}
					e.Handled = true;
					return;
			}
		}

		private void dataGrid_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{			
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && LaunchLinkedWindow != null) 
			{
				LaunchLinkedWindow(this, EventArgs.Empty);
			}
		}

		private void dataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			Security security = this.SymbolAtRow(e.RowIndex);
			
			if (security == null) {return;}
			
			Color color = security.DisplayColor;
			// Uncoloured rows get a null style, so a colour removed by ApplyColor does not stay
			// behind on a row.
			if (color != Color.Empty)
			{
				this.dataGrid.Rows[e.RowIndex].DefaultCellStyle.BackColor = color;
				this.dataGrid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = BelbeNix.Common.Utils.ContrastColor(color, false);
				this.dataGrid.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = color;
				this.dataGrid.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = BelbeNix.Common.Utils.ContrastColor(color, true);
			}
			else
			{
				this.dataGrid.Rows[e.RowIndex].DefaultCellStyle = null;
			}
		}

		private void dataGrid_DataSourceChanged(object sender, EventArgs e)
		{
			_lastClickRow = -1;
		}

		#endregion

		#region Alerts

		protected override void OnKeyDown(KeyEventArgs e)
		{
			this.CheckSystemShortCutKey(e);
		}
		
		public void AcceptKeyDown(KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		private void CheckSystemShortCutKey(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.C:
				case Keys.G:
				case Keys.N:
				case Keys.O:
				case Keys.P:
				case Keys.F4: 
					if (e.Control) {this.SystemShortCutKey(e);}
					break;

				case Keys.F1:
				case Keys.F6: 
				case Keys.F8: 
				case Keys.F9: 
				case Keys.F11: 
					this.SystemShortCutKey(e);
					break;

				case Keys.Space:
				case Keys.Add:
				case Keys.Subtract:
					if (KeyDownEx != null)
					{
						KeyDownEx(this, e);
					}
					break;

			}
		}

		private void SystemShortCutKey(System.Windows.Forms.KeyEventArgs e)
		{			
			//find if this instance was launched directly (i.e. if the parent form
			//was an MDI child, assume this instance was launched fomr that form...thus, command will be send to BullChartsBrowser when triggered)
			if (this.Parent is System.Windows.Forms.Form)
			{
				if (((System.Windows.Forms.Form)Parent).MdiParent == null)
				{
					if (this.SysShortCutKeyEventHandler != null)
					{
						ShortCutKeyEventArgs ret = null;
						// Ctrl+F4 is looked up under the "ctrl"-prefixed key; the other keys are
						// looked up by key name alone.
						if (e.KeyCode == System.Windows.Forms.Keys.F4 && e.Control)
						{
							ret = (ShortCutKeyEventArgs)this._keyTable["ctrl" + e.KeyCode.ToString()];
						}
						else
						{
							ret = (ShortCutKeyEventArgs)this._keyTable[e.KeyCode.ToString()];
						}

						if (ret != null) {this.SysShortCutKeyEventHandler(this, ret);}
					}
				}
			}
		}


		private void BuildHashtable()
		//---------------------------------------------
		//	Hashtable of shortcut keys and the ID's to
		//	pass to the parent when triggered
		//
		//	SOURCE window defines the MEANING and VALID of a key
		//	The parent DECIDES whether the key is applied
		//---------------------------------------------
		{
			this._keyTable = new Hashtable();

			this._keyTable.Add(Keys.C.ToString(), new ShortCutKeyEventArgs("GlobalCopy","formchild"));
			this._keyTable.Add(Keys.G.ToString(), new ShortCutKeyEventArgs("MdiGetLatestData","formmdi"));
			this._keyTable.Add(Keys.N.ToString(), new ShortCutKeyEventArgs("MdiNewChartPrompt","formmdi"));
			this._keyTable.Add(Keys.O.ToString(), new ShortCutKeyEventArgs("MdiOpen","formmdi"));
			this._keyTable.Add(Keys.P.ToString(), new ShortCutKeyEventArgs("FormPrint","formchild"));
			
			this._keyTable.Add("ctrl" + Keys.F4.ToString(), new ShortCutKeyEventArgs("MdiClose","formmdi"));
			this._keyTable.Add(Keys.Delete.ToString(), new ShortCutKeyEventArgs("ChartDeleteAll","formchild"));
			this._keyTable.Add(Keys.X.ToString(), new ShortCutKeyEventArgs("ChartCrosshair","formchild"));

			this._keyTable.Add(Keys.F1.ToString(), new ShortCutKeyEventArgs("MdiHelpBullCharts","formmdi"));
			this._keyTable.Add(Keys.F6.ToString(), new ShortCutKeyEventArgs("MdiSymbolManager","formmdi"));
			this._keyTable.Add(Keys.F8.ToString(), new ShortCutKeyEventArgs("MdiScanManager","formmdi"));
			this._keyTable.Add(Keys.F9.ToString(), new ShortCutKeyEventArgs("MdiMaximiseWindow","formmdi"));
			this._keyTable.Add(Keys.F11.ToString(), new ShortCutKeyEventArgs("MdiMultiMonitor","formmdi"));
		}

		#endregion

		#region Styling and filtering

		private void UpdateDataTableSettings()
		{
			if (_dataTable != null)
			{
				DataView view = _resultView;

				if (_matchAllCriteria)
				{
					// With match-all, only rows scoring exactly 100 are shown; the same filter
					// goes on the unrestricted view so both views hold the same rows.
					view.RowFilter = "Score=100";
				}
				else 
				{
					view.RowFilter = "";
				}

				this._unrestrictedView.RowFilter = view.RowFilter;
			}
		}


        /// <summary>
        /// Applies the row limit and the sort column and direction of the current scan.
        /// </summary>
		public void ApplyDefaultSort()
		{
			if (this.Scan != null)
			{
				this.MaxRows = this.Scan.LimitRows;
				this._defaultSort = "["+this.Scan.SortColumn+"]";
				if (_scan.SortDirection == SortDir.Descending)
				{
					this._defaultSort +=" DESC";
				}

			}
		}

		public void SortBySecurity()
		{
			this._unrestrictedView.Sort = "";
			this._resultView.Sort = "";
			// Both sorts are cleared first so the new sort is applied even when it is the same
			// string as before.
			this._unrestrictedView.Sort = "SymbolRef";
			this._resultView.Sort = "SymbolRef";
			this.dataGrid.Refresh();
		}

		public void SortByColumns(string columnName)
		{
			if (!this._dataTable.Columns.Contains(columnName)) {return;}

			string tempSortStr = columnName;
			if (this.dataGrid.SortOrder == SortOrder.Ascending)
			{
				tempSortStr += " ASC";
			}
			else if (this.dataGrid.SortOrder == SortOrder.Descending)
			{
				tempSortStr += " DESC";
			}
			
			this._unrestrictedView.Sort = tempSortStr;
			this._resultView.Sort = tempSortStr;
			this.dataGrid.Refresh();
		}

        /// <summary>
        /// Method returns all the securities within the (optionally) selected rows.
        /// Uses the row positions
        /// Can be used for the purposes of finding all selected securities or those that have matched a certain column criterion (e.g. "Signal" or "Rank")
        /// </summary>
        /// <param name="selectedOnly">IF set to false, ignores selection</param>        
        /// <returns></returns>
        public SecurityList GetSecurities(bool selectedOnly)
        {

            DataTable table = this._dataTable;
            int securityCol = this.SecurityColumnIndex;

            SecurityList symbols = new SecurityList();
            int rowCount = RowCountInResultGrid;
            for (int i = 0; i < rowCount; i++)
            {
                if (!selectedOnly || this.dataGrid.Rows[i].Selected)
                {
                    if (table.DefaultView[i][securityCol] is Security)
                    {
                        symbols.Add((Security)table.DefaultView[i][securityCol]);
                    }
                }
            }
            return symbols;
        }

		/// <summary>
		/// Method returns all the securities within the selected rows (optionally) of the rejects.
		/// Can be used for the purposes of finding all selected securities or those that have matched a certain column criterion (e.g. "Signal" or "Rank")
		/// </summary>
		/// <param name="selectedOnly">IF set to false, ignores selection</param>
		public SecurityList GetRejectsSecurities(bool selectedOnly)
		{
			DataTable table = this._rejectsTable;
			
			// The Security column defaults to the last column, and is taken from the first row
			// that has one when rows exist.
			int securityCol = this._rejectsTable.Columns.Count - 1;
			if (this._rejectsTable.Rows.Count > 0)
			{
				DataRow row = this._rejectsTable.Rows[0];
				for (int i = 0; i < this._rejectsTable.Columns.Count; i++)
				{
					if (row[i] is Security)
					{
						securityCol = i;
						break;
					}
				}
			}

			SecurityList symbols = new SecurityList();
			int rowCount = this._rejectsTable.Rows.Count;
			for (int i = 0; i < rowCount; i++)
			{
				if (!selectedOnly || dataGridRejects.Rows[i].Selected)
				{
					DataRow row = this._rejectsTable.Rows[i];
					if (table.DefaultView[i][securityCol] is Security)
					{
						symbols.Add((Security)table.DefaultView[i][securityCol]);
					}
				}
			}
			return symbols;
		}

		/// <summary>
		/// Applies sorting to the main dataview, then filters it based on max rows
		/// </summary>
		private void FilterForMaxRows()
		{
			if (_dataTable == null || _resultView == null || _unrestrictedView == null) {return;}

			this._unrestrictedView.Sort = this._resultView.Sort;
			
			this.dataGrid.SuspendLayout();
			// The grid is detached and the main view left unsorted while rows are deleted or
			// restored, so the grid does not rebind on every row state change; the sort is put
			// back afterwards.
			this.dataGrid.DataSource = null;
			this._resultView.Sort = "";

			for (int i = 0; i < this._unrestrictedView.Count; i++)
			{
				DataRow row = this._unrestrictedView[i].Row;
				// Rows past MaxRows in unrestricted order are marked Deleted, not removed, and
				// rows inside the limit are restored with RejectChanges. With MaxRows 10 and 25
				// rows, positions 10 to 24 are hidden and 0 to 9 shown.
				if (i >= this.MaxRows && this.MaxRows > -1)
				{
					if (row.RowState != DataRowState.Deleted)
					{
						row.Delete();
					}
				}
				else 
				{
					if (row.RowState == DataRowState.Deleted)
					{
						row.RejectChanges();
					}
				}
			}

			this._resultView.Sort = this._unrestrictedView.Sort;
			this.dataGrid.DataSource = this._resultView;
			this.dataGrid.ResumeLayout();
		}

		public void ApplyColor(Color color)
		{
			DataTable table = this._dataTable;
			int securityCol = this.SecurityColumnIndex;


			// Apply colors
			foreach (DataGridViewRow row in this.dataGrid.SelectedRows)
			{
				if (row.Index < table.Rows.Count && table.DefaultView[row.Index][securityCol] is Security)
				{
					((Security)table.DefaultView[row.Index][securityCol]).DisplayColor = color;
				}
			}

			// With a sort by security the views are sorted again, so the rows move to their new
			// places after the colour change.
			if (this._resultView.Sort == "SymbolRef") 
			{
				this.SortBySecurity();
			}
			else
			{
				this.dataGrid.Refresh();
			}
		}

		#endregion
	}

}
