/*
 * Maps a folder of workspace files on disk onto a WinForms tree. Each TreeNode's Tag is a
 * WorkspaceDirectoryTag for a folder or a WorkspaceFileTag for a ".bw" file, and each tag holds
 * the full path it stands for. Folder nodes load lazily: a dummy child stands in until OnExpand
 * replaces it with nodes for the subfolders and workspace files found on disk. Tree commands reach
 * a tag through CanDoAction, which says whether an action name applies, and DoAction, which casts
 * its data argument per action, changes the file system and then updates the tree. The copy, add
 * and create helpers pass each new name through MakeName together with the names already in the
 * target folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;
using System.Xml.Linq;
using BelbeNix.Data;

namespace BelbeNix.ChartsFramework
{
	public abstract class WorkspaceTag : IPathedGroup
	{
		/// <summary>
		/// Marks the top folder, which gets the fixed name "Workspaces" and image 1 and refuses
		/// Delete, Rename and Move.
		/// </summary>
		protected bool _isRoot;

		/// <summary>
		/// Used both to filter folder listings and as the suffix added after TextToFileName when
		/// building new workspace file paths.
		/// </summary>
		protected static string WorkspaceFileExt = ".bw";

		public abstract int ImageIndex { get; }
		public abstract string Name { get; }

		public virtual bool CanDoAction(string action, object data) { return false; }
		public virtual void DoAction(TreeNode node, string action, object data) { }

		// Instance stuff

		protected string _path = "";
		public string Path => _path;

		public bool IsRoot
		{
			get { return _isRoot; }
			set { _isRoot = value; }
		}

		public WorkspaceTag(string path)
		{
			_path = path;
		}

		public virtual TreeNode MakeNode() { return null; }
		public virtual void OnExpand(TreeNode node)
		{
		}

		protected void ShowProperties()
		{
			using (var dlg = new FormGeneralProps())
			{
                dlg.Text = "Workspace Folder Properties";
                dlg.Titles = "Folder:";
				dlg.Data = _path;
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}

		/// <summary>
		/// Replaces a leading path prefix and recurses into child nodes with pathed tags. For
		/// example, "W\A\x.bw" with old "W\A" and new "W\B" becomes "W\B\x.bw". It descends only
		/// when this node's path matched.
		/// </summary>
		public void PathUpdated(TreeNode node, string oldPrefix, string newPrefix)
		{
			if (_path.StartsWith(oldPrefix))
			{
				_path = newPrefix + _path.Substring(oldPrefix.Length);
				foreach (TreeNode child in node.Nodes)
					if (child.Tag is IPathedGroup)
						((IPathedGroup)child.Tag).PathUpdated(child, oldPrefix, newPrefix);
			}
		}

		/// <summary>
		/// Copies a folder or workspace node into a target folder node, recursing through folders.
		/// It does nothing unless the target's tag is a directory tag.
		/// </summary>
		public static void CopyNode(TreeNode sourceNode, TreeNode newParent)
		{
			if (!(newParent.Tag is WorkspaceDirectoryTag))
				return;

			// First, expand the source node to ensure that all the structure gets copied
			sourceNode.Expand();

			var target = (WorkspaceDirectoryTag)newParent.Tag;

			// Make a new folder then, recursively copy this structure:
			if (sourceNode.Tag is WorkspaceDirectoryTag)
			{
				// The name is made against the target's current subdirectories and passed to
				// CreateNewFolder, and the created node is then looked up by this same name.
				string newName = BelbeNix.Utils.Path.MakeName(((WorkspaceDirectoryTag)sourceNode.Tag).Name,
											   Directory.GetDirectories(target.Path));
				CreateNewFolder(newParent, newName);

				// Get the new parent node:
				TreeNode newNode = TreeUtils.FindNode(newParent, newName);
				// If the lookup fails, for example because CreateNewFolder caught an error and
				// showed a message, the children are not copied.
				if (newNode == null)
					return;

				// Clone everything inside
				foreach (TreeNode childNode in sourceNode.Nodes)
					CopyNode(childNode, newNode);
			}
			else if (sourceNode.Tag is WorkspaceFileTag)
			{
				// Make a copy of the file in  the new place:
				WorkspaceFileTag sourceFileTag = (WorkspaceFileTag)sourceNode.Tag;
				// Files go through CopyWorkspace, which also adds the tree node.
				CopyWorkspace(newParent, sourceFileTag.Path);
			}
		}

		/// <summary>
		/// Returns silently on a null parent, a non-folder parent or a missing source file.
		/// Otherwise the name runs FileNameToText, then MakeName against the folder's existing .bw
		/// files, then TextToFileName plus ".bw".
		/// </summary>
		public static void CopyWorkspace(TreeNode newParent, string workSpaceFile)
		{
			if (newParent == null || !(newParent.Tag is WorkspaceDirectoryTag) || !File.Exists(workSpaceFile))
				return;

			var target = (WorkspaceDirectoryTag)newParent.Tag;

			// Make a new workspace file with this new name:
			string wsName = BelbeNix.Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(workSpaceFile));
			wsName = BelbeNix.Utils.Path.MakeName(wsName, Directory.GetFiles(target.Path, "*" + WorkspaceFileExt));

			string newFilePath = System.IO.Path.Combine(target.Path, BelbeNix.Utils.Path.TextToFileName(wsName) + WorkspaceFileExt);
			// File.Copy without the overwrite flag throws if the destination exists, and nothing
			// here catches it, so the exception reaches the caller.
			File.Copy(workSpaceFile, newFilePath);

			// The node is created only after the copy has succeeded.
			TreeNode newWorkspace = new WorkspaceFileTag(newFilePath).MakeNode();
			TreeHelper.AddTreeNode(newParent, newWorkspace);
		}

		/// <summary>
		/// Picks the target the same way as AddWorkspace but takes the source path from the caller
		/// instead of a dialog.
		/// </summary>
		public static void addWorkspaceNoDialog(TreeNode node, string filePath)
		{
			// First, check that the node we're adding to is fine and a source that's doable:
			WorkspaceTag workSpaceTag = TreeHelper.GetTag(node);
			if (workSpaceTag == null)
				return;

			// Now, find out where to put the workspace:
			TreeNode newParent = null;
			// A file node adds into its parent folder and a folder node into itself. With any
			// other tag newParent stays null, so CopyWorkspace returns without acting.
			if (workSpaceTag is WorkspaceFileTag)
				newParent = node.Parent;
			else if (workSpaceTag is WorkspaceDirectoryTag)
				newParent = node;

			CopyWorkspace(newParent, filePath);

		}
		public static void AddWorkspace(TreeNode node)
		{
			// First, check that the node we're adding to is fine and a source that's doable:
			WorkspaceTag workSpaceTag = TreeHelper.GetTag(node);
			if (workSpaceTag == null)
				return;

			// Now, find out where to put the workspace:
			TreeNode newParent = null;
			if (workSpaceTag is WorkspaceFileTag)
				newParent = node.Parent;
			else if (workSpaceTag is WorkspaceDirectoryTag)
				newParent = node;

			// Next, find out which workspace to copy:
			OpenFileDialog ofd = new OpenFileDialog();

			// Assembly.Location is the path of the executable file itself, not its directory.
			ofd.InitialDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
			ofd.Filter = "Workspace files (*.bw)|*.bw|All files (*.*)|*.*";
			// FilterIndex is 1-based, so 2 preselects "All files".
			ofd.FilterIndex = 2;
			ofd.RestoreDirectory = true;

			if (ofd.ShowDialog() == DialogResult.OK)
				CopyWorkspace(newParent, ofd.FileName);

			ofd.Dispose();
		}

		/// <summary>
		/// Saves the current MDI workspace into a new file in the given folder and adds its node.
		/// The new node goes straight into label editing so it can be renamed at once.
		/// </summary>
		public static void CreateNewWorkspace(TreeNode parent, string name)
		{
			// Only works at folder level
			if (!(parent.Tag is WorkspaceDirectoryTag))
				return;

			var target = (WorkspaceDirectoryTag)parent.Tag;
			// Expands the folder so its children are loaded before the new node is added.
			parent.Expand();

			// First, make a new name:
			name = BelbeNix.Utils.Path.MakeName(name, Directory.GetFiles(target.Path, "*" + WorkspaceFileExt));

			// Now, save with this name:
			string newFilePath = System.IO.Path.Combine(target.Path, BelbeNix.Utils.Path.TextToFileName(name) + WorkspaceFileExt);
			AppRoot.Root.FormMDI.SaveWorkspace(newFilePath, true);

			// Create a tag object and node:
			TreeNode node = new WorkspaceFileTag(newFilePath).MakeNode();

			// Add it
			TreeHelper.AddTreeNode(parent, node);
			node.EnsureVisible();
			node.TreeView.SelectedNode = node;
			node.BeginEdit();

		}

		public static void CreateNewFolder(TreeNode parent)
		{
			CreateNewFolder(parent, "New Folder");
		}

		/// <summary>
		/// Any exception is shown in a message box and not rethrown. A recursive CopyNode therefore
		/// carries on and then finds no node for the folder.
		/// </summary>
		public static void CreateNewFolder(TreeNode parent, string folderName)
		{
			try
			{
				if (!(parent.Tag is WorkspaceDirectoryTag))
					return;

				var target = (WorkspaceDirectoryTag)parent.Tag;
				// Expands the folder before adding so the new node appears among its loaded
				// children.
				parent.Expand();

				// Make a new name:
				string name = BelbeNix.Utils.Path.MakeName(folderName, Directory.GetDirectories(target.Path));

				// Now, make new folder with this name:
				string newFolderPath = System.IO.Path.Combine(target.Path, BelbeNix.Utils.Path.TextToFileName(name));
				// CreateDirectory does not fail when the folder already exists.
				Directory.CreateDirectory(newFolderPath);

				// Create a tag object and node:
				TreeNode node = new WorkspaceDirectoryTag(newFolderPath).MakeNode();

				// Add it
				TreeHelper.AddTreeNode(parent, node);
				node.EnsureVisible();
				node.TreeView.SelectedNode = node;
				node.BeginEdit();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Could not create a new folder:\r\n" + ex.Message,
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

	}

	public class WorkspaceDirectoryTag : WorkspaceTag, IIsFolder
	{
		public WorkspaceDirectoryTag(string path) : base(path) { }

		public override int ImageIndex => 0;

		public override string Name
		{
			// The root shows a fixed label; any other folder shows its own directory name
			// converted by FileNameToText.
			get { return (IsRoot) ? "Workspaces" : BelbeNix.Utils.Path.FileNameToText(System.IO.Path.GetFileName(_path)); }
		}

		public override TreeNode MakeNode()
		{
			int image = IsRoot ? 1 : ImageIndex;
			// An empty name yields no node, and OnExpand skips such null results.
			if (Name != "")
			{
				TreeNode node = new TreeNode(Name) { Tag = this };
				node.ImageIndex = node.SelectedImageIndex = image;
				return node;
			}
			return null;
		}

		/// <summary>
		/// Runs only while a dummy child is present, so an already loaded folder is not reloaded.
		/// Each subfolder gets its own dummy so it can expand in turn. Failures on single items are
		/// collected in failed and listed in one message. A failure to list the folder itself ends
		/// the load.
		/// </summary>
		public override void OnExpand(TreeNode node)
		{
			if (TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				string failed = "";

				// Now, load the folders & files:
				try
				{
					// Load sub folders:
					foreach (var subPath in Directory.GetDirectories(_path))
					{
						try
						{
							var subDir = new WorkspaceDirectoryTag(subPath).MakeNode();
							if (subDir != null)
							{
								TreeHelper.AddDummyNode(subDir);
								node.Nodes.Add(subDir);
							}
						}
						catch { failed += "\r\n* " + System.IO.Path.GetFileName(subPath) + " folder"; }
					}


					// Now load all the workspace files:
					foreach (var subPath in Directory.GetFiles(_path, "*" + WorkspaceFileExt))
					{
						try
						{
							var subFile = new WorkspaceFileTag(subPath).MakeNode();
							if (subFile != null)
								node.Nodes.Add(subFile);
						}
						catch { failed += "\r\n* " + System.IO.Path.GetFileName(subPath); }
					}
				}
				catch (Exception er)
				{
					// Drops any partly loaded children so the folder shows empty after the error.
					node.Nodes.Clear();
					MessageBox.Show("This folder could not be opened:\r\n" + er.Message, Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				// If any items couldn't load, show:
				if (failed.Length > 0)
				{
					MessageBox.Show("Some items in this folder could not be loaded:\r\n" + failed, Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Delete, Rename and Move are refused only for the root. "Email" and unknown names return
		/// false.
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties":
				case "Refresh":
				case "NewFolder":
				case "NewWorkspace":
				case "Paste":
				case "Copy":
				case "Add":
				case "AddWithFile":
					return true;

				case "Delete":
				case "Rename":
				case "Move":
					return !IsRoot;

				case "Email":
					// Shouldn't e-mail directories for now...may change later
					return false;

				default:
					return false;
			}
		}

		/// <summary>
		/// The type of data depends on the action: a bool prompt flag for Delete, the new name for
		/// Rename, the target node for Move and Copy, and a file path for AddWithFile. A mismatched
		/// type throws InvalidCastException. Action names without a case do nothing.
		/// </summary>
		public override void DoAction(TreeNode node, string action, object data)
		{
			switch (action)
			{
				case "Properties": ShowProperties(); break;
				case "NewFolder": CreateNewFolder(node); break;
				case "NewWorkspace":
					CreateNewWorkspace(node, "New Workspace"); break;
				case "Delete": DeleteFolder(node, (bool)data); break;
				case "Rename": RenameFolder(node, (string)data); break;
				case "Move": MoveFolder(node, (TreeNode)data); break;
				case "Copy": CopyNode(node, (TreeNode)data); break;
				case "Add": AddWorkspace(node); break;
				case "AddWithFile": addWorkspaceNoDialog(node, (string) data); break;
				
			}

		}

		public bool IsFolder()
		{
			return true;
		}

		/// <summary>
		/// Deletes recursively. When prompt is false it deletes without asking.
		/// </summary>
		private void DeleteFolder(TreeNode node, bool prompt)
		{
			if (_isRoot)
				return;

			// First, check
			string text = string.Format("Are you sure you want to delete the folder {0}?\r\n" +
				"This will also delete any items within this folder", Name);
			if (!prompt || MessageBox.Show(text, "Delete Folder",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				try
				{
					// Delete:
					Directory.Delete(_path, true);
					node.Remove();
				}
				catch (Exception er)
				{
					MessageBox.Show("This folder could not be deleted:\r\n" +
						er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		/// <summary>
		/// Renames within the same parent directory. On failure, node.Text is reset from Name,
		/// which still reflects the old path, so the edited label reverts.
		/// </summary>
		private void RenameFolder(TreeNode node, string newName)
		{
			string oldPath = _path;

			try
			{
				// Rename uses Move in .net 1.1
				string newPath = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(oldPath), BelbeNix.Utils.Path.TextToFileName(newName));
				Directory.Move(oldPath, newPath);
				// Rewrites the stored paths of all loaded descendants so they point into the
				// renamed folder.
				PathUpdated(node, oldPath, newPath);
				_path = newPath;
			}
			catch (Exception er)
			{
				node.Text = Name;
				MessageBox.Show("Could not rename folder:\r\n" +
				   er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Keeps the folder's name and moves it under the target folder. A non-folder target throws
		/// ArgumentException instead of showing a message.
		/// </summary>
		private void MoveFolder(TreeNode node, TreeNode newParent)
		{
			if (!(newParent.Tag is WorkspaceDirectoryTag))
				throw new ArgumentException("Must drop on to a Workspace folder");

			// If we move this node into a folder that hasn't been Expand()ed, the folder
			// copy might not work (as GetDirectory() would fail)
			var target = (WorkspaceDirectoryTag)newParent.Tag;
			if (target != null)
				target.OnExpand(newParent);

			string oldPath = _path;
			try
			{
				// Rename uses Move in .net 1.1
				string newPath = System.IO.Path.Combine(
					target.Path, BelbeNix.Utils.Path.TextToFileName(Name));
				Directory.Move(oldPath, newPath);
				PathUpdated(node, oldPath, newPath);
				_path = newPath;

				// Move the node:
				node.Remove();
				// The node is re-added with its children, whose paths PathUpdated has already
				// rewritten.
				TreeHelper.AddTreeNode(newParent, node);
				node.EnsureVisible();
			}
			catch (Exception er)
			{
				node.Text = Name;
				MessageBox.Show("Could not move folder:\r\n" +
				   er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

	}

	public class WorkspaceFileTag : WorkspaceTag, IIsFolder
	{
		public WorkspaceFileTag(string path) : base(path) { }

		public override int ImageIndex => 1;

		public override string Name
		{
			// The file name without its extension, converted by FileNameToText.
			get { return BelbeNix.Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(_path)); }
		}

		public override TreeNode MakeNode()
		{
			if (Name != "")
			{
				TreeNode node = new TreeNode(Name) { Tag = this };
				node.ImageIndex = node.SelectedImageIndex = ImageIndex;
				return node;
			}
			return null;
		}

		public override void OnExpand(TreeNode node)
		{
			// Do nothing
			base.OnExpand(node);
		}

		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties":
				case "Refresh":
				case "Open":
				case "Delete":
				case "Rename":
				case "Move":
				case "Save":
				case "Copy":
				case "Add":
				case "Email":
					return true;

				default:
					return false;
			}
		}

		public override void DoAction(TreeNode node, string action, object data)
		{
			switch (action)
			{
				case "Properties": ShowProperties(); break;
				case "Delete": DeleteWorkspace(node, (bool)data); break;
				case "Rename": RenameWorkspace(node, (string)data); break;
				case "Move": MoveWorkspace(node, (TreeNode)data); break;
				// Writes the current MDI workspace over this file.
				case "Save": AppRoot.Root.FormMDI.SaveWorkspace(_path, false); break;
				case "Copy": CopyNode(node, (TreeNode)data); break;
				case "Add": AddWorkspace(node); break;
				case "Email":
					string msg = "BULLCHARTS TIP\r\n\t\t\t\t\t\t\t\tSave this Workspace into your Workspaces folder\r\n\t\t\t\t\t\t\t\tC:\\Program Files\\CydeTo\\BullCharts\\Workspaces\r\n\r\n\t\t\t\t\t\t\t\tNext, refresh that folder in the BullCharts Workspace Manager\r\n\t\t\t\t\t\t\t\tfrom the context menu using the right hand button\r\n\t\t\t\t\t\t\t\ton your mouse.";
					// Sends this workspace file with a fixed subject and body text.
					BelbeNix.Common.Utils.sendEmail("BullCharts Workspaces", msg, _path); break;
			}

		}

		public bool IsFolder()
		{
			return false;
		}
		/// <summary>
		/// When prompt is false the file is deleted without asking. The node is removed only after
		/// the delete succeeds.
		/// </summary>
		private void DeleteWorkspace(TreeNode node, bool prompt)
		{
			// First, check
			string text = string.Format("Are you sure you want to delete the Workspace {0}?\r\n", Name);
			if (!prompt || MessageBox.Show(text, "Delete Workspace",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				try
				{
					// Delete:
					File.Delete(_path);
					node.Remove();
				}
				catch (Exception er)
				{
					MessageBox.Show("This Workspace could not be deleted:\r\n" +
						er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		/// <summary>
		/// Keeps the original extension. No PathUpdated call is made because file nodes have no
		/// children.
		/// </summary>
		private void RenameWorkspace(TreeNode node, string newName)
		{
			string oldPath = _path;

			try
			{
				// Rename uses Move in .net 1.1
				string ext = System.IO.Path.GetExtension(oldPath);
				string newPath = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(oldPath), BelbeNix.Utils.Path.TextToFileName(newName) + ext);
				File.Move(oldPath, newPath);
				_path = newPath;
			}
			catch (Exception er)
			{
				node.Text = Name;
				MessageBox.Show("Could not rename Workspace:\r\n" +
				   er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// A non-folder target gets a message box and a return instead of an exception.
		/// </summary>
		private void MoveWorkspace(TreeNode node, TreeNode newParent)
		{
			if (!(newParent.Tag is WorkspaceDirectoryTag))
			{
				MessageBox.Show("Must drop on to a Workspace folder");
				return;
			}

			// If we move this node into a folder that hasn't been Expand()ed, the folder
			// copy might not work (as GetDirectory() would fail)
			var target = (WorkspaceDirectoryTag)newParent.Tag;
			if (target != null)
				target.OnExpand(newParent);

			string oldPath = _path;
			try
			{
				// Rename uses Move in .net 1.1
				string ext = System.IO.Path.GetExtension(oldPath);
				// Keeps the current name and extension, so only the directory changes.
				string newPath = System.IO.Path.Combine(target.Path, BelbeNix.Utils.Path.TextToFileName(Name) + ext);
				File.Move(oldPath, newPath);
				_path = newPath;

				// Move the node:
				node.Remove();
				TreeHelper.AddTreeNode(newParent, node);
				node.EnsureVisible();
			}
			catch (Exception er)
			{
				// Resets the label from Name, which still matches the unchanged path after a
				// failed move.
				node.Text = Name;
				MessageBox.Show("Could not move Workspace:\r\n" +
				   er.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

	}
}
