using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Picks the open chart a scan results window shows its selected security in.
	/// </summary>
	public class FormSelectLinkedChart : Form
	{
		private ListBox lstCharts;

		public FormSelectLinkedChart(AppRoot appRoot, FormChart linkedChart)
		{
			DialogHelper.SetUp(this, "Select Linked Chart", 300, 260);

			lstCharts = new ListBox();
			lstCharts.SetBounds(12, 12, 276, 200);
			lstCharts.DisplayMember = "TabName";
			foreach (Form f in appRoot.FormMDI.MdiChildrenEx)
			{
				if (f is FormChart)
					lstCharts.Items.Add(f);
			}
			lstCharts.SelectedItem = linkedChart;
			lstCharts.DoubleClick += delegate { if (lstCharts.SelectedItem != null) DialogResult = DialogResult.OK; };

			Controls.Add(lstCharts);
			DialogHelper.AddOkCancel(this, null, true);
		}

		/// <summary>
		/// The chart chosen; null when none is.
		/// </summary>
		public FormChart SelectedChart
		{
			get { return lstCharts.SelectedItem as FormChart; }
		}
	}
}
