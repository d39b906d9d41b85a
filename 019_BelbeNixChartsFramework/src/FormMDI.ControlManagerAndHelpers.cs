/*
 * Builds and wires toolbar controls and provides a few helpers. ControlManager creates the symbol,
 * period, plot style, colour, thickness, training and alert history controls for named toolbar
 * container items and keeps them as fields. It re-raises their changes as its own events, except
 * while its suppress flag is set. Its property setters push values into those controls and set
 * suppress around programmatic changes, so listeners see only user edits. Activation reads stored
 * ticket and product values from the registry, verifies or activates them, and writes them back.
 * FileConverter hands old saved chart files to an external converter, and FileHelpers remembers
 * the last folder used per dialog key.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Collections;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.BullScan;
using BelbeNix.BullSignal;
using BelbeNix.Common;
using System.Collections.Generic;
using BelbeNix.MetaStock;
using Microsoft.Web.WebView2.WinForms;

namespace BelbeNix.ChartsFramework
{
	public partial class FormMDI : OfficeForm
	{
		/// <summary>
		/// Callback invoked with one toolbar item at a time, for code that walks a tree of BaseItem
		/// objects.
		/// </summary>
		public delegate void ItemVisitor(BaseItem item);

		/// <summary>
		/// Records an item name, the time it was clicked and whether it carried an event; it is a
		/// value type, so each copy holds its own fields.
		/// </summary>
		private struct LastClickedItem
		{
			public string name;
			public DateTime dateTime;
			public bool containEvent;

			public LastClickedItem(string name, DateTime dateTime, bool containEvent)
			{
				this.name = name;
				this.dateTime = dateTime;
				this.containEvent = containEvent;
			}
		}
	}

	public sealed class Activation
	{
		/// <summary>
		/// Holds the ticket from the last CheckActivation call; it stays "-1" until that method has
		/// run once in this process.
		/// </summary>
		private static string _ticket = "-1";

		private Activation() { }

		/// <summary>
		/// Hashes the ASCII bytes of the string with MD5 and returns 32 uppercase hex characters,
		/// two per hash byte. Characters outside ASCII are encoded as '?' before hashing, so
		/// different non-ASCII inputs can give the same sum.
		/// </summary>
		public static string GetMd5Sum(string str)
		{
			// Convert the input string to a byte array and compute the hash.
			byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
			System.Security.Cryptography.MD5CryptoServiceProvider md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] hashBytes = md5Hasher.ComputeHash(data);

			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < hashBytes.Length; i++)
			{
				// The "X2" format pads to two digits, so a byte of 10 becomes "0A" rather than
				// "A", which keeps the result at a fixed length.
				sBuilder.Append(hashBytes[i].ToString("X2"));
			}
			return sBuilder.ToString();
		}

		/// <summary>
		/// Runs full activation (checkOnly false), which may change the stored ticket and product
		/// id.
		/// </summary>
		public static bool CheckActivation()
		{
			return CheckActivation(false);
		}

		/// <summary>
		/// Runs the verify-only path, which only checks the stored ticket and product id.
		/// </summary>
		public static bool Activated()
		{
			return CheckActivation(true);
		}

		public static int GetDaysToExpire()
		{
			return BelbeNix.Controls.Activation.Activator.DaysToExpireVal;
		}

		public static string GetTicket()
		{
			return _ticket;
		}

		/// <summary>
		/// Shared by both entry points. It reads the three stored settings, each defaulting to an
		/// empty string, and reads an install identifier from a machine-wide key. It then verifies
		/// or activates and always saves the values back, even when activation fails.
		/// </summary>
		public static bool CheckActivation(bool checkOnly)
		{
			string ticket = GetSetting("Ticket", "");
			string productId = GetSetting("ProductID", "");
			string vhd = GetSetting("VHD", "");

			//Check if user purchased BullChart using BullChartInsteller
			string installIdentifier = "";
			// CreateSubKey opens the key or creates it if missing, so bcKey is not null here; an
			// empty identifier is passed on when the value is absent.
			Microsoft.Win32.RegistryKey bcKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ELROMEX");
			if(bcKey.GetValue("BCINSTD") != null)
			{
				installIdentifier = (string)bcKey.GetValue("BCINSTD");
			}

			bool activated = false;
			if(checkOnly)
			{
				activated = BelbeNix.Controls.Activation.Activator.Activated(ticket, productId);
			}
			else
			{
				// Activate takes ticket and productId by ref, so the values saved below can differ
				// from the ones read above.
				activated = BelbeNix.Controls.Activation.Activator.Activate("BullCharts", installIdentifier, 30, ref ticket, ref productId, null);
			}
			// Cached so GetTicket can return it without touching the registry.
			_ticket = ticket;
			
			SaveSetting("Ticket", ticket);
			SaveSetting("ProductID", productId);
			// VHD is written back unchanged; nothing in this method alters it.
			SaveSetting("VHD", vhd);

			return activated;
		}

		/// <summary>
		/// Writes to the application's settings key, opened writable and created if needed.
		/// </summary>
		private static void SaveSetting(string entryName, string value)
		{
			Registry.GetBullChartsKey(true, true).SetValue(entryName, value);
		}

		/// <summary>
		/// Returns defaultValue when the entry is missing; a present value is cast to string, so a
		/// non-string registry value would make the cast throw.
		/// </summary>
		private static string GetSetting(string entryName, string defaultValue)
		{
			Microsoft.Win32.RegistryKey bcKey = Registry.GetBullChartsKey(false, true);

			if (bcKey.GetValue(entryName) == null)
			{
				return defaultValue;
			}
			else
			{
				return (string)bcKey.GetValue(entryName);
			}
		}
	}

	
	/// <summary>
	/// Toolbar button drawn as a colour swatch with optional centred caption.
	/// </summary>
	public class ColorButtonItem : ButtonItem
	{
		public Color _color;
		public Color _fontColor;

		public ColorButtonItem(Color color)
		{
			_color = color;
		}

		/// <summary>
		/// Replaces the base painting entirely: it fills the button rectangle shrunk by one pixel
		/// on each side with _color, then draws Text over it if non-empty.
		/// </summary>
		public override void Paint(ItemPaintArgs g)
		{
			Brush b = new SolidBrush(_color);

			// Example: a display rectangle at (10,5) sized 20x16 gives a fill at (11,6) sized
			// 18x14.
			Rectangle r = new Rectangle(DisplayRectangle.X + 1, DisplayRectangle.Y + 1, DisplayRectangle.Width - 2, DisplayRectangle.Height - 2);
			g.Graphics.FillRectangle(b, r);

			if (Text.Length > 0)
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;

				Font f = new Font("Arial", 9);
				Brush textBrush = new SolidBrush(_fontColor);
				g.Graphics.DrawString(Text, f, textBrush, r, sf);
			}
		}
	}

	/// <summary>
	/// Owns the toolbar controls created in SetDotNetBarControl and turns their control events into
	/// its own events. Most properties dereference those fields directly, so they need the matching
	/// item to have been set up first.
	/// </summary>
	public class ControlManager : IDisposable
	{
		//Event.
		public event EventHandler SymbolChanged;
		public event KeyEventHandler SymbolKeyDown;
		public event EventHandler PlotStyleChanged;
		public event EventHandler PeriodChanged;
		public event EventHandler ColorChanged;
		public event EventHandler ThicknessChanged;
		public event EventHandler AlertHistoryChanged;
		public event MouseEventHandler AlertHistoryClicked;
		public event AlertHistoryItemDeletedEventHandler AlertHistoryItemDeleted;
		public event EventHandler TrainingDateChanged;
		public event EventHandler TrainingBarsChanged;


		/// <summary>
		/// Requested plot style enablement; the style box is enabled only when this and
		/// ChartControlsEnabled are both true.
		/// </summary>
		private bool styleEnabled = true;

		//Items.
		private PlotStyleBox psbPlotStyle;
		private ComboBox cmbTrainingBars;
		private ComboBox cmbInterval;
		private SymbolComboBox cmbSymbol;
		private ColorBox colorBox;
		private ThicknessBox thicknessBox;
		private AlertHistoryComboBox cmbAlertHistory;
		private DateTimePicker dateTraining;

		/// <summary>
		/// While true, every On* raiser except OnAlertHistoryItemDeleted skips its event. Setters
		/// save and restore the previous value, so a nested suppression is not cleared early.
		/// </summary>
		private bool suppress;
		private bool hasTick;
		private bool hasIntraday;
		private bool hasIntradayPerms;

		public ControlManager() { }

		#region Dispose
		/// <summary>
		/// Disposes each control that was created and nulls the field, so calling Dispose twice
		/// does nothing more.
		/// </summary>
		public void Dispose()
		{
			if (dateTraining != null)
			{
				dateTraining.Dispose();
			}

			dateTraining = null;

			if (psbPlotStyle != null)
			{
				psbPlotStyle.Dispose();
			}

			psbPlotStyle = null;

			if (cmbInterval != null)
			{
				cmbInterval.Dispose();
			}

			cmbInterval = null;

			if (cmbSymbol != null)
			{
				cmbSymbol.Dispose();
			}

			cmbSymbol = null;

			if (colorBox != null)
			{
				colorBox.Dispose();
			}

			colorBox = null;

			if (thicknessBox != null)
			{
				thicknessBox.Dispose();
			}

			thicknessBox = null;

			if (cmbAlertHistory != null)
			{
				cmbAlertHistory.Dispose();
			}

			cmbAlertHistory = null;
		}
		#endregion

		#region Properties
		public Security Security
		{
			get
			{
				return cmbSymbol.Security;
			}

			set
			{
				cmbSymbol.Security = value;
			}
		}

		public Security BaseComparisonSecurity
		{
			get
			{
				return cmbSymbol.BaseComparisonSecurity;
			}
		}

		/// <summary>
		/// Lets callers silence change events around their own bulk updates.
		/// </summary>
		public bool Suppress
		{
			get
			{
				return suppress;
			}

			set
			{
				suppress = value;
			}
		}

		public Color Color
		{
			get
			{
				return colorBox.Color;
			}

			set
			{
				colorBox.Color = value;
			}
		}

		public int Thickness
		{
			get
			{
				return thicknessBox.Thickness;
			}

			set
			{
				thicknessBox.Thickness = value;
			}
		}

		/// <summary>
		/// Setter suppresses events so a programmatic style change does not come back as
		/// PlotStyleChanged; the finally restores the flag even if the control throws.
		/// </summary>
		public PlotStyle PlotStyle
		{
			get
			{
				return psbPlotStyle.PlotStyle;
			}

			set
			{
				bool oldSuppress = suppress;
				try
				{
					suppress = true;

					psbPlotStyle.PlotStyle = value;
				}
				finally
				{
					suppress = oldSuppress;
				}
			}
		}

		/// <summary>
		/// Getter parses the period from the combo text and falls back to Daily on any exception,
		/// such as an empty selection.
		/// </summary>
		public Period Period
		{
			get
			{
				try
				{
					return PeriodInfo.Parse(cmbInterval.Text);
				}
				catch
				{
					return Period.Daily;
				}
			}

			// Selects the first item whose text starts with the period's display text. If none
			// matches, the current selection is left as it was, and no PeriodChanged is raised
			// either way.
			set
			{
				bool oldSuppress = suppress;
				try
				{
					suppress = true;

					int index = -1;

					string text = PeriodInfo.ToString(value);

					index = cmbInterval.FindString(text);

					if (index != -1)
					{
						cmbInterval.SelectedIndex = index;
					}
				}
				finally
				{
					suppress = oldSuppress;
				}
			}
		}

		public bool SymbolEnabled
		{
			get
			{
				return cmbSymbol.Enabled;
			}

			set
			{
				cmbSymbol.Enabled = value;
			}
		}

		/// <summary>
		/// Getter reports only the interval combo's state, which the setter keeps in step with the
		/// colour and thickness boxes.
		/// </summary>
		public bool ChartControlsEnabled
		{
			get
			{
				return cmbInterval.Enabled;
			}

			set
			{
				psbPlotStyle.Enabled = (value && styleEnabled);
				cmbInterval.Enabled = value;
				colorBox.Enabled = value;
				thicknessBox.Enabled = value;
			}
		}

		public bool PlotStyleEnabled
		{
			get
			{
				return styleEnabled;
			}

			set
			{
				styleEnabled = value;
				// Reads ChartControlsEnabled, that is the interval combo's state, so enabling
				// style while chart controls are off keeps the box disabled.
				psbPlotStyle.Enabled = (value && ChartControlsEnabled);
			}
		}

		/// <summary>
		/// Setter and SetPlotStyleList set suppress so refilling the style list does not raise
		/// PlotStyleChanged.
		/// </summary>
		public PlotStyleBox.StyleList PlotStyleList
		{
			get { return psbPlotStyle.PlotStyleList; }
			set
			{
				bool old = suppress;
				suppress = true;
				psbPlotStyle.PlotStyleList = value;
				suppress = old;
			}
		}

		public void SetPlotStyleList(BelbeNix.Charts.Widgets.Widget w)
		{
			bool old = suppress;
			suppress = true;
			psbPlotStyle.SetPlotStyleList(w);
			suppress = old;
		}

		public bool HasTick
		{
			get { return hasTick; }
			set
			{
			}
		}

		/// <summary>
		/// Effective intraday availability needs both the data flag and the permission flag. The
		/// period list is rebuilt only when that combined value changes. Example: with permissions
		/// false, setting HasIntraday to true leaves the combined value false, so no rebuild
		/// happens.
		/// </summary>
		public bool HasIntraday
		{
			get { return hasIntraday && hasIntradayPerms; }
			set
			{
				bool oldValue = HasIntraday;

				hasIntraday = value;

				if (oldValue != this.HasIntraday)
				{
					UpdatePeriodList();
				}
			}
		}

		/// <summary>
		/// Same rule as HasIntraday: the list is rebuilt only when the combined value flips.
		/// </summary>
		public bool HasIntradayPerms
		{
			get { return hasIntradayPerms; }
			set
			{
				bool oldValue = HasIntraday;

				hasIntradayPerms = value;

				if (oldValue != this.HasIntraday)
				{
					UpdatePeriodList();
				}
			}
		}

		public bool TrainingDateEnabled
		{
			get { return dateTraining.Enabled; }
			set 
			{ 
				dateTraining.Enabled = value;
				cmbTrainingBars.Enabled = value;
			}
		}

		/// <summary>
		/// DateTime.MaxValue is ignored, leaving the picker's current date in place.
		/// </summary>
		public DateTime TrainingDate
		{
			get { return dateTraining.Value; }
			set
			{
				if (value != DateTime.MaxValue)
				{
					dateTraining.Value = value;
				}
			}
		}

		public DateTime MaxTrainingDate
		{
			get { return dateTraining.MaxDate; }
			set { dateTraining.MaxDate = value; }
		}

		public DateTime MinTrainingDate
		{
			get { return dateTraining.MinDate; }
			set { dateTraining.MinDate = value; }
		}

		/// <summary>
		/// Reads the leading number of the selected caption, for example "5 bars" splits to "5" and
		/// gives 5; with no selection it returns 1.
		/// </summary>
		public int TrainingBars
		{
			get 
			{
				if (cmbTrainingBars.SelectedIndex == -1)
				{
					return 1;
				}
				else
				{
					return int.Parse(cmbTrainingBars.SelectedItem.ToString().Split(' ')[0]);
				}
			}
		}

		public bool ColorBoxContainsFocus
		{
			get
			{
				return colorBox.ContainsFocus;
			}
		}

		public bool ThicknessContainsFocus
		{
			get
			{
				return thicknessBox.ContainsFocus;
			}
		}

		public BelbeNix.BullAlert.AlertHistoryItem AlertHistoryItem
		{
			get
			{
				return this.cmbAlertHistory.SelectedItem as AlertHistoryItem;
			}
		}

		/// <summary>
		/// Prefers the selected entry, otherwise the first entry, and returns null when the list is
		/// empty.
		/// </summary>
		public BelbeNix.BullAlert.AlertHistoryItem TopAlertHistoryItem
		{
			get
			{
				if (this.cmbAlertHistory.Items.Count > 0)
				{
					if (this.cmbAlertHistory.SelectedItem != null)
					{
						return this.cmbAlertHistory.SelectedItem as AlertHistoryItem;
					}
					return this.cmbAlertHistory.Items[0] as AlertHistoryItem;
				}
				else
				{
					return null;
				}
			}
		}

		public AlertHistory AlertHistory
		{
			get
			{
				return this.cmbAlertHistory.TriggeredAlertHistory;
			}
			set
			{
				this.cmbAlertHistory.TriggeredAlertHistory = value;
			}
		}

		public void AddAlertHistoryItem(BelbeNix.BullAlert.AlertHistoryItem item)
		{
			this.cmbAlertHistory.AppendItem(item);
		}

		public void FadeAlert()
		{
			cmbAlertHistory.FadeBackground();
		}

		public void DisplayLatestAlert()
		{
			cmbAlertHistory.DisplayLatestOne();
		}

		public void SetAlertHistoryItemNumber(int maxNumber)
		{
			cmbAlertHistory.SetMaximumItemNumber(maxNumber);
		}

		#endregion

		#region Event handling
		/// <summary>
		/// Each raiser below drops the event when suppress is set or no handler is attached.
		/// </summary>
		protected void OnTrainingDateChanged(EventArgs e)
		{
			if ((!suppress)&&(TrainingDateChanged != null))
			{
				TrainingDateChanged(this, e);
			}
		}

		protected void OnTrainingBarsChanged(EventArgs e)
		{
			if ((!suppress)&&(TrainingBarsChanged != null))
			{
				TrainingBarsChanged(this, e);
			}
		}

		protected void OnSymbolChanged(EventArgs e)
		{
			if ((!suppress)&&(SymbolChanged != null))
			{
				SymbolChanged(this, e);
			}
		}

		protected void OnSymbolKeyDown(KeyEventArgs e)
		{
			if ((!suppress)&&(SymbolKeyDown != null))
			{
				SymbolKeyDown(this, e);
			}
		}

		protected void OnPeriodChanged(EventArgs e)
		{
			if ((!suppress)&&(PeriodChanged != null))
			{
				PeriodChanged(this, e);
			}
		}

		protected void OnPlotStyleChanged(EventArgs e)
		{
			if ((!suppress)&&(PlotStyleChanged != null))
			{
				PlotStyleChanged(this, e);
			}
		}

		protected void OnColorChanged(EventArgs e)
		{
			if ((!suppress)&&(ColorChanged != null))
			{
				ColorChanged(this, e);
			}
		}

		protected void OnThicknessChanged(EventArgs e)
		{
			if ((!suppress)&&(ThicknessChanged != null))
			{
				ThicknessChanged(this, e);
			}
		}
		#endregion

		#region User Control event handling
		private void dateTraining_ValueChanged(object sender, EventArgs e)
		{
			OnTrainingDateChanged(EventArgs.Empty);
		}

		private void cmbTrainingBars_ValueChanged(object sender, EventArgs e)
		{
			OnTrainingBarsChanged(EventArgs.Empty);
		}

		private void cmbSymbol_SymbolChanged(object sender, EventArgs e)
		{
			OnSymbolChanged(EventArgs.Empty);
		}

		private void cmbSymbol_KeyDown(object sender, KeyEventArgs e)
		{
			OnSymbolKeyDown(e);
		}

		private void colorBox_ColorChanged(object sender, EventArgs e)
		{
			OnColorChanged(EventArgs.Empty);
		}

		private void thickness_ThicknessChanged(object sender, EventArgs e)
		{
			OnThicknessChanged(EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Moves the period selection one step up or down, clamped to the list ends. Example: at
		/// index 0 with up false, -1 is clamped to 0, which equals the current index, so nothing is
		/// set and no event fires.
		/// </summary>
		public void changePeriod(bool up)
		{
			int change = up ? 1 : -1;
			int currentIndex = cmbInterval.SelectedIndex;
			currentIndex += change;
			if (currentIndex < 0)
			{
				currentIndex = 0; // stay at first index
			}
			else if (currentIndex > (cmbInterval.Items.Count - 1))
			{
				currentIndex = (cmbInterval.Items.Count - 1); // stay at last index
			}

			// Assigning only on change avoids a redundant SelectedIndexChanged.
			if (currentIndex != cmbInterval.SelectedIndex)
			{
				cmbInterval.SelectedIndex = currentIndex;
			}
		}

		#region Combo box event handling
		private void cmbInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnPeriodChanged(EventArgs.Empty);
		}
		#endregion

		#region PlotStyleBox event handling
		private void psbPlotStyle_PlotStyleChanged(object sender, EventArgs e)
		{
			OnPlotStyleChanged(EventArgs.Empty);
		}
		#endregion

		#region AlertHistoryComboBox event handling

		protected void OnAlertHistoryItemChanged(EventArgs e)
		{
			if ((!suppress) && (AlertHistoryChanged != null))
			{
				AlertHistoryChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the click only when it lands at least 22 pixels left of the combo's right edge.
		/// Example: with width 200, a click at X 190 gives 10 and is ignored, while X 150 gives 50
		/// and is raised.
		/// </summary>
		protected void OnAlertHistoryMouseClicked(MouseEventArgs e)
		{
			int x = this.cmbAlertHistory.Width - e.X;
			if ((!suppress) && (x >= 22) && (AlertHistoryClicked != null))
			{
				AlertHistoryClicked(this, e);
			}
		}

		/// <summary>
		/// Unlike the other raisers, this one ignores suppress, so deletions are always reported.
		/// </summary>
		protected void OnAlertHistoryItemDeleted(AlertHistoryItemDeletedEventArgs e)
		{
			if (AlertHistoryItemDeleted != null)
			{
				AlertHistoryItemDeleted(this, e);
			}
		}
		private void cmbAlertHistoryItem_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnAlertHistoryItemChanged(EventArgs.Empty);
		}

		private void cmbAlertHistory_MouseClick(object sender, MouseEventArgs e)
		{
			OnAlertHistoryMouseClicked(e);
		}

		private void cmbAlertHistory_AlertHistoryItemDeleted(object sender, AlertHistoryItemDeletedEventArgs e)
		{
			this.OnAlertHistoryItemDeleted(e);
		}
		#endregion
		#region Private Helpers
		/// <summary>
		/// Rebuilds the interval list in a fixed order: optional tick, then intraday periods only
		/// when HasIntraday, then daily through yearly. It then reselects the period read before
		/// the clear. Reading Period first matters, because after Clear the text is gone and the
		/// getter would fall back to Daily.
		/// </summary>
		private void UpdatePeriodList()
		{
			Period oldPeriod = Period;

			cmbInterval.Items.Clear();

			if (hasTick)
			{
				cmbInterval.Items.Add("Tick");
			}

			if (HasIntraday)
			{
				cmbInterval.Items.AddRange(
				   new object[] {
					PeriodInfo.ToString(Period.OneMinute),
					PeriodInfo.ToString(Period.TwoMinute),
					PeriodInfo.ToString(Period.FiveMinute),
					PeriodInfo.ToString(Period.TenMinute),
					PeriodInfo.ToString(Period.FifteenMinute),
					PeriodInfo.ToString(Period.ThirtyMinute),
					PeriodInfo.ToString(Period.Hourly),
					PeriodInfo.ToString(Period.TwoHourly)});
			}

			cmbInterval.Items.AddRange(
				   new object[] {
					PeriodInfo.ToString(Period.Daily),
					PeriodInfo.ToString(Period.Weekly),
					PeriodInfo.ToString(Period.Monthly),
					PeriodInfo.ToString(Period.Quarterly),
					PeriodInfo.ToString(Period.Yearly)});

			// Goes through the Period setter, so the reselection is suppressed. If the old period
			// is no longer listed, for example an intraday period after intraday is turned off,
			// nothing is selected.
			Period = oldPeriod;
		}
		#endregion

		/// <summary>
		/// Handles menu commands by the part of the item name before the first underscore; for
		/// example "GlobalCopy_2" becomes "GlobalCopy". Copy and paste go to the symbol box only
		/// when the passed control is a SymbolComboBox.
		/// </summary>
		public void ItemClick(ButtonItem item, object control)
		{
			string tag = item.Name;
			if (tag.IndexOf("_") > -1)
			{
				tag = tag.Split(new char[] { '_' })[0];
			}
			switch (tag)
			{
				case "GlobalCopy":
					if (control is SymbolComboBox)
					{
						this.cmbSymbol.shortKey("copy");
					}
					break;

				case "GlobalPaste":
				case "FormPaste":
					if (control is SymbolComboBox)
					{
						this.cmbSymbol.shortKey("paste");
					}
					break;
			}
		}
		/// <summary>
		/// Creates the control for a container item chosen by its name and hooks its events. Style,
		/// colour and thickness read cmbInterval's height, so the "ChartPeriod" item must be set up
		/// before them. Names that are not listed leave the item unchanged.
		/// </summary>
		public void SetDotNetBarControl(ControlContainerItem item)
		{
			// The extra height added below is 3 * dpiScale pixels at scale 1.0 or below, and 0
			// when scaled up.
			int border = 1;
			if(Common.Utils.dpiScale > 1.0f)
			{
				border = 0;
			}

			switch (item.Name)
			{
				case "ChartTrainingBars":
					cmbTrainingBars = new ComboBox();
					// Widths are measured from sample text so the controls scale with the font.
					Size size = Common.Utils.getFontSizeOfTxt("QQQQQQQQ");
					cmbTrainingBars.Size = new Size(size.Width, 21);
					cmbTrainingBars.DropDownStyle = ComboBoxStyle.DropDownList;
					cmbTrainingBars.Items.AddRange(new object[] { "1 bar", "2 bar", "3 bar", "5 bars", "10 bars", "20 bars", "50 bars" });
					// Starts at "1 bar", matching the TrainingBars fallback of 1.
					cmbTrainingBars.SelectedIndex = 0;
					cmbTrainingBars.SelectedIndexChanged += this.cmbTrainingBars_ValueChanged;

					item.Control = cmbTrainingBars;
					break;
				case "ChartTrainingDate":
					dateTraining = new DateTimePicker();
					size = Common.Utils.getFontSizeOfTxt("QQQQQQQQQQ");
					dateTraining.Size = new Size(size.Width, 21);
					dateTraining.Format = DateTimePickerFormat.Short;
					dateTraining.ValueChanged += this.dateTraining_ValueChanged;

					item.Control = dateTraining;
					break;
				case "MdiSymbol":
					cmbSymbol = new SymbolComboBox();
					// Keeps 117 pixels unless the display is scaled and the sample symbol text
					// measures wider.
					int width = 117;
					if(Common.Utils.dpiScale > 1.0f)
					{
						size = Common.Utils.getFontSizeOfTxt("INDEX.BITCOINBIT");
						if(size.Width > width)
						{
							width = size.Width;
						}
					}
					cmbSymbol.Size = new Size(width, 21);
					cmbSymbol.SymbolChanged += this.cmbSymbol_SymbolChanged;
					cmbSymbol.KeyDown += this.cmbSymbol_KeyDown;

					item.Control = cmbSymbol;
					break;
				case "ChartPeriod":
					size = Common.Utils.getFontSizeOfTxt("30 MinutesQQQ");
					cmbInterval = new ComboBox();
					cmbInterval.DropDownStyle = ComboBoxStyle.DropDownList;
					cmbInterval.Size = new Size(size.Width, 24);
					// The list is still empty here, so FindString gives -1 and nothing is
					// selected. UpdatePeriodList then fills the list and selects the period read
					// from the empty box, which is Daily if parsing fails.
					cmbInterval.SelectedIndex = cmbInterval.FindString("Daily");
					cmbInterval.SelectedIndexChanged += new EventHandler(cmbInterval_SelectedIndexChanged);
					cmbInterval.MaxDropDownItems = 15;
					// Owner drawing lets cmbInterval_DrawItem grey out disabled text and draw the
					// separator.
					cmbInterval.DrawMode = DrawMode.OwnerDrawFixed;
					cmbInterval.DrawItem += new DrawItemEventHandler(cmbInterval_DrawItem);
					UpdatePeriodList();

					// The combo sits inside a transparent UserControl that is 3 * dpiScale pixels
					// taller than the combo.
					UserControl userControlIntrv = new UserControl();
					userControlIntrv.Controls.Add(cmbInterval);
					userControlIntrv.BackColor = System.Drawing.Color.Transparent;
					userControlIntrv.Size = new Size(size.Width, cmbInterval.Size.Height + (int)(3 * Common.Utils.dpiScale));

					item.Control = userControlIntrv;
					break;
				case "ChartStyle":
					size = Common.Utils.getFontSizeOfTxt("Three Line BreakQQQ");
					psbPlotStyle = new PlotStyleBox();
					psbPlotStyle.Size = new Size(size.Width, cmbInterval.Size.Height + (int)(border * 3 * Common.Utils.dpiScale));
					psbPlotStyle.Location = new System.Drawing.Point(psbPlotStyle.Location.X, psbPlotStyle.Location.Y + 2);
					psbPlotStyle.PlotStyleChanged += new EventHandler(psbPlotStyle_PlotStyleChanged);

					item.Control = psbPlotStyle;
					break;
				case "ChartColor":
					size = Common.Utils.getFontSizeOfTxt("QQQQQQ");
					colorBox = new ColorBox();
					colorBox.Size = new Size(size.Width, cmbInterval.Size.Height + (int)(border * 3 * Common.Utils.dpiScale));
					colorBox.Color = Color.Black;
					colorBox.ColorChanged += new EventHandler(colorBox_ColorChanged);

					item.Control = colorBox;
					break;
				case "ChartThickness":
					size = Common.Utils.getFontSizeOfTxt("QQQQQQ");
					thicknessBox = new ThicknessBox();
					thicknessBox.Size = new Size(size.Width, cmbInterval.Size.Height + (int)(border * 3 * Common.Utils.dpiScale));
					thicknessBox.Thickness = 1;
					thicknessBox.ThicknessChanged += new EventHandler(thickness_ThicknessChanged);

					item.Control = thicknessBox;
					break;
				case "AlertHistory":
					cmbAlertHistory = new AlertHistoryComboBox();
					size = Common.Utils.getFontSizeOfTxt("QQQQQQQQQQQQQQQQQQQQQQQQQQQQQ");
					this.cmbAlertHistory.Size = new System.Drawing.Size(size.Width, 22);
					this.cmbAlertHistory.SelectedIndexChanged += new EventHandler(cmbAlertHistoryItem_SelectedIndexChanged);
					this.cmbAlertHistory.MouseClick += new MouseEventHandler(cmbAlertHistory_MouseClick);
					this.cmbAlertHistory.AlertHistoryItemDeleted += cmbAlertHistory_AlertHistoryItemDeleted;
					// Starts disabled; other code must enable it.
					this.cmbAlertHistory.Enabled = false;
					this.cmbAlertHistory.DropDownStyle = ComboBoxStyle.DropDownList;

					item.Control = cmbAlertHistory;
					break;
				case "PlaceHolder":
					Label placeHolder = new Label();
					placeHolder.Size = new Size(100, 22);
					item.Control = placeHolder;
					break;
			}
		}

		/// <summary>
		/// Paints each interval entry. A disabled box gets a Control-coloured background and
		/// ControlDark text, and a line is drawn under the two-hour entry, which ends the intraday
		/// block built by UpdatePeriodList.
		/// </summary>
		private void cmbInterval_DrawItem(object sender, DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			if (cmbInterval.Enabled)
				e.DrawBackground();
			else
			{
				using (Brush bg = new SolidBrush(SystemColors.Control))
					g.FillRectangle(bg, e.Bounds);
			}
			if (e.Index != -1) //dont draw if index is not valid - mouse pointer outside the items area.
			{
				Color clr = (cmbInterval.Enabled ? e.ForeColor : Color.FromKnownColor(KnownColor.ControlDark));
				string t = cmbInterval.Items[e.Index].ToString();
				using (Brush brush = new SolidBrush(clr))
					g.DrawString(t, e.Font, brush, e.Bounds);

				//Draw a line after the last intraday item
				if(t == PeriodInfo.ToString(Period.TwoHourly))
				{
					int y = e.Bounds.Bottom-1;
					Pen newPen = new Pen(new SolidBrush(Color.Black));
					newPen.Width = 1;
					g.DrawLine(newPen, e.Bounds.Left, y, e.Bounds.Right, y);
				}
			}
			e.DrawFocusRectangle();
		}

		public void DeleteSymbolFromList(string symbol)
		{
			cmbSymbol.DeleteSymbolFromList(symbol);
		}
	}


	/// <summary>
	/// Detects saved chart files in an old serialized format and runs an external converter on
	/// them.
	/// </summary>
	class FileConverter
	{
		private const string fileConvertedString = "Converted_To_DotNET2.0_Compatible";

		/// <summary>
		/// True only when the file exists, lacks the converted marker, references a 1.0 Charts
		/// assembly and mentions either WidgetCollection or IntervalDataSet. The whole file is read
		/// into memory as text.
		/// </summary>
		public static bool NeedToConvert(string filepath)
		{
			if (!File.Exists(filepath))
			{
				return false;
			}

			StreamReader sr = new StreamReader(filepath);
			string filecontent = sr.ReadToEnd();
			sr.Close();

			// A file already carrying the marker is never converted again.
			if (filecontent.IndexOf(fileConvertedString) >= 0)
			{
				return false;
			}

			if (filecontent.IndexOf("Charts, Version=1.0.") < 0)
			{
				return false;
			}

			if (filecontent.IndexOf("WidgetCollection") >= 0 || filecontent.IndexOf("IntervalDataSet") >= 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Does nothing if the converter executable is missing from the subfolder next to this
		/// assembly.
		/// </summary>
		public static void ConvertBullChartFile(string filepath)
		{
			if (File.Exists(filepath) && NeedToConvert(filepath))
			{
				// convert the file using BullCharts.exe
				string convertorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OldBullCharts\\BullCharts.exe");
				if (File.Exists(convertorPath))
				{
					ProcessStartInfo processInfo = new ProcessStartInfo(convertorPath);
					// Quotes the path so file paths containing spaces arrive as one argument.
					processInfo.Arguments = "\"" + filepath + "\"";
					processInfo.WindowStyle = ProcessWindowStyle.Hidden;

					Process process = new Process();
					process.StartInfo = processInfo;
					process.Start();
					// Waits at most 30 seconds; Close then releases the process handle whether or
					// not the converter has finished.
					process.WaitForExit(30000);
					process.Close();
				}
			}
		}
	}

	public sealed class FileHelpers
	{

		private FileHelpers() { }

		/// <summary>
		/// Joins the last folder remembered for key with just the file name of defFileName.
		/// Example: with key "ChartTemplate" and defFileName "dir\a.tpl", the result is the saved
		/// folder plus "a.tpl". That folder falls back to the templates folder only for
		/// "ChartTemplate" and to an empty string for other keys.
		/// </summary>
		public static string DefaultPath(string key, string defFileName)
		{
			string value = "";
			try
			{
				if (key == "ChartTemplate")
					value = Preferences.DefaultTemplatesFolder;
			}
			catch
			{ }
			string fileName = Path.GetFileName(defFileName);
			return Path.Combine(Registry.GetSetting("LastPath" + key, value), fileName);
		}

		public static string DefaultPath(string key)
		{
			return Registry.GetSetting("LastPath" + key, "");
		}

		/// <summary>
		/// Stores the folder of the dialog's chosen file under "LastPath" plus key, the same name
		/// both DefaultPath overloads read.
		/// </summary>
		public static void RememberPath(FileDialog dlg, string key)
		{
			string newPath = Path.GetDirectoryName(dlg.FileName);
			Registry.SaveSetting("LastPath" + key, newPath);
		}
	}
}
