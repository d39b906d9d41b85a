using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Help > Check for Update: tells which version runs and whether a newer one is known, with
	/// the choice to check again at each start.
	/// </summary>
	public class FormVersionChecker : Form
	{
		private CheckBox chkCheckAtStart;

		public FormVersionChecker()
		{
			DialogHelper.SetUp(this, "Check for Update", 340, 120);

			Label lblVersion = new Label();
			lblVersion.Text = "You are running version " + Application.ProductVersion + ".\r\n" +
				(IsNewVersion ? "A newer version is available." : "No newer version is known.");
			lblVersion.SetBounds(12, 12, 316, 40);
			chkCheckAtStart = new CheckBox();
			chkCheckAtStart.Text = "Check for a new version at start-up";
			chkCheckAtStart.Checked = Registry.GetSetting("CheckBullChartsVersion", true);
			chkCheckAtStart.SetBounds(12, 56, 316, 20);
			Controls.AddRange(new Control[] { lblVersion, chkCheckAtStart });
			DialogHelper.AddOkCancel(this, null, false);
		}

		/// <summary>
		/// Whether a version newer than the running one is known; no update server is set for
		/// this program, so none is.
		/// </summary>
		public bool IsNewVersion
		{
			get { return false; }
		}

		/// <summary>
		/// The user's choice to go on checking at start-up (saved by the caller).
		/// </summary>
		public bool NotDisplayDialog
		{
			get { return chkCheckAtStart.Checked; }
		}
	}
}
