/*
 * Decides whether the application may run. It first compares a stored ticket with a hash of the
 * stored key and a machine identifier. If they do not match, it leads the user through modal
 * dialogs: an introduction, key entry, and an online activation step that can loop back to key
 * entry. On success it overwrites the caller's ticket and key references with values meant for the
 * next check. The machine identifier is computed once and cached in a static field.
 */
using System;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using System.Text;
using System.Security.Cryptography;

namespace BelbeNix.Controls.Activation
{
	public class Activator
	{
		public static int DaysToExpireVal = -1;
		private static string _processorID = "";

		public const int MUSTACTIVATE = -999999;

		/// <summary>
		/// Returns false only when the stored ticket does not match, the trial count is zero or
		/// below, and activation did not succeed. TICKET and PRODUCTKEY change only on success, so
		/// the caller must persist them.
		/// </summary>
		public static bool Activate(string applicationName, string MD5_INSTD, int FREE_TRIAL_PERIOD, ref string TICKET, ref string PRODUCTKEY, IWin32Window mainWnd)
		{
			int expire = 0;
			bool activated = Activated(TICKET, PRODUCTKEY);

			bool bail = false;
			if(!activated)
			{
				// For any non-negative period, DaysToExpire returns MUSTACTIVATE (-999999), so
				// expire is below zero here. A user who does not complete activation therefore
				// makes this method return false.
				expire = DaysToExpireVal = DaysToExpire(MD5_INSTD, FREE_TRIAL_PERIOD);
				ActivationForm aform = new ActivationForm(applicationName, expire);	
                
				DialogResult r = aform.ShowDialog(mainWnd);
				if(r == DialogResult.OK)
				{
					ProductKeyForm kform = new ProductKeyForm(applicationName);
					FinalForm fform = null;
					// Retry from the final dialog reopens the same key form; any other result from
					// it ends the loop.
					do
					{
						r = kform.ShowDialog(mainWnd);
						if(r != DialogResult.OK)	// if some one hits cancel
						{
							fform = null;
							break;
						}
						fform = new FinalForm(applicationName, kform.ProductKey, GetProcessorID());					
						r = fform.ShowDialog(mainWnd);					
					} while(r == DialogResult.Retry);

					if(fform != null)
					{
						activated = (!fform.Failed);
						if(activated)
						{
							TICKET = fform.Ticket;
							// The stored key is the MD5 hex of the entered key. Activated later
							// joins it with the machine ID and hashes again.
							PRODUCTKEY = RunHash(kform.ProductKey);
						}
					}
				}

				if(expire <= 0 && !activated) bail = true;
			}

			return (!bail);
		}

		public static int DaysToExpire(string hashDate, int period)
		{
			if(period < 0) throw new ArgumentException("'period' must be greater than or equal to 0.");

			return MUSTACTIVATE;
		}

		public static bool Activated(string ticket, string productKey)
		{
			bool ret = false;
			// The stored key and machine ID are joined with no separator and hashed to 32
			// uppercase hex characters, which must equal the ticket exactly, case included.
			string tick = RunHash(String.Format("{0}{1}", productKey, GetProcessorID()));
			if(tick == ticket) ret = true;
			return ret;
		}

		private static string GetProcessorID()
		{
			// An empty string marks "not yet computed". "Unknown" is cached after any WMI failure,
			// so the lookup is not retried.
			if(_processorID == "")
			{
				try
				{
					ManagementClass m = new ManagementClass("WIN32_Processor");
					ManagementObjectCollection moc = m.GetInstances();        
					foreach(ManagementObject mo in moc)
					{
						string pid = null;
						try
						{
							// The Windows product ID from the registry is preferred. The
							// processor's own ID is used only if this read throws, including when
							// the key is missing, or yields null.
							RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion");
							pid = (string)rk.GetValue("ProductId");
						}
						catch
						{
							pid = null;
						}
						if(pid == null)
							pid = (string)mo.Properties["ProcessorId"].Value;
					
						ushort afam = (ushort)mo.Properties["Family"].Value;
						// A Family value of 6 gives "06" followed by the ID. The break keeps only
						// the first processor instance.
						_processorID = afam.ToString("X2") + pid;
						break;
					}
				}
				catch
				{
					_processorID = "Unknown";
				}
			}
			return _processorID;
		}

		private static string RunHash(string input)
		{
			// Convert the input string to a byte array and compute the hash.
			byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
			System.Security.Cryptography.HashAlgorithm MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] hashval = MD5.ComputeHash(data);

			//Convert the byte array to a string.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Each of the 16 MD5 bytes becomes two uppercase hex digits.
			foreach(byte b in hashval) sb.Append(b.ToString("X2"));
			return sb.ToString();
		}
	}
}
