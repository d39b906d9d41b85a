using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The start-up window: the program's name and what is being loaded, shown until the main
	/// window is ready.
	/// </summary>
	public class FormSplash : Form
	{
		private static FormSplash _splash;
		private Label lblLoading;

		private FormSplash()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			TopMost = true;
			Size = new Size(420, 160);
			BackColor = Color.White;

			Label lblTitle = new Label();
			lblTitle.Text = "BullCharts";
			lblTitle.Font = new Font(Font.FontFamily, 20, FontStyle.Bold);
			lblTitle.SetBounds(20, 30, 380, 40);
			Controls.Add(lblTitle);

			lblLoading = new Label();
			lblLoading.SetBounds(20, 110, 380, 20);
			Controls.Add(lblLoading);
		}

		public static void ShowSplash()
		{
			if (_splash != null)
				return;
			_splash = new FormSplash();
			_splash.Show();
			_splash.Refresh();
		}

		/// <summary>
		/// Shows what is being loaded now.
		/// </summary>
		public static void splashLoadingText(string text)
		{
			if (_splash == null)
				return;
			_splash.lblLoading.Text = text + "...";
			_splash.lblLoading.Refresh();
		}

		public static void HideSplash()
		{
			if (_splash == null)
				return;
			_splash.Close();
			_splash.Dispose();
			_splash = null;
		}
	}
}
