/*
 * Shows triggered-alert history in a combo box with the newest entry on top, rebuilt from the
 * assigned history whenever that history raises ListChanged or the list drops down. A shared
 * _suppressEvent flag keeps programmatic clears, inserts and text changes from raising
 * SelectedIndexChanged, so only picks made by the user reach subscribers. Pressing Delete in the
 * open list removes the highlighted or hovered row and raises AlertHistoryItemDeleted.
 * FadeBackground turns the box red and a UI-thread timer steps it back to white; opening the
 * drop-down stops the fade.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using System.ComponentModel;

namespace BelbeNix.BullAlert
{
    public class AlertHistoryComboBox : ComboBox
    {
        /// <summary>
        /// Upper bound on kept rows; AppendItem caps it further by the preference value.
        /// </summary>
        private int _maxItem = 20;
        /// <summary>
        /// While true, OnSelectedIndexChanged swallows the event; it is set around programmatic
        /// changes to Items, SelectedIndex or Text.
        /// </summary>
        private bool _suppressEvent = false;

        /// <summary>
        /// Win32 combo box message that returns the index of the first row visible in the drop-down
        /// list; used to map the cursor position to a row.
        /// </summary>
        private const int CB_GETTOPINDEX = 0x015B;
        
        public event AlertHistoryItemDeletedEventHandler AlertHistoryItemDeleted;

        public int MaxItem
        {
            get { return _maxItem; }
            set
            {
                // Values below 5 are ignored and the previous limit stays; a smaller accepted
                // limit trims rows from the bottom, where the oldest sit.
                if (value >= 5)
                {
                    _maxItem = value;
                    while (Items.Count > _maxItem)
                    {
                        Items.RemoveAt(Items.Count - 1);
                    }
                }
            }
        }

        private AlertHistory _triggeredAlertHistory;

        public AlertHistory TriggeredAlertHistory
        {
            get { return _triggeredAlertHistory; }
            set
            {
                if (_triggeredAlertHistory != null)
                {
                    // Detach from the old history so it no longer repopulates this box.
                    _triggeredAlertHistory.ListChanged -=
                        new ListChangedEventHandler(_triggeredAlertHistory_ListChanged);
                }
                _triggeredAlertHistory = value;
                // A null value throws here, because Populate enumerates it; the subscription is
                // made only after the first fill.
                Populate();
                _triggeredAlertHistory.ListChanged +=
                    new ListChangedEventHandler(_triggeredAlertHistory_ListChanged);
            }
        }

        public void Populate()
        {
            _suppressEvent = true;
            Items.Clear();
            // Inserting each at index 0 reverses the enumeration order, so the last item the
            // history yields ends up on top.
            foreach (AlertHistoryItem item in _triggeredAlertHistory)
            {
                Items.Insert(0, item);
            }
            // Clears any highlight so the text set next is not tied to a selected row.
            this.SelectedIndex = -1;
            DisplayLatestOne();
            _suppressEvent = false;
        }

        public void DisplayLatestOne()
        {
            // With no rows the text is left as it is.
            if (Items.Count > 0)
            {
                if (!this.Enabled)
                {
                    // Re-enables the box once there is something to show.
                    this.Enabled = true;
                }
                SetText(Items[0].ToString());
            }
        }

        private void SetText(string text)
        {
            // Saves and restores the flag instead of clearing it, so a call made inside Populate
            // or OnDropDownClosed does not end their suppression early.
            bool aSuppressEvent = _suppressEvent;
            _suppressEvent = true;
            this.Text = text;
            _suppressEvent = aSuppressEvent;
        }

        public void AppendItem(AlertHistoryItem item)
        {
            // New items go on top and trimming removes from the bottom; with limit 20 and
            // preference 10, the 10 newest rows remain.
            Items.Insert(0, item);
            SetMaximumItemNumber(Preferences.MaxAlertHistoryItemNumber);
        }

        public void SetMaximumItemNumber(int maxNumber)
        {
            int maxItemNum = System.Math.Min(_maxItem, maxNumber);
            while (Items.Count > maxItemNum)
            {
                Items.RemoveAt(Items.Count-1);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Delete any items that the user press DELETE key.
            if (e.KeyCode == Keys.Delete && this.DroppedDown)
            {
                int selectedIndex = this.SelectedIndex;

                // If no item has been selected, we check whether mouse cursor passes over a item.
                // If the cursor passes, highlight that item first then.
                if (selectedIndex < 0)
                {
                    Point location = this.PointToClient(Cursor.Position);
                    // A cursor left of the list, right of DropDownWidth, above its top or below
                    // the last row deletes nothing.
                    if (location.X < 0 || location.X > this.DropDownWidth ||
                        location.Y < this.Height || location.Y > Items.Count *
                        ItemHeight + this.Height)
                    {
                        return;
                    }
                    // The list opens below the control, so the row is the cursor's distance below
                    // the control's bottom edge divided by row height, plus the first visible row;
                    // Height 21, ItemHeight 13, cursor Y 50 and top index 2 give 29/13 = 2, plus 2
                    // = row 4.
                    int index = (location.Y - this.Height) / ItemHeight +
                        BelbeNix.Controls.User32.SendMessage(this.Handle, CB_GETTOPINDEX, System.IntPtr.Zero,
                        System.IntPtr.Zero).ToInt32();
                    if (index > -1 && index < Items.Count &&
                        Items[index] is AlertHistoryItem)
                    {
                        selectedIndex = index;
                    }
                }

                if (selectedIndex >= 0)
                {
                    AlertHistoryItem item = Items[selectedIndex] as AlertHistoryItem;
                    if (item != null)
                    {
                        // The history object is not touched here; the removed item is passed to
                        // AlertHistoryItemDeleted subscribers.
                        Items.RemoveAt(selectedIndex);
                        if (AlertHistoryItemDeleted != null)
                        {
                            AlertHistoryItemDeleted(this,
                                new AlertHistoryItemDeletedEventArgs(item));
                        }
                    }
                }
            }
            // The base handler runs for every key, including Delete.
            base.OnKeyDown(e);
        }

        protected override void OnDropDown(System.EventArgs e)
        {
            // Opening the list ends any fade and resets the background to white.
            StopFading();
            // Rebuilds the rows from the history so they match it, undoing local deletes and
            // trims.
            Populate();
            // Because this.Text is equal with one of the items in the combo box
            // which enables DROPDOWNLIST style, the combo box will highlight
            // that item immediately ignoring user's mouse pointer position
            // when dropping down. Thus, we need to re-set SelectedIndex before
            // dropping down.
            _suppressEvent = true;
            base.OnDropDown(e);
            this.SelectedIndex = -1;
            _suppressEvent = false;
        }

        protected override void OnDropDownClosed(System.EventArgs e)
        {
            base.OnDropDownClosed(e);
            _suppressEvent = true;
            if (Items.Count > 0)
            {
                // A picked row's text becomes the box text; with no pick the newest entry is shown
                // again.
                if (this.SelectedIndex >= 0)
                {
                    SetText(SelectedItem.ToString());
                }
                else if (Items.Count > 0)
                {
                    DisplayLatestOne();
                }
                else
                {
                    SetText("");
                }
            }
            else
            {
                // Empty list: only drop any selection.
                this.SelectedIndex = -1;
            }
            _suppressEvent = false;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            // Only changes made while the flag is down reach subscribers.
            if (!_suppressEvent)
            {
                base.OnSelectedIndexChanged(e);
            }
        }

        private void _triggeredAlertHistory_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Any kind of list change rebuilds the whole list.
            Populate();
        }

        /// <summary>
        /// Created for each fade by FadeBackground and released by DisposeTimer.
        /// </summary>
        private System.Timers.Timer timer = null;
        /// <summary>
        /// Set by StopFading; the next tick then disposes the timer.
        /// </summary>
        private bool stopFading = false;

        private void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        public void FadeBackground()
        {
            // A running fade is discarded so only one timer ticks at a time.
            if (timer != null)
                DisposeTimer();
            // Starts pure red: R 255, G 0, B 0.
            this.BackColor = Color.Red;
            stopFading = false;

            timer = new System.Timers.Timer();
            timer.SynchronizingObject = this;
            // Each tick raises G and B by one, so red to white takes 255 ticks, about 15.3 seconds
            // at 60 ms.
            timer.Interval = 60;

            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            stopFading = false;
            timer.Start();
        }

        private void StopFading()
        {
            stopFading = true;
            this.BackColor = Color.White;
        }

        /// <summary>
        /// Runs on the UI thread through the timer's synchronizing object.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Hack to stop timer.Start() from raising ObjectDisposedExceptions
            if (timer == null)
                return;

            if (stopFading && timer != null)
            {
                DisposeTimer();
                return;
            }

            // Fully white means the fade is done.
            if (this.BackColor.R == 255 &&
                this.BackColor.G == 255 &&
                this.BackColor.B == 255)
            {
                DisposeTimer();
                return;
            }
            try
            {
                int r = this.BackColor.R;
                int g = this.BackColor.G;
                int b = this.BackColor.B;

                // Each channel is capped at 255, so a channel already at 255 stays there.
                if (r < 255) r++;
                if (g < 255) g++;
                if (b < 255) b++;

                this.BackColor = Color.FromArgb(r, g, b);
                timer.Start();
                
            }
            catch(System.Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
