/*
 * Extends the WinForms ToolBar so each drop-down button can carry its own owner-drawn context menu
 * of image-and-text items, keyed by button index. AddMenuItem builds those menus, and
 * OnButtonDropDown shows the pressed button's menu beside or below it depending on Dock. Clicking
 * an item records its index, copies the item's image and text onto the button, then raises the
 * toolbar's ButtonClick for that button. Each item measures itself through
 * _GetContextMenuItemSize, so all items of one menu get the same size.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;


namespace BelbeNix.Controls
{
    /// <summary>
    /// BelbeNixToolBar extends the .Net Framework's <see cref="ToolBar"/> 
    /// class to show an owner-drawn context menu underneath its drop-down buttons
    /// and to remember the item selected for each button.
    /// </summary>
    public class BelbeNixToolBar : ToolBar
    {
        /// <summary>
        /// Holds the menu most recently shown by OnButtonDropDown, which is the only place it is
        /// assigned.
        /// </summary>
        private ContextMenu _contextMenu = null;
        /// <summary>
        /// Maps button index to selected item index as a boxed int; a missing key reads back as
        /// null, which GetButtonSelectedItemIndex turns into -1.
        /// </summary>
        private IDictionary _SelectedItems = new Hashtable();
        /// <summary>
        /// Maps button index to that button's ContextMenu, created on first AddMenuItem; buttons
        /// without items have no entry and look up as null.
        /// </summary>
        private IDictionary _ContextMenus = new Hashtable();

        #region Construction and Destruction
        /// <summary>
        /// Constructor.
        /// </summary>
        public BelbeNixToolBar()
        {
            // Default information that could be changed.
            Font = System.Windows.Forms.SystemInformation.MenuFont;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Handles the <see cref="ToolBar.ButtonDropDown"/> event.
        /// </summary>
        protected override void OnButtonDropDown(ToolBarButtonClickEventArgs e)
        {
            int x = 0;
            int y = 0;

            // The context menu should be shown underneath
            // the button.  Now how to figure out the position
            // based on the dock location . . .

            int i = Buttons.IndexOf(e.Button);

            // Offsets use the pressed button's own size times its index, e.g. the third button (i
            // = 2), 24 pixels wide on a top-docked bar, opens at x = 48 and y = its height.
            Rectangle r = e.Button.Rectangle;

            // For any Dock other than Left or Top, x and y stay 0 and the menu opens at the
            // toolbar's top-left corner.
            if (Dock == DockStyle.Left)
            {
                x += r.Width;
                y += i * r.Height;
            }
            if (Dock == DockStyle.Top)
            {
                x += i * r.Width;
                y += r.Height;
            }
            
            _contextMenu = (ContextMenu) _ContextMenus[i];
            if (_contextMenu != null) { _contextMenu.Show(this, new Point(x, y)); }            
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Items keep the order in which they are added, and that position is the index later
        /// passed to SetButtonSelectedItemIndex.
        /// </summary>
        public void AddMenuItem(int buttonIndex, int imageIndex, String text)
        {
            ContextMenu menu = (ContextMenu) _ContextMenus[buttonIndex];
            if (menu == null)
            {
                menu = new ContextMenu();
                _ContextMenus[buttonIndex] = menu;
            }
            TBMenuItem tmi = new TBMenuItem(this, buttonIndex, imageIndex, text);
            menu.MenuItems.Add(tmi);
        }

        public void SetButtonSelectedItemIndex(int buttonIndex, int index)
        {
            // A failure such as an item index outside the menu or a button index outside Buttons
            // is swallowed, and because the store comes after the lookups, no selection is
            // recorded then.
            try
            {
                ContextMenu menu = (ContextMenu)_ContextMenus[buttonIndex];
                // Without a menu the index is still stored, but the button's image and tooltip
                // stay as they are.
                if (menu != null)
                {
                    TBMenuItem item = (TBMenuItem) menu.MenuItems[index];
                    this.Buttons[buttonIndex].ImageIndex = item.ImageIndex;
                    this.Buttons[buttonIndex].ToolTipText = item.Text;
                }
                _SelectedItems[buttonIndex] = index;
            }
            catch
            {}
        }
		
        public int GetButtonSelectedItemIndex(int buttonIndex)
        {
            int index = -1;
            object obj = _SelectedItems[buttonIndex];
            if (obj != null)
            {
                index = (int)obj;
            }
            return index;            
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the largest item width and height across the button's menu, or (-1, -1) when it
        /// has no menu.
        /// </summary>
        private Size _GetContextMenuItemSize(int buttonIndex, Graphics g)
        {
            int width = -1;
            int height = -1;
            ContextMenu menu = (ContextMenu)_ContextMenus[buttonIndex];
            if (menu != null)
            {
                foreach (TBMenuItem mi in menu.MenuItems)
                {
                    // Width is text width plus image width when an ImageList is set, e.g. 50 + 16
                    // = 66.
                    int w = (int) g.MeasureString(mi.Text, this.Font).Width + (ImageList != null ? ImageList.ImageSize.Width : 0);
                    if (w > width) { width = w; }

                    int h = (int) g.MeasureString(mi.Text, this.Font).Height;
                    // With no ImageList the access throws and the catch keeps the text height;
                    // otherwise the height is raised to the image height, e.g. text 13 and image
                    // 16 gives 16.
                    try
                    {
                        if (h < ImageList.ImageSize.Height) { h = ImageList.ImageSize.Height; }
                    }
                    catch
                    {
                    }
                    if (h > height) { height = h; }
                }

            }

            return new Size(width, height);
        #endregion
        }

        public void SimulateClick(int group)
        {
            SimulateClick(group, 0);
        }

        public void SimulateClick(int group, int item) // item isn't actually used at this stage.
        {
            // Only ButtonClick is raised; no menu is shown and no selected index is stored.
            this.OnButtonClick(new ToolBarButtonClickEventArgs(Buttons[group]));
        }


        /// <summary>
        /// Menu item that draws itself with the toolbar's image list and font and reports clicks
        /// back to its owning button.
        /// </summary>
        class TBMenuItem : MenuItem
        {
            public const int RecPadding = 1;
            public const int ImageTextGap = 2;
            private BelbeNixToolBar _tb = null;
            private int _imageIndex = -1;
            private int _buttonIndex = -1;

            public TBMenuItem(BelbeNixToolBar tb, int buttonIndex, int imageIndex, String text)
            {
                _tb = tb;
                _buttonIndex = buttonIndex;
                this.ImageIndex = imageIndex;
                this.Text = text;

                // OwnerDraw makes the menu call OnMeasureItem and OnDrawItem below instead of
                // drawing the item itself.
                this.OwnerDraw = true; //render ourselves
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                Rectangle rc = e.Bounds;
                Graphics g = e.Graphics;
                Size imageSize = new Size(0, 0);

                // Without an ImageList the image size stays 0 by 0, so the text starts right after
                // padding and gap.
                try
                {
                    imageSize = _tb.ImageList.ImageSize;
                }
                catch
                {
                }

                Rectangle imageRect = rc;

                imageRect.Offset(RecPadding, RecPadding);
                imageRect.Width = imageSize.Width;
                imageRect.Height = imageSize.Height;

                Rectangle textRect = rc;
                // Text starts after padding, image and gap, e.g. 1 + 16 + 2 = 19 pixels in.
                textRect.X += ImageTextGap + RecPadding + imageSize.Width;
                textRect.Width -= ImageTextGap + RecPadding + imageSize.Width;

                SolidBrush paintBrush = new SolidBrush(SystemColors.Menu);
                g.FillRectangle(paintBrush, rc);
                paintBrush.Dispose();
                // Counts as selected only when the state is exactly Selected plus NoAccelerator;
                // any other flag combination draws unselected.
                bool isselected = (e.State == (DrawItemState.Selected | DrawItemState.NoAccelerator));
                SolidBrush fillBrush = new SolidBrush(SystemColors.Highlight);
                if (isselected)
                {
                    g.FillRectangle(fillBrush, textRect);
                    e.DrawFocusRectangle();
                }
                fillBrush.Dispose();

                // Drawing fails silently when there is no ImageList or _imageIndex is -1 or out of
                // range, leaving only the text.
                try
                {
                    g.DrawImage(_tb.ImageList.Images[_imageIndex], imageRect);
                    // Grows the rectangle one pixel on each side so the raised border surrounds
                    // the image.
                    imageRect.Inflate(1, 1);
                    if (isselected)
                    {
                        ControlPaint.DrawBorder3D(g, imageRect, Border3DStyle.RaisedInner);
                    }
                }
                catch
                {
                }

                Color TextBrushColor = SystemColors.MenuText;
                if (isselected)
                {
                    TextBrushColor = SystemColors.HighlightText;
                }
                SolidBrush myTextBrush = new SolidBrush(TextBrushColor);
                int vOffset = (int)g.MeasureString(this.Text, _tb.Font).Height;
                // Centres the text vertically, e.g. bounds 18 high and text 13 high give (18 - 13)
                // / 2 = 2.
                vOffset = (textRect.Height - vOffset) / 2;
                g.DrawString(this.Text, _tb.Font, myTextBrush, textRect.X, textRect.Y + vOffset);
                myTextBrush.Dispose();
            }

            protected override void OnMeasureItem(MeasureItemEventArgs e)
            {
                // Padding is added on both sides, e.g. 66 wide and 16 high become 70 by 18.
                Size s = _tb._GetContextMenuItemSize(_buttonIndex, e.Graphics);
                e.ItemHeight = s.Height + RecPadding * 2;
                e.ItemWidth = s.Width + ImageTextGap + RecPadding * 2;
            }

            protected override void OnClick(EventArgs e)
            {
                // Index is the item's position in its menu; storing it first updates the button's
                // image and tooltip before ButtonClick listeners run.
                _tb.SetButtonSelectedItemIndex(_buttonIndex, this.Index);
                ToolBarButtonClickEventArgs ev = new ToolBarButtonClickEventArgs(_tb.Buttons[_buttonIndex]);
                _tb.OnButtonClick(ev);
            }

            /// <summary>
            /// The index in the toolbar's image list of the image drawn beside the item's text,
            /// or -1 when the item has no image.
            /// </summary>
            public int ImageIndex
            {
                get { return _imageIndex; }
                set { _imageIndex = value; }
            }
        }
    }
}
