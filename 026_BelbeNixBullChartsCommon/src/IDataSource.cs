/*
 * Declares what a market data source must provide to the rest of the program. This covers start-up
 * and shutdown, security lookup and creation by symbol, name and symbol-list searches, and
 * factories for interval and market-interval requests. It also covers date helpers such as the
 * daily data range, the trading dates between two dates, and the snapshot time.
 */
namespace BelbeNix.BullCharts.Common;
public interface IDataSource
{
    void Init();
    void ShutDown();
    string GetAboutText();
    void OnStatusIconClicked();
    BelbeNix.BullCharts.Common.SecurityList AllSecurities { get; }
    BelbeNix.BullCharts.Common.Security GetSecurity(string symbol);
    BelbeNix.BullCharts.Common.Security CreateGenericSecurity(string symbol);
    string GetSecurityName(string symbol);
    BelbeNix.BullCharts.Common.ISecurityGroup DefaultSecurityGroup { get; }
    BelbeNix.BullCharts.Common.SecurityList SearchSecurityByName(string term, BelbeNix.BullCharts.Common.SearchColumn searchColumn);
    BelbeNix.BullCharts.Common.SecurityList SearchSecurityBySymbolList(string symList);
    BelbeNix.BullSignal.Interval.IntervalRequest CreateIntervalRequest();
    bool SupportsIntradayIntervals { get; }
    BelbeNix.BullSignal.MarketInterval.MarketIntervalRequest CreateMarketIntervalRequest();
    BelbeNix.BullSignal.MarketInterval.MarketIntervalRequest CreateMarketIntervalRequest(string name);
    /// <summary>
    /// The empty-string default is fixed in each caller at compile time, so changing it here does
    /// not update callers that are already built.
    /// </summary>
    BelbeNix.Data.DateRange DailyDataRange(string symbol = "");
    System.Collections.Specialized.StringCollection GetDateList(System.DateTime startDate, System.DateTime endDate);
    System.DateTime GetSnapshotTime();
}
