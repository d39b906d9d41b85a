/*
 * Defines the abstract base for one horizontal pane of a Chart, which keeps the chart, its time
 * axis, a height and a layout-assigned top, and derives PaneArea and DrawArea from them and the
 * chart's margins. Maximise state lives in Chart.Panes rather than in the pane, so Maximised and
 * Visible read it back from there. Per-mode backups taken by BackupInfo feed RestoreAnchorHeight,
 * which seeds the anchor height that resizing starts from. Subclasses implement Paint and call the
 * protected helpers for the calculating label and training-mode overlays.
 */
using System;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix.Charts.Data;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Utils;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace BelbeNix.Charts
{
	[Serializable()]
	public abstract class Pane : IDisposable, ISerializable
	{
		private Chart _chart;
		private TimeAxis _timeAxis;
		private string _name;
		private bool _removable;
		private Color _backColor;
		private int _height = 100;

		protected bool _shownable = true;
		protected bool _stackable = false;

		private BackupPaneInfo _tileInfo;
		private BackupPaneInfo _stackInfo;

		/// <summary>
		/// -1 marks the anchor as not yet captured; the AnchorHeight getter then fills it from the
		/// current Height on first read.
		/// </summary>
		[NonSerialized()]
		private int _anchorHeight = -1;

		[NonSerialized()]
		private int _top;

		public abstract bool DependsOn(DataSet dataSet);

		public abstract string TypeName { get; }
		public abstract int MinHeight { get; }
		public abstract bool FixedHeight { get; }
		public abstract DialogResult ShowProperties(IWin32Window owner);

		public abstract void Paint(DrawInfo di);

		protected Pane(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(Pane));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			string[] excludedFields = null;
			// Leaving _height out in DirtyTest mode makes two panes that differ only in height
			// produce the same serialized data.
			if (context.Context == SerializeMode.DirtyTest)
			{
				excludedFields = new string[] { "_height" };
			}
			Serialization.Serialize(this, info, context, typeof(Pane), excludedFields);
		}

		public virtual void Dispose()
		{
		}

		protected Pane(Chart chart)
		{
			// Checked first because the next lines read chart.TimeAxis.
			if (chart == null)
			{
				throw new System.ArgumentNullException();
			}
			_chart = chart;
			_timeAxis = chart.TimeAxis;
			_backColor = Color.White;
			_removable = true;
		}

		public Chart Chart
		{
			get { return _chart; }
			set { _chart = value; }
		}

		public ChartControl ChartControl
		{
			get { return _chart.ChartControl; }
		}

		public TimeAxis TimeAxis
		{
			get { return _timeAxis; }
			set { _timeAxis = value; }
		}

		public int Width
		{
			get { return _chart.Size.Width; }
		}
		public virtual Color BackColor
		{
			get { return _backColor; }
			set
			{
				// Repaints only on a real change.
				if (_backColor != value)
				{
					_backColor = value;
					InvalidateAll();
				}
			}
		}

		public virtual bool Removable
		{
			get { return _removable; }
			set { _removable = value; }
		}

		protected String RawName
		{
			get { return _name; }
		}

		public virtual string Name
		{
			get
			{
				if (_name != null)
					return _name;
				else
				{
					// The unnamed case numbers panes by exact runtime type in Chart.Panes order;
					// e.g. three panes of this type with this one second gives c = 3, i = 2 and
					// "TypeName #2", while a lone pane of its type gets the bare TypeName.
					int i = 0;
					int c = 0;
					foreach (Pane p in Chart.Panes)
					{
						if (p.GetType() == this.GetType())
						{
							c++;
							if (p == this)
							{
								i = c;
							}
						}
					}
					if (c == 1)
					{
						return TypeName;
					}
					else
					{
						return String.Format("{0} #{1}", TypeName, i);
					}
				}
			}
			set { _name = value; }
		}

		public bool Shownable
		{
			get { return _shownable; }
			set { _shownable = value; }
		}

		public virtual bool Stackable
		{
			get { return _stackable; }
			set { } //Can't change this
		}

		public BackupPaneInfo TileInfo
		{
			get { return _tileInfo; }
		}

		public BackupPaneInfo StackInfo
		{
			get { return _stackInfo; }
		}

		public virtual bool ShowIfAnotherPaneMaximised
		{
			get { return false; }
		}

		public bool Maximised
		{
			get
			{
				return Chart.Panes.MaximisedPane == this;
			}
			set
			{
				// A fixed-height pane refuses to be maximised, but un-maximising is still allowed.
				if (value && FixedHeight) return;

				// Clearing is done by nulling the chart-wide maximised pane, so turning this off
				// also leaves no pane maximised.
				if (Maximised != value)
				{
					if (value)
						Chart.Panes.MaximisedPane = this;
					else
						Chart.Panes.MaximisedPane = null;

					InvalidateAll();
				}
			}
		}

		public bool Visible
		{
			get
			{
				Pane p = Chart.Panes.MaximisedPane;

				// A pane that is not shownable is never visible; otherwise it shows when nothing
				// is maximised, when it is the maximised one, or when the subclass opts in through
				// ShowIfAnotherPaneMaximised.
				return _shownable && (ShowIfAnotherPaneMaximised || p == null || p == this);
			}
		}

		public virtual int Height
		{
			get { return _height; }
			set
			{
				_height = value;
				InvalidateAll();
			}
		}

		public virtual int Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public int Bottom
		{
			get { return Top + Height; }
		}

		internal virtual int AnchorHeight
		{
			get
			{
				if (_anchorHeight == -1)
					SetResizeAnchor();
				return _anchorHeight;
			}
			set { _anchorHeight = value; }
		}

		/// <summary>
		/// Snapshots the current height as the base that a resize measures against.
		/// </summary>
		internal void SetResizeAnchor()
		{
			_anchorHeight = Height;
		}

		public virtual void AdjustHeightForPrint(bool print)
		{
			return;
		}

		#region State Backups

		internal void BackupInfo(IndicatorViewMode mode)
		{
			if (Chart != null && Chart.Panes != null)
			{
				// Stores the pane's state with its index in Chart.Panes in the slot for the given
				// view mode, replacing any earlier backup for that mode.
				BackupPaneInfo info = new BackupPaneInfo(this, Chart.Panes.IndexOf(this));
				if (mode == IndicatorViewMode.Tiled)
					_tileInfo = info;
				else _stackInfo = info;
			}
		}

		internal void RestoreAnchorHeight(IndicatorViewMode mode)
		{
			// A backup is applied only when its RawHeight is non-negative and its Stackable
			// matches the pane's; a backup that fails this check leaves _anchorHeight unchanged,
			// since the estimate branch runs only when no backup exists.
			BackupPaneInfo backup = (mode == IndicatorViewMode.Tiled) ? _tileInfo : _stackInfo;

			if (backup != null && backup.RawHeight > -1 && Stackable == backup.Stackable)
			{
				//data is of the right type (eg: stack vs tile)
				_anchorHeight = backup.RawHeight;
			}
			else if (backup == null)
			{
				//no backup state available - do we need to estimate a good height?
				if (mode == IndicatorViewMode.Tiled)
				{
					// In tiled mode only non-price ChartPanes get an estimated height; other panes
					// keep their anchor.
					if (this is ChartPane && this != Chart.PricePane)
						_anchorHeight = Chart.Panes.SuggestHeightFromStackToTile();
				}
				else if (mode == IndicatorViewMode.Stacked)
				{
					// A stacked estimate is used only when the chart has a positive stacked pane
					// height.
					if (Stackable && Chart.StackedPaneHeight > 0)
					{
						_anchorHeight = Chart.StackedPaneHeight;
					}
				}
			}
		}

		#endregion

		public virtual void HookToNewChart(Chart chart)
		{
			// Rebinds chart and axis like the constructor but keeps back color, removability and
			// height.
			_chart = chart;
			_timeAxis = chart.TimeAxis;
		}

		public virtual void InvalidateAll()
		{
			_chart.Invalidate();
		}

		public override string ToString()
		{
			return Name;
		}

		public virtual string ToolTip(Point cursor)
		{
			return Name;
		}

		public virtual void AddFormControls()
		{
		}

		public virtual void RemoveFormControls()
		{
		}

		public virtual void CheckControlPositions()
		{
		}

		public virtual void PaintCrosshair(DrawInfo di, Point mouse)
		{
			di.Graphics.SetClip(DrawArea);
			// The line is drawn only strictly inside the draw area's horizontal bounds, so a
			// cursor over a margin draws nothing.
			if (mouse.X > DrawArea.Left && mouse.X < DrawArea.Right)
			{
				DrawXOR.DrawReversibleLine(
					di.Graphics,
					Pens.Black,
					mouse.X,
					DrawArea.Top,
					mouse.X,
					DrawArea.Bottom);
			}
		}

		protected void PaintCalculatingLabel(DrawInfo di)
		{
			Graphics g = di.Graphics;
			// Nothing is drawn unless the chart control reports this pane as processing.
			if (ChartControl.PaneIsProcessing(this))
			{
				g.SetClip(PaneArea);
				using (Pen pen = di.CreateFramePen())
				using (Brush brush = di.CreateBrush(BackColor))
				{
					System.String calcStr = "Calculating...";
					using (Font calcFont = new Font("Arial", 9))
					{
						SizeF calcSize = g.MeasureString(calcStr, calcFont);

						// The label sits at the pane's left edge and the draw area's top, filled
						// with the back color and framed on its right and bottom edges only.
						float x = PaneArea.Left;
						float y = DrawArea.Top;
						g.FillRectangle(brush, x, y, calcSize.Width, calcSize.Height);
						g.DrawString(calcStr, calcFont, Brushes.Blue, x, y);
						g.DrawLine(pen, x + calcSize.Width, y, x + calcSize.Width, y + calcSize.Height);
						g.DrawLine(pen, x, y + calcSize.Height, x + calcSize.Width, y + calcSize.Height);
					}
				}
			}
		}

		protected void PaintTrainingModeBg(DrawInfo di)
		{
			PaintTrainingModeBg(di, 0);
		}

		protected void PaintTrainingModeBg(DrawInfo di, int offset)
		{
			if (Chart.TrainingMode)
			{
				Graphics g = di.Graphics;
				Rectangle r = DrawArea;

				g.SetClip(r);

				DateTime TrainingDate = Chart.TrainingDate;
				// The offset is counted in bars from the training date, so e.g. offset 1 marks the
				// bar after it.
				if (offset != 0)
				{
					TrainingDate = TimeAxis.AddTicks(TrainingDate, offset, TimeDelta.Bars);
				}

				int x = TimeAxis.TransformTime(TrainingDate);

				TrainingModeSettings settings = (TrainingModeSettings)BelbeNix.Common.Utils.getSettings(BCSettings.TrainingMode);
				// Shades from the training date's x to the draw area's right edge; e.g. right 500
				// and x 300 fills a 200-pixel strip, and x at or past the edge draws nothing.
				// Parts left of the area are cut by the clip.
				if (x < r.Right)
				{
					// Alpha 48 keeps the configured color translucent over the pane's content.
					using (Brush greyBrush = di.CreateBrush(Color.FromArgb(48, settings.BG_R, settings.BG_G, settings.BG_B)))
					{
						g.FillRectangle(greyBrush, x, r.Top, r.Right - x, r.Height);
					}
				}
			}
		}

		protected void PaintTrainingModeLine(DrawInfo di)
		{
			PaintTrainingModeLine(di, 0);
		}

		protected void PaintTrainingModeLine(DrawInfo di, int offset)
		{
			if (Chart.TrainingMode)
			{
				Graphics g = di.Graphics;
				Rectangle r = DrawArea;

				g.SetClip(r);

				DateTime TrainingDate = Chart.TrainingDate;
				if (offset != 0)
				{
					TrainingDate = TimeAxis.AddTicks(TrainingDate, offset, TimeDelta.Bars);
				}

				int x = TimeAxis.TransformTime(TrainingDate);

				if (x < r.Right)
				{
					using (Pen blankPen = di.CreatePen(BackColor))
					using (Pen darkGreenPen = di.CreatePen(Color.DarkGreen))
					{
						darkGreenPen.DashStyle = DashStyle.Dot;

						// The solid back-color line is drawn first so the gaps in the dotted green
						// line show the back color, not whatever lay beneath.
						g.DrawLine(blankPen, x, r.Top, x, r.Bottom);
						g.DrawLine(darkGreenPen, x, r.Top, x, r.Bottom);
					}				
				}
			}
		}

		public virtual void StartDrag(Point point)
		{
			TimeAxis.StartDrag();
		}

		public virtual void UpdateDrag(Point delta)
		{
			// Only the horizontal part of the drag moves the time axis.
			TimeAxis.UpdateDrag(delta.X);
		}

		public Rectangle PaneArea
		{
			// Spans the full chart width from x = 0, margins included.
			get { return new Rectangle(0, Top, Width, Height); }
		}

		public virtual Rectangle DrawArea
		{
			// Excludes both margins' visible widths; e.g. width 800 with margins 50 and 60 gives a
			// rectangle starting at x 50 that is 690 wide.
			get { return new Rectangle(Chart.LeftMargin.VisibleWidth, Top, Width - Chart.LeftMargin.VisibleWidth - Chart.RightMargin.VisibleWidth, Height); }
		}
	}
}
