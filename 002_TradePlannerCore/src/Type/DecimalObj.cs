/*
 * Wraps a decimal in a reference type whose arithmetic operators return a new object, or null when
 * an operand is null or a divisor is zero. Plan formulas therefore never throw in those cases, and
 * a null result spreads through every later step.
 */
namespace TradePlanner.Core.Type
{
    public class DecimalObj
    {
        private decimal val;

        public DecimalObj()
        {
        }

        public DecimalObj(decimal val) => this.val = val;

        public decimal Value
        {
            get => val;
            set => val = value;
        }

        public static DecimalObj operator +(DecimalObj d1, DecimalObj d2) =>
            d1 == null || d2 == null ? null : new DecimalObj(d1.Value + d2.Value);

        public static DecimalObj operator -(DecimalObj d1, DecimalObj d2) =>
            d1 == null || d2 == null ? null : new DecimalObj(d1.Value - d2.Value);

        public static DecimalObj operator *(DecimalObj d1, DecimalObj d2) =>
            d1 == null || d2 == null ? null : new DecimalObj(d1.Value * d2.Value);

        public static DecimalObj operator *(DecimalObj d, int i) =>
            d == null ? null : new DecimalObj(d.Value * i);

        public static DecimalObj operator /(DecimalObj d1, DecimalObj d2) =>
            d1 != null && d2 != null && !(d2 == null | (d2.Value == 0M))
                ? new DecimalObj(d1.Value / d2.Value)
                : null;

        public static DecimalObj operator /(DecimalObj d, int i) =>
            d != null && i != 0 ? new DecimalObj(d.Value / i) : null;

        public static implicit operator DecimalObj(decimal d) => new DecimalObj(d);

        /// <summary>
        /// Reading a null back as a decimal gives zero, so once converted, a failed calculation and
        /// a true zero look the same.
        /// </summary>
        public static implicit operator decimal(DecimalObj d)
        {
            return d != null ? d.Value : decimal.Zero;
        }

        public override string ToString() => val.ToString();
    }
}
