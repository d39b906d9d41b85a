using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace BelbeNix.Controls
{
    public class RichTextBoxEx : RichTextBox
    {
        private ArrayList al = new ArrayList();

        private bool _isDirty = false;
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }


        protected override void OnLinkClicked(LinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            
            try
            {
                // Opens the link text with the shell; any exception from starting it is swallowed,
                // so a bad link does not interrupt editing.
                System.Diagnostics.Process.Start(e.LinkText);
            }
            catch
            { }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+B and similar combinations pass
            // through untouched.
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.B)
                {
                    ToggleBold();
                }
                if (e.KeyCode == Keys.I)
                {
                    ToggleItalic();
                    e.SuppressKeyPress = true;
                }
                if (e.KeyCode == Keys.U)
                {
                    ToggleUnderline();
                }
                if (e.KeyCode == Keys.D)
                {
                    DateTime now = DateTime.Now;
                    // Replaces any selection with the current date and time in the culture's short
                    // formats.
                    this.SelectedText = now.ToShortDateString() + " " + now.ToShortTimeString();    
                }
                
            }

            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            _isDirty = true;
            base.OnTextChanged(e);

            
        }

        /// <summary>
        /// Toggle FontStyle from originalStyle by adding or removing styleToToggle
        /// </summary>
        /// <param name="originalStyle"></param>
        /// <param name="styleToToggle"></param>
        /// <returns></returns>
        FontStyle ToggleFontStyle(FontStyle originalStyle, FontStyle styleToToggle)
        {
            // Set inital font style
            bool bold = (originalStyle & FontStyle.Bold) == FontStyle.Bold;
            bool italic = (originalStyle & FontStyle.Italic) == FontStyle.Italic;
            bool underline = (originalStyle & FontStyle.Underline) == FontStyle.Underline;
            // Only the requested bit changes: toggling Bold on Bold|Italic gives Italic, and any
            // styleToToggle other than Bold, Italic or Underline, such as Strikeout, returns
            // originalStyle unchanged.
            FontStyle returnFontStyle = originalStyle;

            // Toggle appriorate style
            switch (styleToToggle)
            { 
                case FontStyle.Bold:
                    if(bold)
                        returnFontStyle &= ~FontStyle.Bold;
                    else
                        returnFontStyle |= FontStyle.Bold;
                    break;
                case FontStyle.Italic:
                    if (italic)
                        returnFontStyle &= ~FontStyle.Italic;
                    else
                        returnFontStyle |= FontStyle.Italic;
                    break;
                case FontStyle.Underline:
                    if (underline)
                        returnFontStyle &= ~FontStyle.Underline;
                    else
                        returnFontStyle |= FontStyle.Underline;
                    break;
            }
            // return new font style
            return returnFontStyle;
        }

        public void ChangeFontStyle(FontStyle style)
        {
            // Accepts a single style flag; combinations such as Bold|Italic, and Regular, are
            // rejected.
            if (style != FontStyle.Bold && style != FontStyle.Italic &&
                style != FontStyle.Strikeout && style != FontStyle.Underline)
            {
                throw new InvalidProgramException("Invalid style parameter to ChangeFontStyle");
            }

            int selectionStart = SelectionStart;
            int selectionLength = SelectionLength;

            // Always 0, because the scratch box holds only the selected RTF and its character
            // offsets start at zero.
            int firstCharOfParagraph = 0;

            using (RichTextBox rtf = new RichTextBox ())
            {
                // Editing a scratch copy lets each character's font change on its own, and the
                // result is written back in one assignment.
                rtf.Rtf = SelectedRtf;

                // Each character is flipped on its own: for a selection "ab" where a is bold and b
                // is not, ChangeFontStyle(Bold) leaves a plain and b bold.
                for (int i = 0; i < selectionLength; i++)
                {
                    rtf.Select(firstCharOfParagraph + i, 1);
                    // Only the requested style bit is compared, so other styles on the character
                    // do not affect the toggle.
                    if ((rtf.SelectionFont.Style & style) != style)
                    {
                        rtf.SelectionFont = new Font(rtf.SelectionFont, rtf.SelectionFont.Style | style);
                    }
                    else
                    {
                        rtf.SelectionFont = new Font(rtf.SelectionFont, rtf.SelectionFont.Style & ~style);
                    }
                }
                rtf.Select(firstCharOfParagraph, selectionLength);
                // Writing the RTF back replaces the selection, so the original start and length
                // are selected again afterwards.
                SelectedRtf = rtf.SelectedRtf;
                Select(selectionStart, selectionLength);

                
            }
        }

        void ToggleBold()
        {
            // SelectionFont is null when the selection spans several fonts, and then nothing
            // happens; otherwise the style decided by the selection's font is applied to the whole
            // selection.
            if (SelectionFont != null)
            {
                SelectionFont = new Font(SelectionFont, ToggleFontStyle(SelectionFont.Style, FontStyle.Bold));
            }
        }

        void ToggleItalic()
        {
            if (SelectionFont != null)
            {
                SelectionFont = new Font(SelectionFont, ToggleFontStyle(SelectionFont.Style, FontStyle.Italic));
            }
        }

        void ToggleUnderline()
        {
            if (SelectionFont != null)
            {
                SelectionFont = new Font(SelectionFont, ToggleFontStyle(SelectionFont.Style, FontStyle.Underline));
            }
        }

        public void DeleteSelection()
        {
            // Only the selected text is removed, so formatting is kept and IsDirty is set.
            this.SelectedText = string.Empty;

        }


    }
}
