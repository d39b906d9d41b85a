using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Collections;

using BelbeNix.Collections;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// A collection of ValueAxis objects, each one corresponding to a seperate scale 
	/// displayed on a ValueAxisPainter
	/// </summary>
	[Serializable]
	public class ValueAxisCollection : CollectionBase, ISerializable
	{
		#region Members
		ChartPane _pane;
		#endregion

		#region Constructors
		/// <summary>Initializes a new instance of the ValueAxisCollection class.</summary>
		/// <param name="pane">The <see cref="ChartPane" /> that this collection pertains to</param>
		/// <param name="defaultAxis">The <see cref="ValueAxis" /> that will be assigned 
		/// to the right scale of the <see cref="ChartPane" /></param>
		public ValueAxisCollection( ChartPane pane, ValueAxis defaultAxis )
		{
			if (pane == null)
			{
				throw new System.ArgumentNullException("pane");
			}

			if (defaultAxis == null)
			{
				throw new System.ArgumentNullException("defaultAxis");
			}

			// The pane is kept for the life of the collection; LeftAxis and RightAxis read and
			// write its axis painters directly.
			_pane = pane;
			// The collection starts with one entry, so the indexer fallback in FindUndisplayedAxis
			// has an element until UpdateAxisList empties it.
			List.Add( defaultAxis );
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Initializes a new instance of the ValueAxisCollection class that
		/// can be serialized.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo"/> object containing
		/// the information required to deserialize the <see cref="ValueAxisCollection"/></param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="ValueAxisCollection" /></param>
		protected ValueAxisCollection( SerializationInfo info, StreamingContext context ) :
			base()
		{
			// Fields are restored by the shared serialization helper for this exact type, so a
			// derived type with its own fields must handle them itself.
			BelbeNix.Utils.Serialization.DeSerialize( this, info, context, typeof(ValueAxisCollection) );
		}

		/// <summary>Populates <paramref name="info" /> with the deserialized data needed to serialize the <see cref="ValueAxisCollection" />.</summary>
		/// <param name="info">A <see cref="SerializationInfo" /> object containing the information required to serialize the <see cref="ValueAxisCollection" />.</param>
		/// <param name="context">A <see cref="StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="ValueAxisCollection" /></param>
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter=true)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			BelbeNix.Utils.Serialization.Serialize( this, info, context, typeof(ValueAxisCollection) );
		}
		#endregion

		#region IList Passthrough Methods
		/// <summary>
		/// Adds the specified <see cref="ValueAxis" /> to the collection
		/// </summary>
		/// <param name="value">The <see cref="ValueAxis" /> to add</param>
		/// <returns>The index of the axis that was added</returns>
		public int Add( ValueAxis value )
		{
			return List.Add( value );
		}
		/// <summary>
		/// Insert the specified <see cref="ValueAxis" /> into the collection
		/// </summary>
		/// <param name="index">The index at which the axis should be inserted</param>
		/// <param name="value">The <see cref="ValueAxis" /> object to insert</param>
		public void Insert( int index, ValueAxis value )
		{
			List.Insert( index, value );
		}
		/// <summary>
		/// Remove the specified <see cref="ValueAxis" /> object from the collection.
		/// </summary>
		/// <param name="value">The <see cref="ValueAxis" /> object to remove</param>
		public void Remove( ValueAxis value )
		{
			List.Remove( value );
		}
		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional <see cref="System.Array" />, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="System.Array" /> that is the destination of the elements copied from <see cref="CollectionBase" />. The <see cref="System.Array" /> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in <paramref name="array" /> at which copying begins.</param>
		public void CopyTo( ValueAxis[] array, int index )
		{
			List.CopyTo( array, index );
		}
		/// <summary>
		/// Indexer for the collection
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <returns>The value at the specified index</returns>
		public ValueAxis this[int index]
		{
			get { return (ValueAxis) List[index]; }
		}
		/// <summary>
		/// Returns a value indicating wether the specified element is in the collection
		/// </summary>
		/// <param name="value">The element to look for</param>
		/// <returns>true if the element is in the colleciton, otherwise false</returns>
		public bool Contains( ValueAxis value )
		{
			return List.Contains( value );
		}
		/// <summary>
		/// Returns the zero-based index of the first occurrence of value in the collection
		/// </summary>
		/// <param name="value">The element to search for</param>
		/// <returns>The index of the element if found, otherwise -1</returns>
		public int IndexOf( ValueAxis value )
		{
			return List.IndexOf( value );
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the parent <see cref="ChartPane" /> to which this collection belongs
		/// </summary>
		public ChartPane Pane
		{
			get { return _pane; }
		}

		/// <summary>
		/// Gets the default axis on this pane.  The default axis is the one that the right scale
		/// of the pane was first set to.
		/// </summary>
		/// <value>A <see cref="ValueAxis" /> object</value>
		public ValueAxis DefaultAxis
		{
			// No separate field holds a default; it is whatever the right painter currently shows,
			// so it changes whenever RightAxis is set.
			get	{ return RightAxis; }
		}

		/// <summary>
		/// Gets or sets the current scale displayed on the left axis
		/// </summary>
		/// <value>A <see cref="ValueAxis" /></value>
		public ValueAxis LeftAxis
		{
			get	{ return this.Pane.LeftAxisPainter.ValueAxis; }
			// Setting a side does not add the axis to this collection; UpdateAxisList replaces a
			// side whose axis is not contained here.
			set { this.Pane.LeftAxisPainter.ValueAxis = value; }
		}

		/// <summary>
		/// Gets or sets the current scale displayed on the right axis
		/// </summary>
		/// <value>A <see cref="ValueAxis" /> object</value>
		public ValueAxis RightAxis
		{
			get	{ return this.Pane.RightAxisPainter.ValueAxis; }
			set { this.Pane.RightAxisPainter.ValueAxis = value; }
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Updates the list of <see cref="ValueAxis" /> objects in this collection according to the
		/// current widgets that are on the chart.  Duplicates are removed.  Missing axes are added
		/// as necessary.  Axes that are no longer used in this pane are removed from the collection.
		/// The left and right scale are set to valid axes if they are not already valid.
		/// </summary>
		public void UpdateAxisList()
		{
			if (this.Pane == null)
			{
				throw new System.InvalidOperationException("Pane is null");
			}
			
			// Captured before any list changes, because the right scale may be reassigned further
			// down and the fallback must be the axis shown on the right at entry.
			ValueAxis defaultAxis = DefaultAxis;
			Set axisSet = new Set();

			foreach (Widget widget in this.Pane.Widgets)
			{
				// Only axes owned by this pane are gathered; a widget whose axis belongs to
				// another pane contributes nothing here. Null widgets and widgets without an axis
				// are skipped, and the Contains test keeps each axis once.
				if (widget != null && widget.ValueAxis != null 
					&& !axisSet.Contains(widget.ValueAxis) 
					&& widget.ValueAxis.Pane == this.Pane)
				{
					axisSet.Add(widget.ValueAxis);
				}
			}

			// With no qualifying widget the pane keeps its current right scale, so an empty chart
			// still has one axis. If that scale is also null the set stays empty.
			if (axisSet.Count == 0 && defaultAxis != null)
			{
				axisSet.Add( defaultAxis );
			}

			// A copy of the current contents, so stale axes can be found and removed from List
			// without changing a collection that is being enumerated.
			Set oldAxisSet = new Set((System.Collections.IEnumerable) List);
			foreach (object axis in axisSet)
			{
				oldAxisSet.Remove(axis);
			}
			// Removal runs before addition, so List holds only axes still in use before new ones
			// are appended. Order of the surviving axes is kept and new ones go at the end.
			foreach (object axis in oldAxisSet)
			{
				List.Remove(axis);
			}
			foreach (object axis in axisSet)
			{
				if (!List.Contains(axis))
				{
					List.Add(axis);
				}
			}

			// The right scale is repaired before the left, so the left picks an axis other than
			// the newly chosen right one when the collection has at least two.
			if (!Contains(RightAxis))
			{
				RightAxis = FindUndisplayedAxis();
			}
			// With a single axis, both sides end up showing the same axis, because
			// FindUndisplayedAxis falls back to the first entry.
			if (!Contains(LeftAxis))
			{
				LeftAxis = FindUndisplayedAxis();
			}
		}

		/// <summary>
		/// Returns a axis from the collection that is not currently displayed
		/// </summary>
		private ValueAxis FindUndisplayedAxis()
		{
			// LeftAxis and RightAxis are read on every pass, so a side that was just reassigned
			// counts as displayed.
			foreach (ValueAxis axis in this)
			{
				if (axis != LeftAxis && axis != RightAxis)
				{
					return axis;
				}
			}
			// Reached when every axis is already shown on one side. On an empty collection the
			// indexer throws ArgumentOutOfRangeException, which UpdateAxisList can reach when no
			// widget axis qualifies and the right scale was null.
			return this[0];
		}

		#endregion
	}
}
