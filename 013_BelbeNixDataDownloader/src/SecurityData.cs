/*
 * Holds one security's descriptive, type, precision, issue, earnings and dividend values as public
 * mutable fields; string fields start as empty strings, int and decimal fields start at zero, and
 * dates such as Ex_Date are kept as strings.
 */
namespace BelbeNix.Data.Downloader
{
    public class SecurityData
    {
        public string Symbol = "";
        public string Description = "";
        public int Security_Type;
        public int Price_Precision;
        public string IndustryID = "";
        public string Has_Volume = "";
        public decimal Total_Class_Issue;
        public decimal Asset_Backing;
        public decimal Earnings_Rate_Per_Share;
        public decimal Dividend_Rate_Per_Share;
        public decimal Current_Dividend_Amount;
        public decimal Franked_Percent;
        public string Dividend_Type = "";
        public string Dividend_Payable_Date = "";
        public decimal Gross_Dividend_Amount;
        public decimal Total_Annual_Dividend_Rate_Per_Share;
        public string Ex_Date = "";
    }
}
