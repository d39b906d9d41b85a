/*
 * Extends RichTextBox into a script editor that recolors the whole text as RTF after each change,
 * marks the bracket pair and top-level commas around the caret, and keeps its own undo record. Key
 * and text-change handlers cooperate through shared flags: KeyDown notes edits, Enter presses and
 * removed characters, and OnTextChanged turns growth into an add entry and then calls Highlight.
 * Undo pops entries from that same stack. Highlight rebuilds the RTF from Tokenizer output and
 * uses a re-entry flag, because assigning Rtf raises the change path again. A context menu mirrors
 * the editing commands and stores the word-wrap choice.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.BullScript
{
	public class SyntaxTextBox : RichTextBox
	{
		/// <summary>
		/// Font used both for the control and for the font table and size in the RTF built by
		/// Highlight.
		/// </summary>
		private Font _font;
		/// <summary>
		/// Optional; when set, names it resolves are colored as functions.
		/// </summary>
		private Parser _parser = null;
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem mnuCut;
        private System.Windows.Forms.MenuItem mnuCopy;
        private System.Windows.Forms.MenuItem mnuPaste;
        private System.Windows.Forms.MenuItem mnuDelete;
        private System.Windows.Forms.MenuItem mnuSep1;
        private System.Windows.Forms.MenuItem mnuSelectAll;
        private System.Windows.Forms.MenuItem mnuHelp;
        private System.Windows.Forms.MenuItem mnuSep2;
        private System.Windows.Forms.MenuItem mnuSep0;
        private System.Windows.Forms.MenuItem mnuWordWrap;

        private System.Windows.Forms.MenuItem mnuUndo;


		public SyntaxTextBox() : base()
		{
			InitializeComponent();
			// This handler records edit flags and about-to-be-removed text before the control
			// applies the key.
			this.KeyDown += new System.Windows.Forms.KeyEventHandler( textBox_Keydown );
			//set the new context menu
			CreateContextMenu();
			this.ContextMenu = contextMenu;

			if ( this.Text != "" ) Highlight( false );

			_font = Preferences.BullScriptFont; 
			this.Font = _font;

			try 
			{
				// Word wrap defaults to on; if the setting cannot be read, WordWrap stays as it
				// was.
				this.WordWrap = Registry.GetSetting( "WordWrap", true ); 
			} 
			catch ( System.Exception ) 
			{
			}
		}

		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.DetectUrls = false;
			this.Size = new System.Drawing.Size( 376, 264 );
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public Parser Parser
		{
			get { return _parser; }
			set
			{
				// Null is refused, but the field starts null, so highlighting works without a
				// parser until one is set.
				if ( value == null ) throw new ArgumentNullException( "Parser" );
				_parser = value;
			}
		}
       
		// handles the difference between "\n" and "\r\n" ...
		public override string Text
		{
			get 
			{ 
				// The control stores line breaks as \n. Turning every CRLF into \n first and then
				// every \n into CRLF gives uniform CRLF without doubling. Example: "a\r\nb\nc"
				// becomes "a\r\nb\r\nc".
				string returnText = base.Text;
				returnText = returnText.Replace( "\r\n", "\n" );
				returnText = returnText.Replace( "\n", "\r\n" );
				return returnText; 
			}
			set 
			{ 
				// Each assignment runs full highlighting again, which also restores the caret.
				base.Text = value;
				Highlight( false );
			}
		}

		public void InsertTextAtSelection( string newText )
		{
			// Works on base.Text, whose \n-only breaks keep offsets in step with SelectionStart;
			// the CRLF form from Text would not. Example: "ab" with caret 1 and newText "X" gives
			// "aXb" with the caret at 2.
			int cursor = this.SelectionStart;
			string oldText = base.Text;
			// Assigning Text highlights again and may move the caret, so the caret is set
			// afterwards.
			Text = oldText.Substring( 0, cursor ) + newText + oldText.Substring( cursor );
			this.SelectionStart = cursor + newText.Length;
			this.SelectionLength = 0;
		}

		public void ShowHelp()
		{
			try 
			{
				// Looks for help\BullScript.chm next to the executable; a missing file or a failed
				// start ends in the message box below.
				string _helpFilePath = Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), @"help\BullScript.chm" );
				if ( !File.Exists( _helpFilePath ) ) throw new FileNotFoundException( "BullScript.chm could not be found in the help folder.\r\nPlease check that you have installed the help files." ); 

				if ( this.SelectedText == null || this.SelectedText == "" )
				{
					System.Diagnostics.Process.Start(_helpFilePath);
				}
				else
				{
					System.Diagnostics.Process.Start(_helpFilePath);

				}
			} 
			catch ( Exception exc )
			{
				string errorText = "This help file could not be displayed:\r\n" + exc.Message;
				MessageBox.Show( errorText, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
			}
		}

		/// <summary>
		/// Set while Highlight rebuilds the RTF. Assigning Rtf raises text and selection changes
		/// that call Highlight again, and this flag turns those calls away.
		/// </summary>
		private bool suppressEvent = false;
		private bool highlightBrackets = true;
		/// <summary>
		/// Token indices of the bracket pair found on the last Highlight run, -1 when there is
		/// none; a bracket-only run that finds the same pair skips the rebuild.
		/// </summary>
		private int _prev_first_bracket = -1;
		private int _prev_last_bracket = -1;
        /// <summary>
        /// Set by Enter in KeyDown and cleared at the end of every OnTextChanged, so it only
        /// affects the next text change.
        /// </summary>
        private bool enterKeyPressed = false;

        //Boolean used to check if a text added or not for undo
        private bool editText = false;
        /// <summary>
        /// Text as of the previous change, used to measure how much the next edit added.
        /// </summary>
        private string prevText = "";
        private string originalText = "";
        /// <summary>
        /// Undo entry: op is add, del or back, text is the characters involved, and index is a
        /// caret offset in \n-only text.
        /// </summary>
        private struct textInBox
        {
            public string op;
            public string text;
            public int index;
        }
        /// <summary>
        /// Gets the text from before each recorded edit; only its count is read, to enable the Undo
        /// menu item.
        /// </summary>
        private Stack undoList = new Stack();
        private Stack undoPositionList = new Stack();
        /// <summary>
        /// Stack of textInBox entries that Undo pops, newest first.
        /// </summary>
        private Stack textList = new Stack();
        private Stack opList = new Stack();

        private void textBox_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                enterKeyPressed = true;

            if (!e.Control && !e.Alt)
                editText = true;
            else if (e.Control && e.KeyCode == Keys.Z)
            {
                //Undo
                mnuUndo_Click(null, null);
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                //Paste
                editText = true;
            }

            

            // for delete operation.
            if (e.KeyCode == Keys.Delete)
            {
                // Offsets are taken in \n-only text so they match SelectionStart.
                string tempText = Text.Replace("\r\n", "\n");


                int temp = this.SelectionLength;
                // With no selection, Delete removes the one character after the caret; at the end
                // of the text nothing is recorded.
                if (temp == 0) temp = 1;          


                if (this.SelectionStart + temp <= tempText.Length)
                {
                    string changeList = tempText.Substring(this.SelectionStart, temp);
                    textInBox altLine;
                    altLine.op = "del";
                    altLine.text = changeList;
                    altLine.index = this.SelectionStart;
                    textList.Push(altLine);
                }

                
            }
            //For backspace operation
            else if(e.KeyCode == Keys.Back)
            {
                string oldText = Text.Replace("\r\n", "\n");


                int temp = this.SelectionLength;
                if (temp == 0) temp = 1;

                // With no selection, Backspace removes the character before the caret. Example:
                // "abc" with the caret at 2 records b at index 1, and a caret at 0 records
                // nothing.
                int start = this.SelectionLength > 0 ? this.SelectionStart : this.SelectionStart - 1;
                if (start >= 0)
                {
                    string altList = oldText.Substring(start, temp);
                    textInBox altLine;
                    altLine.op = "back";
                    altLine.text = altList;
                    altLine.index = start;
                    textList.Push(altLine); 
                }
                
                
            }
   
            
        }

        /// <summary>
        /// Rebuilds the whole control content as RTF with one color per token class, then restores
        /// caret, selection and scroll position. With bracketOnly set it returns early when the
        /// matched bracket pair has not changed.
        /// </summary>
        private void Highlight( bool bracketOnly )
        {
            AutoWordSelection = false;
            User32.POINT point = new User32.POINT();
            try 
            {
                // Saves the scroll position so that replacing Rtf does not move the view; the
                // point is written back with EM_SETSCROLLPOS at the end.
                User32.SendMessage( Handle, 0x04DD /* EM_GETSCROLLPOS */, 0, point );
            } 
            catch 
            {
                // the Rtf setter interferes with the UI handles in Windows XP if the form has not
                // been painted yet, although it is never visible and the call doesn't fail...
                return;
            }
            // If the user types really fast, this can turn very flashy (recursion occurs in the OnTextChanged event)
            if ( suppressEvent ) return;
            // disable highlighting with selected text, e.g., search result
            if ( this.SelectionLength > 0 ) return;

            suppressEvent = true;

            int cursor = this.SelectionStart;
            int selectionLength = this.SelectionLength;

            StringBuilder rtf = new StringBuilder();
            rtf.Append( @"{\rtf1\ansi\ansicpg1252\deff0\deflang3081{\fonttbl{\f0\fnil\fcharset0 " + _font.Name + ";}}" );
            // The color table is 1-based: cf1 default, cf2 comments, cf3 strings, cf4 keywords,
            // cf5 functions, cf6 malformed numbers, cf7 square brackets, cf8 = inside them, cf9
            // matched brackets; cf0 is the automatic color used for gaps.
            rtf.Append( @"{\colortbl ;" );
            rtf.Append( @"\red0\green0\blue0;" );// black
            rtf.Append( @"\red0\green128\blue0;" );// comments
            rtf.Append( @"\red0\green139\blue139;" );// strings
            rtf.Append( @"\red0\green0\blue192;" );// keywords
            rtf.Append( @"\red0\green0\blue192;" );// functions
            rtf.Append( @"\red255\green0\blue0;" );// malformed numbers
            rtf.Append( @"\red128\green0\blue128;" );// square brackets
            rtf.Append( @"\red0\green0\blue0;" );// '=' in square brackets
            rtf.Append( @"\red255\green0\blue255;" );// bracket
            rtf.Append( @"}" );
            // \fs takes half-points, so an 11 pt font gives 22 and 10.25 pt rounds up to 21.
            rtf.Append( @"\viewkind4\uc1\pard\cf1\f0\fs" + (int)Math.Ceiling( _font.SizeInPoints * 2 ) + " " );

            string oldColor = "";
            string color;
            string tokenColor;
            int lastPosition = 0;
            // Token positions index this \n-only text, which matches the control's own offsets.
            string parsingText = this.Text.Replace( "\r\n", "\n" );

            // figure out whether to highlight brackets and quotes
            int i;
            Tokenizer.ParseTokenResult[] tokens = Tokenizer.Tokenize( parsingText, true );
            // to remember commas for highlighting conditional expressions
            System.Collections.IList commas = new System.Collections.ArrayList();
            // indices of matching brackets
            int firstBracket = -1;
            int lastBracket = -1;
            // Only a token touching the caret counts: an opening bracket that starts at the caret,
            // or a closing one that ends there.
            if ( highlightBrackets )
            {
                i = 0;
                foreach ( Tokenizer.ParseTokenResult parseToken in tokens )
                {
                    if ( parseToken.Position == cursor && parseToken.Token == "(" ) 
                    { // cursor right before open bracket
                        // Scans forward and tracks nesting depth; commas at depth 1 belong to this
                        // pair. Example: with the caret before the first bracket of f(a,(b,c)),
                        // the comma after a is marked and the one between b and c is not.
                        int endCount = 1;
                        firstBracket = i;
                        for ( int j = i + 1; j < tokens.Length; j++ ) 
                        { 
                            if ( tokens[j].Token == "," && endCount == 1 ) commas.Add( j );
                            if ( tokens[j].Token == "(" ) endCount++;
                            if( tokens[j].Token == ")" )
                            {
                                endCount--;
                                if ( endCount == 0 ) 
                                {
                                    lastBracket = j;
                                    break;
                                }
                            }
                        }
                        // If the scan finds no match, lastBracket stays -1 but the opening bracket
                        // is still marked.
                        break;
                    }
                    else if ( parseToken.EndToken == cursor && parseToken.Token == ")" ) 
                    { // cursor right after open close
                        // Mirror of the forward scan, walking back to the matching opening
                        // bracket.
                        int startCount = 1;
                        lastBracket = i;
                        for ( int j = i - 1; j >= 0; j-- )
                        {
                            if ( tokens[j].Token == "," && startCount == 1 ) commas.Add( j );
                            if ( tokens[j].Token == ")" ) startCount++;
                            if ( tokens[j].Token == "(" ) 
                            {
                                startCount--;
                                if ( startCount == 0 ) 
                                {
                                    firstBracket = j;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    i++;
                }
            }
            int _oldFirstBracket = _prev_first_bracket;
            int _oldLastBracket = _prev_last_bracket;
            _prev_first_bracket = firstBracket;
            _prev_last_bracket = lastBracket;
            // The previous pair is stored before this test, so the next bracket-only call compares
            // against this result.
            if ( ( firstBracket == _oldFirstBracket && lastBracket == _oldLastBracket ) && bracketOnly ) 
            {
                suppressEvent = false;
                return;
            }

            // start highlighting
            i = 0;
            bool inBrackets = false;
            color = @"\cf1 ";
            foreach ( Tokenizer.ParseTokenResult parseToken in tokens ) 
            {
                // copy the intervening text as is
                if ( parseToken.Position != lastPosition ) 
                {
                    // Gap text between tokens is written in the automatic color, with each line
                    // break turned into \par.
                    string squirt = parsingText.Substring( lastPosition, parseToken.Position - lastPosition );
                    squirt = squirt.Replace( "\r\n", "\n" );
                    squirt = squirt.Replace( "\n", "\\par\r\n" );
                    rtf.Append( @"\cf0 " );
                    rtf.Append( squirt );
                }

                // Inside square brackets the color carries over from the previous token; outside
                // them it resets to the default for each token.
                if ( !inBrackets ) color = @"\cf1 ";
                // A token starting with { is a comment.
                if( parseToken.Token[0] == '{' ) color = @"\cf2 ";

                if( parseToken.Token[0] == '[' ) 
                {
                    inBrackets = true;
                    color = @"\cf7 ";
                }
                if( inBrackets ) 
                {
                    if( parseToken.Token[0] == '=' ) color = @"\cf8 ";
                    if( parseToken.Token[0] == ';' || parseToken.Token[0] == ']' ) color = @"\cf7 ";
                }
                // The ] token gets its color before the flag is cleared, so it keeps the bracket
                // color.
                if( parseToken.Token[0] == ']' ) inBrackets = false;

                // Quoted strings get the string color only outside square brackets.
                if( !inBrackets && parseToken.Token[0] == '"' ) 
                {
                    color = @"\cf3 ";
                }
                // Only tokens still at the default color are checked as names or numbers. A
                // keyword wins over a function, and a name the parser resolves counts as a
                // function.
                if( color == @"\cf1 " ) 
                {
                    // ordinals parse as numbers
                    if ( char.IsLetter( parseToken.Token, 0 ) || parseToken.Token[0] == '_' ) 
                    {
                        if ( Parser.IsKeyword( parseToken.Token ) ) color = @"\cf4 ";
                        else if ( Parser.IsBuiltinFunction( parseToken.Token ) || ( _parser != null && _parser[parseToken.Token] != null ) ) color = @"\cf5 ";
                    }
                    // A digit-led token, or a dot followed by more characters, must parse as a
                    // double or it is marked malformed; 1.2.3, for example, is marked.
                    if ( char.IsDigit( parseToken.Token, 0 ) || ( parseToken.Token[0] == '.' && parseToken.Token.Length > 1 ) ) 
                    {
                        try 
                        {
                            double check = double.Parse( parseToken.Token );
                        } 
                        catch ( System.Exception ) 
                        {
                            color = @"\cf6 ";
                        }
                    }
                }
                rtf.Append( color );
                oldColor = color;
  
                tokenColor = parsingText.Substring( parseToken.Position, parseToken.EndToken - parseToken.Position );
                // Backslash and braces are RTF control characters and are escaped, backslash first
                // so the escapes added for braces are not doubled.
                tokenColor = tokenColor.Replace( "\\", "\\\\" ); 
                tokenColor = tokenColor.Replace( "{", "\\{" );
                tokenColor = tokenColor.Replace( "}", "\\}" );
                tokenColor = tokenColor.Replace( "\r\n", "\n" );
                tokenColor = tokenColor.Replace( "\n", "\\par\r\n" );

                // The bracket color sits in its own group so the token color resumes after it.
                bool highlight = highlightBrackets && ( i == firstBracket || i == lastBracket || commas.Contains( i ) );
                if ( highlight ) rtf.Append( "{\\cf9" );
                rtf.Append( tokenColor );
                if ( highlight ) rtf.Append( "}" );
                lastPosition = parseToken.EndToken;
                i++;
            }
            if ( parsingText.Length != lastPosition ) 
            {
                string squirt = parsingText.Substring( lastPosition, parsingText.Length - lastPosition );
                squirt = squirt.Replace( "\r\n", "\n" );
                squirt = squirt.Replace( "\n", "\\par\r\n" );
                rtf.Append( @"\cf0 " );
                rtf.Append( squirt );
            }

            rtf.Append( @"\par}" );

            // Window updates are locked while Rtf is replaced and caret and scroll are restored,
            // so the in-between states are not drawn.
            User32.LockWindowUpdate( this.Handle );
            this.Rtf = rtf.ToString();
            if ( cursor != -1 ) this.Select( cursor, selectionLength );
            User32.SendMessage( Handle, 0x04DE /* EM_SETSCROLLPOS */, 0, point );
            User32.LockWindowUpdate( IntPtr.Zero );
            this.Invalidate();
            suppressEvent = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // F1 opens the help file and is marked handled before the base handler raises KeyDown.
            if (e.KeyCode == Keys.F1)
            {
                ShowHelp();
                e.Handled = true;
            }	

            base.OnKeyDown (e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Checks brackets again after each key release, which covers caret moves made with the
            // arrow keys.
            if (highlightBrackets)
                Highlight(true);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);

            // Skipped while text is selected, since Highlight would return at once then anyway.
            if (this.SelectionLength == 0 && highlightBrackets)
                Highlight(true);
        }

		public void pushValue( string txt )
		{
			// Sets the baseline that OnTextChanged compares against for the next recorded edit.
			prevText = txt;
			originalText = txt;
		}

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);

            
            // Changes made while editText is clear, such as those from Undo or from Highlight's
            // own Rtf assignment, are not recorded.
            if (editText)
            {
                // Growth is measured in "\n"-only text, so Enter adds one. The entry is forced to
                // "\n" below because the box holds a single character for it.
                string parsingText = Text.Replace("\r\n", "\n");
                // Positive growth means text was added; deletions and same-length replacements add
                // no entry here, since KeyDown records those.
                int chLength = parsingText.Length - prevText.Replace("\r\n", "\n").Length;

                if (chLength > 0)
                {
                    string textList = "";
                    // The added text is taken as ending at the caret. Example: "ab" becoming
                    // "aXYb" with the caret at 3 records XY at index 3.
                    if( (this.SelectionStart - chLength) >= 0)
                    textList = parsingText.Substring(this.SelectionStart - chLength, chLength);

                    if (enterKeyPressed)
                        textList = "\n";

                    // A space stands in when nothing could be taken, so Undo still removes one
                    // character.
                    if (textList.Length == 0) textList = " ";
                                    
                    textInBox altLine;
                    altLine.op = "add";
                    altLine.text = textList;
                    altLine.index = this.SelectionStart;
                    this.textList.Push(altLine);  
                }
                editText = false;
                
                // Each recorded edit, even one that shrank the text, pushes the previous text and
                // caret; these stacks only decide whether Undo is enabled.
                undoList.Push(prevText);
                undoPositionList.Push(this.SelectionStart);
            }
            enterKeyPressed = false;
            // Stored after every change, recorded or not, so the next growth is measured from
            // here.
            prevText = this.Text;
            Highlight(false);
		}

        private void CreateContextMenu()
        {
            contextMenu = new ContextMenu();
            mnuWordWrap = new MenuItem();
            mnuSep0 = new MenuItem();
            mnuCut = new MenuItem();
            mnuCopy = new MenuItem();
            mnuPaste = new MenuItem();
            mnuDelete = new MenuItem();
            mnuSep1 = new MenuItem();
            mnuSelectAll = new MenuItem();
            mnuSep2 = new MenuItem();
            mnuHelp = new MenuItem();

            mnuUndo = new MenuItem();

            // Menu item states are worked out each time the menu opens.
            contextMenu.Popup += new EventHandler(contextMenu_Popup);

            contextMenu.MenuItems.AddRange(new MenuItem[] {mnuWordWrap, mnuSep0, mnuCut,
                mnuCopy,mnuPaste, mnuDelete, mnuUndo, mnuSep1, mnuSelectAll, mnuSep2, mnuHelp});

            mnuWordWrap.Index = 0;
            mnuWordWrap.Text = "Word Wrap";
            mnuWordWrap.Click += new EventHandler(mnuWordWrap_Click);

            mnuSep0.Index = 1;
            mnuSep0.Text = "-";

            mnuCut.Index = 2;
            mnuCut.Text = "Cut";
            mnuCut.Click += new EventHandler(mnuCut_Click);

            mnuCopy.Index = 3;
            mnuCopy.Text = "Copy";
            mnuCopy.Click += new EventHandler(mnuCopy_Click);

            mnuPaste.Index = 4;
            mnuPaste.Text = "Paste";
            mnuPaste.Click += new EventHandler(mnuPaste_Click);

            mnuDelete.Index = 5;
            mnuDelete.Text = "Delete";
            mnuDelete.Click += new EventHandler(mnuDelete_Click);

            mnuUndo.Index = 6;
            mnuUndo.Text = "Undo";
            mnuUndo.Click += new EventHandler(mnuUndo_Click);

            mnuSep1.Index = 7;
            mnuSep1.Text = "-";

            mnuSelectAll.Index = 8;
            mnuSelectAll.Text = "Select All";
            mnuSelectAll.Click += new EventHandler(mnuSelectAll_Click);

            mnuSep2.Index = 9;
            mnuSep2.Text = "-";

            mnuHelp.Index = 10;
            mnuHelp.Text = "Help";
            mnuHelp.Click += new EventHandler(mnuHelp_Click);
        }

        private void contextMenu_Popup(object sender, EventArgs e)
        {
            bool enabled = (this.SelectedText != "");
            bool clipboardHasText = false;

            try 
            {
                // A clipboard that cannot be read counts as holding no text.
                clipboardHasText = Clipboard.GetDataObject().GetDataPresent(DataFormats.Text);
            } 
            catch 
            {
            }

            mnuCut.Enabled = enabled && !this.ReadOnly;
            mnuCopy.Enabled = enabled;
            mnuPaste.Enabled = !this.ReadOnly & clipboardHasText;
            mnuDelete.Enabled = enabled && !this.ReadOnly;
            mnuWordWrap.Checked = this.WordWrap;
            // Undo is enabled once any edit has been recorded.
            mnuUndo.Enabled = ( undoList.Count > 0 ? true : false );
        }

        private void mnuCut_Click(object sender, EventArgs e)
        {
            this.Cut();
        }

        private void mnuCopy_Click(object sender, EventArgs e)
        {
            this.Copy();
        }

        private void mnuPaste_Click(object sender, EventArgs e)
        {
            Paste();
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // WM_CLEAR deletes the selection without putting it on the clipboard.
            User32.SendMessage( this.Handle, 0x0303 /* WM_CLEAR */, 0, 0 );
        }

        private void mnuSelectAll_Click(object sender, EventArgs e)
        {
            this.SelectAll();
        }

        private void mnuHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void mnuUndo_Click(object sender, EventArgs e)
        {            
            // Each call reverses only the newest textInBox entry and removes it from the stack.
            if (textList.Count == 0)
            {
                return;
            }

            textInBox last = (textInBox)textList.Pop();
            // Cleared so the text change caused below is not recorded as a new edit.
            editText = false;
            switch (last.op)
            {
                case "back":
                    // Puts the removed text back at its old offset; assigning SelectedText leaves
                    // the caret after it.
                    this.SelectionStart = last.index;
                    this.SelectedText = last.text;
                    this.SelectionStart = this.SelectionStart;
                    break;
                case "del":
                    this.SelectionStart = last.index;
                    this.SelectedText = last.text;
                    this.SelectionStart = this.SelectionStart - 1;
                    break;
                case "add":
                    // An Enter entry is treated as one character.
                    if(last.text == "\n")
                        last.text = " ";

                    // Selects the text.Length characters ending at the recorded caret and deletes
                    // them. Example: XY recorded at 3 removes offsets 1 and 2.
                    if (last.index - last.text.Length >= 0)
                    {
                        this.SelectionStart = last.index - last.text.Length;
                        this.SelectionLength = last.text.Length;
                        this.SelectedText = "";
                    }
                    break;
                default:
                    break;
            }
            
        }

        private void mnuRedo_Click(object sender, EventArgs e)
        {
            this.Redo();
        }

        private void mnuWordWrap_Click(object sender, EventArgs e)
        {
            // Assigning the same text again after the toggle runs the Text setter, so highlighting
            // is rebuilt.
            string text = this.Text;
            this.WordWrap = !this.WordWrap;
            this.Text = text;

            try 
            {
                // Stored for the next constructor to read; a failed save is ignored.
                Registry.SaveSetting("WordWrap", this.WordWrap); 
            } 
            catch (System.Exception) 
            {
            }
        }
    }
}
