/*
 * Declares the event-handler delegate types of the chart namespace. Every one takes the raising
 * object as sender and its own matching EventArgs class as e, so each event carries its data in a
 * dedicated argument type.
 */
using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Common;			// ExceptionBox
using System.Windows.Forms;
using BelbeNix.Collections;
using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Properties;

namespace BelbeNix.Charts
{
	#region Delegates

	public delegate void BeforeWidgetPlacingEventHandler
		(object sender, BeforeWidgetPlacingEventArgs e);

	public delegate void ChartObjectChangedEventHandler
		(object sender, ChartObjectChangedEventArgs e);

	public delegate void CursorInfoChangedEventHandler(object sender, CursorInfoChangedEventArgs e);

	public delegate void NewDataEventHandler
		(object sender, NewDataEventArgs e);

	/// <summary>
	/// Shares its name with System.ComponentModel.PropertyChangedEventHandler, so a file importing
	/// both namespaces must qualify the name to avoid an ambiguous reference.
	/// </summary>
	public delegate void PropertyChangedEventHandler
		(object sender, PropertyChangedEventArgs e);

	public delegate void RemovedDataEventHandler
		(object sender, RemovedDataEventArgs e);

	public delegate void SaveCsvDataEventHandler
		(object sender, SaveCsvDataEventArgs e);

	public delegate void SecurityEventHandler
		(object sender, SecurityEventArgs e);

	public delegate void ShortCutTypedEventHandler(
		object sender, ShortCutTypedEventArgs e);

	public delegate void ShowDialogEventHandler
		(object sender, ShowDialogEventArgs e);

	public delegate void StartedTypingSymbolEventHandler
		(object sender, StartedTypingSymbolEventArgs e);

	public delegate void WidgetPlacedEventHandler
		(object sender, WidgetPlacedEventArgs e);

	#endregion
}
