/*
 * Supplies three kinds of group for the securities tree. OtherGroup has a root whose children are
 * one per database file listed by DButils; each child reads its symbols from that database's
 * Securities table and prefixes them with its own name. PortfolioWatchListFolder is the root of
 * the portfolio groups: expanding it lists the portfolios of the current source, and its
 * NewPortfolio action creates one under a free name and starts an in-place rename.
 * PortfolioWatchListGroup stands for one portfolio and reads its symbols from P_Transactions on
 * every call. Each type writes itself as an XML element and supports binary serialization through
 * the shared helper.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Xml;

using PortfolioManager.Core.Model;

using BelbeNix.BullCharts;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;

using WindowsSerializer = BelbeNix.Utils.Serialization;

namespace BelbeNix.ChartsFramework
{
    [Serializable()]
    public class OtherGroup : SecurityGroup, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Marks the top node, which lists databases and has no securities of its own.
        /// </summary>
        private bool _root;
        /// <summary>
        /// Set only by the XML constructor, to int.MinValue when no secType attribute is given.
        /// Groups made from a name keep 0.
        /// </summary>
        private int _secType;
        /// <summary>
        /// Filled by the first GetSecurities call on a child group. It stays null for the root and
        /// for a group named Other.
        /// </summary>
        [NonSerialized()]
        private SecurityList _securities;
        private string _name;

        /// <summary>
        /// Makes a child group with _secType 0 and _root false. CreateRootNode sets _root
        /// afterwards through its initializer.
        /// </summary>
        public OtherGroup(string name)
        {
            _name = name;
        }

        /// <summary>
        /// A secType attribute makes the group a child. Without one the group is the root, and any
        /// name attribute is replaced by "Security Types". A child with no name gets one from its
        /// number, e.g. secType 7 gives "Security type 7". XmlConvert.ToInt32 throws
        /// FormatException on a non-integer value.
        /// </summary>
        public OtherGroup(XmlReader reader)
        {
            _secType = int.MinValue;
            _root = true;

            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "secType":
                        _secType = XmlConvert.ToInt32(reader.Value);
                        _root = false;
                        break;

                    case "name":
                        _name = reader.Value;
                        break;
                }
            }

            if (_root)
            {
                _name = "Security Types";
            }
            else
            {
                if (_name == null)
                {
                    _name = "Security type " + _secType;
                }
            }
        }

        /// <summary>
        /// The root is named "Databases" here, while the XML constructor names a root "Security
        /// Types". The dummy child makes the first expansion list the databases.
        /// </summary>
        public new static System.Windows.Forms.TreeNode CreateRootNode()
        {
            var node = new System.Windows.Forms.TreeNode
                           {Tag = new OtherGroup("Databases") {_root = true}};
            TreeHelper.AddDummyNode(node);
            return node;
        }

        protected OtherGroup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            WindowsSerializer.DeSerialize(this, info, context, typeof(OtherGroup));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            WindowsSerializer.Serialize(this, info, context, typeof(OtherGroup));
        }
        /// <summary>
        /// The root writes a bare Other element, which the XML constructor reads back as the root
        /// because it has no secType. A child writes both its number and its name.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Other");

            if (!_root)
            {
                writer.WriteAttributeString("secType", _secType.ToString());
                writer.WriteAttributeString("name", _name);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// E.g. two roots are equivalent whatever their names, while two children with _secType 0
        /// match only when their names match.
        /// </summary>
        public override bool Equivalent(SecurityGroup group)
        {
            var other = group as OtherGroup;
            if (other == null)
            {
                return false;
            }

            // Identity is the type number plus the root flag; names are compared only for child groups.
            return _secType == other._secType && _root == other._root && (_root || _name == other._name);
        }

        public override string Name => _name;

        public override int ImageIndex => 10;

        public override bool SupportsCurrentSource => SourceManager.Source == Source.CydeTo;

        /// <summary>
        /// Returns null for the root and for a group named Other, so there is no list to show or
        /// scan. The list is created before the query and cached. On a failure the rows read so far
        /// stay cached, and the message appears once per instance.
        /// </summary>
        public override SecurityList GetSecurities()
        {
            if (_name == "Other")
            {
                return null;
            }

            if (_root)
            {
                return null;
            }

            if (_securities == null)
            {
                _securities = new SecurityList();
                try
                {
                    using (IDbConnection conn = BullStore.CreateConnection(_name + "."))
                    {
                        using (IDbCommand cmd = conn.CreateCommand())
                        {
                            conn.Open();
                            cmd.CommandText = "SELECT [Symbol] FROM [Securities]  ORDER BY [Symbol]";
                            using (IDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // Trailing blanks are trimmed and the group name is prefixed.
                                    // E.g. group "Futures" and stored "XYZ  " give "Futures.XYZ".
                                    string symbol = dr.GetString(0).TrimEnd();
                                    _securities.Add(new GenericSecurity(_name + "." + symbol));
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("This security type could not be loaded.\r\nTry reloading your data tables.", Preferences.AppName,
                                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }

            return _securities;
        }

        /// <summary>
        /// The dummy is removed before listing. A failure therefore leaves whatever children were
        /// added so far, and no later expansion retries. Each child is named by its file name
        /// without extension, e.g. "C:\db\Futures.sqlite" gives "Futures".
        /// </summary>
        public override void OnExpandNode(System.Windows.Forms.TreeNode node)
        {
            if (TreeHelper.HasDummyNode(node))
            {
                node.Nodes.Clear();
                try
                {
                    foreach (var db in DButils.getOtherSqlitePathList())
                    {
                        var otherNode = MakeNode(new OtherGroup(Path.GetFileNameWithoutExtension(db)));
                        node.Nodes.Add(otherNode);
                        DefaultGroup.SetDefaultScanGroupColor(otherNode);
                    }
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("The security type list could not be loaded.\r\nTry reloading your data tables.", Preferences.AppName,
                                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// The securities load first, which may query the database and show its error message. For
        /// the root GetSecurities returns null, so every action is unavailable there. For a child,
        /// Properties, Scan and Sort need at least one security.
        /// </summary>
        public override bool CanDoAction(string action, object data)
        {
            if (_securities == null)
            {
                GetSecurities();
            }

            switch (action)
            {
                case "Properties":
                case "Scan":
                    if (_securities != null)
                    {
                        return _securities.Count > 0;
                    }

                    break;

                case "Sort":
                    if (_securities != null)
                    {
                        return _securities.Count > 0;
                    }

                    break;

                case "SortByColor":
                    return false;

                default:
                    return false;
            }

            return false;
        }

        public override void DoAction(System.Windows.Forms.TreeNode node, string action, object data)
        {
            switch (action)
            {
                case "Properties":
                    ShowProperties();
                    break;
            }
        }

        /// <summary>
        /// For children made by OnExpandNode the type number shown is 0, since only the XML
        /// constructor sets it.
        /// </summary>
        private void ShowProperties()
        {
            var securities = GetSecurities();
            if (securities == null)
            {
                return;
            }

            using (var dlg = new FormGeneralProps())
            {
                dlg.Text = "Security Type Properties";
                dlg.Titles = "Name:\r\n" + "Type number:\r\n" + "Securities:";
                dlg.Data = string.Format("{0}\r\n{1}\r\n{2}", _name, _secType, securities.Count);
                dlg.ShowDialog(AppRoot.Root.FormMDI);
            }
        }
    }

    [Serializable()]
    public class PortfolioWatchListFolder : SecurityGroup, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The root made by CreateRootNode has id -1; other folders carry the id passed to the
        /// constructor.
        /// </summary>
        private int _id;
        private string _name;
        private bool _root;
        private const string DefaultPortfolioName = "Portfolio";

        public PortfolioWatchListFolder(int id, string name)
        {
            _id = id;
            _name = name;
        }

        /// <summary>
        /// The root gets the name "Portfolios" and a dummy child, so its first expansion lists the
        /// portfolios.
        /// </summary>
        public new static System.Windows.Forms.TreeNode CreateRootNode()
        {
            var node = MakeNode(new PortfolioWatchListFolder(-1, "Portfolios")
                                    {_root = true});
            TreeHelper.AddDummyNode(node);
            return node;
        }

        protected PortfolioWatchListFolder(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            WindowsSerializer.DeSerialize(this, info, context, typeof(WatchListFolder));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            WindowsSerializer.Serialize(this, info, context, typeof(WatchListFolder));
        }

        public bool Root => _root;

        /// <summary>
        /// The root writes a bare element; other folders add their id and name.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("PortfolioWatchListFolder");
            if (!_root)
            {
                writer.WriteAttributeString("id", _id.ToString());
                writer.WriteAttributeString("name", _name);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Names are not compared, so a renamed folder with the same id and root flag is still
        /// equivalent.
        /// </summary>
        public override bool Equivalent(SecurityGroup group)
        {
            var other = group as PortfolioWatchListFolder;
            if (other == null)
            {
                return false;
            }

            return _id == other._id && _root == other._root;
        }

        public int ID => _id;

        public override string Name => _name;

        public override int ImageIndex
        {
            get
            {
                if (_root)
                {
                    return 8;
                }
                return 0;
            }
        }

        public override bool SupportsCurrentSource => true;

        /// <summary>
        /// A folder holds portfolio groups and has no securities of its own.
        /// </summary>
        public override SecurityList GetSecurities()
        {
            return null;
        }

        /// <summary>
        /// Runs only while the dummy child is present. Each portfolio becomes one child group built
        /// from its id and name.
        /// </summary>
        public override void OnExpandNode(System.Windows.Forms.TreeNode node)
        {
            if (TreeHelper.HasDummyNode(node))
            {
                node.Nodes.Clear();
                // The flag picks CydeTo portfolios when that is the source, and the other
                // set otherwise.
                foreach (var p in Portfolio.GetAllPortfolios(SourceManager.Source == Source.CydeTo))
                {
                    node.Nodes.Add(MakeNode(new PortfolioWatchListGroup(p.Id, p.Name)));
                }
            }
        }

        /// <summary>
        /// NewPortfolio is the only action offered.
        /// </summary>
        public override bool CanDoAction(string action, object data)
        {
            switch (action)
            {
                case "Scan":
                    return false;

                case "NewPortfolio":
                    return true;

                case "Sort":
                    return false;

                case "SortByColor":
                    return false;

                default:
                    return false;
            }
        }

        public override void DoAction(System.Windows.Forms.TreeNode node, string action, object data)
        {
            switch (action)
            {
                case "NewPortfolio":
                    CreateNewPortfolio(node, DefaultPortfolioName);
                    break;
            }
        }

        /// <summary>
        /// Returns the name unchanged unless a portfolio already has exactly that name. In that
        /// case it returns one more than the highest number in brackets, counting the plain name as
        /// 1. E.g. "Portfolio" and "Portfolio (3)" give "Portfolio (4)"; "Portfolio" alone gives
        /// "Portfolio (2)"; only "Portfolio (2)" gives "Portfolio".
        /// </summary>
        private string MakeName(string name, Collection<Portfolio> existingPortfilios)
        {
            // Under the MetaStock source the default name becomes "Portfolio Metastock" before the
            // search, so copies of that longer name are what get counted.
            if (name == DefaultPortfolioName && SourceManager.Source == Source.MetaStock)
            {
                name = name + " Metastock";
            }

            int max = 0;
            string prefix = name + " (";
            string suffix = ")";

            bool found = false;
            foreach (var p in existingPortfilios)
            {
                if (p.Name == name)
                {
                    found = true;
                    if (max == 0)
                    {
                        max = 1;
                    }
                }

                if (p.Name.StartsWith(prefix) && p.Name.EndsWith(suffix))
                {
                    // Takes the text between the brackets. A value that is not an integer, e.g.
                    // "(old)", makes int.Parse throw and is ignored.
                    string number = p.Name.Substring(prefix.Length, p.Name.Length - prefix.Length - suffix.Length);
                    try
                    {
                        int num = int.Parse(number);
                        if (num > max)
                        {
                            max = num;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // found is tested as well as max, so numbered copies alone never force a number onto a
            // name that is free.
            if (max == 0 || found == false)
            {
                return name;
            }
            return prefix + (max + 1) + suffix;
        }

        private void RefreshFolder(System.Windows.Forms.TreeNode node)
        {
            node.Collapse();
            node.Nodes.Clear();
            TreeHelper.AddDummyNode(node);
            OnExpandNode(node);
            node.Expand();
        }

        public void AddTreeNode(System.Windows.Forms.TreeNode parent, System.Windows.Forms.TreeNode newNode)
        {
            AddTreeNode(parent, newNode, false);
        }

        /// <summary>
        /// With atTop the node goes first. Otherwise a WatchListFolder goes just after the leading
        /// run of WatchListFolder nodes, e.g. children [folder, folder, group] give index 2, and
        /// anything else is appended.
        /// </summary>
        public void AddTreeNode(System.Windows.Forms.TreeNode parent, System.Windows.Forms.TreeNode newNode, bool atTop)
        {
            if (atTop)
            {
                parent.Nodes.Insert(0, newNode);
            }
            else
            {
                // See if it should go at the top, after all the folders
                if (newNode.Tag is WatchListFolder)
                {
                    // Find the spot after the last folder, and insert at that index
                    int index = 0;
                    for (index = 0; index < parent.Nodes.Count; index += 1)
                    {
                        if (!(parent.Nodes[index].Tag is WatchListFolder))
                        {
                            break;
                        }
                    }
                    parent.Nodes.Insert(index, newNode);
                }
                else
                {
                    parent.Nodes.Add(newNode);
                }
            }
            // The colour is set in every branch, after the node is already in the tree.
            DefaultGroup.SetDefaultScanGroupColor(newNode);
        }

        /// <summary>
        /// The portfolio is created in the store before its node exists. The new node is then made
        /// visible, selected and put into label edit, so the user can rename it at once.
        /// </summary>
        public void CreateNewPortfolio(System.Windows.Forms.TreeNode parent, string name)
        {
            parent.Expand();
            // "B" marks a CydeTo portfolio, "M" any other source.
            var type = SourceManager.Source == Source.CydeTo ? "B" : "M";

            // The name is made unique against the same set of portfolios that OnExpandNode lists
            // for the current source.
            var portfolio = Portfolio.CreatePortfolio(
                MakeName(name, Portfolio.GetAllPortfolios(SourceManager.Source == Source.CydeTo)), type);

            var newNode = MakeNode(new PortfolioWatchListGroup(portfolio));

            AddTreeNode(parent, newNode);
            newNode.EnsureVisible();
            newNode.TreeView.SelectedNode = newNode;
            newNode.BeginEdit();
        }
    }


    [Serializable()]
    public class PortfolioWatchListGroup : SecurityGroup, System.Runtime.Serialization.ISerializable, IComparable
    {
        private int _id;
        private string _name;

        public PortfolioWatchListGroup(int id, string name)
        {
            this._id = id;
            this._name = name;
        }

        public PortfolioWatchListGroup(Portfolio portfolio)
        {
            this._id = portfolio.Id;
            this._name = portfolio.Name;
        }

        protected PortfolioWatchListGroup(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            WindowsSerializer.DeSerialize(this, info, context, typeof(WatchListGroup));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            WindowsSerializer.Serialize(this, info, context, typeof(WatchListGroup));
        }

        public override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("PortfolioWatchList");
            writer.WriteAttributeString("id", _id.ToString());
            writer.WriteAttributeString("name", _name);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only the id matters, so a renamed portfolio stays equivalent.
        /// </summary>
        public override bool Equivalent(SecurityGroup group)
        {
            var other = group as PortfolioWatchListGroup;
            if (other == null)
            {
                return false;
            }

            return _id == other._id;
        }

        public int ID => _id;

        public override string Name => _name;

        public override int ImageIndex => 8;

        public override bool SupportsCurrentSource => true;

        /// <summary>
        /// The store is queried on every call, with no cache. The id is passed as a parameter. The
        /// query has no DISTINCT, so each transaction row yields its own entry. On failure the
        /// message is shown, and the rows read so far are still sorted and returned, so the result
        /// is never null.
        /// </summary>
        public override SecurityList GetSecurities()
        {
            string query = "SELECT [Symbol] FROM [P_Transactions] WHERE Portfolio_ID = @id";

            var securityList = new SecurityList();
            try
            {
                using (var conn = new System.Data.SQLite.SQLiteConnection(PortfolioManager.Core.Settings.PortfolioDSN))
                {
                    using (var command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = query;
                        command.Parameters.AddWithValue("@id", ID);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Symbols keep their stored form apart from trailing blanks;
                                // unlike OtherGroup, no prefix is added.
                                string symbol = reader.GetString(0).TrimEnd();
                                securityList.Add(new GenericSecurity(symbol));
                            }
                        }
                    }
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("This portfoliowatchlist group could not be loaded.\r\nTry reloading your data tables.", Preferences.AppName,
                                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

            securityList.Sort();
            return securityList;
        }

        public override void OnExpandNode(System.Windows.Forms.TreeNode node)
        {
            // There is no way at this time to create watchlist groups within a watchlist group
        }

        /// <summary>
        /// Scan is refused; Refresh, Delete, Rename and Sort are offered.
        /// </summary>
        public override bool CanDoAction(string action, object data)
        {
            switch (action)
            {
                case "Scan":
                    return false;

                case "Refresh":
                case "Delete":
                case "Rename":
                    return true;

                case "Sort":
                    return true;

                case "SortByColor":
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// For Delete, data must be a boxed bool, or the cast throws. For Rename, data must be a
        /// string or null.
        /// </summary>
        public override void DoAction(System.Windows.Forms.TreeNode node, string action, object data)
        {
            switch (action)
            {
                case "Delete":
                    DeletePortfolio(node, (bool)data);
                    break;

                case "Refresh":
                    Refresh(node);
                    break;

                case "Rename":
                    // The store and _name are updated; the node text is not changed here.
                    RenamePortfolio(node, (string)data);
                    break;
            }
        }

        /// <summary>
        /// Clearing the selection first makes the reassignment a real change, so selection handlers
        /// run again for the same node.
        /// </summary>
        private void Refresh(System.Windows.Forms.TreeNode node)
        {
            // The AfterSelect notice will make the new data appear
            node.TreeView.SelectedNode = null;
            node.TreeView.SelectedNode = node;
        }

        private void ShowProperties()
        {
            try
            {
                using (var dlg = new FormWatchList(this))
                {
                    dlg.ShowDialog(AppRoot.Root.FormMDI);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Your request could not be completed:\r\n" + ex.Message, Preferences.AppName,
                                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// With prompt false the deletion runs without asking. The store entry is deleted before
        /// the node is removed, so a store failure leaves the node in place.
        /// </summary>
        private void DeletePortfolio(System.Windows.Forms.TreeNode node, bool prompt)
        {
            string message = $"Are you sure you want to delete the Portfolio {Name}?\r\n";
            if (!prompt || System.Windows.Forms.MessageBox.Show(message, "Delete Portfolio",
                                              System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    Portfolio.DeletePortfolio(_id);
                    node.Remove();

                    // ReferenceEquals matches only this very instance. Another group object with
                    // the same id does not reset the default.
                    if (ReferenceEquals(this, Preferences.DefaultSecurityGroup) && SourceManager.DataSource != null)
                    {
                        Preferences.DefaultSecurityGroup = SourceManager.DataSource.DefaultSecurityGroup;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("This Portfolio could not be deleted:\r\n" + ex.Message, Preferences.AppName,
                                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// _name changes only after the store update returns, so a failed update leaves the old
        /// name in the object.
        /// </summary>
        private void RenamePortfolio(System.Windows.Forms.TreeNode node, string newName)
        {
            Portfolio.UpdatePortfolio(new Portfolio(_id, newName));
            _name = newName;
        }

        /// <summary>
        /// A null argument sorts before this group, and any other type sorts after it. Two
        /// portfolio groups are ordered by Name with culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (obj is PortfolioWatchListGroup)
            {
                return Name.CompareTo(((PortfolioWatchListGroup)obj).Name);
            }

            return -1;
        }
    }
}
