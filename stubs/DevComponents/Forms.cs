// Stand-in for DotNetBar's OfficeForm (a plain Form) and Balloon (a small borderless window with a
// caption, the message text and an optional icon, shown below an item or control, closing itself
// after AutoCloseTimeOut seconds when AutoClose is set; a click on it raises Click).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class OfficeForm : Form
	{
	}

	public class Balloon : Form
	{
		private readonly Label _caption = new Label();
		private readonly Label _message = new Label();
		private readonly Timer _timer = new Timer();

		public Balloon()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			Size = new Size(260, 90);
			_caption.Dock = DockStyle.Top;
			_caption.Font = new Font(Font, FontStyle.Bold);
			_caption.ImageAlign = ContentAlignment.MiddleLeft;
			_caption.TextAlign = ContentAlignment.MiddleLeft;
			_message.Dock = DockStyle.Fill;
			Controls.Add(_message);
			Controls.Add(_caption);
			_caption.Click += delegate { OnClick(EventArgs.Empty); };
			_message.Click += delegate { OnClick(EventArgs.Empty); };
			_timer.Tick += delegate { _timer.Stop(); Close(); };
		}

		public eBallonStyle Style { get; set; }
		public bool AutoClose { get; set; }
		/// <summary>Seconds before an AutoClose balloon closes.</summary>
		public int AutoCloseTimeOut { get; set; }

		public string CaptionText { get { return _caption.Text; } set { _caption.Text = value; } }

		public Image CaptionImage
		{
			get { return _caption.Image; }
			set { _caption.Image = value; _caption.Padding = new Padding(value != null ? value.Width + 4 : 0, 0, 0, 0); }
		}

		public override string Text { get { return _message.Text; } set { base.Text = value; _message.Text = value; } }

		/// <summary>Shows the balloon below the item's button on its bar.</summary>
		public void Show(BaseItem item, bool balloonFocus)
		{
			foreach (ToolStripItem view in item.Views)
				if (view.Owner != null && view.Visible)
				{
					ShowAt(view.Owner.PointToScreen(new Point(view.Bounds.Left, view.Bounds.Bottom)), balloonFocus);
					return;
				}
			Form owner = Owner;
			ShowAt(owner != null ? owner.PointToScreen(Point.Empty) : Cursor.Position, balloonFocus);
		}

		/// <summary>Shows the balloon below the control.</summary>
		public void Show(Control control, bool balloonFocus)
		{
			ShowAt(control.PointToScreen(new Point(0, control.Height)), balloonFocus);
		}

		private void ShowAt(Point location, bool balloonFocus)
		{
			Location = location;
			_noActivate = !balloonFocus;
			Show();
			if (AutoClose && AutoCloseTimeOut > 0)
			{
				_timer.Interval = AutoCloseTimeOut * 1000;
				_timer.Start();
			}
		}

		private bool _noActivate;

		protected override bool ShowWithoutActivation
		{
			get { return _noActivate; }
		}
	}
}
