using System;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Checks on numbers typed into the property pages.
	/// </summary>
	public sealed class MathUtils
	{
		private MathUtils() {}

		private static float scale = 1;

		/// <summary>
		/// Keeps the screen scale (DPI / 96) the main window found at start-up.
		/// </summary>
		public static void SetScale(float value)
		{
			scale = value;
		}

		/// <summary>
		/// True for a finite number: not NaN and not an infinity.
		/// </summary>
		public static bool IsNormalDouble(double value)
		{
			return !double.IsNaN(value) && !double.IsInfinity(value);
		}

		public static bool IsNormalFloat(float value)
		{
			return !float.IsNaN(value) && !float.IsInfinity(value);
		}

		/// <summary>
		/// True when the value converts to a finite double; false for null, text or NaN.
		/// </summary>
		public static bool DoubleCompatible(object value)
		{
			if (value == null || value is string || value is DBNull)
				return false;
			try
			{
				return IsNormalDouble(Convert.ToDouble(value));
			}
			catch
			{
				return false;
			}
		}
	}
}
