/*
 * Holds application-wide chart settings as static members of a class that cannot be instantiated.
 * Plain static fields last only for the process. The registry-backed properties read and write
 * named values under RegistryPath through the Registry wrapper and return a default when the value
 * is absent. Some of these are read-only here. The notes dialog's position and size are each
 * stored as two values, with -1 marking an unset one.
 */
using System.Drawing;

using Microsoft.Win32;

using BelbeNix.Data;
using BelbeNix.BullCharts.Common;
using System.Windows.Forms;


namespace BelbeNix.Charts
{
	/// <summary>
	/// System preferences
	/// </summary>
	public sealed class Preferences
	{
		private Preferences()
		{}

		public static IDataSource DataSource = null;

        public static int SpaceToRight
		{
			get
			{
				// Returns 5 when no SpaceToRight value has been saved.
				return Registry.GetSetting("SpaceToRight", 5);
			}
			set
			{
				Registry.SaveSetting("SpaceToRight", value);
			}
		}

		public static string ChartRange
		{
			get
			{
				// Returns an empty string when no ChartRange value has been saved.
				return Registry.GetSetting("ChartRange", "");
			}
			set
			{
				Registry.SaveSetting("ChartRange", value);
			}
		}

        public static int MinSpan
        {
            get
            {
                return Registry.GetSetting("MinSpan", 5);
            }
            set
            {
                Registry.SaveSetting("MinSpan", value);
            }
        }

        /// <summary>
        /// Show the most number of ticks on a intraday chart ever.
        /// </summary>
        public static int ShowTicks = 150;

		/// <summary>
		/// Read-only here; returns true until a value is stored under IntelliCharts.
		/// </summary>
		public static bool IntelliCharts
		{
			get
			{
				return Registry.GetSetting("IntelliCharts", true);
			}
		}

		/// <summary>
		/// Create indicators in a new pane?
		/// </summary>
		public static bool IndicatorsInNewPane = true;
		
        /// <summary>
		/// Open window panes at the top of the chart?
		/// </summary>
		public static bool NewPanesAtTop = true;
		
        /// <summary>
		/// Add ribbon's at the top of the chart?
		/// </summary>
		public static bool NewRibbonsAtTop = true;

		/// <summary>
		/// Do we have a live connection to the server?
		/// </summary>
		public static bool ConnectedToServer = false;

		public static bool SubscribeIntraday = false;
		
		public static bool SubscribeDaily = false;
		
		public static bool SubscribeInterday = false;

		/// <summary>
		/// Preserve Period when a template is loaded?
		/// </summary>
		public static bool TemplatePreservePeriod = true;

        public static bool DifferentToolsPerPeriod
        {
            get
            {
                return Registry.GetSetting( "DifferentToolsPerPeriod", false );
            }
        }

        public static bool FixRibbonPaneHeight
        {
            get
            {
                return Registry.GetSetting("FixRibbonPaneHeight", true);
            }
        }

        public static int RibbonPaneHeight
        {
            get
            {
                return Registry.GetSetting("RibbonPaneHeight", 18);
            }
        }

		/// <summary>
		/// Save widgets when loading this chart as a template?
		/// </summary>
		public static bool TemplateSaveWidgets = false;

		/// <summary>
		/// Warn if symbols are missing from chart?
		/// </summary>
		public static bool CheckMissingSymbols = false;
		
		public static bool ClearStudiesOnPeriodChange = false;

		public static bool DeleteZeroVolumeTicks = false;
		
		public static System.Drawing.Point NotesDialogPosition
		{
			get
			{
				// If either coordinate is missing or saved as -1, the position counts as unset and
				// Point.Empty is returned. Saving a point with X = -1 therefore reads back as
				// Empty.
				int x = Registry.GetSetting("NotesDialogXPosition", -1);
				int y = Registry.GetSetting("NotesDialogYPosition", -1);
				
				if(x == -1 || y == -1)
				{
					return System.Drawing.Point.Empty;
				}

				return new Point(x, y);
			}
			set
			{
				Registry.SaveSetting("NotesDialogXPosition", value.X);
				Registry.SaveSetting("NotesDialogYPosition", value.Y);
			}
		}

		public static System.Drawing.Size NotesDialogSize
		{
			get
			{
				// Same rule as the position: either dimension at -1 yields Size.Empty.
				int width = Registry.GetSetting("NotesDialogWidth", -1);
				int height = Registry.GetSetting("NotesDialogHeight", -1);
				
				if(width == -1 || height == -1)
				{
					return System.Drawing.Size.Empty;
				}

				return new Size(width, height);
			}
			set
			{
				Registry.SaveSetting("NotesDialogWidth", value.Width);
				Registry.SaveSetting("NotesDialogHeight", value.Height);
			}
		}

		/// <summary>
		/// Not persisted; the value starts as the application's startup folder through _NotesPath.
		/// </summary>
		public static string NotesPath
		{
			get
			{
				return _NotesPath;
			}
			set
			{
				_NotesPath = value;
			}
		}

		public static string GetSecurityNotesPath(Security security) 
		{
			try 
			{
				// With NotesPath C:\notes and symbol XYZ, this yields C:\notes\XYZ.rtf. Any
				// exception, such as a null security or invalid path characters, returns an empty
				// string.
				return System.IO.Path.Combine(NotesPath, security.Symbol + ".rtf");
			}
			catch
			{
				return "";
			}
		}


		public static bool ShowChartTooltip
		{
			get
			{
				return Registry.GetSetting("ShowChartTooltip", true);
			}
		}

		public static bool ShowChartHUD
		{
			get
			{
				return Registry.GetSetting("ShowChartHUD", false);
			}
		}

		public static bool HasLivePoint = false;
		public static bool AntiAlias
		{
			get
			{
				return Registry.GetSetting("AntiAlias", true);
			}
		}

		public static string LevelPath = "Levels";
		public static int TrainingBarsMovement = 1;

		/// <summary>
		/// Falls back to a fixed name if Application.ProductName throws.
		/// </summary>
		private static string GetProductName()
		{
			try
			{
				return Application.ProductName;
			}
			catch
			{
				return "BullCharts";
			}
		}

		/// <summary>
		/// Evaluated once when the class is first initialised; static initialisers run in textual
		/// order.
		/// </summary>
		public static string AppName = GetProductName();
		public static System.Drawing.Icon AppIcon = null;
		/// <summary>
		/// Registry.GetBullChartsKey reads this on every call, so changing it redirects all later
		/// setting reads and writes.
		/// </summary>
		public static string RegistryPath = @"Software\CydeTo\BullCharts";
		private static string _NotesPath = System.Windows.Forms.Application.StartupPath;

		public interface IErrorSuppresser
		{
			bool ShouldSuppressDataError();
		}

		/// <summary>
		/// Null unless a caller installs an implementation.
		/// </summary>
		public static IErrorSuppresser ErrorSuppresser = null;

		/// <summary>
		/// Defaults to true and, unlike most registry-backed settings here, can also be saved.
		/// </summary>
		public static bool ShowErrorSymbolMessage
		{
			get
			{
				return Registry.GetSetting("ShowErrorSymbolMessage", true);
			}
			set
			{
				Registry.SaveSetting("ShowErrorSymbolMessage", value);
			}

		}


		public static bool TradeShowMode = false;

		public static bool messageBoxShown = false;

	}
}
