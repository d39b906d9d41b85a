/*
 * Holds one transaction's valuation at a time point: its current market value, plus its market
 * value at six earlier horizons from one day to three years. The horizon values become percentage
 * profits against total cost. GetPortfolioReturns loads the portfolio's transactions up to the
 * time point and calls getPerformanceFromApi for their symbols, and only after that does its loop
 * read BullStoreHelper.performanceDataDict. Symbols judged delisted get a bare record; every other
 * transaction is priced by GetPortfolioReturn from keyed prices returned by GetValuationPrices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace PortfolioManager.Core.Model
{
    [Serializable]
    public class PortfolioReturn
    {
        public string Symbol;
        public TRANSACTION_TYPE Type;
        public TRANSACTION_POSITION Position;
        public decimal Quantity;
        public decimal LastPrice;
        public decimal TotalCost;

		public bool IsDelisted = false;
        public decimal MarketValueOneDayBehind;
		public decimal MarketValueOneWeekBehind;
		public decimal MarketValueFourWeekBehind;
		public decimal MarketValueThreeMonthsBehind;
		public decimal MarketValueOneYearBehind;
		public decimal MarketValueThreeYearsBehind;


		public decimal MarketValue
		{
		  
            get { return LastPrice * Quantity; }
		}

        public decimal ProfitEstimate
        {
            get { return MarketValue - TotalCost; }
        }

        /// <summary>
        /// Gives a fraction, not a percent: a market value of 250 on a cost of 200 gives 0.25. The
        /// horizon properties below scale by 100.
        /// </summary>
        public decimal Return
        {
           
            get { 
				if (TotalCost == 0)
                    return 0;

				return ProfitEstimate / TotalCost; }
        }

        /// <summary>
        /// Percent profit against cost at the horizon: a past value of 220 on a cost of 200 gives
        /// (220-200)*100/200 = 10. A zero cost, or an unset horizon value, returns 0 instead of
        /// -100.
        /// </summary>
        public decimal ProfitOneDayBehind
        {
           
            get { 
			
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueOneDayBehind == 0)
                    return 0;

                return (this.MarketValueOneDayBehind - TotalCost) * 100 / TotalCost;

			}
        }

        public decimal ProfitOneWeekBehind
        {
          
            get { 
			
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueOneWeekBehind == 0)
                    return 0;

                return (this.MarketValueOneWeekBehind - TotalCost) * 100 / TotalCost;

			}
        }

		/// <summary>
		/// Uses the same zero guards and percent formula as the one-day horizon, here on the
		/// four-week value.
		/// </summary>
		public decimal ProfitFourWeeksBehind
        {
           
            get { 
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueFourWeekBehind == 0)
                    return 0;

                return (this.MarketValueFourWeekBehind - TotalCost) * 100 / TotalCost;

			}
        }

        public decimal ProfitThreeMonthsBehind
        {
            get { 
			
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueThreeMonthsBehind == 0)
                    return 0;

                return (this.MarketValueThreeMonthsBehind - TotalCost) * 100 / TotalCost;

			} 
        }

        public decimal ProfitOneYearBehind
        {
            get { 
			
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueOneYearBehind == 0)
                    return 0;

                return (this.MarketValueOneYearBehind - TotalCost) * 100 / TotalCost;

			}
        }

        public decimal ProfitThreeYearsBehind
        {
           
            get { 
			
				if (TotalCost == 0)
                    return 0;

				if (this.MarketValueThreeYearsBehind == 0)
                    return 0;

                return (this.MarketValueThreeYearsBehind - TotalCost) * 100 / TotalCost;

			}
        }

		


        /// <summary>
        /// Returns null when GetValuationPrices has no "0_d" price, which means there is no current
        /// valuation. Otherwise "0_d" becomes LastPrice, and each horizon value is quantity times
        /// the price stored under that horizon's key.
        /// </summary>
        public static PortfolioReturn GetPortfolioReturn(
            string symbol, 
            TRANSACTION_TYPE type, 
            TRANSACTION_POSITION position,
            int quantity, 
            decimal totalCost, 
            DateTime timePoint)
        {
            PortfolioReturn portfolioReturn = null;
			var date = timePoint; 
			Dictionary<string , decimal> prices = BullStoreHelper.GetValuationPrices(symbol, date);
			if (prices.ContainsKey("0_d"))
			{
				portfolioReturn = new PortfolioReturn();
				portfolioReturn.Symbol = symbol;
				portfolioReturn.Type = type;
				portfolioReturn.Position = position;
				portfolioReturn.Quantity = quantity;
				portfolioReturn.TotalCost = totalCost;

				string key = "0_d";
				portfolioReturn.LastPrice = prices[key];

				date.AddDays(-1);
				key = "1_d";
				// The horizons are nested, each read only when the one before it was found. A
				// missing "1_w" therefore leaves the four-week through three-year values at 0,
				// even if their keys exist.
				if (prices.ContainsKey(key))
				{
					portfolioReturn.MarketValueOneDayBehind = quantity * prices[key];
				
					date.AddDays(-7);
					key = "1_w";	
					if (prices.ContainsKey(key))
					{
					portfolioReturn.MarketValueOneWeekBehind = quantity * prices[key];
						date.AddDays(-28);
						key = "4_w";
						if (prices.ContainsKey(key))
						{
							portfolioReturn.MarketValueFourWeekBehind = quantity * prices[key];
							date.AddMonths(-3);
							key = "3_m";
							if (prices.ContainsKey(key))
							{
								portfolioReturn.MarketValueThreeMonthsBehind = quantity * prices[key];
								date.AddYears(-1);
								key = "1_y";
								if (prices.ContainsKey(key))
								{
									portfolioReturn.MarketValueOneYearBehind = quantity * prices[key];
									date.AddYears(-3);
									key = "3_y";
									if (prices.ContainsKey(key))
									{
										portfolioReturn.MarketValueThreeYearsBehind = quantity * prices[key];
									}
								}
							}
						}
					}
				}
			}
            return portfolioReturn;
        }

        public static Collection<PortfolioReturn> GetPortfolioReturns(int portfolioid, DateTime timePoint)
        {
            Collection<PortfolioReturn> portfolioReturns = new Collection<PortfolioReturn>();

            Collection<Transaction> transactions = Transaction.RetriveAllTransactions(portfolioid, timePoint);

			BullStoreHelper.getPerformanceFromApi(MarketValuation.getAllSymbols(transactions), timePoint.ToString("yyyyMMdd"));

            foreach (Transaction transaction in transactions)
            {
                // A transaction counts as delisted only when its symbol is absent from the latest
                // security list and the performance dictionary also has no entry for it at the
                // yyyyMMdd date. A symbol absent from the list that still has data for that date
                // is priced normally.
                var isDelisted = 
                    !BullStoreHelper.SymbolExistsInTheLastestSecurityList(transaction.Symbol) &&
                    BullStoreHelper.getDataFromDict( 
														BullStoreHelper.performanceDataDict, 
														transaction.Symbol, 
														timePoint.ToString("yyyyMMdd")
													) == null;

				PortfolioReturn portfolioReturn;
               
				if (isDelisted)
				{
					portfolioReturn = new PortfolioReturn();
					portfolioReturn.IsDelisted = isDelisted;
					portfolioReturn.Symbol = transaction.Symbol;
				}
				else
				{
					// Quantity and TotalCost are unwrapped with .Value, so both must be set on
					// every transaction that is not delisted.
					portfolioReturn = GetPortfolioReturn(
						transaction.Symbol,
						transaction.Type,
						transaction.Position,
						transaction.Quantity.Value,
						transaction.TotalCost.Value,
						timePoint);
                }

				// A null result, meaning there was no current price, is dropped, so the collection
				// can hold fewer entries than there are transactions.
				if (portfolioReturn != null)
					portfolioReturns.Add(portfolioReturn);
            }
            return portfolioReturns;
        }

    }

}
