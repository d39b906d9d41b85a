/*
 * Orders TabItem objects alphabetically by Text using string.CompareTo; any pair where either side
 * isn't a TabItem compares as equal.
 */
using System;
using System.Collections;
using DevComponents.DotNetBar;

namespace BelbeNix.ChartsFramework
{
    public class TabComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            TabItem xItem = x as TabItem;
            TabItem yItem = y as TabItem;

            if (xItem != null && yItem != null)
            {
                return xItem.Text.CompareTo(yItem.Text);
            }

            return 0;
        }

        #endregion IComparer Members
    }
}
