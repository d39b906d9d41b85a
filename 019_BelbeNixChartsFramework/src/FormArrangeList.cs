/*
 * Copies the given list into a list box and lets the user reorder it by hand or sort it by its
 * displayed text. On OK it copies the box's order back into the original list when
 * ModifyOriginalList is set; otherwise the caller reads the new order through GetItem. Sorting and
 * hand moves share the check box: ticking it sorts, and moving an item unticks it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Puts the items of a list in the user's order (move up/down) or in alphabetical order;
	/// with ModifyOriginalList the list given is reordered on OK. The items are drawn by the
	/// owner through DrawItem/MeasureItem, raised with this form as sender.
	/// </summary>
	public class FormArrangeList : Form
	{
		private IList _list;
		private ListBox lstItems;
		private Label lblList;
		private CheckBox chkSorted;
		private bool _modifyOriginalList;

		public event DrawItemEventHandler DrawItem;
		public event MeasureItemEventHandler MeasureItem;

		public FormArrangeList()
		{
			DialogHelper.SetUp(this, "", 330, 300);

			lblList = new Label();
			lblList.SetBounds(12, 9, 220, 18);
			lstItems = new ListBox();
			lstItems.SetBounds(12, 30, 220, 230);
			lstItems.DisplayMember = "Text";
			// An index of -1, which the box can pass when it has no item to draw, is not
			// forwarded.
			lstItems.DrawItem += delegate(object s, DrawItemEventArgs e) { if (DrawItem != null && e.Index >= 0) DrawItem(this, e); };
			lstItems.MeasureItem += delegate(object s, MeasureItemEventArgs e) { if (MeasureItem != null) MeasureItem(this, e); };
			chkSorted = new CheckBox();
			chkSorted.Text = "Sort alphabetically";
			chkSorted.SetBounds(12, 268, 200, 20);
			// Only ticking sorts; unticking keeps the present order.
			chkSorted.CheckedChanged += delegate { if (chkSorted.Checked) SortItems(); };

			Button up = new Button();
			up.Text = "Move &Up";
			up.SetBounds(243, 30, 75, 23);
			up.Click += delegate { MoveSelected(-1); };
			Button down = new Button();
			down.Text = "Move &Down";
			down.SetBounds(243, 59, 75, 23);
			down.Click += delegate { MoveSelected(1); };
			Controls.AddRange(new Control[] { lblList, lstItems, chkSorted, up, down });
			DialogHelper.AddOkCancel(this, new EventHandler(btnOK_Click), true);
		}

		public string Label
		{
			set { lblList.Text = value; }
		}

		public IList List
		{
			set
			{
				// The value must not be null. Its items are added to the box, so the box and the
				// list differ from here until OK.
				_list = value;
				lstItems.Items.Clear();
				foreach (object item in value)
					lstItems.Items.Add(item);
			}
		}

		public object SelectedItem
		{
			set { lstItems.SelectedItem = value; }
		}

		public bool ModifyOriginalList
		{
			set { _modifyOriginalList = value; }
		}

		public DrawMode DrawMode
		{
			set { lstItems.DrawMode = value; }
		}

		/// <summary>
		/// Whether the list is kept in alphabetical order; moving an item by hand clears it.
		/// </summary>
		public bool CurrentlySorted
		{
			get { return chkSorted.Checked; }
			set { chkSorted.Checked = value; }
		}

		public object GetItem(int index)
		{
			return index < 0 || index >= lstItems.Items.Count ? null : lstItems.Items[index];
		}

		private void SortItems()
		{
			// Items are ordered by the text the box shows for them, and the selection is set again
			// afterwards because clearing the box loses it.
			object selected = lstItems.SelectedItem;
			ArrayList items = new ArrayList(lstItems.Items);
			items.Sort(new ItemTextComparer(lstItems));
			lstItems.Items.Clear();
			lstItems.Items.AddRange(items.ToArray());
			lstItems.SelectedItem = selected;
		}

		private void MoveSelected(int step)
		{
			int index = lstItems.SelectedIndex;
			int target = index + step;
			// A move past either end does nothing: with three items, moving the last one down
			// gives target 3, which is out of range.
			if (index < 0 || target < 0 || target >= lstItems.Items.Count)
				return;
			object item = lstItems.Items[index];
			lstItems.Items.RemoveAt(index);
			lstItems.Items.Insert(target, item);
			lstItems.SelectedIndex = target;
			// Unticking raises CheckedChanged, which does not sort, so the order set by hand
			// stays.
			chkSorted.Checked = false;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (_modifyOriginalList && _list != null)
			{
				// The list is emptied and refilled in the box's order, so it must allow Clear and
				// Add.
				_list.Clear();
				foreach (object item in lstItems.Items)
					_list.Add(item);
			}
			DialogResult = DialogResult.OK;
		}

		private class ItemTextComparer : IComparer
		{
			private ListBox _listBox;

			public ItemTextComparer(ListBox listBox)
			{
				_listBox = listBox;
			}

			public int Compare(object x, object y)
			{
				return string.Compare(_listBox.GetItemText(x), _listBox.GetItemText(y), StringComparison.CurrentCultureIgnoreCase);
			}
		}
	}
}
