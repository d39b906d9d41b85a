/*
 * Keeps a most-recently-used list of securities in a combo box. Item 0 is a placeholder that is
 * drawn as "Recent:", and items from index 1 onward hold Security objects with the newest first.
 * The list is saved through Registry.SaveList under "Symbol" after each add or delete. Symbols
 * arrive by typing and pressing Return, by picking from the drop-down, or by drag and drop. Each
 * path goes through AddSymbolToList, which sets _currentSecurity, and then OnSymbolChanged raises
 * SymbolChanged. The ignoreEvents flag stops the control's own Text writes from re-entering the
 * list logic, and a short one-shot timer puts the symbol text back when a selection leaves it
 * blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.ChartsFramework.Data;

namespace BelbeNix.ChartsFramework
{
    using Utils = BelbeNix.Common.Utils;
    public class SymbolComboBox : BelbeNix.Controls.ComboBoxEx
    {
        #region Events
        /// <summary>
        /// Raised by OnSymbolChanged only when Text is non-empty, a current security is set and
        /// suppress is false.
        /// </summary>
        public event EventHandler SymbolChanged;

        #endregion Events
        #region Variables

        /// <summary>
        /// Mouse-down position in client coordinates, compared against later pointer positions by
        /// Helpers.CanStartDrag to decide whether a drag begins.
        /// </summary>
        private Point _dragStart = Point.Empty;
        /// <summary>
        /// Set once a drag has started so further moves during the same press don't start another;
        /// cleared on every mouse-down.
        /// </summary>
        private bool _dragArmed;
        /// <summary>
        /// True while the control writes its own Text; AddSymbolToList, DeleteSymbolFromList,
        /// OnSelectedIndexChanged and the timer's text restore rely on it so programmatic changes
        /// don't recurse into the list logic.
        /// </summary>
        private bool ignoreEvents = false;
        /// <summary>
        /// When true, OnSymbolChanged neither selects the text nor raises SymbolChanged.
        /// </summary>
        private bool suppress = false;
        /// <summary>
        /// Time of the previous click, used by OnClick to detect a second click within 400 ms.
        /// </summary>
        private DateTime _lastClickTime = DateTime.MinValue;

        #endregion Variables
        public SymbolComboBox() : base()
        {
            InitializeComponent();

            // Copy and paste on the MDI form are switched off while this box has focus and back on
            // when it loses focus.
            this.GotFocus += symbolBox_OnFocus;
            this.LostFocus += symbolBox_LostFocus;

            // Index 0 is reserved for the placeholder; SerializedSymbols and the recent-list
            // trimming in AddSymbolToList both start counting at index 1.
            Items.Insert(0, "");
            // Owner drawing lets OnDrawItem show the "Recent:" heading and each security's tag.
            DrawMode = DrawMode.OwnerDrawFixed;

            CharacterCasing = CharacterCasing.Upper;
            MaxDropDownItems = 11;

            AllowDrop = true;

            Security sym;
            // Each saved string is parsed back into a Security and appended in saved order, which
            // is newest-first because AddSymbolToList always inserts at index 1.
            IList symbols = Registry.GetList("Symbol");

            foreach (string sym_str in symbols)
            {
                sym = SecurityParser.Parse(sym_str);

                Items.Add(sym);
            }

            // With at least one saved symbol, the newest becomes current; the Security setter runs
            // AddSymbolToList, which removes and re-inserts it at index 1, saves the list and sets
            // Text.
            if (this.Items.Count > 1)
            {
                this.Security = (Security)this.Items[1];
            }
        }
        #region UI Components

        private System.Windows.Forms.Timer dispTimer;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The 10 ms timer starts disabled; OnSelectedIndexChanged enables it and dispTimer_Tick
        /// disables it on its first tick, so it runs once shortly after a selection change.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dispTimer = new System.Windows.Forms.Timer(this.components);
            // 
            // dispTimer
            // 
            this.dispTimer.Interval = 10;
            this.dispTimer.Tick += new System.EventHandler(this.dispTimer_Tick);

            this.AllowDrop = true;
        }
        #endregion COmponents
        #region Events

        private void symbolBox_LostFocus(object sender, System.EventArgs e)
        {
            this.AppRoot.FormMDI.EnableCopyPaste(true);
        }

        private void symbolBox_OnFocus(object sender, System.EventArgs e)
        {
            this.AppRoot.FormMDI.EnableCopyPaste(false);
        }
        #endregion Events
        #region Properties

        /// <summary>
        /// Casts the shared Utils.AppRoot to this framework's AppRoot type, or gives null when none
        /// is set.
        /// </summary>
        private AppRoot AppRoot
        {
            get
            {
                if (Utils.AppRoot != null)
                    return (AppRoot)Utils.AppRoot;

                return null;
            }
        }
        #endregion Properties
        #region Methods

        /// <summary>
        /// Moves or inserts the security at index 1, trims the list to Preferences.RecentSymbols
        /// entries after the placeholder, saves it and makes the security current. Example:
        /// RecentSymbols 10 and 11 items (placeholder plus 10); adding a new symbol makes 12, and
        /// the loop removes index 11, the oldest. Null or empty symbols, and calls while
        /// ignoreEvents is set, are ignored.
        /// </summary>
        public void AddSymbolToList(Security symbolSource)
        {
            string symbol = symbolSource.Symbol;

            if ((symbol == null) || (symbol.Length == 0) || ignoreEvents)
                return;

            int dupIndex = -1;

            // Only the first item that Security.Equals matches is removed, so re-adding an
            // existing symbol moves it to the top instead of duplicating it.
            for (int i = 0; i < Items.Count; i++)
            {
                if (symbolSource.Equals(Items[i]))
                {
                    dupIndex = i;
                    break;
                }
            }
            if (dupIndex != -1)
                Items.RemoveAt(dupIndex);

            Items.Insert(1, symbolSource);

            int recentCount = Preferences.RecentSymbols;

            while (Items.Count > recentCount + 1)
                Items.RemoveAt(recentCount + 1);

            Registry.SaveList("Symbol", SerializedSymbols);

            // Text is written with ignoreEvents set so selection handling triggered by the
            // assignment returns early instead of re-entering this method.
            ignoreEvents = true;
            this.Text = ComboBoxEx.CopyString(symbol);
            ignoreEvents = false;

            _currentSecurity = symbolSource;
        }

        /// <summary>
        /// Resolves the symbol through the data source, then deletes the matching security by
        /// equality.
        /// </summary>
        public void DeleteSymbolFromList(string symbol)
        {
            DeleteSymbolFromList(SourceManager.DataSource.GetSecurity(symbol));
        }
        public void DeleteSymbolFromList(Security symbolSource)
        {
            string symbol = symbolSource.Symbol;

            if ((symbol == null) || (symbol.Length == 0) || ignoreEvents)
                return;

            // Stays -1 when no item matches; the int overload then removes nothing but still saves
            // the list.
            int index = -1;

            for (int i = 0; i < Items.Count; i++)
            {
                if (symbolSource.Equals(Items[i]))
                {
                    index = i;
                    break;
                }
            }
            DeleteSymbolFromList(index);
        }
        /// <summary>
        /// Only indexes from 0 to Count-1 are removed; the list is saved either way.
        /// </summary>
        public void DeleteSymbolFromList(int index)
        {
            if ((index >= 0) && (index <= Items.Count - 1))
                Items.RemoveAt(index);

            Registry.SaveList("Symbol", SerializedSymbols);
        }
        #endregion Methods
        #region Private Properties

        /// <summary>
        /// Builds the list saved under "Symbol", skipping the placeholder; string items are kept as
        /// they are and Security items go through SerializeAsString, the form the constructor reads
        /// back with SecurityParser.Parse.
        /// </summary>
        private IList SerializedSymbols
        {
            get
            {
                ArrayList list = new ArrayList();

                for (int i = 1; i < Items.Count; i++)
                {
                    if (Items[i] is string)
                        list.Add(Items[i]);

                    if (Items[i] is Security)
                        list.Add(((Security)Items[i]).SerializeAsString());
                }
                return list;
            }
        }
        #endregion Private Properties
        #region Properties

        private Security _currentSecurity = null;
        private Security _baseComparisonSecurity = null;

        /// <summary>
        /// Reading with no current security but non-blank Text resolves Text through the data
        /// source and adds it, so typed text becomes current on first read. Setting rejects a null
        /// security or null Symbol, then goes through AddSymbolToList.
        /// </summary>
        [ReadOnly(true)]
        public Security Security
        {
            get
            {
                if (_currentSecurity == null && Text.Trim() != "")
                    AddSymbolToList(SourceManager.DataSource.GetSecurity(Text));

                return _currentSecurity;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("SymbolSource");

                if (value.Symbol == null)
                    throw new ArgumentNullException("SymbolSource.Symbol");

                AddSymbolToList(value);
            }
        }
        /// <summary>
        /// Set only from the second half of a slash-separated entry on Return, and cleared on any
        /// Return without one.
        /// </summary>
        public Security BaseComparisonSecurity
        {
            get { return this._baseComparisonSecurity; }
        }
        #endregion Properties
        #region Protected Methods

        /// <summary>
        /// Selecting all the text after a change means the next typed symbol replaces the old one.
        /// </summary>
        protected void OnSymbolChanged(EventArgs e)
        {
            if (Text == null || Text.Length == 0 || _currentSecurity == null)
                return;

            if (!suppress)
            {
                SelectAll();

                if (SymbolChanged != null)
                    SymbolChanged.Invoke(this, e);
            }

        }
        #endregion Protected Methods
        #region Protected Event Overrides

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;

                // On Return, "AAA/BBB" or "AAA\BBB" splits into main symbol "AAA" and comparison
                // symbol "BBB"; backslashes become slashes first so both separators work, and only
                // the first two parts are used.
                string symbol = Text.Trim();
                string second = "";

                if (symbol.IndexOf("/") > -1 || symbol.IndexOf("\\") > -1)
                {
                    symbol = symbol.Replace("\\", "/");

                    string[] arr = symbol.Split('/');

                    symbol = arr[0];
                    second = arr[1];
                }

                // The main symbol is looked up and added only when it differs from the current
                // one, so pressing Return again on the same symbol doesn't reorder or re-save the
                // list.
                if (_currentSecurity == null || _currentSecurity.Symbol != symbol)
                    AddSymbolToList(SourceManager.DataSource.GetSecurity(symbol));

                if (second.Length > 0)
                    this._baseComparisonSecurity = SourceManager.DataSource.GetSecurity(second);
                else
                    this._baseComparisonSecurity = null;

                // SymbolChanged is raised on every Return, even when the symbol is unchanged.
                OnSymbolChanged(EventArgs.Empty);

                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete && DroppedDown)
            {
                // Delete while dropped down removes the highlighted recent entry; index 0, the
                // placeholder, is left alone.
                if (SelectedIndex > 0)
                {
                    DeleteSymbolFromList(SelectedIndex);
                }
                else if (SelectedIndex < 0)
                {
                    // With no selection, the row under the mouse is worked out from the cursor:
                    // rows start below the edit area at Height, each ItemHeight tall. Example:
                    // Height 21, ItemHeight 15, pointer Y 50 gives (50-21)/15 = 1; only Security
                    // rows are deleted.
                    Point pt = PointToClient(Cursor.Position);

                    if (pt.X < 0 || pt.X > DropDownWidth || pt.Y < Height || pt.Y > Items.Count * ItemHeight + Height)
                        return;

                    int index = (pt.Y - Height) / ItemHeight;

                    if (index > -1 && index < Items.Count && Items[index] is Security)
                        DeleteSymbolFromList(index);
                }
            }
            else
            {
                // Any other key means the text is being edited, so the current security is
                // dropped; the next Return or read of Security resolves it again from Text.
                _currentSecurity = null;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Picking the placeholder or clearing the selection does nothing; picking a recent entry
        /// moves it to the top and raises SymbolChanged.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (ignoreEvents)
                return;

            if (SelectedIndex <= 0)
                return;

            Security symSource = Items[SelectedIndex] as Security;

            if (symSource != null)
            {
                AddSymbolToList(symSource);

                OnSymbolChanged(EventArgs.Empty);
            }

            if (this.dispTimer != null)
                this.dispTimer.Enabled = true;
        }

        protected override void OnClick(EventArgs e)
        {
            // Two clicks less than 400 ms apart select all the text.
            TimeSpan span = DateTime.Now.Subtract(_lastClickTime);

            if (span.TotalMilliseconds < 400) // 0.4 second double click
                SelectAll();

            _lastClickTime = DateTime.Now;
        }

        /// <summary>
        /// If the selection left the text empty while a security is current, puts its symbol back
        /// and selects it; ignoreEvents keeps that write from re-running the selection logic.
        /// </summary>
        private void dispTimer_Tick(object sender, System.EventArgs e)
        {
            this.ignoreEvents = true;

            this.dispTimer.Enabled = false;

            if (this.Text == "" && this._currentSecurity != null)
            {
                this.Text = this._currentSecurity.Symbol;
                this.SelectAll();
            }

            this.ignoreEvents = false;
        }
        #endregion Protected Event Overrides

        /// <summary>
        /// Row 0 draws as gray "Recent:", Security rows draw their Symbol and then let the security
        /// draw its tag in the same bounds, and string rows draw their text; each row's brush is
        /// disposed after drawing.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index != -1)
            {
                Brush br;

                if (e.Index == 0)
                    br = new SolidBrush(Color.Gray);
                else
                    br = new SolidBrush(e.ForeColor);

                object item = Items[e.Index];

                string symbolCode = item as string;

                Security symSource = null;

                if (item is Security)
                {
                    symSource = (Security)item;
                    symbolCode = symSource.Symbol;
                }

                if (e.Index == 0)
                    symbolCode = "Recent:";

                e.Graphics.DrawString(symbolCode, e.Font, br, e.Bounds);

                if (symSource != null)
                    symSource.DrawTag(e.Graphics, e.Bounds);

                br.Dispose();
            }
            e.DrawFocusRectangle();
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            if (!Enabled)
                return;

            // Drags that came from this same box are refused here and in OnDragDrop.
            if (e.Data.GetDataPresent(typeof(SymbolComboBox)) && e.Data.GetData(typeof(SymbolComboBox)) == this)
                return;

            if (e.Data.GetDataPresent(typeof(Security)))
            {
                e.Effect |= DragDropEffects.Copy;
                return;
            }

            if (e.Data.GetDataPresent(typeof(string)))
            {
                string text = (string)e.Data.GetData(typeof(string));

                // A string is accepted only when it looks like one symbol: no spaces and at most
                // 20 characters.
                if (text.IndexOf(" ") == -1 && text.Length <= 20)
                {
                    e.Effect |= DragDropEffects.Copy;
                    return;
                }
            }
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);

            if (!Enabled)
                return;

            if (e.Data.GetDataPresent(typeof(SymbolComboBox)) && e.Data.GetData(typeof(SymbolComboBox)) == this)
                return;

            // A dropped security from SecurityFactory is preferred; otherwise a dropped string is
            // resolved through the data source. Either way the Security setter adds it and
            // SymbolChanged is raised.
            if (SecurityFactory.GetDroppedSecurityPresent(e.Data))
            {
                Security = SecurityFactory.GetDroppedSecurity(e.Data);

                OnSymbolChanged(EventArgs.Empty);
                return;
            }

            if (e.Data.GetDataPresent(typeof(string)))
            {
                string sym = (string)e.Data.GetData(typeof(string));

                Security = SourceManager.DataSource.GetSecurity(sym);

                OnSymbolChanged(EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            _dragArmed = false;
            _dragStart = new Point(e.X, e.Y);

            // Capturing the mouse keeps move events arriving after the pointer leaves the control,
            // which OnMouseMove needs in order to see an outward drag.
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!_dragArmed)
            {
                // A drag starts only once the pointer is outside the control, CanStartDrag accepts
                // the distance from _dragStart, and a security is current.
                if (e.X < 0 || e.Y < 0 || e.X > Width || e.Y > Height)
                {
                    if (BelbeNix.Controls.Helpers.CanStartDrag(_dragStart, e.X, e.Y) && Security != null)
                    {
                        _dragArmed = true;

                        DataObject dobj = new DataObject();

                        dobj.SetData(Security);
                        dobj.SetData(Security.Symbol);
                        // The data object carries the Security, its symbol string and this box;
                        // the last lets drop handlers recognise drags from this box.
                        dobj.SetData(this);

                        DoDragDrop(dobj, DragDropEffects.Copy);
                    }
                }
            }
        }
    }
}
