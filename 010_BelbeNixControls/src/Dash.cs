using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Represents a dash style.
	/// </summary>
	public class Dash 
	{
		public DashStyle DashStyle;
		public float[] DashPattern;

		/// <summary>
		/// Initializes a Dash that represents a dash.
		/// </summary>
		public Dash() 
		{
			DashStyle = DashStyle.Solid;
			DashPattern = null;
		}

		/// <summary>
		/// Initializes a Dash that represents a dash given a Pen.
		/// Uses pattern from pen if DashStyle is custom.
		/// </summary>
		/// <param name="pen">Pen to determine style and pattern from.</param>
		public Dash(Pen pen) 
		{
			DashStyle = pen.DashStyle;
			// The pen's pattern is kept only for Custom; for other styles DashPattern stays null.
			if (DashStyle == DashStyle.Custom) 
			{
				DashPattern = pen.DashPattern;
			}
		}

		/// <summary>
		/// Initializes a Dash that represents a dash given a style.
		/// </summary>
		/// <param name="dashStyle">DashStyle to use.</param>
		public Dash(DashStyle dashStyle) 
		{
			DashStyle = dashStyle;
			DashPattern = null;
		}

		/// <summary>
		/// Initializes a Dash that represents a dash given a style and a pattern.
		/// Pattern is only used if style is set to custom.
		/// </summary>
		/// <param name="dashStyle">DashStyle to use.</param>
		/// <param name="dashPattern">Dash pattern to use if dashStyle is Custom.</param>
		public Dash(DashStyle dashStyle, float[] dashPattern) 
		{
			DashStyle = dashStyle;
			if (dashStyle == DashStyle.Custom) 
			{
				if (dashPattern == null) 
				{
					// A Custom dash with no pattern could not be drawn or compared, so it is
					// rejected here.
					throw new ArgumentException("Custom must go with non-null pattern.");
				}
				DashPattern = dashPattern;
			}
		}

		/// <summary>
		/// Initializes a Dash that represents a custom dash given a pattern.
		/// </summary>
		/// <param name="pattern">Pattern to use.</param>
		public Dash(float[] pattern) 
		{
			DashStyle = DashStyle.Custom;
			DashPattern = pattern;
		}

		/// <summary>
		/// Sets a pen's DashStyle and DashPattern properties
		/// as appropriate.
		/// </summary>
		/// <param name="pen">Pen to change</param>
		public void SetPen(Pen pen) 
		{
			pen.DashStyle = DashStyle;
			// A Custom dash without a pattern, or with an empty one, leaves the pen's existing pattern in place.
			if (DashStyle == DashStyle.Custom && DashPattern != null && DashPattern.Length > 0) 
			{
				pen.DashPattern = DashPattern;
			}
		}

		/// <summary>
		/// Checks whether this object equals another object.
		/// </summary>
		/// <param name="obj">Object to compare to.</param>
		/// <returns>true if equal</returns>
		public override bool Equals(object obj) 
		{
			if (obj == null || !(obj is Dash)) 
			{
				return false;
			}
			
			Dash dash = (Dash)obj;
			// Two Custom dashes are equal only when their patterns match element by element; a
			// null pattern on either side makes them unequal.
			if (DashStyle == DashStyle.Custom && dash.DashStyle == DashStyle.Custom) 
			{
				// we need to compare patterns, not styles.
			  
				if(DashPattern == null||dash.DashPattern==null)
					return false;

				if(DashPattern.Length!=dash.DashPattern.Length)
					return false;

				for(int i=0; i<DashPattern.Length; i++)
				{
					if(DashPattern[i]!=dash.DashPattern[i])
						return false;
				}
				
				return true;
			} 
			else 
			{
				return (DashStyle == dash.DashStyle);
			}
		}

		/// <summary>
		/// Gets a hash code for this object.
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode() 
		{
			if (DashStyle != DashStyle.Custom) 
			{
				return DashStyle.GetHashCode();
			} 
			else if (DashPattern == null) 
			{
				return DashStyle.GetHashCode();
			} 
			else 
			{
				// Equal patterns always have equal lengths, so using the length keeps the hash
				// consistent with Equals.
				return DashPattern.Length;
			}
		}

		/// <summary>
		/// Gets a string representation of this Dash.
		/// </summary>
		/// <returns>String representing this object</returns>
		public override string ToString() 
		{
			string s = DashStyle.ToString();
			if (DashStyle == DashStyle.Custom && DashPattern != null) 
			{
				foreach (float f in DashPattern) 
				{
					// The "R" round-trip format lets Parse read back exactly the same float
					// values.
					s += " " + f.ToString("R");
				}
			}
			return s;
		}

		/// <summary>
		/// Creates a Dash from a string.
		/// </summary>
		/// <param name="value">String representation of this object</param>
		/// <returns> the Dash</returns>
		public static Dash Parse(string value) 
		{
			if (value.StartsWith("Custom")) 
			{
				// Text of just "Custom" with no numbers gives a Custom dash with an empty pattern.
				if (value.Length < 8) 
				{
					return new Dash(new float[]{});
				}
			
				// Skips "Custom " (seven characters); for example "Custom 3 3" gives the pattern
				// {3, 3}.
				string[] words = value.Substring(7).Split(new char[]{' '});
				float[] values = new float[words.Length];
				for (int i = 0; i < words.Length; i++) 
				{
					values[i] = float.Parse(words[i]);
				}
				return new Dash(values);
			}
			// Style names are matched without regard to case; unknown names make Enum.Parse throw.
			return new Dash((DashStyle)Enum.Parse(typeof(DashStyle), value, true));
		}

	}
}
