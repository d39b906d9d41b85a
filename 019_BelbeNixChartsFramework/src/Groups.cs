/*
 * Defines three kinds of security group that appear as folders in a WinForms tree: lists of index
 * members, a hierarchy of other-security lists, and a hierarchy of industry codes. Each kind has a
 * root folder made by CreateRootNode. The root holds no securities and carries a placeholder
 * child, so the tree shows it as expandable, and its children are filled in by OnExpandNode when
 * it is first opened. Member securities are read from database tables through BullStore and kept
 * in a per-instance list that later calls reuse. The two hierarchical kinds read every group and
 * every membership row in one pass, hang each group under its parent, prune the result, and
 * pre-fill the lists of the groups they create. Groups persist through both binary serialization
 * and XML, keeping only the identifying code and rebuilding the rest.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;

using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.ChartsFramework.Data;
namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// A folder of index members. With a null index it is the root that lists indices; otherwise it
	/// lists the securities that make up one index.
	/// </summary>
	[Serializable]
	public class IndexCompositionGroup : SecurityGroup, ISerializable
	{
		public IndexCompositionGroup(string index)
		{
			Init(index);
		}

		/// <summary>
		/// Only the symbol attribute is read; the name written by Serialize is ignored and rebuilt
		/// by Init. A missing attribute leaves s null, which gives the root folder.
		/// </summary>
		public IndexCompositionGroup(XmlReader reader)
		{
			string s = null;
			if (reader.MoveToAttribute("symbol"))
			{
				s = reader.Value;
			}
			Init(s);
		}

		/// <summary>
		/// Sets all derived state from the index symbol alone, which is why both constructors and
		/// the deserialization constructor share it. It also drops any cached member list, so the
		/// list is reloaded for the new index.
		/// </summary>
		private void Init(string index)
		{
			_index = index;
			_root = index == null;
			_symbols = null;
			if (_root)
			{
				_name = "Index Composition";
			}
			else
			{
				Security tmp = new GenericSecurity(index);
				// When the security lookup yields an empty name, the raw symbol is shown instead.
				string s = tmp.Name == "" ? index : tmp.Name;
				// Index symbols ending in "J" are taken to be named "S&P/ASX 200 ...". That prefix
				// is cut off and any trailing " (code)" is dropped for display. A name without
				// that prefix is kept whole.
				if (index.EndsWith("J"))
				{
					s = s.StartsWith("S&P/ASX 200 ", StringComparison.Ordinal) ? s.Substring("S&P/ASX 200 ".Length) : s;
					// Check for charting code
					int codeStartPos = s.IndexOf(" (");
					if (codeStartPos != -1)
					{
						s = s.Substring(0, codeStartPos);
					}
				}
				_name = s;
			}
		}

		public static TreeNode CreateRootNode()
		{
			TreeNode node = new TreeNode();
			// The cast picks the string constructor; a bare null would match both the string and
			// the XmlReader constructors and would not compile.
			node.Tag = new IndexCompositionGroup((string)null);

			// The placeholder child makes the node show an expand button; OnExpandNode detects it
			// and replaces it with the real children.
			TreeHelper.AddDummyNode(node);
			return node;
		}

		/// <summary>
		/// _name and _symbols are marked NonSerialized, so after the stored fields are restored,
		/// Init(_index) recomputes the name and resets the list.
		/// </summary>
		protected IndexCompositionGroup(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(IndexCompositionGroup));
			Init(_index);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(IndexCompositionGroup));
		}

		/// <summary>
		/// Two groups match when both the index and the root flag agree; the root has a null index,
		/// so it matches only another root.
		/// </summary>
		public override bool Equivalent(SecurityGroup group)
		{
			IndexCompositionGroup g = group as IndexCompositionGroup;
			if (g == null)
			{
				return false;
			}
			return (_index == g._index && _root == g._root);
		}

		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("IndexComposition");
			if (_index != null)
			{
				writer.WriteAttributeString("symbol", _index);
			}
			writer.WriteAttributeString("name", _name);
			writer.WriteEndElement();
		}

		public override string Name { get { return _name; } }

		public override int ImageIndex { get { return 2; } }
		public override bool SupportsCurrentSource { get { return SourceManager.Source == Data.Source.CydeTo; } }

		/// <summary>
		/// The root returns null, which ShowProperties treats as having no list. The list is
		/// assigned before the query runs, so if the query throws, the empty or partly filled list
		/// stays cached and later calls return it without another attempt. Members come back sorted
		/// by symbol, with trailing padding trimmed.
		/// </summary>
		public override SecurityList GetSecurities()
		{
			if (_root)
			{
				return null;
			}
			if (_symbols == null)
			{
				_symbols = new SecurityList();
				try
				{
					using (IDbConnection conn = BullStore.CreateConnection(""))
					{
						using (IDbCommand cmd = conn.CreateCommand())
						{
							conn.Open();
							cmd.CommandText = "SELECT [Symbol] FROM [Index_Composition] WHERE [Index]=@index ORDER BY [Symbol]";
							BullStore.AddParam(cmd, "@index", DbType.String, _index);
							using (IDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									Security security = new GenericSecurity(reader.GetString(0).TrimEnd());
									_symbols.Add(security);
								}
							}
						}
					}
				}
				catch
				{
					MessageBox.Show("This index list could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			return _symbols;
		}

		/// <summary>
		/// Lists index codes from the composition table, split by whether a code ends in "J". isASX
		/// is true only on the XJO node, so the root (null index) shows the codes not ending in J,
		/// and XJO shows the codes that do. Example: codes "ABC", "XJO" and "XDJ" give root
		/// children ABC and XJO, and XJO gets the child XDJ. Only the XJO child receives a
		/// placeholder, so it is the only index node that can expand.
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
			if (TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				bool isASX = _index == "XJO";
				try
				{
					using (IDbConnection conn = BullStore.CreateConnection(""))
					{
						using (IDbCommand cmd = conn.CreateCommand())
						{
							conn.Open();
							cmd.CommandText = "SELECT DISTINCT [Index] FROM [Index_Composition] ORDER BY [Index]";
							using (IDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									string name = reader.GetString(0).TrimEnd();
									if (name.EndsWith("J") == isASX)
									{
										TreeNode newNode = MakeNode(new IndexCompositionGroup(name));
										if (name == "XJO")
										{
											TreeHelper.AddDummyNode(newNode);
										}
										node.Nodes.Add(newNode);
										DefaultGroup.SetDefaultScanGroupColor(newNode);
									}
								}
							}
						}
					}
				}
				catch
				{
					MessageBox.Show("The indices list could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Properties and Scan share one case; they, and Sort, are allowed only on a non-root
		/// index.
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties":
				case "Scan": return (!_root);
				case "Sort": return (!_root);
				case "SortByColor": return false;
				default: return false;
			}
		}

		public override void DoAction(TreeNode node, string action, object data)
		{
			if (action == "Properties")
			{
				ShowProperties();
			}
		}

		/// <summary>
		/// Returns silently for the root, where GetSecurities gives null. The Name line looks the
		/// security up again instead of using _name, so it shows the full name without the trimming
		/// done in Init.
		/// </summary>
		private void ShowProperties()
		{
			SecurityList symbols = GetSecurities();
			if (symbols == null)
			{
				return;
			}
			using (FormGeneralProps dlg = new FormGeneralProps())
			{
				dlg.Text = "Index Composition Properties";
				dlg.Titles = "Name:\r\nIndex Symbol:\r\nSecurities:";
				dlg.Data = string.Format("{0}\r\n{1}\r\n{2}"
					, new GenericSecurity(_index).Name, _index, symbols.Count);
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}

		/// <summary>
		/// True only when the group was built with a null index; in that case _name is fixed and no
		/// securities are loaded.
		/// </summary>
		private bool _root;
		private string _index;
		[NonSerialized]
		private string _name;
		/// <summary>
		/// Filled lazily by GetSecurities; null means not loaded yet.
		/// </summary>
		[NonSerialized]
		private SecurityList _symbols;
	}

	/// <summary>
	/// A folder in a tree of other-security groups. A null id marks the root, which owns the whole
	/// tree built by BuildSubGroups.
	/// </summary>
	[Serializable]
	public class OtherSecGroup : SecurityGroup, ISerializable
	{
		public OtherSecGroup(string otherSecID, string name)
		{
			_otherSecID = otherSecID;
			_root = (otherSecID == null);
			_name = name;
		}

		/// <summary>
		/// Starts as the root and becomes a child only if an othersec attribute is present. A child
		/// with no name attribute falls back to "Other", and unknown attributes are skipped.
		/// </summary>
		public OtherSecGroup(XmlReader reader)
		{
			_otherSecID = "";
			_root = true;
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "othersec":
						_otherSecID = reader.Value;
						_root = false;
						break;
					case "name":
						_name = reader.Value;
						break;
				}
			}
			if (_root)
			{
				_name = "Other";
			}
			else
			{
				if (_name == null)
				{
					_name = "Other";
				}
			}
		}

		public static TreeNode CreateRootNode()
		{
			TreeNode node = new TreeNode();
			node.Tag = new OtherSecGroup(null, "Other Lists");
			TreeHelper.AddDummyNode(node);
			return node;
		}

		/// <summary>
		/// _root is NonSerialized, so it is recomputed from the restored id.
		/// </summary>
		protected OtherSecGroup(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(OtherSecGroup));
			_root = _otherSecID == null;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(OtherSecGroup));
		}

		/// <summary>
		/// The root writes an empty element; reading that back with the XmlReader constructor
		/// yields a root again, because no othersec attribute is present.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("OtherSec");
			if (!_root)
			{
				writer.WriteAttributeString("othersec", _otherSecID);
				writer.WriteAttributeString("name", _name);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Compares only the ids, so two groups with the same id but different names count as the
		/// same group.
		/// </summary>
		public override bool Equivalent(SecurityGroup group)
		{
			OtherSecGroup g = group as OtherSecGroup;
			if (g == null)
			{
				return false;
			}
			return (_otherSecID == g._otherSecID);
		}

		public override string Name { get { return _name; } }

		public override int ImageIndex { get { return 11; } }
		public override bool SupportsCurrentSource { get { return SourceManager.Source == Data.Source.CydeTo; } }

		/// <summary>
		/// Follows the same lazy pattern as the index group. A list pre-filled by BuildSubGroups is
		/// returned as is, a null list triggers one query, and a failed query leaves its partial
		/// list cached.
		/// </summary>
		public override SecurityList GetSecurities()
		{
			if (_root)
			{
				return null;
			}
			if (_symbols == null)
			{
				_symbols = new SecurityList();
				try
				{
					using (IDbConnection conn = BullStore.CreateConnection(""))
					{
						using (IDbCommand cmd = conn.CreateCommand())
						{
							conn.Open();
							cmd.CommandText = "SELECT [Symbol] FROM [Other_Sec_Composition] WHERE OtherSecID = @OtherSecID";
							BullStore.AddParam(cmd, "@OtherSecID", DbType.String, _otherSecID);
							using (IDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									Security security = new GenericSecurity(reader.GetString(0).TrimEnd());
									_symbols.Add(security);
								}
							}
						}
					}
				}
				catch
				{
					MessageBox.Show("This industry group could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			return _symbols;
		}

		/// <summary>
		/// Discards the cached tree and rebuilds it. The placeholder must be re-added before
		/// OnExpandNode is called, because OnExpandNode does nothing on a node that lacks one.
		/// CanDoAction offers this only on the root.
		/// </summary>
		private void RefreshFolder(TreeNode node)
		{
			node.Collapse();
			node.Nodes.Clear();

			if (_subGroups != null)
			{
				_subGroups.Clear();
			}
			
			_subGroups = null;

			TreeHelper.AddDummyNode(node);
			OnExpandNode(node);

			node.Expand();
		}

		/// <summary>
		/// Sub-groups are built once, on the first expansion of the folder that owns them. Children
		/// built by BuildSubGroups already have their SubGroups set, so expanding one just turns
		/// those into nodes. A child gets a placeholder only if it has sub-groups of its own, so
		/// leaf groups show no expand button.
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
			if (TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				try
				{
					if (_subGroups == null)
					{
						BuildSubGroups();
					}
				}
				catch (Exception)
				{
					MessageBox.Show("The industry groups list could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				// If BuildSubGroups returned early for a non-CydeTo source, _subGroups is null
				// here and the loop throws.
				foreach (OtherSecGroup group in _subGroups)
				{
					TreeNode newNode = MakeNode(group);
					if (group.SubGroups != null && group.SubGroups.Count > 0)
					{
						TreeHelper.AddDummyNode(newNode);
					}
					node.Nodes.Add(newNode);

					DefaultGroup.SetDefaultScanGroupColor(newNode);
				}
			}
		}

		/// <summary>
		/// Refresh works the opposite way from the other actions: it is allowed only on the root.
		/// </summary>
		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties": if (_root) return false; return true;
				case "Scan": if (_root) return false; return true;
				case "Sort": if (_root) return false; return true;
				case "SortByColor": return false;
				case "Refresh": return _root;
			}
			return false;
		}

		public override void DoAction(TreeNode node, string action, object data)
		{
			switch (action)
			{
				case "Properties":
					ShowProperties();
					break;
				case "Refresh":
					RefreshFolder(node);
					break;
			}
		}

		/// <summary>
		/// These accessors let BuildSubGroups and TrimTree set the fields of other instances of
		/// this class while the tree is being built.
		/// </summary>
		private ArrayList SubGroups { get { return _subGroups; } set { _subGroups = value; } }
		private SecurityList SymbolList { get { return _symbols; } set { _symbols = value; } }

		/// <summary>
		/// Does nothing unless the data source is a CydeToDataSource. It works in two passes over
		/// one open connection: first it makes a group for each row of the groups table, then it
		/// assigns member securities to groups, and finally TrimTree prunes the result. Exceptions,
		/// including database errors, propagate to OnExpandNode, which reports them.
		/// </summary>
		private void BuildSubGroups()
		{
			if (SourceManager.DataSource is CydeToDataSource == false)
			{
				return;
			}

			_subGroups = new ArrayList();

			// First build a flat list of all groups
			Hashtable nodes = new Hashtable();

			using (IDbConnection conn = BullStore.CreateConnection(""))
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{
					using (IDbCommand cmdGroups = conn.CreateCommand())
					{
						conn.Open();
						cmd.CommandText = "SELECT OtherSecID, Name,ParentID FROM Other_Sec_Groups ORDER BY OtherSecID";
						using (IDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								string othersecid = reader["OtherSecID"].ToString().TrimEnd();
								string name = reader["Name"].ToString().TrimEnd();
								string parentId = reader["ParentID"].ToString().TrimEnd();
								OtherSecGroup node = new OtherSecGroup(othersecid, name);
								// Construct the sub-group array that will be used to build the UI tree
								// and place it off this node for the next code segement.
								node.SubGroups = new ArrayList();

								// A parent is found only if its row has already been read. Rows
								// arrive in OtherSecID order, so a parent whose id sorts after the
								// child is not yet in nodes, and the child is hung under this root
								// instead.
								OtherSecGroup parent = FindParent(nodes, parentId, this);

								// Hashtable.Add throws on a repeated id, which aborts the build
								// and shows the load error.
								nodes.Add(othersecid, node);
								parent.SubGroups.Add(node);
							}
						}

						SecurityList symbols = null;
						string prev = null;

						// Rows are ordered by group id, so each group's members arrive as one run;
						// a new SecurityList is started each time the id changes.
						cmdGroups.CommandText = "SELECT [Symbol],[OtherSecID] FROM Other_Sec_Composition WHERE [OtherSecID] IS NOT NULL ORDER BY [OtherSecID]";
						using (IDataReader reader = cmdGroups.ExecuteReader())
						{
							while (reader.Read())
							{
								string symbolCode = reader["Symbol"].ToString().TrimEnd();
								string otherSecID = reader["OtherSecID"].ToString().TrimEnd();
								if (otherSecID != prev)
								{
									// New Other Group
									prev = otherSecID;
									symbols = new SecurityList();

									OtherSecGroup gp;
									if (nodes.Contains(otherSecID))
									{
										gp = (OtherSecGroup)nodes[otherSecID];
									}
									else
									{
										// At this point otherSecID is not in nodes, so FindParent
										// falls back to this, and the generated "Other (id)" group
										// is attached to the root.
										OtherSecGroup parent = FindParent(nodes, otherSecID, this);
										gp = new OtherSecGroup(otherSecID, "Other (" + otherSecID + ")");

										// Construct the sub-group array that will be used to build the UI tree
										// and place it off this node for the next code segement.
										gp.SubGroups = new ArrayList();
										parent.SubGroups.Add(gp);
										nodes.Add(otherSecID, gp);
									}

									// Setting the list here also caches it for that group's
									// GetSecurities, so opening the group later does not query
									// again.
									gp.SymbolList = symbols;
								}

								Security security = new GenericSecurity(symbolCode);
								symbols.Add(security);
							}
						}
					}
				}
			}

			// Now walk the tree removing dead-ends and flatening out
			TrimTree(this, new ArrayList());
		}

		/// <summary>
		/// Looks up the exact id and returns defaultResult when the id is unknown.
		/// </summary>
		private OtherSecGroup FindParent(Hashtable nodes, string othersecid, OtherSecGroup defaultResult)
		{
			if (nodes.Contains(othersecid))
			{
				return (OtherSecGroup)nodes[othersecid];
			}
			else
			{
				return defaultResult;
			}
		}

		/// <summary>
		/// Works post-order: children are trimmed first, so their emptiness is final before the
		/// parent checks them. Leaves with no sub-groups and no member list are removed through a
		/// separate list, because the ArrayList cannot be changed while it is being enumerated. The
		/// deletions list is shared across the recursion but is cleared here only after the
		/// recursive calls return, so no level sees another level's entries.
		/// </summary>
		private void TrimTree(OtherSecGroup node, ArrayList deletions)
		{
			foreach (OtherSecGroup branch in node.SubGroups)
			{
				TrimTree(branch, deletions);
			}

			deletions.Clear();
			foreach (OtherSecGroup branch in node.SubGroups)
			{
				if (branch.SubGroups.Count == 0 && branch.SymbolList == null)
				{
					deletions.Add(branch);
				}
			}

			foreach (OtherSecGroup branch in deletions)
			{
				node.SubGroups.Remove(branch);
			}

			// A folder with no members of its own and a single childless child takes over that
			// child's members when the child is a generated "Other (...)" group or has the same
			// name. This keeps the tree from showing a folder that holds just one list.
			if (node.SubGroups.Count == 1 && node.SymbolList == null)
			{
				OtherSecGroup other = (OtherSecGroup)node.SubGroups[0];
				if (other.SubGroups.Count == 0) // No sub-groups
				{
					if (other.Name.StartsWith("Other (") || other.Name == node.Name)
					{
						node.SymbolList = other.SymbolList;
						node.SubGroups.Remove(other);
					}
				}
			}
		}

		/// <summary>
		/// Returns silently for the root. The level follows the id length: an id of length 4 shows
		/// "Industry Group", and any length other than 2, 4, 6 or 8 shows "Unknown".
		/// </summary>
		private void ShowProperties()
		{
			SecurityList symbols = GetSecurities();
			if (symbols == null)
			{
				return;
			}
			// Find out what kind of "other sec" group this is
			string organisation = "Unknown";
			int len = _otherSecID.Length;
			switch (len)
			{
				case 2:
					organisation = "Sector";
					break;
				case 4:
					organisation = "Industry Group";
					break;
				case 6:
					organisation = "Industry";
					break;
				case 8:
					organisation = "Sub Industry";
					break;
			}

			using (FormGeneralProps dlg = new FormGeneralProps())
			{
				dlg.Text = "GICS Industry Properties";
				dlg.Titles = "Name:\r\nCode:\r\nLevel:\r\nSecurities:";
				dlg.Data = string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", _name, _otherSecID, organisation, symbols.Count);
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}

		/// <summary>
		/// Identifies the group in both the groups table and the composition table; null only for
		/// the root.
		/// </summary>
		private string _otherSecID;
		private string _name;
		[NonSerialized]
		private bool _root;
		[NonSerialized]
		private SecurityList _symbols;
		/// <summary>
		/// Children built by BuildSubGroups; null until the first expansion, and null again after
		/// RefreshFolder.
		/// </summary>
		[NonSerialized]
		private ArrayList _subGroups;
	}

	/// <summary>
	/// A folder for an industry code, where a code's prefixes are its ancestors; a null code marks
	/// the root.
	/// </summary>
	[Serializable]
	public class IndustryGroup : SecurityGroup, ISerializable
	{
		public IndustryGroup(string industryID, string name)
		{
			_industryID = industryID;
			_root = (industryID == null);
			_name = name;
		}

		/// <summary>
		/// Follows the same attribute rules as OtherSecGroup, except that a child with no name
		/// falls back to "Industry" plus its code.
		/// </summary>
		public IndustryGroup(XmlReader reader)
		{
			_industryID = "";
			_root = true;
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "industry":
						_industryID = reader.Value;
						_root = false;
						break;
					case "name":
						_name = reader.Value;
						break;
				}
			}
			if (_root)
			{
				_name = "Industry Groups";
			}
			else
			{
				if (_name == null)
				{
					_name = "Industry " + _industryID;
				}
			}
		}

		public static TreeNode CreateRootNode()
		{
			TreeNode node = new TreeNode();
			node.Tag = new IndustryGroup(null, "Industry Groups");
			TreeHelper.AddDummyNode(node);
			return node;
		}

		protected IndustryGroup(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(IndustryGroup));
			_root = _industryID == null;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(IndustryGroup));
		}

		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("IndustryGroup");
			if (!_root)
			{
				writer.WriteAttributeString("industry", _industryID);
				writer.WriteAttributeString("name", _name);
			}
			writer.WriteEndElement();
		}

		public override bool Equivalent(SecurityGroup group)
		{
			IndustryGroup g = group as IndustryGroup;
			if (g == null)
			{
				return false;
			}
			return (_industryID == g._industryID);
		}

		public override string Name { get { return _name; } }

		public override int ImageIndex { get { return 3; } }
		public override bool SupportsCurrentSource { get { return SourceManager.Source == Data.Source.CydeTo; } }

		public override SecurityList GetSecurities()
		{
			if (_root)
			{
				return null;
			}
			if (_symbols == null)
			{
				_symbols = new SecurityList();
				try
				{
					using (IDbConnection conn = BullStore.CreateConnection(""))
					{
						using (IDbCommand cmd = conn.CreateCommand())
						{
							conn.Open();
							cmd.CommandText =
								"SELECT [Symbol] FROM [Securities] WHERE substr(IndustryID,1,@len) = @industryID";
							BullStore.AddParam(cmd, "@len", DbType.Int32, _industryID.Length);
							BullStore.AddParam(cmd, "@industryID", DbType.String, _industryID);
							using (IDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									Security security = new GenericSecurity(reader.GetString(0).TrimEnd());
									_symbols.Add(security);
								}
							}
						}
					}
				}
				catch
				{
					MessageBox.Show("This industry group could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			return _symbols;
		}

		/// <summary>
		/// Works as in OtherSecGroup: the tree is built once, on the root's first expansion, and
		/// each child carries its own pre-built SubGroups.
		/// </summary>
		public override void OnExpandNode(TreeNode node)
		{
			if (TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				try
				{
					if (_subGroups == null)
					{
						BuildSubGroups();
					}
				}
				catch
				{
					MessageBox.Show("The industry groups list could not be loaded." + "\r\n" + "Try reloading your data tables.",
						Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				foreach (IndustryGroup group in _subGroups)
				{
					TreeNode newNode = MakeNode(group);
					if (group.SubGroups != null && group.SubGroups.Count > 0)
					{
						TreeHelper.AddDummyNode(newNode);
					}
					node.Nodes.Add(newNode);

					DefaultGroup.SetDefaultScanGroupColor(newNode);
				}
			}
		}

		public override bool CanDoAction(string action, object data)
		{
			switch (action)
			{
				case "Properties":
				case "Scan": return (!_root);
				case "Sort": return (!_root);
				case "SortByColor": return false;
			}
			return false;
		}

		public override void DoAction(TreeNode node, string action, object data)
		{
			if (action == "Properties")
			{
				ShowProperties();
			}
		}

		private ArrayList SubGroups { get { return _subGroups; } set { _subGroups = value; } }
		private SecurityList SymbolList { get { return _symbols; } set { _symbols = value; } }

		private void BuildSubGroups()
		{
			if (SourceManager.DataSource is CydeToDataSource == false)
			{
				return;
			}

			_subGroups = new ArrayList();

			// First build a flat list of all groups
			Hashtable nodes = new Hashtable();

			using (IDbConnection conn = BullStore.CreateConnection(""))
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{
					using (IDbCommand cmdGroups = conn.CreateCommand())
					{
						conn.Open();
						// Sorting by length first places every code after all of its shorter
						// prefixes, so FindParent can always find an ancestor that exists in the
						// table.
						cmd.CommandText = "SELECT IndustryID, Name FROM Industry_Groups ORDER BY Length(IndustryID),IndustryID";
						using (IDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								string code = reader.GetString(0).TrimEnd();
								string name = reader.GetString(1).TrimEnd();

								IndustryGroup node = new IndustryGroup(code, name);
								// Construct the sub-group array that will be used to build the UI tree
								// and place it off this node for the next code segement.
								node.SubGroups = new ArrayList();

								// The parent is the longest proper prefix already in nodes; a code
								// with no such prefix goes under the root.
								IndustryGroup parent = FindParent(nodes, code, this);

								nodes.Add(code, node);
								parent.SubGroups.Add(node);
							}
						}

						SecurityList symbols = null;
						string prev = null;

						// Ordering by code gathers each code's securities into one run. A code
						// that is not in the groups table gets a generated "Other (code)" group
						// under its nearest prefix.
						cmdGroups.CommandText = "SELECT [Symbol],[IndustryID] FROM Securities WHERE [IndustryID] IS NOT NULL ORDER BY [IndustryID]";
						using (IDataReader reader = cmdGroups.ExecuteReader())
						{
							while (reader.Read())
							{
								string symbolCode = reader.GetString(0).TrimEnd();
								string industry = reader.GetString(1).TrimEnd();
								if (industry != prev)
								{
									// New Industry Group
									prev = industry;
									symbols = new SecurityList();

									IndustryGroup gp;
									if (nodes.Contains(industry))
									{
										gp = (IndustryGroup)nodes[industry];
									}
									else
									{
										IndustryGroup parent = FindParent(nodes, industry, this);
										gp = new IndustryGroup(industry, "Other (" + industry + ")");

										// Construct the sub-group array that will be used to build the UI tree
										// and place it off this node for the next code segement.
										gp.SubGroups = new ArrayList();
										parent.SubGroups.Add(gp);
										nodes.Add(industry, gp);
									}

									// As in OtherSecGroup, this pre-filled list becomes what
									// GetSecurities returns for the group, and it holds only the
									// securities whose code equals this one exactly.
									gp.SymbolList = symbols;
								}

								Security security = new GenericSecurity(symbolCode);
								symbols.Add(security);
							}
						}
					}
				}
			}

			// Now walk the tree removing dead-ends and flatening out
			TrimTree(this, new ArrayList());
		}

		/// <summary>
		/// Tries prefixes from longest to shortest, never the whole code. Example: "101020" tries
		/// "10102", "1010", "101", "10" and "1", and returns the first one present; if none is
		/// present it returns defaultResult. An empty code skips the loop.
		/// </summary>
		private IndustryGroup FindParent(Hashtable nodes, string indID, IndustryGroup defaultResult)
		{
			for (int n = indID.Length - 1; n >= 1; --n)
			{
				string code = indID.Substring(0, n);
				if (nodes.Contains(code))
				{
					return (IndustryGroup)nodes[code];
				}
			}
			return defaultResult;
		}

		/// <summary>
		/// Applies the same pruning as OtherSecGroup.TrimTree to the industry tree, including the
		/// root itself.
		/// </summary>
		private void TrimTree(IndustryGroup node, ArrayList deletions)
		{
			foreach (IndustryGroup branch in node.SubGroups)
			{
				TrimTree(branch, deletions);
			}

			deletions.Clear();
			foreach (IndustryGroup branch in node.SubGroups)
			{
				if (branch.SubGroups.Count == 0 && branch.SymbolList == null)
				{
					deletions.Add(branch);
				}
			}

			foreach (IndustryGroup branch in deletions)
			{
				node.SubGroups.Remove(branch);
			}

			if (node.SubGroups.Count == 1 && node.SymbolList == null)
			{
				IndustryGroup other = (IndustryGroup)node.SubGroups[0];
				if (other.SubGroups.Count == 0) // No sub-groups
				{
					if (other.Name.StartsWith("Other (") || other.Name == node.Name)
					{
						node.SymbolList = other.SymbolList;
						node.SubGroups.Remove(other);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same level-by-length mapping as OtherSecGroup; for example, a code of length 6
		/// shows "Industry".
		/// </summary>
		private void ShowProperties()
		{
			SecurityList symbols = GetSecurities();
			if (symbols == null)
			{
				return;
			}
			// Find out what level this group is
			string organisation = "Unknown";
			int len = _industryID.Length;
			switch (len)
			{
				case 2:
					organisation = "Sector";
					break;
				case 4:
					organisation = "Industry Group";
					break;
				case 6:
					organisation = "Industry";
					break;
				case 8:
					organisation = "Sub Industry";
					break;
			}

			using (FormGeneralProps dlg = new FormGeneralProps())
			{
				dlg.Text = "GICS Industry Properties";
				dlg.Titles = "Name:\r\nCode:\r\nLevel:\r\nSecurities:";
				dlg.Data = string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", _name, _industryID, organisation, symbols.Count);
				dlg.ShowDialog(AppRoot.Root.FormMDI);
			}
		}

		/// <summary>
		/// A code whose length gives its level and whose prefixes give its ancestors; null only for
		/// the root.
		/// </summary>
		private string _industryID;
		private string _name;
		[NonSerialized]
		private bool _root;
		[NonSerialized]
		private SecurityList _symbols;
		[NonSerialized]
		private ArrayList _subGroups;
	}
}
