/*
 * Exports a registry key to a file as a progress-reporting update task. The location string picks
 * the hive: "local" means HKEY_LOCAL_MACHINE, and any other value means HKEY_CURRENT_USER.
 * PerformStartupChecks reports whether the sub key opens. StartUpdate then runs regedit to write
 * the export and raises StatusChanged and UpdateComplete.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.Win32;


using BelbeNix.Controls;
using BelbeNix.Utils;
namespace BelbeNix.DataManager
{
	public class RegistryKeyExporter : IUpdateTask
	{
		private string _message="";
		private string _report="";
		private int _percent;
		private string registrySubKey="";
		private string registryKeyLocation="";
		private string destFilePath="";
		

		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event ExceptionEventHandler ExceptionThrown;
		
		public RegistryKeyExporter(string keyLocation,string keyFolder,string filePath, string message, string report)
		{
			registryKeyLocation = keyLocation;
			registrySubKey = keyFolder;
			destFilePath = filePath;
			_message = message;
			_report = report;
		}

		public bool PerformStartupChecks()
		{
			RegistryKey rootKey = Registry.CurrentUser;
			if(registryKeyLocation == "local")
			{
				rootKey = Registry.LocalMachine;
			}
			//Search for whether the registry key exists
			using(RegistryKey iAmAlreadyRegisteredKey = rootKey.OpenSubKey(registrySubKey))
			{
				// OpenSubKey returns null when the key is absent, so a non-null key means there is
				// something to export. The using block closes it.
				if (iAmAlreadyRegisteredKey != null)  
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
		}

		/*		Public Methods		*/
		public void StartUpdate()
		{
			_percent = 0;
			
			try
			{
				
				string location = "HKEY_CURRENT_USER\\";
				if(registryKeyLocation == "local")
				{
					location = "HKEY_LOCAL_MACHINE\\";
				}
				// regedit /e takes the target file and then the full key path, each quoted so
				// spaces stay inside one argument. For example, sub key Software\Foo in the local
				// hive becomes "HKEY_LOCAL_MACHINE\Software\Foo".
				ProcessStartInfo psi = new ProcessStartInfo("regedit.exe", "/e \"" + destFilePath + "\" \"" + location + registrySubKey + "\"");
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				// The process is awaited, so progress reaches 100 and completion is raised
				// only after regedit has exited.
				using(Process p = Process.Start(psi))
				{
					// Process.Start can return null; then there is nothing to wait for, and
					// progress still goes to 100.
					if(p != null)
						p.WaitForExit();
				}
				_percent = 100;
				OnStatusChanged();
			}
			catch(Exception e)
			{
				// If no ExceptionThrown handler exists, this rethrows and UpdateComplete is not
				// raised.
				OnExceptionThrown(e);
			}

			OnUpdateComplete();
		}

		/// <summary>
		/// Starts cmd.exe with /C and the given text in a hidden window, and returns without
		/// waiting for it to finish.
		/// </summary>
		public void runCommandPrompt(string cmd)
		{
			Process p = new Process();

			ProcessStartInfo psi = new ProcessStartInfo();
			
			psi.WindowStyle = ProcessWindowStyle.Hidden;

			psi.FileName = "cmd.exe"; 
			psi.Arguments = ("/C "+cmd);
			p.StartInfo = psi;
			p.Start();
		}

		/// <summary>
		/// Has no effect, since StartUpdate has already waited for regedit by the time it returns.
		/// </summary>
		public void CancelUpdate()
		{}

		public bool CanBeCancelled
		{
			get {return true;}
		}

		public bool CancelButWaitTilFinish
		{
			get {return false;}
		}

		public int PercentComplete
		{
			get{return _percent;}
		}

		public string StatusText
		{
			get{return _message;}
		}

		public string Report
		{
			get{return _report;}
		}

		private void OnStatusChanged()
		{
			if(StatusChanged != null)
				StatusChanged(this, EventArgs.Empty);
		}

		private void OnUpdateComplete()
		{
			if(UpdateComplete != null)
				UpdateComplete(this, EventArgs.Empty);
		}

		private void OnExceptionThrown(Exception e)
		{
			if(ExceptionThrown != null)
				ExceptionThrown(this, new ExceptionEventArgs(e));
			else throw new ApplicationException("Error copying files", e);
		}
	}
}
