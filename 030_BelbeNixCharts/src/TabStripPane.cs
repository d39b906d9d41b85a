/*
 * A fixed-height pane holding a bottom-aligned tab control with one tab per stackable chart pane;
 * choosing a tab decides which stacked pane is shown. indexTable maps each TabPage to its Pane,
 * and ActivePane, GetTabName, SetSelected and the rebuild methods all go through it.
 * AddFormControls creates the control and RemoveFormControls disposes it and sets it to null. Most
 * tab methods use tabControl directly, so they need it to exist. _supressEvent keeps the selection
 * handler from acting while pages are cleared and re-added.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.Serialization;
using BelbeNix.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Stack pane tab strip
	/// </summary>
	[Serializable]
	public class TabStripPane : Pane
	{
		/// <summary>
		/// Strip height in pixels; Height always returns it, and the tab control is sized to it.
		/// </summary>
		int DefHeight = 19;
		[NonSerialized]
		private TabControlEx tabControl;
		/// <summary>
		/// Added to the tab rectangle's top in Paint; at -1 the separator line sits one pixel above
		/// the tabs.
		/// </summary>
		int x = -1;
		[NonSerialized]
		private Hashtable indexTable;
		[NonSerialized]
		private bool _supressEvent;

		public TabStripPane(Chart chart) : base (chart) 
		{
			indexTable = new Hashtable();
		}

		/// <summary>
		/// The tab fields are not serialized, so indexTable is recreated empty here and tabs are
		/// filled again when AddFormControls runs.
		/// </summary>
		protected TabStripPane(SerializationInfo info, StreamingContext context) : base (info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(TabStripPane));
			indexTable = new Hashtable();
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(TabStripPane));
		}

		/// <summary>
		/// General check for dependency of a dataset on the pane
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		public override bool DependsOn(BelbeNix.Charts.Data.DataSet dataSet)
		{
			// The strip holds no data of its own, so it depends on no dataset.
			return false;
		}

		public override int MinHeight
		{
			get { return Height; }
		}

		public override bool FixedHeight
		{
			get { return true; }
		}

		public override int Height
		{
			get { return DefHeight; }
			// Assignments are ignored, so the pane stays at DefHeight whatever layout code sets.
			set { ; }
		}

		public override string TypeName
		{
			get	{ return "TabStrip"; }
		}

		public override bool ShowIfAnotherPaneMaximised
		{
			// Hidden while the price pane or a non-stackable pane is maximised. Shown when nothing
			// is maximised or a stacked pane is, so stacked panes can still be switched.
			get {
				PaneCollection panes = Chart.Panes;
				if (panes.MaximisedPane != null) {
					if (panes.MaximisedPane == Chart.PricePane ||
						!panes.MaximisedPane.Stackable)
						return false;
				}
				return true;
			}
		}

		public int TabCount {
			get {
				return (tabControl != null) ? tabControl.TabPages.Count: 0;
			}
		}

		public bool HasVolumePane {
			get {
				// Returns true only when the chart's volume pane is one of the panes mapped to a
				// tab.
				if ((TabCount == 0) && (Chart.VolumePane == null))
					return false;
				foreach (DictionaryEntry d in indexTable) {
					if (Chart.VolumePane == (Pane) d.Value)
						return true;
				}
				return false;
			}
		}

		public Pane ActivePane {
			get {
				if (tabControl == null)
					return null;
				if (tabControl.TabPages.Count == 0)
					return null;
				if (tabControl.SelectedTab == null)
					return null;
				// The Hashtable indexer returns null for a page missing from the table.
				return (Pane) indexTable[tabControl.SelectedTab];
			}
		}

		public override void Paint(DrawInfo di)
		{
			if (tabControl == null)
				return;
			// Refreshes the tab control together with the chart. The line then continues the
			// strip's top border from the right edge of the last tab to the right of the draw
			// area.
			tabControl.Refresh();
			if (tabControl.TabCount == 0)
				return;
			Pen pen2 = new Pen(Color.Black);
			Rectangle rectangle2 = tabControl.GetTabRect(tabControl.TabCount - 1);
			Rectangle rectangle1 = rectangle2;
			rectangle1.Offset(tabControl.Location);
			di.Graphics.DrawLine(pen2, rectangle1.Right, rectangle1.Top + x, DrawArea.Right, rectangle1.Top + x);
			pen2.Dispose();
		}

		public override DialogResult ShowProperties(IWin32Window owner)
		{
			return DialogResult.OK;
		}

		/// <summary>
		/// Tabs are in a single bottom row and owner-drawn, so TabControl_DrawTabItem also sets
		/// their labels.
		/// </summary>
		public override void AddFormControls()
		{
			tabControl = new TabControlEx();
			tabControl.Selectable = false;
			tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tabControl.Cursor = Cursors.Arrow;
			tabControl.Location = new Point(0, 0);
			tabControl.Size = new Size (Chart.Width, DefHeight);
			tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
			tabControl.Alignment = TabAlignment.Bottom;
			tabControl.SizeMode = TabSizeMode.FillToRight;
			tabControl.Multiline = false;
			tabControl.ShowToolTips = true;
			tabControl.DrawItem += new DrawItemEventHandler(TabControl_DrawTabItem);
			tabControl.SelectedIndexChanged += new System.EventHandler(TabControl_SelectedIndexChanged);
			tabControl.MouseDown += new MouseEventHandler(TabControl_MouseDown);
			// Key events go on to the chart control so its keyboard handling still works while the
			// strip has focus.
			tabControl.KeyDown += new KeyEventHandler(KeyDown);
			tabControl.KeyPress += new KeyPressEventHandler(KeyPress);
			tabControl.KeyUp += new KeyEventHandler(KeyUp);
			RefreshPages();
			CheckControlPositions();
			Chart.ChartControl.Controls.Add(tabControl);
		}

		/// <summary>
		/// Rebuilds the tabs in Chart.Panes order, one per stackable pane. Unlike RefreshTabPages,
		/// it does not reorder the panes, suppress events or restore the selection.
		/// </summary>
		private void RefreshPages()
		{
			tabControl.TabPages.Clear();
			indexTable.Clear();
			foreach (Pane pane in Chart.Panes) {
				if (pane.Stackable)
                    AddTab(pane);
			}
		}

		/// <summary>
		/// Removal with new delegate instances matches by target and method, so this undoes each +=
		/// in AddFormControls.
		/// </summary>
		public override void RemoveFormControls()
		{
			tabControl.DrawItem -= new DrawItemEventHandler(TabControl_DrawTabItem);
			tabControl.SelectedIndexChanged -= new System.EventHandler(TabControl_SelectedIndexChanged);
			tabControl.MouseDown -= new MouseEventHandler(TabControl_MouseDown);
			tabControl.KeyDown -= new KeyEventHandler(KeyDown);
			tabControl.KeyPress -= new KeyPressEventHandler(KeyPress);
			tabControl.KeyUp -= new KeyEventHandler(KeyUp);
			Chart.ChartControl.Controls.Remove(tabControl);
			tabControl.Dispose();
			tabControl = null;
		}

		public override void CheckControlPositions()
		{
			bool visible = Visible;
			if (tabControl != null) {
				// The control sits one pixel below the pane top and spans the chart width; values
				// are assigned only when they differ.
				Point p = new Point(DrawArea.Left, Top+1);
				if (tabControl.Location != p)
					tabControl.Location = p;
				if (tabControl.Width != Chart.Width)
					tabControl.Width = Chart.Width;
                tabControl.Visible = visible;
			}
		}

		public void AddTab(Pane pane)
		{
			AddTab(pane, false);
		}

		public void AddTab(Pane pane, bool getSelected)
		{
			// The strip never gets a tab of its own, and a pane already in the table is ignored,
			// so each pane has at most one tab.
			if (pane == this)
				return;
			foreach (DictionaryEntry d in indexTable) {
				if ((Pane) d.Value == pane)
					return;
			}
			TabPage page = new TabPage();
			page.Text = pane.Name;
			page.ToolTipText = pane.Name;
            // The page's own KeyDown is forwarded too, since the page can hold focus.
            page.KeyDown += new KeyEventHandler(KeyDown);
            indexTable.Add(page, pane);
			tabControl.TabPages.Add(page);
			// Selecting the new page raises SelectedIndexChanged unless _supressEvent is set.
			if (getSelected)
				tabControl.SelectedTab = page;
		}

		public void RemoveTab(Pane pane)
		{
			DictionaryEntry entry = new DictionaryEntry(1,1);
			bool found = false;
			foreach (DictionaryEntry d in indexTable) {
				if ((Pane) d.Value == pane) {
					entry = d;
					found = true;
					break;
				}
			}
			if (found) {
				// When the pane holds the only remaining tab, the tab is kept and the chart
				// control's ChangeIndicatorViewMode is called instead.
				if (tabControl.TabCount == 1) {
					Chart.ChartControl.ChangeIndicatorViewMode();
					return;
				}
				indexTable.Remove(entry.Key);
				tabControl.TabPages.Remove((TabPage) entry.Key);
			}
		}

		/// <summary>
		/// Returns the page mapped to the pane, or null when the pane has no tab.
		/// </summary>
		private TabPage FindPage(Pane pane)
		{
			foreach (DictionaryEntry d in indexTable) {
				if ((Pane) d.Value == pane)
					return (TabPage) d.Key;
			}
			return null;
		}


		/// <summary>
		/// Fills shortName (the tab text) and name (the tooltip). Both default to pane.Name. Ribbon
		/// panes, and chart panes whose first plot is an indicator, have shortName passed through
		/// StringTools.MakeAcronym with a limit of 6.
		/// </summary>
		private void GetTabName(int index, out string shortName, out string name)
		{
			Pane pane = (Pane) indexTable[tabControl.TabPages[index]];
			shortName = name = pane.Name;
			if (pane is ChartPane) {
				ChartPane cpane = (ChartPane) pane;
				if (cpane.Widgets.Plots.Count == 0) {
					return;
				}
				// sList keeps price-plot symbols in first-seen order, and htList maps each symbol
				// to all of its periods, repeats included.
				StringCollection sList = new StringCollection();
				Hashtable htList = new Hashtable();
				foreach (BelbeNix.Charts.Widgets.Plot plot in cpane.Widgets.Plots) {
					if (plot is BelbeNix.Charts.Widgets.PricePlot) {
						if (!sList.Contains(plot.DataSet.Symbol)) {
							sList.Add(plot.DataSet.Symbol);
							StringCollection sCollection = new StringCollection();
							sCollection.Add(PeriodInfo.ToString(ChartsUtils.GetPeriod(plot.DataSet), "t"));
							htList.Add(plot.DataSet.Symbol, sCollection);
						} else {
							((StringCollection) htList[plot.DataSet.Symbol]).Add(PeriodInfo.ToString(ChartsUtils.GetPeriod(plot.DataSet), "t"));
						}
					}
				}
				// Each symbol is written once per period. Symbols A on periods p1 and p2 and B on
				// p3 give "A (p1); A (p2); B (p3)".
				if (sList.Count > 0) {
					shortName = "";
					foreach (string s in sList) {
						foreach (string p in (StringCollection) htList[s])
						shortName = shortName + (shortName.Length == 0 ? "" : "; ") + s + " (" + p + ")";
					}
					name = shortName;
				} else {
					// Without price plots, the label comes from the first plot's ShortName.
					BelbeNix.Charts.Widgets.Plot plot = cpane.Widgets.Plots[0];
					shortName = name = plot.ShortName;
					if (plot is BelbeNix.Charts.Widgets.IndicatorPlot) {
						shortName = StringTools.MakeAcronym(shortName, 6);
					}
				}
			} else if (pane is RibbonPane) {
				shortName = StringTools.MakeAcronym(shortName, 6);
			}
		}

		/// <summary>
		/// Brings one pane's tab in line with its Stackable flag and ignores panes that are not in
		/// Chart.Panes.
		/// </summary>
		public void CheckPane(Pane pane)
		{
			if ((tabControl == null) || !Chart.Panes.Contains(pane))
				return;
			int pos = -1;
			for (int i = 0 ; i < tabControl.TabPages.Count ; i++)
				if ((Pane) indexTable[tabControl.TabPages[i]] == pane) {
					pos = i;
					break;
				}
			// A stackable pane without a tab is hidden, the tabs are rebuilt, and the pane gets
			// the stacked height and is selected. A tabbed pane that is no longer stackable loses
			// its tab and is repositioned.
			if (pos == -1 && pane.Stackable) {
                pane.Shownable = false;
				RefreshTabPages();
				pane.AnchorHeight = Chart.StackedPaneHeight;
				SetSelected(pane);
				// Called directly because RefreshTabPages runs with _supressEvent set; here the
				// flag is clear, so the new selection updates which panes are shown.
				TabControl_SelectedIndexChanged(null, null);
                Chart.Panes.ScalePanes();
            } else if (pos > -1 && !pane.Stackable) {
				RemoveTab(pane);
				Chart.Panes.CheckPosition(pane);
				Chart.Panes.ScalePanes();
			}
		}

		/// <summary>
		/// Checks whether tabs order corresponds Panes.StackablePanes list.
		/// </summary>
		public void CheckOrder()
		{
			// Check tab order. Return if nothing changed.
			bool changed = false;
            IList panes = Chart.Panes.StackablePanes;
			// Any tab whose pane sits at a different index in StackablePanes triggers a rebuild.
			for (int i = 0; i < tabControl.TabCount; i++) {
				if (panes.IndexOf(indexTable[tabControl.TabPages[i]]) != i) {
					changed = true;
					break;
				}
			}
			if (!changed)
				return;
			// Cache current tab
			TabPage selectedTab = tabControl.SelectedTab;

			// Refresh tabs
			_supressEvent = true;
			// Re-adds the existing pages in StackablePanes order, keeping both the pages and the
			// table; suppression stops the passing selections from switching panes.
			tabControl.TabPages.Clear();
			foreach (Pane pane in panes) {
				foreach (DictionaryEntry d in indexTable) {
					if (d.Value == pane) {
						tabControl.TabPages.Add((TabPage) d.Key);
					}
				}
			}

			// Restore tab selection
			tabControl.SelectedTab = selectedTab;
			_supressEvent = false;
		}

		/// <summary>
		/// Reorders Chart.Panes by its order list, rebuilds every tab and the table, and reselects
		/// the previously active pane. _supressEvent is set throughout, so pane visibility is left
		/// to the caller.
		/// </summary>
		public void RefreshTabPages()
		{
			Pane prev = ActivePane;
			Chart.Panes.RefreshByOrderList();
			_supressEvent = true;
			tabControl.TabPages.Clear();
			indexTable.Clear();
			foreach (Pane pane in Chart.Panes) {
				if (pane.Stackable) {
                    AddTab(pane);
                }
			}
			// If prev is null or has no tab after the rebuild, SetSelected changes nothing.
			SetSelected(prev);
			TabControl_SelectedIndexChanged(null, null);
			_supressEvent = false;
		}

		/// <summary>
		/// Writes Text and ToolTipText from GetTabName only when they change. Paints the selected
		/// tab white and the others in the control color, then draws a black line along the top on
		/// both sides of the selected tab, leaving a gap under it.
		/// </summary>
		private void TabControl_DrawTabItem(object sender, DrawItemEventArgs e)
		{
			if (sender != tabControl)
				return;
			string shortName = "";
			string fullName = "";
			GetTabName(e.Index, out shortName, out fullName);
			if (tabControl.TabPages[e.Index].Text != shortName)
				tabControl.TabPages[e.Index].Text = shortName;
			if (tabControl.TabPages[e.Index].ToolTipText != fullName)
				tabControl.TabPages[e.Index].ToolTipText = fullName;
			RectangleF rec = tabControl.GetTabRect(e.Index);
			// Moves the text two pixels down inside the tab rectangle.
			rec.Offset(0, 2);
			Graphics g = e.Graphics;
			SolidBrush backBrush = null;
			if (e.State == DrawItemState.Selected) {
				backBrush = new SolidBrush(Color.White);
			} else {
				backBrush = new SolidBrush(SystemColors.Control);
			}
			SolidBrush backBrush2 = new SolidBrush(SystemColors.ControlText);
			g.FillRectangle(backBrush, e.Bounds);
			g.DrawString(shortName, e.Font, backBrush2, rec);
			Pen pen2 = new Pen(Color.Black);
			Rectangle rectangle2 = tabControl.GetTabRect(tabControl.SelectedIndex);
			rectangle2.Offset(0, 1);
			g.DrawLine(pen2, 0, rectangle2.Top, rectangle2.Left-2, rectangle2.Top);
			g.DrawLine(pen2, rectangle2.Right, rectangle2.Top, tabControl.Right, rectangle2.Top);
			pen2.Dispose();
			backBrush2.Dispose();
			backBrush.Dispose();
		}

		private void TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_supressEvent)
				return;
			// Reads neither sender nor args, so other methods call it with nulls.
			Pane selectedPane = (Pane) indexTable[tabControl.SelectedTab];
			PaneCollection panes = Chart.Panes;
			// With nothing maximised, only the selected stackable pane is shown. Otherwise
			// maximisation moves to the selected pane, and the previous one is hidden unless it is
			// the price pane.
			if (panes.MaximisedPane == null) {
				foreach (Pane pane in Chart.Panes) {
					if (pane.Stackable)
						pane.Shownable = (pane == selectedPane);
				}
			} else {
				if (panes.MaximisedPane != Chart.PricePane)
					panes.MaximisedPane.Shownable = false;
				selectedPane.Shownable = true;
				panes.MaximisedPane = selectedPane;
			}
			Chart.ChartControl.SelectedPane = selectedPane;
			Chart.LastStackedPane = selectedPane;
			Chart.Invalidate();
		}

		private void TabControl_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click selects the tab under the cursor and opens the popup for a ribbon or
			// chart pane; after any click, focus returns to the chart control.
			if (e.Button == MouseButtons.Right) {
				for (int i = 0 ; i < tabControl.TabPages.Count ; i++) {
					if (tabControl.GetTabRect(i).Contains(e.X, e.Y)) {
						tabControl.SelectedIndex = i;
						Chart.ChartControl.SelectedPane = (Pane) indexTable[tabControl.TabPages[i]];
						if (Chart.ChartControl.SelectedPane is RibbonPane) {
							Chart.ChartControl.ShowPopup("PopupStackRibbonPaneBar");
						} else if (Chart.ChartControl.SelectedPane is ChartPane) {
							Chart.ChartControl.ShowPopup("PopupStackCharPaneBar");
						}
					}
				}
            }
			Chart.ChartControl.Focus();
        }

		private void KeyDown(object sender, KeyEventArgs e)
		{
			// Marks the key unhandled and passes it to the chart control; KeyPress and KeyUp do
			// the same.
			e.Handled = false;
			Chart.ChartControl.AcceptKeyDown(e);
		}
		private void KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = false;
			Chart.ChartControl.AcceptKeyPress(e);
		}
		private void KeyUp(object sender, KeyEventArgs e)
		{
			e.Handled = false;
			Chart.ChartControl.AcceptKeyUp(e);
		}

		public void SetSelected(Pane pane)
		{
			foreach (DictionaryEntry d in indexTable) {
				if ((Pane) d.Value == pane) {
					tabControl.SelectedTab = (TabPage) d.Key;
					return;
				}
			}
		}

		public void SelectNextTabPage()
		{
			if (tabControl.TabCount == 0)
				return;
			// Wraps around: with 3 tabs, index 2 gives (2+1)%3 = 0, and no selection (-1) gives 0.
			tabControl.SelectedIndex = (tabControl.SelectedIndex + 1) % tabControl.TabCount;
		}
	}
}
