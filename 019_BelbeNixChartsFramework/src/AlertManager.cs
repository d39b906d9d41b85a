/*
 * Shows the alert list in a grid that fills the control, and enables two main-window menu items
 * only while the current grid row holds an alert. Populate and SyncAlertWatchList bind the grid to
 * the alert controller's list, while property changes only repaint the grid. Menu and context-menu
 * clicks go to ItemClick, which acts on the current alert and then rechecks the buttons.
 */
using System;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using BelbeNix.BullAlert;
using BelbeNix.Charts;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The "Alerts" dock panel: the grid of the user's alerts, kept in step with the alert list.
	/// </summary>
	public class AlertManager : UserControl, IDockingControl
	{
		private AppRoot _appRoot;
		private AlertDataGrid _alertGrid;

		public AlertManager(AppRoot appRoot)
		{
			_appRoot = appRoot;
			_alertGrid = new AlertDataGrid();
			_alertGrid.Name = "AlertManagerGrid";
			_alertGrid.Dock = DockStyle.Fill;
			_alertGrid.ViewAllColumns = false;
			_alertGrid.SelectionChanged += new EventHandler(alertGrid_SelectionChanged);
			_alertGrid.CellDoubleClick += new DataGridViewCellEventHandler(alertGrid_CellDoubleClick);
			Controls.Add(_alertGrid);
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// The column layout of the grid, saved with the other alert grids.
		/// </summary>
		public DataGridViewInfo GridInfo
		{
			get { return _alertGrid.GetColumnInfoCollection(); }
		}

		public SerialiseInfo SerialiseInfo
		{
			// Nothing is saved or restored for this panel: the getter gives null and the setter
			// drops the value.
			get { return null; }
			set { }
		}

		public void Populate()
		{
			SyncAlertWatchList();
		}

		/// <summary>
		/// Binds the grid to the current alert list.
		/// </summary>
		public void SyncAlertWatchList()
		{
			_alertGrid.AlertList = _appRoot.AlController.AlertList;
			UpdateButtonStatus();
		}

		public void AlertPropChanged(Alert alert)
		{
			_alertGrid.Invalidate();
		}

		public void ChartObjectPropChanged(object sender, ChartObjectChangedEventArgs e)
		{
			_alertGrid.Invalidate();
		}

		public void UpdateEditMenu()
		{
			UpdateButtonStatus();
		}

		public void UpdateButtonStatus()
		{
			bool selected = SelectedAlert != null;
			_appRoot.FormMDI.SetItemEnabled("MdiAlertTabProperties", selected);
			_appRoot.FormMDI.SetItemEnabled("MdiAlertTabDelete", selected);
		}

		public void ItemClick(ButtonItem item)
		{
			if (item == null)
				return;
			string name = item.Name;
			// A name such as MdiAlertTabDeleteContext becomes Delete: the text from Context on is
			// cut, then the MdiAlertTab prefix, so context and main menu items share one case.
			if (name.IndexOf("Context") > -1)
				name = name.Substring(0, name.IndexOf("Context"));
			if (name.StartsWith("MdiAlertTab"))
				name = name.Substring("MdiAlertTab".Length);

			Alert alert = SelectedAlert;
			switch (name)
			{
				case "Properties":
					if (alert != null)
						alert.PropertiesForm.ShowDialog(this);
					break;
				case "Delete":
					if (alert != null)
						_appRoot.AlController.DeleteAlert(alert);
					break;
			}
			// Run after either action, so the items follow whichever row is current afterwards.
			UpdateButtonStatus();
		}

		private Alert SelectedAlert
		{
			get
			{
				if (_alertGrid.CurrentRow == null)
					return null;
				// The as cast gives null for a row not bound to an Alert, so callers need one null
				// check.
				return _alertGrid.CurrentRow.DataBoundItem as Alert;
			}
		}

		private void alertGrid_SelectionChanged(object sender, EventArgs e)
		{
			UpdateButtonStatus();
		}

		private void alertGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			Alert alert = SelectedAlert;
			// RowIndex is -1 for a header double-click, which must not open the dialog.
			if (alert != null && e.RowIndex >= 0)
				alert.PropertiesForm.ShowDialog(this);
		}
	}
}
