/*
 * Extends DataGridView with extra mouse events and with exports of its contents as delimited text
 * or as an XML document. Both exports write the column headers first and then the rows, optionally
 * only the selected ones. Double values in text box columns are formatted with that column's
 * display format. CleanInvalidXmlChars turns header texts into element names and also cleans cell
 * text in the XML export.
 */
using System;
using System.Windows.Forms;
using System.Text;
using BelbeNix.Common;

namespace BelbeNix.Controls
{
    public class DataGridEx : DataGridView
    {
        public event MouseEventHandler MouseDownEx;
        public event MouseEventHandler MouseUpEx;
        public event KeyEventHandler KeyDownEx;

        /// <summary>
        /// MouseDownEx fires for every press, before the base handling. The base handler runs only
        /// when the press is not on a cell, so presses on cells reach subscribers but skip the
        /// grid's own response to the press.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = this.HitTest(e.X, e.Y);
            if (MouseDownEx != null)
                MouseDownEx(this, e);

            if (hit.Type != DataGridViewHitTestType.Cell)
                base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUpEx != null)
            {
                MouseUpEx(this, e);
            }
            base.OnMouseUp(e);
        }

        public string GetGridString(bool selectedOnly, bool useCSVFormat)
        {
            StringBuilder cbd = new StringBuilder();
            bool bfirst = true;
            foreach (DataGridViewColumn c in this.Columns)
            {
                if (bfirst)
                    bfirst = false;
                else
                {
                    // Fields are separated by commas or by tabs, and every field goes through
                    // CsvEncode in either mode.
                    if (useCSVFormat)
                        cbd.Append(",");
                    else
                        cbd.Append('\t');
                }
                cbd.Append(StringUtils.CsvEncode(c.HeaderText));
            }
            cbd.Append("\r\n");
            int numofcols = this.Columns.Count;
            for (int j = 0; j < this.Rows.Count; j++)
            {
                if (!selectedOnly || this.Rows[j].Selected)
                {
                    bfirst = true;
                    for (int i = 0; i < numofcols; i++)
                    {
                        if (bfirst)
                            bfirst = false;
                        else
                        {
                            if (useCSVFormat)
                                cbd.Append(",");
                            else
                                cbd.Append('\t');
                        }
                        object val = this.Rows[j].Cells[i].Value;
                        if (val is double && this.Columns[i] is DataGridViewTextBoxColumn)
                        {
                            Common.Utils.CommaIsPlaceValue();
                            // N number formats become fixed-point ones, so no group separators
                            // appear. For example, with format "N2", 1234.5 exports as "1234.50"
                            // rather than "1,234.50". Every N in the format string is replaced,
                            // not only a leading one.
                            string dataFormat = ((DataGridViewTextBoxColumn)this.Columns[i]).DefaultCellStyle.Format.Replace("N", "F");
                            cbd.Append(StringUtils.CsvEncode(((double)val).ToString(dataFormat)));
                        }
                        else
                        {
                            // Null cells export as empty fields.
                            cbd.Append(StringUtils.CsvEncode(val == null ? "" : val.ToString()));
                        }
                    }
                    cbd.Append("\r\n");
                }
            }
            return cbd.ToString();
        }

        /// <summary>
        /// Get grid string XML
        /// </summary>
        /// <returns></returns>
        public string GetGridXMLString(bool selectedOnly)
        {
            StringBuilder cbd = new StringBuilder();
            bool bfirst = true;
            string headerText = "";
            foreach (DataGridViewColumn c in this.Columns)
            {
                if (bfirst)
                    bfirst = false;
                else
                    headerText += ",";
                // Each header becomes an element name by replacing symbols with words and then
                // dropping spaces. For example, "P/E Ratio" becomes "PSlashERatio".
                headerText += CleanInvalidXmlChars(StringUtils.CsvEncode(c.HeaderText)).Replace(" ", "");
            }
            // The names are joined with commas and split back here, and headers[i] then serves as
            // the element name for column i.
            string[] headers = headerText.Split(',');
            cbd.Append("<?xml version=\"1.0\"?>\r\n");
            cbd.Append("<BullScanResult>\r\n");
            int numofcols = Columns.Count;
            string format = "      <{0}>{1}</{0}>";
            for (int j = 0; j < this.Rows.Count; j++)
            {
                if (!selectedOnly || this.Rows[j].Selected)
                {
                    bfirst = true;
                    cbd.Append("   <stock>\r\n");
                    for (int i = 0; i < numofcols; i++)
                    {
                        object val = this.Rows[j].Cells[i].Value;
                        if (val is double && Columns[i] is DataGridViewTextBoxColumn)
                        {
                            // Double cells use the column's format unchanged, including N formats,
                            // and skip CleanInvalidXmlChars, so their minus sign stays. Other
                            // values are cleaned, which turns "-5" into "Minus5".
                            cbd.Append(string.Format(format, headers[i], StringUtils.CsvEncode(((double)val).ToString(((DataGridViewTextBoxColumn)Columns[i]).DefaultCellStyle.Format))));
                        }
                        else
                            cbd.Append(string.Format(format, headers[i], CleanInvalidXmlChars(StringUtils.CsvEncode(val == null ? "" : val.ToString()))));
                        cbd.Append("\r\n");
                    }
                    cbd.Append("   </stock>\r\n");
                }
            }
            cbd.Append("</BullScanResult>");
            return cbd.ToString();
        }


        public string CleanInvalidXmlChars(string text)
        {
            // The replacements run in this order, and no inserted word contains a character
            // replaced later, so each symbol is rewritten only once. For example, "a<b&c" becomes
            // "aLessThanbAndc".
            text = text	.Replace("?","Qmark").Replace("+", "Plus").Replace("-", "Minus").Replace("*", "x")
                .Replace("/", "Slash").Replace(">", "GreaterThan").Replace("<","LessThan")
                .Replace("\\", "BackSlash").Replace("%", "Percent").Replace("!", "Exclam")
                .Replace("^", "Hat").Replace("#", "Sharp").Replace("@", "At")
                .Replace("&", "And");
            return text;
        }
    }
}
