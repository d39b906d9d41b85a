/*
 * Pairs a DateTime with a double value. Empty uses DateTime.MinValue and NaN. Equals matches
 * another DatePrice only when both fields compare equal.
 */
using System;

namespace BelbeNix.Charts
{
	public struct DatePrice
	{
		public static DatePrice Empty = new DatePrice( DateTime.MinValue, double.NaN );

		public DateTime X;
		public double Y;

		public DatePrice( DateTime x, double y )
		{
			X = x;
			Y = y;
		}

		#region Interface

		public override bool Equals(object obj)
		{
			return obj is DatePrice && ((DatePrice)obj).X == X && ((DatePrice)obj).Y == Y;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		#endregion
	}
}
