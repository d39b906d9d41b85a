/*
 * Extends the standard combo box with a text casing mode, string copying for its text and items,
 * and clipboard copy and paste driven by a command string. The casing mode is applied as native
 * window style bits in CreateParams. Changing the mode rebuilds the native window so the new style
 * takes effect. Text, AddString and InsertString all pass strings through CopyString before they
 * reach the base control.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Text;
using System.Security;

namespace BelbeNix.Controls
{
	public class ComboBoxEx : System.Windows.Forms.ComboBox 
	{
		public ComboBoxEx()
		{
		}
		/// <summary>
		/// Native combo box style bits. CreateParams adds at most one of them, chosen by the casing
		/// property.
		/// </summary>
		private const int CBS_LOWERCASE = 0x4000;
		private const int CBS_UPPERCASE = 0x2000;

		private CharacterCasing _characterCasing;
        public CharacterCasing CharacterCasing
        {
            get
            {
                return _characterCasing;
            }
            set
            {
               
                if( _characterCasing != value)
                {
                    _characterCasing = value;
                    // Style bits are read only when the window is created, so the handle has to be
                    // rebuilt. Setting the same value again skips this.
                    RecreateHandle();
                }
            }
        }

		protected override CreateParams CreateParams 
		{
			[SecurityPermission( SecurityAction.LinkDemand, UnmanagedCode = true)]
            get 
			{
				CreateParams createParams = base.CreateParams;
                // Normal casing adds neither bit and leaves the base style unchanged.
                if (_characterCasing == CharacterCasing.Lower)
					createParams.Style |= CBS_LOWERCASE;
                if (_characterCasing == CharacterCasing.Upper)
					createParams.Style |= CBS_UPPERCASE;
				return createParams;
			}
		}

        public new string Text
        {
            get
            {
                return CopyString(base.Text);
            }
            set
            {
                base.Text = CopyString(value);
            }
        }

        public void AddString(string value)
        {
            Items.Add(CopyString(value));
        }

        public void InsertString(int index, string value)
        {
            Items.Insert(index, CopyString(value));
        }

        /// <summary>
        /// Creates a new copy of a string.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string CopyString(string value)
        {
            // StringBuilder.Append with a null string appends nothing, so a null value comes back
            // as an empty string rather than null.
            StringBuilder builder = new StringBuilder();
            builder.Append(value);
            return builder.ToString();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Copy and paste.
        /// </summary>
        /// <param name="action"></param>
        public void shortKey(string action)
        {
            // Matching ignores case. A null action throws here, and any action other than COPY or
            // PASTE does nothing.
            action = action.ToUpper();
            switch (action)
            {
                case "COPY":
                    Clipboard.SetDataObject(this.SelectedText); //copy selected text
                    break;
                case "PASTE":
                    // The insert position is taken before the selection is removed, so the pasted
                    // text replaces the selection. For example, with "abcdef", selection start 2,
                    // length 2 and clipboard text "XY", the result is "abXYef".
                    int iPosForTextToBeInserted = this.SelectionStart;
                    if (this.SelectionLength > 0)
                        this.Text = this.Text.Remove(this.SelectionStart, this.SelectionLength);
                    //Last step - grab the text in the clipboard 
                    //and insert it into the textbox
                    string stringToInsert = Clipboard.GetText();

                    //Only insert if there is something in the Clipboard
                    //and if the position is valid within the textbox.
                    if (iPosForTextToBeInserted >= 0 && iPosForTextToBeInserted <= this.Text.Length && stringToInsert != null)
                        this.Text = this.Text.Insert(iPosForTextToBeInserted, stringToInsert);

                    break;
            }
        }
	}
}
