/*
 * A text box that treats its text as a 32-bit integer: IsReady tries to convert Text, keeps the
 * number in value on success or leaves it null on failure, and reports which happened. Value only
 * returns what the last IsReady call stored.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace BelbeNix.Common.Controls
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class Int32TextBox : AutoValidateTextBox
    {

        protected Int32? value;
        private IContainer components;

        public Int32TextBox()
        {
            this.InitializeComponent();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
       }

        protected override bool IsReady()
        {
            // Cleared first so that a failed parse leaves Value null instead of a number from an
            // earlier call.
            this.value = null;
            try
            {
                // For example "42" gives 42, while "abc" or "99999999999" throws.
                this.value = Convert.ToInt32(this.Text);
            }
            catch
            {
                // Any conversion error, whether format or overflow, counts as not ready.
                return false;
            }
            return true;
        }

        public Int32? Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

    }

}
