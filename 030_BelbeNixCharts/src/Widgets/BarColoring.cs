using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// A single color and its associated column parameter
	/// </summary>
	[Serializable]
	public class BarColor : ICloneable, ISerializable
	{
		int _column;
		Color _color;

		/// <summary>
		/// Creates an instance of the BarColor class
		/// </summary>
		/// <param name="column">The zero-based column number where bars should be colored according to a coordinating Color</param>
		/// <param name="color">The color to use for the corresponding column</param>
		public BarColor( int column, Color color )
		{
			// The column is not checked here; an out-of-range value is only caught when bars are
			// coloured.
			_column = column;
			_color = color;
		}

		/// <summary>
		/// Creates a deeep copy of the BarColor object
		/// </summary>
		/// <returns>A copy of the BarColor object</returns>
		public BarColor Clone()
		{
			// A shallow copy is enough: both fields are value types, so the copy shares nothing
			// with the original.
			return (BarColor) MemberwiseClone();
		}

		/// <summary>
		/// Clones the BarColor object.
		/// </summary>
		/// <returns>Returns a deep copy of the BarColor object.</returns>
		object ICloneable.Clone()
		{
			return MemberwiseClone();
		}
		#region Serialization
		/// <summary>
		/// Initializes a new instance of the BarColor object that
		/// can be serialized.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing
		/// the information required to deserialize the <see cref="BarColor"/></param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColor" /></param>
		protected BarColor( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.DeSerialize( this, info, context, typeof(BarColor) );
		}

		/// <summary>Sets the <see cref="SerializationInfo" /> with information about the <see cref="BarColor" />.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing the information required to serialize the <see cref="BarColor" />.</param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColor" /></param>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.Serialize( this, info, context, typeof(BarColor) );
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the zero-based column number where the bars should be colored 
		/// corresponding to the specified color
		/// </summary>
		/// <value>The column number</value>
		public int Column
		{
			get {return _column; }
			set	{ _column = value; }
		}
		/// <summary>
		/// Gets or sets the color to use to color the bars
		/// </summary>
		/// <value>The bar color</value>
		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}
		#endregion
	}


	/// <summary>
	/// A collection of <see cref="BarColor" /> objects
	/// </summary>
	[Serializable]
	public class BarColorCollection : System.Collections.CollectionBase, ISerializable
	{
		#region Constructors
		/// <summary>
		/// Creats an instance of the BarColorCollection class
		/// </summary>
		public BarColorCollection()
		{
		}
		#endregion
		#region Serialization
		/// <summary>
		/// Initializes a new instance of the BarColorCollection class that
		/// can be serialized.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing
		/// the information required to deserialize the <see cref="BarColorCollection"/></param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColorCollection" /></param>
		protected BarColorCollection( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.DeSerialize( this, info, context, typeof(BarColorCollection) );
		}

		/// <summary>Populates <paramref name="info" /> with the deserialized data needed to serialize the <see cref="BarColorCollection" />.</summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing the information required to serialize the <see cref="BarColorCollection" />.</param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColorCollection" /></param>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.Serialize( this, info, context, typeof(BarColorCollection) );
		}

		#endregion
		#region IList Passthrough
		/// <summary>
		/// Adds the specified <see cref="BarColor" /> to the collection
		/// </summary>
		/// <param name="value">The <see cref="BarColor" /> to add</param>
		/// <returns>The index of the object that was added</returns>
		public int Add( BarColor value )
		{
			return List.Add(value);
		}
		/// <summary>
		/// Insert the specified <see cref="BarColor" /> into the collection
		/// </summary>
		/// <param name="index">The index at which the data should be inserted</param>
		/// <param name="value">The <see cref="BarColor" /> object to insert</param>
		public void Insert( int index, BarColor value )
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Remove the specified <see cref="BarColor" /> object from the collection.
		/// </summary>
		/// <param name="value">The <see cref="BarColor" /> object to remove</param>
		public void Remove( BarColor value )
		{
			List.Remove(value);
		}
		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional <see cref="System.Array" />, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="System.Array" /> that is the destination of the elements copied from <see cref="CollectionBase" />. The <see cref="System.Array" /> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in <paramref name="array" /> at which copying begins.</param>
		public void CopyTo(BarColor[] array, int index)
		{
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Indexer for the collection
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <returns>The value at the specified index</returns>
		public BarColor this[int index]
		{
			get	{ return (BarColor) List[index]; }
			// Setting an element replaces the entry at that position, and so its priority in the
			// first-match search.
			set	{ List[index] = value; }
		}
		/// <summary>
		/// Returns a value indicating whether the specified element is in the collection
		/// </summary>
		/// <param name="value">The element to look for</param>
		/// <returns>true if the element is in the colleciton, otherwise false</returns>
		public bool Contains( BarColor value )
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified array in the collection
		/// </summary>
		/// <param name="value">The element to search for</param>
		/// <returns>The index of the element if found, otherwise -1</returns>
		public int IndexOf( BarColor value )
		{
			return List.IndexOf(value);
		}
		#endregion
	}


	/// <summary>
	/// Defines line colors that should be used according to 0 != some data.
	/// </summary>
	[Serializable]
	public class BarColoring : ICloneable, ISerializable
	{
		BarColorCollection _colors;
		/// <summary>
		/// Black is used for every bar that matches no entry and for every bar while the plot is
		/// hidden.
		/// </summary>
		Color _defaultColor = Color.Black;
		IndicatorPlot _plot;
		/// <summary>
		/// Not serialized; after deserialization it is null and the DataSet getter fetches it again
		/// from the plot on first use.
		/// </summary>
		[NonSerialized]
		FormulaDataSet _dataSet = null;

		#region Constructors
		/// <summary>
		/// Creates an instance of the BarColoring class
		/// </summary>
		public BarColoring( IndicatorPlot plot )
		{
			// The plot is required because the data set and the visibility test are both taken
			// from it.
			if (plot == null)
			{
				throw new System.ArgumentNullException("plot");
			}

			_plot = plot;
			// Coloring starts with no entries, so every bar uses the default colour until entries
			// are added.
			_colors = new BarColorCollection();	
		}
		#endregion
		#region Serialization
		/// <summary>
		/// Initializes a new instance of the BarColoring object that
		/// can be serialized.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing
		/// the information required to deserialize the <see cref="BarColoring"/></param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColoring" /></param>
		protected BarColoring( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.DeSerialize( this, info, context, typeof(BarColoring) );
		}

		/// <summary>Populates <paramref name="info" /> with the data needed to serialize the <see cref="BarColoring" />.</summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing the information required to serialize the <see cref="BarColoring" />.</param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="BarColoring" /></param>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.Serialize( this, info, context, typeof(BarColoring) );
		}
		#endregion
		#region ICloneable
		/// <summary>
		/// Creates a deeep copy of the BarColoring object
		/// </summary>
		/// <returns>A copy of the BarColoring object</returns>
		public BarColoring Clone()
		{
			// The shallow copy shares the plot and the cached data set with the original; only the
			// colour list is rebuilt, so editing the clone's colours leaves the original's alone.
			BarColoring clone = (BarColoring) MemberwiseClone();
			clone._colors = new BarColorCollection();
			foreach (BarColor clr in _colors)
			{
				// Each entry is copied, because BarColor is mutable and sharing entries would let
				// a change to one object's Column or Color show up in the other.
				clone._colors.Add( clr.Clone() );
			}
			return clone;
		}

		/// <summary>
		/// Clones the BarColoring object.
		/// </summary>
		/// <returns>Returns a deep copy of the BarColoring object.</returns>
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
		#region Properties
		/// <summary>
		/// Returns a collection of BarColor objects.  These objects store a correspending 
		/// DataSet column number and the color that should be used if that column (column 
		/// number is 1 based; the zero-based index of the array) is true at a given bar.
		/// </summary>
		/// <value>A <see cref="BarColorCollection" /> object </value>
		public BarColorCollection Colors
		{
			get { return _colors; }
		}

		/// <summary>
		/// Gets the <see cref="IndicatorPlot" /> to which this object applies
		/// </summary>
		/// <value>A <see cref="IndicatorPlot" /></value>
		public IndicatorPlot Plot
		{
			get { return _plot; }
		}

		/// <summary>
		/// Gets the <see cref="FormulaDataSet" /> that provides the column data
		/// </summary>
		/// <value>A <see cref="FormulaDataSet" /></value>
		public FormulaDataSet DataSet
		{
			get
			{
				if (_dataSet == null)
				{
					// Fetched lazily and then cached; a later change to the plot's data set is not
					// seen until this field is cleared.
					_dataSet = _plot.FormulaDataSet;
				}
				return _dataSet;
			}
		}

		/// <summary>
		/// Gets or sets the default color.
		/// </summary>
		/// <value>A <see cref="System.Drawing.Color" /></value>
		public Color DefaultColor
		{
			get { return _defaultColor; }
			set	{ _defaultColor = value; }
		}
		#endregion
		#region Public Functions
		/// <summary>
		/// Gets the name of the column that has the corresponding color
		/// </summary>
		/// <param name="index">The zero-based index of corresponding to the color and column pair of interest</param>
		/// <returns>The name of the column that defines conditions resulting in the use of the corresponding color for coloring the bar</returns>
		public string GetName( int index )
		{
			BarColor clr = _colors[index];
			string formulaName = null;
			// The plot attributes at Column - 1 act as the formula's own name for comparison; for
			// column 0 there is no such entry and formulaName stays null.
			if (clr.Column > 0)
			{
				System.Collections.Specialized.StringDictionary attributes = 
							DataSet.Formula.GetPlotAttributes(clr.Column-1);
				if (attributes.ContainsKey("name"))
				{
					formulaName = attributes["name"];
				}
			}
			string name = null;
			System.Collections.Specialized.StringDictionary attr = 
							DataSet.Formula.GetPlotAttributes(clr.Column);
			if (attr.ContainsKey("name"))
			{
				name = attr["name"];
			}
			// A name that is missing or equal to the formula's name is replaced by a positional
			// label; for index 2 that is "Color 3".
			if (name == null || name == formulaName)
			{
				name = "Color " + (index+1).ToString();
			}
			return name;
		}

		/// <summary>
		/// Returns the color that corresponds to the bar at the given index based upon the setting
		/// of the <see cref="Colors" /> collection.  
		/// </summary>
		/// <param name="barNumber">The bar of interest</param>
		/// <returns>The color that should be used to display the bar at the given index</returns>
		public Color GetColor( int barNumber )
		{
			// A hidden plot colours every bar with the default, without consulting the data set.
			if (_plot != null && !_plot.Visible)
			{
				return _defaultColor;
			}
			// Entries are tried in collection order, so when several outputs are true for one bar
			// the earliest entry wins; reordering Colors changes the result.
			int index = GetFirstMatch( barNumber );
			if (index == -1)
			{
				return _defaultColor;
			}
			return _colors[index].Color;
		}
		#endregion
		#region Private Functions
		private int GetFirstMatch( int barNumber )
		{
			// Bars outside the data set get the default colour rather than an index exception;
			// barNumber equal to Count is already out of range.
			if (barNumber < 0 || barNumber >= DataSet.Count)
			{
				return -1;
			}

			// Read once, because the valid column range is the same for every entry checked for
			// this bar.
			int columnCount = DataSet.Columns.Count;
			for (int i=0; i<_colors.Count; ++i)
			{
				// Entry columns are zero-based while the data set is indexed one higher, so entry
				// column 0 reads data set column 1. With 4 data set columns, entry columns 0 to 2
				// map to 1 to 3.
				int column = _colors[i].Column+1;
				// A mapped column outside 1 to columnCount - 1 ends the search with no match, so
				// entries after it are not tried for this bar.
				if (column < 1 || column >= columnCount)
				{
					return -1;
				}
				// Only a boxed double that is not zero counts as true; null, any other type, and
				// 0.0 all fall through to the next entry. NaN is not equal to zero and so counts
				// as true.
				object val = DataSet[barNumber, column];
				if (val != null && val is double && (double) val != 0)
				{
					return i;
				}
			}
			return -1;
		}
		#endregion
	}
}
