#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.Collections;
using BelbeNix.Collections.Commands;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.Utils;

#endregion  /* Using Directives */

#region Namespace BelbeNix.Charts

namespace BelbeNix.Charts
{
	#region Class Chart

	/// <summary>Chart master object.</summary>
	[Serializable]
	public class Chart : IDisposable, ISerializable, IDeserializationCallback
	{
		#region Member variables

		private PaneCollection  _panes;             /* Panes */
		private ChartPane       _pricePane;         /* Price pane (for HUD) */
		private ChartPane       _volumePane;        /* Volume pane */
		private TimeAxisPane    _timePane;          /* Time axis pane */
		private RibbonPane      _sharedRibbon;      /* The one shared based indicator ribbon */
		private TabStripPane    _tabPane;           /* The stacked pane tab control */
		private NotesPane       _notesPane;         /* The shared notes pane */
		private bool            _chartSync = true;  /* Chart Sync */
		private bool            _splitterVisible = true;  /* Splitter */
        private bool            _chartSyncBtnEnableState; /* Chart Sync button enable state */

		private DataSetCollection   _dataSets;          /* DataSets collection */
		private DataSet             _primaryDataSet;    /* Primary (default) DataSet */
		private TimeAxis            _timeAxis;          /* Time axis for chart */
		private DateTime            _trainingDate = DateTime.MaxValue;      /* Date, for training mode */
		[NonSerialized]
		private DateTime            _defTrainingDate = DateTime.MaxValue;   /* The default training date*/
		private BackupStackInfo     _stackInfo = new BackupStackInfo();     /* Info for stacked pane tabs */
		private string              _companyName;       /* Name of shared company on this chart. */
		private Hashtable           _intelliWidgets;    /* Hash table of IntelliWidgets, indexed by type. */
		private IndicatorViewMode _indicatorDisplayMode;/* Determines how indicators are added. */
		[NonSerialized]
		private Dictionary<Widgets.Plot, ChartPane> _intelliPlotList = new Dictionary<Widgets.Plot, ChartPane>();
        public string NoteHighlightTerm = "";

		private bool            _syncSymbol;        /* determines if to sync the symbols on ribbons and indicators in multiple pane chart to the primary symbol */

        public string templateFilePath = "";

        [NonSerialized]
        DateTime prevTrainingDate;

        [NonSerialized]
        bool _trainingModeAutoScroll;

        [NonSerialized]
		private Timer _trainingModeAutoScrollTimer;
		[NonSerialized]
        System.ComponentModel.IContainer components;

		#endregion

		#region Public Methods

		/// <summary>Create default chart.</summary>
		/// <remarks>Creates a new chart with a price pane and a volume pane.</remarks>
		/// <returns>The newly created chart.</returns>
		public static Chart CreateDefault()
			{
			/* Create the Chart object */
			Chart chart = new Chart();

			/* Create the DataSet */
			IntervalDataSet dataSet = new IntervalDataSet();
			// The data set must be in DataSets so that training dates and Dispose reach it.
			chart.DataSets.Add(dataSet);
			chart.PrimaryDataSet = dataSet;

			/* Create the Price Pane */
			ChartPane pricePane = new ChartPane(chart);
			pricePane.Name = "Price";
			pricePane.Height = 300;
			pricePane.Removable = false;
			pricePane.TitleBar.ShowTimeStamp = true;
			chart.Panes.Add(pricePane);
			chart.PricePane = pricePane;

			/* Create the Volume Pane */
			ChartPane volumePane = new ChartPane(chart);
			volumePane.Name = "Volume";
			volumePane.Height = chart.Panes.SuggestHeight();
			volumePane.TitleBar.Visible = false;
			chart.Panes.Add(volumePane);
			chart.VolumePane = volumePane;

			/* Add the time axis pane */
			TimeAxisPane timePane = new TimeAxisPane(chart);
			chart.TimePane = timePane;
			chart.Panes.Add(timePane);

			/* Set the resize anchor */
			chart.Panes.SetResizeAnchor();

			/* Add the Price Plot */
			PricePlot pricePlot = new PricePlot(dataSet);
			pricePlot.Pen = new PenInfo(Color.Black);
			pricePlot.Removable = false;
			pricePlot.ValueAxis = chart.PricePane.RightAxisPainter.ValueAxis;
			pricePlot.ValueAxis.ValueName = "Price";
			pricePlot.ValueAxis.DecimalPlaces = 3;
			chart.PricePane.Widgets.Add(pricePlot);

			/* Add the Volume Plot */
			Plot volumePlot = new StyledPlot(dataSet, IntervalCol.Volume, PlotStyle.GroundedBars);
			volumePlot.Color = Color.Blue;
			volumePlot.ValueAxis = chart.VolumePane.RightAxisPainter.ValueAxis;
			volumePlot.ValueAxis.ValueName = "Volume";
			volumePlot.ValueAxis.DecimalPlaces = 0;
			chart.VolumePane.Widgets.Add(volumePlot);

			/* Fix the axis minima */
			pricePane.RightAxisPainter.ValueAxis.MinBoundary = 0.0;
			volumePane.RightAxisPainter.ValueAxis.MinSetting = 0.0;
			volumePane.RightAxisPainter.ValueAxis.MinBoundary = 0.0;

			/* Setup the time axis */
			chart.TimeAxis.AutoScroll = false;
			chart.TimeAxis.ShowWeekends = false;
			chart.TimeAxis.ShowAfterHours = false;
			// The price plot provides the non-linear time spacing, so bars skip gaps where there
			// is no data.
			chart.TimeAxis.NonLinearProvider = pricePlot;

			return chart;
			}

		private bool _percentShowSector = true;
		private DateTime _percentStartDate = DateTime.MinValue;

        public void SaveChart(string fileName, SaveChartType saveChartType)
			{
            bool saveAsTemplate = ( saveChartType == SaveChartType.AsTemplate );

			/* We'll need to refresh contetnt of our indicator panel so we pull it out and save the info
             * about which panels should be placed where to that it is easy to reinstanciate it if we so 
             * desire */
			List<ChartPane> _IndPanelPanes = new List<ChartPane>();

			// Indicator reports are closed before serializing so that they are not written into
			// the file.
			foreach( ChartPane cPane in this.ChartPanes ) {
				if( cPane._indicatorReport != null ) {
					_IndPanelPanes.Add( cPane );
					// Closes the report without fully disposing it, so processIndicatorReport can
					// rebuild it after the save. The rebuild runs only on success; on failure the
					// reports stay closed.
					cPane.reallyCloseIndicatorReport = false;
					cPane._indicatorReport.Close();
					}
				}

            try {
                /* Open/Create the file */
                if( File.Exists( fileName ) ) {
                    // Clears attributes such as read-only so that File.Open with FileMode.Create
                    // can overwrite the file.
                    File.SetAttributes( fileName, FileAttributes.Normal );
					}

                /* Serialize the chart into memory (this can take a while) */
                MemoryStream buffer = new MemoryStream();
                IFormatter formatter = new BinaryFormatter();
                if( saveAsTemplate )
                    formatter.Context = new StreamingContext( StreamingContextStates.All, SerializeMode.Template );
                // IsTemplate is set before Serialize so that it is stored in the file, and it is
                // reset after a successful write. If the save throws, it is not reset here.
                IsTemplate = saveAsTemplate;
                formatter.Serialize( buffer, this );

                /* Write the memory block to disk in 1 go */
                using( Stream file = File.Open( fileName, FileMode.Create, FileAccess.Write ) ) {
                    // Only the first Length bytes are written, because GetBuffer can return an
                    // array larger than the stream's content.
                    file.Write( buffer.GetBuffer(), 0, (int)buffer.Length );
                    }

                /* Done */
                IsTemplate = false;
                IsDirty = false;

                /* save the notes */
                SaveNotes();

                /* Get the report panel back in place if we had it visible */
                foreach( ChartPane cPane in _IndPanelPanes ) {
                    /* Restore the indicator report to its panel */
                    cPane.processIndicatorReport();
					}
                }
            catch( Exception ex )
                {
                ex.ToString();
                /* Problem */
                MessageBox.Show("A problem was encountered while trying to save your " + ( saveAsTemplate ? "template" : "chart" ) + ":\r\n" + ex.Message,
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
			}

        public void SaveNotes()
        {
            if (this.NotesPane != null)
            {
                this.NotesPane.ForceToSave();
            }
        }

		#endregion

		#region Private methods

		/// <summary>Default constructor.</summary>
		public Chart()
			{
			/* Create the command list */
			_commandList = new CommandList();

			/* Create the panes collection */
			_panes = new PaneCollection(this);

			/* Create the DataSetCollection */
			_dataSets = new DataSetCollection();

			/* Create the time axis */
			_timeAxis = new TimeAxis(this);

			/* Create the axis margins */
			_leftMargin = new ValueAxisMargin(this, AxisSide.Left, false);
			_rightMargin = new ValueAxisMargin(this, AxisSide.Right, true);

			/* Disable printing */
			_printing = false;

			/* Create intelliWidget Hashtable*/
			_intelliWidgets = new Hashtable();

            /* auto scroll timer */
			components = new System.ComponentModel.Container();
            _trainingModeAutoScrollTimer = new System.Windows.Forms.Timer(this.components);
            // Auto-scroll starts at one bar every 2000 ms.
            _trainingModeAutoScrollTimer.Interval = 2000;
            _trainingModeAutoScrollTimer.Tick += new System.EventHandler(this.trainingModeAutoScrollTimer_Tick);
			}

		/// <summary>Release the data sets of the chart.</summary>
		public void Dispose()
			{
			foreach (DataSet dataSet in DataSets)
				{
				dataSet.Dispose();
				}
			}

		/// <summary>Deserialisation constructor.</summary>
		/// <param name="info">Serialisation information.</param>
		/// <param name="context">Streaming context.</param>
		protected Chart(SerializationInfo info, StreamingContext context)
			{
			/* Deserialise the member variables */
			Serialization.DeSerialize(this, info, context, typeof(Chart));
            // Timer fields are NonSerialized, so a deserialized chart has no timer until it is
            // rebuilt here. It uses the same 2000 ms interval as the default constructor.
            if ( _trainingModeAutoScrollTimer == null ) {
				if ( components == null ) {
					components = new System.ComponentModel.Container();
					}
                _trainingModeAutoScrollTimer = new System.Windows.Forms.Timer( components );
                _trainingModeAutoScrollTimer.Interval = 2000;
                _trainingModeAutoScrollTimer.Tick += new System.EventHandler( trainingModeAutoScrollTimer_Tick );
				}

            /* If we don't have a HashTable, create an empty one */
			if (_intelliWidgets == null)
				{
				_intelliWidgets = new Hashtable();
				}
			}

		/// <summary>Return object data.</summary>
		/// <param name="info">Serialisation information.</param>
		/// <param name="context">Streaming context.</param>
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
			/* Serialise the member variables */
			string[] dirtyFields =
					{
					"_companyName",
					"_size"
					};
			// Only the DirtyTest context skips fields; a null list means every field is
			// serialized, which applies to template and normal saves.
			string[] fieldsToSkip =
				(context.Context == SerializeMode.DirtyTest)
					? dirtyFields : null;
			Serialization.Serialize(this, info, context, typeof(Chart), fieldsToSkip);
			}

        public bool IsTemplate
        {
            get { return this._isTemplate; }
            set { this._isTemplate = value; }
        }

        bool _isTemplate;

	    public FormWindowState WindowState 
        {
	        get { return _windowState; }
	        set { _windowState = value; }
	        }

        FormWindowState _windowState;

	    public Size WindowSize 
        {
	        get { return _windowSize; }
	        set { _windowSize = value; }
	        }

        Size _windowSize;
		/// <summary>Handle deserialised notification.</summary>
		/// <param name="sender">Sender.</param>
		public void OnDeserialization(object sender)
			{
			/* Create the command list */
			_commandList = new CommandList();

			/* Update the chart anchors */
			Panes.SetResizeAnchor();

			/* Reset member variables */
			_printing = false;
			// A freshly loaded chart matches its file, so it starts out not dirty.
			IsDirty = false;
			}

		#endregion /* Public Methods */

		#region Properties

		/// <summary>Command list for ICommand commands.</summary>
		public CommandList CommandList
			{
			get	{return _commandList;}
			}

		/// <summary>Run the specified command.</summary>
		/// <param name="command">Command to run.</param>
		public void Run(ICommand command)
			{
			_commandList.Run(command);
			}

		/// <summary>Control that hosts the chart.</summary>
		public ChartControl ChartControl
			{
			get {return _chartControl;}
			set
				{
				// Assigning the same control again must not remove and re-add the pane form
				// controls.
				if (ReferenceEquals(_chartControl, value)) return;

				/* Update when control changes too */
				if (_chartControl != null)
					{
					/* Remove old resources */
					foreach (Pane pane in Panes)
						{
						pane.RemoveFormControls();
						}
					}

				_chartControl = value;

				if (_chartControl != null)
					{
					// Restores the saved window size only when one was stored and the control
					// already has a parent form. The resize anchor is set before the parent is
					// resized.
					if (WindowSize != Size.Empty)
						{
						if (_chartControl.Parent != null)
							{
							Panes.SetResizeAnchor();
							_chartControl.Parent.Size = WindowSize;
							}
						}

					/* Add new resources */
					foreach (Pane pane in Panes)
						{
						pane.AddFormControls();
						}
					}
				}
			}

		/// <summary>The chart panes.</summary>
		public PaneCollection Panes
			{
			get	{return _panes;}
			}

		/// <summary>Chart panes.</summary>
		public ChartPaneCollection ChartPanes
			{
			get	{return _panes.ChartPanes;}
			}

		/// <summary>The left axis margin.</summary>
		public ValueAxisMargin LeftMargin
			{
			get {return _leftMargin;}
			}
		private ValueAxisMargin _leftMargin;

		/// <summary>The right axis margin.</summary>
		public ValueAxisMargin RightMargin
			{
			get {return _rightMargin;}
			}
		private ValueAxisMargin _rightMargin;


		/// <summary>The Price pane</summary>
		public ChartPane PricePane
			{
			get {return _pricePane;}
			set {_pricePane = value;}
			}

		/// <summary>The primary price plot</summary>
		public PricePlot PrimaryPricePlot
			{
			get
				{
				// Searches in order of preference: a non-removable PricePlot in the price pane,
				// then any PricePlot in the price pane, then any PricePlot in any chart pane.
				// Whatever plot is found is marked non-removable.
				if (_pricePane == null)
					return null;

                /* Find a non-removable price plot */
                foreach (Widget widget in _pricePane.Widgets)
					{
					if (widget is PricePlot && !widget.Removable)
						{
						return widget as PricePlot;
						}
					}

					/* Find any plot */
				foreach (Widget widget in _pricePane.Widgets)
					{
					if (widget is PricePlot)
						{
						widget.Removable = false;
						return widget as PricePlot;
						}
					}

					/* see if we can find a price plot in another pane */
					foreach(ChartPane cp in this.ChartPanes)
                    {
						foreach(Widget w in cp.Widgets)
                        {
							if(w is PricePlot)
							{
								// A price plot found in another pane makes that pane the price
								// pane, so this getter can reassign PricePane.
								_pricePane = cp;
								w.Removable = false;
								return w as PricePlot;

							}
                        }
						}
				/* We couldn't find one */
				return null;
				}
			}

        public StyledPlot VolumePlot
        {
            get
            {
                if (_volumePane == null)
                    return null;
                    /* Find any plot */
                foreach (Widget widget in _volumePane.Widgets)
                {
                    if (widget is StyledPlot)
                    {
                        return widget as StyledPlot;
                    }
                }
                /* we couldn't find one */
                return null;
            }
        }

		/// <summary>The Volume pane</summary>
		public ChartPane VolumePane
			{
			get {return _volumePane;}
			set {_volumePane = value;}
			}

		/// <summary>The Time pane</summary>
		public TimeAxisPane TimePane
			{
			get {return _timePane;}
			set {_timePane = value;}
			}

		/// <summary>The tab strip pane.</summary>
		public TabStripPane TabPane
			{
			get	{return _tabPane;}
			set	{_tabPane = value;}
			}

		/// <summary>The notes pane.</summary>
		public NotesPane NotesPane
			{
			get	{return _notesPane;}
			set	{_notesPane = value;}
			}

		/// <summary>DataSets for interval data.</summary>
		public DataSetCollection DataSets
			{
			get {return _dataSets;}
			}

		/// <summary>The primary DataSet.</summary>
		public DataSet PrimaryDataSet
			{
			get {return _primaryDataSet;}
			set {_primaryDataSet = value;}
			}

		/// <summary>The time axis for the chart.</summary>
		public TimeAxis TimeAxis
			{
			get	{return _timeAxis;}
			}

		/// <summary>Get the Hashtable of IntelliWidgets attached to this Chart.</summary>
		public IDictionary IntelliWidgets
			{
			get	{ return _intelliWidgets; }
			}

		/// <summary>Get or sets a value whether to display new indicators as new panels or stack them in a pane.</summary>
		public IndicatorViewMode IndicatorDisplayMode
			{
			get { return _indicatorDisplayMode; }
			set { _indicatorDisplayMode = value; }
			}

		/// <summary>Whether the security symbol should sync with the primary plot.</summary>
		public bool ChartSync
			{
			get { return _chartSync; }
			set
				{
				_chartSync = value;
				// Throws if there is no primary price plot, because PrimaryPricePlot returns null
				// then.
				PrimaryPricePlot.Pane.cmdChartSync_Changed();
				}
			}

		/// <summary>chart sync button enable state</summary>
		public bool ChartSyncBtnEnableState
        {
			set
            {
                _chartSyncBtnEnableState = value;
            }
			get { return _chartSyncBtnEnableState; }
        }


		/// <summary>Gets the primary plot, selected or not</summary>
		/// <returns>if the primary plot is selected or not.</returns>
		public bool PrimaryPricePlotSelected
			{
			get
				{
				if (ChartControl != null && ChartControl.SelectedWidgets != null)
					return ChartControl.SelectedWidgets.Contains(PrimaryPricePlot);
				return false;
				}
			}


	    public bool isPercentMode
	        {
	        get { return _isPercentMode; }
	        set
	            {
	            _isPercentMode = value;
	            if (isPercentMode)
	                {
	                // In percent mode, values can go below zero, so the lower axis boundary is
	                // released.
	                PricePane.RightAxisPainter.ValueAxis.MinBoundary = Double.MinValue;
	                }
	            else
	                {
	                PricePane.RightAxisPainter.ValueAxis.MinBoundary = 0.0;
	                removePercentStartDateVertLine();
	                }
	            }
	        }

	    bool _isPercentMode = false;

	    public bool PercentShowSector
	        {
			get { return _percentShowSector; }
			set	{_percentShowSector = value; }
		    }

	    public DateTime PercentStartDate
		    {
			get { return _percentStartDate; }
			set
				{
				_percentStartDate = value;
				// A start line the user has selected is left as it is; otherwise the old line is
				// replaced. Any date at or below MinValue just removes the line.
				if (!percentStartDateIsSelected() && _isPercentMode)
				    {
				    removePercentStartDateVertLine();

				    if (_percentStartDate > DateTime.MinValue)
					    {
					    VertLineWidget pctStartDateVertLine = new VertLineWidget();
					    // Snaps the start date to the nearest plotted bar before the line is
					    // drawn, so PercentStartDate can differ from the value assigned.
					    _percentStartDate = TimeAxis.getNearestPlotDate(_percentStartDate, 1);
					    pctStartDateVertLine.Time = _percentStartDate;

					    pctStartDateVertLine.Color = Color.Red;
					    pctStartDateVertLine.MultiPane = true;
					    pctStartDateVertLine.Pane = PricePane;
					    pctStartDateVertLine.ValueAxis = PrimaryPricePlot.ValueAxis;
					    pctStartDateVertLine.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					    pctStartDateVertLine.Label = "Start Date";
					    // Inserting at index 0 draws the line beneath the other widgets of the
					    // price pane.
					    PricePane.Widgets.Insert(0, pctStartDateVertLine);
					    }
				    }
				}
		    }

        public bool percentStartDateIsSelected()
        {
            // Throws when no ChartControl is attached.
            foreach (Widget widget in ChartControl.SelectedWidgets)
            {
                if (widget is VertLineWidget)
                {
                    VertLineWidget vert = (VertLineWidget)widget;
                    if (vert.Label != null && vert.Label.Equals("Start Date"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

	    void removePercentStartDateVertLine ()
	        {
	        VertLineWidget existingVert = null;
	        // If several "Start Date" lines exist, only the last one found is removed.
	        foreach (Widget widget in PricePane.Widgets)
	            {
	            if (widget is VertLineWidget)
	                {
	                VertLineWidget vert = (VertLineWidget)widget;
	                if (vert.Label != null && vert.Label.Equals("Start Date"))
	                    {
	                    existingVert = vert;
	                    }
	                }
	            }
	        if (existingVert != null)
	            {
	            PricePane.Widgets.Remove(existingVert);
	            existingVert.Dispose();
	            }
	        }

	    public int PricePlotSelectedCount
	        {
	        get
	            {
	            int count = 0;
	            foreach (Widget widget in ChartControl.SelectedWidgets)
	                {
	                if (widget is PricePlot)
	                    {
	                    count++;
	                    }
	                }
	            return count;
	            }
	        }

		/// <summary>Gets the symbol for a chart</summary>
		public string Symbol
			{
			get
				{
				if (Security != null)
					{
					return Security.Symbol;
					}
				return null;
				}
			}

		/// <summary>Gets the security for a chart</summary>
		public BelbeNix.BullCharts.Common.Security Security
			{
			get
				{
				if (PrimaryDataSet != null)
					{
					return PrimaryDataSet.Security;
					}
				return null;
				}
			}

		/// <summary>The period of the data.</summary>
		public Period Period
			{
			get {return TimeAxis.Period;}
			set
				{
				/* Do nothing if no change */
                bool allReallySelectionsHaveSamePeriod = true;
				// Compares against the period of the primary data set rather than TimeAxis.Period.
				bool change = (ChartsUtils.GetPeriod(_primaryDataSet) != value);

                ArrayList selectedPriceWidgets = new System.Collections.ArrayList();
				if (ChartControl != null)
				{
				    if (isPercentMode)
				        {
                        /* We are currently viewing percent mode and need to force the change here */
                        this.ChartControl.SelectedWidgets.Add(PrimaryPricePlot);
                        }
                    foreach (Widget widget in ChartControl.SelectedWidgets)
                    {
                        if (widget is PricePlot)
                        {
                            allReallySelectionsHaveSamePeriod = allReallySelectionsHaveSamePeriod && ((PricePlot)widget).Period == value;
                            selectedPriceWidgets.Add(widget);
                        }
                    }
				}
				// With price plots selected, the call returns only when every selected plot
				// already has the new period. Without a selection, it returns only when the
				// primary period is unchanged.
				if (selectedPriceWidgets.Count > 0)
				{
                    if (allReallySelectionsHaveSamePeriod) 
                    {
                        return;
                    }
                }
				else
				{
					if (!change) return;
				}



				Period oldPeriod = Period;

				// Axis-wide changes run only when the primary plot is affected, meaning it is
				// selected or nothing is selected, and the primary period really changes.
				if ((PrimaryPricePlotSelected || selectedPriceWidgets.Count == 0) && change)
                {
                    if(Preferences.DifferentToolsPerPeriod && this.ChartControl != null && this.ChartControl.SaveChartEventHandler != null)
                    {
                        // With different tools per period, the chart is saved under the old period
                        // before studies are cleared.
                        this.ChartControl.SaveChartEventHandler(this.ChartControl, EventArgs.Empty);
                    }
                    if(Preferences.ClearStudiesOnPeriodChange || (Preferences.IntelliCharts && Preferences.DifferentToolsPerPeriod))
                    {
					    ClearStudies();
					    IntelliWidgets.Clear();
                    }
					TimeAxis.Period = value;
                    if(Preferences.ShowTicks > 0)
                    {
                        TimeAxis.ShowBoundaryFromNow(Preferences.ShowTicks);
                    }
				    // The end of the data follows the new axis end time, so a boundary set from
				    // ShowTicks is respected.
				    TimeAxis.EndData = TimeAxis.EndTime;

                    if (Preferences.DifferentToolsPerPeriod && this.ChartControl != null && this.ChartControl.ApplyIntelliChartsInfoEventHandler != null)
                    {
                        this.ChartControl.ApplyIntelliChartsInfoEventHandler(this.ChartControl, EventArgs.Empty);
                    }
                }
				TimeAxis.AddPeriod(value);

				/* Only do this if we changed to a real period */
				bool isRealPeriod = (value > 0);

                // With nothing selected, only the primary plot gets the new period and reload.
                if (selectedPriceWidgets.Count == 0)
                    selectedPriceWidgets.Add(PrimaryPricePlot);
					if (isRealPeriod)
					{
                        foreach (PricePlot widget in selectedPriceWidgets)
                        {
                            if (widget.DataSet is IntervalDataSet)
						    {
								IntervalDataSet intvlSet = (IntervalDataSet)widget.DataSet;
							    /* Tell the new chart data set how to vary data */
								intvlSet.Period = value;
							    /* Reload the data */
								intvlSet.Refresh();
						    }
					    }
					}
				

				/* Handle first chopped date */
				if (TrainingDate != DateTime.MaxValue)
					{
					// TrainingDate is changed here as a per-period switch, so the table that
					// remembers each period's training date must not be cleared by its setter.
					_suppressTrainingClear = true;

					if (_trainingDict == null)
					    {
					    _trainingDict = new Hashtable();
					    }
	                // The training date for the old period is remembered; a period seen before
	                // gets its stored date back. Otherwise the current date is snapped to a bar of
	                // the new period.
	                _trainingDict[oldPeriod] = TrainingDate;
	                if (_trainingDict.Contains(value))
	                    {
					    TrainingDate = (DateTime)_trainingDict[value];
					    }
	                else
	                    {
						TrainingDate = TimeAxis.AddTicks(TrainingDate, 0, TimeDelta.Bars);
					    }
					_suppressTrainingClear = false;
					}

				/* Signal plots have changed */
				SettingsChanged();

				WidgetPropChanged(this, new ChartObjectChangedEventArgs(ChartObjectChangedAction.PeriodChange));
				}
		}


		public bool TrainingMode
            {
			get { return TrainingDate != DateTime.MaxValue; }
            }

		public bool TrainingModeAutoScroll
            {
			get { return _trainingModeAutoScroll;  }
			set
				{
				_trainingModeAutoScroll = value;

                // Does nothing if the timer is already in the requested state. Otherwise one tick
                // runs at once, so starting moves a bar straight away and stopping records the
                // last date.
                if( _trainingModeAutoScroll == _trainingModeAutoScrollTimer.Enabled )
						return;

                trainingModeAutoScrollTimer_Tick( _trainingModeAutoScrollTimer, null );
                _trainingModeAutoScrollTimer.Enabled = value;
                }
            }

		/// <summary>The training date.</summary>
		public DateTime TrainingDate
			{
			get { return _trainingDate; }
			set
				{
				/* Do nothing if no change */
				if (value == _trainingDate) return;
				/*Remember that last date picked for later reference*/
				if (value != DateTime.MaxValue) _defTrainingDate = value;

				/* Store current date */
				_trainingDate = value;

				/* Handle first chopped date */
				DateTime firstChoppedDate = FirstChoppedDate;
				// Every data set gets the same first hidden date. MaxValue hides nothing.
				foreach (DataSet dataSet in DataSets)
					{
					dataSet.FirstChoppedDate = firstChoppedDate;
					}

				/* Redraw - need full redraw because we canot tell what has changed */
				Invalidate();

				/* Signal plots have changed */
				SettingsChanged();

				/* If we are not doing a temporary change, reset hash table of ticker dates */
				if (!_suppressTrainingClear && _trainingDict != null)
					{
					_trainingDict.Clear();
					}

				if (ChartControl != null)
					{
					ChartControl.Refresh(); // arbitrary, since still timing problems.
					}

				}
			}

		/// <summary>The first chopped off date due to the training date.</summary>
		public DateTime FirstChoppedDate
			{
			get
				{
				if (TrainingDate == DateTime.MaxValue)
				    {
				    // Outside training mode, MaxValue is returned, so nothing is hidden.
				    return TrainingDate;
				    }
				// The first hidden bar is the one after the training date.
				return TimeAxis.AddTicks(TrainingDate, 1, TimeDelta.Bars);
				}
			}

		/// <summary>The widget that allows for selecting the current bar</summary>
		public TrainingBarWidget TrainingWidget
			{
			get
				{
				// Created on first use and not serialized. Throws if the primary price plot is
				// missing.
				if (_trainingWidget == null)
					{
					_trainingWidget = new TrainingBarWidget();
					_trainingWidget.Pane = PricePane;
					/* remember to set date when setting training date */
					_trainingWidget.ValueAxis = PrimaryPricePlot.ValueAxis;
					}
				return _trainingWidget;
				}
			}

		/// <summary>Gets the last default/current training date.</summary>
		/// <returns>Current or last training date.</returns>
		public DateTime DefaultOrLastTrainingDate()
		{
			if(_defTrainingDate != DateTime.MaxValue)
			{
				return _defTrainingDate;
			}

			return DefaultTrainingDate();
		}

		/// <summary>Gets the default training date for the current chart.</summary>
		/// <returns>Default training date.</returns>
		public DateTime DefaultTrainingDate()
			{
			TimeSpan span = TimeAxis.EndTime - TimeAxis.StartTime;
			// Halving the ticks gives the middle of the visible time range, which is then snapped
			// to a bar. Example: from 00:00 to 10:00 the middle is 05:00.
			span = new TimeSpan(span.Ticks / 2);
			DateTime defDate = TimeAxis.StartTime + span;
			return TimeAxis.AddTicks(defDate, 0, TimeDelta.Bars);
			}

		/// <summary>The overall size of the drawing surface.</summary>
		public Size Size
			{
			get {return _size;}
			set {_size = value;}
			}
		private Size _size = Size.Empty;

		/// <summary>The width of the drawing surface.</summary>
		public int Width
			{
			get	{return _size.Width;}
			set	{_size.Width = value;}
			}

		/// <summary>The height of the drawing surface.</summary>
		public int Height
			{
			get	{return _size.Height;}
			set	{_size.Height = value;}
			}

		/// <summary>Determines whether the splitter bar is visible.</summary>
		public bool SplitterVisible
			{
			get	{return _splitterVisible;}
			set
				{
				_splitterVisible = value;
				Invalidate();
				}
			}

		/// <summary>The title of the chart.</summary>
		public string Title
			{
			// The company name is added only when it is set and differs from the symbol.
			get  { return (_companyName != null) && (_companyName != Symbol) ? Name + " - " + _companyName : Name; }
			}

		/// <summary>The name of the chart.</summary>
		public string Name
			{
			get	{return Symbol + " - " + PeriodInfo.ToString(Period, "s");}
			}

		/// <summary>Gets the company associated with this chart. This is typically the security name.</summary>
		public string CompanyName
			{
			get	{return _companyName;}
			set	{_companyName = value;}
			}

		public void BuildIntellichartsStamp( string intellichartsFile )
			{
            byte[] buffer;
		    // The hash is taken before the file timestamp is read; the buffer that comes out is
		    // not used here.
		    _saveHash = GetSaveHash(out buffer);
                try {
                    // Make sure the file exists
                    if( File.Exists( intellichartsFile ) ) {
                        _intelliChartFileStamp = BelbeNix.Controls.FileUtils.GetFileTimeStamp( intellichartsFile );
                        }
                    }
                catch { // not a biggie
                    _intelliChartFileStamp = "";
                    }
			}

        [NonSerialized]
        int _saveHash = 0;

        [NonSerialized]
        string _intelliChartFileStamp;

		/// <summary>Determines whether chart has been modified since last save.</summary>
		public bool IsDirty
			{
			get {return _isDirty;}
			set
				{
				/* Make sure we are realy changed before setting dirty flag */
				if (value != _isDirty)
					{
					_isDirty = value;
					}
				}
			}

        [NonSerialized]
        private bool _isDirty = false;

        /// <summary>Determines whether chart is currently being printed.</summary>
        public bool Printing
        {
            get { return _printing; }
            set
            {
                _printing = value;
                /* Scale fonts etc. */
                foreach (Pane pane in Panes)
                {
                    pane.AdjustHeightForPrint(value);
                }
                Panes.SetYPositions();
            }
        }

        /// <summary>Info about stacking panes as tabs.</summary>
        public BackupStackInfo StackInfo
            {
            get { return _stackInfo; }
            set { _stackInfo = value; }
            }


        /// <summary>Data sets in the order they are placed on the default display. Does not return Indicator Datasets (yet)</summary>
        public DataSetCollection DisplayOrderDataSets
            {
            get
                {
                /* Get the list of all the DataFrames */
                DataSetCollection dataSets = new DataSetCollection();
                foreach (Pane pane in Panes)
                    {
                    if (pane is ChartPane)
                        {
                        ChartPane cpane = (ChartPane)pane;
                        foreach (Widget widget in cpane.Widgets)
							{
                            if (widget is PricePlot
									&& !dataSets.Contains( ((Plot)widget).DataSet ) )
								{
                                dataSets.Add(((Plot)widget).DataSet);
                                }
                            }
                        }
                    }
                return dataSets;
                }
            }


		/// <summary>Saved height for stacked panes.</summary>
		public int StackedPaneHeight
		{
			get
			{
				// -1 means no height has been saved yet, so a suggested height is computed and
				// stored.
				if (_stackInfo.StackedPaneHeight == -1)
				{
					/* NOTE: This can lead to pane height being more than the drawing surface
						 * but it should get resized correctly elsewhere.
						 */
						_stackInfo.StackedPaneHeight = Panes.SuggestHeight();
				}
				return _stackInfo.StackedPaneHeight;
			}
			set
			{
				_stackInfo.StackedPaneHeight = value;
				if (IndicatorDisplayMode == IndicatorViewMode.Stacked)
					{
					foreach (Pane pane in Panes)
						{
								/* Remove PricePane and make sure Pane height is shrinkable */
								if (!pane.FixedHeight
					                && pane.Stackable
					                && !ReferenceEquals(pane, PricePane)
					                && !pane.Shownable)
									{
									pane.Height = value;
									}
							}
						}
				}
		}

	    /// <summary>Backup last indicator stack info before some action.</summary>
		public void BackupStackInfo()
			{
			if (_tabPane == null)
				{
				// With no tab pane, there is no last stacked pane; the saved height and the
				// maximised state are kept.
				_stackInfo.LastStackedPane = null;
				return;
				}

			_stackInfo.LastStackedPane = _tabPane.ActivePane;
			_stackInfo.StackedPaneHeight = _tabPane.ActivePane.Height;
			// Counts as maximised only when the maximised pane is not the price pane.
			_stackInfo.StackMaximised = (Panes.MaximisedPane != null)
				&& (!ReferenceEquals(Panes.MaximisedPane, PricePane));
			}

		/// <summary>Last pane that was stacked.</summary>
		public Pane LastStackedPane
			{
			get { return _stackInfo != null ? _stackInfo.LastStackedPane : null; }
			set { _stackInfo.LastStackedPane = value; }
			}

		/// <summary>Whether to sync the security on ribbons and indicators to the primary chart security.</summary>
		public bool SyncSymbol
			{
			get	{return _syncSymbol;}
			set	{_syncSymbol = value;}
			}

		/// <summary>The chart's current operation status.</summary>
		public ChartStatus Status
			{
			get	{return _status;}
			set	{_status = value;}
			}

		/// <summary>Access the dictionary that contains indicators added via the IntelliCharts file.</summary>
		public Dictionary<Widgets.Plot, ChartPane> IntelliPlotList
		    {
			get { return _intelliPlotList; }		
		    }



		/// <summary>Sets the security for the chart.</summary>
		/// <param name="security">Security to set.</param>
		public void SetChartSecurity(Security security)
			{
		    SetChartSecurity(security, true);
		    }

		/// <summary>Sets the security for the chart.</summary>
		/// <param name="security">Security to set.</param>
		/// <param name="clearIntelliChartItems">If true, remove item from the intellicharts item list.</param>
		public void SetChartSecurity(Security security, bool clearIntelliChartItems)
			{
			/* Sanity */
			if (security == null) throw new ArgumentNullException();
			if (PrimaryDataSet == null) throw new InvalidOperationException("Primary DataSet is null");


			/* Set status so events are guarded */
            _status = ChartStatus.ChangingSecurity;

		    if (clearIntelliChartItems)
		        {
				/* Remove our studies on switching symbols */
				ClearStudies();

				/* Remove our IntelliWidgets on switching symbols */
				IntelliWidgets.Clear();
		        }

            if (_chartControl != null)
			{
                _chartControl.SelectedWidgets.Clear();
            }
            if (PricePane != null)
            {
                PricePane.clearHUD();
            }
            // The default view is reset only when moving from one known symbol to a different one.
            if (PrimaryDataSet.Security != null
                && PrimaryDataSet.Security.Symbol != security.Symbol)
            {
                TimeAxis.ShowPseudoDefaultView();
            }
			/* Set the new security */
			PrimaryDataSet.Security = security;

			/* Reload data */
			PrimaryDataSet.Refresh();

            /* Load NOTES */
            LoadNotes();

            /* Sync any ribbon securities if necessary */
            SyncPaneSecurity();

			/* Reset the operation status */
			_status = ChartStatus.Normal;
			}

        /// <summary>Invalidate (repaint) the display.</summary>
		public void Invalidate()
			{
			/* Get control to do the work */
			if (_chartControl != null) _chartControl.InvalidateAll();
			}

		/// <summary>Show/Hide any open dialogs.</summary>
		/// <param name="showDialog">True to show dialog, false to hide.</param>
		public void ManageDialogs(bool showDialog)
			{
			if (_chartControl != null) _chartControl.ManageDialogs(showDialog);
			}

		/// <summary>Show chart properties dialog.</summary>
		/// <param name="owner">Dialog owner.</param>
		/// <returns>Returns right dialog status.</returns>
		public DialogResult ShowProperties(IWin32Window owner)
			{
			using (ChartProperties properties = new ChartProperties())
				{
				properties.Chart = this;
				return properties.ShowDialog(owner);
				}
			}

		/// <summary>Determine if any widgets are not visible.</summary>
		/// <returns>Whether there are hidden items.</returns>
		public bool HasHiddenItems()
			{
			// Exceptions while scanning are swallowed, and false is reported as if nothing were
			// hidden.
			try
				{
				foreach (ChartPane pane in ChartPanes)
					{
					foreach (Widget widget in pane.Widgets)
						{
						if (!widget.Visible) return true;

						/* Intellicharts style indicators stored in IndicatorPlots */
						if (widget is IndicatorPlot)
							{
							IndicatorPlot indicator = (IndicatorPlot) widget;
							// An IndicatorPlot is checked through Plots here, but ShowHiddenItems
							// goes through Widgets.
							foreach (Plot plot in indicator.Plots)
								{
								if (!plot.Visible) return true;
								}
							}
					}
				}
			}
			catch
			{
			    //  ignore the problems.  Could be access to the collections at the same time as another 
				// thread is changing them.
			}
			return false;
			}

		/// <summary>Make all hidden widgets visible.</summary>
		public void ShowHiddenItems()
			{
			bool changed = false;

			/* Fix all chart panes */
			foreach (ChartPane chartPane in ChartPanes)
				{
				/* Fix all widgets */
				foreach (Widget widget in chartPane.Widgets)
					{
					/* Plot visible? */
					if (!widget.Visible)
						{
						widget.Visible = true;
						chartPane.InvalidateAll();
						changed = true;
						}

					/* Intellicharts style indicators stored in IndicatorPlots */
					if (widget is IndicatorPlot)
						{
						IndicatorPlot indicator = (IndicatorPlot) widget;
						foreach (Widget innerWidget in indicator.Widgets)
							{
							if (!innerWidget.Visible)
								{
								innerWidget.Visible = true;
								chartPane.InvalidateAll();
								changed = true;
								}
								}
					}
				}
			}

			/* Notify any changes */
			if (changed)
			WidgetPropChanged(this, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
			}


		/// <summary>The shared source of ribbons. Can be null.</summary>
		public RibbonPane SharedRibbon
			{
			get	{return _sharedRibbon;}
			set
				{
				if (ReferenceEquals(_sharedRibbon, value)) return;

				_sharedRibbon = value;
				Invalidate();
				}
			}

		/// <summary>Notify ChartControl that we want to change the securities of all compatible graphs.</summary>
		/// <param name="sec"></param>
		internal void RequestSecurityChange(Security sec)
			{
			/* Get control to do the work */
			if (_chartControl != null)
				{
				_chartControl.OnRequestSecurityChange(new SecurityEventArgs(sec));
			    }
			}

		/// <summary>Whether any panes depends on the specified DataSet.</summary>
		/// <param name="dataSet">The DataSet to test.</param>
		/// <returns>True if any panes depends on the DataSet.</returns>
		public bool DependsOn(DataSet dataSet)
			{
			foreach (Pane pane in Panes)
				{
				if (pane.DependsOn(dataSet))
					return true;
				}
			return false;
			}

        /// <summary>Signal to the control host that significant settings changed.</summary>
		public void SettingsChanged()
			{
			/* Get control to do the work */
            if( _chartControl != null )
			    _chartControl.OnSettingsChanged( EventArgs.Empty );
			}

		/// <summary>Remove all studies and reports for all symbols (except the primary plot?)</summary>
		public void ClearStudies()
			{
			/* Get primary price plot */
			PricePlot primaryPlot = PrimaryPricePlot;

			/* Get all the studies from all the panes */
			IList plots = new ArrayList();
			foreach (ChartPane pane in Panes.ChartPanes)
				{
				try
					{
				    /* Get list of widgets to remove */
					plots.Clear();
					foreach (Widget widget in pane.Widgets)
						{
						// Only security-specific widgets other than the primary price plot are
						// removed.
						if ((widget != null) &&
						    widget.SecuritySpecific &&
						    !ReferenceEquals(widget, primaryPlot))
							{
							plots.Add(widget);
							}
						}

					/* Remove widgets */
					foreach (Widget widget in plots)
						{
						/* Also remove widget from selected widget list */
                        pane.Widgets.WithoutEvent = true;
                        pane.Widgets.Remove(widget);
                        pane.Widgets.WithoutEvent = false;
                        if (ChartControl != null)
                        {
                            ChartControl.SelectedWidgets.Remove(widget);
                        }
					}
				}
				catch
					{
					}
				}
			}
		#region GetSaveHash / SaveChart support methods

		/// <summary>Calculate a hash value for the current chart.</summary>
		/// <returns>Hash value.</returns>
		private int GetSaveHash(out byte[] buffer)
			{
			buffer = null;

			try
				{
				MemoryStream stream = new MemoryStream();
				IFormatter formatter = new BinaryFormatter();
				// DirtyTest mode makes GetObjectData skip _companyName and _size, so those two
				// fields do not affect the hash.
				formatter.Context = new StreamingContext(StreamingContextStates.All, SerializeMode.DirtyTest);
				formatter.Serialize(stream, this);

				stream.Position = 0;
				int foldBy = 0;
				int sum = 0;
				// GetBuffer returns the whole backing array, so unused capacity past the
				// serialized length is folded in as well.
				buffer = stream.GetBuffer();
				foreach (byte ch in buffer)
					{
					// Folds each byte in at a shift of 0, 4, 8 or 12 bits, cycling every four
					// bytes, so byte order affects the result. Example: bytes 0x01, 0x01 give 0x01
					// ^ 0x10 = 0x11.
					sum ^= ch << foldBy;
					foldBy = (foldBy + 4) % 16;
					}
				stream.Close();

				return sum;
				}
				catch
				{
				// If serialization fails, a random value is returned, so the stored hash will not
				// match any later hash of the chart.
				return new Random().Next();
				}
			}

		#endregion GetSaveHash / SaveChart support methods

		#endregion /* Properties */

		#region Indicators

		/// <summary>Add an indicator to the chart.</summary>
		/// <param name="indicator">Indicator plot object.</param>
		public void AddIndicator(IndicatorPlot indicator)
			{
			/* Sanity */
			if (!(PrimaryDataSet is IntervalDataSet))
				throw new Exception("Indicators can only be added to Interval charts");

			/* Check period */
			if (!CheckIndicatorPeriod("indicator", indicator.PreferredPeriod))	return;

			/* Check style */
			if (!CheckChartStyle("indicator", indicator.PreferredChartStyle))	return;

			/* Special case for volume on volume pane */
			try
				{
				// A plain volume indicator, with no pane, a right merge, no lines and argument 1,
				// just turns the volume pane back on and copies its pen and style. Any failure in
				// this test falls through to the normal add.
				if (indicator.ShortName == "Volume"
					&& (! VolumeVisible)
					&& indicator.Pane == null
					&& indicator.TargetScale == TargetScale.MergeRight
					&& indicator.HorizontalLines.Count == 0
					&& (int)indicator.FormulaDataSet.Arguments[0] == 1)
					{
					/* Turn on volume pane */
					VolumeVisible = true;

					/* Fix the volume pane plot */
					StyledPlot thisVolumePlot = (StyledPlot) indicator.Plots[0];
					StyledPlot volumePlot = (StyledPlot) VolumePane.Widgets.Plots[0];
					volumePlot.Pen = thisVolumePlot.Pen;
					volumePlot.PlotStyle = thisVolumePlot.PlotStyle;
					return;
					}
			}
			catch
			{
			/* Ignore errors */
			}

			/* Setup indicator pane - may need creation of new pane */
			bool autoLocate = (indicator.Pane == null);
			ChartPane pane = indicator.Pane;
			if (autoLocate)
				{
				/* New blank pane */
				pane = new ChartPane(this);
				pane.Height = Panes.SuggestHeight();
				}

			/* See if the indicator will redraw the price plot*/
			bool redrawPrice = false;
			foreach (Plot plot in indicator.Plots)
				{
				// Comparing against PricePane also matches a null Pane while PricePane is null.
				if ((plot is CandleIndPlot) && plot.Pane == PricePane) redrawPrice = true;
				}

			/* Check if user wants to hide price plot */
			if (redrawPrice)
				{
				/* Find first visible price plot */
				PricePlot pricePlot = null;
				// When the indicator gets a new pane, that pane holds no plots yet, so no price
				// plot is found to hide.
				foreach (Plot plot in pane.Widgets.Plots)
					{
					/* Try to match by DataSet and visibility */
					if ((plot is PricePlot)
						&& (plot.DataSet == indicator.FormulaDataSet.IntervalDataSet)
						&& plot.Visible)
						{
						pricePlot = (PricePlot) plot;
						}
					}

				/* Found a candidate for hiding */
				if (pricePlot != null)
					{
					/* Ask user */
					DialogResult result = MessageBox.Show("This indicator will draw a custom candle over the price plot.\r\n"
					                                      + "Would you like to hide the price plot on this chart?\r\n"
					                                      + "\r\n(Select Show Hidden Items in the View menu to restore it)"
						, Preferences.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (result == DialogResult.Cancel) return;
					if (result == DialogResult.Yes) pricePlot.Visible = false;
					}
				}

			/* Locate target scale */
			ValueAxisPainter painter = null;
			ValueAxis axis = null;

			/* Determine painter */
			if ((indicator.TargetScale == TargetScale.MergeRight) || (indicator.TargetScale == TargetScale.NewRight))
				painter = pane.RightAxisPainter;
			else
				painter = pane.LeftAxisPainter;

			/* Locate target axis */
			ValueAxis oldAxis = null;
			bool isMerging = false;
			switch (indicator.TargetScale)
				{
				case TargetScale.MergeLeft:
				case TargetScale.MergeRight:
				axis = painter.ValueAxis;
				isMerging = true;
				break;
				case TargetScale.NewLeft:
				case TargetScale.NewRight:
				/* Just use the current axis on a fresh pane */
				if(autoLocate == true)
				{
					axis = painter.ValueAxis;
				}
				else
				{
					/* Create a new axis and release it later */
				    axis = new ValueAxis(pane);
				    oldAxis = axis;
				}
				/* Set the axis margins visible */
				if (indicator.TargetScale == TargetScale.NewLeft)
					LeftMargin.Visible = true;
				else
					RightMargin.Visible = true;

		        break;
				case TargetScale.Overlay:
				axis = new ValueAxis(pane);
				break;
			}

			/* Set the decimal places */
			string dpValue = indicator.FormulaDataSet.Formula.Attributes["dp"];
			if (dpValue != null)
				{
				try
					{
					/* Parse the value */
					int dp = int.Parse(dpValue);

					/* Forcibly limit this number */
					if (dp < 0) dp = 0; if (dp > 15) dp = 15;

					/* Only set for new panes or if it's within the current range */
					if (!isMerging || dp > axis.DecimalPlaces) axis.DecimalPlaces = dp;
					}
				catch
					{
					/* Ignore things like bad numbers */
					}
				}

			/* Update the DataSet */
			indicator.FormulaDataSet.FirstChoppedDate = FirstChoppedDate;

			/* Insert the DataSet */
			DataSets.Add(indicator.FormulaDataSet);

			/* Update the bar coloring */
			if (indicator.BarColoring != null)
				{
				if (PrimaryPricePlot.Style is ColoredStyle)
					{
					ColoredStyle style = (ColoredStyle) PrimaryPricePlot.Style;
					style.ColorInfo.Method = IntervalColorMethod.CustomColoring;
					style.ColorInfo.CustomColoring = indicator.BarColoring;
					}
				}

			/* Update indicator data */
			indicator.Pane = pane;
			indicator.ValueAxis = axis;
			indicator.PrepareDataSetColumns();

			/* Insert the plot */
			pane.Widgets.Add(indicator);

            // Insert here for Intellicharts Lite
			IntelliChartsCombiner.CheckIndicatorForIntelliWidgets(indicator, this);

            /* Insert the pane */
			if (autoLocate)
				{
                if (pane != null)
                {
                    // The new pane gets the next index after the largest one held by a pane with
                    // an open report. Example: indexes 0 and 2 give 3.
                    int maxIndReportIndex = -1;
                    for (int index = 0; index < Panes.Count; ++index)
                    {
                        if (Panes[index] is ChartPane)
                        {
                            ChartPane indPane = ((ChartPane)Panes[index]);
                            if (indPane._indicatorReport != null
                                && indPane.indReportIndex > maxIndReportIndex)
                            {
                                maxIndReportIndex = indPane.indReportIndex;
                                }
                            }
                        }
                    maxIndReportIndex++;
                    pane.indReportIndex = maxIndReportIndex;
                    }
                    Panes.AddAtPreferred(pane);
                }

			/* Redraw - need full redraw because we canot tell what has changed */
			pane.InvalidateAll();

			/* Dump any temporary axis we were using */
			if (oldAxis != null)
				{
				// The painter's axis is set to the axis created for this indicator.
				painter.ValueAxis = oldAxis;
				}
			}

		#endregion /* Indicators */

		#region Ribbons

		/// <summary>Add a ribbon to the chart.</summary>
		/// <param name="ribbon">Ribbon plot object.</param>
		public void AddRibbon(RibbonPane ribbon)
			{
			/* Check period */
			if (!CheckIndicatorPeriod("ribbon", ribbon.PreferredPeriod)) return;

			/* Check style */
			if (!CheckChartStyle("ribbon", ribbon.PreferredChartStyle)) return;

			/* Insert the pane */
			Panes.AddAtPreferred(ribbon, Preferences.NewRibbonsAtTop);

			/* Update the DataSet */
			ribbon.FormulaDataSet.FirstChoppedDate = FirstChoppedDate;

			/* Insert the DataSet */
			DataSets.Add(ribbon.FormulaDataSet);

			/* Redraw - need full redraw because we canot tell what has changed */
			Invalidate();
			}

		/// <summary>Check indicator period against chart period and take action.</summary>
		/// <param name="itemName">name of item for message.</param>
		/// <param name="period">Period of item.</param>
		/// <returns>True if OK to proceed, false if user cancels operation or period adjusted.</returns>
		private bool CheckIndicatorPeriod(string itemName, Period period)
			{
			/* See if indicator has a preferred Period */
			if (period != Period && period != Period.Unknown)
				{
				/* Periods shorter than end of day are accepted as they are */
				if (period < Period.EndOfDay)
					return true;

				/* Ask what to do about changing period */
				DialogResult result = MessageBox.Show(string.Format(
						"This {0} is best viewed on a {1} chart.\r\n" +
						"Would you like to change to a {1} chart now?", itemName, PeriodInfo.ToString(period).ToLower()),
					Preferences.AppName, MessageBoxButtons.YesNoCancel,	MessageBoxIcon.Question);

				/* Stop adding */
				if (result == DialogResult.Cancel) return false;

				/* Change period if necessary */
				if (result == DialogResult.Yes) Period = period;
				}

			return true;
			}

		/// <summary>Check indicator chart style against chart style and take action.</summary>
		/// <param name="itemName">name of item for message.</param>
		/// <param name="style">PrePferred plot style of item.</param>
		/// <returns>True if OK to proceed, false if user cancels operation or style adjusted.</returns>
		private bool CheckChartStyle(string itemName, PlotStyle style)
			{
			/* See if indicator has a preferred PlotStyle */
			if (style != PlotStyle.Empty && style != PrimaryPricePlot.PlotStyle)
				{
				/* Ask what to do about changing period */
				DialogResult result = MessageBox.Show(string.Format(
						"This {0} is best viewed on a {1} chart.\r\n" +
						"Would you like to change to a {1} chart now?", itemName, PlotStyleInfo.ToString(style).ToLower()),
					Preferences.AppName, MessageBoxButtons.YesNoCancel,	MessageBoxIcon.Question);

				/* Stop */
				if (result == DialogResult.Cancel) return false;

				/* Change the style if necessary */
				if (result == DialogResult.Yes) PrimaryPricePlot.PlotStyle = style;
				}

			return true;
			}

		#endregion /* Ribbons */

		#region Volume

		/// <summary>Whether volume pane is visible.</summary>
		public bool VolumeVisible
			{
			// Visibility depends on a StyledPlot in the volume pane, not on whether the pane
			// exists.
			get {return VolumePlot != null;}
			set
				{
				/* Do nothing if we don't have to */
				if (value == VolumeVisible) return;

				/* Turn on or off */
				if (!value)
					{
					/* Try to remove volume pane */
					if (VolumePane != null)
						Panes.VolumePanePos = Panes.IndexOf(VolumePane);
					Panes.Remove(VolumePane);
					}
				else
					{
					/* Create a new Volume pane if we don't already have one */
					bool addedPane = false;
					if (VolumePane == null)
						{
						ChartPane pane = new ChartPane(this);
						VolumePane = pane;
						pane.Name = "Volume";
						pane.TitleBar.Visible = false;
						pane.Height = Panes.SuggestHeight();
						pane.RightAxisPainter.ValueAxis.MinSetting = 0;
						pane.RightAxisPainter.ValueAxis.MinBoundary = 0;
						addedPane = true;
						}

					/* Create the volume plot */
					Plot volumePlot = new StyledPlot(
						(IntervalDataSet) PrimaryDataSet,
						IntervalCol.Volume,
						PlotStyle.GroundedBars);
					volumePlot.ValueAxis = VolumePane.RightAxisPainter.ValueAxis;
					volumePlot.ValueAxis.ValueName = "Volume";
					volumePlot.ValueAxis.DecimalPlaces = 0;
					// Inserting at index 0 keeps volume as the first plot, which the volume
					// shortcut in AddIndicator reads.
					VolumePane.Widgets.Insert(0, volumePlot);

		            /* Ok, insert the volume pane */
					if (addedPane)
						{
						/* Insert in suitable location (will be slighlty below price plot) */
					    int appropriateLocation = 0;
					    // Places the pane after the last chart pane.
					    for (int i = 0; i < Panes.Count; ++i)
					        {
                            if (Panes[i] is ChartPane )
                                {
					            appropriateLocation = i + 1;
					            }
					        }
					    Panes.Insert(appropriateLocation, VolumePane);

						/* Clear the window settings */
						Panes.VolumePanePos = -1;

						/* Update the chart panes */
						Panes.AutoResizePanes();
						}
					}

				/* Notify any attached control */
				if (ChartControl != null)
					{
					ChartControl.VolumnPaneVisibleChanged();
					}

				/* Redraw - need full redraw because we canot tell what has changed */
				Invalidate();
				}
			}

		#endregion /* Volume */

		#region Notes

		/// <summary>Whether the Notes pane is visible</summary>
		public bool NotesPaneVisible
			{
			get {return _notesPane != null;}
			}

		/// <summary>Toggle the Notes pane on or off.</summary>
		public void ToggleNotesPane()
			{
			if (_notesPane == null)
				{
				/* Create a ne structure */
				NotesPane pane = new NotesPane(this);
			    pane.HighlightTerm = NoteHighlightTerm;
				pane.Height = Panes.SuggestHeight();

				/* Install the pane */
				NotesPane = pane;
				Panes.AddAtPreferred(pane);
				Panes.AutoResizePanes();
				pane.Focus();
				}
			else
				{
							/* Force the data in the textbox to be saved to the notes file. */
							/* This makes sure there is no delay in the waiting for the data to be saved */
							this.NotesPane.ForceToSave();
				Panes.Remove(_notesPane);
				NotesPane = null;
				}
			}

		#endregion /* Notes */

		#region Time

		/// <summary>Toggle the Time pane on or off.</summary>
		public void ToggleTimePane()
			{
			if (TimePane != null)
				{
				// TimePane is not reset to null here.
				Panes.Remove(TimePane);
				}
			else
				{
				/* Create a ne structure */
				TimeAxisPane pane = new TimeAxisPane(this);
				TimePane = pane;
				Panes.Add(pane);
				Panes.AutoResizePanes();
				}
			}

		#endregion /* Time */

		#region Axis

		/// <summary>Toggles the gridlines on or off for all panes.</summary>
		public void ShowGrid(bool show)
			{
			/* Handle horizontal gridlines */
			foreach (Pane pane in Panes)
				{
				pane.TimeAxis.ShowMajorGridLines = show;
				pane.TimeAxis.ShowMinorGridLines = show;
				}

			/* Handle vertical lines */
			bool gridMode1 = show && RightMargin.Visible;
			bool gridMode2 = show && !RightMargin.Visible;
			foreach (ChartPane pane in ChartPanes)
				{
				pane.LeftAxisPainter.ShowGridLines = gridMode2;
				pane.RightAxisPainter.ShowGridLines = gridMode1;
				}
			}

		#endregion /* Axis */

		#region IntelliDraw/FreeText

		/// <summary>
		/// Minimise all text notes in all panels
		/// </summary>
		/// <param name="minimise"></param>
		public void MinimiseAllNotes(bool minimise)
			{
			foreach (ChartPane pane in ChartPanes)
				{
				foreach (Widget widget in pane.Widgets)
					{
					if (widget is TextWidget)
						{
						((TextWidget) widget).Minimised = minimise;
						}
					}
				}
			Invalidate();
			}

		#endregion

		#region Security Sync Among Panels

		/// <summary>synchronise the panel security with the primary plot security.</summary>
		/// <remarks>synchronise the panel security with the primary plot security.</remarks>
		/// <returns>None.</returns>
		public void SyncPaneSecurity()
			{
			/* if sync symbol set and the symbol is different then sync all the symbols on the panel to primary plot symbol */
			if (_syncSymbol)
				{
				/* Get all ribbon panel and Check for Panels that aren't the main one or the stacked one.*/
				foreach (Pane pane in Panes)
					{
					/* if it is a ribbon, check the security and symbol and refresh it accordingly. */
					if (pane is RibbonPane)
					    {
						RibbonPane ribbonPane = (RibbonPane) pane;
						// Throws if the primary data set has no security.
						if (ribbonPane.FormulaDataSet.Symbol != PrimaryDataSet.Security.Symbol)
							{
							ribbonPane.FormulaDataSet.Security = PrimaryDataSet.Security;
							ribbonPane.FormulaDataSet.Refresh();
							}
						}
                    else if (pane is ChartPane)
                        {
                        foreach (Widget widget in ((ChartPane) pane).Widgets)
                            {
                            if (widget is Plot)
                                {
                                Plot plot = (Plot) widget;
                                if (plot.DataSet.Symbol != PrimaryDataSet.Security.Symbol)
                                    {
                                    plot.DataSet.Security = PrimaryDataSet.Security;
                                    plot.DataSet.Refresh();
									}
								}
							}
                        }
					}
				}
			}

		#endregion

        #region Notes

        /// <summary>loads the notes to Notes Pane.</summary>
		/// <returns>None.</returns>
		public void LoadNotes()
			{
			if (_notesPane != null)
				{
			    if (NoteHighlightTerm.Length > 0)
			        {
					_notesPane.HighlightTerm = NoteHighlightTerm;
			        }
				_notesPane.ReLoadNotes();
				}
			}

		#endregion

		#region Propert Change Events

		/// <summary>Handle notifications from widgets of changes.</summary>
		/// <remarks>
		/// <para>The ChartObjectChangedEventArgs object provides detailed</para>
		/// <para>information about the change.</para>
		/// </remarks>
		/// <param name="sender">Aware, the sender of the event is a widget!</param>
		/// <param name="e">Event argumnts.</param>
		public void WidgetPropChanged(object sender, ChartObjectChangedEventArgs e)
			{
			/* Get control to do the work */
			if (_chartControl != null) _chartControl.WidgetPropChanged(sender, e);
			}

		#endregion /* Property Change Events */

		#region Pane collection changes

		/// <summary>Handle notification that a pane collection has changed.</summary>
		/// <param name="pane">Pane that was changed.</param>
		public void PaneWidgetCollectionChanged(Pane pane)
			{
			if (_tabPane != null) _tabPane.CheckPane(pane);

			WidgetPropChanged(pane, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
			}

		#endregion Pane collection changes

		#region IntelliCharts related

		/// <summary>Add item to dictionary of indicators from IntelliCharts file, to be inserted later.</summary>
		public void AddToIntelliIndicatorList(Plot plot, ChartPane pane)
			{
			if(plot != null && pane != null){
				// Dictionary.Add throws if the same plot is added twice.
				_intelliPlotList.Add(plot, pane);
			}
		}

		/// <summary>Insert IntelliIndicators into chart.</summary>
		public void InsertIntelliIndicatorAfterInit()
			{
			// AddIndicator may show dialogs and returns early on Cancel, so some queued indicators
			// might not be added. The list is not emptied here.
			foreach (KeyValuePair<Plot, ChartPane> item in _intelliPlotList)
			    {
				IndicatorPlot indicator = item.Key as IndicatorPlot;
				if (indicator != null)
				    {
					indicator.Chart = this;
					indicator.Pane = item.Value;
					indicator.FormulaDataSet.IntervalDataSet = (IntervalDataSet) PrimaryDataSet;
					// Needs a ChartControl to be attached.
					ChartControl.SetDataSetStatus(indicator.FormulaDataSet, null, null);
					AddIndicator(indicator);
					}
				}
			}
		#endregion

		#region Tab pane

		/// <summary>Make the tab pane exist.</summary>
		public void AddTabPane()
			{
			/* Only add it once */
			if (_tabPane == null)
				{
				TabStripPane pane = new TabStripPane(this);
				TabPane = pane;
				Panes.AddAtPreferred(pane, false);
				}
			}

		/// <summary>Remove the tab pane.</summary>
		public void RemoveTabPane()
			{
			if (_tabPane != null)
				{
				/***************************************************

				Warning: you should always call ChartControl.DeletePane
				rather than Chart.Parent.Panes.Remove because control
				manages the selection etc. Failure to do this may cause
				problems with the selected widgets - and hence dependants,
				cleanup and graphics.
				***************************************************/
				ChartControl.DeletePane(_tabPane);
				}
			}

		#endregion /* Tab pane */

        #region Training Mode

        /// <summary>
        /// If we are in training mode then move the training widget to the right one
        /// data unit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trainingModeAutoScrollTimer_Tick(object sender, EventArgs e)
        {
            if (TrainingDate != DateTime.MaxValue)
			    {
                // The widget moves one bar to the right. At the last bar the date stops changing,
                // which ends auto-scroll below.
                TrainingWidget.NudgeWidget(1,0);
				}
			if (TrainingDate == prevTrainingDate)
            {
                // stop trying to move when we are no longer moving
                _trainingModeAutoScrollTimer.Enabled = false;
                // The timer is disabled first, so the setter finds the states equal and does not
                // run another tick.
                TrainingModeAutoScroll = false;
                if (ChartControl != null)
                {
					/* Signal plots have changed */
					SettingsChanged();
                }
            }
            prevTrainingDate = TrainingDate;
		}


        /// <summary>
        /// Increase the speed at which the training mode auto scroll
        /// moves the training line.
        /// </summary>
        public void increaseAutoScrollSpeed()
        {
            // Each step cuts the interval by a quarter, with no further cuts once it is 300 ms or
            // less. Example: 2000 becomes 1500, then 1125.
            if (_trainingModeAutoScrollTimer.Interval > 300)
            {
                _trainingModeAutoScrollTimer.Interval = (_trainingModeAutoScrollTimer.Interval * 3)/4;
				}
        }

        /// <summary>
        /// Decrease the speed at which the training mode auto scroll
        /// moves the training line.
        /// </summary>
        public void decreaseAutoScrollSpeed()
        {
            // Each step adds a third and has no upper limit. Example: 1500 becomes 2000.
            _trainingModeAutoScrollTimer.Interval = (_trainingModeAutoScrollTimer.Interval * 4) / 3;
        }

        #endregion Training mode

		#region Member variables

		[NonSerialized]
		private TrainingBarWidget  _trainingWidget;               /* Training mode indicator widget. */
		[NonSerialized]
        private ChartControl       _chartControl;                 /* Hosting control (if any) */
		[NonSerialized]
        private CommandList        _commandList;                  /* Command list */
		[NonSerialized]
        private bool               _printing;                     /* Whether we are printing or not. */

		[NonSerialized]
        private bool _suppressTrainingClear = false;               /* Supress training date clearing */
		[NonSerialized]
        private Hashtable _trainingDict;                           /* Training time table */

		[NonSerialized]
        private ChartStatus _status;							/* grapg main status: changingSecurity, Normal */


		#endregion
	    }

	#endregion /* Class Chart */
	}

#endregion /* Namespace BelbeNix.Charts */
