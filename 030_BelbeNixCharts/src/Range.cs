/*
 * Tracks a numeric min/max range plus a list of boxed Floater entries, each pairing a value with
 * an offset. Combine widens the bounds to cover another range and appends its floaters.
 */
using System;
using System.Collections;

namespace BelbeNix.Charts
{
	public class Range
	{
		private	double _min;
		private	double _max;

		public double Min
		{
			get
			{
				return _min;
			}
			set
			{
				_min = value;
			}
		}

		public double Max
		{
			get
			{
				return _max;
			}
			set
			{
				_max = value;
			}
		}

		public ArrayList Floaters
		{
			get
			{
				return _floaters;
			}
			set
			{
				_floaters = value;
			}
		}

		public ArrayList _floaters = new ArrayList();

		public struct Floater
		{
			public double Value;
			public int Offset;
		}

		public Range( double min, double max )
		{
			Min = min;
			Max = max;
		}

		public void Combine( Range r )
		{
			if( r == null ) { return; }
			
			if( r.Max > Max ) { Max = r.Max; }
			if( r.Min < Min ) { Min = r.Min; }
			
			// Appends references to r's boxed floaters, so both ranges now list the same entries.
			_floaters.AddRange( r.Floaters );
		}

		public void AddFloater( double virtualValue, int physOffset )
		{
			// Floater is a struct, so Add stores a boxed copy of f.
			Floater f;
			f.Offset = physOffset;
			f.Value = virtualValue;
			_floaters.Add( f );
		
		}

	}
}
