/*
 * A list-view control that shows one data folder's subfolders and securities, read through the
 * MSFL API. LoadDirectory first calls CloseDirectory to release any earlier folder and empty the
 * list. It then adds subfolder rows, opens the folder and turns each security record into a row
 * whose Tag holds the security handle. The folder id in _dirID stays open until the next load,
 * CloseDirectory or Dispose, because GetData reads raw data through those stored handles. Column
 * clicks re-sort the rows through a SmartListViewSorter, which compares the two date columns as
 * dates.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using BelbeNix.MetaStock;
using BelbeNix.MetaStock.MSFL;
using BelbeNix.Controls;

namespace BelbeNix.MetaStock {
	public class MSFileView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// OpenDirectory returns this code when the user id is already registered in the folder;
		/// every open in this file then retries with the force flag.
		/// </summary>
		private const int UserIdAlreadyInDir = (int)Errors.MSFL_ERR_USER_ID_ALREADY_IN_DIR;
		/// <summary>
		/// This is a non-negative code that marks the last record. The loop adds that record before
		/// it stops.
		/// </summary>
		private const int EndOfList = (int)Messages.MSFL_MSG_LAST_SECURITY_IN_DIR;
		private const int SecurityInfoSize = StructConsts.MSFL_SEC_INFO_SIZE;

		public event EventHandler SelectionChanged;
		public event EventHandler ItemDoubleClick;

		private System.Windows.Forms.ImageList smallImages;
		private System.Windows.Forms.ImageList bigImages;

		private System.Windows.Forms.ListView _selectorView;
		private System.Windows.Forms.ColumnHeader _symbolHeader;
		private System.Windows.Forms.ColumnHeader _nameHeader;
		private System.Windows.Forms.ColumnHeader _periodicityHeader;
		private System.Windows.Forms.ColumnHeader _firstDataHeader;
		private System.Windows.Forms.ColumnHeader _lastDateHeader;
		private System.Windows.Forms.ColumnHeader _compositeHeader;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// This starts at 0, the Symbol column, which matches the sorter's initial column, so a
		/// first click on Symbol flips it to descending.
		/// </summary>
		private int _sortColumn;
		private SortOrder _sortOrder = SortOrder.Ascending;
		private SmartListViewSorter _sorter;

		/// <summary>
		/// Holds the MSFL folder id while a folder is open and 0 otherwise. CloseDirectory tests it
		/// against 0.
		/// </summary>
		private sbyte _dirID;


		public MSFileView()
		{
			InitializeComponent();
			_sorter = new SmartListViewSorter(_selectorView);
			// Columns 3 and 4 hold the first and last dates, so the sorter compares them as
			// DateTime values rather than as text.
			_sorter.Columns[3] = typeof(DateTime);
			_sorter.Columns[4] = typeof(DateTime);
			_sorter.SortOrder = SortOrder.Ascending;
			_sorter.SortColumn = 0;
			_selectorView.ListViewItemSorter = _sorter;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The folder id is released on both the disposing and the finalizing path, before base
			// disposal.
			CloseDirectory();

			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MSFileView));
			this.smallImages = new System.Windows.Forms.ImageList(this.components);
			this.bigImages = new System.Windows.Forms.ImageList(this.components);
			this._selectorView = new System.Windows.Forms.ListView();
			this._symbolHeader = new System.Windows.Forms.ColumnHeader();
			this._nameHeader = new System.Windows.Forms.ColumnHeader();
			this._periodicityHeader = new System.Windows.Forms.ColumnHeader();
			this._firstDataHeader = new System.Windows.Forms.ColumnHeader();
			this._lastDateHeader = new System.Windows.Forms.ColumnHeader();
			this._compositeHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// smallImages
			// 
			this.smallImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.smallImages.ImageSize = new System.Drawing.Size(16, 16);
			this.smallImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImages.ImageStream")));
			this.smallImages.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// bigImages
			// 
			this.bigImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.bigImages.ImageSize = new System.Drawing.Size(32, 32);
			this.bigImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bigImages.ImageStream")));
			this.bigImages.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// _selectorView
			// 
			this._selectorView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._selectorView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this._symbolHeader,
																					 this._nameHeader,
																					 this._periodicityHeader,
																					 this._firstDataHeader,
																					 this._lastDateHeader,
																					 this._compositeHeader});
			this._selectorView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._selectorView.FullRowSelect = true;
			this._selectorView.HideSelection = false;
			this._selectorView.MultiSelect = false;
			this._selectorView.Name = "_selectorView";
			this._selectorView.Size = new System.Drawing.Size(600, 300);
			this._selectorView.SmallImageList = this.smallImages;
			this._selectorView.TabIndex = 2;
			this._selectorView.View = System.Windows.Forms.View.Details;
			this._selectorView.DoubleClick += new System.EventHandler(_selectorView_DoubleClick);
			this._selectorView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(_selectorView_ColumnClick);
			this._selectorView.SelectedIndexChanged += new System.EventHandler(this._selectorView_SelectedIndexChanged);
			// 
			// _symbolHeader
			// 
			this._symbolHeader.Text = "Symbol";
			this._symbolHeader.Width = 80;
			// 
			// _nameHeader
			// 
			this._nameHeader.Text = "Name";
			this._nameHeader.Width = 180;
			// 
			// _periodicityHeader
			// 
			this._periodicityHeader.Text = "Periodicity";
			// 
			// _firstDataHeader
			// 
			this._firstDataHeader.Text = "First Date";
			// 
			// _lastDateHeader
			// 
			this._lastDateHeader.Text = "Last Date";
			// 
			// _compositeHeader
			// 
			this._compositeHeader.Text = "Composite";
			this._compositeHeader.Width = 76;
			// 
			// MSFileView
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this._selectorView});
			this.Name = "MSFileView";
			this.Size = new System.Drawing.Size(600, 300);
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadDirectory(string path)
		{
			MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
			secInfo.dwTotalSize = 0;

			// Releases any earlier folder id and empties the list, so repeated loads never pile up
			// rows.
			CloseDirectory();

			foreach (string dir in Directory.GetDirectories(path)) {
				ListViewItem item = new ListViewItem(Path.GetFileName(dir));
				item.ImageIndex = 1;
				// Folder rows use image 1, which SelectionIsFolder checks, and they carry the
				// sorter's KeepAtTop marker instead of a handle.
				item.Tag = SmartListViewSorter.KeepAtTop;
				_selectorView.Items.Add(item);
			}

			int r;
			// If the open still fails with a negative code after the forced retry, an error box is
			// shown and the load stops, with only the subfolder rows listed.
			r = MSFL1.OpenDirectory(path, out _dirID, OpenDirFlags.MSFL_DIR_NO_FLAGS);
			if (r == UserIdAlreadyInDir) {
				r = MSFL1.OpenDirectory(path, out _dirID, OpenDirFlags.MSFL_DIR_FORCE_USER_IN);
			}
			if (r < 0) {
				ShowError("This MetaStock folder could not be opened.", r);
				return;
			}
			secInfo.dwTotalSize = SecurityInfoSize;
			r = MSFL1.GetFirstSecurityInfo(_dirID, ref secInfo);
			if (r >= 0) {
				// Rows are gathered first and then added in a single AddRange call.
				ArrayList list = new ArrayList();
				while (r >= 0) {
					// A record whose row cannot be built is skipped, and the loop moves on. The
					// EndOfList check comes after the Add, so the last record is still listed.
					try {
						list.Add(MakeListItem(ref secInfo));
						if (r == EndOfList) {
							break;
						}
					}
					catch {
					}
					try {
						// The next record is found from the current record's handle.
						r = MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
					}
					catch {
					}
				}
				if (list.Count > 0) {
					ListViewItem[] items = new ListViewItem[list.Count];
					list.CopyTo(items);
					_selectorView.Items.AddRange(items);
				}
			}
			// Rows read before a failing fetch have already been added above, and a negative final
			// code also shows the error.
			if (r < 0) {
				ShowError("This MetaStock folder could not be opened.", r);
			}
		}

		private ListViewItem MakeListItem(ref MSFLSecurityInfo secInfo) {
			// lFirstDate and lLastDate are eight-digit yyyyMMdd integers, reformatted to the
			// current culture's short date. If either one fails to parse, both keep their raw
			// digits.
			string start = secInfo.lFirstDate.ToString();
			string end = secInfo.lLastDate.ToString();
			try {
				DateTime dt1 = DateTime.ParseExact(
					start, "yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
				DateTime dt2 = DateTime.ParseExact(
					end, "yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
				start = dt1.ToString("d");
				end = dt2.ToString("d");
			}
			catch {}
			// Image 0 marks a security row, and Tag holds the handle that GetData passes to
			// Helpers.GetRawData. The subitems follow the column order: name, periodicity, first
			// date, last date, composite.
			return new ListViewItem(secInfo.szSymbol) {
				ImageIndex = 0,
				SubItems = { 
					secInfo.szName,
					MSFLApis.GetPeriodicityString(secInfo.cPeriodicity),
					start,
					end,
					secInfo.szCompSymbol.ToString() },
				Tag = secInfo.hSecurity
			};
		}

		public void CloseDirectory()
		{
			// A value of 0 means no folder is open, so repeated calls only clear the list.
			if (_dirID != 0) {
				MSFL1.CloseDirectory(_dirID);
				_dirID = 0;
			}

			_selectorView.Items.Clear();
		}

		/// <summary>
		/// Builds a readable reason from the error enum name. For example,
		/// MSFL_ERR_UNRECOGNIZED_VERSION loses its prefix, its underscores become spaces and it is
		/// cased to "Unrecognized version", which is shown together with the numeric code.
		/// </summary>
		public void ShowError(string message, int errorNum) {
			Errors error = (Errors) errorNum;
			string description = error.ToString();
			if (description.StartsWith("MSFL_ERR_")) {
				description = description.Substring("MSFL_ERR_".Length);
			}
			description = description.Replace("_", " ");
			description = description.Substring(0, 1).ToUpper() + description.Substring(1).ToLower();
			string fullMessage = string.Format("{0}\r\n\r\nReason: {1} ({2})",
				message, description, errorNum);
			if (error == Errors.MSFL_ERR_UNRECOGNIZED_VERSION) {
				fullMessage += "\r\n(This may be caused if a newer version of MetaStock already has this folder open)";
			}
			MessageBox.Show(fullMessage, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		public void GetData(out IList data, out MSFLSecurityInfo secInfo)
		{
			data = null;
			secInfo = new MSFLSecurityInfo();

			ListViewItem theItem = null;
			// MultiSelect is off, so at most one row is found. With no selection, data stays null
			// and secInfo stays a fresh empty struct.
			foreach (ListViewItem item in _selectorView.Items) {
				if (item.Selected) theItem = item;
			}
			if (theItem != null) {
				Helpers.GetRawData((IntPtr)theItem.Tag, out data, out secInfo);
			}
		}

		public bool SelectionIsFolder() {
			if (_selectorView.SelectedIndices.Count != 1) return false;
			// LoadDirectory gives image index 1 only to subfolder rows.
			return (_selectorView.SelectedItems[0].ImageIndex == 1);
		}

		public bool SelectItem(string name) {
			// An exact comparison runs over all rows first, so an exact match wins over a
			// case-insensitive one.
			return SelectItem(name, Comparer.Default) || SelectItem(name, CaseInsensitiveComparer.Default);
		}

		private bool SelectItem(string name, IComparer comp) {
			foreach (ListViewItem item in _selectorView.Items) {
				if (comp.Compare(item.Text, name) == 0) {
					// Every other selection is cleared before the match is selected.
					foreach (ListViewItem s in _selectorView.Items) s.Selected = false;
					item.Selected = true;
					return true;
				}
			}
			return false;
		}

		public bool SelectedItemIsIntraday() {
			if (_selectorView.SelectedIndices.Count != 1) return false;
			try {
				// Subitem 2 is the Periodicity column, filled from MSFLApis.GetPeriodicityString.
				// Folder rows have no subitems, so the index throws here and false is returned.
				return (_selectorView.SelectedItems[0].SubItems[2].Text == "Intraday");
			}
			catch {
				return false;
			}
		}

		public string SelectedItem() {
			if (_selectorView.SelectedIndices.Count != 1) return null;
			return _selectorView.SelectedItems[0].Text;
		}

		private void _selectorView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void _selectorView_DoubleClick(object sender, EventArgs e)
		{
			if (ItemDoubleClick != null) {
				ItemDoubleClick(this, EventArgs.Empty);
			}
		}

		private void _selectorView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Clicking the current column reverses the order. A newly clicked column starts
			// descending if it is one of the two date columns, so the latest dates come first, and
			// ascending otherwise.
			if (e.Column == _sortColumn) {
				_sortOrder = (_sortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
			}
			else {
				_sortColumn = e.Column;
				if ((_sortColumn == 3) || (_sortColumn == 4)) {
					_sortOrder = SortOrder.Descending;
				}
				else {
					_sortOrder = SortOrder.Ascending;
				}
			}
			_sorter.SortOrder = _sortOrder;
			_sorter.SortColumn = _sortColumn;
			_selectorView.Sort();
		}
	}
}
