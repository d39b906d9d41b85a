using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// A binding list a grid can sort by clicking a column header. With sortTwoColumns set, a
    /// new sort keeps the previous column as the first key and the new column breaks ties.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _isSorted;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;
        private PropertyDescriptor _firstProperty;
        private ListSortDirection _firstDirection;

        /// <summary>
        /// When set, the next sort keeps the current sort column as its first key.
        /// </summary>
        public bool sortTwoColumns;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return _isSorted; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return _sortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return _sortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            if (sortTwoColumns && _isSorted && _sortProperty != null && _sortProperty != prop)
            {
                _firstProperty = _sortProperty;
                _firstDirection = _sortDirection;
            }
            else if (!sortTwoColumns || _firstProperty == prop)
            {
                _firstProperty = null;
            }
            _sortProperty = prop;
            _sortDirection = direction;
            _isSorted = true;
            Sort();
        }

        protected override void RemoveSortCore()
        {
            _isSorted = false;
            _sortProperty = null;
            _firstProperty = null;
        }

        /// <summary>
        /// Sorts the items again by the current sort, e.g. after an item was added or changed;
        /// an unsorted list is left as it is.
        /// </summary>
        public void ReSort()
        {
            if (_isSorted && _sortProperty != null)
                Sort();
        }

        /// <summary>
        /// Re-sorts the list and tells bound controls to redraw every row.
        /// </summary>
        public void updateList()
        {
            if (_isSorted && _sortProperty != null)
                Sort();
            else
                ResetBindings();
        }

        private void Sort()
        {
            List<T> items = Items as List<T>;
            if (items == null)
                return;
            items.Sort(Compare);
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private int Compare(T x, T y)
        {
            int result = 0;
            if (_firstProperty != null)
                result = CompareBy(_firstProperty, _firstDirection, x, y);
            if (result == 0)
                result = CompareBy(_sortProperty, _sortDirection, x, y);
            return result;
        }

        private static int CompareBy(PropertyDescriptor prop, ListSortDirection direction, T x, T y)
        {
            object a = prop.GetValue(x);
            object b = prop.GetValue(y);
            int result;
            if (a == null)
                result = b == null ? 0 : -1;
            else if (b == null)
                result = 1;
            else if (a is IComparable)
                result = ((IComparable)a).CompareTo(b);
            else
                result = string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
            return direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
