namespace BelbeNix.Charts
{
	using BelbeNix.Data;

    /// <summary>
    /// Simple Date/Tick pair
    /// </summary>
    public class DateTick
    {
        #region Attributes

        /// <summary>
        /// Date expressed as an integer
        /// </summary>
        public int date;

        /// <summary>
        /// Time tick value
        /// </summary>
        public long tick;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Construct a simple DateTick object which is simply a combination of 
        /// a date integer and a time tick as a long int.
        /// </summary>
        public DateTick()
        {
        }

        #endregion Constructors
    }
}
