// Stand-in for DotNetBar's TabStrip and TabItem: a real control that draws a row of tabs, selects the
// clicked one (SelectedTabChanged), and offers a close button on the selected tab (TabItemClose).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class TabItem : Component
	{
		private string _text = "";

		public TabItem()
		{
			Visible = true;
		}

		public TabItem(IContainer container) : this()
		{
			if (container != null) container.Add(this);
		}

		internal TabStrip Strip { get; set; }
		public string Name { get; set; }
		public Color TextColor { get; set; }
		public Image Image { get; set; }
		public Icon Icon { get; set; }
		public bool Visible { get; set; }
		public string Text { get { return _text; } set { _text = value ?? ""; if (Strip != null) Strip.Invalidate(); } }

		/// <summary>Where the tab is drawn, in the strip's client coordinates.</summary>
		public Rectangle DisplayRectangle { get; internal set; }
	}

	public class TabsCollection : CollectionBase
	{
		private readonly TabStrip _strip;

		internal TabsCollection(TabStrip strip)
		{
			_strip = strip;
		}

		public TabItem this[int index] { get { return (TabItem)List[index]; } }

		public int Add(TabItem tab)
		{
			return List.Add(tab);
		}

		public void Insert(int index, TabItem tab)
		{
			List.Insert(index, tab);
		}

		public void Remove(TabItem tab)
		{
			if (List.Contains(tab)) List.Remove(tab);
		}

		public int IndexOf(TabItem tab)
		{
			return List.IndexOf(tab);
		}

		public bool Contains(TabItem tab)
		{
			return List.Contains(tab);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((TabItem)value).Strip = _strip;
			_strip.TabsChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((TabItem)value).Strip = null;
			_strip.TabsChanged();
		}

		protected override void OnClearComplete()
		{
			_strip.TabsChanged();
		}
	}

	public class TabStripTabChangedEventArgs : EventArgs
	{
		public TabStripTabChangedEventArgs(TabItem oldTab, TabItem newTab)
		{
			OldTab = oldTab;
			NewTab = newTab;
		}

		public TabItem OldTab { get; private set; }
		public TabItem NewTab { get; private set; }
	}

	public class TabStripActionEventArgs : EventArgs
	{
		public TabStripActionEventArgs(TabItem tab)
		{
			Tab = tab;
		}

		public TabItem Tab { get; private set; }
	}

	public class TabStripTabMovedEventArgs : EventArgs
	{
		public TabStripTabMovedEventArgs(TabItem tab, int oldIndex, int newIndex)
		{
			Tab = tab;
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}

		public TabItem Tab { get; private set; }
		public int OldIndex { get; private set; }
		public int NewIndex { get; private set; }
	}

	public class BackgroundColorBlend
	{
		public BackgroundColorBlend(Color color, float position)
		{
			Color = color;
			Position = position;
		}

		public Color Color { get; set; }
		public float Position { get; set; }
	}

	public class BackgroundColorBlendCollection : CollectionBase
	{
		public void AddRange(BackgroundColorBlend[] blends)
		{
			foreach (BackgroundColorBlend blend in blends) List.Add(blend);
		}
	}

	public class TabColorScheme
	{
		public TabColorScheme()
		{
			TabBackground = SystemColors.Control;
			TabItemBackgroundColorBlend = new BackgroundColorBlendCollection();
			TabItemHotBackgroundColorBlend = new BackgroundColorBlendCollection();
			TabItemSelectedBackgroundColorBlend = new BackgroundColorBlendCollection();
		}

		public Color TabBackground { get; set; }
		public BackgroundColorBlendCollection TabItemBackgroundColorBlend { get; private set; }
		public BackgroundColorBlendCollection TabItemHotBackgroundColorBlend { get; private set; }
		public BackgroundColorBlendCollection TabItemSelectedBackgroundColorBlend { get; private set; }
	}

	public class TabStrip : Control
	{
		public delegate void SelectedTabChangedEventHandler(object sender, TabStripTabChangedEventArgs e);

		private TabItem _selected;
		private Rectangle _closeBox;

		public TabStrip()
		{
			Tabs = new TabsCollection(this);
			ColorScheme = new TabColorScheme();
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public event SelectedTabChangedEventHandler SelectedTabChanged;
		public event EventHandler<TabStripActionEventArgs> TabItemClose;
		/// <summary>
		/// DotNetBar's TabStrip raises TabMoved after the user drags a tab to a new place when
		/// CanReorderTabs is set; this stub has no dragging, never raises TabMoved and never reads
		/// CanReorderTabs.
		/// </summary>
		public event EventHandler<TabStripTabMovedEventArgs> TabMoved;

		public TabsCollection Tabs { get; private set; }
		/// <summary>
		/// DotNetBar paints tabs from the ColorScheme's colours and blends; this stub reads only
		/// TabBackground and fills each tab with SystemColors.Window or Control, so the three blend
		/// collections are never drawn.
		/// </summary>
		public TabColorScheme ColorScheme { get; private set; }
		public bool AutoSelectAttachedControl { get; set; }
		public bool CanReorderTabs { get; set; }
		public bool CloseButtonOnTabsAlwaysDisplayed { get; set; }
		public bool CloseButtonOnTabsVisible { get; set; }
		public eTabCloseButtonPosition CloseButtonPosition { get; set; }
		public bool CloseButtonVisible { get; set; }
		public bool MdiAutoHide { get; set; }
		/// <summary>
		/// In DotNetBar, Style, TabAlignment and TabLayoutType change the look and placement of the
		/// tabs; here they are stored but never read, and LayoutTabs always puts the tabs in one
		/// row from the left.
		/// </summary>
		public eTabStripStyle Style { get; set; }
		public eTabStripAlignment TabAlignment { get; set; }
		public eTabLayoutType TabLayoutType { get; set; }

		public TabItem SelectedTab
		{
			get { return _selected; }
			set
			{
				if (_selected == value) return;
				TabItem old = _selected;
				_selected = value;
				Invalidate();
				if (SelectedTabChanged != null) SelectedTabChanged(this, new TabStripTabChangedEventArgs(old, value));
			}
		}

		public int SelectedTabIndex
		{
			get { return Tabs.IndexOf(_selected); }
			set { SelectedTab = value >= 0 && value < Tabs.Count ? Tabs[value] : null; }
		}

		internal void TabsChanged()
		{
			if (_selected != null && !Tabs.Contains(_selected)) _selected = null;
			Invalidate();
		}

		/// <summary>Places the tabs left to right, each as wide as its text and image.</summary>
		private void LayoutTabs(Graphics g)
		{
			int x = 2;
			foreach (TabItem tab in Tabs)
			{
				if (!tab.Visible) { tab.DisplayRectangle = Rectangle.Empty; continue; }
				int w = (int)g.MeasureString(tab.Text, Font).Width + 12;
				if (tab.Image != null) w += 18;
				if (tab == _selected && CloseButtonOnTabsVisible) w += 14;
				tab.DisplayRectangle = new Rectangle(x, 1, w, Height - 2);
				x += w + 1;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(ColorScheme.TabBackground);
			LayoutTabs(g);
			_closeBox = Rectangle.Empty;
			foreach (TabItem tab in Tabs)
			{
				if (!tab.Visible) continue;
				Rectangle r = tab.DisplayRectangle;
				bool selected = tab == _selected;
				using (Brush back = new SolidBrush(selected ? SystemColors.Window : SystemColors.Control))
					g.FillRectangle(back, r);
				g.DrawRectangle(SystemPens.ControlDark, r);
				int x = r.X + 6;
				if (tab.Image != null)
				{
					g.DrawImage(tab.Image, x, r.Y + (r.Height - 16) / 2, 16, 16);
					x += 18;
				}
				Color color = !tab.TextColor.IsEmpty ? tab.TextColor : selected ? SystemColors.ControlText : ForeColor;
				TextRenderer.DrawText(g, tab.Text, Font, new Rectangle(x, r.Y, r.Right - x, r.Height), color, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				if (selected && CloseButtonOnTabsVisible)
				{
					_closeBox = new Rectangle(r.Right - 14, r.Y + (r.Height - 9) / 2, 9, 9);
					g.DrawLine(SystemPens.ControlText, _closeBox.Left, _closeBox.Top, _closeBox.Right, _closeBox.Bottom);
					g.DrawLine(SystemPens.ControlText, _closeBox.Left, _closeBox.Bottom, _closeBox.Right, _closeBox.Top);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			if (_selected != null && _closeBox.Contains(e.Location))
			{
				if (TabItemClose != null) TabItemClose(this, new TabStripActionEventArgs(_selected));
				return;
			}
			foreach (TabItem tab in Tabs)
				if (tab.Visible && tab.DisplayRectangle.Contains(e.Location))
				{
					SelectedTab = tab;
					return;
				}
		}
	}
}
