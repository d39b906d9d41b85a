/*
 * A trend line that starts out as a ray: the constructor sets the ray format and turns on the end
 * extension by writing the fields directly, so the Format setter's flag handling does not run. Its
 * factory defaults extend forward but not backward, and InitExtendProp in the base line widget
 * reads them at the first paint after LoadDefaults.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class LineRayWidget : LineWidget
	{
    public LineRayWidget()
    {
      _format = LineFormat.RayLine;
      _extendEnd = true;
    }

    private LineRayWidget(SerializationInfo info, StreamingContext context): base (info, context)
    {
      Serialization.DeSerialize(this, info, context, typeof(LineRayWidget));
    }

    [SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      Serialization.Serialize(this, info, context, typeof(LineRayWidget));
    }

		public override string Name
		{
			get
			{
				return "Trendline";
			}
    }

    public override object GetFactoryDefaultSetting(Setting setting)
    {
      // Only the two extension defaults differ from the base line; every other setting falls
      // through to it.
      if (setting == Setting.ExtendLineRayForward)
        return true;
      if (setting == Setting.ExtendLineRayBackward)
        return false;
      return base.GetFactoryDefaultSetting (setting);
    }
  }
}
