/*
 * Carries one trade's time, TSNumber, price and quantity as event data, with a reset method and a
 * tab-separated text form.
 */
using System;

namespace BelbeNix.BullSignal {
    public class NewTradeEventArgs : EventArgs {
        
        public DateTime TradeTime;
        public int TSNumber;
        public Double Price;
        public Double Quantity;

        /// <summary>
        /// Computed on each read, so it follows later changes; e.g. Price 2.5 and Quantity 400 give
        /// 1000.
        /// </summary>
        public Double Value {
            get { return Price * Quantity; }
        }

        public void Clear() {
            TradeTime = DateTime.MinValue;
            TSNumber = 0;
            Price = 0;
            Quantity = 0;
        }
        public override string ToString() {
            return String.Format("Price={0:N3}\tQuantity={1:N0}\tDate={2}",
                            Price, Quantity, TradeTime);
        }
    }

}
