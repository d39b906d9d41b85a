/*
 * Builds a text report each time the window loads. It gives overall network availability, one line
 * per adapter with its status and type, and then the result of a TCP connection attempt to the
 * data agent's host and port.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

using BelbeNix.BullSignal;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Help > Diagnostics > Network: the network adapters of the machine and whether the data
	/// server the agent is set to can be reached.
	/// </summary>
	public class FormDiagNetwork : Form
	{
		private TextBox txtReport;

		public FormDiagNetwork()
		{
			Text = "Network Diagnostics";
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			Size = new Size(520, 380);

			txtReport = new TextBox();
			txtReport.Multiline = true;
			txtReport.ReadOnly = true;
			txtReport.ScrollBars = ScrollBars.Both;
			txtReport.Dock = DockStyle.Fill;
			txtReport.Font = new Font(FontFamily.GenericMonospace, 9);
			Controls.Add(txtReport);
			// The report is built on load, so adapter state and reachability are as they were when
			// the window opened.
			Load += delegate { txtReport.Text = BuildReport(); };
		}

		private static string BuildReport()
		{
			StringBuilder report = new StringBuilder();
			report.AppendLine("Network available: " + NetworkInterface.GetIsNetworkAvailable());
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
				report.AppendLine(adapter.Name + ": " + adapter.OperationalStatus + " (" + adapter.NetworkInterfaceType + ")");

			report.AppendLine();
			// Any failure ends up in the catch, including one while reading the host or port; in
			// that case the "Data server" text was never added and only the not-reachable line
			// shows.
			try
			{
				string host = RemotingAgent.DataAgent.Host;
				int port = RemotingAgent.DataAgent.Port;
				report.Append("Data server " + host + ":" + port + ": ");
				using (TcpClient client = new TcpClient())
				{
					client.Connect(host, port);
					// Reachable means only that the connection was accepted; the using block
					// closes the client right after.
					report.AppendLine("reachable");
				}
			}
			catch (Exception e)
			{
				report.AppendLine("not reachable (" + e.Message + ")");
			}
			return report.ToString();
		}
	}
}
