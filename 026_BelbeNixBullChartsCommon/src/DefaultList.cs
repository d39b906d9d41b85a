/*
 * Keeps an ordered collection of DefaultItem entries and applies load, save and restore to all of
 * them, showing any save or restore failure to the user as a warning. AddDefault resolves each
 * item's saved default and factory default through Defaults before storing the item.
 * PopulateListView shows each item as a checked row with its current and saved default values and
 * keeps the item in the row's Tag.
 */
namespace BelbeNix.BullCharts.Common {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Forms;

    using BelbeNix.Controls;
    using BelbeNix.Utils;

    public class DefaultList {
        private Collection<DefaultItem> _defaults = new Collection<DefaultItem>();

        public void Clear() {
            _defaults.Clear();
        }

        public int Count {
            get {
                return _defaults.Count;
            }
        }

        /// <summary>
        /// Indexes outside the list are ignored rather than throwing.
        /// </summary>
        public void RemoveAt(int i) {
            if (i >= 0 && _defaults.Count > i) {
                _defaults.RemoveAt(i);
            }
        }

        public IEnumerator<DefaultItem> GetEnumerator() {
            return _defaults.GetEnumerator();
        }

        public void AddDefault(string registryKey, string cacheKey, Setting setting, object value, object defaultValue) {
            AddDefault(registryKey, cacheKey, "", setting, value, defaultValue);
        }

        public void AddDefault(string registryKey, string cacheKey, string name, Setting setting, object value, object defaultValue) {
            AddDefault(registryKey, cacheKey, name, setting, value, defaultValue, null);
        }

        /// <summary>
        /// value must be non-null, because its runtime type selects how the saved string is parsed.
        /// The first lookup returns the saved value or defaultValue. The second forces the factory
        /// path, which in Defaults.GetDefault returns defaultValue directly.
        /// </summary>
        public void AddDefault(string registryKey, string cacheKey, string name, Setting setting, object value, object defaultValue, object customData) {
            Type type = value.GetType();
            object defaultRetrieved = Defaults.GetDefault(registryKey, cacheKey, setting, type, false, defaultValue);
            object factoryDefaultRetrieved = Defaults.GetDefault(registryKey, cacheKey, setting, type, true, defaultValue);

            DefaultItem item = new DefaultItem(name, setting, type, value, defaultRetrieved, factoryDefaultRetrieved, registryKey, cacheKey);
            item.CustomData = customData;

            _defaults.Add(item);
        }

        public void LoadCustomDefaults() {
            foreach (DefaultItem item in _defaults) {
                item.LoadCustomDefaults();
            }
        }

        /// <summary>
        /// The first failing item ends the loop. Items before it are already saved, the rest are
        /// not, and a single warning is shown.
        /// </summary>
        public void SaveAsDefaultSettings() {
            try {
                foreach (DefaultItem item in _defaults) {
                    item.SaveAsDefaultSettings();
                }
            }
            catch (Exception ex) {
                MessageHelper.ShowWarningMessage("Could not save settings:\r\n" + ex.Message, "BullCharts");
            }
        }

        /// <summary>
        /// As with saving, a failure stops the loop partway and is reported once as a warning.
        /// </summary>
        public void RestoreDefaultSettings() {
            try {
                foreach (DefaultItem item in _defaults) {
                    item.RestoreDefaultSettings();
                }
            }
            catch (Exception ex) {
                MessageHelper.ShowWarningMessage("Could not remove custom settings from registry:\r\n" + ex.Message, "BullCharts");
            }
        }

        public void PopulateListView(ListView listView, bool clearFirst) {
            if (clearFirst) {
                listView.Items.Clear();
            }

            foreach (DefaultItem item in _defaults) {
                ListViewItem lvi = new ListViewItem();
                // Column order is label, current value, then saved default. Tag lets callers get
                // back to the DefaultItem from a selected row.
                lvi.Text = item.ToString();
                lvi.Checked = true;

                AddSubItem(lvi, item.CurrentValue, item.Setting);
                AddSubItem(lvi, item.CurrentDefault, item.Setting);
                lvi.Tag = item;

                listView.Items.Add(lvi);
            }
        }

        private void AddSubItem(ListViewItem lvi, object value, Setting setting) {
            if (value == null) {
                lvi.SubItems.Add("");
                return;
            }

            if (value is bool) {
                lvi.SubItems.Add(((bool)value) ? "Yes" : "No");
                return;
            }

            if (value is FontInfo) {
                lvi.SubItems.Add(value.ToString().Replace("\"", ""));
                return;
            }

            if (value is System.Drawing.Color) {
                System.Drawing.Color color = (System.Drawing.Color)value;

                // WinForms ignores sub-item colors unless this is false, so it is needed for the
                // color column to be drawn in its own color.
                lvi.UseItemStyleForSubItems = false;

                string colorName = color.IsNamedColor ? color.Name : "Custom";

                // White and fully transparent colors are drawn in black instead. The shown name
                // still comes from the original color.
                if (color == System.Drawing.Color.White || color.A == 0) {
                    color = System.Drawing.Color.Black;
                }

                lvi.SubItems.Add(colorName, color, lvi.BackColor, lvi.Font);
                return;
            }

            // Thickness values must be boxed floats for this cast. A stored 0 is displayed as 1.
            if (setting == Setting.Thickness && value != null && (float)value == 0f) {
                value = 1f;
            }

            lvi.SubItems.Add(value.ToString());
        }
    }
}
