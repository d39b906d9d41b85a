using System;
using System.Runtime.Serialization;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Holds the previous position of a Pane while undergoing a stack move.
	/// </summary>
	[Serializable]
	public class BackupPaneInfo : ISerializable
	{
		/// <summary>
		/// -1 marks a value never taken from a pane.
		/// </summary>
		private int _rawHeight = -1;
		private int _order = -1;

		private bool _stackable = true;

		#region Constructors

		/// <summary>
		/// Records the pane's anchor height, stacking flag and its order before a stack move so
		/// they can be restored.
		/// </summary>
		public BackupPaneInfo(Pane pane, int order)
		{
			this._rawHeight = pane.AnchorHeight;
			this._order = order;
			this._stackable = pane.Stackable;
		}

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info">Deserialzation data.</param>
		/// <param name="context">Serialization context.</param>
		protected BackupPaneInfo(SerializationInfo info, StreamingContext context)
		{
			// Any failure while reading is swallowed, leaving the fields at their defaults (-1,
			// -1, true).
			try
			{
				Serialization.DeSerialize(this, info, context, typeof(BackupPaneInfo));
			}
			catch { }
		}
		#endregion

		/// <summary>
		/// Implement ISerializable add GetObjectData.
		/// Flattens the object's state for serialization.
		/// </summary>
		/// <param name="info">Serialzation data.</param>
		/// <param name="context">Serialization context.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(BackupPaneInfo), false);
		}

		public int RawHeight
		{
			get { return this._rawHeight; }
			set { this._rawHeight = value; }
		}

		/// <summary>
		/// Order and Stackable are fixed at construction or deserialization; only RawHeight can be
		/// changed later.
		/// </summary>
		public int Order
		{
			get { return this._order; }
		}

		public bool Stackable
		{
			get { return this._stackable; }
		}
	}
}
