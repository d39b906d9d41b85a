/*
 * Position-sizing calculators that turn an entry price and capital inputs into a share count. A
 * caller sets the inputs on DecimalObj properties, then calls Calculate, which writes
 * QuantityToTrade and any intermediate values; the base Calculate does nothing. Each subclass
 * keeps its own capital fields, so inputs must be set on the concrete type.
 */
using System;

namespace TradePlanner.Core.Model.Quantity
{
    public abstract class BaseMethod
    {
        private Type.DecimalObj entryPrice = new Type.DecimalObj();
        private Type.DecimalObj stopLossPrice = new Type.DecimalObj();
        private Type.DecimalObj quantityToTrade = new Type.DecimalObj();

        public Type.DecimalObj EntryPrice
        {
            get { return entryPrice; }
            set { entryPrice = value; }
        }

        public Type.DecimalObj QuantityToTrade
        {
            get { return quantityToTrade; }
            set { quantityToTrade = value; }
        }

        public Type.DecimalObj StopLossPrice
        {
            get { return stopLossPrice; }
            set { stopLossPrice = value; }
        }


        /// <summary>
        /// Left empty here, so calling it on a subclass without an override leaves QuantityToTrade
        /// as it was.
        /// </summary>
        public virtual void Calculate()
        { }

    }

    public class FixedDollar : BaseMethod
    {
        private Type.DecimalObj tradingCapital = new Type.DecimalObj();

        public FixedDollar() : base()
        { }

        public Type.DecimalObj TradingCapital
        {
            get { return tradingCapital; }
            set { tradingCapital = value; }
        }

        /// <summary>
        /// Spends all of the capital at the entry price: 10000 of capital at an entry of 50 gives
        /// 200.
        /// </summary>
        public override void Calculate()
        {
            QuantityToTrade = TradingCapital / EntryPrice;
        }

    }

    public class FixedPercentage : BaseMethod
    {
        private Type.DecimalObj tradingCapital = new Type.DecimalObj();
        private Type.DecimalObj percentageToRisk = new Type.DecimalObj();

        public FixedPercentage() : base()
        { }


        /// <summary>
        /// An output written by Calculate, not an input.
        /// </summary>
        private Type.DecimalObj availableCapital = new Type.DecimalObj();

        public Type.DecimalObj TradingCaptial
        {
            get { return tradingCapital; }
            set { tradingCapital = value; }
        }

        public Type.DecimalObj PercentageToRisk
        {
            get { return percentageToRisk; }
            set { percentageToRisk = value; }
        }

        public Type.DecimalObj AvailableCapital
        {
            get { return availableCapital; }
            set { availableCapital = value; }
        }

        public override void Calculate()
        {
            // Only a percentage of the capital is spent: 2 percent of 50000 gives 1000, which at
            // an entry of 50 buys 20.
            AvailableCapital = PercentageToRisk * TradingCaptial / 100;
            QuantityToTrade = AvailableCapital / EntryPrice;
        }
    }

    public class TwoRiskRule : BaseMethod
    {
        private Type.DecimalObj tradingCapital = new Type.DecimalObj();
        private Type.DecimalObj percentageToRisk = new Type.DecimalObj();

        public TwoRiskRule() : base()
        { }



        private Type.DecimalObj availableCapital = new Type.DecimalObj();
        private Type.DecimalObj amountOfRisk = new Type.DecimalObj();

        public Type.DecimalObj TradingCaptial
        {
            get { return tradingCapital; }
            set { tradingCapital = value; }
        }

        public Type.DecimalObj PercentageToRisk
        {
            get { return percentageToRisk; }
            set { percentageToRisk = value; }
        }

        public Type.DecimalObj AvailableCapital
        {
            get { return availableCapital; }
            set { availableCapital = value; }
        }

        public Type.DecimalObj AmountOfRisk
        {
            get { return amountOfRisk; }
            set { amountOfRisk = value; }
        }


        /// <summary>
        /// Sizes by risk per share rather than by price, so StopLossPrice must be set before this
        /// runs.
        /// </summary>
        public override void Calculate()
        {
            AvailableCapital = PercentageToRisk * TradingCaptial / 100;
            // Risk per share; a stop above the entry makes this value, and so the quantity,
            // negative.
            AmountOfRisk = EntryPrice - StopLossPrice;
            // Example: 2 percent of 50000 is 1000; an entry of 50 with a stop at 45 risks 5 per
            // share, giving 200.
            QuantityToTrade = AvailableCapital / AmountOfRisk;
        }
    }
}
