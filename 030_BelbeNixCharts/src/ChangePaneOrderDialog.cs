/*
 * Lets the user reorder chart panes in a list and writes the new order back to the chart's pane
 * collection. The constructor fills the list from the chart control's selected pane and its panes.
 * Move Up and Move Down shift the selected row and renumber the Order column. Apply or OK replays
 * the list order onto the collection and raises a pane-order change notification. lastPane,
 * recorded while the list is filled, is the anchor ApplyChanges uses to find where the listed
 * block ends; Apply is enabled only after a move, and OK applies pending moves before closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelbeNix.Charts
{
    public class ChangePaneOrderDialog : System.Windows.Forms.Form {

        private ChartControl _chartCtl;
        /// <summary>
        /// The last pane added to the list, in collection order; ApplyChanges uses its index as the
        /// slot for the block's final pane. It stays null when no pane was listed.
        /// </summary>
        private Pane lastPane = null;

        private System.Windows.Forms.Button cmdOk;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdDown;
        private System.Windows.Forms.Button cmdUp;
        private BelbeNix.Controls.MoveableListView lstPanes;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Button cmdApply;

        public ChangePaneOrderDialog(ChartControl chartCtl)  {
      
            //required for Win Form Designer support
            InitializeComponent();
            // Replaces the icon that InitializeComponent loaded from resources with the
            // application-wide one.
            this.Icon = Preferences.AppIcon;

            // Must be set before UpdateUI, which reads the chart's panes through it.
            _chartCtl = chartCtl;

            UpdateUI();

            //apply themes
            BelbeNix.Controls.Themes.ApplyThemes(this);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )      {
            if( disposing ) {
                if (components != null)  {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        
        private void InitializeComponent()     {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChangePaneOrderDialog));
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdDown = new System.Windows.Forms.Button();
            this.cmdUp = new System.Windows.Forms.Button();
            this.lstPanes = new BelbeNix.Controls.MoveableListView();
            this.cmdApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(310, 6);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(72, 24);
            this.cmdOk.TabIndex = 2;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(310, 40);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdDown
            // 
            this.cmdDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDown.Enabled = false;
            this.cmdDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdDown.Location = new System.Drawing.Point(310, 142);
            this.cmdDown.Name = "cmdDown";
            this.cmdDown.Size = new System.Drawing.Size(72, 24);
            this.cmdDown.TabIndex = 6;
            this.cmdDown.Text = "Move Down";
            this.cmdDown.Click += new System.EventHandler(this.cmdDown_Click);
            // 
            // cmdUp
            // 
            this.cmdUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdUp.Enabled = false;
            this.cmdUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdUp.Location = new System.Drawing.Point(310, 108);
            this.cmdUp.Name = "cmdUp";
            this.cmdUp.Size = new System.Drawing.Size(72, 24);
            this.cmdUp.TabIndex = 5;
            this.cmdUp.Text = "Move Up";
            this.cmdUp.Click += new System.EventHandler(this.cmdUp_Click);
            // 
            // lstPanes
            // 
            this.lstPanes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPanes.FullRowSelect = true;
            this.lstPanes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstPanes.HideSelection = false;
            this.lstPanes.Location = new System.Drawing.Point(6, 7);
            this.lstPanes.Name = "lstPanes";
            this.lstPanes.Size = new System.Drawing.Size(294, 208);
            this.lstPanes.TabIndex = 7;
            this.lstPanes.View = System.Windows.Forms.View.Details;
            this.lstPanes.SelectedIndexChanged += new System.EventHandler(this.lstPanes_SelectedIndexChanged);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Enabled = false;
            this.cmdApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdApply.Location = new System.Drawing.Point(310, 74);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(72, 24);
            this.cmdApply.TabIndex = 8;
            this.cmdApply.Text = "Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // ChangePaneOrderDialog
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(392, 222);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.cmdApply,
                                                                          this.lstPanes,
                                                                          this.cmdDown,
                                                                          this.cmdUp,
                                                                          this.cmdCancel,
                                                                          this.cmdOk});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(260, 220);
            this.Name = "ChangePaneOrderDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Change Pane Order";
            this.ResumeLayout(false);

        }
        
        public void UpdateUI()      {
            PopulatePaneList();
         }
        
        private void cmdCancel_Click(object sender, System.EventArgs e)  {
            this.Close();
        }
        
        /// <summary>
        /// If ValidateForm returns false, the method returns before DialogResult is set, so the
        /// dialog stays open with the moves unapplied.
        /// </summary>
        private void cmdOk_Click(object sender, System.EventArgs e)      {
            // if cmdApply is enabled and user clicks OK w/o clicking Apply
            if(cmdApply.Enabled) {
                if(ValidateForm()) {
                    ApplyChanges();
                }
                else {
                    return;
                }
            }

            DialogResult = DialogResult.OK;
            this.Close();
        }
        
        private void PopulateListHeader()
        {
            // Clearing first keeps repeated fills from adding duplicate columns.
            lstPanes.Columns.Clear();
            lstPanes.Columns.Add("Order", 80, HorizontalAlignment.Center);
            lstPanes.Columns.Add("Pane", 240, HorizontalAlignment.Left);
        }
        
        private void PopulatePaneList()  {
            PopulateListHeader();
            
            Pane activePane = _chartCtl.SelectedPane;
            // With no selected pane the list stays empty, and this early return also skips
            // lstPanes_SelectedIndexChanged, so Up and Down keep their designer-disabled state.
            if(activePane == null)
                return;

            bool tiledMode = (_chartCtl.Chart.IndicatorDisplayMode == IndicatorViewMode.Tiled);

            // Order numbers count only listed panes, so skipped panes leave no gaps: for panes
            // price, tab strip and RSI, the rows are numbered 1 and 2.
            int j = 1;
            for(int i = 0; i < _chartCtl.Chart.Panes.Count; i++)
            {
                Pane p = _chartCtl.Chart.Panes[i];

                // show time axis pane only in tiled mode
                if(!tiledMode && p is TimeAxisPane)
                    continue;
                
                // don't show tabstrip pane
                if (p is TabStripPane)
                    continue;

                // these are the panes that we apply the order changes the pane into
                // if the chart is stacked, we only want to modify panes of similar 
                // types (ex: stackable pane can have at most 1 non-stackable pane after it)
                //
                bool similar_pane_types = true;
                if(_chartCtl.Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)  {
                        similar_pane_types = (p.Stackable == activePane.Stackable);
                }
                if(similar_pane_types == false)
                    continue;

                ListViewItem item = new ListViewItem(j.ToString());
                item.SubItems.Add((p is ChartPane) ? ((ChartPane)p).DisplayName : p.Name);
                item.Tag = p;
                lstPanes.Items.Add(item);
                lastPane = p;
                j++;
            }
            
            //select active pane
            foreach(ListViewItem item in lstPanes.Items) {
                if(item.Tag == activePane)  {
                    item.Selected = true;
                    break;
                }
            }

            // Called directly so that Up and Down reflect the initial selection, without waiting
            // for the user to change it.
            lstPanes_SelectedIndexChanged(null, null);
        }
        
        private void lstPanes_SelectedIndexChanged(object sender, System.EventArgs e)  {
            // Enables the buttons from the list's own CanMoveUp and CanMoveDown checks for the
            // current selection.
            cmdUp.Enabled = lstPanes.CanMoveUp;
            cmdDown.Enabled = lstPanes.CanMoveDown;
        }
        
        private void cmdUp_Click(object sender, System.EventArgs e)  {
            lstPanes.MoveSelectedItem(true);
            // Renumbers the rows and enables Apply; the chart itself changes only on Apply or OK.
            UpdateOrder();
            PropertyChanged();
        }
        
        private void cmdDown_Click(object sender, System.EventArgs e)  {
            lstPanes.MoveSelectedItem(false);
            UpdateOrder();
            PropertyChanged();
        }
        
        private void UpdateOrder()  {
            int j = 1;
            foreach(ListViewItem item in lstPanes.Items) {
                item.Text = j.ToString();
                j++;
            }
        }

        private void PropertyChanged()  {
            cmdApply.Enabled = true;
        }

        private bool ValidateForm()  {
            return true;
        }
        
        private void ApplyChanges()  {
            // Fewer than two listed panes leaves nothing to reorder.
            if(lstPanes.Items.Count < 2 || lastPane == null)
                return;

            // p starts as the pane now last in the list; it is placed where the originally last
            // listed pane sat.
            Pane p = (Pane)lstPanes.Items[lstPanes.Items.Count - 1].Tag;

            PaneCollection panes = _chartCtl.Chart.Panes;
            int idx = panes.IndexOf(lastPane);

            // When that pane is last in the whole collection there is no successor to move before,
            // so p is placed after the second-to-last pane instead.
            if(idx == (panes.Count - 1))
            {
                Pane other = panes[panes.Count - 2];
                panes.MoveCommand(p, other, MovePosition.After);
            }
            else
            {
                Pane other = panes[idx + 1];
                panes.MoveCommand(p, other, MovePosition.Before);
            }

            // Walks the list backwards, placing each pane before the one after it: for rows A, B,
            // C, B goes before C, then A before B, which leaves A, B, C together and in list
            // order.
            for(int i = lstPanes.Items.Count - 2; i >= 0; i--)
            {
                Pane pn = (Pane)lstPanes.Items[i].Tag;
                panes.MoveCommand(pn, p, MovePosition.Before);
                p = pn;
            }

            // Raises one PaneOrderChange notification after all the moves are done.
            if(_chartCtl != null && _chartCtl.Chart != null)
                _chartCtl.Chart.WidgetPropChanged(_chartCtl.Chart, new ChartObjectChangedEventArgs(ChartObjectChangedAction.PaneOrderChange));
        }

        private void cmdApply_Click(object sender, System.EventArgs e)
        {
            if(ValidateForm()) {
                ApplyChanges();
                // Disabling Apply marks the changes as applied, so a later OK does not apply them
                // again.
                cmdApply.Enabled = false;
            }
        }
    }
}
