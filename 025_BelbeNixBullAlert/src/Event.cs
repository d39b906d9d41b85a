/*
 * Declares three event handler delegate types, each taking a sender and a matching alert
 * event-args object.
 */
namespace BelbeNix.BullAlert
{
  public delegate void AlertHistoryItemDeletedEventHandler(object sender, AlertHistoryItemDeletedEventArgs e);
  public delegate void AlertPropChangedEventHandler(object sender, AlertPropChangedEventArgs e);
  public delegate void AlertTriggeredEventHandler(object sender, AlertTriggeredEventArgs e);
}
