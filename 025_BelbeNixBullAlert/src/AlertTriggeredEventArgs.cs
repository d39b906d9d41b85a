/*
 * Event data carrying the alert that fired and the value it fired at.
 */
using System;
namespace BelbeNix.BullAlert
{
	public class AlertTriggeredEventArgs : EventArgs 
	{
		public Alert TriggeredAlert;
		public double TriggeredValue;
		
		public AlertTriggeredEventArgs(Alert alert, double triggeredValue) {
			TriggeredAlert = alert;
			TriggeredValue = triggeredValue;
		}
	}
}
