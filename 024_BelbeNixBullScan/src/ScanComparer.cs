using System.Collections;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// A comparer for sorting ScanCollections by name.
	/// You should also use an inner comparer that sorts
	/// on strings alphabetically or numerically, like
	/// System.Collections.Comparer or
	/// BelbeNix.Utils.NumericStringComparer
	/// </summary>
	public class ScanComparer : IComparer
	{
		/// <summary>
		/// Must be set before sorting; Compare calls it without a null check.
		/// </summary>
		public IComparer InnerComparer;
		public ScanComparer(IComparer innerComparer)
		{
			InnerComparer = innerComparer;
		}
		#region IComparer Members
		public int Compare(object objA, object objB)
		{
			Scan a = objA as Scan;
			Scan b = objB as Scan;
			// nulls last if sorting ascending
			if (a == null && b == null) return 0;
			if (a == null) return 1;
			if (b == null) return -1;
			// Names alone decide order, so two scans with equal names compare as equal.
			return InnerComparer.Compare(a.Name, b.Name);
		}
		#endregion
	}
}
