/*
 * Stores the application's user settings as static properties, each read from a named registry
 * value with a built-in default used when nothing is stored. SetChartPreferences copies a snapshot
 * of these values into the static preference objects of the chart, scan, script and export
 * subsystems. A few setters also push their new value straight into the matching subsystem so it
 * stays in step between snapshots. Path properties build defaults under the startup or per-user
 * data folder, and several create the folder when read. AppName, AppIcon and SetRegistryPath fan
 * one value out to several subsystems, and the last members find the running executable's assembly
 * and read its build time from the PE file header.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Holds only static members, and the private constructor below blocks instances. Apart from
	/// the default security group, nothing is cached: every getter calls Registry.GetSetting again,
	/// so a value written by a setter is seen on the next read.
	/// </summary>
	public sealed class Preferences
	{
		private Preferences()
		{
		}
		/// <summary>
		/// Copies the current setting values into the subsystems' own static preference objects.
		/// Those objects see later changes to most settings only when this method runs again.
		/// appRoot supplies two feature details that this class does not store.
		/// </summary>
		public static void SetChartPreferences(AppRoot appRoot)
		{
			Charts.Preferences.NewPanesAtTop = NewPanesAtTop;
			Charts.Preferences.NewRibbonsAtTop = NewRibbonsAtTop;
			Charts.Preferences.ShowTicks = ShowTicks;

			// AccessDetail is read with false as its fallback, so when the detail is absent, live
			// points and missing-symbol checks are both off.
			bool hasLivePoint = appRoot.AccessDetail("Chart.HasLivePoint", false);
			bool checkMissingSymbol = appRoot.AccessDetail("Chart.CheckMissingSymbols", false);
			Charts.Preferences.HasLivePoint = hasLivePoint;
			Charts.Preferences.CheckMissingSymbols = checkMissingSymbol;
			// Subscriptions are on only when the user setting and the live-point detail are both
			// true. For example, SubscribeDaily true with hasLivePoint false gives false. The
			// non-short-circuit & still performs the registry read.
			Charts.Preferences.SubscribeIntraday = SubscribeIntraday & hasLivePoint;
			Charts.Preferences.SubscribeDaily = SubscribeDaily & hasLivePoint;
			Charts.Preferences.SubscribeInterday = SubscribeInterday & hasLivePoint;
			Charts.Preferences.TemplatePreservePeriod = TemplatePreservePeriod;
			Charts.Preferences.TemplateSaveWidgets = TemplateSaveWidgets;
			Charts.Preferences.LevelPath = LevelPath;
			Charts.Preferences.ClearStudiesOnPeriodChange = Preferences.ClearStudiesOnPeriodChange;
			Charts.Preferences.DeleteZeroVolumeTicks = Preferences.DeleteZeroVolumeTicks;
			Charts.Preferences.TradeShowMode = TradeShowMode;
			Charts.Preferences.IndicatorsInNewPane = Preferences.IndicatorsInNewPane;

			// The zero-volume setting is read separately for the chart and scan modules, so the
			// two agree as long as the registry value does not change between the reads.
			BullScan.Preferences.DeleteZeroVolumeTicks = Preferences.DeleteZeroVolumeTicks;
			BullScan.Preferences.ScanIgnoreOutOfDateData = Preferences.ScanIgnoreOutOfDateData;
			// The scan module gets a fresh reader instance each time this method runs.
			BullScan.Preferences.SymbolGroupReader = new SecurityGroupReader();

			MetaStock.Preferences.MetaStockPath = MetaStockPath;

			BullScript.Preferences.BullScriptFont = Preferences.BullScriptFont;

			// Reading SecurityNotesPath creates the notes folder as a side effect before the path
			// is handed on.
			Charts.Preferences.NotesPath = SecurityNotesPath;
		}

		#region BullCharts application settings

		public static bool IntelliCharts
		{
			get
			{
				return Registry.GetSetting("IntelliCharts", true);
			}
			set
			{
				Registry.SaveSetting("IntelliCharts", value);
			}
		}

		public static bool SaveTimeAxisSettings
		{
			get
			{
				return Registry.GetSetting("SaveTimeAxisSettings", false);
			}
			set
			{
				Registry.SaveSetting("SaveTimeAxisSettings", value);
			}
		}


		public static bool FixRibbonPaneHeight
		{
			get
			{
				return Registry.GetSetting("FixRibbonPaneHeight", true);
			}
			set
			{
				Registry.SaveSetting("FixRibbonPaneHeight", value);
			}
		}

		/// <summary>
		/// The default scales an 18-pixel height by the display scale and rounds up, so a scale of
		/// 1.25 gives 22.5, which becomes 23. A stored value is returned as is.
		/// </summary>
		public static int RibbonPaneHeight
		{
			get
			{
				return Registry.GetSetting("RibbonPaneHeight", (int)Math.Ceiling(18.0f * Common.Utils.dpiScale));
			}
			set
			{
				Registry.SaveSetting("RibbonPaneHeight", value);
			}
		}


		public static bool DifferentToolsPerPeriod
		{
			get
			{
				return Registry.GetSetting("DifferentToolsPerPeriod", false);
			}
			set
			{
				Registry.SaveSetting("DifferentToolsPerPeriod", value);
			}
		}

		public static string ChartRange
		{
			get
			{
				return Registry.GetSetting("ChartRange", "");
			}
			set
			{
				Registry.SaveSetting("ChartRange", value);
			}
		}

		public static bool RetainLineStudies
		{
			get
			{
				return true;
			}
		}


		public static bool PromptSaveOnClose
		{
			get
			{
				return false;
			}
			set
			{
				Registry.SaveSetting("PromptSaveOnClose", value);
			}
		}

		public static bool PromptSaveOnSymbol
		{
			get
			{
				return Registry.GetSetting("PromptSaveOnSymbol", false);
			}
			set
			{
				Registry.SaveSetting("PromptSaveOnSymbol", value);
			}
		}

		public static bool RememberWorkspace
		{
			get
			{
				return Registry.GetSetting("RememberWorkspace", true);
			}
			set
			{
				Registry.SaveSetting("RememberWorkspace", value);
			}
		}

		public static bool PromptSaveWorkspace
		{
			get
			{
				return Registry.GetSetting("PromptSaveOnWorkspace", false);
			}
			set
			{
				Registry.SaveSetting("PromptSaveOnWorkspace", value);
			}
		}

		public static bool RememberToolbarLayout
		{
			get
			{
				return Registry.GetSetting("RememberToolbarLayout", true);
			}
			set
			{
				Registry.SaveSetting("RememberToolbarLayout", value);
			}
		}

		public static bool DeleteZeroVolumeTicks
		{
			get
			{
				return Registry.GetSetting("DeleteZeroVolumeTicks", false);
			}
			set
			{
				Registry.SaveSetting("DeleteZeroVolumeTicks", value);
			}
		}

		public static bool ShowChartTooltip
		{
			get
			{
				return Registry.GetSetting("ShowChartTooltip", true);
			}
			set
			{
				Registry.SaveSetting("ShowChartTooltip", value);
			}
		}

		public static bool ShowChartHUD
		{
			get
			{
				return Registry.GetSetting("ShowChartHUD", false);
			}
			set
			{
				Registry.SaveSetting("ShowChartHUD", value);
			}
		}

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
		public static int RecentFiles
		{
			get
			{
				return Registry.GetSetting("RecentFiles", 8);
			}
			set
			{
				Registry.SaveSetting("RecentFiles", value);
			}
		}

		public static int RecentSymbols
		{
			get
			{
				return Registry.GetSetting("RecentSymbols", 10);
			}
			set
			{
				Registry.SaveSetting("RecentSymbols", value);
			}
		}

		/// <summary>
		/// Never less than 10: a data source minimum of 5 gives 10, and a minimum of 15 gives 15.
		/// It serves as the fallback for LiveSnapshotMinutesWarning.
		/// </summary>
		public static int DefaultLiveSnapshotMinutesWarning
		{
			get
			{
				return Math.Max(10, CydeToDataSource.MinimumLiveSnapshotWait);
			}
		}
		#endregion

		#region Data Manager Settings
	
		public static bool DownloadOnStartup
		{
			get
			{
				return Registry.GetSetting("DownloadOnStartup", true);
			}
			set
			{
				Registry.SaveSetting("DownloadOnStartup", value);
			}
		}
		public static bool AdjustData
		{
			get
			{
				return Registry.GetSetting("AdjustData", true);
			}
			set
			{
				Registry.SaveSetting("AdjustData", value);
			}
		}
		public static bool LoadSymbolChanges
		{
			get
			{
				return Registry.GetSetting("LoadSymbolChanges", true);
			}
			set
			{
				Registry.SaveSetting("LoadSymbolChanges", value);
			}
		}
		public static bool SubscribeIntraday
		{
			get
			{
				return Registry.GetSetting("SubscribeIntraday", true);
			}
			set
			{
				Registry.SaveSetting("SubscribeIntraday", value);
			}
		}
		public static bool SubscribeDaily
		{
			get
			{
				return Registry.GetSetting("SubscribeDaily", true);
			}
			set
			{
				Registry.SaveSetting("SubscribeDaily", value);
			}
		}
		public static bool SubscribeInterday
		{
			get
			{
				return Registry.GetSetting("SubscribeInterday", true);
			}
			set
			{
				Registry.SaveSetting("SubscribeInterday", value);
			}
		}

		#endregion

		#region Template Settings

		public static bool TemplatePreservePeriod
		{
			get
			{
				return Registry.GetSetting("TemplatePreservePeriod", true);
			}
			set
			{
				Registry.SaveSetting("TemplatePreservePeriod", value);
			}
		}
		public static bool TemplatePreserveSize
		{
			get
			{
				return Registry.GetSetting("TemplatePreserveSize", true);
			}
			set
			{
				Registry.SaveSetting("TemplatePreserveSize", value);
			}
		}

		public static bool TemplateSaveWidgets
		{
			get
			{
				return false;
			}
			set
			{
				Registry.SaveSetting("TemplateSaveWidgets", value);
			}
		}

		public static bool ClearStudiesOnPeriodChange
		{
			get
			{
				return Registry.GetSetting("ClearStudiesOnPeriodChange", false);
			}
			set
			{
				Registry.SaveSetting("ClearStudiesOnPeriodChange", value);
			}
		}
		
		public static bool IndicatorsInNewPane
		{
			get
			{
				return Registry.GetSetting("IndicatorsInNewPane", true);
			}
			set
			{
				Registry.SaveSetting("IndicatorsInNewPane", value);
			}
		}
		
		/// <summary>
		/// Unlike most settings here, the setter also updates the chart module at once, so new
		/// panes follow the change without waiting for SetChartPreferences.
		/// </summary>
		public static bool NewPanesAtTop
		{
			get
			{
				return Registry.GetSetting("NewPanesAtTop", false);
			}
			set
			{
				Registry.SaveSetting("NewPanesAtTop", value);
				Charts.Preferences.NewPanesAtTop = value;
			}
		}

		/// <summary>
		/// Works like NewPanesAtTop: the setter writes the registry and updates the chart module
		/// immediately.
		/// </summary>
		public static bool NewRibbonsAtTop
		{
			get
			{
				return Registry.GetSetting("NewRibbonsAtTop", false);
			}
			set
			{
				Registry.SaveSetting("NewRibbonsAtTop", value);
				Charts.Preferences.NewRibbonsAtTop = value;
			}
		}

		/// <summary>
		/// The setter only writes the registry, so the chart module picks up the new count at the
		/// next SetChartPreferences call.
		/// </summary>
		public static int ShowTicks
		{
			get
			{
				return Registry.GetSetting("ShowTicks", 150);
			}
			set
			{
				Registry.SaveSetting("ShowTicks", value);
			}

		}
		#endregion
		
		#region Others - Feature
		
		public static bool ScrollToEndOnOpen
		{
			get
			{
				return Registry.GetSetting("ScrollToEndOnOpen", true);
			}
			set
			{
				Registry.SaveSetting("ScrollToEndOnOpen", value);
			}
		}

		public static bool LinkedChartAsAtLine
		{
			get
			{
				return Registry.GetSetting("LinkedChartAsAtLine", true);;
			}
			set
			{
				Registry.SaveSetting("LinkedChartAsAtLine", value);
			}
		}
		
		/// <summary>
		/// The color is stored as a packed ARGB integer and rebuilt with Color.FromArgb, so alpha
		/// survives the round trip. Red is the default when nothing is stored.
		/// </summary>
		public static Color LinkedChartAsAtLineColor
		{
			get
			{
				return  Color.FromArgb(Registry.GetSetting("LinkedChartAsAtLineColor", Color.Red.ToArgb()));
			}
			set
			{
				Registry.SaveSetting("LinkedChartAsAtLineColor", value.ToArgb());
			}
		}

		public static bool LinkedChartUseTemplate
		{
			get
			{
				return Registry.GetSetting("LinkedChartUseTemplate", true);;
			}
			set
			{
				Registry.SaveSetting("LinkedChartUseTemplate", value);
			}
		}	

		public static bool LinkedChartUsePeriod
		{
			get
			{
				return Registry.GetSetting("LinkedChartUsePeriod", true);;
			}
			set
			{
				Registry.SaveSetting("LinkedChartUsePeriod", value);
			}
		}
	
		public static bool LinkedChartAddIndicators
		{
			get
			{
				return Registry.GetSetting("LinkedChartAddIndicators", true);;
			}
			set
			{
				Registry.SaveSetting("LinkedChartAddIndicators", value);
			}
		}

		/// <summary>
		/// The default comes from DefaultLiveSnapshotMinutesWarning, evaluated on each read, so it
		/// follows the data source minimum while no value is stored.
		/// </summary>
		public static int LiveSnapshotMinutesWarning
		{
			get
			{
				return Registry.GetSetting("LiveSnapshotMinutesWarning", DefaultLiveSnapshotMinutesWarning);
			}
			set
			{
				Registry.SaveSetting("LiveSnapshotMinutesWarning", value);
			}
		}

		public static bool AutoExportScanResult
        {
			get
			{
				return Registry.GetSetting("AutoExportScanResult", false);
			}
			set
			{
				Registry.SaveSetting("AutoExportScanResult", value);
			}
		}

		public static bool ScanIgnoreOutOfDateData
		{
			get
			{
				return Registry.GetSetting("ScanIgnoreOutOfDateData", true);
			}
			set
			{
				Registry.SaveSetting("ScanIgnoreOutOfDateData", value);
			}
		}
		
		public static bool InfoWindowUsesPlotColors
		{
			get
			{
				return Registry.GetSetting("InfoWindowUsesPlotColors", true);
			}
			set
			{
				Registry.SaveSetting("InfoWindowUsesPlotColors", value);
			}
		}

		public static bool InfoWindowUsesAbbrevations
		{
			get
			{
				return Registry.GetSetting("InfoWindowUsesAbbrevations", true);
			}
			set
			{
				Registry.SaveSetting("InfoWindowUsesAbbrevations", value);
			}
		}

		public static bool InfoWindowSetRightAlignInValueColumn
		{
			get
			{
				return Registry.GetSetting("InfoWindowSetRightAlignInValueColumn", true);
			}
			set
			{
				Registry.SaveSetting("InfoWindowSetRightAlignInValueColumn", value);
			}
		}
		
		public static bool InfoWindowClickToUpdate
		{
			get
			{
				return Registry.GetSetting("InfoWindowClickToUpdate", false);
			}
			set
			{
				Registry.SaveSetting("InfoWindowClickToUpdate", value);
			}
		}
		
		public static bool InfoWindowBar
		{
			get
			{
				return Registry.GetSetting("InfoWindowBar", true);
			}
			set
			{
				Registry.SaveSetting("InfoWindowBar", value);
			}
		}
		public static int SlideShowSpeed
		{
			get
			{
				return Registry.GetSetting("SlideShowSpeed", 3000);
			}
			set
			{
				Registry.SaveSetting("SlideShowSpeed", value);
			}
		}
		 public static bool SortTabsAlphabetical
		 {
		 	get
		 	{
		 		return Registry.GetSetting("SortTabsAlphabetical", false);
		 	}
		 	set
		 	{
		 		Registry.SaveSetting("SortTabsAlphabetical", value);
		 	}
		 }
		 public static bool RunAlertAfterDownloadEOD
		 {
		 	get
		 	{
		 		return Registry.GetSetting("RunAlertAfterDownloadEOD", true);
		 	}
		 	set
		 	{
		 		Registry.SaveSetting("RunAlertAfterDownloadEOD", value);
		 	}
		 }
		 public static bool RunAlertAfterDownloadSnapshot
		 {
		 	get
		 	{
		 		return Registry.GetSetting("RunAlertAfterDownloadSnapshot", true);
		 	}
		 	set
		 	{
		 		Registry.SaveSetting("RunAlertAfterDownloadSnapshot", value);
		 	}
		 }
		 
		/// <summary>
		/// The fallback is the alert module's current limit, and the setter writes both places, so
		/// after a set the registry and the module agree.
		/// </summary>
		public static int MaximumAlertHistoryItems
		{
			get
			{
				return Registry.GetSetting("MaximumAlertHistoryItems", BullAlert.Preferences.MaxAlertHistoryItemNumber);
			}
			set
			{
				Registry.SaveSetting("MaximumAlertHistoryItems", value);
				BullAlert.Preferences.MaxAlertHistoryItemNumber = value;
			}	
		}
		
		#endregion

		#region System Paths

		/// <summary>
		/// Read-only here: the registry can override the startup-folder default, but nothing in
		/// this class writes that value.
		/// </summary>
		public static string LevelPath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "Levels");
				return Registry.GetSetting("LevelPath", folder);
			}
		}
		
		/// <summary>
		/// Always the Templates folder under the startup path, with no registry override.
		/// TemplatePath shares this default but can be overridden.
		/// </summary>
		public static string DefaultTemplatesFolder
		{
			get
			{
				return Path.Combine(System.Windows.Forms.Application.StartupPath, "Templates");;
			}
		}
		
		/// <summary>
		/// The default lives under the per-user application data folder rather than the startup
		/// folder.
		/// </summary>
		public static string DefaultTemplatePath
		{
			get
			{
				string path = Path.Combine(Utils.Path.UserAppDataPath, "DefaultTemplate.bct");
				return Registry.GetSetting("DefaultTemplatePath", path);
			}
		}

		public static string LastWorkspacePath
		{
			get
			{
				string path = Path.Combine(Utils.Path.UserAppDataPath, "LastWorkspace.bw");
				return Registry.GetSetting("LastWorkspacePath", path);
			}
		}
		
		/// <summary>
		/// The file name embeds the running product version string, so each version looks for its
		/// own layout file unless the registry overrides the path.
		/// </summary>
		public static string ToolbarLayoutPath
		{
			get
			{
				string path = Path.Combine(Utils.Path.UserAppDataPath, "ToolbarLayout\\ToolbarLayout." + System.Windows.Forms.Application.ProductVersion + ".dnb");
				return Registry.GetSetting("ToolbarLayoutPath", path);
			}
		}

		public static string TemplatePath  
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "Templates");
				return Registry.GetSetting("TemplatePath", folder);
			}
		}
		
		/// <summary>
		/// Each read tries to create the folder. CreateDirectory does nothing for an existing
		/// folder, and any failure is swallowed, so the path is returned even when the folder could
		/// not be made. WatchListFormatPath, ScanResultFolderPath and WorkspacePath follow the same
		/// pattern.
		/// </summary>
		public static string WatchListPath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "WatchLists");

				string watchlistpath = Registry.GetSetting("WatchListPath", folder);
				try
				{
					System.IO.Directory.CreateDirectory(watchlistpath); // creates directory if it doesn't exist
				}
				catch { }

				return watchlistpath;
			}
		}

		public static string WatchListFormatPath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "WatchListFormat");
				string result = Registry.GetSetting("WatchListFormatPath", folder);
				try
				{
					System.IO.Directory.CreateDirectory(result); // creates directory if it doesn't exist
                }
				catch { }
				return result;
			}
		}

		public static string ScanResultFolderPath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "Export");

				string scanResultPath = Registry.GetSetting("ScanResultFolderPath", folder);
				try
				{
					System.IO.Directory.CreateDirectory(scanResultPath); // creates directory if it doesn't exist
				}
				catch { }

				return scanResultPath;
			}
		}
		public static string AlertPath
		{
			get
			{
				// Returns the alert module's own path directly, with no registry lookup and no
				// folder creation.
				return BelbeNix.BullAlert.Preferences.BullAlertPath;
			}

		}

		public static string WorkspacePath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "Workspaces");

				string workspacePath = Registry.GetSetting("WorkspacePath", folder);
				try
				{
					System.IO.Directory.CreateDirectory(workspacePath); // creates directory if it doesn't exist
				}
				catch { }

				return workspacePath;
			}
		}

		/// <summary>
		/// The directory of the assembly holding this code, which need not be the startup folder
		/// used by the other path defaults.
		/// </summary>
		public static string BullChartsExePath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			}
		}

		public static string BullChartsHelpPath
		{
			get
			{
				return Path.Combine(BullChartsExePath, "Help");
			}
		}

		/// <summary>
		/// Loaded once and cached in _defGroup. Later reads return the cache even if the registry
		/// value changes by other means.
		/// </summary>
		public static BullCharts.Common.ISecurityGroup DefaultSecurityGroup
		{
			get
			{
				if (_defGroup == null)
				{
					// The stored value is the XML text written by the setter. A missing value
					// leads straight to the data source default.
					string value = Registry.GetSetting("DefaultGroup", null);
					if (value != null)
					{
						// Any parse error is swallowed and leaves _defGroup null, which triggers
						// the fallback below.
						try
						{
							System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new StringReader(value));
							SecurityGroupReader groupReader = new SecurityGroupReader();							
							reader.MoveToContent();
							_defGroup = groupReader.ReadXmlSecurityGroup(reader);
						}
						catch {}
					}

					// If the data source default is also null, the cache stays empty and the next
					// read retries the whole lookup.
					if (_defGroup == null)
					{
						_defGroup = SourceManager.DataSource.DefaultSecurityGroup;
					}
				}
				return _defGroup;
			}
			set
			{
				// value must not be null, since Serialize is called on it. The XML is written
				// without indentation to fit one registry string, and the cache is replaced only
				// after the save.
				StringWriter writer = new StringWriter();
				System.Xml.XmlTextWriter xwriter = new System.Xml.XmlTextWriter(writer);
				xwriter.Formatting = System.Xml.Formatting.None;
				value.Serialize(xwriter);
				Registry.SaveSetting("DefaultGroup", writer.ToString());
				_defGroup = value;
			}
		}

		/// <summary>
		/// Each read builds a new Font from the stored name and size, so the caller owns that
		/// object. Style is not stored, so the rebuilt font always has the default style.
		/// </summary>
		public static Font BullScriptFont
		{
			get
			{
				string name = Registry.GetSetting("BullScriptFont", "Courier New");
				float size = Registry.GetSetting("BullScriptFontSize", 11.0f);
				return new Font(name, size);
			}
			set
			{
				// A null font is ignored and leaves both the registry and the script module
				// unchanged.
				if (value == null)
					return ;

				// The script module gets its own clone, so disposing the caller's font does not
				// affect it.
				BullScript.Preferences.BullScriptFont = (Font)value.Clone();

				Registry.SaveSetting("BullScriptFont", value.Name);
				Registry.SaveSetting("BullScriptFontSize", value.Size);
			}
		}

		#endregion

		#region BullCharts Backup Settings

		public static string LastBackupPath
		{
			get
			{
				// The default is the root of the executable's path, so a program in D:\Apps\Tool
				// gives D:\.
				string pathRoot = Path.GetPathRoot(BullChartsExePath);
				return Registry.GetSetting("LastBackupPath", pathRoot);
			}
			set
			{
				Registry.SaveSetting("LastBackupPath", value);
			}
		}

		/// <summary>
		/// Unlike the other folders, this path cannot be overridden from the registry. It is always
		/// the Notes folder under the startup path, and the folder is created on each read.
		/// </summary>
		public static string SecurityNotesPath
		{
			get
			{
				string folder = Path.Combine(System.Windows.Forms.Application.StartupPath, "Notes");

				try
				{
					Directory.CreateDirectory(folder);
				}
				catch { }
				return folder;
			}
		}


		public static bool BackupIntelliCharts
		{
			get
			{
				return Registry.GetSetting("BackupIntelliCharts", true);
			}
			set
			{
				Registry.SaveSetting("BackupIntelliCharts", value);
			}
		}

		public static bool BackupDefaultTemplates
		{
			get
			{
				return Registry.GetSetting("BackupDefaultTemplates", true);
			}
			set
			{
				Registry.SaveSetting("BackupDefaultTemplates", value);
			}
		}

		public static bool BackupDefaultTemplate
		{
			get
			{
				return Registry.GetSetting("BackupDefaultTemplate", true);
			}
			set
			{
				Registry.SaveSetting("BackupDefaultTemplate", value);
			}
		}

		public static bool BackupToolbarLayout
		{
			get
			{
				return Registry.GetSetting("BackupToolbarLayout", true);
			}
			set
			{
				Registry.SaveSetting("BackupToolbarLayout", value);
			}
		}

		public static bool BackupLastUsedWorkspace
		{
			get
			{
				return Registry.GetSetting("BackupLastUsedWorkspace", true);
			}
			set
			{
				Registry.SaveSetting("BackupLastUsedWorkspace", value);
			}
		}

		public static bool BackupCustomIndicators
		{
			get
			{
				return Registry.GetSetting("BackupCustomIndicators", true);
			}
			set
			{
				Registry.SaveSetting("BackupCustomIndicators", value);
			}
		}

		public static bool BackupCustomScans
		{
			get
			{
				return Registry.GetSetting("BackupCustomScans", true);
			}
			set
			{
				Registry.SaveSetting("BackupCustomScans", value);
			}
		}
		
		public static bool BackupWatchList
		{
			get
			{
				return Registry.GetSetting("BackupWatchList", true);
			}
			set
			{
				Registry.SaveSetting("BackupWatchList", value);
			}
		}

		public static bool BackupWatchListFormat
		{
			get
			{
				return Registry.GetSetting("BackupWatchListFormat", true);
			}
			set
			{
				Registry.SaveSetting("BackupWatchListFormat", value);
			}
		}

		public static bool BackupScanResultFolder
		{
			get
			{
				return Registry.GetSetting("BackupScanResultFolder", true);
			}
			set
			{
				Registry.SaveSetting("BackupScanResultFolder", value);
			}
		}

		public static bool BackupLevels
		{
			get
			{
				return Registry.GetSetting("BackupLevels", true);
			}
			set
			{
				Registry.SaveSetting("BackupLevels", value);
			}
		}

		public static bool BackupAlerts
		{
			get
			{
				return Registry.GetSetting("BackupAlerts", true);
			}
			set
			{
				Registry.SaveSetting("BackupAlerts", value);
			}
		}

		public static bool BackupWorkspaces
		{
			get
			{
				return Registry.GetSetting("BackupWorkspaces", true);
			}
			set
			{
				Registry.SaveSetting("BackupWorkspaces", value);
			}
		}


		public static bool BackupBullChartsLog
		{
			get
			{
				return Registry.GetSetting("BackupBullChartsLog", true);
			}
			set
			{
				Registry.SaveSetting("BackupBullChartsLog", value);
			}
		}


		public static bool BackupRegistryKeys
		{
			get
			{
				return Registry.GetSetting("BackupRegistryKeys", true);
			}
			set
			{
				Registry.SaveSetting("BackupRegistryKeys", value);
			}
		}

		public static bool BackupBullStore
		{
			get
			{
				return Registry.GetSetting("BackupBullStore", true);
			}
			set
			{
				Registry.SaveSetting("BackupBullStore", value);
			}
		}
		
		public static bool BackupBullUserData
		{
			get
			{
				return Registry.GetSetting("BackupBullUserData", true);
			}
			set
			{
				Registry.SaveSetting("BackupBullUserData", value);
			}
		}

		public static bool BackupMetastock
		{
			get
			{
				return Registry.GetSetting("BackupMetastock", true);
			}
			set
			{
				Registry.SaveSetting("BackupMetastock", value);
			}
		}

		public static bool BackupNotes
		{
			get
			{
				return Registry.GetSetting("BackupNotes", true);
			}
			set
			{
				Registry.SaveSetting("BackupNotes", value);
			}
		}

		#endregion

		#region Export Settings

		public static string MetaStockPath
		{
			get
			{
				return Registry.GetSetting("MetaStockPath", "");
			}
			set
			{
				Registry.SaveSetting("MetaStockPath", value);
				// Keeps the export module's copy in step without waiting for SetChartPreferences.
				MetaStock.Preferences.MetaStockPath = value;
			}
		}
		#endregion

		#region Application Variables

		/// <summary>
		/// Captured once at type initialization. The subsystems keep their own names until the
		/// AppName setter runs.
		/// </summary>
		private static string _appName = System.Windows.Forms.Application.ProductName;
		public static string AppName
		{
			get
			{
				return _appName;
			}
			set
			{
				_appName = value;
				Charts.Preferences.AppName = value;
				// When the value equals one specific literal, the scan module gets a different
				// fixed name. Any other name passes through unchanged.
				BullScan.Preferences.AppName = (value == "BullCharts" ? "BullScan" : value);
				BullScript.Preferences.AppName = value;
				BullSignal.Preferences.AppName = value;
				Controls.Preferences.AppName = value;
				Agent.Preferences.AppName = value;
				DataManager.Preferences.AppName = value;
				MetaStock.Preferences.AppName = value;
			}
		}

		/// <summary>
		/// Null until assigned. The setter hands the same Icon reference to several subsystems, so
		/// the object is shared rather than copied.
		/// </summary>
		private static Icon _icon = null;
		public static Icon AppIcon
		{
			get
			{
				return _icon;
			}
			set
			{
				_icon = value;
				BullScript.Preferences.AppIcon = value;
				BullScan.Preferences.AppIcon = value;
				Charts.Preferences.AppIcon = value;
				Agent.Preferences.AppIcon = value;
				DataManager.Preferences.AppIcon = value;
				Controls.Preferences.AppIcon = value;
			}
		}

		/// <summary>
		/// A public mutable field that SetRegistryPath overwrites. No other member of this class
		/// reads it.
		/// </summary>
		public static string RegistryPath = @"Software\CydeTo\BullCharts";
		/// <summary>
		/// Builds a Software\&lt;company&gt;\ prefix. This class, the chart module and the export
		/// module put the product name under it, while the other modules get fixed subkey names.
		/// For company X and product Y, RegistryPath becomes Software\X\Y.
		/// </summary>
		public static void SetRegistryPath(string company, string product)
		{
			company = @"Software\" + company + @"\";
			RegistryPath = company + product;
			Charts.Preferences.RegistryPath = company + product;
			MetaStock.Preferences.RegistryPath = company + product;
			BullScan.Preferences.RegistryPath = company + @"BullScan";
			BullScript.Preferences.RegistryPath = company + @"BullScript";
			BullSignal.Preferences.RegistryPath = company + @"DataManager";
			DataManager.Preferences.RegistryPath = company + @"DataManager";
			Agent.Preferences.RegistryPath = company + @"DataAgent.NET";
			
		}

		public static bool IsPrivateLabel
		{
			get
			{
				return false;
			}
		}
		public static bool TradeShowMode
		{
			get
			{
				return Registry.GetSetting("TradeShowMode", false, true);
			}
		}

		public static string SupportEmail = "info@charting-support.example";
		public static string SupportEmailName = "BullCharts Support";

		#endregion

		#region Static init
		private static BullCharts.Common.ISecurityGroup _defGroup = null;


		#endregion

		/// <summary>
		/// Returns a new six-entry array of packed ARGB values on each read, so a caller can change
		/// its copy without affecting others.
		/// </summary>
		public static int[] DefaultColorList
		{
			get
			{
				return new int[] 
				{
					Color.FromArgb(187, 187, 0).ToArgb()
					, Color.FromArgb(132, 132, 255).ToArgb()
					, Color.FromArgb(180, 180, 180).ToArgb()
					, Color.FromArgb(255, 128, 0).ToArgb()
					, Color.FromArgb(255, 128, 192).ToArgb()
					, Color.FromArgb(72, 145, 145).ToArgb()
				};
			}
		}


		/// <summary>
		/// Walks the assemblies loaded in the current AppDomain and returns the first whose
		/// CodeBase, lowercased, contains a fixed executable file name, or null when none match.
		/// Lowercasing makes the match case-insensitive.
		/// </summary>
		public static Assembly getBullChartsAssemply()
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			Assembly[] assembliesSnapshot = currentDomain.GetAssemblies();
			foreach (Assembly assem in assembliesSnapshot)
			{
				if (assem.CodeBase.ToLower().IndexOf("bullcharts.exe") > -1)
				{
					return assem;
				}
			}
			return null;
		}

		public static string BetaVersion
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Field order and sizes match the COFF file header, so Marshal.PtrToStructure can map the
		/// raw bytes directly. With sequential layout the struct takes 20 bytes, which sets the
		/// read buffer size below, so reordering or resizing fields breaks the mapping.
		/// </summary>
		private struct _IMAGE_FILE_HEADER
		{
			public UInt16 Machine;
			public UInt16 NumberOfSections;
			public UInt32 TimeDateStamp;
			public UInt32 PointerToSymbolTable;
			public UInt32 NumberOfSymbols;
			public UInt16 SizeOfOptionalHeader;
			public UInt16 Characteristics;
		}
		/// <summary>
		/// Returns the build date and time for BullCharts.
		/// </summary>
		/// <returns>DateTime</returns>
		public static DateTime GetBuildDateTime()
		{
			Assembly bullChartsAssemply = getBullChartsAssemply();
			if(bullChartsAssemply == null)
			{
				return DateTime.MinValue; // not expected
			}

			// The file URI prefix is stripped to get a file system path. If that path does not
			// exist, the method returns DateTime.MinValue.
			var codeBase = bullChartsAssemply.GetName().CodeBase;
			codeBase = codeBase.Replace("file:///", "");
			if (File.Exists(codeBase))
			{
				// The buffer holds the whole header, and the Max with 4 keeps it big enough for
				// the 4-byte reads that come first.
				byte[] fileHeader = new byte[Math.Max(Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)), 4)];
				using (var fs = new FileStream(codeBase, FileMode.Open, FileAccess.Read))
				{
					// In the PE format, offset 0x3C holds a 32-bit offset to the PE signature, and
					// the next read fetches that offset.
					fs.Position = 0x3C;
					fs.Read(fileHeader, 0, 4);
					fs.Position = BitConverter.ToUInt32(fileHeader, 0); // COFF files header offset
					// Skips the 4-byte PE signature so the following read starts at the COFF file
					// header.
					fs.Read(fileHeader, 0, 4);
					fs.Read(fileHeader, 0, fileHeader.Length);
				}

				// Pinning is used to marshal the data from an unmanaged block of memory to a managed object. Need to mark data as immovable,
				// so garbage collector doesn't move it around.
				GCHandle pinnedData = GCHandle.Alloc(fileHeader, GCHandleType.Pinned);
				try
				{
					_IMAGE_FILE_HEADER coffHeader = (_IMAGE_FILE_HEADER)Marshal.PtrToStructure(pinnedData.AddrOfPinnedObject(), typeof(_IMAGE_FILE_HEADER));
					// TimeDateStamp counts seconds since the Unix epoch in UTC, and multiplying by
					// TicksPerSecond turns it into a TimeSpan. A stamp of 3600 is one hour after
					// the epoch, which ToLocalTime then shifts into the machine's time zone.
					return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1) + new TimeSpan(coffHeader.TimeDateStamp*TimeSpan.TicksPerSecond));

				}
				finally
				{
					// Freeing the handle in finally unpins the buffer even if marshaling throws.
					pinnedData.Free();
				}
			}
			else
			{
				return DateTime.MinValue;
			}
		}
	}
}
