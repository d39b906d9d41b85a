/*
 * Lets the user build and edit the list of trade systems that belongs to a scan. The control edits
 * a clone, _uiScan, of the scan it is given, and writes back to the original only when
 * ApplyChanges runs. Row i of the list view shows _uiScan.Trades[i], and that row's Tag holds the
 * same Trade object. Buttons, context menu items and keyboard shortcuts all call the same
 * handlers. Edits raise OnScanChanged and refresh the button states and the help label. Copy and
 * paste use a private clipboard format that carries the trades as XML.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullScript;


namespace BelbeNix.BullScan.TradeSim
{
	/// <summary>
	/// A UserControl for editing a TradeSimScan within the ScanEditorDialog.
	/// </summary>
	public class TradeSimScanEditor : ScanEditor
	{
		/// <summary>
		/// Chains to the default constructor so the controls exist before the Scan setter fills the
		/// list.
		/// </summary>
		public TradeSimScanEditor(TradeSimScan scan) : this()
		{
			Scan = scan;
		}
		public TradeSimScanEditor() : base()
		{
			InitializeComponent();

			BelbeNix.Controls.Themes.ApplyThemes(this);
			// Sets whether Paste is enabled from whatever is on the clipboard when the control is
			// created.
			CheckClipboard();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region component designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TradeSimScanEditor));
			this.lblCriteria = new System.Windows.Forms.Label();
			this.cmdNew = new System.Windows.Forms.Button();
			this.cmdPaste = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmdCopy = new System.Windows.Forms.Button();
			this.cmdEdit = new System.Windows.Forms.Button();
			this.listView = new System.Windows.Forms.ListView();
			this.colTrade = new System.Windows.Forms.ColumnHeader();
			this.colPosition = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.mnuContext = new System.Windows.Forms.ContextMenu();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.mnuCopy = new System.Windows.Forms.MenuItem();
			this.mnuPaste = new System.Windows.Forms.MenuItem();
			this.mnuDelete = new System.Windows.Forms.MenuItem();
			this.mnuRename = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuEnabled = new System.Windows.Forms.MenuItem();
			this.lblHelp = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblCriteria
			// 
			this.lblCriteria.Name = "lblCriteria";
			this.lblCriteria.Size = new System.Drawing.Size(184, 16);
			this.lblCriteria.TabIndex = 27;
			this.lblCriteria.Text = "TradeSim Trade Systems:";
			// 
			// cmdNew
			// 
			this.cmdNew.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdNew.Location = new System.Drawing.Point(0, 352);
			this.cmdNew.Name = "cmdNew";
			this.cmdNew.Size = new System.Drawing.Size(64, 24);
			this.cmdNew.TabIndex = 21;
			this.cmdNew.Text = "&New...";
			this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
			// 
			// cmdPaste
			// 
			this.cmdPaste.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdPaste.Enabled = false;
			this.cmdPaste.Location = new System.Drawing.Point(216, 352);
			this.cmdPaste.Name = "cmdPaste";
			this.cmdPaste.Size = new System.Drawing.Size(64, 24);
			this.cmdPaste.TabIndex = 26;
			this.cmdPaste.Text = "&Paste";
			this.cmdPaste.Click += new System.EventHandler(this.cmdPaste_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdDelete.Location = new System.Drawing.Point(288, 352);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(64, 24);
			this.cmdDelete.TabIndex = 24;
			this.cmdDelete.Text = "&Delete";
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdCopy
			// 
			this.cmdCopy.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdCopy.Location = new System.Drawing.Point(144, 352);
			this.cmdCopy.Name = "cmdCopy";
			this.cmdCopy.Size = new System.Drawing.Size(64, 24);
			this.cmdCopy.TabIndex = 23;
			this.cmdCopy.Text = "&Copy";
			this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// cmdEdit
			// 
			this.cmdEdit.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdEdit.Location = new System.Drawing.Point(72, 352);
			this.cmdEdit.Name = "cmdEdit";
			this.cmdEdit.Size = new System.Drawing.Size(64, 24);
			this.cmdEdit.TabIndex = 22;
			this.cmdEdit.Text = "&Edit...";
			this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colTrade,
																					   this.colPosition});
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.LabelEdit = true;
			this.listView.Location = new System.Drawing.Point(0, 16);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(496, 328);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 20;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
			this.listView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView_AfterLabelEdit);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// colTrade
			// 
			this.colTrade.Text = "Description";
			this.colTrade.Width = 250;
			// 
			// colPosition
			// 
			this.colPosition.Text = "Position";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(204)), ((System.Byte)(204)));
			// 
			// mnuContext
			// 
			this.mnuContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuEdit,
																					   this.mnuCopy,
																					   this.mnuPaste,
																					   this.mnuDelete,
																					   this.mnuRename,
																					   this.menuItem5,
																					   this.mnuEnabled});
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 0;
			this.mnuEdit.Text = "&Edit";
			this.mnuEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// mnuCopy
			// 
			this.mnuCopy.Index = 1;
			this.mnuCopy.Text = "&Copy";
			this.mnuCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// mnuPaste
			// 
			this.mnuPaste.Index = 2;
			this.mnuPaste.Text = "&Paste";
			this.mnuPaste.Click += new System.EventHandler(this.cmdPaste_Click);
			// 
			// mnuDelete
			// 
			this.mnuDelete.Index = 3;
			this.mnuDelete.Text = "&Delete";
			this.mnuDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// mnuRename
			// 
			this.mnuRename.Index = 4;
			this.mnuRename.Text = "&Rename";
			this.mnuRename.Click += new System.EventHandler(this.cmdRename_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// mnuEnabled
			// 
			this.mnuEnabled.Index = 6;
			this.mnuEnabled.Text = "E&nabled";
			this.mnuEnabled.Click += new System.EventHandler(this.mnuEnabled_Click);
			// 
			// lblHelp
			// 
			this.lblHelp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblHelp.BackColor = System.Drawing.SystemColors.Window;
			this.lblHelp.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblHelp.Location = new System.Drawing.Point(144, 160);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Size = new System.Drawing.Size(224, 32);
			this.lblHelp.TabIndex = 28;
			this.lblHelp.Text = "Click New to add a new Trade System";
			this.lblHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblHelp.Visible = false;
			// 
			// TradeSimScanEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblHelp,
																		  this.lblCriteria,
																		  this.cmdNew,
																		  this.cmdPaste,
																		  this.cmdDelete,
																		  this.cmdCopy,
																		  this.cmdEdit,
																		  this.listView});
			this.Name = "TradeSimScanEditor";
			this.Size = new System.Drawing.Size(496, 376);
			this.ResumeLayout(false);

		}
		#endregion
		#region Properties
		/// <summary>
		/// The TradeSimScan to display.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TradeSimScan Scan
		{
			get {return _scan;}
			set
			{
				if(value == null)
					throw new ArgumentNullException("Scan");

				_scan = value;
				// Every UI edit goes to this clone, so the original scan keeps its values until
				// ApplyChanges copies them back.
				_uiScan = (TradeSimScan)value.Clone();

				UpdateTradeList();
			}
		}
		#endregion
		#region Event Handlers
		private void cmdNew_Click(object sender, System.EventArgs e)
		{
			// Hidden while the dialog is open, then shown again afterwards only if the trade count
			// is still zero.
			lblHelp.Visible = false;

			using(TradeEditor editor = new TradeEditor())
			{
				editor.Trade = new Trade();
				editor.Scan = _uiScan;
				editor.Parser = Parser;

				if(editor.ShowDialog(ParentForm) == DialogResult.OK)
				{
					// The new row is added already selected, so clearing the selection first
					// leaves it as the only selected row.
					ClearSelection();

					Trade trade = editor.Trade;

					// The trade is added to the collection and to the list in the same order,
					// which keeps list indices equal to collection indices.
					_uiScan.Trades.Add(trade);

					listView.Items.Add(MakeListViewItem(trade, true));

					OnScanChanged(EventArgs.Empty);
				}
				CheckClipboard();	// Checks if the current clipboard contents are suitable to be pasted
			}
			lblHelp.Visible = _uiScan.Trades.Count == 0;
		}
		private void cmdEdit_Click(object sender, System.EventArgs e)
		{
			// Only the first selected row is edited, even when several rows are selected.
			if(listView.SelectedIndices.Count == 0)
				return;

			using(TradeEditor editor = new TradeEditor())
			{
				int index = listView.SelectedIndices[0];

				editor.Trade = _uiScan.Trades[index];
				editor.Scan = _uiScan;
				editor.Parser = Parser;

				if(editor.ShowDialog(ParentForm) == DialogResult.OK)
				{
					Trade trade = editor.Trade;

					_uiScan.Trades[index] = trade;
					// Replaces the row with a new item built with selected set to true, so the
					// edited row stays selected.
					listView.Items[index] = MakeListViewItem(trade, true);

					OnScanChanged(EventArgs.Empty);
				}
				CheckClipboard();	// Checks if the current clipboard contents are suitable to be pasted
			}
		}
		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			if(listView.SelectedIndices.Count == 0)
				return;

			if(MessageBox.Show(@"Are you sure you want to delete this trading system?", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
				return;

			// Remembers the first selected index so that a neighbouring row can be selected after
			// the delete.
			int first = listView.SelectedIndices[0];		// Remember first listview item selected


			ArrayList indices = new ArrayList(listView.SelectedIndices);
			indices.Sort();
			// Removing in descending order stops a removal from shifting the rows still to be
			// removed. With rows 1 and 3 selected, removing 1 first would move row 3 to index 2.
			indices.Reverse();

			foreach(int index in indices)
			{
				_uiScan.Trades.RemoveAt(index);
				listView.Items.RemoveAt(index);
			}

			OnScanChanged(EventArgs.Empty);

			// With 5 rows and rows 3 and 4 deleted, first is 3 but only 3 rows remain, so row 2 is
			// selected. If every row is deleted, first becomes -1 and nothing is selected.
			if(first >= listView.Items.Count)
				first = listView.Items.Count-1;
			if(first > -1)
				listView.Items[first].Selected = true;
			listView.Focus();
			listView.Select();					// Important. This gives the listView focus in .NET 1.0, if we don't do it, it doesn't
			lblHelp.Visible = _uiScan.Trades.Count == 0;
		}
		private void cmdCopy_Click(object sender, System.EventArgs e)
		{
			if(listView.SelectedIndices.Count == 0)
				return;

			TradeCollection trades = new TradeCollection();

			foreach(ListViewItem itm in listView.SelectedItems)
			{
				// The Tag is the Trade that MakeListViewItem attached to the row.
				Trade trade = (Trade)itm.Tag;
				trades.Add(trade.Clone());
			}

			// Now send the selected trades to the clipboard

			try
			{
				DataObject clipboardData = new DataObject();

				// Create multiple formats of the clipboard data. This will be appropriate
				// for the case when we're copying to another instance of BullScan
				// (even possibly a scan with different parameters) or when copying 
				// elsewhere eg. into an email.


				// The TradeSim scan format
				StringWriter sw = new StringWriter();
				XmlTextWriter writer = new XmlTextWriter(sw);
				trades.Serialize(writer);
				writer.Flush();
				
				// Stores the serialized XML text under the custom format name that paste and
				// CheckClipboard look for.
				clipboardData.SetData(CLIPBOARD_TRADES, sw.ToString());

				// Send clipboard data
				Clipboard.SetDataObject(clipboardData, true);

				cmdPaste.Enabled = true;			// Can paste - there is something in the clipboard
				mnuPaste.Enabled = cmdPaste.Enabled;
			}
			catch(Exception ex)
			{
				MessageBox.Show("There was a problem copying trades to the clipboard.\r\nPlease try again.\r\n\r\nError:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		private void cmdPaste_Click(object sender, System.EventArgs e)
		{
			try
			{
				IDataObject clipboardData = 
					Clipboard.GetDataObject();

				// The clipboard may have been replaced by another program since the last check, so
				// Paste is switched off when the format is missing.
				if(clipboardData.GetDataPresent(CLIPBOARD_TRADES) == false)
				{
					cmdPaste.Enabled = false;
					mnuPaste.Enabled = false;
					return;
				}

				TradeCollection trades = null;

				// The "as" cast yields null if the stored data is not a string, and the null check
				// then skips parsing.
				string tradesText = clipboardData.GetData(CLIPBOARD_TRADES) as string;
				if(tradesText != null)
				{
					try
					{
						XmlTextReader reader = new XmlTextReader(new StringReader(tradesText));
						// A DTD in the clipboard text makes the reader throw, and the catch below
						// turns that into a null result.
						reader.DtdProcessing = DtdProcessing.Prohibit;
						trades = TradeCollection.Deserialize(reader);
					}
					catch
					{
						// Any parse failure disables Paste silently instead of showing the error
						// box.
						trades = null;
					}
				}

				if(trades == null)
				{
					cmdPaste.Enabled = false;
					mnuPaste.Enabled = false;
					return;
				}

				// Pasted rows are added selected, so after this only the pasted trades are
				// selected.
				ClearSelection();

				foreach(Trade trade in trades)
				{
					// Each trade read from XML is passed the editor's Parser before it joins the
					// scan.
					trade.PopulateBullScriptInfo(Parser);

					_uiScan.Trades.Add(trade);

					listView.Items.Add(MakeListViewItem(trade, true));
				}

				lblHelp.Visible = _uiScan.Trades.Count == 0;
				UpdateButtonStates();

				OnScanChanged(EventArgs.Empty);
			}
			catch(Exception ex)
			{
				MessageBox.Show("There was a problem reading trades from the clipboard.\r\nPlease try again.\r\n\r\nError:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				cmdPaste.Enabled = false;
			}
		}
		private void cmdRename_Click(object sender, System.EventArgs e)
		{
			// Starts in-place label editing, which listView_AfterLabelEdit completes.
			if(listView.SelectedIndices.Count == 1)
				listView.Items[listView.SelectedIndices[0]].BeginEdit();
		}
		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtonStates();
		}
		private void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete && e.Control==false && e.Alt==false)
				cmdDelete_Click(cmdDelete, EventArgs.Empty);

			if(e.KeyCode == Keys.F2 && e.Control==false && e.Alt==false)
				cmdRename_Click(mnuRename, EventArgs.Empty);

			// Ctrl shortcuts act only when neither Alt nor Shift is also held.
			if(e.Control==true && e.Alt==false && e.Shift==false)
			{
				switch(e.KeyCode)
				{
					case Keys.C:
						// A null sender is passed, and the handlers do not read sender.
						cmdCopy_Click(null, EventArgs.Empty);
						break;

					case Keys.V:
						cmdPaste_Click(null, EventArgs.Empty);
						break;

					case Keys.A:
						SelectAll();
						break;
				}
			}
		}
		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			// Reset on every mouse up, so suppression covers only the double click that follows a
			// press on the icon.
			_suppressDoubleClick = false;

			// Only clicks whose x lies from 4 to 14 pixels, the icon column, toggle the trade.
			if(e.X < 4 || e.X > 14)
				return;

			ListViewItem item = listView.GetItemAt(e.X, e.Y);
			if(item == null)
				return;

			Trade trade = (Trade)item.Tag;
			trade.Enabled = !trade.Enabled;

			// Image 0 marks an enabled trade and image 1 a disabled one, the same mapping
			// MakeListViewItem uses.
			item.ImageIndex = trade.Enabled ? 0 : 1;

			OnScanChanged(EventArgs.Empty);
			UpdateButtonStates();
		}
		private void listView_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.X < 4 || e.X > 14)
				return;

			// A press on the icon marks the next DoubleClick to be ignored. Double-clicking the
			// icon therefore toggles twice instead of opening the editor.
			_suppressDoubleClick = true;
		}
		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			if(!_suppressDoubleClick)
				cmdEdit_Click(sender, e);
		}
		private void mnuEnabled_Click(object sender, System.EventArgs e)
		{
			// Checked is true only when every selected trade is enabled. If one selected trade is
			// enabled and one is not, Checked is false, so both become enabled.
			bool enableTrade = !mnuEnabled.Checked;
			bool changed = false;
			foreach(int i in listView.SelectedIndices)
			{
				Trade trade = (Trade)listView.Items[i].Tag;
				if(trade.Enabled != enableTrade)
				{
					trade.Enabled = enableTrade;
					bool selected = listView.SelectedIndices.Contains(i);
					listView.Items[i] = MakeListViewItem(trade, selected);
					changed = true;
				}
			}
			// The change event is raised only if at least one trade actually changed state.
			if(changed)
				OnScanChanged(EventArgs.Empty);
		}
		#endregion
		#region Helper Functions
		/// <summary>
		/// Selects all trades
		/// </summary>
		private void SelectAll()
		{
			foreach(ListViewItem item in listView.Items)
				item.Selected = true;

			UpdateButtonStates();
		}
		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			// The clipboard may have changed while the control was hidden, so Paste is re-checked
			// whenever visibility changes.
			CheckClipboard();
		}

		private void CheckClipboard()
		{
			try
			{
				IDataObject clipboardData = 
					Clipboard.GetDataObject();

				// Errors from clipboard access are ignored, and the Paste state stays as it was.
				cmdPaste.Enabled = clipboardData.GetDataPresent(CLIPBOARD_TRADES) == true;
				mnuPaste.Enabled = cmdPaste.Enabled;
			}
			catch
			{
				// Ignore
			}
		}
		private void ClearSelection()
		{
			foreach(ListViewItem item in listView.SelectedItems)
				item.Selected = false;
		}
		private void UpdateButtonStates()
		{
			// Edit needs exactly one selected row, while Copy and Delete need at least one.
			cmdEdit.Enabled = listView.SelectedIndices.Count == 1;
			cmdCopy.Enabled = listView.SelectedIndices.Count > 0;
			cmdDelete.Enabled = listView.SelectedIndices.Count > 0;
			// With nothing selected, right-clicking shows no context menu.
			if(listView.SelectedIndices.Count == 0)
				listView.ContextMenu = null;
			else
				listView.ContextMenu = mnuContext;
			mnuCopy.Visible = cmdCopy.Enabled;
			mnuEdit.Visible = cmdEdit.Enabled;
			mnuRename.Enabled = listView.SelectedIndices.Count == 1;
			// The value starts true and is ANDed with each selected trade's state, so an empty
			// selection gives true.
			bool enableTrade = true;
			foreach(ListViewItem item  in listView.SelectedItems)
				enableTrade = enableTrade && ((Trade)item.Tag).Enabled;
			mnuEnabled.Checked = enableTrade;
		}
		private void UpdateTradeList()
		{
			listView.Items.Clear();

			if(_uiScan.Trades != null)
			{
				foreach(Trade trade in _uiScan.Trades)
					listView.Items.Add(MakeListViewItem(trade, false));
			}

			UpdateButtonStates();

			lblHelp.Visible = _uiScan.Trades.Count == 0;
		}

		private ListViewItem MakeListViewItem(Trade trade, bool selected)
		{
			// The second column shows the trade's PositionType as text.
			return new ListViewItem() 
			{ 
				Tag = trade,
				Text = trade.Description,
				ImageIndex = trade.Enabled ? 0 : 1,
				Selected = selected,
				SubItems = {trade.PositionType.ToString()}};
		}
		#endregion
		#region Inherited
		/// <summary>
		/// Called by the parent ScanEditorDialog to tell this control to ensure its
		/// changes are applied to the original Scan.
		/// </summary>
		public override void ApplyChanges()
		{
			// Fills the original with clones rather than the working trades, so later edits in
			// this control do not reach objects held by _scan.
			_scan.Trades.Clear();

			foreach(Trade trade in _uiScan.Trades)
				_scan.Trades.Add(trade.Clone());

			_scan.CurrencyMultiplier = _uiScan.CurrencyMultiplier;

			_scan.VolumeMultiplier = _uiScan.VolumeMultiplier;

			_scan.StartRecordDate = _uiScan.StartRecordDate;
			_scan.EndRecordDate = _uiScan.EndRecordDate;

			_scan.SuppressFileProcessing = _uiScan.SuppressFileProcessing;
		}

		/// <summary>
		/// Returns a candidate Scan containing the parameters that would result if this
		/// control's changes were applied to the original Scan without the ScanEditorDialog needing
		/// to call ApplyChanges.
		/// </summary>
		/// <remarks>If no changes to the original Scan are required, return only a clone of the original</remarks>
		public override Scan GetTempScan()
		{
			// Returns a clone so the caller cannot alter the working copy.
			return _uiScan.Clone();
		}

		private void listView_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			// A null label, which is what a cancelled edit gives, or an empty label cancels the
			// edit and keeps the old text.
			if(e.Label==null || e.Label.Length==0)
			{
				e.CancelEdit = true;
				return;
			}

			// The row index e.Item is also the trade's index in _uiScan.Trades.
			_uiScan.Trades[e.Item].Description = e.Label;
			listView.Items[e.Item].Text = e.Label;
			OnScanChanged(EventArgs.Empty);
		}
		/// <summary>
		/// A string used to name the tab in the parent ScanEditorDialog for the control.
		/// </summary>
		public override string TabName
		{
			get {return "Trade Systems";}
		}
		#endregion

		#region Variables
		/// <summary>
		/// The clipboard format name that copy writes, and that paste and CheckClipboard test for.
		/// </summary>
		public static String CLIPBOARD_TRADES = "BullScan TradeSim";
		private TradeSimScan _scan;
		private TradeSimScan _uiScan;
		/// <summary>
		/// Set by a mouse press on the icon column and cleared on every mouse up.
		/// </summary>
		private bool _suppressDoubleClick = false;
		private System.Windows.Forms.Label lblCriteria;
		private System.Windows.Forms.Button cmdNew;
		private System.Windows.Forms.Button cmdPaste;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.Button cmdCopy;
		private System.Windows.Forms.Button cmdEdit;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader colTrade;
		private System.Windows.Forms.ColumnHeader colPosition;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ContextMenu mnuContext;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuPaste;
		private System.Windows.Forms.MenuItem mnuDelete;
		private System.Windows.Forms.MenuItem mnuEnabled;
		private System.Windows.Forms.Label lblHelp;
		private System.Windows.Forms.MenuItem mnuRename;
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
