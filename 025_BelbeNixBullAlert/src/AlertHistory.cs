/*
 * Holds alert history entries as a sortable bindable list and also keeps a second list of the same
 * entries in insertion order. That second list is written to the history XML file whenever the
 * bound list reports a change. Inserts, adds and removals are mirrored into the insertion-order
 * list before the base list changes. Duplicates are filtered there, so an item that arrives
 * through several hooks is stored once. Deserialize rebuilds a history from the file,
 * GetAlertHistory filters out one alert's entries, and SetMaximumItemNumber trims from the oldest
 * inserted entry.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;

using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;

namespace BelbeNix.BullAlert
{
    public class AlertHistory : SortableBindingList<AlertHistoryItem>
    {
        /// <summary>
        /// Insertion-order copy of the entries. This list, not the possibly sorted bound list, is
        /// what Serialize writes and what SetMaximumItemNumber trims from the front.
        /// </summary>
        private List<AlertHistoryItem> _origianlList;
        private bool _suppressSynchronize = false;
        static private readonly decimal SchemaVersion = 1.0M;

        public AlertHistory()
        {
            _origianlList = new List<AlertHistoryItem>();
        }

        protected override object AddNewCore()
        {
            object newItem = base.AddNewCore();
            AddNewItemToOriginal(newItem);
            return newItem;
        }

        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            AddNewItemToOriginal(e.NewObject);
            base.OnAddingNew(e);
        }

        protected override void RemoveItem(int index)
        {
            AlertHistoryItem item = this.Items[index];
            RemoveItemFromOriginal(item);
            base.RemoveItem(index);
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                // InsertItem has already mirrored this item, so the Contains check in
                // AddNewItemToOriginal keeps it from being stored twice.
                AddNewItemToOriginal(this.Items[e.NewIndex]);
            }

            // Runs for every change event that reaches this override, so the history file is
            // rewritten after each one.
            Serialize();
        }

        protected override void ClearItems()
        {
            // base.ClearItems raises a Reset, and because the mirror is already empty, the
            // resulting Serialize writes an empty History element.
            _origianlList.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, AlertHistoryItem item)
        {
            AddNewItemToOriginal(item);
            base.InsertItem(index, item);
        }

        private void AddNewItemToOriginal(object item)
        {
            ReSort();

            if (!_suppressSynchronize)
            {
                if (item is AlertHistoryItem &&
                    _origianlList.Contains((AlertHistoryItem)item) == false)
                    _origianlList.Add((AlertHistoryItem)item);
            }
        }

        private void RemoveItemFromOriginal(object item)
        {
            ReSort();

            if (!_suppressSynchronize)
            {
                if (item is AlertHistoryItem &&
                    _origianlList.Contains((AlertHistoryItem)item))
                    _origianlList.Remove((AlertHistoryItem)item);
            }
        }

        public void Serialize()
        {
            try
            {
                // Opening with append set to false overwrites the whole file each time. Any I/O or
                // XML error is swallowed.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(Preferences.BullAlertHistoryFile, false))
                {
                    XmlTextWriter writer = new System.Xml.XmlTextWriter(sw);

                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 1;
                    writer.IndentChar = '\t';

                    writer.WriteStartDocument();
                    Serialize(writer);
                    writer.WriteEndDocument();
                    writer.Flush();
                }
            }
            catch
            {
            }
        }

        private void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("History");
            // XmlConvert writes the decimal without culture formatting, for example 1.0.
            writer.WriteAttributeString("schemaVersion", XmlConvert.ToString(SchemaVersion));
            foreach (AlertHistoryItem item in _origianlList)
            {
                item.Serialize(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the history file is absent. Otherwise returns a history filled from
        /// each Transaction element.
        /// </summary>
        public static AlertHistory Deserialize()
        {
            string filename = Preferences.BullAlertHistoryFile;
            if (System.IO.File.Exists(filename) == false)
                return null;

            AlertHistory alertHistory = new AlertHistory();
            using (System.IO.Stream stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filename)))
            {

                XmlTextReader textReader = new XmlTextReader(stream);
                // With no resolver and the DTD ignored, the reader fetches no external resources
                // and does not process DTD declarations.
                textReader.XmlResolver = null;
                textReader.DtdProcessing = DtdProcessing.Ignore;
                XmlReader reader = textReader;
                // MoveToContent puts the reader on the root element so that its attributes can be
                // walked.
                reader.MoveToContent();

                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == "schemaVersion")
                    {
                        XmlConvert.ToDecimal(reader.Value);
                    }
                }

                Utils.XmlHelper xmlReader = new Utils.XmlHelper(reader);
                while (xmlReader.ReadThisLevel(true))
                {
                    if (reader.Name == "Transaction")
                    {
                        // Each loaded item is added through Add, which triggers Serialize, so the
                        // file is rewritten once for every item; it was read whole above, so
                        // the rewrite does not cut the file being read.
                        alertHistory.Add(AlertHistoryItem.Deserialize(reader));
                    }
                }
            }
            return alertHistory;
        }

        /// <summary>
        /// Returns a new history holding the entries whose alert id and symbol both match the
        /// alert's.
        /// </summary>
        public AlertHistory GetAlertHistory(Alert alert)
        {
            AlertHistory newHistory = new AlertHistory();
            // With list events off, the ItemAdded path and its Serialize are skipped while
            // copying, but InsertItem still mirrors each entry.
            newHistory.RaiseListChangedEvents = false;

            foreach (AlertHistoryItem item in this.Items)
            {
                if (item.AlertId == alert.Id && item.Symbol == alert.Symbol)
                {
                    newHistory.Add(item);
                }
            }

            newHistory.RaiseListChangedEvents = true;
            return newHistory;
        }

        public void SetMaximumItemNumber(int maxNumber)
        {
            // Only positive limits apply; zero or less leaves the list unchanged. Removal follows
            // insertion order, so with a limit of 100 and 103 entries, the three earliest added
            // go, whatever the current sort.
            if (maxNumber > 0)
            {
                while (this.Count > maxNumber)
                {
                    AlertHistoryItem item = _origianlList[0];
                    int index = this.IndexOf(item);
                    if (index > -1)
                        this.RemoveItem(index);
                    else
                        _origianlList.Remove(item);
                }
            }
        }

        public void DeleteItem(AlertHistoryItem item)
        {
            // Remove locates the item and calls RemoveItem, which mirrors the removal and rewrites
            // the file.
            this.Remove(item);
        }
    }
}
