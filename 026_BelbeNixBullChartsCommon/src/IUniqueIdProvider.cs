namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// An interface used to provide a system-wide unique id
    /// </summary>
    public interface IUniqueIdProvider
    {
        /// <summary>
        /// Method used to request the next system-wide unique id object
        /// </summary>
        /// <returns></returns>
        int GetNextId();
    }
}
