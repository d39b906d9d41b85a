// Stands in for the download server of the data downloader (013): serves Download.aspx?type=... and
// the MetaStock archives (Account/RemoteLogin.aspx, Download/MetastockData/<DB>_M.zip) on 127.0.0.1.
using System;
using System.Threading;

namespace DownloadServer
{
	public static class Program
	{
		/// <summary>
		/// DownloadServer.exe PORT DATAFOLDER: serves the price files of DATAFOLDER until the process is stopped.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: DownloadServer.exe PORT DATAFOLDER");
				return 1;
			}
			using (Server server = new Server(int.Parse(args[0]), args[1]))
			{
				Console.WriteLine("Download server on " + server.Url + " serving " + args[1] + "");
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
