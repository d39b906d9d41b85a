/*
 * Shows a two-column Name/Value grid describing the chart data under the mouse cursor. The public
 * UpdateData caches the chart, cursor point, date, value and axes, and the private UpdateData
 * rebuilds the rows from that cache. A rebuild writes rows in place from the top through DrawInfo,
 * which advances the _row cursor, and then trims any stale rows. Price plots come first, each
 * followed by the related plots that share its symbol and period, and then every plot not yet
 * shown. Updates can be suppressed and are replayed once suppression is lifted, and preference
 * changes reload the settings and redraw from the same cached state.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using BelbeNix.Collections;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;
using BelbeNix.Data;
using DevComponents.DotNetBar;

namespace BelbeNix.ChartsFramework
{
	public class InfoWindow : UserControl
	{
		#region Private variables

		/// <summary>
		/// Used twice per rebuild: first to detect whether the plots span more than one security,
		/// then reset and set by RenderPlotInfo so the title can name the last security rendered.
		/// </summary>
		private Security _curSecurity = null;
		/// <summary>
		/// True when the first pass meets a second distinct security, which makes the title fall
		/// back to the generic "Info Window".
		/// </summary>
		private bool _multiSymbol = false;
		private bool _usesPlotColors = false;
		private bool _suppressInfoWindowUpdates = false;
		/// <summary>
		/// Set by every public UpdateData call and cleared only when a rebuild actually runs, so an
		/// update requested while suppressed is remembered.
		/// </summary>
		private bool _updatePending = false;
		/// <summary>
		/// Loaded from preferences by LoadPreferences along with the other info window settings.
		/// </summary>
		public bool ClickToUpdate = false;

		private bool _abbrevIndName = true;
		private bool _setRightAlignValue = true; // Value column is right aligned by default

        /// <summary>
        /// Plots already rendered in the current rebuild, including sub-plots and skipped plot
        /// types, so the final pass does not render them a second time.
        /// </summary>
        private ArrayList _displayed = new ArrayList();

		/// <summary>
		/// Index of the next table row to write; DrawInfo overwrites the row here or appends one,
		/// and DeleteUnusedRows removes everything from here on.
		/// </summary>
		int _row = 0;
		/// <summary>
		/// Added to the column padding in CheckSize when the rows overflow the grid and a vertical
		/// scroll bar appears.
		/// </summary>
		int _sbWidth = 0;

		/// <summary>
		/// Cursor state cached by the public UpdateData, so the parameterless UpdateData can
		/// rebuild after a preference change or once suppression ends.
		/// </summary>
		ChartControl _chartCtl = null;
		Point _point;
		DateTime _date;
		double _value;
		TimeAxis _timeAxis = null;
		ValueAxis _valueAxis = null;

		// Application root
		AppRoot _appRoot = null;

		private System.Data.DataSet dataSet;
		private System.Data.DataTable table;
		private System.Windows.Forms.DataGrid grid;
		#endregion

		/// <summary>
		/// The grid must exist (InitializeComponent) before it is double buffered and bound; the
		/// table must be built before the column styles reference it. LoadPreferences runs last, so
		/// the alignment set below uses the field default, and UpdateData reapplies the loaded
		/// preference on every rebuild.
		/// </summary>
		public InfoWindow(AppRoot appRoot)
		{
			InitializeComponent();

			// AutoSize Info Window based on text size
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			// Depends on .Net Framework 2.0 or later
			typeof(DataGrid).InvokeMember("DoubleBuffered", 
				System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, 
				null, grid, new object[]{true});

			_appRoot = appRoot;

			this.SetStyle(ControlStyles.UserPaint, true); 
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.DoubleBuffer, true); 

			// The grid covers the control, so its mouse events are forwarded here to keep the
			// chart's cursor info refreshing while the pointer is over the grid.
			grid.MouseMove += new MouseEventHandler(Control_UpdateCursor);
			grid.MouseEnter += new EventHandler(Control_UpdateCursor);
			grid.MouseLeave += new EventHandler(Control_UpdateCursor);

			// Create data set
			dataSet = new System.Data.DataSet();

			// The name "Data" must match the binding member and the table style's MappingName
			// below.
			table = dataSet.Tables.Add("Data");

			System.Data.DataColumn column = new System.Data.DataColumn();
			column.ColumnName = "Name";
			column.DataType = System.Type.GetType("System.String");
			table.Columns.Add(column);
			column = new System.Data.DataColumn();
			column.ColumnName = "Value";
			column.DataType = System.Type.GetType("System.String");
			table.Columns.Add(column);
			column = new System.Data.DataColumn();
			// Holds each row's colour as the text of its ARGB integer, written by DrawInfo.
			column.ColumnName = "Color";
			column.DataType = System.Type.GetType("System.String");
			table.Columns.Add(column);

			grid.SetDataBinding(dataSet, "Data");

			grid.ReadOnly = true;

			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = "Data";
			ts.AllowSorting = false;
			ts.RowHeadersVisible = false;
			ts.ReadOnly = true;

			DataGridColoredTextBoxColumn nameColumn = new DataGridColoredTextBoxColumn();
			nameColumn.DataTable = table;
			// 2 is the index of the "Color" column, the third column added above.
			nameColumn.ColorCol = 2;
			nameColumn.MappingName = "Name";
			nameColumn.NullText = "";
			ts.GridColumnStyles.Add(nameColumn);

			DataGridColoredTextBoxColumn valueColumn = new DataGridColoredTextBoxColumn();
			valueColumn.DataTable = table;
			valueColumn.ColorCol = 2;
			if (_setRightAlignValue)
			{
				valueColumn.Alignment = HorizontalAlignment.Right;
			}
			else
			{
				valueColumn.Alignment = HorizontalAlignment.Left;
			}
			valueColumn.MappingName = "Value";
			valueColumn.NullText = "";
			ts.GridColumnStyles.Add(valueColumn);

			grid.TableStyles.Add(ts);

			_sbWidth = SystemInformation.VerticalScrollBarWidth;

			BelbeNix.Controls.Themes.ApplyThemes(this );

			// Runs after the columns are styled, so the alignment preference takes effect on the
			// first UpdateData, not here.
			LoadPreferences();
		}

        protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AllowNavigation = false;
			this.grid.AllowSorting = false;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.BackgroundColor = System.Drawing.Color.White;
			this.grid.CaptionVisible = false;
			this.grid.ColumnHeadersVisible = false;
			this.grid.DataMember = "";
			this.grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grid.Name = "grid";
			this.grid.RowHeadersVisible = false;
			this.grid.Size = new System.Drawing.Size(160, 226);
			this.grid.TabIndex = 0;
			this.grid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grid_MouseUp);
			// 
			// InfoWindow
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.grid});
			this.Name = "InfoWindow";
			this.Size = new System.Drawing.Size(160, 226);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
			this.AutoSize = true;	// Permit Info Window to resize according to content
		}
		#endregion

		#region Public methods and properties
		
		/// <summary>
		/// Setting the same value does nothing; turning suppression off while an update is pending
		/// runs that update immediately.
		/// </summary>
		public bool SuppressInfoWindowUpdates
		{
			get
			{
				return _suppressInfoWindowUpdates;
			}
			set
			{
				if (_suppressInfoWindowUpdates == value)
				{
					return;
				}

				_suppressInfoWindowUpdates = value;

				if (_updatePending && !value)
				{
					UpdateData();
				}
			}
		}

		private void LoadPreferences()
		{
			_usesPlotColors = Preferences.InfoWindowUsesPlotColors;
			_abbrevIndName = Preferences.InfoWindowUsesAbbrevations;
			_setRightAlignValue = Preferences.InfoWindowSetRightAlignInValueColumn;
			ClickToUpdate = Preferences.InfoWindowClickToUpdate;
		}

		/// <summary>
		/// Reloads the settings, then rebuilds from the cached cursor state so the new colours,
		/// abbreviations and alignment show at once.
		/// </summary>
		public void PreferencesChanged()
		{
			LoadPreferences();
			UpdateData();
		}

		/// <summary>
		/// After caching, the pending flag stays set if suppression makes the rebuild return early,
		/// and the SuppressInfoWindowUpdates setter replays it later.
		/// </summary>
		public void UpdateData(ChartControl chart, Point cursorPoint, DateTime newDateTime, double newValue, TimeAxis timeAxis, ValueAxis valueAxis)
		{
			_chartCtl = chart;
			_point = cursorPoint;
			_date = newDateTime;
			_value = newValue;
			_timeAxis = timeAxis;
			_valueAxis = valueAxis;

			_updatePending = true;

			UpdateData();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Row order is Cursor, Date, an optional To, then the plot rows. Rows are overwritten from
		/// index 0, and the surplus is removed at the end.
		/// </summary>
		private void UpdateData()
		{
			// Reset the value column to left or right alignment
			grid.TableStyles[0].GridColumnStyles[1].Alignment = this._setRightAlignValue ? HorizontalAlignment.Right : HorizontalAlignment.Left;

			if (SuppressInfoWindowUpdates)
			{
				return;
			}

			_updatePending = false;

			_row = 0;
			// A null chart, as sent by OnMouseLeave, clears every row because _row is 0.
			if (_chartCtl == null)
			{
				Text = "Info Window";
				DeleteUnusedRows();
				return;
			}

			if (_valueAxis != null)
			{
				DrawInfo("Cursor:", _value.ToString(_valueAxis.FormatString));
			}
			if (_timeAxis != null)
			{
				DrawInfo("Date:", _date.ToString(_timeAxis.FormatString)); 
			}

			// The To row appears only for the primary price plot's time axis on weekly or intraday
			// periods, and only when the cursor date exactly equals a bar's start time.
			if (_timeAxis != null && _timeAxis == _chartCtl.Chart.PrimaryPricePlot.TimeAxis)
			{
				if( _timeAxis.Period == Period.Week1 || PeriodInfo.IsIntraDay( _timeAxis.Period ) )
				{
					try
					{
						IntervalDataSet intervals = _chartCtl.Chart.PrimaryPricePlot.DataSet as IntervalDataSet;

						if( intervals != null )
						{
							// Any exception in this lookup is swallowed, so the To row is simply
							// left out.
							int timeIndex = intervals.FindTime( _date, FindMode.Nearest );
							IntervalDataRow row = (IntervalDataRow) ((ArrayList) intervals.Data)[ timeIndex ];

							if( row.Time == _date )
							{
								DrawInfo("To:", row.EndTime.ToString(_timeAxis.FormatString));
							}
						}
					}
					catch
					{
					}
				}
			}

            // Without a time axis no plot rows are built; only the Cursor row, if any, is kept.
            if (_timeAxis == null)
            {
                DeleteUnusedRows();
                return;
            }

            _displayed.Clear();
            _curSecurity = null;
            _multiSymbol = false;

            // Collect the price plots so they are rendered first,
            // each with its related plots, and then the rest
            ArrayList pricePlots = new ArrayList();
            // First pass: for plots from securities A, A, B, _curSecurity goes null→A without
            // flagging, stays A, then B differs from a non-null A and sets _multiSymbol.
            foreach (ChartPane pane in _chartCtl.Chart.ChartPanes)
            {
                foreach ( Plot plot in pane.Widgets.Plots )
                {
                    // Verify multi symbol (if not already determined)
                    if (plot.DataSet.Security != _curSecurity)
                    {
                        // Note: Needs outside of loop first time (at least) as _multiSymbol is false
                        //       This works because _curSecurity is never null otherwise
                        if (_curSecurity != null)
                        {
                            _multiSymbol = true;
                        }
                        
                        _curSecurity = plot.DataSet.Security;
                    }

                    if (plot is PricePlot)
                    {
                        pricePlots.Add(plot);
                    }
                }
            }

            // Cleared so that RenderPlotInfo leaves it holding the security of the last plot
            // actually drawn.
            _curSecurity = null;
            // Each price plot is followed, indented, by the non-price plots whose formula or
            // interval data set has the same symbol and period.
            foreach (Plot pri in pricePlots)
            {
                RenderPlotInfo(pri, false, null);
				foreach (ChartPane pane in _chartCtl.Chart.ChartPanes)
				{
					foreach ( Plot plot in pane.Widgets.Plots )
					{
						if (plot != pri && !(plot is PricePlot))
						{
							if (plot.DataSet is FormulaDataSet && ((DataSet)plot.DataSet).Security.Symbol == pri.DataSet.Symbol && plot.Period == pri.Period)
							{
								RenderPlotInfo(plot, true, null);
							}

							if (plot.DataSet is IntervalDataSet && ((DataSet)plot.DataSet).Security.Symbol == pri.DataSet.Symbol && plot.Period == pri.Period)
							{
								RenderPlotInfo(plot, true, null);
							}
						}
					}
				}
			}

            // Final pass renders, unindented, every plot that the price-plot grouping did not
            // already mark as displayed.
            foreach (ChartPane pane in _chartCtl.Chart.ChartPanes)
			{
				foreach ( Plot plot in pane.Widgets.Plots )
				{
                    if (!_displayed.Contains(plot))    
                    {
                        RenderPlotInfo(plot, false, null);
                    }
				}
			}

            if (_curSecurity == null || _multiSymbol)
            {
                this.Text = "Info Window";
            }
            else
            {
                this.Text = _curSecurity.Symbol + " Info Window";
            }
			DeleteUnusedRows();

			// Auto size columns
			CheckSize();
		}

		/// <summary>
		/// Removes rows at index _row until the count equals _row; for example, 12 rows with _row 8
		/// removes 4. DrawInfo only appends when _row equals the count, so _row never exceeds it.
		/// </summary>
		private void DeleteUnusedRows()
		{
			while (_row != dataSet.Tables[0].Rows.Count)
			{
				dataSet.Tables[0].Rows.RemoveAt(_row);
			}
		}

		/// <summary>
		/// Marks the plot as displayed before any early return, so marker, fill, text and volume
		/// plots are also kept out of the final pass. Indicator plots write a header row (unless
		/// already indented) and then recurse into their sub-plots with themselves as parent.
		/// </summary>
		private void RenderPlotInfo(Plot plot, bool indent, IndicatorPlot indPlot)
		{
            _displayed.Add(plot);

            if (plot is MarkerPlot || plot is FillPlot || plot is TextPlot)
			{
				return;
			}

			DataSet dataSet = plot.DataSet;

			if (dataSet == null)
			{
				return;
			}

			if (plot.ShortName.ToLower() == "volume")
			{
				return;
			}

			if (plot is IndicatorPlot)
			{
				IndicatorPlot ip = (IndicatorPlot) plot;
				if (indent == false)
				{
					DrawInfo(dataSet.Security.Symbol + " " + PeriodInfo.ToString(ChartsUtils.GetPeriod(dataSet)), "");
					indent = true;
				}

				foreach (Plot subPlot in ip.Plots)
				{
					RenderPlotInfo(subPlot, indent, ip);
				}

				return;
			}
			// get the actual plot line time from position sent in
			DateTime datetime = _date;

			// The cursor X is converted to a time in the data set's own period, so plots on other
			// periods read the bar under the pointer.
			if(dataSet is IntervalDataSet)
			{
				//take the position sent in and get datetime of where this is along the timeaxis
				// in the correct period..
				datetime = _timeAxis.TransformPosition(_point.X, ((IntervalDataSet)dataSet).Period);
			}
			else if(dataSet is FormulaDataSet)
			{
				datetime = _timeAxis.TransformPosition(_point.X, ((FormulaDataSet)dataSet).IntervalDataSet.Period);
			}

			int timeIndex = dataSet.FindTime(datetime, FindMode.Nearest);

			// No data after the last date of the plot
			if (timeIndex == -1 || timeIndex == dataSet.Count)
			{
				return;
			}

			if (dataSet.Security != _curSecurity)
			{
				_curSecurity = dataSet.Security;
			}
			
			int column = plot.DataColumn;
			Color color = plot.Pen.Color;
			// White would be invisible on the grid's white background, so it is drawn black.
			if (color == Color.White)
			{
				color = Color.Black;
			}
			string format = plot.ValueAxis.FormatString;

			Plot volPlot = null;
			
			// Picks the last plot named "volume" inside a pane named "volume" (case-insensitive);
			// its pen colour is used for the Volume row.
			foreach (ChartPane pane in _chartCtl.Chart.ChartPanes)
			{
				if (pane.Name.ToLower() == "volume")
				{
					foreach (Plot p in pane.Widgets.Plots)
					{
						if (p.ShortName.ToLower() == "volume")
						{
							volPlot = p;
						}
					}
				}
			}

			// The close column of an interval data set expands into a block: header, Open, High,
			// Low, Close, movement, mid-price and Volume, with Volume formatted "N0".
			if (dataSet is IntervalDataSet && column == IntervalCol.Close)
			{
				IntervalDataSet ids = dataSet as IntervalDataSet;
				DrawInfo(dataSet.Security.Symbol + " " + PeriodInfo.ToString(ids.Period), "");
				DrawInfo("   Open:", dataSet, timeIndex, IntervalCol.Open, color, format);
				DrawInfo("   High:", dataSet, timeIndex, IntervalCol.High, color, format);
				DrawInfo("   Low:", dataSet, timeIndex, IntervalCol.Low, color, format);
				DrawInfo("   Close:", dataSet, timeIndex, IntervalCol.Close, color, format);
				DrawMovement(dataSet, timeIndex, color);
				DrawMidPrice(dataSet, timeIndex, color);

				if (volPlot != null)
				{
					DrawInfo("   Volume:", dataSet, timeIndex, IntervalCol.Volume, volPlot.Pen.Color, "N0");
				}
				else
				{
					DrawInfo("   Volume:", dataSet, timeIndex, IntervalCol.Volume, color, "N0");
				}
			}
			else
			{
				string title = plot.ShortName + ":";
				// Abbreviations apply only to indicator sub-plots: the acronym of the short name
				// plus the parent's arguments with spaces removed, with no colon appended.
				if(_abbrevIndName && indPlot != null)
				{
					title = StringTools.MakeAcronym(plot.ShortName, 6)+indPlot.ArgumentsString.Replace(" ", "");
				}
				

				if(indent == true)
				{
					title = "   " + title;
					DrawInfo(title, dataSet, timeIndex, column, color, format);
				}
				else
				{
					DrawInfo(title, dataSet, timeIndex, column, color, format);
				}
			}
		}

		/// <summary>
		/// For a previous close of 10 and a close of 10.5, the change is 0.500 and the percentage
		/// is 5 × 0.5 / 10 ... more exactly 100 × 0.5 / 10 = 5.000, giving "0.500 5.000%". The
		/// first bar shows "0 0%".
		/// </summary>
		private void DrawMovement(DataSet dataSet, int row, Color color)
		{
			string title = "   M";
			string ret = "0 0%";
			string format = "N3";
			
			const double denominator = 100.0F;

			if(row-1>=0)
			{
				double prevClose = (double)(dataSet[row-1, IntervalCol.Close]);
				double close = (double)(dataSet[row,IntervalCol.Close]);
				
				double change = (close-prevClose);
				double pctChange = (denominator*change)/prevClose;

				ret = change.ToString(format)+" "+pctChange.ToString("N3")+"%";
			}

			DrawInfo(title,ret,color);
		}

		/// <summary>
		/// The mid-price is (High + Low) / 2; for example, a high of 12 and a low of 10 give
		/// "11.000".
		/// </summary>
		private void DrawMidPrice(DataSet dataSet, int row, Color color)
		{
			string title = "   Mid-Price";
			string format = "N3";
			double mid = 0.0;

			mid = ((double)(dataSet[ row, IntervalCol.High ])+(double)(dataSet[ row, IntervalCol.Low]))/2.0;

			DrawInfo(title,mid.ToString(format),color);
				
		}

		/// <summary>
		/// A null cell shows "n/a"; otherwise the cell is cast to double and formatted with the
		/// plot's axis format.
		/// </summary>
		private void DrawInfo(string title, DataSet dataSet, int row, int col, Color color, string format)
		{
			object val = dataSet[row, col];

			if (val == null)
			{
				DrawInfo(title, "n/a", color);

				return;
			}
        	
			double value = (double) val;
			DrawInfo(title, value.ToString(format), color);
		}

		private void DrawInfo(string title, string info)
		{
			DrawInfo(title, info, Color.Black);
		}

		/// <summary>
		/// Plot colours are used only when the preference is on; otherwise every row is black. The
		/// row at _row is updated in place, or appended when _row has reached the end.
		/// </summary>
		private void DrawInfo(string title, string info, Color color)
		{
			if (_usesPlotColors == false)
			{
				color = Color.Black;
			}

			if(_row == dataSet.Tables[0].Rows.Count)
			{
				dataSet.Tables[0].Rows.Add(
					new object[] { title, info, color.ToArgb().ToString()});
			}
			else
			{
				dataSet.Tables[0].Rows[_row]["Name"] = title;
				dataSet.Tables[0].Rows[_row]["Value"] = info;
				dataSet.Tables[0].Rows[_row]["Color"] = color.ToArgb().ToString();
			}

			_row++;
		}

		#endregion

		#region Event Hanlders
		/// <summary>
		/// Refreshes the cursor info and refits the columns to the new width.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			UpdateCursorInfo();
			CheckSize();
			base.OnResize(e);
		}

		/// <summary>
		/// Sizes the columns according to the width of their text
		/// </summary>
		private void CheckSize()
		{
			// Auto size columns based on size of text field

			int firstCol = 0;
			int secondCol = 0;
			int height = 0;

			if ( this.getMaxWidth( out firstCol, out secondCol, out height ) )
			{
				secondCol = secondCol + 10;	// Permit 5 pixel padding on left and right
			}


			if (grid.TableStyles.Count > 0 )
			{
				int padding = 4;

				// Added "+ 1" because there may be an extra top border row in Back ground Colour of DataGrid
				if ((grid.TableStyles[0].PreferredRowHeight + 1) * dataSet.Tables[0].Rows.Count > grid.Height - padding)
				{
					padding += _sbWidth;
				}

				int newWidth = this.Width - padding;

				// Ensure width is not 0 or negative
				if (this.Width < 100)
				{
					newWidth = 100 - padding;	// 100 is minimum width that has given posible results, any smaller causes problems
				}

				// Default split: 55% for the name column, or 50% with abbreviations; for example,
				// a newWidth of 196 gives 107 or 98.
				int width0 = ( newWidth * 55 ) / 100;
				if (_abbrevIndName == true)
				{
					width0 = ( newWidth * 50 )/100;
				}
			
                // If we have properly computed the Name and Value columns then size them to the text
                // else 
                // manually space it
                int width1 = 0;
                // With measured text, the value column gets its measured width plus 10 and the
                // name column the rest; for example, a newWidth of 196 and a measured 60 give
                // width1 70 and width0 126.
                if ( firstCol > 0 && secondCol > 0 )
                {
                    width1 = ( (newWidth > secondCol) ? secondCol : newWidth - 10 );	// 10 is a hidden padding component
                    width0 = newWidth - width1;
                } 
                else 
                {
                    width1 = newWidth - width0;
                }

				if (grid.TableStyles[0].GridColumnStyles[0].Width != width0)
				{
					grid.TableStyles[0].GridColumnStyles[0].Width = width0;
				}

				if (grid.TableStyles[0].GridColumnStyles[1].Width != width1)
				{
					grid.TableStyles[0].GridColumnStyles[1].Width = width1;
				}
			}

		}


		/// <summary>
		/// Measures the widest Name and Value strings in the grid font and reports height as the
		/// last row's cell height times the row count. It returns true only when both widths are
		/// positive, so an empty table returns false.
		/// </summary>
		private bool getMaxWidth( out int firstCol, out int secondCol, out int height )
		{
			bool sized = false;

			Graphics G = this.CreateGraphics();

			firstCol = 0;
			secondCol = 0;
			height = 0;			// Use as rowheight * number of rows...

			string str = "";
			
			int k = 0;

			if (dataSet != null)
			{
				foreach ( System.Data.DataRow row in dataSet.Tables[0].Rows )
				{
					k++;
					str = row["Name"].ToString();

					SizeF sf = G.MeasureString( str, this.grid.Font );

					if ( sf.Width > firstCol )
						firstCol = (int) sf.Width;


					str = row["Value"].ToString();
					sf = G.MeasureString( str, this.grid.Font );
					if ( sf.Width > secondCol )
						secondCol = (int) sf.Width;
				}
			}

			if ( firstCol > 0 && secondCol > 0 )
			{
				// k − 1 is the last row index; it is at least 0 here because positive widths
				// require at least one row.
				Rectangle rect = this.grid.GetCellBounds( k - 1, 0 );

				height = rect.Height * k;
				sized = true;
			}
			
			G.Dispose();
			return sized;
		}
		

		/// <summary>
		/// Passes a null chart, which clears the grid and resets the title.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			UpdateData(null, Point.Empty, DateTime.MinValue, 0.0, null, null);

			base.OnMouseLeave(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			UpdateCursorInfo();

			base.OnMouseEnter(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			UpdateCursorInfo();

			base.OnMouseMove (e);
		}

		private void Control_UpdateCursor(object sender, EventArgs e)
		{
			UpdateCursorInfo();
		}
	        
		private void Control_UpdateCursor(object sender, MouseEventArgs e)
		{
			UpdateCursorInfo();
		}

		/// <summary>
		/// Asks the currently selected chart control, if any, to refresh its cursor info.
		/// </summary>
		private void UpdateCursorInfo()
		{
            if (_appRoot != null)
            {
                if (_appRoot.SelectedChartControl != null)
                {
                    _appRoot.SelectedChartControl.UpdateCursorInfo();
                }
            }
		}
		#endregion

		/// <summary>
		/// Any mouse button release on the grid opens the "PopupInfoWindow" context menu at the
		/// pointer's screen position, if that button exists.
		/// </summary>
		private void grid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ButtonItem but = _appRoot.FormMDI.GetButtonContextMenu("PopupInfoWindow");


			if (but != null)
			{
				but.Displayed = false;
				((PopupItem)but).PopupMenu(MousePosition);
			}
		}

	}
}
