/*
 * Orders objects by Comparer.Default, except that any object equal to the given last item always
 * sorts after all the others.
 */
using System.Collections;
using System.Globalization;

namespace BelbeNix.Utils
{
	public class LastItemComparer : IComparer
	{
		private CompareInfo       _compareInfo;
		private object _lastItem;
		
		public LastItemComparer(object lastItem)
		{
			_compareInfo = CultureInfo.CurrentCulture.CompareInfo;
			_lastItem = lastItem;
		}

		#region IComparer Members

		public int Compare(object a, object b)
		{
			// Returning 1 here and -1 below pushes the last item to the end, and two last items
			// compare equal.
			if (a.Equals(_lastItem)) return b.Equals(_lastItem) ? 0 : 1;
			if (b.Equals(_lastItem)) return -1;
			return Comparer.Default.Compare(a, b);
		}
		#endregion
	}
}
