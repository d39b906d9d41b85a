// Stand-in for the DotNetBar items that carry a control or a value: ControlContainerItem (any control
// on a tool bar), DockContainerItem (one tab of a docked panel bar), LabelItem, ProgressBarItem,
// TextBoxItem, CustomizeItem and MdiWindowListItem.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	/// <summary>
	/// Each item here becomes a WinForms ToolStrip item when its bar builds: CreateView makes the
	/// view and passes it through Attach, and SyncView copies the item's state onto it, while
	/// setters such as ForeColor, Minimum, Maximum and Value call SyncViews. ControlContainerItem
	/// and DockContainerItem fetch a missing control on demand: first from ContainerLoadControl
	/// (for container items only), then from the manager's OnContainerLoadControl. Setting Control
	/// later makes the owning Bar rebuild its strip or rehost the panel. The style classes only
	/// hold values.
	/// </summary>
	public class ControlContainerItem : ImageItem
	{
		private Control _control;

		/// <summary>Raised when the bar shows the item while it has no control yet: the handler sets Control.</summary>
		public event EventHandler ContainerLoadControl;

		public bool AllowItemResize { get; set; }
		public eMenuVisibility MenuVisibility { get; set; }
		public bool RecentlyUsed { get; set; }

		public Control Control
		{
			get { return _control; }
			set
			{
				bool changed = _control != value;
				_control = value;
				Bar bar = ContainerControl as Bar;
				if (changed && value != null && Views.Count > 0 && bar != null) bar.RebuildLater();
			}
		}

		internal void LoadControl()
		{
			if (_control != null) return;
			if (ContainerLoadControl != null) ContainerLoadControl(this, EventArgs.Empty);
			DotNetBarManager manager = Manager;
			if (manager != null) manager.OnContainerLoadControl(this);
		}

		internal override ToolStripItem CreateView(bool inMenu)
		{
			LoadControl();
			if (_control == null) return Attach(new ToolStripLabel());
			return Attach(new ToolStripControlHost(_control));
		}
	}

	public class DockContainerItem : ImageItem
	{
		private Control _control;

		public DockContainerItem()
		{
		}

		public DockContainerItem(string name, string text)
		{
			Name = name;
			Text = text;
		}

		public bool GlobalItem { get; set; }
		public int ImageIndex { get; set; }
		public Image Image { get; set; }

		/// <summary>The panel shown while this tab is selected; the bar hosts it.</summary>
		public Control Control
		{
			get { return _control; }
			set
			{
				Control old = _control;
				_control = value;
				Bar bar = ContainerControl as Bar;
				if (bar != null) bar.DockControlChanged(old, value);
			}
		}

		internal void LoadControl()
		{
			if (_control != null) return;
			DotNetBarManager manager = Manager;
			if (manager != null) manager.OnContainerLoadControl(this);
		}
	}

	public class LabelItem : BaseItem
	{
		public eBorderType BorderType { get; set; }
		public bool CanCustomize { get; set; }
		private Color _foreColor;

		public Color ForeColor { get { return _foreColor; } set { _foreColor = value; SyncViews(); } }
		public Color SingleLineColor { get; set; }
		public int Height { get; set; }
		public int Width { get; set; }
		public Image Image { get; set; }
		public int ImageIndex { get; set; }
		public int PaddingBottom { get; set; }
		public int PaddingLeft { get; set; }
		public int PaddingRight { get; set; }
		public int PaddingTop { get; set; }
		public bool Stretch { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripStatusLabel label = new ToolStripStatusLabel();
			label.Spring = Stretch;
			label.TextAlign = ContentAlignment.MiddleLeft;
			if (Width > 0 && !Stretch) { label.AutoSize = false; label.Width = Width; }
			return Attach(label);
		}

		internal override void SyncView(ToolStripItem view)
		{
			base.SyncView(view);
			if (!ForeColor.IsEmpty) view.ForeColor = ForeColor;
		}
	}

	public class ProgressBarItem : ImageItem
	{
		private int _value;
		private int _maximum = 100;
		private int _minimum;

		public ProgressBarItem()
		{
			BackStyle = new ElementStyle();
		}

		public ElementStyle BackStyle { get; private set; }
		public Color ChunkColor { get; set; }
		public Color ChunkColor2 { get; set; }
		public float ChunkGradientAngle { get; set; }
		public eMenuVisibility MenuVisibility { get; set; }
		public bool RecentlyUsed { get; set; }
		public bool TextVisible { get; set; }
		public int Width { get; set; }

		public int Minimum { get { return _minimum; } set { _minimum = value; SyncViews(); } }
		public int Maximum { get { return _maximum; } set { _maximum = value; SyncViews(); } }
		public int Value { get { return _value; } set { _value = value; SyncViews(); } }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripProgressBar bar = new ToolStripProgressBar();
			if (Width > 0) bar.Width = Width;
			return Attach(bar);
		}

		internal override void SyncView(ToolStripItem view)
		{
			base.SyncView(view);
			ToolStripProgressBar bar = view as ToolStripProgressBar;
			if (bar == null) return;
			bar.Minimum = Math.Min(_minimum, _maximum);
			bar.Maximum = _maximum;
			bar.Value = Math.Max(bar.Minimum, Math.Min(_value, _maximum));
		}
	}

	public class TextBoxItem : ImageItem
	{
		public TextBoxItem()
		{
			TextBox = new TextBox();
			TextBox.TextChanged += delegate { if (TextBox.Text != Text) Text = TextBox.Text; };
		}

		/// <summary>The edit box that shows the item; Text and TextBox.Text are the same value.</summary>
		public TextBox TextBox { get; private set; }
		public Color WatermarkColor { get; set; }
		public string WatermarkText { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			return Attach(new ToolStripControlHost(TextBox));
		}

		internal override void SyncView(ToolStripItem view)
		{
			base.SyncView(view);
			if (TextBox.Text != Text) TextBox.Text = Text;
		}
	}

	/// <summary>The bar's "add or remove buttons" entry: opens the manager's customize dialog.</summary>
	public class CustomizeItem : PopupItem
	{
		public bool AutoCollapseOnClick { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripItem view = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			view.Click += delegate
			{
				DotNetBarManager manager = Manager;
				if (manager != null) manager.Customize();
			};
			return Attach(view);
		}
	}

	/// <summary>Lists the MDI child windows of the parent form; picking one activates it.</summary>
	public class MdiWindowListItem : PopupItem
	{
		public bool ShowWindowIcons { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripMenuItem view = new ToolStripMenuItem();
			view.DropDownItems.Add(new ToolStripMenuItem());
			view.DropDownOpening += delegate
			{
				view.DropDownItems.Clear();
				Form form = ContainerControl != null ? ContainerControl.FindForm() : null;
				if (form == null) return;
				foreach (Form child in form.MdiChildren)
				{
					Form target = child;
					ToolStripMenuItem entry = new ToolStripMenuItem(child.Text);
					entry.Checked = child == form.ActiveMdiChild;
					entry.Click += delegate { target.Activate(); };
					view.DropDownItems.Add(entry);
				}
			};
			return Attach(view);
		}
	}

	/// <summary>Style of a progress bar item's back (kept; the item draws as a plain progress bar).</summary>
	public class ElementStyle
	{
		public Color BorderColor { get; set; }
		public eCornerType CornerType { get; set; }
		public eStyleBorderType Border { get; set; }
		public eStyleTextAlignment TextAlignment { get; set; }
	}

	/// <summary>Style of a panel: colours taken from the colour scheme, alignment, gradient (kept, drawn plainly).</summary>
	public class ItemStyle
	{
		public ItemStyle()
		{
			BackColor1 = new ColorEx();
			BorderColor = new ColorEx();
			ForeColor = new ColorEx();
		}

		public ColorEx BackColor1 { get; private set; }
		public ColorEx BorderColor { get; private set; }
		public ColorEx ForeColor { get; private set; }
		public StringAlignment Alignment { get; set; }
		public int GradientAngle { get; set; }
	}

	public class ColorEx
	{
		public Color Color { get; set; }
		public eColorSchemePart ColorSchemePart { get; set; }
	}
}
