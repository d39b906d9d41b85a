namespace BelbeNix.Controls
{
	/// <summary>
	/// A dialog that allows the user to pick a directory
	/// </summary>
	public class OpenDirectoryDialog : System.Windows.Forms.Design.FolderNameEditor
	{
		/// <summary>
		/// Derives from FolderNameEditor only to reach its protected nested FolderBrowser type,
		/// which this instance owns.
		/// </summary>
		private System.Windows.Forms.Design.FolderNameEditor.FolderBrowser folderDialog;
	   
		/// <summary>
		/// Returns the selected directory path
		/// </summary>
		public string DirectoryPath
		{
			// Holds the chosen path; read it after ShowDialog returns OK.
			get
			{
				return folderDialog.DirectoryPath;
			}
		}

		/// <summary>
		/// Sets the description above the directory tree
		/// </summary>
		public string Description
		{
			set
			{
				folderDialog.Description = value;
			}
		}

		/// <summary>
		/// Creates a new OpenDirectoryDialog
		/// </summary>
		public OpenDirectoryDialog()
		{
			folderDialog = new System.Windows.Forms.Design.FolderNameEditor.FolderBrowser();
			Initialize(); 
		}

		/// <summary>
		/// Initializes the various fields to be used.
		/// </summary>
		protected void Initialize()
		{
			// InitializeDialog runs first, so the start location and style set next take
			// precedence.
			InitializeDialog(folderDialog);
			folderDialog.StartLocation = System.Windows.Forms.Design.FolderNameEditor.FolderBrowserFolder.Desktop;
			folderDialog.Style = System.Windows.Forms.Design.FolderNameEditor.FolderBrowserStyles.ShowTextBox;
		}

		public System.Windows.Forms.DialogResult ShowDialog()
		{
			return folderDialog.ShowDialog();
		}
	}
}
