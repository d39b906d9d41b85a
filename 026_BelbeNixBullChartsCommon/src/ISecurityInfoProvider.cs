using System;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// An interface that provides quick access to order fields for
    /// for a Security
    /// </summary>
    public interface ISecurityInfoProvider
    {
        /// <summary>
        /// Get the latest value for a specific price field for the given security
        /// </summary>
        /// <param name="security"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        object GetPriceFieldInfo(Security security, PriceField field);

        /// <summary>
        /// Get the latest value of a price field for the send security, but
        /// wait for the value to be loaded if it the SecurityManager is busy
        /// </summary>
        /// <param name="security"></param>
        /// <param name="field"></param>
        /// <param name="wait"></param>
        /// <returns></returns>
        object GetPriceFieldInfo2(Security security, PriceField field, bool wait);

        /// <summary>
        /// Looks up the value for a price field that applies to the latest date in the database
        /// for a specific security
        /// </summary>
        /// <param name="security"></param>
        /// <param name="field"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        object GetPriceFieldInfoByDate(Security security, PriceField field, DateTime date);

        /// <summary>
        /// Gets the latest date reference in the database
        /// </summary>
        DateTime LatestDateInDB { get; }

        /// <summary>
        /// Clears the provider's internal cache of price field objects
        /// </summary>
        void Clear();
    }
}
