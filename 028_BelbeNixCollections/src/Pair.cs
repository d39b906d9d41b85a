using System;

namespace BelbeNix.Collections
{
	public class Pair
	{
		// I know, I know this whole exposing public
		// members is a bad thing.  But basically all this
		// is is a image for a collection class, so I figured it
		// was ok
		public object First;
		public object Second;

		#region Constructors
		public Pair() : this(null, null) { }

		public Pair(object first, object second)
		{
			this.First = first;
			this.Second = second;
		}
		#endregion

		#region Core Overrides
		public override string ToString()
		{
			return String.Format("({0},{1})", First, Second);
		}

		public override bool Equals(object obj)
		{
			// The types must match exactly, so a subclass instance never equals a plain Pair.
			if (obj == null || this.GetType() != obj.GetType())
				return false;
			Pair pObj = (Pair)obj;
			return Object.Equals(First, pObj.First) && Object.Equals(Second, pObj.Second);
		}

		public override int GetHashCode()
		{
			// XOR gives (a,b) and (b,a) the same hash, and (x,x) hashes to 0. Equal pairs still
			// hash equally.
			return (First == null ? 0 : First.GetHashCode ())  ^ (Second == null ? 0 : Second.GetHashCode ());
		}
		#endregion
	}
}
