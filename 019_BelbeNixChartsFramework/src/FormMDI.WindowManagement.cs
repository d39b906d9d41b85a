/*
 * Manages the children of the main MDI window as part of FormMDI. It keeps each child's tab text
 * and tab order in step with the tab strip and arranges children side by side, tiled, or beside a
 * linked scan or watchlist. It also tracks which children are docked and which are floating.
 * _allForms, exposed read-only as MdiChildrenEx, holds every shown child whether docked or
 * floating, while _zOrder and the tab strip give two other orderings of the same forms.
 * SetFloating moves a form between the docked and floating states, and _suppressFloat mutes the
 * visibility and activation handlers during such moves. Dropped files and virtual file streams go
 * to OpenFile, OpenStream or the scan collection, and alert list changes are pushed to every
 * chart.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using DevComponents.DotNetBar;
using BelbeNix.ChartsFramework;
using BelbeNix.Common;
using BelbeNix.Connections;
using BelbeNix.DataManager;
using BelbeNix.BullScan;
using BelbeNix.Controls;
using BelbeNix.BullCharts;
using BelbeNix.BullCharts.Common;
using BellaTor;
using DotNetBar = DevComponents.DotNetBar;


namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Summary description for FormMDI.
	/// </summary>

	#region "FormMDI"

	public partial class FormMDI : DevComponents.DotNetBar.OfficeForm
	{
		#region "Window events"

		// Copy the window's title to its tab.
		private void Window_TextChanged(object sender, EventArgs e)
		{
			// Only IFormChild windows that already own a tab in _objToTab are handled; any other
			// sender is ignored.
			IFormChild child = sender as IFormChild;
			if (child == null)
			{
				return;
			}
			if (!_objToTab.Contains(child))
			{
				return;
			}
			(_objToTab[child] as DotNetBar.TabItem).Text =
				child.FormatTabName(child.TabName);
			// A renamed tab can change its alphabetical position, so the strip is re-sorted before
			// it is repainted.
			SortTabs();
			this.tabStrip.Invalidate();
		}


		// If the form is moved, we show that there is no layout
		private void Window_Move(object sender, EventArgs e)
		{
			// Any manual move clears the layout mode, so a later LayoutWindows() call does nothing
			// until a layout is chosen again.
			MdiLayout = LayoutMethod.None;
		}

		public FormWindowState LastWindowState
		{
			get
			{
				return this._lastWindowState;
			}
			set
			{
				this._lastWindowState = value;
			}
		}


		#endregion "Window events"

		#region "sorted tabs"

		private bool SortTabsAlphabetical
		{
			get { return _sortTabs; }
			set
			{
				// Returning on an unchanged value avoids rewriting Preferences and re-sorting for
				// nothing.
				if (value == _sortTabs)
				{
					return;
				}
				_sortTabs = value;
				Preferences.SortTabsAlphabetical = value;
				this.SetItemChecked("MdiTabsAlphabetical", value);
				// Sorting happens only when the option is turned on; turning it off leaves the
				// current order in place.
				if (value)
				{
					SortTabs();
				}
			}
		}

		private void SortTabs()
		{
			// No sorting takes place while SymbolLinked is true, even with the option on.
			if (_sortTabs && !SymbolLinked)
			{
				// _suppressTabMove is raised while the strip is emptied and refilled, and then its
				// earlier value is restored rather than cleared, so a caller that had already
				// raised it keeps it raised.
				bool wasSuppressed = _suppressTabMove;
				_suppressTabMove = true;
				// Clearing the Tabs collection drops the selection, so the selected tab is
				// remembered here and selected again afterwards.
				DotNetBar.TabItem selectedTab = tabStrip.SelectedTab;
				ArrayList tabItems = new ArrayList(tabStrip.Tabs);
				tabItems.Sort(new TabComparer());
				tabStrip.Tabs.Clear();
				foreach (DotNetBar.TabItem tab in tabItems)
				{
					tabStrip.Tabs.Add(tab);
				}
				tabStrip.SelectedTab = selectedTab;
				_suppressTabMove = wasSuppressed;
			}
		}

		#endregion "sorted tabs" 

		#region "rename tab"

		private void PromptRenameTab()
		{
			if (_appRoot.SelectedForm != null)
			{
				using (FormTabName f = new FormTabName())
				{
					f.TabForm = _appRoot.SelectedForm;
					if (f.ShowDialog(this) == DialogResult.OK)
					{
						// Reuses the title-change handler so the renamed tab gets its new text and
						// is re-sorted if sorting is on.
						Window_TextChanged(f.TabForm, EventArgs.Empty);
					}
				}
			}
		}

		#endregion "rename tab"

		#region "arrange tabs"

		public void PromptArrangeTabs()
		{
			if (MdiChildrenEx.Count == 0)
			{
				return;
			}

			using (FormArrangeList f = new FormArrangeList())
			{
				f.CurrentlySorted = SortTabsAlphabetical;

				f.Icon = this.Icon;
				f.Text = "Arrange Tabs";
				f.Label = "Window Tabs:";
				// With ModifyOriginalList set, the dialog reorders tabStrip.Tabs itself, so no
				// copy is written back here; only the sort choice is read back, and only on OK.
				f.ModifyOriginalList = true;
				f.List = tabStrip.Tabs;
				f.SelectedItem = tabStrip.SelectedTab;
				f.DrawMode = DrawMode.OwnerDrawVariable;
				f.DrawItem +=
					new DrawItemEventHandler(ArrangeTabs_DrawItem);
				f.MeasureItem +=
					new MeasureItemEventHandler(ArrangeTabs_MeasureItem);
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					SortTabsAlphabetical = f.CurrentlySorted;
				}
				// Repaints in both cases, because the tab order may already have changed inside
				// the dialog.
				this.tabStrip.Invalidate();
			}
		}

		private void ArrangeTabs_MeasureItem
			(object sender, MeasureItemEventArgs e)
		{
			// A fixed 17-pixel row fits the 16-pixel icon drawn at a 1-pixel offset in
			// ArrangeTabs_DrawItem.
			e.ItemHeight = 17;
		}

		private void ArrangeTabs_DrawItem
			(object sender, DrawItemEventArgs e)
		{
			// Draw the normal gloop into the background
			e.DrawBackground();

			Graphics g = e.Graphics;

			// Get the item being drawn
			FormArrangeList list = sender as FormArrangeList;
			if (sender == null)
			{
				return;
			}
			DotNetBar.TabItem tab = list.GetItem(e.Index) as DotNetBar.TabItem ;

			if (tab != null)
			{
				try
				{
					// Draw the item at the left, beside the text
					if (tab.Icon != null)
					{
						Point p = e.Bounds.Location;
						p.Offset(1, 1);
						// The icon is drawn unscaled 1 pixel in from the row's top-left corner;
						// any exception from the conversion or the draw is swallowed, and the text
						// is still drawn.
						g.DrawImageUnscaled(tab.Icon.ToBitmap(), p);
					}

				}
				catch(Exception)
				{
					// Image draw doesn't always work
				}

				using (Brush b = new SolidBrush(e.ForeColor))
				{
					using (StringFormat f = new StringFormat())
					{
						f.FormatFlags = StringFormatFlags.NoWrap;
						
						// Draw the item's name
						Rectangle r;
						r = e.Bounds;
						// The text starts 19 pixels to the right, past the icon, and the width is
						// cut by the same amount so NoWrap text clips at the row's right edge.
						r.Offset(19, 1);
						r.Width -= 19;
						g.DrawString(tab.Text, e.Font, b, r, f);
					}
				}
			}   

			// Complete the drawing
			e.DrawFocusRectangle();
		}
        #endregion "arrange tabs"

        #region "slideshow"

        public bool TabsVisible
		{
			get
			{
				return tabStrip.Visible;
			}
			set
			{
				tabStrip.Visible = value;
			}
		}

		private void timerSlideShow_Tick(object sender, EventArgs e)
		{
			DoAutoFlip();
		}

		private void DoAutoFlip()
		{
			// If a top-level menu button or any context menu is open, the tab is not changed, so
			// the slideshow does not pull the view away from a menu in use.
			foreach (DevComponents.DotNetBar.BaseItem item in GetBar("barMainMenu").Items)
			{
				if (item is DotNetBar.ButtonItem && item.Expanded)
				{
					return;
				}
			}
			foreach (DevComponents.DotNetBar.BaseItem item in this.dotNetBarManager.ContextMenus)
			{
				if (item.Expanded) return;
			}

			int index = tabStrip.Tabs.IndexOf(tabStrip.SelectedTab);
			// Moves to the next tab and wraps around: with 4 tabs, index 3 becomes 0. If no tab is
			// selected, IndexOf gives -1 and the first tab is chosen.
			index = (index + 1) % tabStrip.Tabs.Count;
			tabStrip.SelectedTab = tabStrip.Tabs[index];
		}
        #endregion "slideshow"

        #region "Button state update"

        private void UpdateSlideShowButtons()
		{
			if (tabStrip == null || timerSlideShow == null)
			{
				return;
			}
			// The slideshow needs at least two tabs; the faster and slower commands also need the
			// timer to be running.
			bool enabled = (tabStrip.Tabs.Count > 1);
			this.SetItemEnabled("MdiSlideShow", enabled);
			this.SetItemEnabled("MdiSlideShowFaster",
				timerSlideShow.Enabled & enabled);
			this.SetItemEnabled("MdiSlideShowSlower",
				timerSlideShow.Enabled & enabled);
			this.SetItemEnabled("MdiMaximiseWindow", (MdiChildrenEx.Count > 0));
			// With fewer than two tabs the timer is stopped and the menu check cleared, so
			// DoAutoFlip only runs while there is more than one tab.
			if (!enabled)
			{
				timerSlideShow.Enabled = false;
				this.SetItemChecked("MdiSlideShow", false);
			}
		}
		#endregion

		#region "Layout code"

		public LayoutMethod MdiLayout
		{
			get { return _mdiLayout; }
			set
			{
				_mdiLayout = value;
				// Any layout other than LinkedScan forgets the scan window, so ScanLayoutWindow
				// only stays set while the linked-scan layout is active.
				if (_mdiLayout != LayoutMethod.LinkedScan)
				{
					ScanLayoutWindow = null;
				}
			}
		}

		public FormScanResults ScanLayoutWindow
		{
			get { return _scanLayoutWindow; }
			set { _scanLayoutWindow = value; }
		}

		public void LayoutWindows()
		{
			// The mode is saved first because the layout routines move forms, and a move can reset
			// MdiLayout (Window_Move sets None). Writing the saved value back afterwards keeps the
			// chosen mode. For LinkedScan it also keeps ScanLayoutWindow, because the setter
			// clears that only for other modes.
			LayoutMethod oldLayout = MdiLayout;
			switch (MdiLayout)
			{
				case LayoutMethod.Horizontal:
					LayoutWindows(false);
					break;
				case LayoutMethod.Vertical:
					LayoutWindows(true);
					break;
				case LayoutMethod.Tile:
					LayoutWindowsTiled();
					break;
				case LayoutMethod.LinkedScan:
					LayoutLinkedScan();
					break;
			}
			MdiLayout = oldLayout;
		}

		public void LayoutWindows(bool vertically)
		{
			Rectangle rect = GetMdiRect();
			this.SuspendLayout();
			// side is the length being split: the width for side-by-side columns, the height for
			// stacked rows. Minimized forms are skipped and keep their place.
			int side = vertically ? rect.Width : rect.Height;
			int pos = 0;
			int last = 0;
			int count = 0;

			foreach (Form form in MdiChildren)
			{
				if (form.WindowState != FormWindowState.Minimized)
				{
					count++;
				}
			}

			foreach (Form form in MdiChildren)
			{
				if (form.WindowState != FormWindowState.Minimized)
				{
					pos++;
					// Each edge is computed from the running position instead of adding a fixed
					// size, so rounding does not pile up. With side 1000 and 3 forms, the edges
					// are 333, 666 and 1000, giving sizes 333, 333 and 334. With no visible forms,
					// the loop body never runs, so no division by zero occurs.
					int next = side * pos / count;
					int size = (next - last);
					form.SuspendLayout();
					form.WindowState = FormWindowState.Normal;
					if (vertically)
					{
						form.Location = new System.Drawing.Point(last, 0);
						form.Size = new Size(size, rect.Height);
					}
					else
					{
						form.Location = new System.Drawing.Point(0, last);
						form.Size = new Size(rect.Width, size);
					}
					form.ResumeLayout();
					last = next;
				}
			}
			this.ResumeLayout();
		}

		public Rectangle GetMdiRect()
		{
			int leftofset = 0;
			DevComponents.DotNetBar.Bar DockBarManagers = dotNetBarManager.Bars["DockBarManagers"];
			// A docked, visible DockBarManagers bar takes its width plus 2 pixels. When it is
			// auto-hidden on the left or right side, only the height of its grab handle is taken.
			if (DockBarManagers.Docked == true && DockBarManagers.Visible  == true)
			{
				leftofset = DockBarManagers.Bounds.Width + 2;
			}
			else if (this.DockBarManagers.AutoHide)
			{
				if (this.DockBarManagers.AutoHideSide == DevComponents.DotNetBar.eDockSide.Left || this.DockBarManagers.AutoHideSide == DevComponents.DotNetBar.eDockSide.Right)
				{
					leftofset = this.DockBarManagers.GrabHandleRect.Height;
				}
			}


			// The result starts at 0,0 in child-area coordinates. Its width is the client width
			// less the left and right dock sites, the bar offset computed above, two borders and 4
			// pixels. Its height is the client height less the top and bottom dock sites, the tab
			// strip, two borders and 2 pixels. Either value can be zero or negative in a small
			// window.
			Size borderSize = SystemInformation.BorderSize;
			return new Rectangle(0, 0, ClientSize.Width -
				dotNetBarManager.ToolbarLeftDockSite.Width -
				leftofset -
				dotNetBarManager.ToolbarRightDockSite.Width -
				(borderSize.Width * 2) - 4,
				ClientSize.Height -
				dotNetBarManager.ToolbarTopDockSite.Height -
				dotNetBarManager.ToolbarBottomDockSite.Height -
				tabStrip.Height -
				(borderSize.Height * 2) - 2);
		}

		public void LayoutWindowsTiled()
		{
			Size borderSize = SystemInformation.BorderSize;
			Rectangle rect = GetMdiRect();
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			int count = 0;
			foreach (Form form in MdiChildren)
			{
				if (form.WindowState != FormWindowState.Minimized)
				{
					count++;
				}
			}
			if (count == 0)
			{
				return;
			}
			// k is the column count, chosen so cells come closest to a width-to-height ratio of R
			// (1.1). X is the ideal column count; its floor and its ceiling are compared, and the
			// one whose cell ratio is nearer R wins. Example with a 1100x1000 area and 5 forms: X
			// = sqrt(5) ≈ 2.24. Three columns give a cell ratio of 0.61, which is 1.8 times off R.
			// Two columns give 1.375, which is only 1.25 times off, so k = 2.
			double R = 1.1;
			double ratio = (double)rect.Width / (double)rect.Height;
			double N = count;
			double X = Math.Sqrt(N * R / ratio) * ratio / R;
			int lower = (int)Math.Floor(X);
			int upper = (int)Math.Ceiling(X);
			// Neither candidate may exceed the number of forms, and if the floor is 0 the ceiling
			// is used as is.
			lower = Math.Min(lower, count);
			upper = Math.Min(upper, count);
			int k = upper;

			if (lower != 0 && lower != upper)
			{
				try
				{
					double upperFit = ratio * (N / upper) / upper;
					double lowerFit = ratio * (N / lower) / lower;
					double upperDiff = upperFit > R ? upperFit / R : R / upperFit;
					double lowerDiff = lowerFit > R ? lowerFit / R : R / lowerFit;
					if (lowerDiff < upperDiff)
					{
						k = lower;
					}
				}
				catch
				{
				}
			}
			double FittedH = k;
			// across is the most rows any column holds, and remainder is how many columns hold one
			// row fewer. With 5 forms in 2 columns, across = 3 and remainder = 1, so column 0 has
			// 2 rows and column 1 has 3.
			int across = (int)Math.Ceiling(N / FittedH);
			int remainder = across * k - count;
			this.SuspendLayout();
			int curRow = 0;
			int curRemainder = 0;
			// curRemainder counts the current column and curRow the row inside it. The first
			// remainder columns get across-1 rows and the rest get across.
			int height = across - (curRemainder < remainder ? 1 : 0);
			foreach (Form form in MdiChildren)
			{
				if (form.WindowState != FormWindowState.Minimized)
				{
					try
					{
						// Edges are computed from the index times the total over the count, so
						// rounding gaps do not add up. In the example, both columns are 550 wide,
						// column 0 rows are 500 high, and column 1 rows fall at 0, 333, 666 and
						// 1000.
						int left = rect.Width * curRemainder / k;
						int right = rect.Width * (curRemainder + 1) / k;
						int top = rect.Height * curRow / height;
						int bottom = rect.Height * (curRow + 1) / height;
						form.SuspendLayout();
						form.WindowState = FormWindowState.Normal;
						form.Location = new System.Drawing.Point(left, top);
						form.Size = new Size(right - left, bottom - top);
						form.ResumeLayout();
					}
					catch { }
					curRow++;
					// When a column fills, the layout moves to the next column and recomputes its
					// row count from the remainder rule.
					if (curRow == height)
					{
						curRow = 0;
						curRemainder++;
						height = across - (curRemainder < remainder ? 1 : 0);
					}
				}
			}
			this.ResumeLayout();
		}

		public void LayoutLinkedScan()
		{
			// The scan window is read into a local first because moving the forms can change
			// MdiLayout and so clear ScanLayoutWindow. It is stored again at the end.
			FormScanResults scanWin = _scanLayoutWindow;
			if (scanWin == null)
			{
				return;
			}
			FormChart chartForm = scanWin.LinkedChart;
			if (chartForm == null)
			{
				return;
			}
			Rectangle rect = GetMdiRect();
			this.SuspendLayout();
			// The split starts at 4/5 of the width for scanWidth, and the other part is then
			// raised to the scan window's minimum width. With width 1000 and minimum 300:
			// scanWidth starts at 800, the other part is raised from 200 to 300, and scanWidth
			// becomes 700.
			int scanWidth = (int)
				Math.Floor(((decimal)rect.Width * 4) / 5);
			int chartWidth = rect.Width - scanWidth;
			// Enforce minimum width of scan window
			chartWidth = Math.Max(chartWidth, scanWin.MinimumSize.Width);
			scanWidth = rect.Width - chartWidth;

			chartForm.SuspendLayout();
			scanWin.SuspendLayout();
			chartForm.WindowState = FormWindowState.Normal;
			chartForm.Location = new System.Drawing.Point(0, 0);
			// The chart gets the left part, scanWidth wide; the scan window gets the rest, less 1
			// pixel, starting at that x.
			chartForm.Size = new Size(scanWidth, rect.Height);

			scanWin.WindowState = FormWindowState.Normal;
			scanWin.Location = new System.Drawing.Point(scanWidth, rect.Top);
			scanWin.Size = new Size(rect.Width - scanWidth - 1, rect.Height);

			chartForm.BringToFront();
			chartForm.ResumeLayout();
			scanWin.ResumeLayout();

			// Ensure other floating windows can still be manipulated
			foreach (Form form in MdiChildren)
			{
				if (form != chartForm && form != scanWin)
				{
					// Any other window that reaches the right or bottom edge is pulled back
					// inside. If it is larger than the area in that direction, it is moved to 0
					// and cut to the area's size; otherwise it is moved so its far edge meets the
					// area edge.
					if (form.Right >= rect.Width ||
						form.Bottom >= rect.Height)
					{
						form.SuspendLayout();
						Point p = form.Location;
						Size size = form.Size;
						if (form.Right >= rect.Width)
						{
							if (form.Width > rect.Width)
							{
								p.X = 0;
								size.Width = rect.Width;
							}
							else
							{
								p.X = rect.Width - form.Width;
							}
						}
						if (form.Bottom >= rect.Height)
						{
							if (form.Height > rect.Height)
							{
								p.Y = 0;
								size.Height = rect.Height;
							}
							else
							{
								p.Y = rect.Height - form.Height;
							}
						}
						form.Location = p;
						form.Size = size;
						form.ResumeLayout();
					}
				}
			}

			ScanLayoutWindow = scanWin;
			this.ResumeLayout();
		}


		public void LayoutLinkedDynamicWatchlist(WatchlistGridView wgv)
		{
			LayoutMethod oldLayout = MdiLayout;
			// Same 4/5 split and minimum-width rule as LayoutLinkedScan, but the minimum comes
			// from the watchlist window.
			if (wgv == null) return;
			FormChart chartForm = (FormChart)wgv.LinkedChart;
			if (chartForm == null) return;

			// Rectangle Area
			Rectangle rect = GetMdiRect();

			this.SuspendLayout();

			// Left section Size(for chart)
			// 4/5 of all width
			int watchlistWidth = (int)Math.Floor(((decimal)rect.Width * 4) / 5);

			// Right section Size(for watchlist)
			int chartWidth = rect.Width - watchlistWidth;

			// Enforce minimum width of watchlist window
			chartWidth = Math.Max(chartWidth, wgv.MinimumSize.Width);

			watchlistWidth = rect.Width - chartWidth;

			chartForm.SuspendLayout();
			wgv.SuspendLayout();
			// A docked watchlist takes the right-hand part and the chart the left. When the
			// watchlist is floating, it is left where it is and the chart is maximized instead.
			if (!wgv.floated)
			{

				// watchlist window will always on the right side and take 1/5 of width side.
				wgv.WindowState = FormWindowState.Normal;
				wgv.Location = new System.Drawing.Point(watchlistWidth, rect.Top);
				wgv.Size = new Size(rect.Width - watchlistWidth - 1, rect.Height);

				//chart window will always on the left side and take 4/5 of width side.
				chartForm.WindowState = FormWindowState.Normal;
				chartForm.Location = new System.Drawing.Point(0, 0);
				chartForm.Size = new Size(watchlistWidth, rect.Height);
			}
			else
			{
				chartForm.WindowState = FormWindowState.Maximized;
			}

			chartForm.BringToFront();
			chartForm.ResumeLayout();
			wgv.ResumeLayout();


			// Ensure other floating windows can still be manipulated
			foreach (Form form in MdiChildren)
			{
				if (form != chartForm && form != wgv)
				{
					if (form.Right >= rect.Width || form.Bottom >= rect.Height)
					{
						form.SuspendLayout();
						Point p = form.Location;
						Size size = form.Size;
						if (form.Right >= rect.Width)
						{
							if (form.Width > rect.Width)
							{
								p.X = 0;
								size.Width = rect.Width;
							}
							else
							{
								p.X = rect.Width - form.Width;
							}
						}
						if (form.Bottom >= rect.Height)
						{
							if (form.Height > rect.Height)
							{
								p.Y = 0;
								size.Height = rect.Height;
							}
							else
							{
								p.Y = rect.Height - form.Height;
							}
						}
						form.Location = p;
						form.Size = size;
						form.ResumeLayout();
					}
				}
			}

			this.ResumeLayout();
			// Writes back the mode read at entry, so moves made here do not leave MdiLayout
			// changed.
			MdiLayout = oldLayout;
		}

		public void CleanSymbolList()
		{
			foreach (Form form in _appRoot.FormMDI.ZOrderList)
			{
				// For every chart in z-order whose CanSave is false, the chart's symbol is removed
				// from ControlManager's symbol list.
				if (form is FormChart && !((IFormChild)form).CanSave)
				{
					ControlManager.DeleteSymbolFromList((((IFormChild)form).Security.Symbol));
				}
			}
		}

		#endregion "Layout code"

		#region "ZOrder ws TabOrder"

		public void CleanZOrderList()
		{
			// temp joins the docked MDI children with the forms in MdiChildrenEx, which also holds
			// floating forms that MdiChildren leaves out.
			IList temp = new ArrayList(MdiChildren);
			foreach (Form form in MdiChildrenEx)
			{
				if (!temp.Contains(form))
				{
					temp.Add(form);
				}
			}
			// Stale forms are collected first and removed afterwards, so _zOrder is not changed
			// while it is being enumerated.
			IList remove = new ArrayList();
			foreach (Form form in _zOrder)
			{
				if (!temp.Contains(form))
				{
					remove.Add(form);
				}
			}
			foreach (Form form in remove)
			{
				_zOrder.Remove(form);
			}
			foreach (Form form in temp)
			{
				if (!_zOrder.Contains(form))
				{
					// Forms not yet tracked go to the front of _zOrder; existing entries keep
					// their relative order.
					_zOrder.Insert(0, form);
				}
			}
		}

		public IList ZOrderList
		{
			get { return _zOrder; }
		}

		public IList TabOrderList
		{
			get
			{
				// Returns forms in tab-strip order, keeping only tabs that map to a Form which is
				// also in ZOrderList.
				IList l = new ArrayList();
				foreach (DotNetBar.TabItem tab in tabStrip.Tabs)
				{
					if ((_tabToObj[tab] != null) &&
						(_tabToObj[tab] is Form) &&
						(this.ZOrderList.IndexOf(_tabToObj[tab]) > -1))
					{
						l.Add(_tabToObj[tab]);
					}
				}
				return l;
			}
		}

		#endregion "ZOrder ws TabOrder"

		#region "Floating window management code"

		public bool HasFloatingWindow
		{
			get
			{
				if (MdiChildrenEx.Count == 0)
				{
					return false;
				}
				// Floating here means a tracked form whose MdiParent is null; FloatingForms uses
				// the same test.
				foreach (Form form in MdiChildrenEx)
				{
					if (form.MdiParent == null)
					{
						return true;
					}
				}
				return false;
			}
		}

		private IList FloatingForms
		{
			get
			{
				ArrayList floats = new ArrayList();
				foreach (Form form in MdiChildrenEx)
				{
					if (form.MdiParent == null)
					{
						floats.Add(form);
					}
				}
				return floats;
			}
		}

		#endregion "Floating window management code"

		#region "Active form management code"

		public Form CurrentActiveChildForm
		{
			get
			{
				// When another top-level window, such as a floating child, is active, that window
				// is returned. Otherwise the docked active MDI child is returned, which may be
				// null.
				if (Form.ActiveForm == null)
				{
					return this.ActiveMdiChild;
				}
				if (Form.ActiveForm != this)
				{
					return Form.ActiveForm;
				}
				return this.ActiveMdiChild;
			}
		}

		public Form ActiveMdiChildEx
		{
			get { return _activeForm; }
			set { _activeForm = value; }
		}

		public IList MdiChildrenEx
		{
			get
			{
				// The read-only wrapper is made once and wraps _allForms itself, so later
				// additions and removals show through it. Callers cannot change the list through
				// it.
				if (_readOnlyForms == null)
				{
					_readOnlyForms = ArrayList.ReadOnly(_allForms);
				}
				return _readOnlyForms;
			}
		}

		private void FloatWindow(Form form, bool floatState)
		{
			// Returns early if the form is already in the requested state, so its saved position
			// is not swapped twice.
			if ((form.MdiParent == null) == floatState)
			{
				return;
			}
			try
			{
				// While the form is reparented, _suppressFloat makes Window_VisibleChanged and
				// Window_Activated ignore its events. A hide during the move would otherwise drop
				// it from _allForms or change the active form. The finally block clears the flag
				// even if SetFloating throws.
				_suppressFloat = true;
				SetFloating(form, floatState);

				if (form is IFormBrowser)
				{
					((IFormBrowser)form).AfterFloatChange();
				}
				else if (form is WatchlistGridView)
				{
					((WatchlistGridView)form).floated = floatState;
				}
			}
			finally
			{
				_suppressFloat = false;
			}
		}

		private void Window_FormClosed(object sender, EventArgs e)
		{
			Form form = sender as Form;
			// A closed form leaves _allForms, and if it was the active form, the active form is
			// cleared and the change is announced.
			if (_allForms.Contains(form))
			{
				_allForms.Remove(form);
				if (_activeForm == form)
				{
					_activeForm = null;
					OnActiveFormChanged();
				}
			}
		}

		private void Window_VisibleChanged(object sender, EventArgs e)
		{
			if (_suppressFloat)
			{
				return;
			}
			Form form = (Form)sender;
			// A form that becomes visible and is not yet tracked becomes the active form, and the
			// change is announced before the form is added to _allForms.
			if (form.Visible && !_allForms.Contains(form))
			{
				_activeForm = (Form)sender;
				OnActiveFormChanged();
				_allForms.Add(form);
			}
			if (!form.Visible && _allForms.Contains(form))
			{
				_allForms.Remove(form);
				if (_activeForm == form)
				{
					_activeForm = null;
					OnActiveFormChanged();
				}
			}
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			if (_suppressFloat)
			{
				return;
			}
			if (sender != _activeForm)
			{
				_activeForm = (Form)sender;
				OnActiveFormChanged();
			}
			else if (MdiChildren.Length == 0)
			{
				OnActiveFormChanged();
			}
		}

		private void UnFloatAllWindow()
		{
			_suppressFloat = true;
			// The floating forms are gathered first, then each one is docked back in the MDI
			// parent.
			ArrayList floats = new ArrayList();
			foreach (Form form in MdiChildrenEx)
			{
				if (form.MdiParent == null)
				{
					floats.Add(form);
				}
			}
			foreach (Form form in floats)
			{
				SetFloating(form, false);
			}
			_suppressFloat = false;
		}

		private void SetFloating(Form form, bool floating)
		{
			if (!(form is IFormChild))
			{
				return;
			}
			// Save the old position and window state in a local var
			WindowStateInfo windowValues = ((IFormChild)form).OldWindowStateInfo;

			// Save the new position and window state to restore when toggling state back
			((IFormChild)form).OldWindowStateInfo =
				new WindowStateInfo(form.Location, form.WindowState, form.Size);

			if (floating)
			{
				form.MdiParent = null;
				form.WindowState = FormWindowState.Normal;
				// A floating form is owned by the main window, so it stays above it and is
				// minimized and closed with it.
				form.Owner = this;
			}
			else
			{
				if (form.MdiParent == null)
				{
					form.MdiParent = this;
					form.Owner = null;
					form.Activate();
				}
			}

			// On a form's first float, with no saved state, it is placed at the main window's
			// location. On its first dock it keeps whatever position it has.
			if (windowValues.Equals(WindowStateInfo.Empty))
			{
				if (floating)
				{
					form.Location = this.Location;
					return;
				}
			}
			else
			{
				form.Location = windowValues.Position;
				form.Size = windowValues.WindowSize;
				form.WindowState = windowValues.WindowState;
				return;
			}
		}

		private void UpdateFormOwner()
		{
			// Nothing is done during initialisation. Otherwise the window order follows the active
			// child: a docked child brings the main window forward, and a floating child brings
			// the floating forms forward.
			if (_initing)
			{
				return;
			}
			_suppressFloat = true;

			if (ActiveMdiChildEx != null)
			{
				if (ActiveMdiChildEx.MdiParent != null)
				{
					ShowMainForm();
				}
				else
				{
					ShowFloatingForm();
				}
			}

			_suppressFloat = false;
		}

		private void ShowMainForm()
		{
			_suppressFloat = true;
			// The owned forms are released from last to first, because each release shrinks the
			// array that OwnedForms returns, and counting down keeps the index valid.
			for (int i = OwnedForms.GetLength(0) - 1; i > -1; i--)
			{
				OwnedForms[i].Owner = null;
			}
			this.BringToFront();
			// Switching TopMost on and then off raises the main window to the top of the window
			// order without leaving it topmost.
			TopMost = true;
			TopMost = false;
			_suppressFloat = false;
		}

		private void ShowFloatingForm()
		{
			_suppressFloat = true;
			TopMost = false;
			Form target = ActiveMdiChildEx;
			// Every unowned floating form except the target is made owned by the main window and
			// raised. The target is added last so it ends up on top and can be activated.
			foreach (Form form in MdiChildrenEx)
			{
				if (form.MdiParent == null && form.Owner == null && (form != target))
				{
					AddOwnedForm(form);
					form.BringToFront();
				}
			}
			if (target != null)
			{
				AddOwnedForm(target);
			}

			target.BringToFront();
			target.Activate();
			_suppressFloat = false;
		}

		public bool CanShowToolTip(FormChart form)
		{
			// GetWindowThreadProcessId with a null second argument returns the creating thread's
			// id. Tooltips are refused when the foreground window does not belong to this window's
			// thread.
			IntPtr processId = User32.GetWindowThreadProcessId(User32.GetForegroundWindow(), IntPtr.Zero);
			IntPtr appId = User32.GetWindowThreadProcessId(this.Handle, IntPtr.Zero);
			if (processId != appId)
			{
				return false;
			}
			// With no docked active child, the main window itself being in the foreground also
			// refuses the tooltip.
			if (this.ActiveMdiChild == null)
			{
				if (User32.GetForegroundWindow() == this.Handle)
				{
					return false;
				}
			}
			// Otherwise the tooltip is allowed only for a chart docked in this window or for the
			// floating form that is currently active.
			return (form.MdiParent == this || form == ActiveMdiChildEx);
		}

		#endregion "Active form management code"

		#region "Child find methods"
		private IList FindChildForms(Type type)
		{
			ArrayList children = new ArrayList();

			// Only these types are searched. Any other type returns null, not an empty list. The
			// match is on the exact type, not subclasses; for the interface, any form implementing it matches.
			if (type != typeof(FormChart) &&
				type != typeof(FormScanResults) &&
				type != typeof(IFormBrowser))
			{
				return null;
			}

			foreach (Form form in MdiChildrenEx)
			{
				if (form.GetType() == type ||
					(type == typeof(IFormBrowser) && form is IFormBrowser))
				{
					children.Add(form);
				}
			}

			return children;
		}

		public IList FindDynamicWatchlistForms(string name)
		{
			List<WatchlistGridView> children = new List<WatchlistGridView>();
			

			foreach (Form frm in MdiChildrenEx)
			{
				if (frm is WatchlistGridView)
					children.Add((WatchlistGridView)frm);
			}

			// An empty name returns every watchlist window. Any other name keeps only exact,
			// case-sensitive matches on watchlistName. name must not be null, because its Length
			// is read.
			if (name.Length > 0)
			{
				children = children.FindAll(x => x.watchlistName == name);
			}
			return children;
		}

		public IList FindChartLinkedScan(FormChart chartForm)
		{
			ArrayList children = new ArrayList();
			// A null chart gives an empty list rather than null, so callers can always enumerate
			// the result.
			if (chartForm == null)
			{
				return children;
			}
			foreach (Form form in MdiChildrenEx)
			{
				if (form is FormScanResults &&
					((FormScanResults)form).LinkedChart == chartForm)
				{
					children.Add(form);
				}
			}
			return children;
		}

		#endregion

		#region "OLE drag and drop"

		private void FormMDI_DragEnter(object sender,
			System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// The drop is accepted if any dropped file ends in one of the four extensions,
				// compared in lower case.
				foreach (string filename in
					(string[])e.Data.GetData(DataFormats.FileDrop))
				{
					string file = filename.ToLower();
					if (file.EndsWith(".bw") ||
						file.EndsWith(".bc") ||
						file.EndsWith(".bct") ||
						file.EndsWith(".sc"))
					{
						e.Effect = DragDropEffects.All;
						return;
					}
				}
			}
			// Virtual files, which come as a descriptor plus a content stream with no path on
			// disk, are checked by the name in their descriptor and accepted as Copy. Anything
			// else leaves the drop effect unchanged.
			if (e.Data.GetDataPresent("FileGroupDescriptor") &&
				e.Data.GetDataPresent("FileContents"))
			{
				string file =
					FileNameFromGroupDescriptor(e.Data).ToLower();
				if (file.EndsWith(".bw") ||
					file.EndsWith(".bc") ||
					file.EndsWith(".bct")
					|| file.EndsWith(".sc"))
				{
					e.Effect = DragDropEffects.Copy;
					return;
				}
			}
			return;
		}

		private void FormMDI_DragDrop(object sender,
			System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				// Files dropped from disk are opened one by one, and names with other extensions
				// are skipped. When FileDrop data is present, the virtual-file branch is not
				// tried.
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					foreach (string filename in
						(string[])e.Data.GetData(DataFormats.FileDrop))
					{
						string file = filename.ToLower();
						if (
							file.EndsWith(".bw") ||
							file.EndsWith(".bc") ||
							file.EndsWith(".bct")
							|| file.EndsWith(".sc")
							)
						{
							OpenFile(filename, false);
						}
					}
				}
				else if (e.Data.GetDataPresent("FileGroupDescriptor") &&
					e.Data.GetDataPresent("FileContents"))
				{
					string filename = FileNameFromGroupDescriptor(e.Data).ToLower();
					string file = filename.ToLower();
					MemoryStream stream =
						(MemoryStream)e.Data.GetData("FileContents");
					// A virtual .sc file is added to the scan collection and the scan tree is
					// refreshed. Any other virtual file is opened as a stream. Any exception in
					// the drop is swallowed.
					if (file.EndsWith(".sc"))
					{
						ScanCollection.Scans.AddStream(stream, filename);
						this.ScanManager.RefreshTree();
					}
					else
					{
						OpenStream(stream, null, false);
					}
				}
			}
			catch
			{
			}
			return;
		}

		private string FileNameFromGroupDescriptor(IDataObject data)
		{
			using (Stream stream =
				(Stream)data.GetData("FileGroupDescriptor"))
			{
				// The first 512 bytes of the descriptor are read, and the name is taken from
				// offset 76 up to the first zero byte, each byte becoming one char.
				byte[] desc = new byte[512];
				stream.Read(desc, 0, 512);
				StringBuilder sb = new StringBuilder();
				for (int i = 76; desc[i] != 0; i++)
				{
					sb.Append((char)desc[i]);
				}
				return sb.ToString();
			}
		}

		#endregion

		#region "alert handling"

		public AlertController AlController
		{
			get { return _appRoot.AlController; }
		}

		public void SyncAlertInfo()
		{
			// Each chart is synced with the alert controller first, then the alert manager's
			// watchlist, if that manager exists.
			SyncFormChartAlerts();
			if (_alertManager != null)
			{
				_alertManager.SyncAlertWatchList();
			}
		}

		private void SyncFormChartAlerts()
		{
			AlertController controller = AlController;
			foreach (Form form in MdiChildrenEx)
			{
				if (form is FormChart)
				{
					controller.SyncAlertInfo(((FormChart)form).Chart);
				}
			}
		}

		public void AlertListChanged(object sender, ListChangedEventArgs e)
		{
			// Resyncs all alerts on any list change, then refreshes button states in the alert
			// manager form if it is shown, and in _alertManager if it exists.
			SyncAlertInfo();
			if (FormAlertManagerDisplayed)
			{
				GetFormAlertManager().UpdateButtonStates();
			}
			if (_alertManager != null)
			{
				_alertManager.UpdateButtonStatus();
			}
		}

        #endregion
    }
	#endregion "FormMDI"
}
