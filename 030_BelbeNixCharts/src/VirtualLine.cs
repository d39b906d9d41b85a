/*
 * Models chart annotation points as a date and value pair with an optional name, plus a
 * non-serialized anchor copy used while dragging. Drags move a point by pixel deltas measured from
 * the anchor and converted through the chart axes. Nudges step a point by whole bars or by fixed
 * value increments. VertVirtualPoint and HorzVirtualPoint only add constructors and chain
 * serialization so that base fields are handled before their own.
 */
using System;
using System.Runtime.Serialization;

namespace BelbeNix.Charts
{
	#region VirtualPoint
	/// <summary>
	/// This is the base class for virtual points. Virtual points
	/// are used for chart annotation. A virtual line may also be placed
	/// on a Study pane.
	/// </summary>
	[Serializable]
	public class VirtualPoint : ISerializable
	{
		private DateTime _X;
		private double _Y;
		private string _name;
		/// <summary>
		/// Not serialized, and the deserializing constructor does not call SetAnchor, so these keep
		/// default values until SetAnchor runs.
		/// </summary>
		[NonSerialized] private DateTime _anchorX;
		[NonSerialized] private double _anchorY;

		public VirtualPoint(VirtualPoint v)
		{
			_X = v.X;
			_Y = v.Y;
			_name = v.Name;
			SetAnchor();
		}

		public VirtualPoint(VirtualPoint v,string name)
		{
			_X = v.X;
			_Y = v.Y;
			_name = name;
			SetAnchor();
		}

		public VirtualPoint(DateTime x,double y, string name)
		{
			_X = x;
			_Y = y;
			_name = name;
			SetAnchor();
		}

		public DatePrice DatePrice
		{
			get{return new DatePrice(_X,_Y);}
		}

		#region ISerializable Members

		protected VirtualPoint(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this,info,context,typeof(VirtualPoint));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(VirtualPoint));
		}

		#endregion

		#region Properties
		public DateTime X
		{
			get{return _X;}
			set{_X=value;}
		}

		public double Y
		{
			get{return _Y;}
			set{_Y=value;}
		}

		public string Name
		{
			get{return _name;}
			set{_name=value;}
		}

		/// <summary>
		/// Gives the name followed by a space, or an empty string when the name is null or empty,
		/// so it can be placed before other text.
		/// </summary>
		public string NamePlusSpace
		{
			get
			{
				if(_name != null && _name.Length>0)
					return _name + " ";
				else
					return "";
			}
		}
		#endregion
		// x		date
		// y		Price or value
		// name		Name of this point
		
		#region Overridables
		public void SetAnchor()
		{
			_anchorX = _X;
			_anchorY = _Y;
		}

		public void MoveXFromAnchor(int deltaX,ITimeAxis timeAxis)
		{
			// Converts the anchor time to a pixel position, adds the delta and converts back, so
			// each move during a drag applies the total delta from the anchor rather than
			// accumulating steps.
			_X = timeAxis.TransformPosition(timeAxis.TransformTime(_anchorX)+deltaX);
		}

		public void MoveYFromAnchor(int deltaY, ValueAxis valueAxis)
		{
			// Applies the same pixel round trip on the value axis.
			_Y = valueAxis.TransformPosition(valueAxis.TransformValue(_anchorY)+deltaY);
		}

		public void NudgeLeftRight(int deltaX,ITimeAxis timeAxis)
		{
			// Moves by whole bars through the time axis rather than by pixels.
			if(deltaX != 0)
				_X = timeAxis.AddTicks(_X,deltaX,TimeDelta.Bars);
		}

		public void NudgeUpDown(int deltaY, ValueAxis valueAxis)
		{
			if(deltaY != 0)
			{
				// Snaps to the nearest 0.005 before stepping: 1.2437 gives 248.74 + 0.5, floored
				// to 249, which is 1.245, and deltaY 1 then gives 1.25.
				_Y=Math.Floor(_Y*200+0.5)/200;
				_Y += 0.005 * deltaY;
			}
		}
		#endregion

		#region Drawing
		public string ToolTip()
		{
			return ToolTip("");
		}

		public string ToolTip(string prefix)
		{
			// {1:d} and {1:t} give the short date and short time of X in the current culture, and
			// the prefix starts each of the three lines.
			return String.Format("{0}Date: {1:d}\r\n{0}Time: {1:t}\r\n{0}Value: {2}",prefix, X,Y);
		}
		#endregion
	}
	#endregion

	#region VertVirtualPoint
	[Serializable]
	public class VertVirtualPoint : VirtualPoint
	{
		public VertVirtualPoint(VirtualPoint v)
			: base(v)
		{
		}

		public VertVirtualPoint(VirtualPoint v, string name)
			: base(v,name)
		{
		}

		/// <summary>
		/// X is set to DateTime.MinValue, since only the value is given.
		/// </summary>
		public VertVirtualPoint(double y,string name)
			: base(DateTime.MinValue,y,name)
		{
		}

		#region ISerializable Members

		protected VertVirtualPoint(SerializationInfo info, StreamingContext context)
			: base(info,context)
		{
			// The base constructor restores VirtualPoint fields first, then this call restores
			// this type's own fields.
			BelbeNix.Utils.Serialization.DeSerialize(this,info,context,typeof(VertVirtualPoint));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(VertVirtualPoint));
		}

		#endregion
	}
	#endregion

	#region HorzVirtualPoint
	[Serializable]
	public class HorzVirtualPoint : VirtualPoint
	{
		public HorzVirtualPoint(VirtualPoint v)
			: base(v)
		{
		}

		public HorzVirtualPoint(VirtualPoint v,string name)
			: base(v, name)
		{
		}

		/// <summary>
		/// Y starts at 0.
		/// </summary>
		public HorzVirtualPoint(DateTime x,string name)
			: base(x,0,name)
		{
		}

		public HorzVirtualPoint(DateTime x, double y, string name)
			: base(x,y,name)
		{
		}

		#region ISerializable Members

		protected HorzVirtualPoint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(HorzVirtualPoint));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(HorzVirtualPoint));
		}

		#endregion
	}
	#endregion

}
