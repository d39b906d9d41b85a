/*
 * Event data classes that carry values from chart events to their handlers. Each takes its values
 * in the constructor and exposes them read-only. The only values a handler can change are
 * ShortCutTypedEventArgs.Matched and the Cancel flag inherited by BeforeWidgetPlacingEventArgs,
 * which let a handler answer back to the code that raised the event. Several classes provide a
 * static Empty instance built from null, zero or minimum values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts
{
	public class SecurityEventArgs : EventArgs
	{
		private readonly Security _security;
		public Security Security
		{
			get { return _security; }
		}
		public SecurityEventArgs(Security security)
		{
			// A null security is rejected here, so handlers can read Security without a null
			// check.
			if(security == null)
			{
				throw new ArgumentNullException("security");
			}
			_security = security;
		}
	}

	public class ShortCutTypedEventArgs : EventArgs 
	{
		private readonly string _shortCut;
		private bool _matched;

		public string ShortCut
		{
			get { return _shortCut; }
		}

		public bool Matched
		{
			get { return _matched; }
			// Starts false; a handler sets it to true to report that the typed shortcut was
			// recognised.
			set 
			{ 
				_matched = value; 
			}
		}
		public ShortCutTypedEventArgs(string shortCut) 
		{
			_shortCut = shortCut;
		}
	}

	public class RemovedDataEventArgs : EventArgs
	{
		public readonly DateTime StartTime;
		public readonly DateTime EndTime;

		public RemovedDataEventArgs(DateTime startTime, DateTime endTime)
		{
			StartTime = startTime;
			EndTime = endTime;
		}
	}

	public class TimeRangeChangedEventArgs : EventArgs
	{
		private readonly bool _dueToLiveUpdate;

		public TimeRangeChangedEventArgs(bool dueToLiveUpdate)
		{
			_dueToLiveUpdate = dueToLiveUpdate;
		}

		public bool DueToLiveUpdate { get { return _dueToLiveUpdate; } }
	}

	public class NewDataEventArgs : EventArgs
	{
		public readonly DateTime StartTime;
		public readonly DateTime EndTime;
		public readonly bool MoreExpected;
		
		/// <summary>
		/// With no times given, the range runs from DateTime.MinValue to DateTime.MaxValue and
		/// covers the whole time line.
		/// </summary>
		public NewDataEventArgs(bool moreExpected) : 
            this(DateTime.MinValue, DateTime.MaxValue, moreExpected) {}

		/// <summary>
		/// A single timestamp becomes a zero-length range whose start and end are equal.
		/// </summary>
		public NewDataEventArgs(DateTime time, bool moreExpected) :
			this(time, time, moreExpected) { }

		public NewDataEventArgs(DateTime startTime, DateTime endTime, bool moreExpected)
		{
			StartTime = startTime;
			EndTime = endTime;
			MoreExpected = moreExpected;
		}
	}

	public class WidgetPlacedEventArgs : EventArgs
	{
		private readonly Widget _widget;
		public Widget Widget { get { return _widget; } }

		public WidgetPlacedEventArgs(Widget widget)
		{
			_widget = widget;
		}
		/// <summary>
		/// Shared instance whose Widget is null.
		/// </summary>
		public static readonly WidgetPlacedEventArgs Empty = new WidgetPlacedEventArgs(null);
	}

	/// <summary>
	/// Setting the inherited Cancel flag lets a handler stop the widget from being placed.
	/// </summary>
	public class BeforeWidgetPlacingEventArgs : CancelEventArgs
	{
		private readonly Widget _widget;
		public Widget Widget { get { return _widget; } }
	
		public BeforeWidgetPlacingEventArgs(Widget widget)
		{
			_widget = widget;
		}
		public static readonly BeforeWidgetPlacingEventArgs Empty = new BeforeWidgetPlacingEventArgs(null);
	}

	/// <summary>
	/// Both values are typed as object, so a handler must cast them to the property's actual type.
	/// </summary>
	public class PropertyChangedEventArgs : EventArgs 
	{
		private readonly object _oldValue;
		private readonly object _newValue;
				
		public object OldValue { get { return _oldValue; } }
		public object NewValue { get { return _newValue; } }

		public PropertyChangedEventArgs(object oldValue, object newValue)
		{
			_oldValue = oldValue;
			_newValue = newValue;
		}
	}

	public class CursorInfoChangedEventArgs : EventArgs 
	{
		private readonly Point _point;
		private readonly DateTime _dateTime;
		private readonly double _value;
		private readonly TimeAxis _timeAxis;
		private readonly ValueAxis _valueAxis;

		public CursorInfoChangedEventArgs(Point point, DateTime dateTime, double value, TimeAxis timeAxis, ValueAxis valueAxis)
		{
			_point = point;
			_dateTime = dateTime;
			_value = value;
			_timeAxis = timeAxis;
			_valueAxis = valueAxis;
		}

		public Point Point { get { return _point; } }
		public DateTime DateTime { get { return _dateTime; } }
		public double Value { get { return _value; } }
		public TimeAxis TimeAxis { get { return _timeAxis; } }
		public ValueAxis ValueAxis { get { return _valueAxis; } }

		/// <summary>
		/// Holds Point.Empty, DateTime.MinValue, a value of 0 and no axes, for use when there is no
		/// cursor position to report.
		/// </summary>
		public static readonly CursorInfoChangedEventArgs Empty = 
			new CursorInfoChangedEventArgs(Point.Empty, DateTime.MinValue, 0, null, null);
	}

	public class StartedTypingSymbolEventArgs : EventArgs
	{
		private readonly string _symbol;

		public StartedTypingSymbolEventArgs(string symbol)
		{
			_symbol = symbol;
		}

		public string Symbol
		{
			get { return _symbol; }
		}
	}

	public class ShowDialogEventArgs : EventArgs
	{
		private readonly bool _showing;

		public ShowDialogEventArgs(bool showing)
		{
			_showing = showing;
		}

		public bool Showing
		{
			get { return _showing; }
		}
	}

	public class SaveCsvDataEventArgs : EventArgs
	{
		private readonly Plot _plot;

		public SaveCsvDataEventArgs(Plot plot)
		{
			_plot = plot;
		}

		public Plot Plot
		{
			get { return _plot; }
		}
	}

	public class ChartObjectChangedEventArgs : EventArgs
	{
		private ChartObjectChangedAction _action;
		public ChartObjectChangedAction Action
		{
			get { return _action; }
		}
		public ChartObjectChangedEventArgs(ChartObjectChangedAction action)
		{
			_action = action;
		}
	}
}
