/*
 * Copies every file from the "External Function DLLs" subfolder of a folder named on the command
 * line into the same-named folder beside the running program. Main finds a "/Import path" pair and
 * passes the path to ImportPath. Without one, it shows usage text that repeats the arguments.
 * Exceptions from the import reach Main's outer catch and are shown as a warning.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace FormOrg
{
	class FormOrg
	{
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				if (args.Length != 0)
				{
					// The loop stops one short of the end so args[i+1] always exists, and a
					// trailing "/Import" with no path gets the usage text; matching ignores case.
					for (int i = 0; i < (args.Length - 1); i++)
					{
						if (String.Compare("/Import", args[i], true) == 0)
						{
							ImportPath(args[i+1]);
							return;
						}
					}
				}
				string arglist = "";
				try
				{
					foreach (string arg in args)
						arglist = arglist + " " + arg;
					if (arglist.Length > 0)
						arglist = "\r\n\r\nYou ran:\r\nformorg" + arglist;
				}
				catch
				{
				}
				Message("This program imports External Function DLLs into BullCharts.\r\n" +
					"The DLL could not be imported because its location was not specified.\r\n" +
					"This means that you may have run the program directly instead of \r\n" +
					"in the way described in the installation guide.\r\n" +
					"\r\nUsage:\r\n" +
					"formorg /Import path" +
					arglist,
					MessageBoxIcon.Exclamation);
			}
			catch (Exception e)
			{
				Message("A problem was encountered while trying to import files:\r\n" + e.Message, 
					MessageBoxIcon.Exclamation);
			}
		}

		private static void Message(string message, MessageBoxIcon icon)
		{
			MessageBox.Show(message, "BullCharts", MessageBoxButtons.OK, icon);
		}

		private static void ImportPath(string path)
		{
			if (!Directory.Exists(path))
				throw new FileNotFoundException("The specified directory does not exist", path);
			try
			{
				string copyrightfilename = Path.Combine(path, "~COPYRIGHT~.~~~");
				if (File.Exists(copyrightfilename))
				{
					using(TextReader copyrightreader = new StreamReader(copyrightfilename))
					{
						using (FormCopyright fc = new FormCopyright())
						{
							fc.Message = copyrightreader.ReadToEnd();
							if (fc.ShowDialog() == DialogResult.Cancel)	 
								return;
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException("Copyright message could not be loaded", e);
			}

			// A program at C:\App\formorg.exe gives C:\App\.\External Function DLLs.
			string destpath = Path.Combine(
								Path.GetDirectoryName(
									Assembly.GetEntryAssembly().Location), 
								@".\External Function DLLs");

			string sourcepath = Path.Combine(path, @".\External Function DLLs");
			string copiedFiles = "";
			foreach (string filepath in Directory.GetFiles(sourcepath, "*.*"))
			{
				string filename = Path.GetFileName(filepath);
				string destfilename = Path.Combine(destpath, filename);
				// Without the overwrite flag, an existing name throws and stops the loop, and
				// files already copied stay.
				File.Copy(filepath, destfilename);
				copiedFiles = copiedFiles + "* " + filename + "\r\n";
			}
			if (copiedFiles == "")
				Message("No External Function DLLs were found to import.", MessageBoxIcon.Information);
			else
				Message("The following External Function files were imported:\r\n" + copiedFiles, 
					MessageBoxIcon.Information);

		}

	}
}
