using System;
using System.Collections;
using System.Drawing;

namespace BelbeNix.Charts
{
	/// <summary>
	/// A class to store all the information about the text to output into the price widgets title bar.
	/// </summary>
	public class TitleInfoPoint
	{
		/// <summary>
		/// This is the name of the Plot.  (the values after the = should be part of this name)
		/// </summary>
		public string Name;

		/// <summary>
		/// This is the text to output into the title bar.
		/// </summary>
		public string Text;

		/// <summary>
		/// This is the color.
		/// </summary>
		public Color Color;

		/// <summary>
		/// This is the abbreviation to use instead of the full name.
		/// </summary>
		public string Abbreviation;

		/// <summary>
		/// This is to determine if the equals sign is shown.
		/// </summary>
		public bool ShowEqual = true;

		public TitleInfoPoint(BelbeNix.Charts.Widgets.Plot plot)
		{
			Color = plot.Pen.Color;
		}
	}

	/// <summary>
	/// A storage class for all the TitleInfoPoints in the price widget title bar.
	/// </summary>
	public class TitleInfoPointCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Adds the new TitleInfoPoint to the collection.
		/// </summary>
		/// <param name="value">The value to insert.</param>
		/// <returns>The index of the added item</returns>
		public int Add(TitleInfoPoint value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Inserts an item into the title info point collection.
		/// </summary>
		/// <param name="index">Where to insert the item.</param>
		/// <param name="value">The item to insert.</param>
		public void Insert(int index, TitleInfoPoint value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		/// <param name="value">The value to remove.</param>
		public void Remove(TitleInfoPoint value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Copies the array to the specified array at the specified starting index.
		/// </summary>
		/// <param name="array">The array to copy into.</param>
		/// <param name="index">The index to start copying into.</param>
		public void CopyTo(TitleInfoPoint[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Indexer for the TitleInfoPointCollection.
		/// </summary>
		public TitleInfoPoint this[int index]
		{
			get { return (TitleInfoPoint)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Determines if the collection has the specified TitleInfoPoint.
		/// </summary>
		/// <param name="value">What to check for.</param>
		/// <returns>True if it exists.</returns>
		public bool Contains(TitleInfoPoint value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Finds the index of the during operation to the one specified.
		/// </summary>
		/// <param name="value">What to find.</param>
		/// <returns>The index of the item if it exists.</returns>
		public int IndexOf(TitleInfoPoint value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Adds the titleInfo points to this one.
		/// </summary>
		/// <param name="points">The TitleInfoPoints to add to this.</param>
		public void AddRange(TitleInfoPointCollection points)
		{
			if (points == null)
				return;
			foreach (TitleInfoPoint point in points)
			{
				List.Add(point);
			}
		}

		/// <summary>
		/// Determines if multiple colours exist in this set of TitleInfoPoints.
		/// </summary>
		public bool MultiColor
		{
			get
			{
				if (Count < 2)
					return false;
				// Each point is compared against the first point's colour. Fewer than two points
				// never count as multicolour.
				Color first = this[0].Color;
				foreach (object obj in this)
				{
					if (((TitleInfoPoint)obj).Color != first)
						return true;
				}
				return false;
			}
		}
	}
}
