/*
 * A dialog that deletes chosen kinds of chart content: text notes and icons, indicator plots,
 * alert lines, other non-plot widgets, empty panes, formula data sets and price-pane overlays.
 * Assigning Chart runs SetEnabledCheckboxes, which scans the selected pane or every pane through
 * SetCheckBoxes and enables only the categories it finds. OK runs ApplyDeleteAll, which calls
 * DeleteWidgets for each affected pane, then removes empty panes, formula data sets and overlays.
 * It then saves the overlay checkbox to BCConfig so the next dialog starts with it. Chart must be
 * set before the dialog is shown, because both the scan and the deletion dereference _chart.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.Common;
using BelbeNix.BullAlert;

namespace BelbeNix.ChartsFramework
{
	public class FormDeleteAll : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set only through the Chart property, which rejects null.
		/// </summary>
		private BelbeNix.Charts.Chart _chart;

		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.CheckBox chkLineStudies;
		private System.Windows.Forms.CheckBox chkIndicators;
		private System.Windows.Forms.CheckBox chkEmptyPanes;
		private System.Windows.Forms.CheckBox chkNotes;
		private System.Windows.Forms.CheckBox chkThisPaneOnly;
		private CheckBox chkAlertLines;
		private CheckBox chkAll;
		private CheckBox chkInsertedSecurities;

		private System.ComponentModel.Container components = null;

		public FormDeleteAll()
		{
			InitializeComponent();
			Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The chart that owns this Form.
        /// </summary>
        public BelbeNix.Charts.Chart Chart
        {
            get
            {
                return _chart;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _chart = value;
                // Which boxes are enabled depends on the chart's contents, so they are recomputed
                // on every assignment.
                SetEnabledCheckboxes();
            }
        }

        private void InitializeComponent()
        {
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.chkLineStudies = new System.Windows.Forms.CheckBox();
            this.chkIndicators = new System.Windows.Forms.CheckBox();
            this.chkEmptyPanes = new System.Windows.Forms.CheckBox();
            this.chkNotes = new System.Windows.Forms.CheckBox();
            this.chkThisPaneOnly = new System.Windows.Forms.CheckBox();
            this.chkAlertLines = new System.Windows.Forms.CheckBox();
            this.chkAll = new System.Windows.Forms.CheckBox();
            this.chkInsertedSecurities = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(67, 198);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(72, 24);
            this.cmdOK.TabIndex = 0;
            this.cmdOK.Text = "&OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(147, 198);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // chkLineStudies
            // 
            this.chkLineStudies.Checked = true;
            this.chkLineStudies.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLineStudies.Location = new System.Drawing.Point(16, 39);
            this.chkLineStudies.Name = "chkLineStudies";
            this.chkLineStudies.Size = new System.Drawing.Size(184, 16);
            this.chkLineStudies.TabIndex = 2;
            this.chkLineStudies.Text = "Line studies, shapes and rulers";
            // 
            // chkIndicators
            // 
            this.chkIndicators.Checked = true;
            this.chkIndicators.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIndicators.Location = new System.Drawing.Point(16, 83);
            this.chkIndicators.Name = "chkIndicators";
            this.chkIndicators.Size = new System.Drawing.Size(160, 16);
            this.chkIndicators.TabIndex = 3;
            this.chkIndicators.Text = "Indicators (except Volume)";
            // 
            // chkEmptyPanes
            // 
            this.chkEmptyPanes.Checked = true;
            this.chkEmptyPanes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkEmptyPanes.Location = new System.Drawing.Point(16, 127);
            this.chkEmptyPanes.Name = "chkEmptyPanes";
            this.chkEmptyPanes.Size = new System.Drawing.Size(96, 16);
            this.chkEmptyPanes.TabIndex = 4;
            this.chkEmptyPanes.Text = "Empty panes";
            // 
            // chkNotes
            // 
            this.chkNotes.Checked = true;
            this.chkNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNotes.Location = new System.Drawing.Point(16, 105);
            this.chkNotes.Name = "chkNotes";
            this.chkNotes.Size = new System.Drawing.Size(136, 16);
            this.chkNotes.TabIndex = 5;
            this.chkNotes.Text = "Text Notes and Icons";
            // 
            // chkThisPaneOnly
            // 
            this.chkThisPaneOnly.Location = new System.Drawing.Point(112, 173);
            this.chkThisPaneOnly.Name = "chkThisPaneOnly";
            this.chkThisPaneOnly.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkThisPaneOnly.Size = new System.Drawing.Size(103, 16);
            this.chkThisPaneOnly.TabIndex = 6;
            this.chkThisPaneOnly.Text = "This pane only";
            this.chkThisPaneOnly.CheckedChanged += new System.EventHandler(this.chkThisPaneOnly_CheckedChanged);
            // 
            // chkAlertLines
            // 
            this.chkAlertLines.Checked = true;
            this.chkAlertLines.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAlertLines.Location = new System.Drawing.Point(16, 61);
            this.chkAlertLines.Name = "chkAlertLines";
            this.chkAlertLines.Size = new System.Drawing.Size(80, 16);
            this.chkAlertLines.TabIndex = 7;
            this.chkAlertLines.Text = "Alert Lines";
            // 
            // chkAll
            // 
            this.chkAll.Checked = true;
            this.chkAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAll.Location = new System.Drawing.Point(16, 12);
            this.chkAll.Name = "chkAll";
            this.chkAll.Size = new System.Drawing.Size(41, 16);
            this.chkAll.TabIndex = 8;
            this.chkAll.Text = "All";
            this.chkAll.CheckedChanged += new System.EventHandler(this.chkAll_CheckedChanged);
            // 
            // chkInsertedSecurities
            // 
            this.chkInsertedSecurities.Checked = true;
            this.chkInsertedSecurities.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInsertedSecurities.Location = new System.Drawing.Point(16, 149);
            this.chkInsertedSecurities.Name = "chkInsertedSecurities";
            this.chkInsertedSecurities.Size = new System.Drawing.Size(184, 16);
            this.chkInsertedSecurities.TabIndex = 9;
            this.chkInsertedSecurities.Text = "Chart Overlays (Price Pane)";
            // 
            // FormDeleteAll
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(227, 228);
            this.Controls.Add(this.chkInsertedSecurities);
            this.Controls.Add(this.chkAll);
            this.Controls.Add(this.chkAlertLines);
            this.Controls.Add(this.chkThisPaneOnly);
            this.Controls.Add(this.chkNotes);
            this.Controls.Add(this.chkEmptyPanes);
            this.Controls.Add(this.chkIndicators);
            this.Controls.Add(this.chkLineStudies);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDeleteAll";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Delete All";
            this.ResumeLayout(false);

        }
        private void SetEnabledCheckboxes()
		{
            // If All was checked, this fires chkAll_CheckedChanged and unchecks every category,
            // including Empty panes. After a Chart assignment, only the overlay box can still be
            // checked.
            chkAll.Checked = false;

            // Convert.ToString(true) is stored as "True" by cmdOK_Click, so a saved checked state
            // comes back checked. Any other or missing value leaves the box unchecked.
            if (BCConfig.getValue("chkInsertedSecurities") == "True")
            {
                chkInsertedSecurities.Checked = true;
            }
            else
            {
                chkInsertedSecurities.Checked = false;
            }

			// Disable first: SetCheckBoxes only ever enables, so a category stays disabled unless
			// a matching widget is found. Empty panes is never disabled here.
			chkNotes.Enabled=false;
			chkIndicators.Enabled=false;
			chkLineStudies.Enabled=false;
            chkAlertLines.Enabled=false;
            chkInsertedSecurities.Enabled=false;

            ChartPane selectedPane = _chart.ChartControl.SelectedChartPane;
			if (selectedPane == null)
				chkThisPaneOnly.Enabled=false;

			// Per-pane mode needs a selection; without one, the scan falls through to all panes.
			if (chkThisPaneOnly.Checked && selectedPane!=null) 
			{
				this.SetCheckBoxes(selectedPane);
				return;
			}

			foreach (ChartPane cp in _chart.Panes.ChartPanes)
			{
				SetCheckBoxes(cp);
			}
		}

		private void SetCheckBoxes(ChartPane cp)
		{
			foreach (Widget widget in cp.Widgets) 
			{
				// The first matching test wins, so notes, indicators and alert lines are picked
				// out before the catch-all for non-plot widgets. Plots only count when they are
				// price plots for a symbol other than the chart's.
				if (widget is IconWidget || widget is TextWidget)
					chkNotes.Enabled=true;
				else if (widget is IndicatorPlot) 
					chkIndicators.Enabled=true;
                else if (widget is AlertLineWidget)
                    chkAlertLines.Enabled = true;
				else if (!(widget is Plot))
					chkLineStudies.Enabled=true;
                else if (widget is PricePlot && ((Plot)widget).DataSet.Symbol != cp.Chart.Symbol)
                {
                    // A styled price plot enables overlays only when it is not flagged as a sector
                    // index.
                    if (widget is StyledPlot)
                    {
                        if(!((StyledPlot)widget).isSectorIndex)
                        chkInsertedSecurities.Enabled = true;
                    }
                    else
                    {
                        chkInsertedSecurities.Enabled = true;
                    }
                }
			}
		}

		private void ApplyDeleteAll()
		{
			// We have to accumulate the widgets to delete them, cannot
			// delete widgets while enumerating over a collection.
			IList deleteList = new ArrayList();
			IList emptyPaneList = new ArrayList();
					
			ChartPane selectedPane = _chart.ChartControl.SelectedChartPane;
			// Governs both widget deletion and whether formula data sets are removed.
			bool applyToSelectedPaneOnly = chkThisPaneOnly.Checked && selectedPane!=null;

			if (applyToSelectedPaneOnly)
			{
				DeleteWidgets(selectedPane);
				// Emptiness is tested after deletion, so a pane emptied by this run is also
				// removed.
				if (chkEmptyPanes.Checked == true && selectedPane.Widgets.Count == 0)
					emptyPaneList.Add(selectedPane);
			}
			else
			{
				foreach (ChartPane cp in _chart.Panes.ChartPanes)
				{
					DeleteWidgets(cp);
					if (chkEmptyPanes.Checked == true && cp.Widgets.Count == 0)
						emptyPaneList.Add(cp);
				}
			}
			
			// Panes are removed only after enumerating ChartPanes has finished.
			if (chkEmptyPanes.Checked == true)
			{
				foreach (Pane emptyPane in emptyPaneList)
				{
					_chart.Panes.Remove(emptyPane);
				}
			}
			// Formula data sets belong to the whole chart, so they are left alone in per-pane
			// mode.
			if (chkIndicators.Checked && !applyToSelectedPaneOnly)
			{
				deleteList.Clear();
				foreach (BelbeNix.Charts.Data.DataSet ds in _chart.DataSets)
					if (ds is BelbeNix.Charts.Data.FormulaDataSet)
						deleteList.Add(ds);
				foreach (BelbeNix.Charts.Data.DataSet ds in deleteList)
					_chart.DataSets.Remove(ds);
			}

            // Overlay removal always works on the price pane, even in per-pane mode.
            if (chkInsertedSecurities.Checked == true)
            {
                List<Widget> deleteListWidgets = new List<Widget>();
                int count = 0;
                foreach (Widget widget in _chart.PricePane.Widgets)
                {
                    // The first widget is never removed. For example, with styled, non-sector
                    // widgets [A, B, C], B and C are deleted and A stays.
                    if (((widget is StyledPlot)) && (count > 0 && !((StyledPlot)widget).isSectorIndex))
                    {
                        deleteListWidgets.Add(widget);
                    }
                    ++count;
                }
                foreach (Widget widget in deleteListWidgets)
                {
                    _chart.PricePane.Widgets.Remove(widget);
                }
            }
            if (_chart.ChartControl!=null)
				// Invalidate the cached blue plot that shows the selected widget.
				_chart.ChartControl.InvalidateSelection();
			_chart.Invalidate();
		}

		/// <summary>
		/// Skips any widget whose Removable is false, and never removes Plot widgets other than
		/// indicator plots. Alert line widgets are not removed from the pane here. Their Alert
		/// objects are handed to AlController.DeleteAlert once the pane removals are done.
		/// </summary>
		private void DeleteWidgets(ChartPane cp)
		{
            IList deleteList = new ArrayList();
            IList alertList = new ArrayList();

			foreach (Widget widget in cp.Widgets) 
			{
				if (!widget.Removable) 
				{
					continue;
				}

				if (widget is IconWidget || widget is TextWidget) 
				{
					if (chkNotes.Checked)
						deleteList.Add(widget);
				} 	
				else if (widget is IndicatorPlot) 
				{
					if (chkIndicators.Checked)
						deleteList.Add(widget);
				}
                else if (widget is AlertLineWidget)
                {
                    if (chkAlertLines.Checked)
                        alertList.Add(((AlertLineWidget)widget).ContainedObject as Alert);    
                }
				else if (widget is Plot)
					continue;
				else if (chkLineStudies.Checked == true) 
				{
					deleteList.Add(widget);
				}
			}

			foreach (Widget widget in deleteList) 
			{
				cp.Widgets.Remove(widget);
			}

            foreach (Alert alert in alertList)
            {
                AppRoot.Root.AlController.DeleteAlert(alert);
            }
                    
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		public void cmdOK_Click(object sender, System.EventArgs e)
		{
			ApplyDeleteAll();
            // The overlay state is saved only on OK, after deletion; Cancel leaves the stored
            // value untouched.
            BCConfig.updateSettings("chkInsertedSecurities", Convert.ToString(chkInsertedSecurities.Checked));
            this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void chkThisPaneOnly_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggling rescans, so enabled boxes reflect only the selected pane when checked.
			SetEnabledCheckboxes();
		}

		private void chkAll_CheckedChanged(object sender, EventArgs e)
		{
			// Only Checked changes, not Enabled. A disabled category can therefore end up checked,
			// and ApplyDeleteAll acts on Checked alone.
			chkLineStudies.Checked=chkAll.Checked;
			chkAlertLines.Checked=chkAll.Checked;
			chkIndicators.Checked=chkAll.Checked;
			chkNotes.Checked=chkAll.Checked;
			chkEmptyPanes.Checked=chkAll.Checked;
            chkInsertedSecurities.Checked = chkAll.Checked;
        }
	}
}
