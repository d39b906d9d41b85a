/*
 * Shows one portfolio in a window whose top strip chooses a report view and its dates, and places
 * the chosen view in the panel below. On load it restores the shared view state, sets the as-at
 * date from the data source and a from/to range, then selects the first entry, which builds the
 * first view. Choosing an entry saves and disposes the old view, then creates the new one with the
 * current portfolio id, passes it the data source parameters and the dates, and loads it. Later
 * changes to a date, or F5, only refresh that view. Closing saves the open view and then the
 * shared view state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using BelbeNix.BullCharts.Common;
using PortfolioManager.Core.Model;
using BelbeNix.Common;

namespace PortfolioManager.Core.View
{
	public class PortfolioManager : System.Windows.Forms.Form, IFormChild
	{
		/// <summary>
		/// Used only with WM_SETREDRAW to switch redrawing of this window off and on.
		/// </summary>
		[DllImport("user32", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		/// <summary>
		/// Win32 message that stops a window redrawing when wParam is 0 and restarts it when wParam
		/// is 1.
		/// </summary>
		private const int WM_SETREDRAW = 11;
		/// <summary>
		/// Static, so every instance shares it; in this class only ChangePortfolio writes it, and
		/// -1 means it has not been set.
		/// </summary>
		public static int LastUsedPorfolioId = -1;
		/// <summary>
		/// Counts nested freeze requests, so only the outermost pair actually turns redrawing off
		/// and on.
		/// </summary>
		private int paintFrozen;
		/// <summary>
		/// Setting true increments the count and setting false decrements it; for example true,
		/// true, false, false turns redraw off at the first call and back on at the fourth.
		/// </summary>
		private bool FreezePainting
		{
			get { return (paintFrozen > 0); }
			set
			{
				// A freeze is only counted when there is a window handle to send the message to
				// and the form is showing.
				if (value && IsHandleCreated && Visible)
				{
					if (paintFrozen++ == 0)
						SendMessage(this.Handle, PortfolioManager.WM_SETREDRAW, 0, 0);
				}
				if (!value)
				{
					// A release with nothing to match does nothing, including one after a request
					// that was skipped because the form was hidden.
					if (paintFrozen == 0)
						return;
					if (--paintFrozen == 0)
					{
						SendMessage(this.Handle, PortfolioManager.WM_SETREDRAW, 1, 0);
						// Repaints the child controls too, since nothing was drawn while redrawing
						// was off.
						this.Invalidate(true);
					}
				}
			}
		}

		#region Form Variables
		private System.Windows.Forms.Panel viewPanel;
		private System.Windows.Forms.Panel viewTopPanel;
		private System.Windows.Forms.Label viewLbl;
		private System.Windows.Forms.ComboBox viewListBox;
		private System.Windows.Forms.Label asOfLbl;
		private System.Windows.Forms.DateTimePicker asOfTimePicker;
		private System.Windows.Forms.Label toLbl;
		private System.Windows.Forms.DateTimePicker toDateTimePicker;
		private System.Windows.Forms.Label fromLbl;
		private System.Windows.Forms.DateTimePicker fromDateTimePicker;
		private const string BaseText = "Portfolio Manager";
		/// <summary>
		/// These three stay null until SetDataSourceParameters is called, and are passed to every
		/// view built after that.
		/// </summary>
		private IDataSource _dataSource = null;
		private ISecurityInfoProvider _securityInfoProvider = null;
		private IUniqueIdProvider _idProvider = null;

		#endregion
		/// <summary>
		/// If the id does not resolve, an error box is shown and _currentPortfolio stays null; view
		/// selection then does nothing.
		/// </summary>
		public PortfolioManager(int id)
		{
			Xceed.Grid.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
			InitializeComponent();
			// Lets the form's KeyUp handler see F5 before the focused control gets it.
			this.KeyPreview = true;
			// Starting size that PortfolioForm_SizeChanged uses to work out how far the as-at
			// controls should move.
			previousHeight = this.Height;
			previousWidth = Width;
			_currentPortfolio = Model.Portfolio.GetPortfolio(id);
			if (_currentPortfolio == null)
			{
				MessageBox.Show("Current Portfolio not found", "BullCharts Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				this.Text = BaseText + " - " + _currentPortfolio.Name;
				this.TabName = _currentPortfolio.Name;
			}
			_dataSource = null;
			_securityInfoProvider = null;
			_idProvider = null;
		}

		/// <summary>
		/// An identity for each instance, returned by the Guid property and replaceable through it.
		/// </summary>
		private Guid guid = System.Guid.NewGuid();
		private bool _allChartSync = true;

		/// <summary>
		/// Call this before the form loads, so that MainForm_Load takes the as-at date from this
		/// source; a view that is already open does not receive the new values.
		/// </summary>
		public void SetDataSourceParameters(IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
		{
			_dataSource = dataSource;
			_securityInfoProvider = securityInfoProvider;
			_idProvider = idProvider;
		}

		int previousHeight;
		int previousWidth;

		private Model.Portfolio _currentPortfolio;

		/// <summary>
		/// Null until a view has been selected.
		/// </summary>
		public BaseView View { get { return view; } }

		public Model.Portfolio CurrentPortfolio
		{
			get
			{
				return _currentPortfolio;
			}
			set
			{
				_currentPortfolio = value;
			}
		}

		#region Form Code

		#region view

		BaseView view;
		/// <summary>
		/// A public delegate field that PortfilioChanged raises again for each open view's
		/// portfolio change.
		/// </summary>
		public EventHandler<PortfolioChangedEventArgs> PortfolioChangedEventHandler;

		private void viewListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Separator entries begin with dashes, so choosing one leaves the current view as it
			// is.
			if (viewListBox.Text.IndexOf("----") == 0)
				return;
			if (_currentPortfolio == null)
				return;
			// Saved here so the finally block can put it back, even if building a view throws.
			Cursor cursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Redrawing stays off while one view is swapped for another; the finally block
				// turns it back on.
				FreezePainting = true;
				if (view != null)
				{
					// The outgoing view stores its settings before it is disposed; MainForm_Unload
					// later writes the shared state to file.
					view.SaveView();
					viewPanel.Controls.Remove(view);
					view.Dispose();
					view = null;
				}
				// Defaults are an active as-at date and a hidden from/to range; the three report
				// cases below reverse this.
				asOfTimePicker.Enabled = true;
				asOfLbl.Enabled = true;
				fromLbl.Visible = false;
				fromDateTimePicker.Visible = false;
				toLbl.Visible = false;
				toDateTimePicker.Visible = false;
				switch (viewListBox.Text)
				{
					case "Standard":
						Logger.Log("Opening Port Standard View");
						view = new TransactioinView(_currentPortfolio.Id);
						break;
					case "Transaction History":
						view = new TransactionHistoryView(_currentPortfolio.Id);
						break;
					case "Open Positions":
						view = new OpenPositionsView(_currentPortfolio.Id);
						break;
					case "Tax Report":
						fromLbl.Visible = true;
						fromDateTimePicker.Visible = true;
						toLbl.Visible = true;
						toDateTimePicker.Visible = true;
						// For range reports the as-at date is fixed to the data source's latest
						// date, and the picker is disabled.
						asOfTimePicker.Value = BullStoreHelper.GetAsOfDate(_dataSource);
						asOfTimePicker.Enabled = false;
						asOfLbl.Enabled = false;
						view = new TaxReportView(_currentPortfolio.Id);
						break;
					case "Quotes":
						view = new QuoteView(_currentPortfolio.Id);
						break;
					case "Fundamentals":
						view = new FundamentalView(_currentPortfolio.Id);
						break;
					case "Market Valuation":
						view = new MarketValuationView(_currentPortfolio.Id);
						break;
					case "Portfolio Return":
						view = new PortfolioReturnView(_currentPortfolio.Id);
						break;
					case "Income Report":
						fromLbl.Visible = true;
						fromDateTimePicker.Visible = true;
						toLbl.Visible = true;
						toDateTimePicker.Visible = true;
						asOfTimePicker.Value = BullStoreHelper.GetAsOfDate(_dataSource);
						asOfTimePicker.Enabled = false;
						asOfLbl.Enabled = false;
						view = new IncomeView(_currentPortfolio.Id);
						break;
					case "Holdings":
						// Holdings uses the same view class as Standard, with an extra true
						// argument.
						view = new TransactioinView(_currentPortfolio.Id, true);
						break;
					case "CGT Report":
						fromLbl.Visible = true;
						fromDateTimePicker.Visible = true;
						toLbl.Visible = true;
						toDateTimePicker.Visible = true;
						asOfTimePicker.Value = BullStoreHelper.GetAsOfDate(_dataSource);
						asOfTimePicker.Enabled = false;
						asOfLbl.Enabled = false;
						view = new CgtView(_currentPortfolio.Id);
						break;
				}
				// The view gets its data source parameters and all three dates before it is placed
				// and loaded.
				view.SetDataSourceParameters(_dataSource, _securityInfoProvider, _idProvider);
				if (view != null)
				{
					view.AsOfDateTime = asOfTimePicker.Value;
					view.StartDateTime = fromDateTimePicker.Value;
					view.EndDateTime = toDateTimePicker.Value;
					viewPanel.Controls.Add(view);
					// The view fills the panel under the top strip; with a 362-pixel panel and a
					// 31-pixel strip it starts at y 31 and is 331 high.
					view.Top = viewTopPanel.Bottom;
					view.Height = viewPanel.Height - viewTopPanel.Height;
					view.Left = 0;
					view.Width = viewPanel.Width;
					// Passes the view's portfolio changes on to anyone listening to this form.
					view.PortfolioChangedEventHandler += new EventHandler<PortfolioChangedEventArgs>(PortfilioChanged);
					// Loaded last, once the dates, the size and the event hookup are all in place.
					view.LoadView();
				}
			}
			finally
			{
				// In finally so that redrawing and the cursor come back even when creating or
				// loading the view throws.
				FreezePainting = false;
				this.Cursor = cursor;
			}
		}
		#endregion //view

		#region basic events
		/// <summary>
		/// Also handles viewPanel.Resize. It keeps the view filling the panel. When the width is
		/// above MaximumSize.Width, it moves the as-at label and picker right by the width gained
		/// since the last move; for example, going from 705 to 805 moves them 100 pixels.
		/// </summary>
		private void PortfolioForm_SizeChanged(object sender, System.EventArgs e)
		{
			if (view != null)
			{
				view.Height = viewPanel.Height - viewTopPanel.Height;
				view.Width = viewPanel.Width;
			}
			if (this.Width > MaximumSize.Width)
			{
				int change = this.Width - previousWidth;
				asOfLbl.Left += change;
				asOfTimePicker.Left += change;
				previousWidth = this.Width;
			}
		}

		/// <summary>
		/// Passes the new as-at date to the open view and redraws its data.
		/// </summary>
		private void asOfTimePicker_ValueChanged(object sender, System.EventArgs e)
		{
			if (view != null)
			{
				view.AsOfDateTime = asOfTimePicker.Value;
				view.RefreshView();
			}
		}
		#endregion

		private void PortfilioChanged(object sender, PortfolioChangedEventArgs e)
		{
			if (PortfolioChangedEventHandler != null)
			{
				PortfolioChangedEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Expects the id to name an existing portfolio and a view to be open. The current view is
		/// pointed at the new id and refreshed rather than rebuilt.
		/// </summary>
		public void ChangePortfolio(int portfolioid)
		{
			Logger.Log("Change Port to " + portfolioid);
			LastUsedPorfolioId = portfolioid;
			_currentPortfolio = Model.Portfolio.GetPortfolio(portfolioid);
			this.TabName = _currentPortfolio.Name;
			this.Text = BaseText + " - " + _currentPortfolio.Name;
			view.PortfolioId = portfolioid;
			view.RefreshView();

		}
		#endregion //Form Code

		#region IFormChild Implementation

		public Guid Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		public BelbeNix.BullCharts.Common.Security Security
		{
			get
			{
				return null;
			}
			set
			{ }
		}

		private string tabName;
		/// <summary>
		/// Returns an empty string instead of null when no name has been set.
		/// </summary>
		public string TabName
		{
			get
			{
				if (tabName != null)
				{
					return tabName;
				}
				return "";
			}
			set
			{
				tabName = value;
			}
		}

		public string TabNameFormatters
		{
			get
			{
				return "None";
			}
		}

		public string FormatTabName(string tabName)
		{
			return tabName;
		}

		public string StatusText
		{
			get
			{
				return null;
			}
		}

		public void ServerUp()
		{
		}

		public void ServerDown()
		{ }

		public bool HasSymbol
		{
			get
			{
				return false;
			}
		}

		public System.Drawing.Printing.PrintDocument PrintDocument
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// This always reports clean, and PromptSaveForClose answers OK without asking, so the host
		/// can close the window without a save prompt.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return false;
			}
		}

		public bool CanSave
		{
			get
			{
				return true;
			}
		}

		public DialogResult PromptSaveForClose(bool ask)
		{
			return DialogResult.OK;
		}

		public void SuppressPromptSave()
		{ }

		public bool AllChartSync
		{
			get
			{
				return _allChartSync;
			}
			set
			{
				_allChartSync = value;
			}
		}

		public bool ShowProgressBar
		{
			get
			{
				return false;
			}
		}

		public BelbeNix.BullCharts.Common.WindowStateInfo OldWindowStateInfo
		{
			get
			{
				return BelbeNix.BullCharts.Common.WindowStateInfo.Empty;
			}
			set
			{ }
		}

		public EventHandler TitleBarClicked
		{
			get
			{
				return null;
			}
			set
			{ }
		}

		/// <summary>
		/// Limits the as-at picker to the latest date the data source holds.
		/// </summary>
		public void DatabaseUpdated()
		{
			asOfTimePicker.MaxDate = BullStoreHelper.GetAsOfDate(_dataSource);
		}

		/// <summary>
		/// The portfolio id, which is the value the constructor takes.
		/// </summary>
		public object Serialize()
		{
			return _currentPortfolio.Id;
		}

		/// <summary>
		/// Acts only on these two exact item names; any other name is ignored.
		/// </summary>
		public void ItemClick(string itemName, object item)
		{
			if (itemName == "GlobalSaveAsCSV")
			{
				this.ExportCSV();
			}
			if (itemName == "FormPrint")
			{
				this.Print();
			}
		}

		/// <summary>
		/// The portfolio window offers the two items ItemClick handles: CSV export and print.
		/// </summary>
		public bool CanSeeItem(string itemName, object item)
		{
			// The check matches prefixes, so any name starting with either key counts as visible.
			return itemName.StartsWith("GlobalSaveAsCSV") || itemName.StartsWith("FormPrint");
		}

		public void UpdateButtonStates()
		{
		}
		#endregion

		#region Menu Item Clicks
		/// <summary>
		/// For a tab named Super with Quotes selected, the title is "Portfolio - Super - Quotes
		/// View"; a null tab name becomes empty here.
		/// </summary>
		public void ExportCSV()
		{
			if (view != null)
			{
				view.ExportCSV("Portfolio - " + this.tabName + " - " + viewListBox.Text + " View");
			}
		}

		public void Print()
		{
			if (view != null)
			{
				view.Print("BullCharts Portfolio - " + this.tabName + " - " + viewListBox.Text + " View", true);
			}
		}
		#endregion

		private void testExportButton_Click(object sender, EventArgs e)
		{
			ExportCSV();
		}

		private void testPrintButton_Click(object sender, EventArgs e)
		{
			Print();
		}

		#region Form Layout

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PortfolioManager));
			this.viewPanel = new System.Windows.Forms.Panel();
			this.viewTopPanel = new System.Windows.Forms.Panel();
			this.toLbl = new System.Windows.Forms.Label();
			this.toDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.fromLbl = new System.Windows.Forms.Label();
			this.fromDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.asOfLbl = new System.Windows.Forms.Label();
			this.asOfTimePicker = new System.Windows.Forms.DateTimePicker();
			this.viewLbl = new System.Windows.Forms.Label();
			this.viewListBox = new System.Windows.Forms.ComboBox();
			this.viewTopPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// viewPanel
			// 
			this.viewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewPanel.Location = new System.Drawing.Point(0, 0);
			this.viewPanel.Name = "viewPanel";
			this.viewPanel.Size = new System.Drawing.Size(705, 362);
			this.viewPanel.TabIndex = 0;
			this.viewPanel.Resize += new System.EventHandler(this.PortfolioForm_SizeChanged);
			// 
			// viewTopPanel
			// 
			this.viewTopPanel.Controls.Add(this.toLbl);
			this.viewTopPanel.Controls.Add(this.toDateTimePicker);
			this.viewTopPanel.Controls.Add(this.fromLbl);
			this.viewTopPanel.Controls.Add(this.fromDateTimePicker);
			this.viewTopPanel.Controls.Add(this.asOfLbl);
			this.viewTopPanel.Controls.Add(this.asOfTimePicker);
			this.viewTopPanel.Controls.Add(this.viewLbl);
			this.viewTopPanel.Controls.Add(this.viewListBox);
			this.viewTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.viewTopPanel.Location = new System.Drawing.Point(0, 0);
			this.viewTopPanel.Name = "viewTopPanel";
			this.viewTopPanel.Size = new System.Drawing.Size(705, 31);
			this.viewTopPanel.TabIndex = 1;
			// 
			// toLbl
			// 
			this.toLbl.AutoSize = true;
			this.toLbl.Location = new System.Drawing.Point(315, 7);
			this.toLbl.Name = "toLbl";
			this.toLbl.Size = new System.Drawing.Size(23, 13);
			this.toLbl.TabIndex = 7;
			this.toLbl.Text = "To:";
			// 
			// toDateTimePicker
			// 
			this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.toDateTimePicker.Location = new System.Drawing.Point(341, 3);
			this.toDateTimePicker.MaxDate = new System.DateTime(2030, 12, 31, 0, 0, 0, 0);
			this.toDateTimePicker.Name = "toDateTimePicker";
			this.toDateTimePicker.Size = new System.Drawing.Size(87, 20);
			this.toDateTimePicker.TabIndex = 6;
			this.toDateTimePicker.Value = new System.DateTime(2000, 10, 14, 0, 0, 0, 0);
			this.toDateTimePicker.ValueChanged += new System.EventHandler(this.toDateTimePicker_ValueChanged);
			// 
			// fromLbl
			// 
			this.fromLbl.AutoSize = true;
			this.fromLbl.Location = new System.Drawing.Point(172, 7);
			this.fromLbl.Name = "fromLbl";
			this.fromLbl.Size = new System.Drawing.Size(33, 13);
			this.fromLbl.TabIndex = 5;
			this.fromLbl.Text = "From:";
			// 
			// fromDateTimePicker
			// 
			this.fromDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.fromDateTimePicker.Location = new System.Drawing.Point(208, 3);
			this.fromDateTimePicker.MaxDate = new System.DateTime(2030, 12, 31, 0, 0, 0, 0);
			this.fromDateTimePicker.Name = "fromDateTimePicker";
			this.fromDateTimePicker.Size = new System.Drawing.Size(87, 20);
			this.fromDateTimePicker.TabIndex = 4;
			this.fromDateTimePicker.Value = new System.DateTime(2000, 10, 14, 0, 0, 0, 0);
			this.fromDateTimePicker.ValueChanged += new System.EventHandler(this.fromDateTimePicker_ValueChanged);
			// 
			// asOfLbl
			// 
			this.asOfLbl.AutoSize = true;
			this.asOfLbl.Location = new System.Drawing.Point(575, 7);
			this.asOfLbl.Name = "asOfLbl";
			this.asOfLbl.Size = new System.Drawing.Size(34, 13);
			this.asOfLbl.TabIndex = 3;
			this.asOfLbl.Text = "As at:";
			//
			// asOfTimePicker
			//
			this.asOfTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.asOfTimePicker.Location = new System.Drawing.Point(615, 3);
			this.asOfTimePicker.MaxDate = new System.DateTime(2030, 12, 31, 0, 0, 0, 0);
			this.asOfTimePicker.Name = "asOfTimePicker";
			this.asOfTimePicker.Size = new System.Drawing.Size(87, 20);
			this.asOfTimePicker.TabIndex = 2;
			this.asOfTimePicker.Value = new System.DateTime(2000, 10, 14, 0, 0, 0, 0);
			this.asOfTimePicker.ValueChanged += new System.EventHandler(this.asOfTimePicker_ValueChanged);
			// 
			// viewLbl
			// 
			this.viewLbl.AutoSize = true;
			this.viewLbl.Location = new System.Drawing.Point(2, 7);
			this.viewLbl.Name = "viewLbl";
			this.viewLbl.Size = new System.Drawing.Size(33, 13);
			this.viewLbl.TabIndex = 1;
			this.viewLbl.Text = "View:";
			// 
			// viewListBox
			// 
			this.viewListBox.DropDownHeight = 300;
			this.viewListBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.viewListBox.FormattingEnabled = true;
			this.viewListBox.IntegralHeight = false;
			this.viewListBox.Items.AddRange(new object[] {
																										 "Standard",
																										 "------------------------------------------------------------",
																										 "Quotes",
																										 "Fundamentals",
																										 "------------------------------------------------------------",
																										 "Holdings",
																											 "Open Positions",
																										 "------------------------------------------------------------",
																										 "Portfolio Return",
																										 "Market Valuation",
																										 "------------------------------------------------------------",
																										 "Income Report"
																										 });
			this.viewListBox.Location = new System.Drawing.Point(41, 4);
			this.viewListBox.Name = "viewListBox";
			this.viewListBox.Size = new System.Drawing.Size(121, 21);
			this.viewListBox.TabIndex = 0;
			this.viewListBox.SelectedIndexChanged += new System.EventHandler(this.viewListBox_SelectedIndexChanged);
			// 
			// PortfolioForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(705, 362);
			this.Controls.Add(this.viewTopPanel);
			this.Controls.Add(this.viewPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PortfolioManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = BaseText;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_Unload);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.SizeChanged += new System.EventHandler(this.PortfolioForm_SizeChanged);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PortfolioManager_KeyUp);
			this.viewTopPanel.ResumeLayout(false);
			this.viewTopPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Passes the new start date to the open view and refreshes it; the picker is visible only
		/// for range reports.
		/// </summary>
		private void fromDateTimePicker_ValueChanged(object sender,
				System.EventArgs e)
		{
			if (view != null)
			{
				view.StartDateTime = fromDateTimePicker.Value;
				view.RefreshView();
			}
		}

		private void toDateTimePicker_ValueChanged(object sender, System.EventArgs e)
		{
			if (view != null)
			{
				view.EndDateTime = toDateTimePicker.Value;
				view.RefreshView();
			}
		}


		/// <summary>
		/// Restores the shared view state before any view is built. For a current year Y, the range
		/// runs from 1 July of Y-1 to 30 June of Y.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			BaseView.LoadViewStateFromFile();
			if (_dataSource == null)
			{
				asOfTimePicker.Value = BullStoreHelper.GetAsOfDate();
			}
			else
			{
				asOfTimePicker.Value = BullStoreHelper.GetAsOfDate(_dataSource);
			}

			int thisYear = DateTime.Today.Year;
			fromDateTimePicker.Value = DateTime.ParseExact(String.Format("0107{0}", thisYear - 1), "ddMMyyyy", null);
			toDateTimePicker.Value = DateTime.ParseExact(String.Format("3006{0}", thisYear), "ddMMyyyy", null);
			// Selecting "Standard" raises SelectedIndexChanged, which builds the first view, so
			// this comes after the dates have been set.
			viewListBox.SelectedIndex = 0;
		}

		/// <summary>
		/// The open view is saved first so its settings are included when the shared state is
		/// written.
		/// </summary>
		private void MainForm_Unload(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (view != null)
				view.SaveView();
			BaseView.SaveViewStateToFile();
		}

		private void closeBt_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Works from any control because KeyPreview is on.
		/// </summary>
		private void PortfolioManager_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				if (view != null)
					view.RefreshView();
			}
		}


		#endregion //Form Layout

	}
}
