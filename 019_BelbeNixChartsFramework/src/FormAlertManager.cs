/*
 * Shows the user's alerts in a grid as a child window of the main window. It answers the
 * IFormChild calls with fixed values where a grid has nothing to give: no symbol, nothing to save
 * or print, and an empty serialisation. The grid's selection sets which of the main window's alert
 * tab items are enabled, and ItemClick acts on the selected alert through the controller.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The alert summary window (Alerts > Alert Manager): every alert of the user in one grid.
	/// </summary>
	public class FormAlertManager : Form, IFormChild
	{
		private AppRoot _appRoot;
		private AlertDataGrid _alertGrid;
		private Guid _guid = Guid.NewGuid();
		private string _tabName;
		private WindowStateInfo _oldWindowStateInfo = WindowStateInfo.Empty;
		private bool _allChartSync = true;
		private EventHandler _titleBarClicked;

		public FormAlertManager()
		{
			_appRoot = AppRoot.Root;
			Text = "Alert Manager";
			Icon = Preferences.AppIcon;
			_alertGrid = new AlertDataGrid();
			_alertGrid.Name = "AlertGrid";
			_alertGrid.Dock = DockStyle.Fill;
			// Each change of selection enables or disables the tab's Properties and Delete items.
			_alertGrid.SelectionChanged += delegate { UpdateButtonStates(); };
			Controls.Add(_alertGrid);
			BelbeNix.Controls.Themes.ApplyThemes(this);
			RefreshAlertDataGrid();
		}

		/// <summary>
		/// Binds the grid again to the controller's alert list.
		/// </summary>
		public void RefreshAlertDataGrid()
		{
			_alertGrid.AlertList = _appRoot.AlController.AlertList;
		}

		/// <summary>
		/// Hands the grid's current column layout to the controller, which saves it as "AlertGrid".
		/// </summary>
		public void ForceToSaveGridInfo()
		{
			_appRoot.AlController.AlertDataGridInfo = _alertGrid.GetColumnInfoCollection();
		}

		private Alert SelectedAlert
		{
			// This is null when no row is current or the row is not bound to an Alert, and
			// ItemClick and UpdateButtonStates take that as no selection.
			get { return _alertGrid.CurrentRow == null ? null : _alertGrid.CurrentRow.DataBoundItem as Alert; }
		}

		#region IFormChild

		public Guid Guid { get { return _guid; } set { _guid = value; } }
		public bool HasSymbol { get { return false; } }
		public Security Security { get { return null; } set { } }

		public string TabName
		{
			// An unset name falls back to the default title.
			get { return _tabName ?? "Alert Manager"; }
			set { _tabName = value; }
		}

		public string FormatTabName(string tabName)
		{
			return tabName;
		}

		public string TabNameFormatters { get { return ""; } }
		/// <summary>
		/// This counts grid rows, so three bound alerts give "3 alerts".
		/// </summary>
		public string StatusText { get { return _alertGrid.Rows.Count + " alerts"; } }
		public bool IsDirty { get { return false; } }
		public bool CanSave { get { return false; } }
		public PrintDocument PrintDocument { get { return null; } }
		public bool ShowProgressBar { get { return false; } }
		public bool AllChartSync { get { return _allChartSync; } set { _allChartSync = value; } }
		public WindowStateInfo OldWindowStateInfo { get { return _oldWindowStateInfo; } set { _oldWindowStateInfo = value; } }
		public EventHandler TitleBarClicked { get { return _titleBarClicked; } set { _titleBarClicked = value; } }

		public DialogResult PromptSaveForClose(bool ask)
		{
			// It never asks, because the window holds nothing unsaved, so closing always goes
			// ahead.
			return DialogResult.OK;
		}

		public void SuppressPromptSave()
		{
		}

		public void DatabaseUpdated()
		{
			// A data change binds the grid again, so it shows the controller's current list.
			RefreshAlertDataGrid();
		}

		public object Serialize()
		{
			return "";
		}

		public void ServerUp()
		{
		}

		public void ServerDown()
		{
		}

		public void ItemClick(string itemName, object item)
		{
			Alert alert = SelectedAlert;
			if (alert == null)
				return;
			// Names are matched by prefix, so any item whose name starts with these texts is
			// handled; with no selection nothing happens.
			if (itemName.StartsWith("MdiAlertTabProperties"))
				alert.PropertiesForm.ShowDialog(this);
			else if (itemName.StartsWith("MdiAlertTabDelete"))
				_appRoot.AlController.DeleteAlert(alert);
		}

		public bool CanSeeItem(string itemName, object item)
		{
			// Only the alert tab's own items are shown while this window is the active one.
			return itemName.StartsWith("MdiAlertTab");
		}

		public void UpdateButtonStates()
		{
			bool selected = SelectedAlert != null;
			_appRoot.FormMDI.SetItemEnabled("MdiAlertTabProperties", selected);
			_appRoot.FormMDI.SetItemEnabled("MdiAlertTabDelete", selected);
		}

		#endregion
	}
}
