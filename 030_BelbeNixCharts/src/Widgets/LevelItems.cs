using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets {
	#region LevelCollection

	/// <summary>
	/// Collection of <see cref="LevelItem"/>.
	/// </summary>
	[Serializable()]
	public sealed class LevelCollection : System.Collections.CollectionBase, ICloneable {

		#region Constructors

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public LevelCollection() {}

		/// <summary>
		/// Creates a new collection from an array of levels that
		/// contains <see cref="LevelItem"/>'s.
		/// </summary>
		/// <param name="levels">List of levels.</param>
		public LevelCollection(double[] levels) {
			foreach (double level in levels) {
				Add(new LevelItem(level));
			}
		}

		/// <summary>
		/// Creates a new collection from an array of levels that
		/// contains <see cref="LevelItem"/>'s.
		/// </summary>
		/// <param name="levels">List of levels.</param>
		/// <param name="dash">Indicates whether dashes should be used for the in-between lines.</param>
		public LevelCollection(double[] levels, bool dash) {
			foreach (double level in levels) {
				LevelItem levelItem = new LevelItem(level);
				// Only the in-between lines are dashed. The 0 and 100 lines stay solid because
				// they mark the ends of the range.
				if (dash && level != 0 && level != 100) {
					// Dash of 3 followed by a gap of 3, in pen-width units.
					levelItem.Pen.DashPattern = new float[] {3.0F, 3.0F};
				}
				Add(levelItem);
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets the format string for all items in the collection, auto-generated from the
		/// maximum number of decimal places required by any item's level.
		/// </summary>
		public string FormatString {
			get {
				// An empty collection yields "N0". Levels 23.6 and 50 give "N1", and 0.125 gives
				// "N3". DecimalPlaces caps each item at 4.
				int maxdp = 0;
				foreach (LevelItem item in InnerList) {
					maxdp = Math.Max(maxdp, item.DecimalPlaces);
				}
				return ("N" + maxdp);
			}
		}

		/// <summary>
		/// Applies the auto-generated format string to all items in the collection.
		/// </summary>
		public void SetFormatString() {
			// The format string is computed once before the loop, so every item gets the same
			// string.
			string fs = FormatString;
			foreach (LevelItem item in InnerList) {
				item.FormatString = fs;
			}
		}
		#endregion

		#region Public Standard Template Definitions
		/// <summary>
		/// Standard percentage levels for Fibonacci retracements.
		/// </summary>
		public static readonly double[] FibLevels =
			new double[] {0, 23.6, 38.2, 50, 61.8, 100, 161.8, 261.8, 423.6};

		/// <summary>
		/// Standard percentage levels for a miniature version of Fibonacci retracements.
		/// </summary>
		public static readonly double[] MiniFibLevels = new double[] {38.2, 50, 61.8};

		/// <summary>
		/// Standard percentage levels for Support/Resistance.
		/// </summary>
		public static readonly double[] SRLevels = new double[] {33.3, 66.7, 100};

		/// <summary>
		/// Standard percentage levels for quadrants in a lookback period.
		/// </summary>
		public static readonly double[] QuadLevels = new double[] {0, 25, 50, 75, 100};

		/// <summary>
		/// Standard percentage levels for eighths in a lookback period.
		/// </summary>
		public static readonly double[] OctLevels =
			new double[] {0, 12.5, 25, 37.5, 50, 62.5, 75, 87.5, 100};

		/// <summary>
		/// Standard percentage levels for Gann.
		/// </summary>
		public static readonly double[] GannLevels =
			new double[] {12.5, 25, 33.3, 50, 100, 200, 300, 400, 800};

		/// <summary>
		/// Standard fixed levels for Fibonacci retracements.
		/// </summary>
		public static readonly double[] AbsFibLevels =
			new double[] {0, 1, 2, 3, 5, 8, 13, 21, 34, 55, 89, 144, 233, 377, 610, 987, 1597,
				2584, 4181};

		/// <summary>
		/// Standard fixed levels for doubling time retracements.
		/// </summary>
		public static readonly double[] AbsDoublesLevels =
			new double[] {0, 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096};

		/// <summary>
		/// Standard fixed levels for squares retracements.
		/// </summary>
		public static readonly double[] AbsSquaresLevels = new double[] {
			0, 1, 4, 9, 16, 25, 36, 49, 64, 81, 100, 121, 144, 169, 196, 225, 256, 289, 324, 361, 400};

		/// <summary>
		/// Standard ratio levels for Gann.
		/// </summary>
		public static readonly double[] RatioGannLevels =
			new double[] {1.0/8.0, 1.0/4.0, 1.0/3.0, 1.0/2.0, 1, 2, 3, 4, 8};

		#endregion
		#region Collection-Specific Functions

		/// <summary>
		/// Indicates whether or not all colors in the collection are the same.
		/// </summary>
		/// <returns></returns>
		public bool AllColorsSame() {
			// An empty collection counts as uniform.
			if (Count == 0) {
				return true;
			}
			Color c = this[0].Pen.Color;
			foreach (LevelItem item in InnerList) {
				if (item.Pen.Color != c) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Indicates whether or not all widths in the collection are the same.
		/// </summary>
		/// <returns></returns>
		public bool AllWidthsSame() {
			if (Count == 0) {
				return true;
			}
			float w = this[0].Pen.Width;
			foreach (LevelItem item in InnerList) {
				if (item.Pen.Width != w) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Updates all colors as appropriate.
		/// </summary>
		/// <param name="col">New color.</param>
		public void UpdateColor(Color col) {
			// Mixed colours are left untouched so a per-level colour scheme is kept. Only a
			// uniform set follows the new colour.
			if (AllColorsSame()) {
				foreach (LevelItem item in InnerList) {
					item.Pen.Color = col;
				}
			}
		}
		#endregion

		#region Collection Functions

		/// <summary>
		/// Add <see cref="LevelItem"/> to collection.
		/// </summary>
		/// <param name="value"><see cref="LevelItem"/> to be added.</param>
		/// <returns>Index of newly added <see cref="LevelItem"/>.</returns>
		public int Add(LevelItem value) {
			return List.Add(value);
		}

		/// <summary>
		/// Insert <see cref="LevelItem"/> to collection at index specified.
		/// </summary>
		/// <param name="index">Index at which <see cref="LevelItem"/> is to be inserted.</param>
		/// <param name="value"><see cref="LevelItem"/> to be inserted.</param>
		public void Insert(int index, LevelItem value) {
			List.Insert(index, value);
		}

		/// <summary>
		/// Remove specified <see cref="LevelItem"/> from collection.
		/// </summary>
		public void Remove(LevelItem value) {
			List.Remove(value);
		}

		/// <summary>
		/// Copy <see cref="LevelItem"/> values of this collection to array.
		/// </summary>
		public void CopyTo(LevelItem[] array, int index) {
			List.CopyTo(array, index);
		}

		/// <summary>
		/// <see cref="LevelItem"/> access by index.
		/// </summary>
		public LevelItem this[int index] {
			get { return (LevelItem)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Check whether specified <see cref="LevelItem"/> is in the collection.
		/// </summary>
		public bool Contains(LevelItem value) {
			return List.Contains(value);
		}

		/// <summary>
		/// Return index of specified <see cref="LevelItem"/>.
		/// </summary>
		public int IndexOf(LevelItem value) {
			return List.IndexOf(value);
		}

		/// <summary>
		/// Clone this collection.
		/// </summary>
		/// <returns></returns>
		public LevelCollection Clone() {
			LevelCollection coll = new LevelCollection();
			// Each item is cloned rather than shared, so changing the copy's items leaves this
			// collection's items as they were.
			foreach (LevelItem li in this) {
				coll.Add(li.Clone());
			}
			return coll;
		}

		object ICloneable.Clone() {
			return Clone();
		}
		#endregion

		#region Object functions

		/// <summary>
		/// Indicates whether an object is equal to this collection.
		/// </summary>
		/// <param name="obj">Object to test.</param>
		/// <returns>True if the items are equal; false otherwise.</returns>
		public override bool Equals(object obj) {
			if (obj == null || obj.GetType() != GetType()) {
				return false;
			}
			LevelCollection lc = (LevelCollection)obj;
			if (lc.Count != Count) {
				return false;
			}
			// Items are compared in order, so the same levels in a different order are not equal.
			for (int i = 0; i < Count; i++) {
				if (!lc[i].Equals(this[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Calculates hash code for this instance.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode() {
			// XOR ignores order, so collections that are equal always hash alike. Two identical
			// items cancel, so [a, a] hashes like an empty collection.
			int hc = 2;
			for (int i = 0; i < Count; i++) {
				hc ^= this[i].GetHashCode();
			}
			return hc;
		}
		#endregion
	}
	#endregion
	#region LevelItem

	/// <summary>
	/// Single level item.
	/// </summary>
	[Serializable()]
	public class LevelItem : ICloneable, ISerializable {

		#region Variables

		private double _level;
		private PenInfo _pen;
		private bool _visible;
		/// <summary>
		/// The format string is display-only and is not stored. SetFormatString can regenerate it
		/// from the levels.
		/// </summary>
		[NonSerialized()]
		string _formatString = "";

		#endregion
		#region Constructors

		/// <summary>
		/// Instantiate 0 level.
		/// </summary>
		public LevelItem() : this(0) {}

		/// <summary>
		/// Instantiate given the level.
		/// </summary>
		/// <param name="level">New level.</param>
		public LevelItem(double level) : this(level, new PenInfo(Color.Blue), true) {}

		/// <summary>
		/// Instantiate with specified options.
		/// </summary>
		/// <param name="level">New level.</param>
		/// <param name="pen">Pen to use for level.</param>
		/// <param name="visible">True if visible, false if not.</param>
		public LevelItem(double level, PenInfo pen, bool visible) {
			_level = level;
			_pen = pen;
			_visible = visible;
		}
		#endregion

		#region Line Displaying

		/// <summary>
		/// Gets or sets the level.
		/// </summary>
		public double Level {
			get {
				return _level;
			}
			set {
				_level = value;
			}
		}

		/// <summary>
		/// Gets or sets the pen info.
		/// </summary>
		public PenInfo Pen {
			get {
				return _pen;
			}
			set {
				_pen = value;
			}
		}

		/// <summary>
		/// Gets or sets a value whether this level item is visible
		/// or not.
		/// </summary>
		public bool Visible {
			get {
				return _visible;
			}
			set {
				_visible = value;
			}
		}

		internal int DecimalPlaces {
			get {
				double dpfinder = _level;
				int dp = 0;
				// Raise dp until rounding to dp places leaves the value unchanged, stopping at 4.
				// For example, 50 gives 0, 23.6 gives 1, and 1/3 gives 4 because it never rounds
				// exactly.
				while (dpfinder != Math.Round(dpfinder, dp) && dp < 4) {
					dp++;
				}
				return dp;
			}
		}

		/// <summary>
		/// Gets or sets the format string for the levels.
		/// </summary>
		public string FormatString {
			get { return _formatString; }
			set {
				if (value == null) {
					throw new ArgumentNullException("FormatString");
				}
				_formatString = value;
			}
		}
		#endregion

		#region Object Functions

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>Cloned instance.</returns>
		public LevelItem Clone() {
			// The format string is not carried over, so the clone formats with the default
			// ToString until one is set.
			return new LevelItem(_level, _pen.Clone(), _visible);
		}

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// Converts to a string.
		/// </summary>
		/// <returns>Level as string.</returns>
		public override string ToString() {
			// An empty format string falls back to the default number formatting.
			return (_formatString == null || _formatString.Length == 0) ?
				_level.ToString() : _level.ToString(_formatString);
		}

		/// <summary>
		/// Indicates whether an object is equal to this level.
		/// </summary>
		/// <param name="obj">Object to test.</param>
		/// <returns>True if the items are equal; false otherwise.</returns>
		public override bool Equals(object obj) {
			if (obj == null || obj.GetType() != GetType()) {
				return false;
			}
			LevelItem o = (LevelItem)obj;
			// FormatString plays no part in equality, which matches GetHashCode.
			return _pen.Equals(o._pen) && _level == o._level && _visible == o._visible;
		}

		/// <summary>
		/// Calculates hash code for this instance.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode() {
			return 2 ^ Pen.GetHashCode() ^ _level.GetHashCode() ^ _visible.GetHashCode();
		}
		#endregion
		#region Serialization Support

		/// <summary>
		/// Constructor for deserialization ability.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected LevelItem(SerializationInfo info, StreamingContext context) {
			// Stored data without a pen gets a default one, so later use of Pen after loading does
			// not meet null.
			Serialization.DeSerialize(this, info, context, typeof(LevelItem));
			// For sanity's sake, check pen
			if (_pen == null) {
				_pen = new PenInfo();
			}
		}

		/// <summary>
		/// Populates this object for serialization.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			Serialization.Serialize(this, info, context, typeof(LevelItem));
		}
		#endregion

		#region Ratio Functions

		/// <summary>
		/// Converts to a string based upon the given category.
		/// </summary>
		public string ToString(LevelCategory category) {
			if (category == LevelCategory.Ratio) {
				return FormatRatio(_level);
			} else if (category == LevelCategory.Percent) {
				return _level.ToString() + "%";
			} else {
				return _level.ToString();
			}
		}

		/// <summary>
		/// Parses the given text according to the specified category.
		/// </summary>
		/// <param name="category">The category of level item text.</param>
		/// <param name="text">The text to parse into a double.</param>
		/// <returns></returns>
		public double Parse(LevelCategory category, string text) {
			if (category == LevelCategory.Ratio) {
				return ParseRatio(text);
			}
			// double.Parse uses the current culture, so the decimal separator follows the user's
			// settings.
			double val = double.Parse(text);
			if (!BelbeNix.Controls.MathUtils.IsNormalDouble(val)) {
				throw new Exception();
			}
			return val;
		}

		/// <summary>
		/// Converts the given number into a ratio, or returns the
		/// decimal value as a string if no ratio exists.
		/// </summary>
		public string FormatRatio(double value) {
			// Find the smallest multiplier up to 200 that makes the value whole. For example,
			// 0.125 gives "1x8", 1.0/3.0 gives "1x3" and 2 gives "2x1". The 'x' separator is what
			// ParseRatio splits on.
			for (int multiplier=1; multiplier<=200; multiplier++) {
				double val = value * multiplier;
				if (Math.Floor(val) == val) {
					return string.Format("{0}x{1}", (int)val, multiplier);
				}
			}
			return value.ToString();
		}

		/// <summary>
		/// Converts the given ratio literal into a double (x/y).
		/// </summary>
		/// <param name="text">The ratio text (x/y).</param>
		public double ParseRatio(string text) {
			// Only a lowercase 'x' separates the parts. "1X3" stays one part and goes to
			// double.Parse.
			string[] parts = text.Split('x');
			if (parts.Length == 1) {
				// This is just a decimal number, not a ratio
				double val = double.Parse(text);
				if (!BelbeNix.Controls.MathUtils.IsNormalDouble(val)) {
					throw new Exception();
				}
				return val;
			} else if (parts.Length == 2) {
				// Both sides must be integers, so "1.5x2" throws from int.Parse.
				int x = int.Parse(parts[0].Trim());
				int y = int.Parse(parts[1].Trim());
				// Cast before dividing so "1x8" gives 0.125 instead of integer division's 0.
				double ratio = (double)x / (double)y;
				if (!BelbeNix.Controls.MathUtils.IsNormalDouble(ratio)) {
					throw new Exception();
				}
				return ratio;
			} else {
				throw new FormatException("Too many x's");
			}
		}
		#endregion
	}
	#endregion
}
