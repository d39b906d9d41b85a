using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Adaptor class for a folder browser dialog, 
	/// the same as OpenFileDialog with FileName property
	/// </summary>
	public class FolderBrowser : FolderNameEditor
	{
		private string _description = "Select a Directory";
		private string _path;

		/// <summary>
		/// description shown on the top of dialog
		/// </summary>
		public string Description
		{
			get
			{ return _description; }
			set
			{ _description = value; }
		}

		/// <summary>
		/// selected folder
		/// </summary>
		public string Path
		{
			get
			{ return _path; }
			set
			{ _path = value; }
		}

		/// <summary>
		/// same as ShowDialog
		/// </summary>
		/// <param name="owner">owner window</param>
		/// <returns>DialogResult</returns>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			// Always opens at the desktop. Path is set only when a folder comes back.
			FolderNameEditor.FolderBrowser dlg = new FolderNameEditor.FolderBrowser();
			dlg.Description = Description;
			dlg.StartLocation = FolderBrowserFolder.Desktop;
			dlg.ShowDialog(owner);
			// An empty result is reported as Cancel whichever button closed the dialog; Path keeps
			// its earlier value.
			if (dlg.DirectoryPath == null || 
				dlg.DirectoryPath.Length == 0) 
				return DialogResult.Cancel;
			this._path = dlg.DirectoryPath;
			return DialogResult.OK;
		}

		/// <summary>
		/// show dialog
		/// </summary>
		/// <returns>DialogResult</returns>
		public DialogResult ShowDialog()
		{
			// Shows the dialog without an owner window.
			return ShowDialog(null);
		}
	}
}
