/*
 * Builds a fresh lookup table from page keys to BelbeNix service entries, each holding the service
 * name to request and whether that service takes a symbol. The key and the service name often
 * differ, so callers must look up by key and use the entry's ServiceName. BelbeNixServiceEntry is
 * a simple holder for those two values.
 */
using System.Collections;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Contains the mappings between service names and BelbeNix file names.
    /// </summary>
    public sealed class LinkMap
    {
        /// <summary>
        /// The private constructor blocks instances; the class is used only through its static
        /// method.
        /// </summary>
        private LinkMap()
        {
        }

        /// <summary>
        /// Each call returns a new table, so a caller may change its copy without affecting later
        /// calls.
        /// </summary>
        public static IDictionary BuildLinkMap()
        {
            // Hashtable keys compare case-sensitively by default, and looking up a missing key
            // through IDictionary returns null, not an exception.
            Hashtable lookup = new Hashtable();

            // Queries
            lookup["PropertyTrusts"] = new BelbeNixServiceEntry("PropertyTrusts", false);
            lookup["OptionCalculator"] = new BelbeNixServiceEntry("OptionCalculator", true);
            // Example: the key TradesTicker gives the service name DynamicTrades, with a symbol
            // required.
            lookup["TradesTicker"] = new BelbeNixServiceEntry("DynamicTrades", true);
            lookup["EmailManager"] = new BelbeNixServiceEntry("Email", false);
            lookup["LatestTrades"] = new BelbeNixServiceEntry("Trades", true);
            lookup["TradeSummary"] = new BelbeNixServiceEntry("TradeSummary", true);
            lookup["Historical"] = new BelbeNixServiceEntry("Historical", true);
            lookup["Portfolios"] = new BelbeNixServiceEntry("Portfolio", false);
            lookup["NewsSearch"] = new BelbeNixServiceEntry("NewsSearch", true);
            lookup["NewsDesk"] = new BelbeNixServiceEntry("NewsDesk", false);
            // Market
            lookup["MarketScan"] = new BelbeNixServiceEntry("MarketScan", false);
            lookup["MarketMap"] = new BelbeNixServiceEntry("MarketMap", false);
            lookup["Scatter"] = new BelbeNixServiceEntry("Scatter", false);
            lookup["MarketPyramid"] = new BelbeNixServiceEntry("Pyramid", false);
            // A key may map to a short service name, as YearHighsLows does to 52wk, which takes no
            // symbol.
            lookup["YearHighsLows"] = new BelbeNixServiceEntry("52wk", false);
            lookup["PreOpenAlert"] = new BelbeNixServiceEntry("PreOpenAlert", false);
            lookup["MarketSummary"] = new BelbeNixServiceEntry("MarketSummary", false);
            lookup["MarketHistory"] = new BelbeNixServiceEntry("MarketHistory", false);
            lookup["AdvancesDeclines"] = new BelbeNixServiceEntry("AdvDec", false);
            lookup["GicsSectors"] = new BelbeNixServiceEntry("Sectors", false);
            lookup["SectorPerformance"] = new BelbeNixServiceEntry("SectorPerformance", false);
            lookup["Indices"] = new BelbeNixServiceEntry("Indices", false);
            lookup["WorldSummary"] = new BelbeNixServiceEntry("WorldSummary", false);
            lookup["WorldIndices"] = new BelbeNixServiceEntry("WorldIndices", false);
            lookup["ExchangeRates"] = new BelbeNixServiceEntry("ExchangeRates", false);
            lookup["CrossRates"] = new BelbeNixServiceEntry("CrossRates", false);
            lookup["NewIssues"] = new BelbeNixServiceEntry("NewIssues", false);
            lookup["RecentIssues"] = new BelbeNixServiceEntry("RecentIssues", false);
            lookup["UpcomingDividends"] = new BelbeNixServiceEntry("UpcomingDividends", false);
            lookup["SuspendedSecurities"] = new BelbeNixServiceEntry("Suspended", false);
            lookup["InterestSecurities"] = new BelbeNixServiceEntry("InterestSecurities", false);
            lookup["CompanyName"] = new BelbeNixServiceEntry("CodeChange", false);
            // Stocks
            lookup["SecuritySummary"] = new BelbeNixServiceEntry("SecuritySummary", true);
            lookup["TaxReport"] = new BelbeNixServiceEntry("TaxReport", true);
            lookup["Dividends"] = new BelbeNixServiceEntry("Dividends", true);
            lookup["Adjustments"] = new BelbeNixServiceEntry("Adjustments", true);
            lookup["SymbolSearch"] = new BelbeNixServiceEntry("CodeSearch", false);
            // Options
            lookup["OptionsReport"] = new BelbeNixServiceEntry("OptionSummary", true);
            lookup["WarrantsReport"] = new BelbeNixServiceEntry("WarrantSummary", true);
            // MarketDepth
            lookup["MarketDepth"] = new BelbeNixServiceEntry("DynamicDepth2", true);
            lookup["DepthChart"] = new BelbeNixServiceEntry("DepthChart", true);
            // Tools
            lookup["RangeReport"] = new BelbeNixServiceEntry("RangeReport", true);
            lookup["CoveredCallsITM"] = new BelbeNixServiceEntry("CoveredCallsITM", false);
            lookup["CoveredCallsOTM"] = new BelbeNixServiceEntry("CoveredCallsOTM", false);
            lookup["PayoffDiagram"] = new BelbeNixServiceEntry("PayoffDiagram", true);
            lookup["NewsDiary"] = new BelbeNixServiceEntry("NewsDiary", false);
            lookup["NewsPDF"] = new BelbeNixServiceEntry("NewsPDF", false);
            // Returned as the untyped IDictionary, so values must be cast to BelbeNixServiceEntry.
            return lookup;
        }
    }

    /// <summary>
    /// Public fields hold the values given to the constructor and can be changed after it runs.
    /// </summary>
    public class BelbeNixServiceEntry
    {
        public string ServiceName;
        /// <summary>
        /// True for services that need a security symbol, as for Historical and OptionsReport.
        /// </summary>
        public bool SymbolRequired;

        public BelbeNixServiceEntry(string service, bool symbolRequired)
        {
            ServiceName = service;
            SymbolRequired = symbolRequired;
        }
    }
}
