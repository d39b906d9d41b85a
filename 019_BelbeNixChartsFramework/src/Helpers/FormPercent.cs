using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework.Helpers
{
	/// <summary>
	/// Turns on comparative percent performance for the selected chart: the start date, whether
	/// the sector index is drawn with it, and further symbols to compare.
	/// </summary>
	public class FormPercent : Form
	{
		private AppRoot _appRoot;
		private DateTimePicker dtpStart;
		private CheckBox chkShowSector;
		private TextBox txtSymbols;

		public FormPercent(AppRoot appRoot)
		{
			_appRoot = appRoot;
			DialogHelper.SetUp(this, "Comparative Percent Performance", 330, 150);

			Label lblStart = new Label();
			lblStart.Text = "From:";
			lblStart.SetBounds(12, 15, 100, 20);
			dtpStart = new DateTimePicker();
			dtpStart.Format = DateTimePickerFormat.Short;
			dtpStart.ShowCheckBox = true;
			dtpStart.Checked = false;
			dtpStart.SetBounds(115, 12, 200, 20);
			chkShowSector = new CheckBox();
			chkShowSector.Text = "Show the sector index";
			chkShowSector.SetBounds(12, 42, 300, 20);
			Label lblSymbols = new Label();
			lblSymbols.Text = "Compare with:";
			lblSymbols.SetBounds(12, 73, 100, 20);
			txtSymbols = new TextBox();
			txtSymbols.SetBounds(115, 70, 200, 20);

			Controls.AddRange(new Control[] { lblStart, dtpStart, chkShowSector, lblSymbols, txtSymbols });
			DialogHelper.AddOkCancel(this, new EventHandler(btnOK_Click), true);
		}

		public AppRoot AppRoot
		{
			get { return _appRoot; }
			set { _appRoot = value; }
		}

		/// <summary>
		/// Applies percent mode with the values shown; an unticked date starts from the first bar.
		/// </summary>
		public void btnOK_Click(object sender, EventArgs e)
		{
			DateTime start = dtpStart.Checked ? dtpStart.Value.Date : DateTime.MinValue;
			_appRoot.FormMDI.PercentApplyChange(true, start, chkShowSector.Checked, txtSymbols.Text.Trim());
			DialogResult = DialogResult.OK;
		}
	}
}
