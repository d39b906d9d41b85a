using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Strongly-typed resource class for looking up bitmaps.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Resource1
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resource1()
		{
		}

		/// <summary>
		/// Cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if( resourceMan == null )
				{
					resourceMan = new ResourceManager("BelbeNix.Charts.Resource1", typeof(Resource1).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture for lookups.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		private static Bitmap GetBitmap( string name )
		{
			return (Bitmap)ResourceManager.GetObject( name, resourceCulture );
		}

		internal static Bitmap Circle { get { return GetBitmap("Circle"); } }
		internal static Bitmap Circle_16 { get { return GetBitmap("Circle_16"); } }
		internal static Bitmap Circle_32 { get { return GetBitmap("Circle_32"); } }
		internal static Bitmap Circle_8 { get { return GetBitmap("Circle_8"); } }

		internal static Bitmap Cross { get { return GetBitmap("Cross"); } }
		internal static Bitmap Cross_16 { get { return GetBitmap("Cross_16"); } }
		internal static Bitmap Cross_32 { get { return GetBitmap("Cross_32"); } }
		internal static Bitmap Cross_8 { get { return GetBitmap("Cross_8"); } }

		internal static Bitmap CrossBold { get { return GetBitmap("CrossBold"); } }
		internal static Bitmap CrossBold_16 { get { return GetBitmap("CrossBold_16"); } }
		internal static Bitmap CrossBold_32 { get { return GetBitmap("CrossBold_32"); } }
		internal static Bitmap CrossBold_8 { get { return GetBitmap("CrossBold_8"); } }

		internal static Bitmap Filled_Circle { get { return GetBitmap("Filled_Circle"); } }
		internal static Bitmap Filled_Circle_16 { get { return GetBitmap("Filled_Circle_16"); } }
		internal static Bitmap Filled_Circle_32 { get { return GetBitmap("Filled_Circle_32"); } }
		internal static Bitmap Filled_Circle_8 { get { return GetBitmap("Filled_Circle_8"); } }

		internal static Bitmap Rectagular { get { return GetBitmap("Rectagular"); } }
		internal static Bitmap Rectagular_16 { get { return GetBitmap("Rectagular_16"); } }
		internal static Bitmap Rectagular_32 { get { return GetBitmap("Rectagular_32"); } }
		internal static Bitmap Rectagular_8 { get { return GetBitmap("Rectagular_8"); } }

		internal static Bitmap restore { get { return GetBitmap("restore"); } }
		internal static Bitmap restore_16 { get { return GetBitmap("restore_16"); } }
		internal static Bitmap restore_32 { get { return GetBitmap("restore_32"); } }
		internal static Bitmap restore_8 { get { return GetBitmap("restore_8"); } }
	}
}
