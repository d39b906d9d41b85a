// Stand-in for DotNetBar's Bar (a tool bar, the main menu bar, a status bar, or a docked panel bar
// with tabs) and ContextMenuBar (the holder of popup menus). A tool bar shows its items on a real
// ToolStrip (a MenuStrip for the menu bar); a dock-container bar hosts the control of the selected
// DockContainerItem, with a caption and a tab row.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class Bar : Control, ISupportInitialize
	{
		private ToolStrip _strip;
		private ToolStrip _tabs;
		private ToolStrip _caption;
		private bool _menuBar;
		private bool _shown = true;
		private bool _initializing;
		private int _selectedDockTab;
		private eDockSide _dockSide = eDockSide.Top;
		private Form _floatForm;
		private eLayoutType _layoutType;

		public Bar()
		{
			Items = new SubItemsCollection(this);
			CanHide = true;
		}

		public Bar(string text) : this()
		{
			Text = text;
		}

		public SubItemsCollection Items { get; private set; }
		public ImageList Images { get; set; }
		public eDotNetBarStyle Style { get; set; }
		public eGrabHandleStyle GrabHandleStyle { get; set; }
		public eOrientation DockOrientation { get; set; }
		public eTabStripAlignment DockTabAlignment { get; set; }
		public bool Stretch { get; set; }
		public bool CanHide { get; set; }
		public bool CanDockTop { get; set; }
		public bool CanDockBottom { get; set; }
		public bool CanDockLeft { get; set; }
		public bool CanDockRight { get; set; }
		public bool AutoHide { get; set; }
		public eDockSide AutoHideSide { get; set; }
		public int AutoHideAnimationTime { get; set; }
		public bool AntiAlias { get; set; }
		public byte BackgroundImageAlpha { get; set; }
		public bool DisplayMoreItemsOnMenu { get; set; }
		public bool HideFloatingInactive { get; set; }
		public bool IsMaximized { get; set; }
		public int ItemSpacing { get; set; }
		public bool LockDockPosition { get; set; }
		public int PaddingBottom { get; set; }
		public int PaddingTop { get; set; }
		public bool RoundCorners { get; set; }
		public bool WrapItemsDock { get; set; }
		public int DockLine { get; set; }
		public int DockOffset { get; set; }

		/// <summary>The manager whose dock sites hold this bar, or that it was added to.</summary>
		public DotNetBarManager Owner { get; internal set; }

		public bool MenuBar
		{
			get { return _menuBar; }
			set { _menuBar = value; _strip = null; RecalcLayout(); }
		}

		public eLayoutType LayoutType
		{
			get { return _layoutType; }
			set { _layoutType = value; RecalcLayout(); }
		}

		/// <summary>The bar's own visibility, whatever its form's: hidden bars take no room in their dock site.</summary>
		public new bool Visible
		{
			get { return _shown; }
			set
			{
				_shown = value;
				base.Visible = value;
				if (_floatForm != null) _floatForm.Visible = value;
				if (Parent != null) Parent.PerformLayout();
			}
		}

		public bool Docked { get { return DockSide != eDockSide.None; } }

		/// <summary>Moves the bar into the manager's dock site on that side, or into a floating window (None).</summary>
		public eDockSide DockSide
		{
			get
			{
				DockSite site = Parent as DockSite;
				if (site != null && site.Side != eDockSide.None) return site.Side;
				return _floatForm != null ? eDockSide.None : _dockSide;
			}
			set
			{
				if (DockSide == value) return;
				_dockSide = value;
				if (Owner != null) Owner.PlaceBar(this);
			}
		}

		public new Point Location
		{
			get { return _floatForm != null ? _floatForm.Location : base.Location; }
			set
			{
				if (_floatForm != null) _floatForm.Location = value;
				else base.Location = value;
			}
		}

		public Rectangle GrabHandleRect
		{
			get { return _caption != null ? _caption.Bounds : Rectangle.Empty; }
		}

		public int SelectedDockTab
		{
			get { return _selectedDockTab; }
			set
			{
				int old = _selectedDockTab;
				_selectedDockTab = value;
				ShowDockTab();
				if (old != value && Owner != null && old >= 0 && old < Items.Count && value >= 0 && value < Items.Count)
					Owner.OnDockTabChange(this, Items[old] as DockContainerItem, Items[value] as DockContainerItem);
			}
		}

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
			RecalcLayout();
		}

		public BaseItem GetItem(string name)
		{
			foreach (BaseItem item in Items)
			{
				if (item.Name == name) return item;
				foreach (BaseItem sub in item.Descendants())
					if (sub.Name == name) return sub;
			}
			return null;
		}

		public void SetSize(Size size)
		{
			Size = size;
		}

		public void RecalcSize()
		{
			RecalcLayout();
		}

		/// <summary>Builds the bar's strip or docked panel again from Items.</summary>
		public void RecalcLayout()
		{
			if (_initializing || !IsHandleCreated) return;
			Build();
		}

		internal void ItemsChanged()
		{
			RecalcLayout();
		}

		internal void RebuildLater()
		{
			if (IsHandleCreated) BeginInvoke(new MethodInvoker(RecalcLayout));
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Build();
		}

		/// <summary>The tool strip that shows the items (tool bars and the menu bar).</summary>
		internal ToolStrip Strip { get { return _strip; } }

		internal void Build()
		{
			// A context menu bar's items are shown only as popup menus.
			if (this is ContextMenuBar) return;
			SuspendLayout();
			if (_layoutType == eLayoutType.DockContainer) BuildDock();
			else BuildStrip();
			ResumeLayout(true);
			if (Parent != null) Parent.PerformLayout();
		}

		private void BuildStrip()
		{
			if (_strip == null)
			{
				_strip = _menuBar ? new MenuStrip() : new ToolStrip();
				_strip.GripStyle = ToolStripGripStyle.Hidden;
				_strip.Dock = DockStyle.Fill;
				_strip.CanOverflow = true;
				Controls.Add(_strip);
			}
			_strip.ImageList = Images ?? (Owner != null ? Owner.Images : null);
			_strip.Font = Font;
			_strip.SuspendLayout();
			BaseItem.Detach(_strip.Items);
			foreach (BaseItem item in Items)
			{
				if (item.BeginGroup && _strip.Items.Count > 0) _strip.Items.Add(new ToolStripSeparator());
				ToolStripItem view = item.CreateView(_menuBar);
				if (_menuBar && view is ToolStripMenuItem) view.DisplayStyle = ToolStripItemDisplayStyle.Text;
				_strip.Items.Add(view);
				item.SyncView(view);
			}
			_strip.ResumeLayout(true);
		}

		private void BuildDock()
		{
			if (_caption == null)
			{
				_caption = new ToolStrip();
				_caption.GripStyle = ToolStripGripStyle.Hidden;
				_caption.Dock = DockStyle.Top;
				ToolStripLabel title = new ToolStripLabel();
				ToolStripButton close = new ToolStripButton("x");
				close.Alignment = ToolStripItemAlignment.Right;
				close.Click += delegate { CloseBar(); };
				_caption.Items.Add(title);
				_caption.Items.Add(close);
				_tabs = new ToolStrip();
				_tabs.GripStyle = ToolStripGripStyle.Hidden;
				_tabs.Dock = DockStyle.Bottom;
				Controls.Add(_caption);
				Controls.Add(_tabs);
			}
			_caption.Items[1].Visible = CanHide;
			_tabs.ImageList = Images ?? (Owner != null ? Owner.Images : null);
			_tabs.Items.Clear();
			for (int i = 0; i < Items.Count; i++)
			{
				DockContainerItem item = Items[i] as DockContainerItem;
				if (item == null) continue;
				item.LoadControl();
				if (item.Control != null && item.Control.Parent != this) Controls.Add(item.Control);
				ToolStripButton tab = new ToolStripButton(item.Text);
				int index = i;
				tab.ToolTipText = item.Tooltip;
				if (item.Image != null) tab.Image = item.Image;
				else if (item.ImageIndex >= 0 && _tabs.ImageList != null) tab.ImageIndex = item.ImageIndex;
				tab.Click += delegate { SelectedDockTab = index; };
				_tabs.Items.Add(tab);
			}
			_tabs.Visible = _tabs.Items.Count > 1;
			ShowDockTab();
		}

		private void ShowDockTab()
		{
			if (_layoutType != eLayoutType.DockContainer || _caption == null) return;
			for (int i = 0; i < Items.Count; i++)
			{
				DockContainerItem item = Items[i] as DockContainerItem;
				if (item == null || item.Control == null) continue;
				item.Control.Dock = DockStyle.Fill;
				item.Control.Visible = i == _selectedDockTab;
				if (i == _selectedDockTab) item.Control.BringToFront();
				if (i < _tabs.Items.Count) ((ToolStripButton)_tabs.Items[i]).Checked = i == _selectedDockTab;
			}
			BaseItem selected = _selectedDockTab >= 0 && _selectedDockTab < Items.Count ? Items[_selectedDockTab] : null;
			_caption.Items[0].Text = selected != null && selected.Text.Length > 0 ? selected.Text : Text;
		}

		/// <summary>A dock tab's control was replaced: host the new one in place of the old.</summary>
		internal void DockControlChanged(Control old, Control value)
		{
			if (old != null && old != value && old.Parent == this) Controls.Remove(old);
			if (value != null && _caption != null)
			{
				Controls.Add(value);
				ShowDockTab();
			}
		}

		/// <summary>The caption's close button: the manager's BarClosing may keep the bar open.</summary>
		internal void CloseBar()
		{
			BarClosingEventArgs e = new BarClosingEventArgs();
			if (Owner != null) Owner.OnBarClosing(this, e);
			if (!e.Cancel) Visible = false;
		}

		/// <summary>The height the bar needs in a dock site row.</summary>
		internal int PreferredHeight
		{
			get
			{
				if (_layoutType == eLayoutType.DockContainer) return Height;
				return _strip != null ? _strip.PreferredSize.Height : Height;
			}
		}

		internal int PreferredWidth
		{
			get
			{
				if (_layoutType == eLayoutType.DockContainer) return Width;
				return _strip != null ? _strip.PreferredSize.Width : Width;
			}
		}

		/// <summary>Puts the bar in a floating tool window owned by the given form.</summary>
		internal void Float(Form owner)
		{
			if (_floatForm != null) return;
			Point at = base.Location;
			Size size = Size;
			_floatForm = new Form();
			_floatForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			_floatForm.ShowInTaskbar = false;
			_floatForm.StartPosition = FormStartPosition.Manual;
			_floatForm.Text = Text;
			_floatForm.Owner = owner;
			_floatForm.ClientSize = size;
			_floatForm.Location = owner != null ? owner.PointToScreen(at) : at;
			_floatForm.FormClosing += delegate(object sender, FormClosingEventArgs e)
			{
				if (e.CloseReason != CloseReason.UserClosing) return;
				e.Cancel = true;
				CloseBar();
			};
			Dock = DockStyle.Fill;
			_floatForm.Controls.Add(this);
			if (_shown && owner != null && owner.Visible) _floatForm.Show();
		}

		/// <summary>Takes the bar out of its floating window.</summary>
		internal void Unfloat()
		{
			if (_floatForm == null) return;
			Form form = _floatForm;
			_floatForm = null;
			form.Controls.Remove(this);
			Dock = DockStyle.None;
			form.Dispose();
		}

		public new int Width
		{
			get { return _floatForm != null ? _floatForm.ClientSize.Width : base.Width; }
			set { if (_floatForm != null) _floatForm.ClientSize = new Size(value, _floatForm.ClientSize.Height); else base.Width = value; }
		}

		public new int Height
		{
			get { return _floatForm != null ? _floatForm.ClientSize.Height : base.Height; }
			set { if (_floatForm != null) _floatForm.ClientSize = new Size(_floatForm.ClientSize.Width, value); else base.Height = value; }
		}
	}

	/// <summary>Holds popup menus (its items) that are shown on demand; the bar itself is never seen.</summary>
	public class ContextMenuBar : Bar
	{
		private readonly Hashtable _contextMenus = new Hashtable();

		public ContextMenuBar()
		{
			Visible = false;
		}

		public event DotNetBarManager.PopupOpenEventHandler PopupOpen;

		internal void OnPopupOpen(BaseItem item, PopupOpenEventArgs e)
		{
			if (PopupOpen != null) PopupOpen(item, e);
		}

		/// <summary>Shows the popup item's menu when the control is right-clicked.</summary>
		public void SetContextMenuEx(Control control, BaseItem popup)
		{
			if (_contextMenus.Contains(control)) control.MouseUp -= (MouseEventHandler)_contextMenus[control];
			_contextMenus.Remove(control);
			PopupItem item = popup as PopupItem;
			if (item == null) return;
			MouseEventHandler handler = delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Right) item.PopupMenu(Control.MousePosition);
			};
			control.MouseUp += handler;
			_contextMenus[control] = handler;
		}
	}
}
