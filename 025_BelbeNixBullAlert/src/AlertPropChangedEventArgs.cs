/*
 * Event data naming the alert whose property changed.
 */
using System;
namespace BelbeNix.BullAlert
{
	public class AlertPropChangedEventArgs : EventArgs {
		public Alert Alert;
		public AlertPropChangedEventArgs(Alert alert) {
			Alert = alert;
		}
	}
}
