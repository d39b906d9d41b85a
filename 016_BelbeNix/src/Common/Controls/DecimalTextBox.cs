using System;

namespace BelbeNix.Common.Controls
{
    /// <summary>
    /// A box for a decimal number; Value holds the number from the most recent IsReady call
    /// and is null when that call failed.
    /// </summary>
    public class DecimalTextBox : AutoValidateTextBox
    {
        protected Decimal? value;

        protected override bool IsReady()
        {
            this.value = null;
            try
            {
                this.value = Convert.ToDecimal(this.Text);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public Decimal? Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
