/*
 * Supplies connection strings for the two databases, built through DButils on every property read.
 */
using BelbeNix.Common;

namespace TradePlanner.Core.DAO
{
    public static class Settings
    {
        public static string PortfolioDSN { get => DButils.DataSource(false, "BullUser"); }
        public static string BullStoreDSN { get => DButils.DataSource(false, "BullStore"); }
    }
}
