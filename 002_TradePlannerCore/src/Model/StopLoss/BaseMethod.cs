/*
 * Stop-loss calculators that place a stop price relative to an entry price. The caller sets
 * EntryPrice, Type and the subclass inputs, then calls Calculate, which writes StopLossTarget and
 * its intermediate values. Type picks the side: SHORT puts the stop above entry and LONG puts it
 * below. Because an unset Type field holds zero, it defaults to SHORT.
 */
using System;

namespace TradePlanner.Core.Model.StopLoss
{
    public enum STOP_LOSS_TYPE
    {
        SHORT,
        LONG
    }

    public abstract class BaseMethod
    {
        protected Type.DecimalObj entryPrice = new Type.DecimalObj();
        protected Type.DecimalObj stopLossTarget = new Type.DecimalObj();
        /// <summary>
        /// Input for TwoPercentRule, which divides by it; FixedPercentage ignores it.
        /// </summary>
        protected Type.DecimalObj quantity = new Type.DecimalObj();
        protected STOP_LOSS_TYPE type;

        

        public Type.DecimalObj EntryPrice
        {
            get { return entryPrice; }
            set { entryPrice = value; }
        }

        public Type.DecimalObj StopLossTarget
        {
            get { return stopLossTarget; }
            set { stopLossTarget = value; }
        }

        public Type.DecimalObj Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public STOP_LOSS_TYPE Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Empty in the base, so StopLossTarget is left untouched.
        /// </summary>
        public virtual void Calculate()
        { }
    }

    public class FixedPercentage : BaseMethod
    {
        private Type.DecimalObj percentageToRisk = new Type.DecimalObj();
        private Type.DecimalObj stopLossDollar = new Type.DecimalObj();

        public FixedPercentage() : base()
        { }



        public Type.DecimalObj PercentageToRisk
        {
            get { return percentageToRisk; }
            set { percentageToRisk = value; }
        }

        public Type.DecimalObj StopLossDollar
        {
            get { return stopLossDollar; }
            set { stopLossDollar = value; }
        }

        public override void Calculate()
        {
            // Both branches compute the same dollar distance and differ only in its sign; an
            // undefined Type value hits default and changes nothing.
            switch (Type)
            {
                case STOP_LOSS_TYPE.SHORT:
                    // Example: 5 percent of an entry of 100 is 5, so a SHORT stop lands at 105 and
                    // a LONG one at 95.
                    StopLossDollar = PercentageToRisk * EntryPrice / 100;
                    StopLossTarget = EntryPrice + StopLossDollar;
                    break;
                case STOP_LOSS_TYPE.LONG:
                    StopLossDollar = PercentageToRisk * EntryPrice / 100;
                    StopLossTarget = EntryPrice - StopLossDollar;
                    break;
                default:
                    break;
            }

        }
    }

    public class TwoPercentRule : BaseMethod
    {
        private Type.DecimalObj tradingCapital = new Type.DecimalObj();
        /// <summary>
        /// The percent of TradingCapital that may be lost, in whole percent units, so 2 means 2
        /// percent.
        /// </summary>
        private Type.DecimalObj percentage = new Type.DecimalObj();

        public TwoPercentRule() : base()
        { }


        private Type.DecimalObj availableCapital = new Type.DecimalObj();
        private Type.DecimalObj stopLossDollar = new Type.DecimalObj();
        private Type.DecimalObj stopLossPercent = new Type.DecimalObj();

        public Type.DecimalObj TradingCapital
        {
            get { return tradingCapital; }
            set { tradingCapital = value; }
        }

        public Type.DecimalObj Percentage
        {
            get { return percentage; }
            set { percentage = value; }
        }

        public Type.DecimalObj AvailableCapital
        {
            get { return availableCapital; }
            set { availableCapital = value; }
        }

        public Type.DecimalObj StopLossDollar
        {
            get { return stopLossDollar; }
            set { stopLossDollar = value; }
        }

        public Type.DecimalObj StopLossPercent
        {
            get { return stopLossPercent; }
            set { stopLossPercent = value; }
        }

        /// <summary>
        /// Works backward from a capital budget: the allowed loss is split across Quantity shares
        /// to find how far from entry the stop may sit.
        /// </summary>
        public override void Calculate()
        {
            switch (Type)
            {
                case STOP_LOSS_TYPE.SHORT:
                    AvailableCapital = TradingCapital * Percentage / 100;
                    // Example: 2 percent of 50000 is 1000; spread over 200 shares that is 5 per
                    // share.
                    StopLossDollar = AvailableCapital / Quantity;

                    // The same distance as a percent of entry: 5 on an entry of 100 is 5 percent.
                    StopLossPercent = StopLossDollar * 100 / EntryPrice;
                    StopLossTarget = EntryPrice + StopLossDollar;
                    break;
                case STOP_LOSS_TYPE.LONG:
                    AvailableCapital = TradingCapital * Percentage / 100;
                    StopLossDollar = AvailableCapital / Quantity;

                    StopLossPercent = StopLossDollar * 100 / EntryPrice;
                    // LONG stop sits below entry: 100 minus 5 gives 95.
                    StopLossTarget = EntryPrice - StopLossDollar;
                    break;
                default:
                    break;
            }
        }
    }
}
