// Stand-in for DotNetBarManager and its dock sites: the manager knows the bars in its dock sites (or
// added to Bars), finds items by name, raises ItemClick, PopupOpen/PopupClose, ContainerLoadControl,
// DockTabChange and BarClosing, dispatches item shortcuts from its form's keys, and saves/loads the bar
// layout. DockSite is a real docked panel that lays its bars out in rows (top/bottom) or side by side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace DevComponents.DotNetBar
{
	public class DotNetBarManager : Component
	{
		public delegate void PopupOpenEventHandler(object sender, PopupOpenEventArgs e);
		public delegate void DockTabChangeEventHandler(object sender, DockTabChangeEventArgs e);
		public delegate void BarClosingEventHandler(object sender, BarClosingEventArgs e);

		private Form _parentForm;
		private DockSite _left, _right, _top, _bottom, _toolbarLeft, _toolbarRight, _toolbarTop, _toolbarBottom;

		public DotNetBarManager()
		{
			Bars = new Bars(this);
			Items = new SubItemsCollection((BaseItem)null);
			ContextMenus = new SubItemsCollection((BaseItem)null);
			AutoDispatchShortcuts = new List<eShortcut>();
		}

		public DotNetBarManager(IContainer container) : this()
		{
			if (container != null) container.Add(this);
		}

		public event EventHandler ItemClick;
		public event PopupOpenEventHandler PopupOpen;
		public event EventHandler PopupClose;
		public event EventHandler ContainerLoadControl;
		public event EventHandler ExitCustomize;
		public event EventHandler BarDock;
		public event DockTabChangeEventHandler DockTabChange;
		public event BarClosingEventHandler BarClosing;

		public Bars Bars { get; private set; }
		/// <summary>Items offered in the customize dialog; not shown on any bar.</summary>
		public SubItemsCollection Items { get; private set; }
		public SubItemsCollection ContextMenus { get; private set; }
		/// <summary>Shortcuts left to the focused edit control (copy, paste...) rather than to the items.</summary>
		public List<eShortcut> AutoDispatchShortcuts { get; private set; }
		public ImageList Images { get; set; }
		public eDotNetBarStyle Style { get; set; }
		public bool EnableFullSizeDock { get; set; }
		public bool MdiSystemItemVisible { get; set; }
		public string LicenseKey { get; set; }
		public bool SuspendLayout { get; set; }

		public DockSite LeftDockSite { get { return _left; } set { _left = Site(value); } }
		public DockSite RightDockSite { get { return _right; } set { _right = Site(value); } }
		public DockSite TopDockSite { get { return _top; } set { _top = Site(value); } }
		public DockSite BottomDockSite { get { return _bottom; } set { _bottom = Site(value); } }
		public DockSite ToolbarLeftDockSite { get { return _toolbarLeft; } set { _toolbarLeft = Site(value); } }
		public DockSite ToolbarRightDockSite { get { return _toolbarRight; } set { _toolbarRight = Site(value); } }
		public DockSite ToolbarTopDockSite { get { return _toolbarTop; } set { _toolbarTop = Site(value); } }
		public DockSite ToolbarBottomDockSite { get { return _toolbarBottom; } set { _toolbarBottom = Site(value); } }

		/// <summary>The form whose keys dispatch the items' shortcuts and that owns floating bars.</summary>
		public Form ParentForm
		{
			get { return _parentForm; }
			set
			{
				if (_parentForm != null) _parentForm.KeyDown -= ParentForm_KeyDown;
				_parentForm = value;
				if (_parentForm == null) return;
				_parentForm.KeyPreview = true;
				_parentForm.KeyDown += ParentForm_KeyDown;
			}
		}

		private DockSite Site(DockSite site)
		{
			if (site != null) site.Attach(this);
			return site;
		}

		/// <summary>Called as a bar joins one of the dock sites, or Bars.</summary>
		internal void Register(Bar bar)
		{
			bar.Owner = this;
			if (!Bars.Contains(bar)) Bars.AddCore(bar);
		}

		/// <summary>Moves a bar to the dock site of its DockSide, or floats it.</summary>
		internal void PlaceBar(Bar bar)
		{
			DockSite target = SiteFor(bar);
			if (target == null)
			{
				if (bar.Parent is DockSite) bar.Parent.Controls.Remove(bar);
				bar.Float(_parentForm);
			}
			else
			{
				bar.Unfloat();
				if (bar.Parent != target) target.Controls.Add(bar);
			}
			if (BarDock != null) BarDock(bar, EventArgs.Empty);
		}

		private DockSite SiteFor(Bar bar)
		{
			bool panel = bar.LayoutType == eLayoutType.DockContainer;
			switch (bar.DockSide)
			{
				case eDockSide.Left: return panel ? _left : _toolbarLeft;
				case eDockSide.Right: return panel ? _right : _toolbarRight;
				case eDockSide.Top: return panel ? (_top ?? _toolbarTop) : _toolbarTop;
				case eDockSide.Bottom: return panel ? (_bottom ?? _toolbarBottom) : _toolbarBottom;
			}
			return null;
		}

		/// <summary>Every item of every bar and context menu, sub items included.</summary>
		internal IEnumerable<BaseItem> AllItems()
		{
			foreach (Bar bar in Bars)
				foreach (BaseItem item in bar.Items)
				{
					yield return item;
					foreach (BaseItem sub in item.Descendants()) yield return sub;
				}
			foreach (BaseItem item in ContextMenus)
			{
				yield return item;
				foreach (BaseItem sub in item.Descendants()) yield return sub;
			}
		}

		public BaseItem GetItem(string name)
		{
			return GetItem(name, true);
		}

		/// <summary>The first item of that name on the manager's bars (with subItems, also in their menus).</summary>
		public BaseItem GetItem(string name, bool subItems)
		{
			foreach (BaseItem item in AllItems())
				if (item.Name == name && (subItems || item.Parent == null || item.Parent is BarItemsContainer)) return item;
			return null;
		}

		public Bar GetItemBar(BaseItem item)
		{
			return item != null ? item.ContainerControl as Bar : null;
		}

		internal void OnItemClick(BaseItem item)
		{
			if (ItemClick != null) ItemClick(item, EventArgs.Empty);
		}

		internal void OnPopupOpen(BaseItem item, PopupOpenEventArgs e)
		{
			if (PopupOpen != null) PopupOpen(item, e);
		}

		internal void OnPopupClose(BaseItem item)
		{
			if (PopupClose != null) PopupClose(item, EventArgs.Empty);
		}

		internal void OnContainerLoadControl(BaseItem item)
		{
			if (ContainerLoadControl != null) ContainerLoadControl(item, EventArgs.Empty);
		}

		internal void OnDockTabChange(Bar bar, DockContainerItem oldTab, DockContainerItem newTab)
		{
			if (DockTabChange != null) DockTabChange(bar, new DockTabChangeEventArgs(oldTab, newTab));
		}

		internal void OnBarClosing(Bar bar, BarClosingEventArgs e)
		{
			if (BarClosing != null) BarClosing(bar, e);
		}

		/// <summary>A key pressed in the form clicks the enabled item that has it as a shortcut.</summary>
		private void ParentForm_KeyDown(object sender, KeyEventArgs e)
		{
			eShortcut key = (eShortcut)e.KeyData;
			if (AutoDispatchShortcuts.Contains(key) && FocusedControl() is TextBoxBase) return;
			foreach (BaseItem item in AllItems())
			{
				ButtonItem button = item as ButtonItem;
				if (button != null && button.Enabled && button.Shortcuts.Contains(key))
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
					button.RaiseClick();
					return;
				}
			}
		}

		private Control FocusedControl()
		{
			Control c = _parentForm.ActiveMdiChild ?? (Control)_parentForm;
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null) c = ((ContainerControl)c).ActiveControl;
			return c;
		}

		/// <summary>A dialog listing the bars: ticking one shows it. ExitCustomize follows when it closes.</summary>
		public void Customize()
		{
			using (Form dialog = new Form())
			{
				dialog.Text = "Customize";
				dialog.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				dialog.StartPosition = FormStartPosition.CenterParent;
				CheckedListBox list = new CheckedListBox();
				list.Dock = DockStyle.Fill;
				list.CheckOnClick = true;
				List<Bar> bars = new List<Bar>();
				foreach (Bar bar in Bars)
					if (!(bar is ContextMenuBar) && bar.CanHide) { bars.Add(bar); list.Items.Add(bar.Text, bar.Visible); }
				list.ItemCheck += delegate(object sender, ItemCheckEventArgs e) { bars[e.Index].Visible = e.NewValue == CheckState.Checked; };
				dialog.Controls.Add(list);
				dialog.ShowDialog(_parentForm);
			}
			if (ExitCustomize != null) ExitCustomize(this, EventArgs.Empty);
		}

		/// <summary>Writes each bar's name, side, place, size and visibility to an XML file.</summary>
		public void SaveDefinition(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("dotnetbar");
			doc.AppendChild(root);
			foreach (Bar bar in Bars)
			{
				if (string.IsNullOrEmpty(bar.Name)) continue;
				XmlElement e = doc.CreateElement("bar");
				e.SetAttribute("name", bar.Name);
				e.SetAttribute("dockside", bar.DockSide.ToString());
				e.SetAttribute("dockline", bar.DockLine.ToString());
				e.SetAttribute("dockoffset", bar.DockOffset.ToString());
				e.SetAttribute("visible", bar.Visible.ToString());
				e.SetAttribute("x", bar.Location.X.ToString());
				e.SetAttribute("y", bar.Location.Y.ToString());
				e.SetAttribute("width", bar.Width.ToString());
				e.SetAttribute("height", bar.Height.ToString());
				root.AppendChild(e);
			}
			doc.Save(fileName);
		}

		/// <summary>Puts the bars named in a file written by SaveDefinition back where they were.</summary>
		public void LoadDefinition(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("bar"))
			{
				Bar bar = Bars[e.GetAttribute("name")];
				if (bar == null) continue;
				bar.DockLine = int.Parse(e.GetAttribute("dockline"));
				bar.DockOffset = int.Parse(e.GetAttribute("dockoffset"));
				bar.DockSide = (eDockSide)Enum.Parse(typeof(eDockSide), e.GetAttribute("dockside"));
				bar.Width = int.Parse(e.GetAttribute("width"));
				bar.Height = int.Parse(e.GetAttribute("height"));
				bar.Location = new Point(int.Parse(e.GetAttribute("x")), int.Parse(e.GetAttribute("y")));
				bar.Visible = bool.Parse(e.GetAttribute("visible"));
			}
		}
	}

	/// <summary>The manager's bars, by index or name.</summary>
	public class Bars : CollectionBase
	{
		private readonly DotNetBarManager _owner;

		internal Bars(DotNetBarManager owner)
		{
			_owner = owner;
		}

		public Bar this[int index] { get { return (Bar)List[index]; } }

		public Bar this[string name]
		{
			get
			{
				foreach (Bar bar in List)
					if (bar.Name == name) return bar;
				return null;
			}
		}

		/// <summary>Adds a bar made at run time; it goes to its dock site once its DockSide is set.</summary>
		public int Add(Bar bar)
		{
			int i = AddCore(bar);
			bar.Owner = _owner;
			return i;
		}

		internal int AddCore(Bar bar)
		{
			return List.Add(bar);
		}

		public bool Contains(Bar bar)
		{
			return List.Contains(bar);
		}
	}

	/// <summary>A docked area of the form that holds bars: rows of tool bars, or panel bars side by side.</summary>
	public class DockSite : Control
	{
		private DotNetBarManager _manager;

		public DocumentDockContainer DocumentDockContainer { get; set; }

		/// <summary>The side of the form the site is docked to.</summary>
		internal eDockSide Side
		{
			get
			{
				switch (Dock)
				{
					case DockStyle.Left: return eDockSide.Left;
					case DockStyle.Right: return eDockSide.Right;
					case DockStyle.Top: return eDockSide.Top;
					case DockStyle.Bottom: return eDockSide.Bottom;
				}
				return eDockSide.None;
			}
		}

		internal void Attach(DotNetBarManager manager)
		{
			_manager = manager;
			foreach (Control c in Controls)
				if (c is Bar) manager.Register((Bar)c);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			Bar bar = e.Control as Bar;
			if (bar != null && _manager != null) _manager.Register(bar);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			List<Bar> bars = new List<Bar>();
			foreach (Control c in Controls)
				if (c is Bar && ((Bar)c).Visible) bars.Add((Bar)c);
			bool horizontal = Dock == DockStyle.Top || Dock == DockStyle.Bottom;
			if (horizontal)
			{
				bars.Sort(delegate(Bar a, Bar b) { return a.DockLine != b.DockLine ? a.DockLine.CompareTo(b.DockLine) : a.DockOffset.CompareTo(b.DockOffset); });
				int y = 0, x = 0, rowHeight = 0, line = int.MinValue;
				foreach (Bar bar in bars)
				{
					if (bar.DockLine != line || bar.Stretch && x > 0)
					{
						y += rowHeight;
						x = 0;
						rowHeight = 0;
						line = bar.DockLine;
					}
					int w = bar.Stretch ? Math.Max(0, ClientSize.Width - x) : bar.PreferredWidth;
					int h = bar.PreferredHeight;
					bar.SetBounds(x, y, w, h);
					if (bar.Strip != null) bar.Strip.PerformLayout();
					x += w;
					rowHeight = Math.Max(rowHeight, h);
				}
				int height = y + rowHeight;
				if (Height != height) Height = height;
			}
			else
			{
				int x = 0;
				foreach (Bar bar in bars)
				{
					int w = bar.Width;
					bar.SetBounds(x, 0, w, ClientSize.Height);
					x += w;
				}
				if (Width != x) Width = x;
			}
		}
	}

	public class DocumentBaseContainer
	{
	}

	/// <summary>One bar's place in a dock site's document layout (its bar and size).</summary>
	public class DocumentBarContainer : DocumentBaseContainer
	{
		public DocumentBarContainer(Bar bar, int width, int height)
		{
			Bar = bar;
			Size = new Size(width, height);
		}

		public Bar Bar { get; private set; }
		public Size Size { get; private set; }
	}

	public class DocumentDockContainer : DocumentBaseContainer
	{
		public DocumentDockContainer()
		{
			Documents = new DocumentBaseContainer[0];
		}

		public DocumentDockContainer(DocumentBaseContainer[] documents, eOrientation orientation)
		{
			Documents = documents;
			Orientation = orientation;
		}

		public DocumentBaseContainer[] Documents { get; private set; }
		public eOrientation Orientation { get; private set; }
	}

	public class PopupOpenEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	public class BarClosingEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	public class DockTabChangeEventArgs : EventArgs
	{
		public DockTabChangeEventArgs(DockContainerItem oldTab, DockContainerItem newTab)
		{
			OldTab = oldTab;
			NewTab = newTab;
		}

		public DockContainerItem OldTab { get; private set; }
		public DockContainerItem NewTab { get; private set; }
	}

	public class Events
	{
		/// <summary>Arguments of an item's Click made by the user (mouse, key or RaiseClick).</summary>
		public class EventSourceArgs : EventArgs
		{
		}
	}
}
