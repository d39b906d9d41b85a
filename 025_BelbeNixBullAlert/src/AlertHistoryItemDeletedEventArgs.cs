/*
 * Carries the history item removed by the Delete key to AlertHistoryItemDeleted subscribers.
 */
using System;

namespace BelbeNix.BullAlert
{
	public class AlertHistoryItemDeletedEventArgs : EventArgs
    {
        public AlertHistoryItem Item = null;

        public AlertHistoryItemDeletedEventArgs(AlertHistoryItem item)
        {
            Item = item;
        }
    }
}
