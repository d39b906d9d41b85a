using System;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Asks for a folder, starting in InitialDirectory; FileName holds the folder picked.
	/// </summary>
	public class FolderSelectDialog
	{
		public string InitialDirectory = "";
		public string Title = "";
		public string FileName = "";

		/// <summary>
		/// Shows the dialog over the window with the given handle; true when a folder was picked.
		/// </summary>
		public bool Show(IntPtr hWndOwner)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = Title;
				dlg.SelectedPath = InitialDirectory;
				dlg.ShowNewFolderButton = true;
				if (dlg.ShowDialog(Control.FromHandle(hWndOwner)) != DialogResult.OK)
					return false;
				FileName = dlg.SelectedPath;
				return true;
			}
		}
	}
}
