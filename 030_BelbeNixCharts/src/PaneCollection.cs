/*
 * Keeps the chart's ordered list of panes and lays them out vertically. Inserting, removing or
 * replacing a pane runs list hooks that wire the pane to the chart, update the tab pane, the
 * maximised pane, a cached ChartPane view, a tracked volume index and an order snapshot, then
 * rescale. Scaling shares space between non-fixed panes in proportion to their anchor heights,
 * with the maximised pane swapped back to its normal height while this runs. Tiling and stacking
 * reorder the list directly through InnerList, using TileInfo orders or the order snapshot taken
 * when stacking starts.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts
{
	#region PaneCollection	
	[Serializable]
	public class PaneCollection : CollectionBase, ISerializable
	{
		/// <summary>
		/// Owning chart; the hooks use it to attach panes, reach the tab pane and trigger repaints.
		/// </summary>
		private Chart _chart;
		/// <summary>
		/// The pane currently filling the chart, or null; fixed-height panes are never stored here.
		/// </summary>
		private Pane _maximisedPane;
		/// <summary>
		/// Normal height of the maximised pane, restored when it is un-maximised and refreshed
		/// after each scaling pass.
		/// </summary>
		private int _preMaximisedHeight;
		/// <summary>
		/// While true, the list hooks return at once, so bulk reorders skip per-pane setup and
		/// rescaling.
		/// </summary>
		[NonSerialized]
		private bool _supressEvent;

		/// <summary>
		/// Last height passed to ScalePanes(int); the parameterless overloads and
		/// UpdateMaximisedPaneHeight reuse it.
		/// </summary>
		[NonSerialized]
		private int _prevHeight;
		/// <summary>
		/// Lazily built by ChartPanes and dropped whenever a ChartPane is inserted or removed or
		/// the list is cleared.
		/// </summary>
		[NonSerialized]
		private ChartPaneCollection _chartPaneCache;
		/// <summary>
		/// Holds the maximised height while SwapInNormalHeight has the pane at its normal height.
		/// </summary>
		[NonSerialized]
		private int _maximisedHeight;
		/// <summary>
		/// Tracked list index of the volume pane, or -1 when not tracked; inserts, removes and
		/// MoveCommand shift it to keep pointing at the same pane.
		/// </summary>
		[NonSerialized]
		private int _volumePanePos = -1;
		/// <summary>
		/// Snapshot of pane order used in stacked mode; null until GetInitOrderList runs, kept in
		/// step by the insert and remove hooks and MoveCommand, and dropped by TilePanes.
		/// </summary>
		[NonSerialized]
		private ArrayList _orderList;


		public PaneCollection(Chart chart)
		{
			_chart = chart;
		}

		#region Serialization
		/// <summary>
		/// Deserialization and GetObjectData both hand the work to Utils.Serialization for this
		/// type.
		/// </summary>
		protected PaneCollection(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(PaneCollection));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.Serialize(this, info, context, typeof(PaneCollection));
		}
		#endregion


		#region Collection Stuff
		public int Add(Pane value)
		{
			return List.Add(value);
		}

		public void Insert(int index, Pane value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Does nothing for a pane not in the list; otherwise List.Remove runs OnRemoveComplete
		/// before the price pane drops that pane's HUD.
		/// </summary>
		public void Remove(Pane value)
		{
			if (List.Contains(value))
			{
				List.Remove(value);

				_chart.PricePane.removeHUD_By_Pane(value);
			}
		}

		public void CopyTo(Pane[] array, int index)
		{
			List.CopyTo(array, index);
		}


		public Pane this[int index]
		{
			get { return (Pane)List[index]; }
			set { List[index] = value; }
		}

		public bool Contains(Pane value)
		{
			return List.Contains(value);
		}

		public int IndexOf(Pane value) 
		{
			return List.IndexOf(value);
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Works on InnerList, so CollectionBase's hooks do not fire: callers must keep
		/// _volumePanePos and _orderList in step themselves.
		/// </summary>
		public void Move(int from, int to)
		{
			object o = InnerList[from];
			InnerList.RemoveAt(from);
			InnerList.Insert(to, o);
			_chart.Invalidate();
		}

		/// <summary>
		/// Places pane before or after refPane in both the list and, in stacked mode, the order
		/// snapshot. Example with [A,B,C,D], A after C: from 0, to 2+1=3, and since from&lt;to it
		/// becomes 2 because removing A shifts later items down; result [B,C,A,D].
		/// </summary>
		public void MoveCommand(Pane pane, Pane refPane, MovePosition position)
		{
			int from = IndexOf(pane);
			int to = IndexOf(refPane);

			if (from < 0 || to < 0)
				throw new ApplicationException("Pane move error!");

			int offset = (position == MovePosition.After) ? 1 : 0;

			to = to + offset;
			if (from < to) to--;

			Move(from, to);

			// Keeps the volume index on the same pane: in the example above with the volume at 1
			// (B), from 0 < 1 and to 2 >= 1, so it drops to 0, where B now sits.
			if (_volumePanePos != -1)
			{
				if (from > _volumePanePos && to <= _volumePanePos)
					_volumePanePos++;
				else if (from < _volumePanePos && to >= _volumePanePos)
					_volumePanePos--;
			}

			// The order snapshot gets the same before/after arithmetic, with its own indexes,
			// since its order can differ from the list.
			if (Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)
			{
				if (_orderList == null)
					GetInitOrderList();

				from = _orderList.IndexOf(pane);
				to = _orderList.IndexOf(refPane);

				if (from < 0 || to < 0)
					throw new ApplicationException("Pane move error!");

				to = to + offset;
				if (from < to) to--;

				_orderList.RemoveAt(from);
				_orderList.Insert(to, pane);

				// Only a stackable pane appears as a tab, so only then do the tab pages need
				// rebuilding.
				if (pane.Stackable)
					Chart.TabPane.RefreshTabPages();
			}
		}
		#endregion

		#region Public Properties
		public Chart Chart { get { return _chart; } }

		/// <summary>
		/// Created once and reused until a hook clears the cache.
		/// </summary>
		public ChartPaneCollection ChartPanes
		{
			get
			{
				if (_chartPaneCache == null)
				{
					_chartPaneCache = new ChartPaneCollection(this);
				}
				return _chartPaneCache;
			}
		}

		/// <summary>
		/// Builds a new view on every call rather than caching it.
		/// </summary>
		public ShownablePaneCollection ShownablePanes
		{
			get
			{
				return new ShownablePaneCollection(this);
			}
		}

		public IList StackablePanes
		{
			get
			{
				ArrayList list = new ArrayList();

				foreach(Pane pane in this)
				{
					if (pane.Stackable) list.Add(pane);
				}

				return list;
			}
		}

		public IList VisiblePanes
		{
			get
			{
				ArrayList list = new ArrayList();

				foreach(Pane pane in this)
				{
					if (pane.Visible) list.Add(pane);
				}

				return list;
			}
		}

		public Pane MaximisedPane
		{
			get
			{
				return _maximisedPane;
			}

			// A fixed-height value is treated as null, so asking to maximise such a pane
			// un-maximises instead.
			set
			{
				// Do not maximise fixed height panes!
				Pane pane = value;
				if (value != null && value.FixedHeight)
				{
					pane = null;
				}

				// Already maximised
				if (_maximisedPane == pane)
				{
					return;
				}
				
				// Revert previous maximised pane
				if (_maximisedPane != null)
				{
					// The previous pane gets back its saved normal height before the field
					// changes.
					_maximisedPane.Height = _preMaximisedHeight;
				}

				// Set new maximised pane
				_maximisedPane = pane;
				if (_maximisedPane != null)
				{
					// Saves the normal height first, because UpdateMaximisedPaneHeight overwrites
					// Height.
					_preMaximisedHeight = _maximisedPane.Height;
					UpdateMaximisedPaneHeight();
				}

				ScalePanes();
			}
		}

		public Pane FirstStackablePane
		{
			get 
			{ 
				if (Count == 0) return null;

				foreach(Pane p in List)
				{
					if (p.Stackable)
						return p;
				}
				
				return null;
			}
		}


		public Pane FirstVisiblePane
		{
			get 
			{ 
				if (Count == 0) return null;

				foreach(Pane p in List)
				{
					if (p.Visible)
						return p;
				}
				
				return null;
			}
		}

		public int VolumePanePos
		{
			get { return _volumePanePos; }
			set { _volumePanePos = value; }
		}

		#endregion

		#region List Handlers
		/// <summary>
		/// Clearing the list also forgets the maximised pane and the ChartPane cache unless events
		/// are suppressed.
		/// </summary>
		protected override void OnClearComplete()
		{
			if (_supressEvent) return;

			_maximisedPane = null;
			_chartPaneCache = null;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (_supressEvent) return;

			// Anchors are taken before the new pane affects scaling, so existing panes keep their
			// proportions.
			SetResizeAnchor();

			// Remove any maximised setting
			_maximisedPane = null;

			if (value is ChartPane)
			{
				_chartPaneCache = null;
			}

			Pane pane = (Pane)value;
			pane.Chart = this.Chart;
			pane.TimeAxis = Chart.TimeAxis;

			// Add any form controls (LabelCanvas etc)
			if (Chart.ChartControl != null)
				pane.AddFormControls();

			// Add to containing TabPane (unless in deserialize)
			if (Chart.TabPane != null && pane.Stackable)
				Chart.TabPane.AddTab(pane, true);

			// An insert at or before nothing changes; an insert above the volume pane pushes it
			// down by one.
			if (_volumePanePos != -1 && index < _volumePanePos)
				_volumePanePos++;	

			// A TabStripPane insert skips rescaling here.
			if(! (value is TabStripPane))
				ScalePanes();

			AddPaneToOrderList(pane);
			pane.Chart.Invalidate();
			pane.Chart.WidgetPropChanged(pane, new ChartObjectChangedEventArgs(ChartObjectChangedAction.NewPane));
		}


		/// <summary>
		/// Detaches the removed pane from every chart reference that may still point to it, then
		/// rescales and cleans up datasets and colouring.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			if (_supressEvent) return;


			if (value == _maximisedPane)
				_maximisedPane = null;

			if (value == this.Chart.SharedRibbon)
				this.Chart.SharedRibbon = null;

			if (value == this.Chart.TabPane)
				this.Chart.TabPane = null;

			if (value is ChartPane)
				_chartPaneCache = null;

			Pane pane = (Pane)value;

			// Remove any form controls (LabelCanvas etc)
			if (Chart.ChartControl != null)
				pane.RemoveFormControls();

			// Remove from containing TabPane
			if (Chart.TabPane != null)
				Chart.TabPane.RemoveTab(pane);

			if (value == this.Chart.StackInfo.LastStackedPane)
			{
				this.Chart.StackInfo.LastStackedPane = null;
			}

			SetResizeAnchor();
			ScalePanes();

			if (pane == Chart.VolumePane)
				Chart.VolumePane = null;

			if (pane == Chart.TimePane)
				Chart.TimePane = null;

			if( pane.ChartControl != null )
				pane.ChartControl.PaneDeleted(pane);
			
			// Check if underlying datasets are still used!
			if (_chart.ChartControl != null)
				_chart.ChartControl.RemoveRedundantDatasets();
			
			// Only need this in case a Panel Render form / Print Preview that is cloned is open and needs to be informed
			if (pane.Chart.TabPane != null)
				pane.Chart.TabPane.RemoveTab(pane);

			DeletePaneFromOrderList(pane);

			// A removal above the volume pane moves it up by one.
			if (_volumePanePos != -1 && index < _volumePanePos)
				_volumePanePos--;

			// If Coloured Plot and a Widget is removed we must check if it's there was the CustomColoring
			if ((value is ChartPane) && (this.Chart.PrimaryPricePlot.Style is ColoredStyle))
			{
				foreach (Widget w in ((ChartPane) value).Widgets)
				{
					if (w is IndicatorPlot)
					{
						ColoredStyle coloredStyle = (ColoredStyle)this.Chart.PrimaryPricePlot.Style;
						if (coloredStyle.ColorInfo.CustomColoring != null && coloredStyle.ColorInfo.CustomColoring.Plot == w)
						{
							coloredStyle.ColorInfo.CustomColoring = null;
							if(coloredStyle.ColorInfo.Method == IntervalColorMethod.CustomColoring)
							{
								coloredStyle.ColorInfo.Method = IntervalColorMethod.Simple;
								coloredStyle.ColorInfo.Simple = DrawInfo.ContrastColorRaw(this.Chart.PricePane.BackColor);
							}
						}
					}
				}
			}

			pane.Chart.Invalidate();
			pane.Chart.WidgetPropChanged(pane, new ChartObjectChangedEventArgs(ChartObjectChangedAction.DeletePane));
		}


		/// <summary>
		/// A replacement is handled as removal of the old pane followed by insertion of the new one
		/// at the same index; setting the same pane again does nothing.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			if (_supressEvent) return;

			if (oldValue != newValue)
			{
				OnRemoveComplete(index, oldValue);
				OnInsertComplete(index, newValue);
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Temporarily swap out maximised pane's height so that we can set the scene
		/// ready for scaling.
		/// </summary>
		private void SwapInNormalHeight()
		{
			// Must be paired with SwapInMaximisedHeight; every early return in the scaling methods
			// calls it for that reason.
			if (_maximisedPane != null)
			{
				_maximisedHeight = _maximisedPane.Height;
				_maximisedPane.Height = _preMaximisedHeight;
			}
		}

		/// <summary>
		/// Swap in the maximised pane's height after scaling
		/// </summary>
		private void SwapInMaximisedHeight()
		{
			if (_maximisedPane != null)
			{
				// Takes the height scaling gave the pane as its new normal height before restoring
				// the maximised one.
				_preMaximisedHeight = _maximisedPane.Height;
				_maximisedPane.Height = _maximisedHeight;
			}
		}
		#endregion

		#region Scale & Anchor Methods

		/// <summary>
		/// Gap above the pane at index. Zero at index 0, past the end, above a TabStripPane or the
		/// first visible pane; 10 when printing or with no chart; with splitters hidden, 1 next to
		/// a TimeAxisPane or above a ChartPane with a visible title bar, else 0; zero above a pane
		/// that is not shownable; otherwise 4.
		/// </summary>
		public int SplitterHeight(int index)
		{
			// Only between visible panes
			if (index == 0 || index >= List.Count) return 0;
			Pane prev = this[index - 1];
			Pane next = this[index];
			if (next is TabStripPane || next == FirstVisiblePane)
				return 0;

			if (_chart == null || _chart.Printing) return 10;

			if (!Chart.SplitterVisible)
			{
				if (prev is TimeAxisPane || next is TimeAxisPane) return 1;
				if ((next is ChartPane) && ((ChartPane)next).TitleBar.Visible) return 1;
				return 0;	
			}

			if (!next.Shownable) return 0;

			// Something of this height will be visible.
			return 4;
		}

		/// <summary>
		/// Stacks visible panes from the top, each placed below the previous Bottom plus its
		/// splitter gap; hidden panes are skipped but still advance the index used for the gap.
		/// </summary>
		public void SetYPositions()
		{
			int currTop = 0;
			int index = 0;
			foreach(Pane pane in List)
			{
				if (pane.Visible)
				{
					pane.Top = currTop + SplitterHeight(index);
					currTop = pane.Bottom;
				}
				index++;
			}
		}

		/// <summary>
		/// Anchors are taken with the maximised pane at its normal height, so they describe the
		/// normal layout.
		/// </summary>
		public void SetResizeAnchor()
		{
			SwapInNormalHeight();
			
			foreach (Pane pane in List)
			{
				pane.SetResizeAnchor();
			}

			SwapInMaximisedHeight();
		}

		public void ScalePanes()
		{
			ScalePanes(_prevHeight);
		}

		/// <summary>
		/// Splits newHeight minus fixed heights and splitters among non-fixed shownable panes by
		/// anchor height, using cumulative boundaries. Example: 500 available and anchors 300 and
		/// 100 give factor 1.25, boundaries 0, 375, 500, heights 375 and 125.
		/// </summary>
		public void ScalePanes(int newHeight)
		{		
			SwapInNormalHeight();
			
			_prevHeight = newHeight;
			bool showable = false;
			foreach(Pane p in List)
			{
				// Returns without change when every pane is fixed height, or when fixed heights
				// alone exceed newHeight.
				showable |= !p.FixedHeight;
			}

			if (!showable)
			{
				SwapInMaximisedHeight();
				return;
			}

			int fixedHeight = FixedAnchorHeight();
			// Splitters appear in both sums and cancel, so this is the total anchor height of the
			// non-fixed panes.
			int totalHeight = TotalAnchorHeight() - fixedHeight;

			if (fixedHeight > newHeight)
			{
				SwapInMaximisedHeight();
				return;
			}

			int availHeight =  newHeight - fixedHeight;

			int[] intervals = new int[List.Count + 1];
			int totalIntervals = 0;
			intervals[0] = 0;

			int i = 1;
			foreach(Pane p in List)
			{
				if (!p.FixedHeight && p.Shownable)
				{
					// When those anchors sum to zero or less, weights of 3 for the price pane and
					// 1 for others are added so the split still works, e.g. 3:1 for price and one
					// indicator.
					int panePrice = (totalHeight > 0) ? 0 : (p == Chart.PricePane) ? 3 : 1;
					totalIntervals += (p.AnchorHeight + panePrice);
					intervals[i] = totalIntervals;
					i++;
				}

			}

			// Expand/Shrink so it uses totalHeight 
			if (totalIntervals > 0)
			{
				float factor = (float)availHeight / totalIntervals;
				for(int ind = 0; ind < i; ind++)
				{
					intervals[ind] = (int)(intervals[ind] * factor);
				}
				// The last boundary is forced to the full space so truncation in the scaling loop
				// never leaves pixels unused.
				intervals[i - 1] = availHeight;

				i = 1;
				foreach(Pane p in List)
				{
					if (!p.FixedHeight && p.Shownable)
					{
						p.Height = intervals[i] - intervals[i - 1];
						i++;
					}
				}
			}

			SwapInMaximisedHeight();
			UpdateMaximisedPaneHeight();
			SetYPositions();
			Chart.Invalidate();
		}

		public void ScalePanes3()
		{
			ScalePanes3(_prevHeight);
		}

		/// <summary>
		/// Stacked-mode layout: each visible non-fixed pane other than the price pane gets
		/// StackedPaneHeight and the price pane gets the rest. Example: newHeight 600, fixed 50,
		/// stacked 150 gives the price pane 400.
		/// </summary>
		public void ScalePanes3(int newHeight)
		{		
			SwapInNormalHeight();
			
			_prevHeight = newHeight;
			bool showable = false;
			foreach(Pane p in List)
			{
				showable |= !p.FixedHeight;
			}

			if (!showable)
			{
				SwapInMaximisedHeight();
				return;
			}

			int fixedHeight = FixedAnchorHeight();
			TotalAnchorHeight();



			if (fixedHeight > newHeight)
			{
				SwapInMaximisedHeight();
				return;
			}

			int pIndPaneHeight = newHeight - fixedHeight - Chart.StackedPaneHeight;


			foreach(Pane p in List)
			{
				if (!p.FixedHeight && p.Visible)
				{
					if (p == Chart.PricePane)				
						p.Height = pIndPaneHeight;
					else
						p.Height = Chart.StackedPaneHeight;
				}
			}
						
			

			

			SwapInMaximisedHeight();
			UpdateMaximisedPaneHeight();
			SetYPositions();
			Chart.Invalidate();
		}

		/// <summary>
		/// Sum of fixed panes' anchor heights plus every splitter gap; 0 for an empty list.
		/// </summary>
		private int FixedAnchorHeight() 
		{
			if (List.Count == 0)
				return 0;

			int height = 0;
			int index = 0;
			foreach(Pane p in List)
			{
				if (p.FixedHeight)
					height += p.AnchorHeight;

				height += SplitterHeight(index++);
			}

			return height;
		}

		/// <summary>
		/// Sum of all anchor heights plus every splitter gap; 0 for an empty list.
		/// </summary>
		private int TotalAnchorHeight() 
		{
			if (List.Count == 0)
				return 0;

			int height = 0;
			int index = 0;
			foreach(Pane p in List)
			{
				height += p.AnchorHeight + SplitterHeight(index++);
			}

			return height;
		}

		
		/// <summary>
		/// Resize panes check on fixed anchor height
		/// </summary>
		public void AutoResizePanes()
		{
			// Un-maximises first so the reset anchors apply to the normal layout.
			if(this.Chart.Panes.MaximisedPane != null)
			{
				this.Chart.Panes.MaximisedPane.InvalidateAll();
				this.Chart.Panes.MaximisedPane = null;
			}
			foreach(Pane p in List)
			{
				if (!p.FixedHeight && p.Shownable)
					p.AnchorHeight = (p == Chart.PricePane) ? 300 : 100;
			}
			ScalePanes();
		}

		/// <summary>
		/// Sum of heights of non-fixed shownable panes divided by their count plus two, e.g. 300
		/// and 100 give 400/4 = 100; an empty list gives 0.
		/// </summary>
		public int SuggestHeight()
		{
			SwapInNormalHeight();
			
			int panes = 2;
			int height = 0;
			foreach(Pane p in List)
			{
				if (!p.FixedHeight && p.Shownable)
				{
					height += p.Height;
					panes++;
				}
			}
			
			SwapInMaximisedHeight();
			return height/panes;
		}

		/// <summary>
		/// Average TileInfo.RawHeight over non-price ChartPanes with tile info, or 0 when there are
		/// none.
		/// </summary>
		public int SuggestHeightFromStackToTile()
		{
			SwapInNormalHeight();
			
			int panes = 0;
			int height = 0;
			foreach(Pane p in List)
			{
				if (p is ChartPane && p != Chart.PricePane && p.TileInfo != null)
				{
					height += p.TileInfo.RawHeight;
					panes++;
				}
			}
			
			SwapInMaximisedHeight();
			return (panes == 0) ? 0 : height/panes;
		}

		/// <summary>
		/// Average StackInfo.RawHeight over non-price, non-stackable ChartPanes with stack info, or
		/// 0 when there are none.
		/// </summary>
		public int SuggestHeightFromTileToStack()
		{
			SwapInNormalHeight();
			
			int panes = 0;
			int height = 0;
			foreach(Pane p in List)
			{
				if (p is ChartPane && p != Chart.PricePane && p.StackInfo != null && !p.Stackable)
				{
					height += p.StackInfo.RawHeight;
					panes++;
				}
			}
			
			SwapInMaximisedHeight();
			return (panes == 0) ? 0 : height/panes;
		}
		#endregion

		/// <summary>
		/// Gives the maximised pane the last scaled height minus the panes allowed to stay visible
		/// and the visible splitter gaps, but not less than its MinHeight. Example: 600 with a
		/// 30-high kept pane and two 4-high gaps gives 562.
		/// </summary>
		private void UpdateMaximisedPaneHeight()
		{
			if (_maximisedPane == null)
			{
				return;
			}

			int fixedPaneHeights = 0;
			int index = 0;
			foreach(Pane p in List)
			{
				if (p.ShowIfAnotherPaneMaximised) 
				{
					if (!p.FixedHeight)
					{
						// Panes kept visible beside a maximised pane must be fixed height, since
						// only their anchor heights are subtracted.
						throw new ApplicationException("Non-fixed height panes can not be shown when another page is maximised.");
					}
					fixedPaneHeights += p.AnchorHeight;
				}

				if (p.Visible)
					fixedPaneHeights += SplitterHeight(index);

				index++;
			}

			int maxHeight = _prevHeight - fixedPaneHeights;
			if (maxHeight < _maximisedPane.MinHeight)
			{
				maxHeight = _maximisedPane.MinHeight;
			}
			
			_maximisedPane.Height = maxHeight;
		}

               #region Backup & Restore methods
		internal void BackupInfo(IndicatorViewMode mode)
		{
			// Anchors are refreshed from the normal layout before each pane stores its info for
			// the mode.
			SetResizeAnchor();

			foreach(Pane p in List)
				p.BackupInfo(mode);
		}

		internal void RestoreAnchorHeight(IndicatorViewMode mode)
		{
			foreach(Pane p in List)
				p.RestoreAnchorHeight(mode);
		}

		/// <summary>
		/// Moves panes without TileInfo to the end, before a trailing time axis pane that has
		/// TileInfo, then places tiled panes by rising TileInfo.Order at positions 0, 1, 2 and so
		/// on; gaps in the order numbers are skipped.
		/// </summary>
		public void RestoreTileOrder()
		{
			_supressEvent = true;

			int lastTileInd = -1;

			if (this[Count - 1] is TimeAxisPane && this[Count - 1].TileInfo != null)
				lastTileInd = Count - 2;
			else
				lastTileInd = Count - 1;

			//Move untiled panes back to the end
			for (int i = List.Count - 1; i > -1; i--)
			{
				if (this[i].TileInfo == null)
				{
					Move(i, lastTileInd);
					lastTileInd--;
				}
			}

			int maxOrder = -1;
			ArrayList tilePanes = new ArrayList();
			foreach (Pane p in List)
			{
				if ((p.TileInfo != null) && (p != this.Chart.TimePane))
				{
					tilePanes.Add(p);
					if (p.TileInfo.Order > maxOrder) maxOrder = p.TileInfo.Order;
				}
			}

			Pane pane = null;

			// i_order carries across passes, so each search continues from the last order found
			// instead of restarting at 0.
			int i_order = 0;
			int _count = tilePanes.Count;
			for (int i_count = 0; i_count < _count; i_count++)
			{
				int locCount = tilePanes.Count;
				pane = null;
				for(;i_order < maxOrder + 1; i_order++)
				{
					for (int k = 0; k < locCount; k++)
					{
						if (((Pane)tilePanes[k]).TileInfo.Order == i_order)
						{
							pane = (Pane)tilePanes[k]; 
							break;
						}
					}

					if (pane != null)
					{
						// Found the pane corresponding to this index
						tilePanes.Remove(pane);
						Move(IndexOf(pane), i_count);
						break;
					}
				}

				if (pane == null)
					System.Windows.Forms.MessageBox.Show("Error in pane order.");
			}

			_supressEvent = false;
		}

		/// <summary>
		/// Puts the price pane first and the time pane last, then non-stackable ChartPanes and
		/// RibbonPanes from position 1 in their current order, then stackable panes after them;
		/// other panes end up wherever these moves leave them.
		/// </summary>
		public void RestoreStackOrder()
		{
			_supressEvent = true;
			ArrayList panes = new ArrayList();

			foreach(Pane p in List)
			{
				panes.Add(p);
			}

			if (Chart.PricePane != null)
			{
				Move(IndexOf(Chart.PricePane), 0);
				panes.Remove(Chart.PricePane);
			}

			if (Chart.TimePane != null)
			{
				Move(IndexOf(Chart.TimePane), this.Chart.Panes.Count - 1);
				panes.Remove(Chart.TimePane);
			}

			int location = 1;
			for (int i = 0; i < panes.Count; i++)
			{
				Pane p = (Pane) panes[i];
				if (p is ChartPane || p is RibbonPane)
				{
					if (!p.Stackable) 
					{
						Move(IndexOf(p), location++);
						// The pane is removed from the working list and i stepped back so the next
						// element is not skipped.
						panes.RemoveAt(i);
						i--;
					}
					
				}
			}

			for (int i = 0; i < panes.Count; i++)
			{
				Pane p = (Pane) panes[i];
				if (p.Stackable) 
				{
					Move(IndexOf(p), location++);
					panes.RemoveAt(i);
					i--;
				}
			}

			_supressEvent = false;
		}

		/// <summary>
		/// Rebuilds the list straight from the order snapshot when it has one entry per pane,
		/// otherwise falls back to RestoreTileOrder.
		/// </summary>
		public void RestoreTileOrderFromOrderList()
		{
			_supressEvent = true;

			if (_orderList == null || _orderList.Count != this.Count)
			{
				// Suppression is lifted before the fallback, which sets and clears it itself.
				_supressEvent = false;
				RestoreTileOrder();
			}
			else
			{
				InnerList.Clear();
				foreach(Pane p in _orderList)
				{
					InnerList.Add(p);
				}
			}

			_supressEvent = false;
		}

		/// <summary>
		/// Rebuilds the list from the snapshot: non-stackable panes first, then stackable ones,
		/// then the tab pane, then the time pane if it was last in the snapshot. The chart's tab
		/// pane must already exist.
		/// </summary>
		public void SetStackOrder()
		{
			_supressEvent = true;

			if (_orderList == null)
				GetInitOrderList();

			InnerList.Clear();
			bool timePaneOnLast = (_orderList[_orderList.Count - 1] == this.Chart.TimePane);

			foreach(Pane p in _orderList)
			{
				if (!p.Stackable && p != this.Chart.TabPane)
				{
					if (p != this.Chart.TimePane || !timePaneOnLast)
						InnerList.Add(p);
				}
			}

			foreach(Pane p in _orderList)
			{
				if (p.Stackable)
					InnerList.Add(p);
			}

			InnerList.Add(this.Chart.TabPane);
			if (timePaneOnLast)
				InnerList.Add(this.Chart.TimePane);

			_supressEvent = false;
		}

		/// <summary>
		/// Copies the current list into the order snapshot, creating it if needed.
		/// </summary>
		private void GetInitOrderList()
		{
			if (_orderList == null)
				_orderList = new ArrayList();

			_orderList.Clear();
			foreach(Pane p in this.List)
			{
				_orderList.Add(p);
			}
		}

		private void ClearOrderList()
		{
			if (_orderList != null) _orderList.Clear();
			_orderList = null;
		}

		/// <summary>
		/// New panes go first when the preference says so, otherwise just after the last entry that
		/// is neither a time axis nor a tab strip; e.g. [Price, Ind, TabStrip, Time] inserts at 2.
		/// </summary>
		private void AddPaneToOrderList(Pane pane)
		{
			if (_orderList != null)
			{
				if (Preferences.NewPanesAtTop)
				{
					_orderList.Insert(0, pane);
				}
				else
				{
					int index = 0;
					for (int i = 0; i < _orderList.Count; i++)
					{
						if (!(_orderList[i] is TimeAxisPane) && !(_orderList[i] is TabStripPane)) 
						{
							index = i + 1;
						}
					}

					_orderList.Insert(index, pane);
				}
			}
		}

		private void DeletePaneFromOrderList(Pane pane)
		{
			if (_orderList != null)
				_orderList.Remove(pane);
		}

		/// <summary>
		/// refPane is looked up again after removing pane, because removing an earlier item shifts
		/// its index.
		/// </summary>
		private void MoveBefore(Pane pane, Pane refPane)
		{
			int from = _orderList.IndexOf(pane);
			int to = _orderList.IndexOf(refPane);

			if (from < 0 || to < 0)
				return;

			_orderList.Remove(pane);
			to = _orderList.IndexOf(refPane);

			_orderList.Insert(to, pane);
		}

		private void MoveAfter(Pane pane, Pane refPane)
		{
			int from = _orderList.IndexOf(pane);
			int to = _orderList.IndexOf(refPane);

			if (from < 0 || to < 0)
				return;

			_orderList.Remove(pane);
			to = _orderList.IndexOf(refPane);

			_orderList.Insert(to + 1, pane);
		}
		#endregion

		#region Tile & Stack Commands
		/// <summary>
		/// True when some stackable pane other than the price, time or tab pane exists.
		/// </summary>
		public bool CanStackPanes()
		{
			foreach(Pane p in List)
			{
				if (
					p != Chart.PricePane && 
					p != Chart.TimePane && 
					p != Chart.TabPane && 
					p.Stackable
					)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Leaves stacked mode: all panes shown, tab pane removed, maximise cleared, tiled anchors
		/// restored, order rebuilt, snapshot and volume index dropped, then rescaled.
		/// </summary>
		public void TilePanes()
		{
			foreach(Pane p in List)
				p.Shownable = true;

			if (_chart.TabPane != null)
				_chart.RemoveTabPane();
			
			MaximisedPane = null;
			RestoreAnchorHeight(IndicatorViewMode.Tiled);
			RestoreTileOrderFromOrderList();

			ClearOrderList();
		
			_volumePanePos = -1;
			ScalePanes();

			_chart.Invalidate();
		}

		public void StackPanes()
		{
			// The snapshot is taken first so that any pane inserted afterwards is placed into it
			// by OnInsertComplete.
			GetInitOrderList();
			Chart.AddTabPane();
			
			SetStackOrder();
			Pane selected = null;
			if (MaximisedPane == null)
			{
				if (_chart.LastStackedPane != null && _chart.LastStackedPane.Stackable)
				{
					selected = _chart.LastStackedPane;
					if (_chart.StackInfo.StackMaximised)
						MaximisedPane = selected;
				}
				else
				{
					selected = FirstStackablePane;
					// Without any stackable pane this returns before selecting a tab or rescaling.
					if (selected == null) return;
				}
			}
			else 
			{
				if (MaximisedPane == Chart.PricePane)
					selected = null;
				else
					selected = MaximisedPane;
			}

			Chart.TabPane.SetSelected(selected);

			foreach(Pane p in List)
			{
				// Only the selected stackable pane stays shown.
				if (p.Stackable)
					p.Shownable = (p == selected);
			}

			RestoreAnchorHeight(IndicatorViewMode.Stacked);
			_volumePanePos = -1;
			ScalePanes();

			_chart.Invalidate();
		}
		#endregion

		#region Misc
		/// <summary>
		/// A splitter can move only when a non-fixed shownable pane exists on both sides.
		/// </summary>
		public bool CanMoveSplitter(int splitter)
		{
			return
				(NextNonFixedPane(splitter, true) != null) &&
				(NextNonFixedPane(splitter, false) != null);
		}

		/// <summary>
		/// Indexes refer to the shownable panes only: splitter n lies between shownable panes n and
		/// n+1, so the upward search starts at n and the downward one at n+1.
		/// </summary>
		public Pane NextNonFixedPane(int splitter, bool seachUp)
		{
			ShownablePaneCollection panes = ShownablePanes;
			if (seachUp)
			{
				for(int index = splitter; index >= 0; index--)
				{
					if (!(panes[index].FixedHeight))
						return panes[index];
				}
				return null;
			}
			else
			{
				for(int index = splitter + 1; index < panes.Count; index++)
				{
					if (!(panes[index].FixedHeight))
						return panes[index];
				}
				return null;
			}
		}

		/// <summary>
		/// Returns 0 also when every pane is fixed height.
		/// </summary>
		public int LastNonFixedPaneIndex()
		{
			for (int index = Count - 1; index >= 0; index--)
			{
				if (!(this[index].FixedHeight))
					return index;
			}
			return 0;
		}

		/// <summary>
		/// Index just after the last pane that is neither a TimeAxisPane nor a TabStripPane, e.g.
		/// [Price, Ind, Time] gives 2; an empty list gives 0.
		/// </summary>
		public int BottomIndexForInsert()
		{
			int bottomIndexForInsert = 0;
			for (int index = 0; index < Count; index++)
			{
				if (!(this[index] is TimeAxisPane) && !(this[index] is TabStripPane)) 
					bottomIndexForInsert = index + 1;
			}

			return bottomIndexForInsert;
		}

		/// <summary>
		/// Returns the index of the first stackable pane, or -1 when there is none.
		/// </summary>
		public int LastTilePaneIndex()
		{
			int lastTileIndex = -1;
			for (int index = 0; index < Count; index++)
			{
				if (this[index].Stackable) 
				{
					lastTileIndex = index;
					break;
				}
			}
			return lastTileIndex;
		}

		public void AddAtPreferred(Pane pane)
		{
			AddAtPreferred(pane, Preferences.NewPanesAtTop);
		}
					
		/// <summary>
		/// In tiled mode a pane goes to the top or the bottom; in stacked mode stackable panes go
		/// to the bottom and others to the top or just after the lowest non-stackable pane that is
		/// not a time axis or tab strip. Other modes insert nothing.
		/// </summary>
		public void AddAtPreferred(Pane pane, bool addAtTop)
		{
			if (Chart.IndicatorDisplayMode == IndicatorViewMode.Tiled)
			{
				if (addAtTop)
				{
					Insert(0, pane);
					return;
				}
				AddPaneToBottom(pane);
				return;
			}
			else if (Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)
			{
				// Add stackable indicators at bottom
				if (pane.Stackable)
				{
					AddPaneToBottom(pane);
					return;
				}
				else if (addAtTop)
				{
					Insert(0, pane);
					return;
				}

				int index = -1;
				// get the 1st non stackable pane position from bottom
				for (int i = Count - 1; i > -1; i--)
				{
					if (!(this[i] is TimeAxisPane)
						&& !(this[i] is TabStripPane)
						&& !(this[i].Stackable ))
					{
						index = (i + 1); // get the next index
						break;
					}
				}
				if (index == -1)
				{
					AddPaneToBottom(pane); // if none found, then all the rest are stackable stuff so the bottom should be fine
				}
				else
				{
					Insert(index, pane);
				}
			}
			
		}

		private void AddPaneToBottom(Pane pane)
		{
			if (pane == null) return;
			Insert(BottomIndexForInsert(), pane);
		}

		/// <summary>
		/// In tiled mode a ChartPane goes at the volume pane's index when that lies below every
		/// other ChartPane, else after the lowest ChartPane; RibbonPanes also go after the lowest
		/// ChartPane, and other types are not inserted.
		/// </summary>
		private void AddPane(Pane pane, bool addAtTop)
		{
			if (Chart.IndicatorDisplayMode == IndicatorViewMode.Tiled)
			{
				// Add before volume pane if it exists.
				if (addAtTop)
				{
					Insert(0, pane);
					return;
				}

				bool volumeExists = (Chart.VolumePane != null) ? true : false;
				int volPanePos = (volumeExists) ? IndexOf(Chart.VolumePane) : -1;
				int lowestChartPaneIndex = -1;
				for (int i = 0; i < Count; i++)
				{
					if (List[i] is ChartPane && List[i] != Chart.VolumePane)
						lowestChartPaneIndex = i;
				}


				if (pane is ChartPane)
				{
					if (volumeExists)
					{
						Insert((volPanePos > lowestChartPaneIndex) ? volPanePos : lowestChartPaneIndex + 1, pane);
					}
					else
					{
						Insert(lowestChartPaneIndex + 1, pane);
					}
				}
				else if (pane is RibbonPane)
				{
					Insert(lowestChartPaneIndex + 1, pane) ;
				}
			}
			else if (Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)
			{
				if (pane.Stackable)
				{
					AddPaneToBottom(pane);
					return;
				}

				// Despite its name, lastStackableIndex records the first stackable pane, so
				// stacked RibbonPanes are inserted just before it.
				int lastStackableIndex = -1;
				int lowestChartPaneIndex = -1;
				int lastTileIndex = -1;
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Stackable && lastStackableIndex == -1)
						lastStackableIndex = i;
					if (this[i] is ChartPane && !(this[i].Stackable)) 
					{
						lowestChartPaneIndex = i;
					}
					if (!(this[i] is TimeAxisPane ) && (!(this[i] is TabStripPane)))
					{
						lastTileIndex = i;
					}
				}

				if (pane is ChartPane)
				{
					Insert(lowestChartPaneIndex + 1, pane);
				}
				else if (pane is RibbonPane)
				{
					Insert(lastStackableIndex, pane);
				}
				else
				{
					Insert(lastTileIndex + 1, pane);
				}
			}
		}

		/// <summary>
		/// Moves a non-stackable pane to just before the first other stackable pane. Example
		/// [P,X,S1,S2]: target 2, less one because P comes first, so Move(0,1) gives [X,P,S1,S2].
		/// </summary>
		public void MoveToLastTilePosition(Pane pane)
		{
			if (pane.Stackable) return;

			int lastTileIndex = -1;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Stackable && this[i] != pane)
				{
					lastTileIndex = i;
					break;
				}
			}
			
			int paneIndex = IndexOf(pane);
			if (lastTileIndex > -1 && paneIndex != lastTileIndex)
			{
				if (paneIndex < lastTileIndex) lastTileIndex--;
				Move(IndexOf(pane), lastTileIndex);
			}
		}

		/// <summary>
		/// Moves a stackable pane to just after the last other stackable pane. Example [S1,S2,T]:
		/// last is 1, less one for S1 before it, plus one, so Move(0,1) gives [S2,S1,T].
		/// </summary>
		public void MoveToLastStackPosition(Pane pane)
		{
			if (!pane.Stackable) return;

			int lastTileIndex = -1;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Stackable && this[i] != pane)
				{
					lastTileIndex = i;
				}
			}
			
			int paneIndex = IndexOf(pane);
			if (lastTileIndex > -1 && paneIndex != lastTileIndex)
			{
				if (paneIndex < lastTileIndex) lastTileIndex--;
				Move(IndexOf(pane), ++lastTileIndex);
			}
		}

		/// <summary>
		/// Moves a non-stackable pane to just after the last other non-stackable ChartPane, with
		/// the same index adjustment.
		/// </summary>
		public void MoveToLastTileChartPanePosition(Pane pane)
		{
			if (pane.Stackable) return;

			int lastTileIndexWithPax = -1;
			for (int i = 0; i < Count; i++)
			{
				if (!this[i].Stackable && this[i] is ChartPane && this[i] != pane)
				{
					lastTileIndexWithPax = i;
				}
			}
			
			int paneIndex = IndexOf(pane);
			if (lastTileIndexWithPax > -1 && paneIndex != lastTileIndexWithPax)
			{
				if (paneIndex < lastTileIndexWithPax) lastTileIndexWithPax--;
				Move(IndexOf(pane), ++lastTileIndexWithPax);
			}
		}

		private void MoveToLast(Pane pane, bool stackable)
		{
			if (stackable)
				MoveToLastStackPosition(pane);
			else
				MoveToLastTilePosition(pane);
		}

		/// <summary>
		/// Places the pane directly after the same-stackability pane with the next lower
		/// TileInfo.Order, or before the one with the next higher order. Example [pane(4), a(2), b,
		/// c(5)]: target 2, less one, so the result is [a, pane, b, c].
		/// </summary>
		public void MoveToRightPosition(Pane pane, bool stackable)
		{
			if (pane.Stackable != stackable) return;

			if (pane.TileInfo == null || pane.TileInfo.Order == -1)
			{
				MoveToLast(pane, stackable);
				return;
			}

			int paneOrder = pane.TileInfo.Order;
			int maxNegOrder = -1;
			int minPosOrder = Int32.MaxValue;
			int maxNegIndex = -1;
			int minPosIndex = -1;

			for (int i = 0; i < Count; i++)
			{
				if (this[i].TileInfo != null && 
					this[i].TileInfo.Order != -1 &&
					this[i].Stackable == stackable &&
					this[i] != this.Chart.TimePane) 
				{
					if (this[i].TileInfo.Order < paneOrder && this[i].TileInfo.Order > maxNegOrder)
					{
						maxNegOrder = this[i].TileInfo.Order;
						maxNegIndex = i;
					}
					if (this[i].TileInfo.Order > paneOrder && this[i].TileInfo.Order < minPosOrder)
					{
						minPosOrder = this[i].TileInfo.Order;
						minPosIndex = i;
					}
				}
			}

			if (maxNegOrder == -1 && minPosOrder == Int32.MaxValue) 
			{
				MoveToLast(pane, false);
				return;
			}

			int target;
			if (maxNegIndex == -1) 
				target = minPosIndex;
			else
				target = maxNegIndex + 1;

			int paneIndex = IndexOf(pane);
			if (paneIndex != target)
			{
				if (paneIndex < target) target--;
				Move(IndexOf(pane), target);
			}
		}

		/// <summary>
		/// Expected index is the position of the first pane with the same stackability plus how
		/// many such panes precede target in the snapshot. Example: first stackable at 3 and two
		/// stackable panes before target in the snapshot give 5.
		/// </summary>
		public void CheckPosition(Pane target)
		{
			if (_orderList == null)
				GetInitOrderList();

			int shift = -1;
			for(int index = 0; index < Count; index++)
			{
				if (((Pane)List[index]).Stackable == target.Stackable)
				{
					shift = index;
					break;
				}
			}

			int supposeToBe = 0;
			foreach(Pane p in _orderList)
			{
				if (p == target)
					break;

				if (p.Stackable == target.Stackable)
					supposeToBe++;
			}

			supposeToBe += shift;
			if(supposeToBe != IndexOf(target))
			{
				int ind = IndexOf(target);
				if (ind < supposeToBe) supposeToBe--;
				Move(ind, supposeToBe);
			}
		}

		/// <summary>
		/// Only reorders when the snapshot holds exactly one entry per pane.
		/// </summary>
		public void RefreshByOrderList()
		{
			if (_orderList == null || _orderList.Count != Count) return;

			SetStackOrder();
		}
		#endregion

	}
	#endregion
}
