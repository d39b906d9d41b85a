/*
 * Provides lookups and filtered sub-lists over a set of alerts, as well as the list itself. Two
 * flags let callers mute either the ListChanged notifications together with re-sorting, or the
 * forwarding of AlertPropChanged, during bulk work.
 */
using System;
using System.ComponentModel;

using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;

namespace BelbeNix.BullAlert
{
    /// <summary>
    /// Bindable, sortable list of alerts. It subscribes to each alert's status changes so it can
    /// re-sort and raise AlertPropChanged. The lists picked out of it (GetAlertForScan, GetAlertList,
    /// Copy) are filled with list events off, so they do not subscribe and the alerts do not keep them.
    /// </summary>
    public class AlertList : SortableBindingList<Alert>
    {
        /// <summary>
        /// When true, FireAlertPropChangedEvent does nothing, including the forwarding of member
        /// status changes.
        /// </summary>
        private bool _suppressPropChangedEvent;
        /// <summary>
        /// When true, the base ListChanged event and re-sorting are skipped, but newly added alerts
        /// are still subscribed to.
        /// </summary>
        private bool _suppressListChangedEvent;

        public AlertPropChangedEventHandler AlertPropChanged;

        public bool SuppressPropChangedEvent
        {
            get { return _suppressPropChangedEvent; }
            set { _suppressPropChangedEvent = value; }
        }

        public bool SuppressListChangedEvent
        {
            get { return _suppressListChangedEvent; }
            set { _suppressListChangedEvent = value; }
        }

        /// <summary>
        /// Linear scan that returns the first alert with the id, or null when none matches.
        /// </summary>
        public Alert GetAlert(int id)
        {
            foreach (Alert alert in this.Items)
            {
                if (alert.Id == id)
                    return alert;
            }
            return null;
        }

        /// <summary>
        /// Latest LastScannedDataTime over all alerts. Returns DateTime.MinValue for an empty list
        /// or when no alert has a later time.
        /// </summary>
        public DateTime GetLastScanDate()
        {
            DateTime result = DateTime.MinValue;
            foreach (Alert alert in this.Items)
            {
                if (DateTime.Compare(alert.LastScannedDataTime, result) > 0)
                    result = alert.LastScannedDataTime;
            }
            return result;
        }

        public AlertList GetAlertForScan(DateTime dataDate)
        {
            AlertList list = new AlertList();
            list.RaiseListChangedEvents = false;
            foreach (Alert alert in this)
            {
                if (alert.AvailableForScan)
                {
                    list.Add(alert);
                }
            }
            list.RaiseListChangedEvents = true;
            return list;
        }

        /// <summary>
        /// Only enabled alerts are considered. All keeps each of them, EOD keeps Cmesignal sources,
        /// RealTimeNoFund keeps Realtime sources, and RealTimeFund keeps RealtimeFund sources.
        /// </summary>
        public AlertList GetAlertList(AlertScanType scanType)
        {
            AlertList newList = new AlertList();
            newList.RaiseListChangedEvents = false;
            foreach (Alert alert in this)
            {
                if (alert.Enabled)
                {
                    switch (scanType)
                    {
                        case AlertScanType.All:
                            newList.Add(alert);
                            break;

                        case AlertScanType.EOD:
                            if (alert.CurrentAlertDataSource == AlertDataSource.Cmesignal)
                                newList.Add(alert);
                            break;

                        case AlertScanType.RealTimeNoFund:
                            if (alert.CurrentAlertDataSource == AlertDataSource.Realtime)
                                newList.Add(alert);
                            break;

                        // Should not be hit here - Only for Europe version
                        case AlertScanType.RealTimeFund:
                            if (alert.CurrentAlertDataSource == AlertDataSource.RealtimeFund)
                                newList.Add(alert);
                            break;
                    }
                }
            }
            newList.RaiseListChangedEvents = true;
            return newList;
        }

        /// <summary>
        /// Exact, case-sensitive match on the symbol. Unlike the scan-type overload, this one
        /// includes disabled alerts.
        /// </summary>
        public AlertList GetAlertList(string symbol)
        {
            AlertList ret = new AlertList();
            ret.RaiseListChangedEvents = false;
            foreach (Alert alert in this.Items)
            {
                if (alert.Symbol == symbol)
                    ret.Add(alert);
            }
            ret.RaiseListChangedEvents = true;
            return ret;
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (!_suppressListChangedEvent)
            {
                base.OnListChanged(e);
            }
            if (e.ListChangedType.Equals(ListChangedType.ItemAdded))
            {
                // Subscribes even when the event is suppressed, so that the unsubscribe in
                // RemoveItem always matches it.
                this.Items[e.NewIndex].AlertStatusChanged += new EventHandler(AlertList_AlertStatusChanged);

                if (!_suppressListChangedEvent)
                {
                    ReSort();
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in OnListChanged.
            this.Items[index].AlertStatusChanged -= new EventHandler(AlertList_AlertStatusChanged);
            base.RemoveItem(index);
        }

        void AlertList_AlertStatusChanged(object sender, EventArgs e)
        {
            if (!_suppressListChangedEvent)
            {
                ReSort();
            }
            if (sender is Alert)
            {
                FireAlertPropChangedEvent(new AlertPropChangedEventArgs(sender as Alert));
            }
        }

        /// <summary>
        /// Public so callers can raise the event themselves. It is skipped while
        /// SuppressPropChangedEvent is set or when no handler is attached.
        /// </summary>
        public void FireAlertPropChangedEvent(AlertPropChangedEventArgs e)
        {
            if (!_suppressPropChangedEvent)
            {
                if (AlertPropChanged != null)
                    AlertPropChanged(this, e);
            }
        }

        /// <summary>
        /// Shallow copy: the new list holds the same Alert objects, without a handler on them.
        /// </summary>
        public AlertList Copy()
        {
            AlertList newAlertList = new AlertList();
            newAlertList.RaiseListChangedEvents = false;
            foreach (Alert alert in this.Items)
            {
                newAlertList.Add(alert);
            }
            newAlertList.RaiseListChangedEvents = true;
            return newAlertList;
        }
    }
}
