/*
 * One symbol's trading row: prices, volume, value and trade count, with the date kept as a string.
 */
namespace BelbeNix.Data.Downloader
{
    public class StockData
    {
        public string Symbol = "";
        public string Date = "";
        public decimal Open;
        public decimal High;
        public decimal Low;
        public decimal Close;
        public decimal Volume;
        public decimal Value;
        public decimal Trades;
    }
}
