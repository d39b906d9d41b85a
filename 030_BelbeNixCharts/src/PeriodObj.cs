namespace BelbeNix.Charts
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	using BelbeNix.Data;

    /// <summary>
    /// PeriodObj used in TimeAxis for storing information about the different periods displayed in the time axis.
    /// TransOffset and TransScale are tied to the scale calculations 
    /// for date axis transformation.
    /// </summary>
    [Serializable]
    public class PeriodObj: ISerializable, IDeserializationCallback
    {
        #region Private Attributes

        private Period _period;
        private PeriodUnit _periodUnit;
        private int _periodQuantity;

        /// <summary>
        /// The transform constants and the visible seconds per pixel are not persisted; after
        /// deserialization they stay zero until the owning axis sets them again.
        /// </summary>
        [NonSerialized]
        private double _transOffset;
        [NonSerialized]
        private double _transScale;
        [NonSerialized]
        private double _visibleSecondsPerPixel;

        #endregion Private Attributes

        #region Constructors

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="period"></param>
        public PeriodObj(Period period)
        {
            _period = period;
            // Both derived fields come from the same period, so they stay consistent with Period
            // for the life of the object.
            _periodUnit = PeriodInfo.GetUnit(period);
            _periodQuantity = PeriodInfo.GetQuantity(period);
        }

		/// <summary>
		/// Initialize the quantity and units.
		/// </summary>
		/// <param name="sender"></param>
        public void OnDeserialization(Object sender)
        {
            // Unit and quantity are always derived from the period, so only the period needs to
            // survive serialization; rebuilding them here keeps them in step with it.
            _periodUnit = PeriodInfo.GetUnit(Period);
            _periodQuantity = PeriodInfo.GetQuantity(Period);
        }
        #endregion Constructors

        #region Serialization
        /// <summary>
		/// Deserialization constructor.
		/// </summary>
		protected PeriodObj(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(PeriodObj)); 
		}

		/// <summary>
		/// Serialization function.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)] 
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.Serialize(this, info, context, typeof(PeriodObj)); 
		}
		#endregion Serialization

		#region Public Members


        /// <summary>
        /// PeriodObject constructed with input period.
        /// </summary>
        public Period Period
        {
            get{return(_period);}
        }
        /// <summary>
        /// Unit of the period.
        /// </summary>
        public PeriodUnit PeriodUnit
        {
            get { return (_periodUnit); }
        }
        /// <summary>
        /// Quantity of the period.
        /// </summary>
        public int PeriodQuantity
        {
            get { return (_periodQuantity); }
        }

        /// <summary>
        /// Constant used to transform dates to chart coordinates.
        /// </summary>
        public double TransOffset
        {
            get { return (_transOffset); }

            set { _transOffset = value; }
        }

        /// <summary>
        /// Constant used to transform dates to chart coordinates.
        /// </summary>
        public double TransScale
        {
            get { return (_transScale); }

            set { _transScale = value; }
        }
        /// <summary>
        /// Get/Set number of visible seconds per pixel.
        /// </summary>
        public double VisibleSecondsPerPixel
        {
            get { return _visibleSecondsPerPixel; }
            set { _visibleSecondsPerPixel = value; }
        }

#endregion Public Members

	}
}
