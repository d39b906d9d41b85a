/*
 * Serializable event data carrying a trade's symbol and four optional prices; each price starts as
 * a null decimal?, meaning no value was given.
 */
namespace TradePlanner.Core.View
{
    using System;

    [Serializable]
    public class TradeCalculatorEventArgs : EventArgs
    {
        public string Symbol
        {
            get => _symbol;
            set => _symbol = value;
        }

        public decimal? Entry
        {
            get => _entry;
            set => _entry = value;
        }

        public decimal? Target
        {
            get => _target;
            set => _target = value;
        }

        public decimal? BreakEven
        {
            get => _breakeven;
            set => _breakeven = value;
        }

        public decimal? StopLoss
        {
            get => _stopLoss;
            set => _stopLoss = value;
        }

        /// <summary>
        /// The fields are public as well as backing the properties, so code can set them either way
        /// with the same effect.
        /// </summary>
        public string _symbol;
        public decimal? _entry = new decimal?();
        public decimal? _target = new decimal?();
        public decimal? _breakeven = new decimal?();
        public decimal? _stopLoss = new decimal?();
    }
}
