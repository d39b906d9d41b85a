/*
 * Takes a one-time, read-only snapshot of the panes whose Shownable flag is true, keeping their
 * order, so later changes to the source PaneCollection are not reflected here.
 */
using System;
using System.Collections;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;


namespace BelbeNix.Charts
{
	public class ShownablePaneCollection : ReadOnlyCollectionBase
	{
		public ShownablePaneCollection(PaneCollection panes)
		{
			foreach (Pane pane in panes)
			{
				if (pane.Shownable)
					InnerList.Add(pane);				
			}
		}

		public void CopyTo(Pane[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		public Pane this[int index]
		{
			get
			{
				return (Pane) InnerList[index];
			}
		}

		public bool Contains(Pane value)
		{
			return InnerList.Contains(value);
		}

		public int IndexOf(Pane value)
		{
			return InnerList.IndexOf(value);
		}
		
	}
}
