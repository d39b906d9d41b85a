/*
 * Serves as the base for widgets whose results depend on the data set of the Plot they are scaled
 * against. It keeps a dirty flag that starts true and is set again when the scale parent changes,
 * the points change, the widget is deserialized, or the parent's data set raises NewData or
 * InvalidateData. Subclasses clear the flag after recalculating. The data set handlers are
 * attached on a parent change or after deserialization, and detached on Dispose or when the parent
 * changes again.
 */
using System;
using System.Runtime.Serialization;

using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public abstract class DataAwareWidget : Widget, ISerializable, IDeserializationCallback
	{
		[NonSerialized]
		private Boolean _dirty = true;

		protected DataAwareWidget()
			: base()
		{

			InvalidateCalculations();
		}
		public override void Dispose()
		{
			// Detaches the handlers so the data set no longer refers to this widget after
			// disposal.
			if (DataSet != null)
			{
				DataSet.NewData -= new NewDataEventHandler(DataSet_NewData);
				DataSet.InvalidateData -= new EventHandler(DataSet_InvalidateData);
			}

			base.Dispose();
		}

		public virtual void OnDeserialization(object sender)
		{
			// Handlers are attached again after deserialization so data updates keep marking the
			// widget dirty.
			if (this.DataSet != null)
			{
				this.DataSet.NewData += new NewDataEventHandler(DataSet_NewData);
				this.DataSet.InvalidateData += new EventHandler(DataSet_InvalidateData);
			}
			if (this.ScaleParent != null) 
				this.ScaleParent.HasAttached();
			
			InvalidateCalculations();
		}

		protected DataAwareWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(DataAwareWidget));

			InvalidateCalculations();	// not overridable so can be called in constructor
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(DataAwareWidget));
		}
		public DataSet DataSet
		{
			get
			{
				// Null whenever the scale parent is missing or is not a Plot.
				Plot p = this.ScaleParent as Plot;
				if (p == null)
					return null;
				
				return p.DataSet;
			}
		}

		protected override void OnScaleParentChanged(Widget oldParent, Widget newParent)
		{
			Plot oldPlot = oldParent as Plot;
			Plot newPlot = newParent as Plot;

			// Old handlers are removed before new ones are added, so data from the previous plot
			// no longer marks this widget dirty.
			if (oldPlot != null)
			{
				oldPlot.DataSet.NewData -= new NewDataEventHandler(DataSet_NewData);
				oldPlot.DataSet.InvalidateData -= new EventHandler(DataSet_InvalidateData);
			}

			if (newPlot != null)
			{
				newPlot.DataSet.NewData += new NewDataEventHandler(DataSet_NewData);
				newPlot.DataSet.InvalidateData += new EventHandler(DataSet_InvalidateData);
			}

			if(newPlot != null)
				newPlot.HasAttached();

			InvalidateCalculations();
		}

		public int DataColumn
		{
			get
			{
				Plot p = this.ScaleParent as Plot;
				if (p != null)
					return p.DataColumn;
				
				// -1 signals that there is no Plot parent to take a column from.
				return -1;
			}
		}

        public override bool CanSnapToData
        {
            get { return false; }
        }
        public int TimeColumn
		{
			get { return 0; }
		}

		public Boolean Dirty
		{
			get { return _dirty; }
			// Assigning false marks the widget clean after recalculation.
			set { _dirty = value; }
		}
		// ensure the widget is recalculated
		// the next time it is drawn
		protected void InvalidateCalculations()
		{
			_dirty = true;
		}
		public override void VirtualPointsChanged()
		{
			InvalidateCalculations();
		}
		private void DataSet_NewData(object sender, NewDataEventArgs e)
		{
			InvalidateCalculations();
		}
		private void DataSet_InvalidateData(object sender, EventArgs e)
		{
			InvalidateCalculations();
		}

		/// <summary>
		/// True for the parent's own data set or any data set it depends on; false when there is no
		/// Plot parent.
		/// </summary>
		public override Boolean DependsOn(DataSet dataSet)
		{
			if (this.DataSet == null)
				return false;
			
			return this.DataSet == dataSet || this.DataSet.DependsOn(dataSet);
		}
	}
}
