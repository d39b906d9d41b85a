/*
 * Builds a read-only, typed list of the ChartPane entries of a PaneCollection, in their original
 * order, skipping every other pane kind; it is filled once in the constructor.
 */
using System;

namespace BelbeNix.Charts
{
	public class ChartPaneCollection : System.Collections.ReadOnlyCollectionBase 
	{
		public ChartPaneCollection(PaneCollection panes) {
			foreach(Pane pane in panes) 
				if (pane is ChartPane)
					InnerList.Add(pane);
		}
		public void CopyTo(ChartPane[] array, int index) {
			InnerList.CopyTo(array, index);
		}

		public ChartPane this[int index]
		{
			get
			{
				return (ChartPane)InnerList[index];
			}
		}
		public bool Contains(ChartPane value) {
			return InnerList.Contains(value);
		}
		public int IndexOf(ChartPane value) {
			return InnerList.IndexOf(value);
		}
	}
}
