using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Drawing;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Controls;

using Path = BelbeNix.Utils.Path;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// A virtual grouping of security types
	/// </summary>
	[Serializable]
	public class SecurityTypeGroup : SecurityGroup, ISerializable
	{
		/// <summary>
		/// Maps a security type number to a comma-separated list of subtype numbers that
		/// GetSecurities adds to its IN clause. The strings are pasted into SQL, so they must hold
		/// only integers and commas.
		/// </summary>
		private static Dictionary<int, string> secTypeDict = new Dictionary<int, string>
		{	// List of subtype numbers (in order) for each Security Type number in this dictionary.
			{ (int)SecurityType.Index, "16,53,36" }	// Index:ETF Index:Virtual Index	("36" Virtual Index not yet implemented but reserved)
		};

		private bool _root;		// flag: is root node?
		private int	_secType;	// Security type
		private string _name;	// Name

		[NonSerializedAttribute]
		private SecurityList _securities;

		/// <summary>
		/// Create a security type group node
		/// </summary>
		public SecurityTypeGroup(int secType, string name)
		{
			_secType = secType;
			// Int32.MinValue marks the root node, which lists type groups as children but has no
			// securities of its own.
			_root = secType == Int32.MinValue;
			_name = name;
		}

		/// <summary>
		/// Create a security type group node from a Reader.
		/// </summary>
		public SecurityTypeGroup(System.Xml.XmlReader reader)
		{
			// Without a "secType" attribute the reader builds the root node; Serialize writes no
			// attributes for the root, so the two stay symmetric.
			_secType = Int32.MinValue;
			_root = true;

			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "secType":
						_secType = System.Xml.XmlConvert.ToInt32(reader.Value);
						_root = false;
						break;
					case "name":
						_name = reader.Value;
						break;
				}
			}

			if (_root) 
				_name = "Security Types"; /// Hard-Wired.
			else if (_name == null)
				_name = "Security type " + _secType.ToString();
		}
		
		/// <summary>
		/// Create a blank virtual group node which will contain all the root types
		/// </summary>
		public static TreeNode CreateRootNode()
		{
			TreeNode node = new TreeNode();
			node.Tag = new SecurityTypeGroup(Int32.MinValue, "Security Types");		/// Hard-Wired.
			TreeHelper.AddDummyNode(node);
			return node;
		}

		/// <summary>
		/// Serialization constructor
		/// </summary>
		protected SecurityTypeGroup(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(SecurityTypeGroup));
		}

		/// <summary>
		/// Serialization functionality
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.LinkDemand,
		Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context); // not actually necessary
			Serialization.Serialize(this, info, context, typeof(SecurityTypeGroup));
		}

		#region SecurityGroup implementation
		/// <summary>
		/// XML serialization
		/// </summary>
		public override void Serialize(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("SecurityType");
			if (!_root)
			{
 				writer.WriteAttributeString("secType", _secType.ToString());
				writer.WriteAttributeString("name", _name);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Determine if another group is equivalent to this
		/// </summary>
		public override bool Equivalent(SecurityGroup group)
		{
			SecurityTypeGroup other = group as SecurityTypeGroup;
			if (other == null)
				return false;
			// The name is ignored, so two nodes for the same type with different labels count as
			// equivalent.
			return _secType == other._secType && _root == other._root;
		}

		/// <summary>
		/// Name of group
		/// </summary>
		public override string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Index of group's image in global images list
		/// </summary>
		public override int ImageIndex
		{
			get { return (int)PictureList.ImageE.SecurityType; }
		}

		/// <summary>
		/// Supports current source?
		/// </summary>
		public override bool SupportsCurrentSource
		{
			get { return SourceManager.Source == Source.CydeTo; }
		}

		/// <summary>
		/// Build and return list of all securities in this group
		/// </summary>
		public override SecurityList GetSecurities()
		{
			// The root has no securities; callers such as ShowProperties rely on the null to do
			// nothing.
			if (_root)
				return null;

			// Securities are loaded once and cached; the field is not serialized, so a
			// deserialized group queries again on first use.
			if (_securities == null)
			{ // try to create them from the Database...
				// The list is assigned before the query, so if loading fails an empty list stays
				// cached and later calls return it without retrying or warning again.
				_securities = new SecurityList();
				try
				{
					IDbConnection conn = BullStore.CreateConnection();
					using (conn)
					{
						IDbCommand cmd = conn.CreateCommand();
						using (cmd)
						{
							conn.Open();
							// The type list is spliced into the SQL text rather than bound as a
							// parameter, because one parameter cannot expand into an IN list. Only
							// integers reach it: _secType plus the fixed subtype strings from
							// secTypeDict.
							string sqlLine = "SELECT [Symbol] FROM [Securities] WHERE [Security_Type]in(@secType) ORDER BY [Symbol]";
							string inString = _secType.ToString();

							if (secTypeDict.ContainsKey(_secType))	// If there are any subtype ID numbers found in this dictionary for this Security Type,
							{  // add them to the in[@secType] statement.
								// For Index this yields e.g. "in(7,16,53,36)" when _secType is 7,
								// so ETF Index and Virtual Index securities are listed under Index
								// as well.
								inString += "," + secTypeDict[_secType];
							}
							sqlLine = sqlLine.Replace("@secType", inString);

							cmd.CommandText = sqlLine;
							IDataReader reader = cmd.ExecuteReader();
							using (reader)
							{
								while (reader.Read())
								{
									string symbol = reader.GetString(0);
									// Symbols are trimmed at the end because stored values may
									// carry trailing padding.
									symbol = symbol.TrimEnd();
									_securities.Add(new GenericSecurity(symbol));
								}
							}
						}
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show("This security type could not be loaded.\r\nTry reloading your data tables.", Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			return _securities;
		}

		/// <summary>
		/// Handle being expanded
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
			// Children are built only on the first expansion, while the placeholder dummy node is
			// still present; later expansions keep the existing children.
			if (TreeHelper.HasDummyNode(node))
			{
				// The dummy is removed before querying, so on failure the node is left with no
				// children and is not reloaded on the next expansion.
				node.Nodes.Clear();
				/// This takes about 750 milliiseconds to get through with a fine-pruned and vacuumed database, with 246 SecTypes populated.
				try
				{
					IDbConnection conn = BullStore.CreateConnection();
					using (conn)
					{
						IDbCommand cmd = conn.CreateCommand();
						using (cmd)
						{
							conn.Open();
							// Select the Types that are pressent in the Securities table. (Ascending numeric order by type)
							/// Testing indicates that the performance here cannot be improved by using SharedCache Mode. 2009-02-05
							cmd.CommandText = @"
							SELECT [Security_Type], [Plural]
								FROM [Security_Types]
								WHERE [Security_Type] IN ( SELECT [Security_Type] FROM [Securities] )
								ORDER BY [Security_Type];";

							IDataReader reader = cmd.ExecuteReader();
							using (reader)
							{
								while (reader.Read())
								{
									TreeNode newNode = MakeNode(new SecurityTypeGroup(reader.GetInt32(0), reader.GetString(1)));
									node.Nodes.Add(newNode);
									DefaultGroup.SetDefaultScanGroupColor(newNode);
								}
							}
						}
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show("The security type list could not be loaded.\r\nTry reloading your data tables.", Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Can we do an action?
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				// Root offers no actions since it has no securities to show, scan or sort.
				case "Properties": return !_root;
				case "Scan": return !_root;
				case "Sort": return !_root;
				case "SortByColor": return false;
			};
			return false;
		}

		/// <summary>
		/// Do an action
		/// </summary>
		public override void DoAction(TreeNode node, string action, object data)
		{
			if (action == "Properties")
				ShowProperties();
		}
		#endregion
		
		/// <summary>
		/// Show security type properties
		/// </summary>
		private void ShowProperties()
		{
			SecurityList securities = GetSecurities();
			if (securities == null)
				return;

			using (FormGeneralProps dlg = new FormGeneralProps())
			{
				dlg.Text = "Security Type Properties";
				dlg.Titles = "Name:\r\n" + "Type number:\r\n" + "Securities:";
				dlg.Data = String.Format("{0}\r\n{1}\r\n{2}",
					_name, _secType, securities.Count);
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}
	}

	/// <summary>
	/// Special group that we put stuff in that hasn't been saved, e.g. result of a scan
	/// </summary>
	public class TemporaryGroup : SecurityGroup
	{
		private SecurityList securities;	// securities in this group

		/// <summary>
		/// Constructor
		/// </summary>
		public TemporaryGroup()
		{
			securities = new SecurityList();
		}

		/// <summary>
		/// Constructor from a security list
		/// </summary>
		public TemporaryGroup(SecurityList list)
		{
			// The given list is used directly, so Add, Insert and Remove change the caller's list
			// too.
			securities = list;
		}

		/// <summary>
		/// Name
		/// </summary>
		public override string Name
		{
			get { return "Temporary"; }
		}

		/// <summary>
		/// Image index - no image
		/// </summary>
		public override int ImageIndex
		{
			get { return -1; }
		}

		/// <summary>
		/// Supports current source?
		/// </summary>
		public override bool SupportsCurrentSource
		{
			get { return true; }
		}

		/// <summary>
		/// Build and return securities
		/// </summary>
		public override SecurityList GetSecurities()
		{
			return securities;
		}

		/// <summary>
		/// Handle expansion of node
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
		}

		/// <summary>
		/// Can we do an action?
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			return false;
		}

		/// <summary>
		/// Do an action
		/// </summary>
		public override void DoAction(TreeNode node, string action, object data)
		{
		}

		/// <summary>
		/// Serialize - no-op
		/// </summary>
		public override void Serialize(System.Xml.XmlWriter writer)
		{
		}

		/// <summary>
		/// Equivalence test
		/// </summary>
		public override bool Equivalent(SecurityGroup group)
		{
			// A temporary group never matches another group, not even itself, so it is never
			// treated as a duplicate of a saved one.
			return false;
		}

		/// <summary>
		/// Add a security to the group
		/// </summary>
		public int Add(Security value)
		{
			return securities.Add(value);
		}

		/// <summary>
		/// Insert a security into the group
		/// </summary>
		public void Insert(int index, Security value)
		{
			securities.Insert(index, value);
		}

		/// <summary>
		/// Remove a security from the group
		/// </summary>
		public void Remove(Security value)
		{
			securities.Remove(value);
		}
	}

	/// <summary>
	/// A WatchList folder
	/// </summary>
	[Serializable]
	public class WatchListFolder : SecurityGroup, IPathedGroup, ISerializable, IIsFolder
	{
		private bool _root;		// is root node
		private string _path;	// folder path
		private string _name;	// folder name

		/// <summary>
		/// Constructor
		/// </summary>
		public WatchListFolder(string path)
		{
			_path = path;
			_name = Path.FileNameToText(System.IO.Path.GetFileName(path));
		}

		static string Ext = ".wl";

		/// <summary>
		/// Create from reader, where tag name has already been read
		/// </summary>
		public WatchListFolder(System.Xml.XmlReader reader)
		{
			// Only non-root folders carry a "path" attribute; the root always resolves to the
			// current WatchListPath preference, so it follows that setting when it changes.
			if (reader.MoveToAttribute("path"))
			{	// node is not the root node
				_path = reader.Value;
				_root = false;
			}
			else
			{	// node is the root node
				_path = Preferences.WatchListPath;
				_root = true;
			}
			_name = Path.FileNameToText(System.IO.Path.GetFileName(_path));
		}

		/// <summary>
		/// Is this a folder
		/// </summary>
		public bool IsFolder()
		{
			return true;
		}

		/// <summary>
		/// Create root node
		/// </summary>
		public static TreeNode CreateRootNode()
		{
			string path = Preferences.WatchListPath; // Branding - customized path.
			// Creating the folder here lets the tree open even if the watch list folder was
			// removed; if it cannot be created, no root node is returned and callers must handle
			// null.
			if (!Directory.Exists(path))
			{
				try
				{
					/// WatchLists and LSR are created on installation or first run by ConfigureAppDataPath().
					/// This block handles the rare deletion of one of those folders.  We would have to look at what the parent needs for
					/// its CreateNewWatchList to find out if this code is needed.
					Directory.CreateDirectory(path);
				}
				catch
				{  // Root not found - should not occur.
					return null;
				}
			}
			// The root shows the fixed label "WatchLists" instead of the folder's own name.
			TreeNode node = MakeNode(new WatchListFolder(path) { _root = true, _name = "WatchLists" });
			TreeHelper.AddDummyNode(node);
			return node;
		}

		/// <summary>
		/// Serialization constructor
		/// </summary>
		protected WatchListFolder(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(WatchListFolder));
			// The name is not restored from the stream but rebuilt from the path, so it always
			// matches the folder on disk.
			_name = Path.FileNameToText(System.IO.Path.GetFileName(_path));
		}

		/// <summary>
		/// Serialization functionality
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.LinkDemand,
		Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(WatchListFolder));
		}
		#region IPathedGroup Members

		/// <summary>
		/// Folder path
		/// </summary>
		public string FolderPath
		{
			get { return _path; }
		}

		/// <summary>
		/// Root flag
		/// </summary>
		public bool Root
		{
			get { return _root; }
		}

		#endregion

		#region SecurityGroup implementation
		/// <summary>
		/// XML serialization
		/// </summary>
		public override void Serialize(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("WatchListFolder");
			if (!_root)
			{
				writer.WriteAttributeString("path", _path);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Determine if this group is equivalent to another
		/// </summary>
		public override bool Equivalent(SecurityGroup group)
		{
			WatchListFolder other = group as WatchListFolder;
			if (other == null)
				return false;
			// Root and non-root are compared as well, since a root built from the reader and a
			// folder built from the same path would otherwise be equal.
			return _path == other._path && _root == other._root;
		}

		/// <summary>
		/// Name of node
		/// </summary>
		public override string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Image index of node
		/// </summary>
		public override int ImageIndex
		{
			get { return _root ? (int)PictureList.ImageE.System : (int)PictureList.ImageE.OpenFolder; }
		}

		/// <summary>
		/// Supports current source
		/// </summary>
		public override bool SupportsCurrentSource
		{
			get { return true; }
		}

		/// <summary>
		/// Build and return list of securities
		/// </summary>
		public override SecurityList GetSecurities()
		{
			return null;
		}

		/// <summary>
		/// Node has been expanded
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
			if (TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				string failed = "";
				try
				{
					// Subfolders are added before watch list files, so folders appear above lists.
					foreach (string dir in Directory.GetDirectories(_path))
					{
						try
						{
							// Each child gets its own try so one unreadable entry is reported in
							// the summary without stopping the rest from loading.
							TreeNode child = MakeNode(new WatchListFolder(dir));
							TreeHelper.AddDummyNode(child);
							node.Nodes.Add(child);
							DefaultGroup.SetDefaultScanGroupColor(child);
						}
						catch
						{   // Add name to failure list
							failed += "\r\n* " + System.IO.Path.GetFileName(dir) + " folder";
						}
					}
					foreach (string file in Directory.GetFiles(_path, "*" + Ext))
					{
						try
						{
							TreeNode child = MakeNode(new WatchListGroup(file));
							// In the root folder the LSR watch list is pinned to the top;
							// elsewhere files keep directory order.
							if (_root && (child.Text == AppRoot.LSRString))
								node.Nodes.Insert(0, child);
							else
								node.Nodes.Add(child);
							DefaultGroup.SetDefaultScanGroupColor(child);
						}
						catch
						{   // Add name to failure list
							failed += "\r\n* " + System.IO.Path.GetFileName(file);
						}
					}
				}
				catch (Exception ex)
				{   // Directory went away by the time we got to it, or read access is removed by the administrator.
					// Any children added before the failure are dropped so the node does not show
					// a partial listing.
					node.Nodes.Clear();
					MessageBox.Show("This folder could not be opened:\r\n" + ex.Message, Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// Report unexpectedly failed items, but continue and leave the node expanded
				if (failed.Length > 0)
					MessageBox.Show("Some items in this folder could not be loaded:\r\n" + failed, Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Can an action be executed
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties" : return true;
				case "Refresh" : return true;
				case "NewFolder" : return true;
				case "NewWatchList" : return true;
				case "DropSymbols" : return false;
				case "Delete" : return !_root;
				case "Rename" : return !_root;
				// A folder may only be moved under another WatchList folder; null data means no
				// target yet and is allowed.
				case "Move" : return !_root && (data == null || ((TreeNode) data).Tag is WatchListFolder);	// not uderneath a portfolio
				case "NewPortfolio" : return false;	// not used here
				case "Scan" :	return false;
				case "Sort":	return false;
				case "SortByColor": return false;
			};
			return false;
		}

		/// <summary>
		/// Do an action
		/// </summary>
		public override void DoAction(TreeNode node, string action, object data)
		{
			switch (action)
			{
				case "NewFolder": CreateNewFolder(node); break;
				case "NewWatchList": CreateNewWatchList(node, "New WatchList", null); break;
				case "Properties": ShowProperties(); break;
				case "Delete": DeleteFolder(node, (bool) data); break;
				case "Rename": RenameFolder(node, (string) data); break;
				case "Refresh": RefreshFolder(node); break;
				case "Move": MoveFolder(node, (TreeNode) data); break;
				case "CopyFolder": CopyFolder(node, (TreeNode) data); break;
				case "DropSymbols": // drop a group or security list into make a WatchList in the selected folder
					{
						SecurityGroup group = (SecurityGroup) data;
						CreateNewWatchList(node, group.Name, group.GetSecurities());
					}
					break;
			}
		}

		/// <summary>
		/// Call to create a new child folder
		/// </summary>
		private void CreateNewFolder(TreeNode parent)
		{
			CreateNewFolder(parent, "New Folder");
		}

		/// <summary>
		/// Call to create a new child folder with specified name
		/// </summary>
		private void CreateNewFolder(TreeNode parent, string folderName)
		{
			try
			{
				// Expanding first loads the existing children, so the new node is not wiped out
				// later when the dummy node is replaced.
				parent.Expand();
				
				// MakeName picks a name not already among the existing subfolders, so repeated
				// "New Folder" commands do not collide.
				string newName = Path.MakeName(folderName, Directory.GetDirectories(_path));
				string newFolder = System.IO.Path.Combine(_path, newName);
				Directory.CreateDirectory(newFolder);

				// Add new node
				TreeNode node = MakeNode(new WatchListFolder(newFolder));
				TreeHelper.AddTreeNode(parent, node);
				node.EnsureVisible();
				node.TreeView.SelectedNode = node;
				// The new folder enters label editing at once so the user can name it; the rename
				// arrives through the Rename action.
				node.BeginEdit();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Could not create a new folder:\r\n" + ex.Message, Preferences.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		/// <summary>
		/// Call to create a new WatchList, in the specified folder.
		/// </summary>
		public void CreateNewWatchList(TreeNode parent, string name, SecurityList symbols)
		{
			parent.Expand();
			
			// The unique name is checked against existing .wl files, then turned into a file name
			// and given the extension.
			name = Path.MakeName(name, Directory.GetFiles(_path, "*" + Ext));
			string newWLPath = System.IO.Path.Combine(_path, Path.TextToFileName(name) + Ext);

			WatchListGroup.CreateEmptyWatchList(newWLPath);
			// Add new node
			WatchListGroup wlGroup = new WatchListGroup(newWLPath);
			if (symbols != null)
				wlGroup.UpdateSymbolList(symbols);
			TreeNode node = MakeNode(wlGroup);

			// A list named like the LSR list is forced to the top, matching the order OnExpandNode
			// uses in the root.
			TreeHelper.AddTreeNode(parent, node, node.Text == AppRoot.LSRString);
			node.EnsureVisible(); 
			node.TreeView.SelectedNode = node;

			/// Editing the new WatchList caused a problem with the LSR list before that was fixed.
			/// However, editing is necessary if we draged a blank scan grid row contents.
			/// And it isn't necessary if we dragged the row containing the Scan Name.

			if (symbols == null)	// dragged a blank line?
				node.BeginEdit();	// edit so that the user can type a name.
		}
		/// <summary>
		/// Move folder
		/// </summary>
		private void MoveFolder(TreeNode node, TreeNode newParent)
		{
			if (!(newParent.Tag is WatchListFolder))
				throw new ArgumentException("Must drop on to a WatchList folder");

			// make sure we have been expanded, because we want to add folder alphabetically
			WatchListFolder parentGroup = (WatchListFolder) newParent.Tag;
			// Expanding the target first loads its children from disk, so the moved node is
			// inserted among them in order and not lost when the dummy is replaced.
			if (parentGroup != null)
				parentGroup.OnExpandNode(newParent);

			string oldPath = _path;
			try
			{
				string newPath = System.IO.Path.Combine(parentGroup.FolderPath, Path.TextToFileName(_name));
				// The disk move happens first; the tree and _path change only if it succeeds, so a
				// failure leaves both as they were.
				Directory.Move(oldPath, newPath);
				// PathUpdated rewrites this folder's path and every descendant's before _path is
				// set again, since descendants hold paths that begin with the old prefix.
				PathUpdated(node, oldPath, newPath);
				_path = newPath;

				node.Remove();
				TreeHelper.AddTreeNode(newParent, node);
				node.EnsureVisible();
			}
			catch(Exception ex)
			{   // could not move folder underneath itself - cancel the operation by resetting text
				// Resetting the text undoes any label change shown in the tree when the move
				// fails, e.g. moving a folder into its own subfolder.
				node.Text = _name;
				MessageBox.Show("Could not move folder:\r\n" + ex.Message, Preferences.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}

		/// <summary>
		/// Copy a folder
		/// </summary>
		private void CopyFolder(TreeNode sourceNode, TreeNode newParent)
		{
			if (!(newParent.Tag is WatchListFolder) || ! (sourceNode.Tag is WatchListFolder))
				throw new ArgumentException("Must drop on to a WatchList folder");

			CopyNode(sourceNode, newParent);
		}

		/// <summary>
		/// Copy a node and its descendants from one place to another
		/// </summary>
		private void CopyNode(TreeNode sourceNode, TreeNode newParent)
		{
			if (!(newParent.Tag is WatchListFolder))
				return;

			WatchListFolder parentGroup = (WatchListFolder) newParent.Tag;

			if (sourceNode.Tag is WatchListFolder)
			{	// create new folder & recurse on descendants
				string name = Path.MakeName(((WatchListFolder) sourceNode.Tag).Name, 
					Directory.GetDirectories(parentGroup.FolderPath));
				// The copy is found again by name, so the name passed to CreateNewFolder must
				// already be unique; otherwise CreateNewFolder would pick a different one and
				// FindNode would miss it.
				parentGroup.CreateNewFolder(newParent, name);
				TreeNode newNode = TreeUtils.FindNode(newParent, name);
				if (newNode == null)
					return;	// should never happen..

				// recurse on descendants
				((WatchListFolder) sourceNode.Tag).OnExpandNode(sourceNode);
				foreach (TreeNode node in sourceNode.Nodes)
					CopyNode(node, newNode);
			}
			else if (sourceNode.Tag is WatchListGroup)
			{
				// create new WatchList, copy symbols
				WatchListGroup group = (WatchListGroup) sourceNode.Tag;
				string name = Path.MakeName(group.Name, Directory.GetDirectories(parentGroup.FolderPath));
				parentGroup.CreateNewWatchList(newParent, name, group.GetSecurities());
			}
		}

		/// <summary>
		/// Delete the folder
		/// </summary>
		private void DeleteFolder(TreeNode node, bool prompt)
		{
			if (_root)
				return;
			string message = String.Format("Are you sure you want to delete the folder {0}?\r\nThis will also delete any items within this folder", Name);

			if ((!prompt) || MessageBox.Show(message, "Delete Folder", MessageBoxButtons.OKCancel,
				MessageBoxIcon.Question) == DialogResult.OK)
			{
				try
				{
					// The delete is recursive, removing every watch list and subfolder with no
					// further prompt.
					Directory.Delete(_path, true);
					node.Remove();

					// if we are deleting this node and this happens to be the current default, 
					// select another one to be the default.
					if (this == Preferences.DefaultSecurityGroup && SourceManager.DataSource != null)
						Preferences.DefaultSecurityGroup = SourceManager.DataSource.DefaultSecurityGroup;
				}
				catch(Exception ex)
				{
					MessageBox.Show("This folder could not be deleted:\r\n" + ex.Message, Preferences.AppName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Rename the folder
		/// </summary>
		private void RenameFolder(TreeNode node, string newName)
		{
			string oldPath = _path;
			try
			{
				// The renamed folder stays in the same parent directory; only the last path
				// segment changes.
				string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldPath),
					Path.TextToFileName(newName));
				Directory.Move(oldPath, newPath);
				PathUpdated(node, oldPath, newPath);
				_path = newPath;
				_name = newName;
			}
			catch(Exception ex)
			{   // could not rename folder to existing folder name - cancel the operation by resetting text 
				// On failure the tree label goes back to the old name, so tree and disk stay in
				// step.
				node.Text = _name;
				MessageBox.Show("Could not rename folder:\r\n" + ex.Message, Preferences.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}

		/// <summary>
		/// Refresh the node
		/// </summary>
		private void RefreshFolder(TreeNode node)
		{
			// Clearing the children and adding a dummy makes OnExpandNode reload from disk, even
			// for a folder that has become empty.
			node.Collapse();
			node.Nodes.Clear();
			// Added to make expansion work even if the folder is empty.
			TreeHelper.AddDummyNode(node);

			// Since already invalidated, re-expand, so user sees it is refreshed.
			OnExpandNode(node);
			node.Expand();
		}
		/// <summary>
		/// Update paths
		/// </summary>
		public void PathUpdated(TreeNode node, string oldPrefix, string newPrefix)
		{
			// Only groups under the moved or renamed folder are rewritten, e.g. old "C:\WL\A", new
			// "C:\WL\B" turns "C:\WL\A\X" into "C:\WL\B\X". The check is a plain string prefix
			// test.
			if (_path.StartsWith(oldPrefix))
			{
				_path = newPrefix + _path.Substring(oldPrefix.Length);
				foreach (TreeNode child in node.Nodes)
				{
					if (child.Tag is IPathedGroup)
						((IPathedGroup) child.Tag).PathUpdated(child, oldPrefix, newPrefix);
				}
			}
		}

		/// <summary>
		/// Show the WatchList folder's properties
		/// </summary>
		private void ShowProperties()
		{
			// The root flag is passed so the dialog can treat the root folder differently.
			using(FormGeneralProps dlg = new FormGeneralProps(this.Root))
			{
				dlg.Text = "WatchList Folder Properties";
				dlg.Titles = "Folder:";
				dlg.Data = _path;
				dlg.ColorListChanged += new EventHandler(AppRoot.Root.FormMDI.Security_ColorListChanged);
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}
		/// <summary>
		/// Add a node in sorted order
		/// </summary>
		public void AddTreeNode(TreeNode parent, TreeNode newNode)
		{
			// Nodes go in sorted order by default; only the LSR list is put at the top.
			AddTreeNode(parent, newNode, false); // add the WatchList Nodes in the same order as WatchLists folder.
		}
		/// <summary>
		/// Add a node, which defaults to alphabetical order, but can be forced to the top.
		/// </summary>
		public void AddTreeNode(TreeNode parent, TreeNode newNode, bool atTop)
		{
			TreeHelper.AddTreeNode(parent, newNode, atTop);

			// Set the default scan scope color. Color it.
			DefaultGroup.SetDefaultScanGroupColor(newNode);
		}
		#endregion

	}
}
