/*
 * A modal dialog for choosing a script formula, filling in its arguments and building an indicator
 * plot or a ribbon pane for the selected chart, with further tabs for creating, editing, copying
 * and deleting formulas and for arranging the indicator favorites toolbar. The category combo box
 * filters the formula list. Choosing a formula fills the search box, the description and the
 * argument editor, and typing in the search box selects the first formula whose name starts with
 * the text. Finish and Next call PopulateIndicator, which leaves its result in IndicatorPlot or
 * RibbonPane for the caller to read after an OK result. Favorites are held in a name-keyed table,
 * with their order taken from the toolbar list, and are written back to the registry along with
 * the last indicator, category and marker choice. Several boolean flags stop change events from
 * re-entering while the code itself sets control values.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using BelbeNix.BullScript;
using BelbeNix.Data;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;


namespace BelbeNix.ChartsFramework
{
	public class FormInsertIndicator : System.Windows.Forms.Form
	{

		/// <summary>
		/// The mode decides which tabs remain: BuilderMode removes the Insert and Toolbar tabs,
		/// ToolbarMode opens on the Toolbar tab, and IndicatorMode keeps all three with Insert
		/// first.
		/// </summary>
		public enum InsertIndicatorMode
		{
			IndicatorMode, BuilderMode, ToolbarMode
		}

		/// <summary>
		/// Mode chosen by the caller, forced to BuilderMode by the constructor when no chart is
		/// selected.
		/// </summary>
		InsertIndicatorMode _mode;

		private System.Windows.Forms.Button cmdCancel;
		private ChartsFramework.AppRoot _appRoot;
		/// <summary>
		/// Results of the last PopulateIndicator call; at most one of this and _ribbon is set, and
		/// both are cleared at the start of each call.
		/// </summary>
		private IndicatorPlot _indicatorPlot;
		private RibbonPane _ribbon;
		/// <summary>
		/// Set while code writes txtSearch, so that txtSearch_TextChanged does not search and
		/// reselect.
		/// </summary>
		private bool _suppressSearchChanged = false;
		/// <summary>
		/// Guards PopulateCategoryList against a nested call while it is rebuilding the combo box.
		/// </summary>
		private bool _ignoreCatChanges = false;

		/// <summary>
		/// FavIcon entries keyed by formula Name; the toolbar order comes from lstToolbar, not from
		/// this table.
		/// </summary>
		Hashtable _favorites;
		/// <summary>
		/// Set by any favorites edit; Apply and SaveDialogSettings check it to decide whether to
		/// write to the registry.
		/// </summary>
		private bool _favoritesChanged;
		/// <summary>
		/// Set while code loads the selected favorite into the abbreviation and colour controls, so
		/// that their change handlers do not mark favorites as changed.
		/// </summary>
		private bool _suppressFavChange = false;

		/// <summary>
		/// Category entry for one value of a formula attribute such as category or author; Count
		/// holds the number reported for that value by Parser.UniqueValues.
		/// </summary>
		internal class AttribValue
		{

			internal string Attribute;
			internal string Value;
			internal int Count;

			internal AttribValue(string attribute, string value, int count)
			{
				Attribute = attribute;
				Value = value;
				Count = count;
			}

			internal AttribValue(string attribute, string value)
			: this(attribute, value, 0)
			{ }

			public override string ToString()
			{
				return Value;
			}

			/// <summary>
			/// Equality ignores Count, so an entry rebuilt from the saved "attribute|value" setting
			/// with a zero count still matches the combo box entry that carries the real count.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (! (obj is AttribValue))
					return false;

				AttribValue that = (AttribValue)obj;
				return Attribute == that.Attribute  &&  Value == that.Value;
			}

			public override int GetHashCode()
			{
				// The hash uses only Attribute and Value, which keeps it consistent with Equals.
				return Attribute.GetHashCode() ^ Value.GetHashCode();
			}
		}

		private System.ComponentModel.Container components = null;

		public string DefaultIndicator
		{
			get
			{
				return txtSearch.Text;
			}

			set
			{
				if (value != null)
					txtSearch.Text = value;

				// If the name is not in the current category's list, the category switches to All
				// Indicators, which refills the list. The text is then set again so the search
				// runs against the full list. Focus then moves to the Finish button.
				if (lstIndicator.FindString(value) == -1)
				{
					Category = "All Indicators";
					txtSearch.Text = value;
				}

				cmdFinish.Select();
				cmdFinish.Focus();
			}
		}

		public string Category
		{
			get
			{
				return lstCategories.SelectedItem.ToString();
			}

			set
			{
				// Setting SelectedItem refills the indicator list through
				// lstCategories_SelectedIndexChanged. PopulateCategoryList then rebuilds the
				// categories and, since no formula is passed, reselects this one.
				lstCategories.SelectedItem = value;
				PopulateCategoryList();
			}
		}

		public IndicatorPlot IndicatorPlot
		{
			get
			{
				return _indicatorPlot;
			}
		}

		/// <summary>
		/// Index of the last category that is not a separator, used to step back when a separator
		/// line is picked; it is -1 until a category has been chosen.
		/// </summary>
		int _lastCatgSelection = -1;

		private BullScript.Parser Parser
		{
			get { return _appRoot.Parser; }
		}

		public RibbonPane RibbonPane
		{
			get { return _ribbon; }
		}

		public FormInsertIndicator(ChartsFramework.AppRoot appRoot, InsertIndicatorMode mode)
		{
			_appRoot = appRoot;
			_mode = mode;
			// Favorites are loaded before PopulateCategoryList, because a saved Favorites category
			// makes the category test read _favorites.
			LoadFavoritesLists();

			// With no chart selected, the dialog runs as a builder only.
			if (_appRoot.SelectedChart == null) _mode = InsertIndicatorMode.BuilderMode;

			InitializeComponent();
			setupTabHeight();
			this.Icon = Preferences.AppIcon;

			if (appRoot.SelectedChart != null)
			{
				// The editor's period starts as the chart's time axis period; DataSetChanged later
				// follows whichever data set is chosen.
				argEditor.Period = appRoot.SelectedChart.TimeAxis.Period;
			}

			argEditor.DataSetChanged += new EventHandler(DataSetChanged);

			PopulateDataSets();
			PopulateCategoryList();

			// The last indicator name is restored with the search suppressed. If a name was saved,
			// the search then runs once explicitly so that the list selects the matching formula.
			// Otherwise the first listed formula's name is shown.
			if (lstIndicator.Items.Count > 0)
			{
				_suppressSearchChanged = true;
				txtSearch.Text = Registry.GetSetting("Last Indicator", "");

				if (txtSearch.Text.Length > 0)
				{
					_suppressSearchChanged = false;
					txtSearch_TextChanged(txtSearch, EventArgs.Empty);
				}
				else if (lstIndicator.Items.Count > 0)
				{
					txtSearch.Text = lstIndicator.Items[0].ToString();
				}
				else
				{
					txtSearch.Text = "";
				}

				_suppressSearchChanged = false;
			}

			// MakeBuilder may remove tabs, so the tab handler is called afterwards to set button
			// visibility, labels and panels for whichever tab is current.
			MakeBuilder(_mode);
			tabControl_SelectedIndexChanged(tabControl, EventArgs.Empty);

			argEditor.MarkerChecked = Registry.GetSetting("Show Markers", true);

			BelbeNix.Controls.Themes.ApplyThemes(this);
			outerPanel.BackColor = tabPageBuilder.BackColor;

			// The toolbar list is filled last, from the registry, and does not depend on the
			// category filter.
			PopulateToolbarList();
		}

		void setupTabHeight()
		{
			// Only above 100% scaling, the tab strip height becomes the font height plus 3 pixels,
			// scaled and rounded up: at a scale of 1.5 with a 15-pixel font that is 15 + ceil(4.5)
			// = 20. Tab captions also gain a space on each side.
			if (BelbeNix.Common.Utils.dpiScale > 1.0f)
			{
				int tabHeight = tabControl.Font.Height;
				int extra = 3;
				int itemHeight = tabHeight + (int)Math.Ceiling(extra * BelbeNix.Common.Utils.dpiScale);
				tabControl.ItemSize = new System.Drawing.Size(tabControl.Width, itemHeight);
				tabPageBuilder.Text = $" {tabPageBuilder.Text} ";
				tabPageIndicator.Text = $" {tabPageIndicator.Text} ";
				tabPageToolbar.Text = $" {tabPageToolbar.Text} ";
			}	
		}
		
		//
		//	Adjust for mode
		//
		
		private void MakeBuilder(InsertIndicatorMode mode)
		{
			// Builder mode leaves only the Builder tab. Finish becomes OK and is also the Escape
			// button, so every close goes through cmdFinish_Click.
			if (mode == InsertIndicatorMode.BuilderMode)
			{
				tabControl.TabPages.Remove(tabPageIndicator);
				tabControl.TabPages.Remove(tabPageToolbar);
				cmdCancel.Visible = false;
				cmdNext.Visible = false;
				cmdFinish.Text = "&OK";
				cmdDefaults.Visible = false;
				this.CancelButton = cmdFinish;
			}
			else if (mode == InsertIndicatorMode.ToolbarMode)
			{
				// Selecting the Toolbar tab fires tabControl_SelectedIndexChanged; the constructor
				// calls that handler again afterwards in any case.
				tabControl.SelectedTab = tabPageToolbar;
			}
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormInsertIndicator));
			this.cmdNext = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdFinish = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageIndicator = new System.Windows.Forms.TabPage();
			this.tabPageBuilder = new System.Windows.Forms.TabPage();
			this.tabPageToolbar = new System.Windows.Forms.TabPage();
			this.outerPanel = new System.Windows.Forms.Panel();
			this.rightPanel = new System.Windows.Forms.Panel();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.cmdCopy = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmdEdit = new System.Windows.Forms.Button();
			this.cmdNew = new System.Windows.Forms.Button();
			this.horzSplitter = new System.Windows.Forms.Splitter();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this._descriptionTextBox = new System.Windows.Forms.TextBox();
			this.vertSplitter = new System.Windows.Forms.Splitter();
			this.leftPanel = new System.Windows.Forms.Panel();
			this.lblCategory = new System.Windows.Forms.Label();
			this.lstCategories = new System.Windows.Forms.ComboBox();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.lstIndicator = new System.Windows.Forms.ListBox();
			this.lblSelectIndicator = new System.Windows.Forms.Label();
			this.colorToolbarColor = new BelbeNix.Controls.ColorBox();
			this.cmdDefaults = new System.Windows.Forms.Button();
			this.toolbarPanel = new System.Windows.Forms.Panel();
			this.btMoveDown = new System.Windows.Forms.Button();
			this.btMoveUp = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.btRemove = new System.Windows.Forms.Button();
			this.btAdd = new System.Windows.Forms.Button();
			this.lblToolbarColor = new System.Windows.Forms.Label();
			this.txtToolbarAbbrev = new System.Windows.Forms.TextBox();
			this.lblToolbarAbbrev = new System.Windows.Forms.Label();
			this.lstToolbar = new System.Windows.Forms.ListBox();
			this.argEditor = new BelbeNix.BullScript.ArgumentEditor();
			this.tabControl.SuspendLayout();
			this.outerPanel.SuspendLayout();
			this.rightPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.leftPanel.SuspendLayout();
			this.toolbarPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdNext
			// 
			this.cmdNext.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.cmdNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdNext.Location = new System.Drawing.Point(434, 347);
			this.cmdNext.Name = "cmdNext";
			this.cmdNext.Size = new System.Drawing.Size(88, 24);
			this.cmdNext.TabIndex = 2;
			this.cmdNext.Text = "&Next >";
			this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(338, 347);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 24);
			this.cmdCancel.TabIndex = 4;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdFinish
			// 
			this.cmdFinish.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.cmdFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdFinish.Location = new System.Drawing.Point(531, 347);
			this.cmdFinish.Name = "cmdFinish";
			this.cmdFinish.Size = new System.Drawing.Size(87, 24);
			this.cmdFinish.TabIndex = 7;
			this.cmdFinish.Text = "&Finish";
			this.cmdFinish.Click += new System.EventHandler(this.cmdFinish_Click);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabPageIndicator);
			this.tabControl.Controls.Add(this.tabPageBuilder);
			this.tabControl.Controls.Add(this.tabPageToolbar);
			this.tabControl.ItemSize = new System.Drawing.Size(53, 18);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(610, 333);
			this.tabControl.TabIndex = 5;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageIndicator
			// 
			this.tabPageIndicator.AutoScroll = true;
			this.tabPageIndicator.Location = new System.Drawing.Point(4, 22);
			this.tabPageIndicator.Name = "tabPageIndicator";
			this.tabPageIndicator.Size = new System.Drawing.Size(602, 307);
			this.tabPageIndicator.TabIndex = 0;
			this.tabPageIndicator.Text = "Insert";
			// 
			// tabPageBuilder
			// 
			this.tabPageBuilder.Location = new System.Drawing.Point(4, 22);
			this.tabPageBuilder.Name = "tabPageBuilder";
			this.tabPageBuilder.Size = new System.Drawing.Size(602, 307);
			this.tabPageBuilder.TabIndex = 1;
			this.tabPageBuilder.Text = "Builder";
			// 
			// tabPageToolbar
			// 
			this.tabPageToolbar.Location = new System.Drawing.Point(4, 22);
			this.tabPageToolbar.Name = "tabPageToolbar";
			this.tabPageToolbar.Size = new System.Drawing.Size(602, 307);
			this.tabPageToolbar.TabIndex = 2;
			this.tabPageToolbar.Text = "Indicator Toolbar";
			// 
			// outerPanel
			// 
			this.outerPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.outerPanel.Controls.Add(this.rightPanel);
			this.outerPanel.Controls.Add(this.vertSplitter);
			this.outerPanel.Controls.Add(this.leftPanel);
			this.outerPanel.Location = new System.Drawing.Point(12, 30);
			this.outerPanel.Name = "outerPanel";
			this.outerPanel.Size = new System.Drawing.Size(602, 307);
			this.outerPanel.TabIndex = 8;
			// 
			// rightPanel
			// 
			this.rightPanel.Controls.Add(this.mainPanel);
			this.rightPanel.Controls.Add(this.horzSplitter);
			this.rightPanel.Controls.Add(this.bottomPanel);
			this.rightPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.rightPanel.Location = new System.Drawing.Point(239, 0);
			this.rightPanel.Name = "rightPanel";
			this.rightPanel.Size = new System.Drawing.Size(363, 307);
			this.rightPanel.TabIndex = 26;
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.cmdCopy);
			this.mainPanel.Controls.Add(this.cmdDelete);
			this.mainPanel.Controls.Add(this.cmdEdit);
			this.mainPanel.Controls.Add(this.cmdNew);
			this.mainPanel.Controls.Add(this.argEditor);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(363, 238);
			this.mainPanel.TabIndex = 32;
			// 
			// cmdCopy
			// 
			this.cmdCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCopy.Location = new System.Drawing.Point(240, 30);
			this.cmdCopy.Name = "cmdCopy";
			this.cmdCopy.Size = new System.Drawing.Size(64, 24);
			this.cmdCopy.TabIndex = 11;
			this.cmdCopy.Text = "Copy...";
			this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdDelete.Location = new System.Drawing.Point(168, 30);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(64, 24);
			this.cmdDelete.TabIndex = 10;
			this.cmdDelete.Text = "Delete";
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdEdit
			// 
			this.cmdEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdEdit.Location = new System.Drawing.Point(88, 30);
			this.cmdEdit.Name = "cmdEdit";
			this.cmdEdit.Size = new System.Drawing.Size(72, 24);
			this.cmdEdit.TabIndex = 9;
			this.cmdEdit.Text = "Edit...";
			this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// cmdNew
			// 
			this.cmdNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdNew.Location = new System.Drawing.Point(8, 30);
			this.cmdNew.Name = "cmdNew";
			this.cmdNew.Size = new System.Drawing.Size(72, 24);
			this.cmdNew.TabIndex = 8;
			this.cmdNew.Text = "New...";
			this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
			// 
			// horzSplitter
			// 
			this.horzSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.horzSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.horzSplitter.Location = new System.Drawing.Point(0, 238);
			this.horzSplitter.MinExtra = 91;
			this.horzSplitter.MinSize = 32;
			this.horzSplitter.Name = "horzSplitter";
			this.horzSplitter.Size = new System.Drawing.Size(363, 4);
			this.horzSplitter.TabIndex = 30;
			this.horzSplitter.TabStop = false;
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(this._descriptionTextBox);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 242);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(363, 65);
			this.bottomPanel.TabIndex = 29;
			// 
			// _descriptionTextBox
			// 
			this._descriptionTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
			this._descriptionTextBox.Location = new System.Drawing.Point(10, 1);
			this._descriptionTextBox.Multiline = true;
			this._descriptionTextBox.Name = "_descriptionTextBox";
			this._descriptionTextBox.ReadOnly = true;
			this._descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._descriptionTextBox.Size = new System.Drawing.Size(339, 54);
			this._descriptionTextBox.TabIndex = 18;
			// 
			// vertSplitter
			// 
			this.vertSplitter.Location = new System.Drawing.Point(0, 0);
			this.vertSplitter.MinExtra = 185;
			this.vertSplitter.MinSize = 104;
			this.vertSplitter.Name = "vertSplitter";
			this.vertSplitter.Size = new System.Drawing.Size(4, 307);
			this.vertSplitter.TabIndex = 25;
			this.vertSplitter.TabStop = false;
			// 
			// leftPanel
			// 
			this.leftPanel.Controls.Add(this.lblCategory);
			this.leftPanel.Controls.Add(this.lstCategories);
			this.leftPanel.Controls.Add(this.txtSearch);
			this.leftPanel.Controls.Add(this.lstIndicator);
			this.leftPanel.Controls.Add(this.lblSelectIndicator);
			this.leftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftPanel.Location = new System.Drawing.Point(0, 0);
			this.leftPanel.Name = "leftPanel";
			this.leftPanel.Size = new System.Drawing.Size(602, 307);
			this.leftPanel.TabIndex = 24;
			// 
			// lblCategory
			// 
			this.lblCategory.Location = new System.Drawing.Point(8, 11);
			this.lblCategory.Name = "lblCategory";
			this.lblCategory.Size = new System.Drawing.Size(96, 16);
			this.lblCategory.TabIndex = 16;
			this.lblCategory.Text = "Category:";
			// 
			// lstCategories
			// 
			this.lstCategories.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.lstCategories.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstCategories.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstCategories.Location = new System.Drawing.Point(8, 30);
			this.lstCategories.MaxDropDownItems = 10;
			this.lstCategories.Name = "lstCategories";
			this.lstCategories.Size = new System.Drawing.Size(226, 21);
			this.lstCategories.TabIndex = 15;
			this.lstCategories.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstCategories_DrawItem);
			this.lstCategories.SelectedIndexChanged += new System.EventHandler(this.lstCategories_SelectedIndexChanged);
			// 
			// txtSearch
			// 
			this.txtSearch.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.txtSearch.Location = new System.Drawing.Point(8, 74);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(226, 20);
			this.txtSearch.TabIndex = 14;
			this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
			this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
			// 
			// lstIndicator
			// 
			this.lstIndicator.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.lstIndicator.IntegralHeight = false;
			this.lstIndicator.Location = new System.Drawing.Point(8, 98);
			this.lstIndicator.Name = "lstIndicator";
			this.lstIndicator.Size = new System.Drawing.Size(226, 203);
			this.lstIndicator.Sorted = true;
			this.lstIndicator.TabIndex = 13;
			this.lstIndicator.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstIndicator_DrawItem);
			this.lstIndicator.SelectedIndexChanged += new System.EventHandler(this.lstIndicator_SelectedIndexChanged);
			this.lstIndicator.DoubleClick += new System.EventHandler(this.lstIndicator_DoubleClick);
			// 
			// lblSelectIndicator
			// 
			this.lblSelectIndicator.Location = new System.Drawing.Point(8, 58);
			this.lblSelectIndicator.Name = "lblSelectIndicator";
			this.lblSelectIndicator.Size = new System.Drawing.Size(88, 16);
			this.lblSelectIndicator.TabIndex = 12;
			this.lblSelectIndicator.Text = "Select Indicator:";
			// 
			// colorToolbarColor
			// 
			this.colorToolbarColor.Color = System.Drawing.Color.Blue;
			this.colorToolbarColor.Location = new System.Drawing.Point(232, 32);
			this.colorToolbarColor.Name = "colorToolbarColor";
			this.colorToolbarColor.Size = new System.Drawing.Size(120, 24);
			this.colorToolbarColor.TabIndex = 12;
			this.colorToolbarColor.ColorChanged += new System.EventHandler(this.colorToolbarColor_ColorChanged);
			// 
			// cmdDefaults
			// 
			this.cmdDefaults.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.cmdDefaults.Location = new System.Drawing.Point(8, 347);
			this.cmdDefaults.Name = "cmdDefaults";
			this.cmdDefaults.Size = new System.Drawing.Size(80, 24);
			this.cmdDefaults.TabIndex = 94;
			this.cmdDefaults.Text = "Defaults...";
			this.cmdDefaults.Click += new System.EventHandler(this.cmdDefaults_Click);
			// 
			// toolbarPanel
			// 
			this.toolbarPanel.Controls.Add(this.btMoveDown);
			this.toolbarPanel.Controls.Add(this.btMoveUp);
			this.toolbarPanel.Controls.Add(this.label2);
			this.toolbarPanel.Controls.Add(this.btRemove);
			this.toolbarPanel.Controls.Add(this.btAdd);
			this.toolbarPanel.Controls.Add(this.lblToolbarColor);
			this.toolbarPanel.Controls.Add(this.colorToolbarColor);
			this.toolbarPanel.Controls.Add(this.txtToolbarAbbrev);
			this.toolbarPanel.Controls.Add(this.lblToolbarAbbrev);
			this.toolbarPanel.Controls.Add(this.lstToolbar);
			this.toolbarPanel.Location = new System.Drawing.Point(224, 32);
			this.toolbarPanel.Name = "toolbarPanel";
			this.toolbarPanel.Size = new System.Drawing.Size(363, 324);
			this.toolbarPanel.TabIndex = 95;
			// 
			// btMoveDown
			// 
			this.btMoveDown.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btMoveDown.Location = new System.Drawing.Point(236, 296);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(80, 24);
			this.btMoveDown.TabIndex = 99;
			this.btMoveDown.Text = "Move Down";
			this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
			// 
			// btMoveUp
			// 
			this.btMoveUp.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btMoveUp.Location = new System.Drawing.Point(96, 296);
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(80, 24);
			this.btMoveUp.TabIndex = 98;
			this.btMoveUp.Text = "Move Up";
			this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(95, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 97;
			this.label2.Text = "Favorites:";
			// 
			// btRemove
			// 
			this.btRemove.Location = new System.Drawing.Point(8, 113);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(80, 24);
			this.btRemove.TabIndex = 96;
			this.btRemove.Text = "<- Remove";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// btAdd
			// 
			this.btAdd.Location = new System.Drawing.Point(8, 72);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(80, 24);
			this.btAdd.TabIndex = 95;
			this.btAdd.Text = "Add ->";
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			// 
			// lblToolbarColor
			// 
			this.lblToolbarColor.Location = new System.Drawing.Point(232, 12);
			this.lblToolbarColor.Name = "lblToolbarColor";
			this.lblToolbarColor.Size = new System.Drawing.Size(64, 16);
			this.lblToolbarColor.TabIndex = 11;
			this.lblToolbarColor.Text = "Colour:";
			// 
			// txtToolbarAbbrev
			// 
			this.txtToolbarAbbrev.Location = new System.Drawing.Point(96, 32);
			this.txtToolbarAbbrev.MaxLength = 20;
			this.txtToolbarAbbrev.Name = "txtToolbarAbbrev";
			this.txtToolbarAbbrev.Size = new System.Drawing.Size(110, 20);
			this.txtToolbarAbbrev.TabIndex = 10;
			this.txtToolbarAbbrev.TextChanged += new System.EventHandler(this.txtToolbarAbbrev_TextChanged);
			// 
			// lblToolbarAbbrev
			// 
			this.lblToolbarAbbrev.Location = new System.Drawing.Point(94, 12);
			this.lblToolbarAbbrev.Name = "lblToolbarAbbrev";
			this.lblToolbarAbbrev.Size = new System.Drawing.Size(72, 16);
			this.lblToolbarAbbrev.TabIndex = 9;
			this.lblToolbarAbbrev.Text = "Abbreviation:";
			// 
			// lstToolbar
			// 
			this.lstToolbar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)));
			this.lstToolbar.IntegralHeight = false;
			this.lstToolbar.Location = new System.Drawing.Point(96, 72);
			this.lstToolbar.Name = "lstToolbar";
			this.lstToolbar.Size = new System.Drawing.Size(256, 220);
			this.lstToolbar.TabIndex = 14;
			this.lstToolbar.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstToolbar_DrawItem);
			this.lstToolbar.SelectedIndexChanged += new System.EventHandler(this.lstToolbar_SelectedIndexChanged);
			this.lstToolbar.GotFocus += new System.EventHandler(this.lstToolbar_GotFocus);
			this.lstToolbar.LostFocus += new System.EventHandler(this.lstToolbar_LostFocus);
			// 
			// argEditor
			// 
			this.argEditor.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.argEditor.AutoScroll = true;
			this.argEditor.DataSet = null;
			this.argEditor.Location = new System.Drawing.Point(10, 65);
			this.argEditor.MarkerChecked = false;
			this.argEditor.Name = "argEditor";
			this.argEditor.ShowMarkerOption = true;
			this.argEditor.ShowMarkerOutputs = false;
			this.argEditor.ShowOutputs = false;
			this.argEditor.Size = new System.Drawing.Size(339, 166);
			this.argEditor.TabIndex = 12;
			// 
			// FormInsertIndicator
			// 
			this.AcceptButton = this.cmdFinish;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(630, 385);
			this.Controls.Add(this.toolbarPanel);
			this.Controls.Add(this.cmdDefaults);
			this.Controls.Add(this.outerPanel);
			this.Controls.Add(this.cmdFinish);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdNext);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 420);
			this.Name = "FormInsertIndicator";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Indicator";
			this.tabControl.ResumeLayout(false);
			this.outerPanel.ResumeLayout(false);
			this.rightPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			this.bottomPanel.PerformLayout();
			this.leftPanel.ResumeLayout(false);
			this.leftPanel.PerformLayout();
			this.toolbarPanel.ResumeLayout(false);
			this.toolbarPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		//
		//	Handling state
		//
		bool IsIndicatorTab
		{
			// False in builder mode whatever tab is selected, so the insert-only controls stay
			// hidden there.
			get { return tabControl.SelectedTab == tabPageIndicator && _mode != InsertIndicatorMode.BuilderMode; } 
		}

		bool IsBuliderTab
		{
			get { return tabControl.SelectedTab == tabPageBuilder; }
		}

		bool IsToolbarTab
		{
			get { return tabControl.SelectedTab == tabPageToolbar; }
		}

		private System.Windows.Forms.Button cmdNext;
		private System.Windows.Forms.Button cmdFinish;
		private System.Windows.Forms.TabPage tabPageBuilder;
		private System.Windows.Forms.TabPage tabPageIndicator;
		private System.Windows.Forms.Splitter vertSplitter;
		private System.Windows.Forms.Panel leftPanel;
		private System.Windows.Forms.ComboBox lstCategories;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.ListBox lstIndicator;
		private System.Windows.Forms.Label lblSelectIndicator;
		private System.Windows.Forms.Panel rightPanel;
		private System.Windows.Forms.Splitter horzSplitter;
		private System.Windows.Forms.Panel bottomPanel;
		private System.Windows.Forms.TextBox _descriptionTextBox;
		private System.Windows.Forms.Panel outerPanel;

		//
		//	Okay/Cancel processing
		//
		
		private void cmdFinish_Click(object sender, System.EventArgs e)
		{
			// Only the Insert tab, which is index 0 outside builder mode, builds an indicator; a
			// failed build keeps the dialog open.
			if (tabControl.SelectedIndex == 0  &&  _mode != InsertIndicatorMode.BuilderMode)
			{
				if (!PopulateIndicator())
					return;
			}

			SaveDialogSettings(true);

			// Index 0 is the Insert tab, or the Builder tab in builder mode, and gives OK. Closing
			// from the Builder or Toolbar tab in the other modes gives Cancel, so no indicator
			// result is reported.
			if (tabControl.SelectedIndex == 0)
				this.DialogResult = DialogResult.OK;
			else
				this.DialogResult = DialogResult.Cancel;
		
			this.Close();
		}

		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.Button cmdCopy;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.Button cmdEdit;
		private System.Windows.Forms.Button cmdNew;
		private BelbeNix.BullScript.ArgumentEditor argEditor;
		private System.Windows.Forms.Button cmdDefaults;
		private System.Windows.Forms.Label lblCategory;
		private System.Windows.Forms.Panel toolbarPanel;
		private System.Windows.Forms.Button btMoveDown;
		private System.Windows.Forms.Button btMoveUp;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btRemove;
		private System.Windows.Forms.Button btAdd;
		private BelbeNix.Controls.ColorBox colorToolbarColor;
		private System.Windows.Forms.Label lblToolbarColor;
		private System.Windows.Forms.TextBox txtToolbarAbbrev;
		private System.Windows.Forms.Label lblToolbarAbbrev;
		private System.Windows.Forms.TabPage tabPageToolbar;
		private System.Windows.Forms.ListBox lstToolbar;

		private void cmdNext_Click(object sender, System.EventArgs e)
		{
			// This button reads Next on the Insert tab and Apply on the Toolbar tab; it is hidden
			// on the Builder tab.
			if (tabControl.SelectedTab == tabPageIndicator)
				Next();
			else if (tabControl.SelectedTab == tabPageToolbar)
				Apply();
		}
		
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		
		/// <summary>
		/// Builds the plot or ribbon first, then opens the matching properties dialog on it. Only
		/// OK in that dialog saves the settings and closes this one with OK; otherwise this dialog
		/// stays open.
		/// </summary>
		private void Next()
		{
			if (! PopulateIndicator())
				return;

			DialogResult result = DialogResult.Cancel;

			if (RibbonPane != null)
			{
				using (RibbonProperties form = new RibbonProperties())
				{
					form.RibbonPane = RibbonPane;
					result = form.ShowDialog(this);
				}
			}
			else
			using (IndicatorProperties form = new IndicatorProperties())
			{
				form.InitialSetup = true;
				form.ShowParamTabFirst = true;
				form.Indicator = IndicatorPlot;
				result = form.ShowDialog(this);
			}

			if (result == DialogResult.OK)
			{
				SaveDialogSettings(true);
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void Apply()
		{
			// Writes the favorites and refreshes the main window's indicator toolbar without
			// closing the dialog.
			if (FavoritesChanged)
			{
				SaveFavorites();
				_appRoot.FormMDI.UpdateIndicatorsToolbar();
			}
		}

		//
		//	Indicator/Category background
		//

		private bool CategoryContainsFormula(object category, Formula formula)
		{
			if (category == null)
				return false;
			
			// An attribute entry matches through HasAttribValue with "Other" as the fallback
			// value, the same fallback the category list passes to Parser.UniqueValues. An
			// AttribValue with an empty Attribute falls through to the name checks below, using
			// its Value.
			if (category is AttribValue)
			{
				AttribValue avPair = (AttribValue)category;
				if (avPair.Attribute.Length > 0)
				{
					string attribute = avPair.Attribute;
					string value = avPair.Value;
					return formula.HasAttribValue(value, attribute, "Other");
				}
			}

			// Fixed categories match by name; the "-" separator and unknown names match nothing.
			// Ribbons are recognised here by Formula.Target, while PopulateIndicator checks the
			// target attribute.
			switch (category.ToString())
			{
				case "All Indicators":
					return true;
				case "Favorites":
					return IsFavorite(formula);
				case "Custom Indicators":
					return formula.FormulaType == FormulaType.CustomIndicator;
				case "All Ribbons":
					return formula.Target == "ribbon";
				case "Indicators with Markers":
					return formula.HasMarker;
				default:
					return false;
			}
		}

		private void PopulateIndicatorList()
		{
			object category = lstCategories.SelectedItem;

			ArrayList items = new ArrayList();
			// Entries whose key differs from the formula's Description are skipped, and only
			// indicator and custom indicator formulas are listed.
			foreach (string name in Parser.Formulae)
			{
				Formula formula = Parser[name];
				if (formula.Description == name)
				{
					if (formula.FormulaType == FormulaType.IndicatorFormula  ||  formula.FormulaType == FormulaType.CustomIndicator)
					{
						if (CategoryContainsFormula(category, formula))
						{
							items.Add(formula);
						}
					}
				}
			}
			object[] sorted = (object[])items.ToArray(typeof(System.Object));
			lstIndicator.Items.Clear();
			// lstIndicator is Sorted, so the displayed order follows the formulas' ToString and
			// not the order of Parser.Formulae.
			lstIndicator.Items.AddRange(sorted);

			// Selecting index 0 updates the rest of the form through
			// lstIndicator_SelectedIndexChanged. With an empty list the update runs directly, so
			// that Edit, Delete and Copy are disabled.
			if (lstIndicator.Items.Count > 0)
				lstIndicator.SelectedIndex = 0;
			else
				UpdateForCurrentFormula();
		}
		
		private Formula SelectedFormula
		{
			get
			{
				if (lstIndicator.SelectedIndex == -1)
					return null;
				else
					return (Formula)lstIndicator.Items[lstIndicator.SelectedIndex];
			}
		}

		private void txtSearch_TextChanged(object sender, System.EventArgs e)
		{
			if (_suppressSearchChanged)
				return;

			// Autocomplete: FindString picks the first item starting with the typed text, and
			// selecting it rewrites the box with the full name. The text after the original caret
			// is then highlighted. Typing "Mov" with "Moving Average" listed gives "Moving
			// Average" with "ing Average" selected, so the next keystroke replaces the completion.
			int origSelStart = txtSearch.SelectionStart;
			int index = lstIndicator.FindString(txtSearch.Text);
			if (index != -1)
				lstIndicator.SelectedIndex = index;

			if (origSelStart != -1)
			{
				txtSearch.SelectionStart = origSelStart;
				txtSearch.SelectionLength = txtSearch.Text.Length - origSelStart;
			}
		}

		private void txtSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Backspace and Delete first remove the highlighted span with the search suppressed,
			// so that removing it does not complete the same name again. With "Moving", selection
			// start 3 and length 2, off is 3 and len is 2, which leaves "Movg" with the caret at
			// 3.
			if (e.KeyCode == System.Windows.Forms.Keys.Back || e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				_suppressSearchChanged = true;

				int off = Math.Min(txtSearch.SelectionStart, txtSearch.SelectionStart+txtSearch.SelectionLength);
				int len = Math.Max(txtSearch.SelectionStart, txtSearch.SelectionStart+txtSearch.SelectionLength) - off;

				txtSearch.Text = txtSearch.Text.Remove(off, len);
				txtSearch.SelectionStart = off;
				txtSearch.SelectionLength = 0;

				_suppressSearchChanged = false;
			}
		}

		private void lstIndicator_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateForCurrentFormula();
		}

		private void UpdateForCurrentFormula()
		{
			Formula formulaObj = SelectedFormula;

			if (SelectedFormula != null)
			{
				// The search text is replaced with the formula's full name with the search
				// suppressed, so this does not start another search.
				_suppressSearchChanged = true;
				txtSearch.Text = formulaObj.Description;
				_suppressSearchChanged = false;
				string description = formulaObj.Attributes["description"];
				if (description == null)
					description = "";
				// The citation is preceded by a blank line only when there is a description.
				// Description "A" with citation "B" gives "A", a blank line, then "B"; with no
				// description the result is just "B".
				string citation = formulaObj.Attributes["citation"];
				if (citation != null)
				{
					if (description != null  &&  description.Length > 0)
						citation = "\r\n\r\n" + citation;
				}
				else
				{
					citation = "";
				}
				_descriptionTextBox.Text = description + citation;

				UpdateArgumentList();
			}

			// Read-only formulas can be copied but not edited or deleted; with no selection all
			// three buttons are disabled. The && means formulaObj is read only when it is not
			// null.
			bool isFormula = (SelectedFormula != null);
			cmdEdit.Enabled = isFormula  &&  ! formulaObj.ReadOnly;
			cmdDelete.Enabled = isFormula  &&  ! formulaObj.ReadOnly;
			cmdCopy.Enabled = isFormula;
		}
		
		private void PopulateCategoryList()
		{
			PopulateCategoryList(null);
		}

		private void PopulateCategoryList(Formula selectedFormula)
		{
			if (! _ignoreCatChanges)
			{
				_ignoreCatChanges = true;

				object oldCat = lstCategories.SelectedItem;
				ArrayList items = new ArrayList();
				// On the first fill the combo box is empty, so the category saved by
				// SaveDialogSettings is used. A value of the form "attribute|value" becomes an
				// AttribValue and anything else stays a plain name; a missing value or the
				// separator falls back to All Indicators.
				if (oldCat == null)
				{
					string lastCat = Registry.GetSetting("Last Category", null);
					if (lastCat == null  ||  lastCat== "-")
						lastCat = "All Indicators";

					if (lastCat.IndexOf("|") >= 0)
					{
						string[] parts = lastCat.Split('|');
						oldCat = new AttribValue(parts[0], parts[1]);
					}
					else
						oldCat = lastCat;
				}

				// The five fixed categories always come first, in this order.
				items.Add("All Indicators");
				items.Add("Favorites");
				items.Add("All Ribbons");
				items.Add("Custom Indicators");
				items.Add("Indicators with Markers");

				// For each of the category and author attributes, a separator and then one entry
				// per distinct value are added, but only when there are at least two values. The
				// values are ordered by LastItemComparer with "Other".
				foreach (string attribute in new string[] {"category", "author"})
				{
					System.Collections.IDictionary dict = Parser.UniqueValues(attribute, "Other");
					ArrayList values = new ArrayList(dict.Keys);

					if (values.Count > 1)
					{
						items.Add("-");
						values.Sort(new Utils.LastItemComparer("Other"));

						foreach (string value in values)
						{
							items.Add(new AttribValue(attribute, value, (int)dict[value]));
						}
					}
				}
				
				// Clearing the items drops the selection, so the old category is held in oldCat
				// and matched back through Equals below.
				lstCategories.Items.Clear();
				object[] sorted = (object[])items.ToArray(typeof(System.Object));
				
				lstCategories.Items.AddRange(sorted);

				// Attempt to select formula's category, if we have a formula
				bool selectCategory = false;
				// When a formula is given, the old category is kept only if it contains that
				// formula; with no formula, the old category is always reselected.
				if (selectedFormula != null)
					selectCategory = CategoryContainsFormula(oldCat, selectedFormula);

				if (selectCategory || (selectedFormula == null && oldCat != null))
				{
					lstCategories.SelectedItem = oldCat;
				}
				else
				{
					// Otherwise the formula's own value for the same attribute is chosen: a new
					// formula with category "Trend" moves the view from "category|Oscillators" to
					// "category|Trend". If the formula has no such value, or the old category was
					// a fixed one, All Indicators is used.
					object defCategory = "All Indicators";
					if (oldCat is AttribValue  &&  selectedFormula != null)
					{
						// Figure out the one this formula WILL go under if we
						// don't preserve the current selection
						string attribute = ((AttribValue)oldCat).Attribute;
						string[] values = selectedFormula.AttributeValues(attribute, null);
						if (values.Length > 0)
							defCategory = new AttribValue(attribute, values[0]);
					}

					lstCategories.SelectedItem = defCategory;
				}

				// If the wanted entry is not in the rebuilt list, nothing ends up selected and the
				// first entry is taken instead.
				if (lstCategories.SelectedIndex == -1  &&  lstCategories.Items.Count > 0)
					lstCategories.SelectedIndex = 0;

				// The indicator list is refilled for the final category before the guard is
				// released.
				this.PopulateIndicatorList();

				_ignoreCatChanges = false;
			}
		}

		/// <summary>
		/// Returns true for the fixed categories other than Favorites.
		/// </summary>
		public bool SpecialCategory(string catName)
		{
			if (catName == "All Indicators" || catName == "Custom Indicators" || catName == "All Ribbons" || catName == "Indicators with Markers")
				return true;
			else
				return false;
		}
		
		private void lstCategories_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The separator cannot stay selected: choosing it restores the last real category and
			// nothing is refilled. Until a real category has been recorded, the selection is left
			// as it is.
			if (lstCategories.Items[lstCategories.SelectedIndex].ToString() != "-")
			{
				PopulateIndicatorList();
				_lastCatgSelection = lstCategories.SelectedIndex;
			}
			else
			{
				if (_lastCatgSelection > -1)
					lstCategories.SelectedIndex = _lastCatgSelection;
			}
		}

		/// <summary>
		/// Categories are owner-drawn so that each "-" entry appears as a horizontal rule across
		/// the middle of the item, inset 3 pixels from each side, instead of as text.
		/// </summary>
		private void lstCategories_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;

			e.DrawBackground();

			if (e.Index != -1)
			{
				string text = lstCategories.Items[e.Index].ToString();
				if (text == "-")
				{
					int y = e.Bounds.Top + e.Bounds.Height / 2;

					using (Pen pen = new Pen(e.ForeColor))
						g.DrawLine(pen, e.Bounds.Left + 3, y, e.Bounds.Right - 3, y);
				}
				else
				{
					using (SolidBrush brush = new SolidBrush(e.ForeColor))
						g.DrawString(text, e.Font, brush, e.Bounds);
				}
			}

			e.DrawFocusRectangle();
		}
		//
		//	Favorites
		//
		public bool FavoritesChanged
		{
			get
			{
				return _favoritesChanged;
			}
		}

		/// <summary>
		/// Membership is tested by formula Name in _favorites; null counts as not a favorite.
		/// </summary>
		private bool IsFavorite(Formula formula)
		{
			if (formula == null)
				return false;

			return _favorites.ContainsKey(formula.Name);
		}

		private void SetFavorite(Formula formula, bool isFavorite)
		{
			if (formula == null)
				throw new ArgumentNullException("formula");

			// A call that would not change membership returns without touching the lists or the
			// changed flag.
			if (IsFavorite(formula) == isFavorite)
				return;	// already done

			if (isFavorite)
			{
				// A new favorite gets an abbreviation from FavIcon.MakeAbbrevLabel and a blue
				// colour, and is appended to the end of the toolbar list and selected.
				_favorites[formula.Name] = new FavIcon(FavGroup.Indicators, formula.Name, formula.Name, FavIcon.MakeAbbrevLabel(formula.Name), Color.Blue);
				lstToolbar.Items.Add(formula);
				lstToolbar.SelectedItem = formula;
			}
			else
			{
				_favorites.Remove(formula.Name);
				lstToolbar.Items.Remove(formula);
			}

			_favoritesChanged = true;
		}

		/// <summary>
		/// Moves the favorite to the new key, renames it and rebuilds its abbreviation, then
		/// reloads the colour and abbreviation controls. An old name that is not a favorite is
		/// ignored.
		/// </summary>
		private void RenameFavorite(string oldName, string newName)
		{
			if (oldName == null)
				throw new ArgumentNullException("oldName");

			if (newName == null)
				throw new ArgumentNullException("newName");

			if (! _favorites.ContainsKey(oldName))
				return;	// already done

			FavIcon fav = (FavIcon)_favorites[oldName];
			_favorites.Remove(oldName);
			_favorites[newName] = fav;
			fav.Name = newName;
			fav.MakeAbbrevLabel();
			_favoritesChanged = true;
			UpdateFavSettings();
		}

		private void chkFavorites_CheckedChanged(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Builds the name-keyed table from the registry; PopulateToolbarList fills the toolbar
		/// list separately.
		/// </summary>
		private void LoadFavoritesLists()
		{
		    FavIconCollection favs = FavIconCollection.LoadFromRegistry(FavGroup.Indicators);
			
			_favorites = new Hashtable();
			foreach (FavIcon fav in favs)
			    _favorites[fav.Name] = fav;
			
		    _favoritesChanged = false;
		}
		
		/// <summary>
		/// The saved order is lstToolbar's order. An item is written only if it still has a FavIcon
		/// and its name is still in Parser.FormulaDict. Any exception is reported in a message box
		/// rather than passed on.
		/// </summary>
		private void SaveFavorites()
		{
			try
			{
			    FavIconCollection favs = new FavIconCollection();
			    foreach (object item in lstToolbar.Items)
			    {
			        if (item is Formula)
			        {
			            Formula formula = (Formula) item;
						if (_favorites[formula.Name] != null  &&  Parser.FormulaDict.Contains(formula.Name))
			                favs.Add((FavIcon)_favorites[formula.Name]);
			        }
			    }
			    
			    favs.SaveToRegistry(FavGroup.Indicators);
			}
			catch (Exception e)
			{
				MessageBox.Show("Could not save changes to favorites:\r\n" + e.Message, Preferences.AppName,
			        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// The abbreviation and colour controls are enabled only while the selected toolbar item
		/// has a FavIcon; with nothing selected they are disabled and keep their last values.
		/// </summary>
		private void UpdateFavSettings()
		{
		    _suppressFavChange = true;

		    FavIcon fav = SelectedFavIcon;
		    colorToolbarColor.Enabled = txtToolbarAbbrev.Enabled = (fav != null);
		    
		    if (fav != null)
		    {
		        colorToolbarColor.Color = fav.Color;
		        txtToolbarAbbrev.Text = fav.Label;
		    }
		    
		    _suppressFavChange = false;
		}

		/// <summary>
		/// The FavIcon for the selected toolbar formula, or null when nothing is selected or the
		/// formula has no entry in _favorites.
		/// </summary>
		FavIcon SelectedFavIcon
		{
		    get
			{
				if (lstToolbar.SelectedIndex < 0)
					return null;

				if (! _favorites.Contains(((Formula)lstToolbar.SelectedItem).Name))
					return null;

				return (FavIcon)_favorites[((Formula)lstToolbar.SelectedItem).Name];
			}
		}
		
		/// <summary>
		/// Edits go straight into the selected FavIcon and mark favorites as changed; they reach
		/// the registry only on Apply or when the dialog saves its settings.
		/// </summary>
		private void txtToolbarAbbrev_TextChanged(object sender, System.EventArgs e)
		{
		    if (_suppressFavChange)
		        return;
		        
		    FavIcon fav = SelectedFavIcon;
		    if (fav != null)
		    {
		        fav.Label = txtToolbarAbbrev.Text;
		        _favoritesChanged = true;
		    }
		}

		/// <summary>
		/// Works the same way as the abbreviation handler, for the colour.
		/// </summary>
		private void colorToolbarColor_ColorChanged(object sender, System.EventArgs e)
		{
		    if (_suppressFavChange)
		        return;
		        
		    FavIcon fav = SelectedFavIcon;
		    if (fav != null)
		    {
		        fav.Color = colorToolbarColor.Color;
		        _favoritesChanged = true;
		    }
		}

		//
		//	Toolbar customization
		//
		
		private void PopulateToolbarList()
		{
		    // Favorites are read from the registry again here. Names the parser does not know, and
		    // formulas of other types, are left off the list although they remain in _favorites,
		    // so SaveFavorites leaves them out.
		    FavIconCollection favs = FavIconCollection.LoadFromRegistry(FavGroup.Indicators);

			foreach (FavIcon fav in favs)
			{
 			    if (Parser[fav.Name] != null)
			    {
					Formula formula = Parser[fav.Name];
			        if(formula.FormulaType == FormulaType.IndicatorFormula  ||  formula.FormulaType == FormulaType.CustomIndicator)
			            lstToolbar.Items.Add(formula);
			    }
			}
			
			if (lstToolbar.Items.Count > 0)
			    lstToolbar.SelectedIndex = 0;
		}
		
		private void lstToolbar_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		    UpdateFavSettings();

		    // Move Up needs an index above 0 and Move Down an index before the last. With an empty
		    // list the index is -1 and Count-1 is also -1, so both are disabled.
		    btMoveUp.Enabled = lstToolbar.SelectedIndex > 0;
		    btMoveDown.Enabled = (lstToolbar.SelectedIndex != lstToolbar.Items.Count - 1);
		}

		//
		//	Argument Entry
		//
		
		private void cmdNew_Click(object sender, System.EventArgs e)
		{
			// The helper gets a suggested unused name and an empty script. After OK, the formula
			// is read back from Parser under the name the helper returns and is marked as a custom
			// indicator before it is written.
			using (ScriptHelper frmScript = new ScriptHelper())
			{
				frmScript.Parser = Parser;
				frmScript.ScriptName = Parser.SuggestFormulaName("Indicator");
				frmScript.Script = "";
				frmScript.ShowName = true;
				frmScript.WholeFormula = true;

				frmScript.ShowDialog(this);

				if (frmScript.DialogResult == DialogResult.OK)
				{
					string name = frmScript.ScriptName;
					Formula newFormula = Parser[name];
					newFormula.FormulaType = FormulaType.CustomIndicator;

					// If the write fails, the script is offered on the clipboard, but the form is
					// still refreshed with the new formula.
					try
					{
						Parser.WriteScript(name);
					}
					catch (System.IO.IOException error)
					{
						ErrorSavingScript(error, frmScript.Script);
					}

					// The category list is rebuilt so that the shown category contains the new
					// formula, which is then selected by exact name and loaded into the argument
					// editor.
					PopulateCategoryList(newFormula);
					lstIndicator.SelectedIndex = lstIndicator.FindStringExact(name);

					SaveDialogSettings(false);
					UpdateArgumentList();
				}
			}
		}

		private void ErrorSavingScript(Exception e, string script)
		{
			string msg = "The script could not be saved. Reason:\r\n" + e.Message;
			try
			{
				// Passing true keeps the data on the clipboard after the application exits. If
				// this call fails, the message is shown without the clipboard note.
				Clipboard.SetDataObject(script, true);
				msg += "\r\n\r\nA copy of your script has been copied to the clipboard,\r\n" +
					"so that you haven't lost it completely. Paste this into another\r\n" +
					"program immediately.";
			}
			catch {}	// don't know what happened, don't care

			MessageBox.Show(msg, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	
		private void cmdEdit_Click(object sender, System.EventArgs e)
		{
			Formula oldFormula = SelectedFormula;

			if (oldFormula == null)
				return;

			// If CheckPassword refuses, nothing is opened.
			if (! oldFormula.CheckPassword(this))
				return;
				
			// Description is the name passed later to DeleteScript and DeleteCustomDefaults, while
			// favorites are renamed by Name.
			string oldScript = oldFormula.Script;
			string oldName = oldFormula.Description;
			
			using (ScriptHelper frmScript = new ScriptHelper())
			{
				frmScript.Parser = Parser;
				frmScript.ScriptName = oldFormula.Name;
				frmScript.OriginalName = oldFormula.Name;
				frmScript.Script = oldScript;
				frmScript.ShowName = true;
				frmScript.WholeFormula = true;

				frmScript.ShowDialog(this);
			
				if (frmScript.DialogResult == DialogResult.OK)
				{
					string name = frmScript.ScriptName;
					Formula newFormula = Parser[name];
					newFormula.FormulaType = FormulaType.CustomIndicator;
						
					try
					{
						Parser.WriteScript(name);
					}
					catch (System.IO.IOException error)
					{
						ErrorSavingScript(error, frmScript.Script);
					}

					// When the name has changed, the old script and its saved defaults are
					// removed; a failure here only warns, because the new script has already been
					// written. When the name is unchanged, the saved custom defaults are still
					// deleted.
					if (oldName != null  &&  oldName != name)
					{
						try
						{
							Parser.DeleteScript(oldName);
							IndicatorDefaults.DeleteCustomDefaults(oldName);
						}
						catch (System.IO.IOException error)
						{
							MessageBox.Show("The old version of this formula could not be removed.\r\n\r\n" +
								"Reason:\r\n" + error.Message, Preferences.AppName,
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}
					else					
						IndicatorDefaults.DeleteCustomDefaults(oldName);

					// Favorites follow a rename, so the toolbar keeps the edited formula.
					if (frmScript.OriginalName != frmScript.ScriptName)
						RenameFavorite(frmScript.OriginalName, frmScript.ScriptName);

					PopulateCategoryList(newFormula);
					lstIndicator.SelectedIndex = lstIndicator.FindStringExact(name);

					SaveDialogSettings(false);
					UpdateArgumentList();
				}
			}
		}
		
		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			Formula formula = SelectedFormula;
			if (formula == null)
				return;

			DialogResult result = MessageBox.Show(
				"Are you sure you want to delete the indicator:\r\n" + formula.Description,
				Preferences.AppName, 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				
			if (result == DialogResult.Cancel)
				return;

			try
			{
				// RemoveFormula runs first: if other formulas depend on this one it throws
				// ParseException, nothing else is changed, and the message lists each dependant
				// from NeededBy.
				Parser.RemoveFormula(formula.Name);
				int index = lstIndicator.SelectedIndex;
				lstIndicator.Items.Remove(formula);

				if (IsFavorite(formula))	// remove from fav list
					SetFavorite(formula, false);
					
				Parser.DeleteScript(formula.Description);
				IndicatorDefaults.DeleteCustomDefaults(formula.Description);
				// The category list is rebuilt because the attribute values may have changed, and
				// the rebuild refills the indicator list.
				PopulateCategoryList();

				// The old position is then selected again, moving up one if the last item was
				// deleted. Deleting index 4 of 5 leaves 4 items and selects index 3; deleting
				// index 1 selects the item that followed it.
				if (lstIndicator.Items.Count == index)
					index--;
				
				if (index < lstIndicator.Items.Count)
					lstIndicator.SelectedIndex = index;
			}
			catch (ParseException)
			{
				string message = "";
				foreach (Formula neededBy in formula.NeededBy)
					message += "\r\n* " + neededBy.Description;
				MessageBox.Show("The formula could not be removed, because these formulae depend on it:" + message,
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (System.IO.IOException error)
			{
				MessageBox.Show("The formula could not be removed.\r\n\rReason:\r\n" + error.Message,
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
		
		private void cmdCopy_Click(object sender, System.EventArgs e)
		{
			Formula oldFormula = SelectedFormula;
			if (oldFormula == null)
				return;

			if (! oldFormula.CheckPassword(this))
				return;

			using (ScriptHelper frmScript= new ScriptHelper())
			{
				frmScript.Parser = Parser;
				// The copy is offered a fresh name derived from the original's Description,
				// together with the same script, and unlike Edit no OriginalName is set.
				frmScript.ScriptName = Parser.SuggestFormulaName(oldFormula.Description);
				frmScript.Script = oldFormula.Script;
				frmScript.ShowName = true;
				frmScript.WholeFormula = true;

				frmScript.ShowDialog(this);

				if (frmScript.DialogResult == DialogResult.OK)
				{
					string name = frmScript.ScriptName;
					Formula newFormula = Parser[name];
					newFormula.FormulaType = FormulaType.CustomIndicator;

					try
					{
						Parser.WriteScript(name);
					}
					catch (System.IO.IOException error)
					{
						ErrorSavingScript(error, frmScript.Script);
					}

					PopulateCategoryList(newFormula);
					lstIndicator.SelectedIndex = lstIndicator.FindStringExact(name);

					SaveDialogSettings(false);
					UpdateArgumentList();
				}
			}
		}
	
		private void SaveDialogSettings(bool dialogClosing)
		{
			Registry.SaveSetting("Last Indicator", txtSearch.Text);

			object category = lstCategories.SelectedItem;
			if (category == null)
				category = "";
			
			// An attribute category is saved as "attribute|value", the form that
			// PopulateCategoryList splits on '|' when it reads the setting back.
			if (category is AttribValue)
				category = ((AttribValue)category).Attribute + "|" + ((AttribValue)category).Value;
			
			Registry.SaveSetting("Last Category", category.ToString());

			// The marker choice is stored only when the dialog is closing and the editor shows the
			// marker option. Favorites are saved on every call if they have changed.
			if (dialogClosing && argEditor.MarkerOptionVisible)
				Registry.SaveSetting("Show Markers", argEditor.MarkerChecked);

			if (FavoritesChanged)
				SaveFavorites();
		}

		private void UpdateArgumentList()
		{
			Formula formula = SelectedFormula;
			// In builder mode, or when nothing is selected, the editor is left unchanged.
			if (_mode != InsertIndicatorMode.BuilderMode  &&  formula != null)
			{
				_suppressFavChange = true;

				argEditor.Parser = this.Parser;
				argEditor.Formula = formula;
				
				object[] args = argEditor.Arguments;
				for (int i = 0; i < args.Length; i++)
				{
					// Date arguments whose year is 1753 are placeholders. They become the chart's
					// pointer date when one is set with a later year, and otherwise a date derived
					// from the script.
					if (args[i] is DateTime  &&  ((DateTime)args[i]).Year == 1753)
					{
						if (_appRoot.pointerDate > DateTime.MinValue && _appRoot.pointerDate.Year > 1753)
						{
							args[i] = _appRoot.pointerDate;
						}
						else
						{
							// With spaces removed, the first "date(1,1,N)" in the script gives
							// today minus N days when N parses and is above 1: "x := date(1, 1,
							// 30)" yields today minus 30 days. Every other case, including N of 1,
							// gives today.
							string script = argEditor.Formula.Script.Replace(" ", "");
							bool daysDateSet = true;
							var seachAutoDate = "date(1,1,";
							int index = script.IndexOf(seachAutoDate);
							if (index > -1)
							{
								var days = 0;
								script = script.Substring(index + seachAutoDate.Length);
								script = script.Substring(0, script.IndexOf(")"));
								if (int.TryParse(script, out days) && days > 1)
								{
									args[i] = DateTime.Today.AddDays(-days);
									daysDateSet = false;
								}
							}

							if (daysDateSet)
							{
								args[i] = DateTime.Today;
							}
						}
					}
				}

				// The prepared arguments pass through LoadCustomDefaults before being written back
				// to the editor. Defaults is enabled on the Insert tab, or on other tabs when the
				// formula has arguments.
				IndicatorDefaults.LoadCustomDefaults(formula, args);
				argEditor.Arguments = args;
				cmdDefaults.Enabled = IsIndicatorTab || args.Length > 0;

				_suppressFavChange = false;
			}
		}
		
		private void PopulateDataSets()
		{
			if (_mode == InsertIndicatorMode.BuilderMode || _appRoot.SelectedChart == null)
				return;

			DataSetCollection dataSets = _appRoot.SelectedChart.DisplayOrderDataSets;

			// A data set choice is offered only when the chart shows more than one. The primary
			// data set is preselected if it is among them; otherwise the first in display order
			// is.
			if (dataSets.Count > 1)
			{
				argEditor.DataSets = dataSets;
				if (dataSets.Contains(_appRoot.SelectedChart.PrimaryDataSet))
				{
					argEditor.DataSet = _appRoot.SelectedChart.PrimaryDataSet;
				}
				else
				{
					argEditor.DataSet = dataSets[0];
				}
			}
		}
		
		//
		//	Formula processing
		//
		private bool PopulateIndicator()
		{
			// Both results are cleared first, so a failed call leaves neither set.
			_ribbon = null;
			_indicatorPlot = null;

			object[] args = argEditor.Arguments;

			Formula formula = SelectedFormula;

			if (formula == null)
			{
				DialogResult result = MessageBox.Show("Please select an indicator first.\r\n\r\n" +
					"If no indicators are visible, try changing\r\nthe category to \"All Indicators\".", 
					Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
				// Cancel in this prompt closes the whole dialog with Cancel; OK returns to the
				// dialog.
				if (result == DialogResult.Cancel)	// close dialog
				{
					this.DialogResult = DialogResult.Cancel;
					this.Close();
				}

				return false;
			}

			// ValidateArgs returns a message for unacceptable arguments, or null when they are
			// acceptable.
			string problem = argEditor.ValidateArgs();
			if (problem != null)
			{
				MessageBox.Show(problem, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			StringDictionary attributes = formula.Attributes;
			// A target attribute of "ribbon", in any letter case, builds a ribbon pane. Everything
			// else builds a blue indicator plot for the chosen data set taken as an
			// IntervalDataSet.
			if (attributes.ContainsKey("target")  &&  attributes["target"].ToLower() == "ribbon")
			{
				_ribbon = IndicatorBuilder.BuildRibbonPane(formula, args,
					Parser, _appRoot.SelectedChart, argEditor.DataSet as IntervalDataSet);
			}
			else
			{
				Color color = Color.Blue;

				IndicatorPlot indicator = IndicatorBuilder.BuildIndicator(
					formula, args,
					Parser, _appRoot.SelectedChart, argEditor.DataSet as IntervalDataSet, 
					color); 
				if (indicator == null)
					return false;

				// With markers unchecked, every marker of the new plot is hidden before the plot
				// is kept.
				if (!argEditor.MarkerChecked)
				{
					indicator.HideAllMarkers();
				}

				_indicatorPlot = indicator;
			}

			return true;
		}

		private DefaultList GetDefaultList()
		{
			DefaultList defaultList = new DefaultList();

			// The list is empty when no plot was built, which includes a ribbon or a failed build.
			// Otherwise it holds the period under the formula's registry path and, for each plot,
			// its visibility under "path\plotName". Styled plots add colour, plot style and line
			// width, each paired with its factory default.
			if (_indicatorPlot == null)
				return defaultList;

			string path = _indicatorPlot.FormulaDataSet.Formula.RegPath;
			// This value serves as the period when the data set has no ScriptAdjuster.
			Period indPeriod = unchecked((Period) (-1) );
			
			if (_indicatorPlot.FormulaDataSet.ScriptAdjuster != null)
				indPeriod = _indicatorPlot.FormulaDataSet.ScriptAdjuster.Period;
			
			defaultList.AddDefault(path, path, "", Setting.Period, indPeriod,
				_indicatorPlot.GetFactoryDefaultSetting(Setting.Period));

			foreach (Plot plot in _indicatorPlot.Plots)
			{
				string plotName = plot.GetPlotName();

				string key = path + @"\" + plotName;
				defaultList.AddDefault(key, key, plotName, Setting.Visible,
					plot.Visible, plot.GetFactoryDefaultSetting(Setting.Visible));

				if (plot is StyledPlot)
				{
					StyledPlot styledPlot = (StyledPlot)plot;

					defaultList.AddDefault(key, key, plotName, Setting.Color,
						styledPlot.Pen.Color, styledPlot.GetFactoryDefaultSetting(Setting.Color));
					defaultList.AddDefault(key, key, plotName, Setting.PlotStyle,
						styledPlot.PlotStyle, StyledPlot.DefaultPlotStyle);
					defaultList.AddDefault(key, key, plotName, Setting.LineWidth,
						styledPlot.Pen.Width, styledPlot.GetFactoryDefaultSetting(Setting.LineWidth));
				}
			}

			return defaultList;
		}
		
		private void DataSetChanged(object sender, System.EventArgs e)
		{
			// Keeps the editor's period matched to the chosen data set when that set is an
			// IntervalDataSet.
			if (argEditor.DataSet != null  &&  argEditor.DataSet is IntervalDataSet)
				argEditor.Period = ((IntervalDataSet)argEditor.DataSet).Period;
		}
		
		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Cancel and Next appear only on the Insert and Toolbar tabs; on other tabs Finish
			// reads OK and also handles Escape.
			cmdCancel.Visible = IsIndicatorTab || IsToolbarTab;
			cmdNext.Visible = IsIndicatorTab || IsToolbarTab;
			cmdNext.Text = IsIndicatorTab ? "Next" : "Apply";
			cmdFinish.Text = IsIndicatorTab ? "&Finish" : "&OK";
			CancelButton = IsIndicatorTab ? cmdCancel : cmdFinish;
			argEditor.Visible = IsIndicatorTab;
			_descriptionTextBox.Visible = IsIndicatorTab;

			cmdNew.Visible = IsBuliderTab;
			cmdEdit.Visible = IsBuliderTab;
			cmdCopy.Visible = IsBuliderTab;
			cmdDelete.Visible = IsBuliderTab;

			// The category, search and indicator controls on the left are shared by all tabs, and
			// only the right side changes. On the Toolbar tab, toolbarPanel takes rightPanel's
			// place in outerPanel.
			if (IsToolbarTab)
			{
				// Make toolbar controls
				Size catSize = lstCategories.Size;
				Size txtSize = txtSearch.Size;
				Size indSize = lstIndicator.Size;

				if (toolbarPanel.Parent != null)
					toolbarPanel.Controls.Remove(toolbarPanel);

				toolbarPanel.Visible = true;
				toolbarPanel.Location = rightPanel.Location;
				toolbarPanel.Dock = DockStyle.Right;

				if (outerPanel.Controls.Contains(rightPanel))
					outerPanel.Controls.Remove(rightPanel);
				outerPanel.Controls.Add(toolbarPanel);

				lstCategories.Size = catSize;
				txtSearch.Size = txtSize;
				lstIndicator.Size = indSize;
			}
			else
			{
				// Make insert/builder controls
				toolbarPanel.Visible = false;
				if (toolbarPanel.Parent == outerPanel)
					outerPanel.Controls.Remove(toolbarPanel);
				if (rightPanel.Parent != outerPanel)
				{
					outerPanel.Controls.Add(rightPanel);
					rightPanel.Dock = DockStyle.Right;
				}
			}

			// On the Builder and Toolbar tabs this button opens the parameter form instead of the
			// defaults form.
			cmdDefaults.Text = IsIndicatorTab ? "Defaults..." : "Parameters...";

			// Make buttons line up
			Point[] pts = new Point[] 
			{ 
				cmdCancel.Location,
				cmdFinish.Location,
				cmdNext.Location
			};

			// buttons, sorted left to right
			for (int i = 0; i < pts.Length; i++)
			{
				// A selection sort by X turns the three current button positions into slots
				// ordered from left to right, so the same three slots are reused whatever
				// positions earlier calls left. The designer values 338, 531 and 434 sort to 338,
				// 434 and 531.
				int smallest = i;
				for (int j = i+1; j < pts.Length; j++)
				{
					if (pts[smallest].X > pts[j].X)
						smallest = j;
				}

				if (smallest != i)
				{
					Point pt = pts[smallest];
					pts[smallest] = pts[i];
					pts[i] = pt;
				}
			}

			// With those slots, the Insert and Builder tabs place Cancel, Next and Finish from
			// left to right, and the Toolbar tab places Finish, Cancel and Apply.
			if (IsIndicatorTab)
			{
				cmdCancel.Location = pts[0];
				cmdNext.Location = pts[1];
				cmdFinish.Location = pts[2];
			}
			else if (IsBuliderTab)
			{
				cmdCancel.Location = pts[0];
				cmdNext.Location = pts[1];
				cmdFinish.Location = pts[2];
			}
			else if (IsToolbarTab)
			{
				cmdCancel.Location = pts[1];
				cmdNext.Location = pts[2];
				cmdFinish.Location = pts[0];
			}
		}

		private void txtToolbarAbbrev_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// An empty abbreviation is refused while the box is enabled; cancelling validation
			// keeps focus in the box.
			if (txtToolbarAbbrev.Enabled  &&  txtToolbarAbbrev.Text == "")
			{
				e.Cancel = true;
				MessageBox.Show("Abbrevion text can't be empty", Preferences.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void cmdDefaults_Click(object sender, System.EventArgs e)
		{
			if (tabControl.SelectedTab == tabPageIndicator)
			{
				// The plot is rebuilt from the current arguments so that the defaults form can
				// show its settings; if the build fails, the form receives an empty list.
				PopulateIndicator();
				using (IndicatorPlotDefaults form = new IndicatorPlotDefaults())
				{
					form.DefaultList = GetDefaultList();
					form.ArgumentEditor = argEditor;
					form.ShowDialog(this);
				}
			}
			else
			{
				ShowParameterForm();
			}
		}

		private void ShowParameterForm()
		{
			using (IndicatorPlotArguments form = new IndicatorPlotArguments())
			{
				// Borrow the ArgumentEditor for presentation
				ArgumentEditor argEditor = form.ArgumentEditor;
				argEditor.Period = this.argEditor.Period;
				argEditor.SelectedOutput = this.argEditor.SelectedOutput;
				argEditor.ShowMarkerOutputs = this.argEditor.ShowMarkerOutputs;

				argEditor.Parser = this.argEditor.Parser;
				argEditor.Formula = this.argEditor.Formula;
				argEditor.Arguments = this.argEditor.Arguments;

				// PopulateIndicator reads the dialog's own editor, so the defaults shown reflect
				// the arguments as they were before this form opened.
				PopulateIndicator();	// for this._indicatorPlot

				form.DefaultList = GetDefaultList();

				if (form.ShowDialog(this) == DialogResult.OK)
				{
					this.argEditor.Arguments = argEditor.Arguments;
				}
			}
		}

		private void lstIndicator_DoubleClick(object sender, EventArgs e)
		{
			// On the Builder tab a double-click edits the formula, or copies it when editing is
			// disabled. On the Insert tab it acts as Next. On the Toolbar tab it opens the
			// parameter form if that button is enabled.
			if (tabControl.TabPages[tabControl.SelectedIndex] == tabPageBuilder)
			{
				if (cmdEdit.Enabled)
					cmdEdit_Click(cmdEdit, EventArgs.Empty);
				else if (cmdCopy.Enabled)
					cmdCopy_Click(cmdCopy, EventArgs.Empty);
			}
			else if (tabControl.TabPages[tabControl.SelectedIndex] == tabPageIndicator)
			{
				Next();
			}
			else if (tabControl.TabPages[tabControl.SelectedIndex] == tabPageToolbar)
			{
				if (cmdDefaults.Enabled)
					cmdDefaults_Click(null, null);
			}
		}

		private void btMoveUp_Click(object sender, EventArgs e)
		{
			// lstToolbar_SelectedIndexChanged disables this button at index 0, so index-1 is not
			// negative when it is clicked.
			if (lstToolbar.SelectedIndex > -1)
			{
				object item = lstToolbar.SelectedItem;
				int index = lstToolbar.SelectedIndex;
				
				lstToolbar.Items.RemoveAt(index);
				lstToolbar.Items.Insert(index-1, item);
				lstToolbar.SelectedIndex = index - 1;

				// A reorder alone counts as a change, because the toolbar order is saved from
				// lstToolbar.
				_favoritesChanged = true;
			}
		}

		private void btMoveDown_Click(object sender, EventArgs e)
		{
			if (lstToolbar.SelectedIndex > -1  &&  lstToolbar.SelectedIndex != (lstToolbar.Items.Count-1))
			{
				object item = lstToolbar.SelectedItem;
				int index = lstToolbar.SelectedIndex;
				
				lstToolbar.Items.RemoveAt(index);
				lstToolbar.Items.Insert(index+1, item);
				lstToolbar.SelectedIndex = index + 1;

				_favoritesChanged = true;
			}
		}

		private void btAdd_Click(object sender, EventArgs e)
		{
			if (lstIndicator.SelectedItem == null || !(lstIndicator.SelectedItem is Formula))
				return;

			if (SelectedFormula != null)
			{
				// A formula that is not yet a favorite is added directly. For one that already is,
				// FormDuplicateIndicator produces a new formula, which is saved as a custom
				// indicator, selected in the list and then added as a favorite in its own right.
				if (_favorites[SelectedFormula.Name] == null)
				{
					SetFavorite(SelectedFormula, true);
				}
				else
				{
					// Duplicate!
					FormDuplicateIndicator form = new FormDuplicateIndicator();
					form.OriginalFormula = SelectedFormula;
					form.ShowDialog(this);
					if (form.DialogResult == DialogResult.OK)
					{
						Formula newFormula = form.NewFormula;
						newFormula.FormulaType = FormulaType.CustomIndicator;

						try
						{
							Parser.WriteScript(newFormula.Name);
						}
						catch (System.IO.IOException error)
						{
							ErrorSavingScript(error, newFormula.Script);
						}

						PopulateCategoryList(newFormula);
						lstIndicator.SelectedIndex = lstIndicator.FindStringExact(newFormula.Name);

						SetFavorite(SelectedFormula, true);
						SaveDialogSettings(false);
						UpdateArgumentList();
					}
				}
			}

			// When the Favorites category is shown, the indicator list is refilled to reflect the
			// change.
			if (lstCategories.SelectedItem != null && lstCategories.SelectedItem.ToString() == "Favorites")
				PopulateIndicatorList();
		}

		private void btRemove_Click(object sender, EventArgs e)
		{
			if (lstToolbar.SelectedItem == null)
				return;

			int index = lstToolbar.SelectedIndex;

			SetFavorite((Formula)lstToolbar.SelectedItem, false);

			// After removal the same position is selected again, or the one before it when the
			// last item was removed. Removing index 2 of 3 selects 1, and removing the only item
			// leaves -1, with no selection.
			lstToolbar.SelectedIndex = (index == lstToolbar.Items.Count) ? index-1 : index;

			if (lstCategories.SelectedItem != null && lstCategories.SelectedItem.ToString() == "Favorites")
				PopulateIndicatorList();
		}


		private void lstIndicator_DrawItem(object sender, DrawItemEventArgs e)
		{
			// The selected item of an unfocused list is painted in the inactive caption colour, so
			// the selection stays visible after focus moves elsewhere.
			if (e.Index != lstIndicator.SelectedIndex || lstIndicator.Focused)
			{
				e.DrawBackground();
			}
			else
			{
				Brush brush = new SolidBrush(SystemColors.InactiveCaption);
				e.Graphics.FillRectangle(brush, e.Bounds);
			}

			if (e.Index != -1)
			{
				using (Brush foreBrush = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(lstIndicator.Items[e.Index].ToString(), e.Font, foreBrush, e.Bounds);
			}

			e.DrawFocusRectangle();
		}

		private void lstToolbar_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Uses the same painting rule as lstIndicator_DrawItem, for the toolbar list.
			if (e.Index != lstToolbar.SelectedIndex || lstToolbar.Focused)
			{
				e.DrawBackground();
			}
			else
			{
				Brush brush = new SolidBrush(SystemColors.InactiveCaption);
				e.Graphics.FillRectangle(brush, e.Bounds);
			}

			if (e.Index != -1)
			{
				using (Brush foreBrush = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(lstToolbar.Items[e.Index].ToString(), e.Font, foreBrush, e.Bounds);
			}

			e.DrawFocusRectangle();
		}

		private void lstToolbar_GotFocus(object sender, EventArgs e)
		{
			// Defaults is disabled while the toolbar list has focus, and UpdateArgumentList
			// recomputes it on LostFocus.
			cmdDefaults.Enabled = false;
		}

		private void lstToolbar_LostFocus(object sender, EventArgs e)
		{
			UpdateArgumentList();
		}

		private TabControl tabControl;

	}

}
