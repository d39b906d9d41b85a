/*
 * One price bar: open, high, low, close and volume as decimals, plus a date that defaults to
 * MinValue.
 */
using System;

namespace BelbeNix.Data.Downloader
{
    public class Stock
    {
        public decimal open;
        public decimal high;
        public decimal low;
        public decimal close;
        public decimal volume;
        public DateTime date = DateTime.MinValue;
    }
}
