// Stand-in for the DotNetBar item model (BaseItem, ImageItem, PopupItem, ButtonItem, SubItemsCollection,
// ShortcutsCollection). Each item shows through real Windows Forms tool-strip items: a menu entry, a
// tool-bar button or a drop-down, made by the bar or menu that shows it, and raises Click and the
// manager's ItemClick when the user picks it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class BaseItem : Component
	{
		private string _name = "";
		private string _text = "";
		private string _tooltip = "";
		private bool _enabled = true;
		private bool _visible = true;
		internal readonly List<ToolStripItem> Views = new List<ToolStripItem>();
		/// <summary>Whether the item's views were made as drop-downs (it had sub items then).</summary>
		internal bool ShownAsDropDown;

		public BaseItem()
		{
			SubItems = new SubItemsCollection(this);
		}

		public event EventHandler Click;
		public event EventHandler TextChanged;

		public string Name { get { return _name; } set { _name = value ?? ""; } }
		public string GlobalName { get; set; }
		public int Id { get; set; }
		public string Category { get; set; }
		public object Tag { get; set; }
		public bool BeginGroup { get; set; }
		public eOrientation Orientation { get; set; }
		public BaseItem Parent { get; internal set; }
		public SubItemsCollection SubItems { get; internal set; }
		public bool Expanded { get; internal set; }

		/// <summary>The bar whose Items hold this item or its top parent.</summary>
		public Control ContainerControl
		{
			get
			{
				BaseItem top = this;
				while (top.Parent != null) top = top.Parent;
				return top.OwnerBar;
			}
		}

		internal Bar OwnerBar { get; set; }

		internal DotNetBarManager Manager
		{
			get
			{
				Bar bar = ContainerControl as Bar;
				return bar != null ? bar.Owner : null;
			}
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? "";
				SyncViews();
				if (TextChanged != null) TextChanged(this, EventArgs.Empty);
			}
		}

		public string Tooltip { get { return _tooltip; } set { _tooltip = value ?? ""; SyncViews(); } }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; SyncViews(); ForGlobal(delegate(BaseItem i) { i._enabled = value; i.SyncViews(); }); }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; SyncViews(); ForGlobal(delegate(BaseItem i) { i._visible = value; i.SyncViews(); }); }
		}

		/// <summary>Items of the same manager sharing a GlobalName keep these properties in step.</summary>
		internal void ForGlobal(Action<BaseItem> apply)
		{
			DotNetBarManager manager = Manager;
			if (manager == null || string.IsNullOrEmpty(GlobalName)) return;
			foreach (BaseItem item in manager.AllItems())
				if (item != this && item.GlobalName == GlobalName) apply(item);
		}

		public virtual void RecalcSize()
		{
			SyncViews();
		}

		public void Refresh()
		{
			SyncViews();
		}

		/// <summary>Raises Click on the item, with EventSourceArgs as the user's click, and then ItemClick on
		/// its manager, with plain EventArgs (a handler on both takes the second as the repeat).</summary>
		public virtual void RaiseClick()
		{
			if (Click != null) Click(this, new Events.EventSourceArgs());
			DotNetBarManager manager = Manager;
			if (manager != null) manager.OnItemClick(this);
		}

		public virtual BaseItem Copy()
		{
			BaseItem copy = (BaseItem)Activator.CreateInstance(GetType());
			CopyTo(copy);
			return copy;
		}

		protected virtual void CopyTo(BaseItem copy)
		{
			copy.Name = Name;
			copy.GlobalName = GlobalName;
			copy.Category = Category;
			copy.Tag = Tag;
			copy.BeginGroup = BeginGroup;
			copy._text = _text;
			copy._tooltip = _tooltip;
			copy._enabled = _enabled;
			copy._visible = _visible;
			copy.Click = Click;
			foreach (BaseItem sub in SubItems) copy.SubItems.Add(sub.Copy());
		}

		/// <summary>Makes the tool-strip item that shows this item on a bar (inMenu false) or in a drop-down menu.</summary>
		internal virtual ToolStripItem CreateView(bool inMenu)
		{
			ToolStripItem view = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripLabel();
			return Attach(view);
		}

		internal ToolStripItem Attach(ToolStripItem view)
		{
			view.Tag = this;
			Views.Add(view);
			SyncView(view);
			return view;
		}

		/// <summary>Empties a strip or menu, letting its items forget those views (hosted controls stay alive).</summary>
		internal static void Detach(ToolStripItemCollection views)
		{
			foreach (ToolStripItem view in views)
			{
				BaseItem item = view.Tag as BaseItem;
				if (item != null) item.Views.Remove(view);
				ToolStripDropDownItem drop = view as ToolStripDropDownItem;
				if (drop != null) Detach(drop.DropDownItems);
			}
			views.Clear();
		}

		internal void SyncViews()
		{
			foreach (ToolStripItem view in Views.ToArray()) SyncView(view);
		}

		internal virtual void SyncView(ToolStripItem view)
		{
			if (!(view is ToolStripControlHost)) view.Text = _text;
			view.ToolTipText = _tooltip;
			view.Enabled = _enabled;
			view.Visible = _visible;
		}

		internal ImageList Images
		{
			get
			{
				Bar bar = ContainerControl as Bar;
				if (bar == null) return null;
				if (bar.Images != null) return bar.Images;
				return bar.Owner != null ? bar.Owner.Images : null;
			}
		}

		internal IEnumerable<BaseItem> Descendants()
		{
			foreach (BaseItem sub in SubItems)
			{
				yield return sub;
				foreach (BaseItem deeper in sub.Descendants()) yield return deeper;
			}
		}
	}

	public class ImageItem : BaseItem
	{
	}

	public class PopupItem : ImageItem
	{
		/// <summary>Shows the sub items as a context menu at the given screen point.</summary>
		public void PopupMenu(Point location)
		{
			if (!OnPopupOpen()) return;
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ImageList = Images;
			FillMenu(menu.Items);
			menu.Closed += delegate
			{
				OnPopupClose();
				Detach(menu.Items);
				menu.BeginInvoke(new MethodInvoker(menu.Dispose));
			};
			menu.Show(location);
		}

		/// <summary>Raises the manager's PopupOpen; false when a handler cancels it.</summary>
		internal bool OnPopupOpen()
		{
			PopupOpenEventArgs e = new PopupOpenEventArgs();
			DotNetBarManager manager = Manager;
			if (manager != null) manager.OnPopupOpen(this, e);
			ContextMenuBar context = ContainerControl as ContextMenuBar;
			if (context != null) context.OnPopupOpen(this, e);
			Expanded = !e.Cancel;
			return !e.Cancel;
		}

		internal void OnPopupClose()
		{
			Expanded = false;
			DotNetBarManager manager = Manager;
			if (manager != null) manager.OnPopupClose(this);
		}

		internal void FillMenu(ToolStripItemCollection target)
		{
			Detach(target);
			foreach (BaseItem sub in SubItems)
			{
				if (sub.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
				target.Add(sub.CreateView(true));
			}
		}

		/// <summary>Wires a drop-down view so that it fills its menu from SubItems when it opens.</summary>
		internal void AttachDropDown(ToolStripDropDownItem view)
		{
			ShownAsDropDown = true;
			FillMenu(view.DropDownItems);
			bool cancelled = false;
			view.DropDownOpening += delegate
			{
				cancelled = !OnPopupOpen();
				if (cancelled) return;
				FillMenu(view.DropDownItems);
				view.DropDown.ImageList = Images;
			};
			view.DropDown.Opening += delegate(object sender, CancelEventArgs e) { if (cancelled) e.Cancel = true; };
			view.DropDownClosed += delegate { OnPopupClose(); };
		}
	}

	public class ButtonItem : PopupItem
	{
		private bool _checked;
		private int _imageIndex = -1;
		private Image _image;

		public ButtonItem()
		{
			Shortcuts = new ShortcutsCollection(this);
			AutoExpandOnClick = false;
		}

		public ButtonItem(string name) : this()
		{
			Name = name;
		}

		public ButtonItem(string name, string text) : this(name)
		{
			Text = text;
		}

		public bool Checked
		{
			get { return _checked; }
			set { _checked = value; SyncViews(); ForGlobal(delegate(BaseItem i) { ButtonItem b = i as ButtonItem; if (b != null) { b._checked = value; b.SyncViews(); } }); }
		}

		public int ImageIndex { get { return _imageIndex; } set { _imageIndex = value; SyncViews(); } }
		public Image Image { get { return _image; } set { _image = value; SyncViews(); } }
		public bool AutoExpandOnClick { get; set; }
		public eButtonStyle ButtonStyle { get; set; }
		public ShortcutsCollection Shortcuts { get; set; }
		public ePopupType PopupType { get; set; }
		public Size ImageFixedSize { get; set; }
		public Size FixedSize { get; set; }
		public bool FontBold { get; set; }
		public Color ForeColor { get; set; }
		public bool Displayed { get; set; }

		public bool IsOnBar
		{
			get { return (Parent == null || Parent is BarItemsContainer) && ContainerControl is Bar && !(ContainerControl is ContextMenuBar); }
		}

		/// <summary>Where the item is shown on screen, relative to its bar; empty while it is not shown.</summary>
		public Rectangle DisplayRectangle
		{
			get
			{
				foreach (ToolStripItem view in Views)
					if (view.Owner != null && view.Visible) return view.Bounds;
				return Rectangle.Empty;
			}
		}

		/// <summary>Owner-drawn items (derived classes) paint here after the view has drawn itself.</summary>
		public virtual void Paint(ItemPaintArgs p)
		{
		}

		protected override void CopyTo(BaseItem copy)
		{
			base.CopyTo(copy);
			ButtonItem b = (ButtonItem)copy;
			b._checked = _checked;
			b._imageIndex = _imageIndex;
			b._image = _image;
			b.AutoExpandOnClick = AutoExpandOnClick;
			b.ButtonStyle = ButtonStyle;
			foreach (eShortcut s in Shortcuts) b.Shortcuts.Add(s);
		}

		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripItem view;
			ShownAsDropDown = false;
			if (inMenu)
			{
				ToolStripMenuItem m = new ToolStripMenuItem();
				if (SubItems.Count > 0) AttachDropDown(m);
				else m.Click += delegate { RaiseClick(); };
				if (Shortcuts.Count > 0)
					m.ShortcutKeyDisplayString = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)Shortcuts[0]);
				view = m;
			}
			else if (SubItems.Count > 0 && AutoExpandOnClick)
			{
				ToolStripDropDownButton d = new ToolStripDropDownButton();
				AttachDropDown(d);
				view = d;
			}
			else if (SubItems.Count > 0)
			{
				ToolStripSplitButton s = new ToolStripSplitButton();
				AttachDropDown(s);
				s.ButtonClick += delegate { RaiseClick(); };
				view = s;
			}
			else
			{
				ToolStripButton b = new ToolStripButton();
				b.Click += delegate { RaiseClick(); };
				view = b;
			}
			if (GetType().GetMethod("Paint").DeclaringType != typeof(ButtonItem))
				view.Paint += delegate(object sender, PaintEventArgs e)
				{
					// DisplayRectangle is in bar coordinates, as the item's own painting expects.
					System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
					e.Graphics.TranslateTransform(-view.Bounds.X, -view.Bounds.Y);
					Paint(new ItemPaintArgs(e.Graphics));
					e.Graphics.Restore(state);
				};
			return Attach(view);
		}

		internal override void SyncView(ToolStripItem view)
		{
			base.SyncView(view);
			ToolStripMenuItem m = view as ToolStripMenuItem;
			if (m != null) m.Checked = _checked;
			ToolStripButton b = view as ToolStripButton;
			if (b != null) b.Checked = _checked;
			if (_image != null) view.Image = _image;
			else if (_imageIndex >= 0 && view.Owner != null && view.Owner.ImageList != null) view.ImageIndex = _imageIndex;
			if (view.Owner == null && _imageIndex >= 0 && _image == null) view.ImageIndex = _imageIndex;
			if (!(view is ToolStripMenuItem))
			{
				bool hasImage = _image != null || _imageIndex >= 0;
				view.DisplayStyle = ButtonStyle == eButtonStyle.ImageAndText || !hasImage ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
				if (ButtonStyle == eButtonStyle.TextOnlyAlways) view.DisplayStyle = ToolStripItemDisplayStyle.Text;
			}
		}
	}

	public class ItemPaintArgs
	{
		public ItemPaintArgs(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; private set; }
	}

	/// <summary>Sub items of an item, or the items of a bar: kept in order, found by index or by name.</summary>
	/// <summary>The Parent of a bar's items, as in the library: its SubItems are the bar's Items.</summary>
	internal sealed class BarItemsContainer : BaseItem
	{
		internal BarItemsContainer(Bar bar, SubItemsCollection items)
		{
			OwnerBar = bar;
			SubItems = items;
		}
	}

	public class SubItemsCollection : CollectionBase
	{
		private readonly BaseItem _parent;
		private readonly Bar _bar;

		internal SubItemsCollection(BaseItem parent)
		{
			_parent = parent;
		}

		internal SubItemsCollection(Bar bar)
		{
			_bar = bar;
			_parent = new BarItemsContainer(bar, this);
		}

		public BaseItem this[int index] { get { return (BaseItem)List[index]; } }

		public BaseItem this[string name]
		{
			get
			{
				int i = IndexOf(name);
				return i < 0 ? null : this[i];
			}
		}

		public int Add(BaseItem item)
		{
			return List.Add(item);
		}

		public void AddRange(BaseItem[] items)
		{
			foreach (BaseItem item in items) Add(item);
		}

		public void Insert(int index, BaseItem item)
		{
			List.Insert(index, item);
		}

		public void Remove(BaseItem item)
		{
			if (List.Contains(item)) List.Remove(item);
		}

		public void Remove(int index)
		{
			RemoveAt(index);
		}

		public void Remove(string name)
		{
			int i = IndexOf(name);
			if (i >= 0) RemoveAt(i);
		}

		public int IndexOf(BaseItem item)
		{
			return List.IndexOf(item);
		}

		public int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Name == name) return i;
			return -1;
		}

		public bool Contains(BaseItem item)
		{
			return List.Contains(item);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			BaseItem item = (BaseItem)value;
			item.Parent = _parent;
			item.OwnerBar = _bar;
			Changed();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			BaseItem item = (BaseItem)value;
			if (item.Parent == _parent) item.Parent = null;
			if (item.OwnerBar == _bar) item.OwnerBar = null;
			Changed();
		}

		protected override void OnClearComplete()
		{
			Changed();
		}

		protected override void OnClear()
		{
			foreach (BaseItem item in InnerList)
			{
				if (item.Parent == _parent) item.Parent = null;
				if (item.OwnerBar == _bar) item.OwnerBar = null;
			}
		}

		/// <summary>A bar shows its items' sub items as drop-downs: it is built again when either changes.</summary>
		private void Changed()
		{
			if (_bar != null) _bar.ItemsChanged();
			else if (_parent != null && _parent.OwnerBar != null && _parent.Views.Count > 0 && (Count > 0) != _parent.ShownAsDropDown)
				_parent.OwnerBar.RebuildLater();
		}
	}

	/// <summary>The keys that click a button; the manager's form dispatches them.</summary>
	public class ShortcutsCollection : CollectionBase
	{
		public ShortcutsCollection(ButtonItem parent)
		{
		}

		public eShortcut this[int index] { get { return (eShortcut)List[index]; } }

		public int Add(eShortcut shortcut)
		{
			return List.Add(shortcut);
		}

		public bool Contains(eShortcut shortcut)
		{
			return List.Contains(shortcut);
		}
	}
}
