/*
 * Turns the line widget into an infinite trendline by setting the InfiniteLine format and
 * extending both ends when it is created. It also supplies its own name and factory defaults. The
 * deserialisation constructor does not run the default constructor, so a loaded widget's format
 * and extend flags come from the stored data.
 */
using System;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Widgets;
using BelbeNix.Common;
using BelbeNix.Controls;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
  /// <summary>
  /// Infinite trend line widget.
  /// </summary>
  [Serializable]
  public class InfiniteLineWidget : LineWidget
  {
    /// <summary>Default constructor.</summary>
    public InfiniteLineWidget()
    {
      this._format = LineFormat.InfiniteLine;
      this._extendEnd  = this._extendStart = true;
    }


    /// <summary>Deserialisation constructor.</summary>
    private InfiniteLineWidget(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      Serialization.DeSerialize(this, info, context, typeof(InfiniteLineWidget));
    }

    /// <summary>Implementation of ISerializable interface.</summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      Serialization.Serialize(this, info, context, typeof(InfiniteLineWidget));
    }

    /// <summary>Override. Returns "Trendline".</summary>
    public override string Name
    {
      get { return "Trendline"; }
    }



    /// <summary>
    /// Both end-extension settings default to true for this widget, and every other setting defers
    /// to LineWidget.
    /// </summary>
    public override object GetFactoryDefaultSetting(Setting setting)
		{
		  switch(setting)
			{
				case Setting.ExtendEnd_InfiniteLine:
          return true;
				case Setting.ExtendEndLV_InfiniteLine:
					return true;
        default:
          return base.GetFactoryDefaultSetting(setting);
			}
		}
  }
}
