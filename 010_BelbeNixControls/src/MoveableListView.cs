using System.Windows.Forms;

namespace BelbeNix.Controls {
    /// <summary>
    /// A list view whose selected item can be moved one place up or down.
    /// </summary>
    public class MoveableListView : ListView {

        public bool CanMoveUp {
            get { return SelectedIndices.Count == 1 && SelectedIndices[0] > 0; }
        }

        public bool CanMoveDown {
            get { return SelectedIndices.Count == 1 && SelectedIndices[0] < Items.Count - 1; }
        }

        /// <summary>
        /// Swaps the selected item with the one above (up) or below it; the item stays selected.
        /// </summary>
        public void MoveSelectedItem(bool up) {
            if (up ? !CanMoveUp : !CanMoveDown)
                return;
            int index = SelectedIndices[0];
            ListViewItem item = Items[index];
            BeginUpdate();
            Items.RemoveAt(index);
            Items.Insert(up ? index - 1 : index + 1, item);
            item.Selected = true;
            item.Focused = true;
            EndUpdate();
            item.EnsureVisible();
            OnSelectedIndexChanged(System.EventArgs.Empty);
        }
    }
}
