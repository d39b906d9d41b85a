using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullAlert;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Alerts > Alert History: every alert that has triggered, newest kept by the controller.
	/// </summary>
	public class FormAlertHistory : Form
	{
		public FormAlertHistory()
		{
			Text = "Alert History";
			Icon = Preferences.AppIcon;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			Size = new Size(640, 400);

			TriggeredHistoryGrid grid = new TriggeredHistoryGrid(AppRoot.Root.AlController.TriggeredHistory);
			grid.Name = "HistoryGrid";
			grid.Dock = DockStyle.Fill;
			grid.Populate();
			Controls.Add(grid);
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}
	}
}
