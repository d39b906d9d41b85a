namespace BelbeNix.Common.Controls
{
    /// <summary>
    /// A box for required text: ready once it holds anything besides blanks.
    /// </summary>
    public class StringTextBox : AutoValidateTextBox
    {
        protected override bool IsReady()
        {
            return this.Text.Trim().Length > 0;
        }
    }
}
