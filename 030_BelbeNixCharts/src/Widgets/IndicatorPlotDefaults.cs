/*
 * A defaults dialog for an indicator that extends IndicatorDefaults with a checklist of extra
 * default items held in a DefaultList. Loading, restoring and saving first run the base behaviour,
 * then repeat the same action on each checked list row whose Tag is a DefaultItem. Loading or
 * restoring sets ReplaceCurrentSettings to true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullScript;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using Microsoft.Win32;
using BelbeNix.Collections;

namespace BelbeNix.Charts.Widgets {
    public class IndicatorPlotDefaults : IndicatorDefaults {
        DefaultList _defaultList;
        bool _replaceCurrentSettings;

        #region ' Properties '
        public DefaultList DefaultList {
            get { return _defaultList; }
            set {
                _defaultList = value;
                // Assigning the list fills the ListView with its items at once, passing true,
                // whereas PopulateDefaultList passes false.
                _defaultList.PopulateListView(ListView, true);
            }
        }
        
        /// <summary>
        /// Set to true by LoadCustomDefaults or RestoreDefaultSettings and not reset in this class;
        /// saving does not change it.
        /// </summary>
        public bool ReplaceCurrentSettings {
            get { return _replaceCurrentSettings; }
        }
        #endregion

        #region ' Methods '
        protected override void PopulateDefaultList() {
            base.PopulateDefaultList();
            // The extra items are added only after a DefaultList has been assigned.
            if (_defaultList != null)
                _defaultList.PopulateListView(ListView, false);
        }

        public override void LoadCustomDefaults() {
            base.LoadCustomDefaults();
            _replaceCurrentSettings = true;
            foreach (ListViewItem item in ListView.Items) {
                // Unchecked rows and rows whose Tag is not a DefaultItem are skipped.
                if (item.Checked && item.Tag is DefaultItem) {
                    ((DefaultItem)item.Tag).LoadCustomDefaults();
                }
            }
        }

        public override void RestoreDefaultSettings() {
            base.RestoreDefaultSettings();
            _replaceCurrentSettings = true;
            foreach (ListViewItem item in ListView.Items) {
                if (item.Checked && item.Tag is DefaultItem) {
                    ((DefaultItem)item.Tag).RestoreDefaultSettings();
                }
            }
        }

        public override void SaveAsDefaultSettings() {
            base.SaveAsDefaultSettings();
            foreach (ListViewItem item in ListView.Items) {
                if (item.Checked && item.Tag is DefaultItem) {
                    ((DefaultItem)item.Tag).SaveAsDefaultSettings();
                }
            }
        }

        protected override void SetText() {
            if (ArgumentEditor != null) {
                // The title is left unchanged when no ArgumentEditor is set.
                Text = ArgumentEditor.Formula.Name + " Default Settings";
            }
        }

        private string GetStyledPlotName(StyledPlot plot) {
            PlotInfo info = plot.CreatePlotInfo();
            if (info == null) return "";
            return info.ToString();
        }
        #endregion

        #region ' Windows Form Designer generated code '
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // IndicatorPlotDefaults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(405, 319);
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.Name = "IndicatorPlotDefaults";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
