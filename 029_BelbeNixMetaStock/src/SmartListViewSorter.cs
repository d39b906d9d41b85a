using System;
using System.Collections;
using System.Windows.Forms;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Sorts list view rows by the text of one column, read as the type set for that column in
	/// Columns (text when none is set). Rows tagged KeepAtTop stay above the others.
	/// </summary>
	public class SmartListViewSorter : IComparer {
		public static readonly object KeepAtTop = new object();

		private ListView _view;
		private Hashtable _columns = new Hashtable();
		private int _sortColumn = 0;
		private SortOrder _sortOrder = SortOrder.Ascending;

		public SmartListViewSorter(ListView view) {
			_view = view;
		}

		public Hashtable Columns {
			get { return _columns; }
		}

		public int SortColumn {
			get { return _sortColumn; }
			set { _sortColumn = value; }
		}

		public SortOrder SortOrder {
			get { return _sortOrder; }
			set { _sortOrder = value; }
		}

		public int Compare(object x, object y) {
			ListViewItem a = (ListViewItem)x;
			ListViewItem b = (ListViewItem)y;
			bool aTop = a.Tag == KeepAtTop;
			bool bTop = b.Tag == KeepAtTop;
			if (aTop != bTop) {
				return aTop ? -1 : 1;
			}
			string sa = _sortColumn < a.SubItems.Count ? a.SubItems[_sortColumn].Text : "";
			string sb = _sortColumn < b.SubItems.Count ? b.SubItems[_sortColumn].Text : "";
			int r;
			if ((Type)_columns[_sortColumn] == typeof(DateTime)) {
				DateTime da, db;
				bool okA = DateTime.TryParse(sa, out da);
				bool okB = DateTime.TryParse(sb, out db);
				r = (okA && okB) ? da.CompareTo(db) : String.Compare(sa, sb, true);
			}
			else {
				r = String.Compare(sa, sb, true);
			}
			return _sortOrder == SortOrder.Descending ? -r : r;
		}
	}
}
