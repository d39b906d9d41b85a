using System;
using System.Windows.Forms;
using System.Drawing;
using TradePlanner.Core.Type;

namespace TradePlanner.Core
{
    /// <summary>
    /// A sealed class that helps to control the GUI behavior.
    /// e.g. the methods of coloring the read-only textboxes while 
    /// allow user inputs in other fields. 
    /// </summary>
    public sealed class GdiHelper
    {
        /// <summary>
        /// Private constructor to make the object non-inheritable and 
        /// non-instantiable. This class can only be used through its
        /// static methods.
        /// </summary>
        private GdiHelper()
        {
        }

        /// <summary>
        /// Colors the box base on condition.
        /// If the text box has a valid value, then the box
        /// is colored as white, otherwise the box is colored 
        /// powder blue. A disabled box gets the control color.
        /// And if the box is set to read-only, nothing happens.
        /// </summary>
        /// <param name="tb">The text box that will be handled.</param>
        public static void ColorTextBox(TextBox tb)
        {
            // Read-only boxes keep whatever color they already have, so callers reset them first
            // when needed, as ColorTextBoxes does.
            if (!tb.ReadOnly)
            {
                if (tb.Enabled)
                {
                    try
                    {
                        // The parsed value is thrown away; the call only tests whether the text
                        // converts, and any exception (empty text, letters, overflow) marks the
                        // box invalid.
                        Convert.ToDecimal(tb.Text);
                        /// User recognized text box color. 
                        tb.BackColor = SystemColors.Window;
                    }
                    catch
                    {
                        ///Invalid input textbox color.
                        tb.BackColor = Color.PowderBlue;
                    }
                }
                else
                {
                    ///Disabled textbox color.
                    tb.BackColor = SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// Resets the color on TextBox objects.
        /// </summary>
        /// <param name="tb">The text box to reset.</param>
        public static void ResetColor(TextBox tb)
        {
            // A read-only or disabled box always gets the control color here, whatever its text,
            // so ColorTextBox can then leave read-only boxes untouched.
            if (tb.ReadOnly || !tb.Enabled)
            {
                tb.BackColor = SystemColors.Control;
            }
            else
            {
                tb.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Colors the text boxes according to 
        /// whether the values of the boxes are valid or not.
        /// </summary>
        /// <param name="tbArray">An array that contains text boxes</param>
        public static void ColorTextBoxes(TextBox[] tbArray)
        {
            foreach (TextBox tb in tbArray)
            {
                // The reset must come first: ColorTextBox skips read-only boxes, so without it a
                // box switched to read-only would keep its old input color.
                ResetColor(tb);
                ColorTextBox(tb);
            }
        }

        /// <summary>
        /// Sets the text boxes to read only.
        /// </summary>
        /// <param name="tbArray">An array that contains text boxes</param>
        public static void SetReadOnlyTextBoxes(TextBox[] tbArray)
        {
            foreach (TextBox tb in tbArray)
            {
                tb.ReadOnly = true;
            }
        }

        /// <summary>
        /// Enables the controls in the array.
        /// </summary>
        /// <param name="ctlArray">An array that contains controls.</param>
        public static void EnableControls(Control[] ctlArray)
        {
            foreach (Control ctl in ctlArray)
            {
                ctl.Enabled = true;
            }
        }

        public static void EnableControls(Control.ControlCollection ctls)
        {
            foreach (Control ctl in ctls)
            {                
                ctl.Enabled = true;
            }            
        }

        /// <summary>
        /// Only direct children are cleared; text boxes nested inside panels or group boxes in the
        /// collection are not reached.
        /// </summary>
        public static void ClearText(Control.ControlCollection ctls)
        {
            foreach (Control ctl in ctls)
            {
                if (ctl is TextBox)
                {
                    ((TextBox)ctl).Clear();
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the text is empty or not a decimal, so callers
        /// treat null as "no value entered".
        /// </summary>
        public static DecimalObj GetDecimalObjFromTextBox(TextBox textBox)
        {
            try
            {
                return new DecimalObj(Convert.ToDecimal(textBox.Text));
            }
            catch
            {
                // Every conversion failure collapses to null, so an empty box and a malformed one
                // look the same to the caller.
                return null;
            }
        }

        /// <summary>
        /// Writes nothing to a disabled box. A null value is shown as "N/A", so the box never keeps
        /// a stale number, e.g. 12.3456 with 2 decimals shows 12.35.
        /// </summary>
        public static void SetDecimalObjToTextBox(TextBox textBox,
            DecimalObj d, int decimals)
        {
            if (textBox.Enabled)
            {
                if (d != null)
                    textBox.Text = Convert.ToString(Decimal.Round(d.Value, decimals));
                else
                    textBox.Text = "N/A";
            }
        }

        /// <summary>
        /// Like SetDecimalObjToTextBox, but a null value leaves the previous text in place rather
        /// than writing "N/A".
        /// </summary>
        public static void SetDecimalObjToTextBox2(TextBox textBox,
            DecimalObj d, int decimals)
        {
            if (textBox.Enabled)
            {
                if (d != null)
                    textBox.Text = Convert.ToString(Decimal.Round(d.Value, decimals));
            }
        }

        /// <summary>
        /// Tests whether the contents in the textbox 
        /// could convert to decimal.
        /// </summary>
        /// <param name="tb">The text box needs to be checked.</param>
        /// <returns><c>True</c> if valid else <c>False</c>.</returns>
        public static bool IsDecimalInputReady(TextBox tb)
        {
            // Same test as ColorTextBox uses, so a box colored as valid is exactly one this
            // returns true for.
            try
            {
                Convert.ToDecimal(tb.Text);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
