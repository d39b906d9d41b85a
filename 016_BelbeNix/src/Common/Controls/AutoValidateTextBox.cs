using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Common.Controls
{
    /// <summary>
    /// A text box that checks its text on every change. Ready holds the result of the latest
    /// IsReady call, and an editable box that is not ready shows DefaultInvalidInputBankColor.
    /// </summary>
    public class AutoValidateTextBox : TextBox
    {
        private bool ready;
        private Color invalidColor = Color.PowderBlue;

        /// <summary>
        /// The back colour of an editable box whose text is not ready.
        /// </summary>
        [Category("Appearance")]
        public Color DefaultInvalidInputBankColor
        {
            get { return this.invalidColor; }
            set { this.invalidColor = value; }
        }

        [Browsable(false)]
        public bool Ready
        {
            get { return this.ready; }
        }

        /// <summary>
        /// Whether the text is usable; derived boxes parse it here.
        /// </summary>
        protected virtual bool IsReady()
        {
            return true;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            this.ready = this.IsReady();
            if (!this.ReadOnly)
            {
                this.BackColor = this.ready ? SystemColors.Window : this.invalidColor;
            }
            base.OnTextChanged(e);
        }
    }
}
