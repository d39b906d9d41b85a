namespace BelbeNix.Data
{
    /// <summary>
    /// Implemented by a class representing an instrument of negotiable financial value.
    /// </summary>
    public interface ISecurity
    {
        /// <summary>
        /// Security identity code.
        /// </summary>
        string Symbol
        {
            // Identity code used to key and look up securities.
            get;
        }
    }
}
