/*
 * Represents one watch list stored as its own XML file: _path is the only persisted state, the
 * display name comes from the file name, and the sort rule is read from the file's WatchList
 * element. GetSecurities parses the file into a sorted, de-duplicated SecurityList and sets
 * _loadFailed when reading fails. The SecuritySortRule setter and DropSymbols check that flag, so
 * a list that could not be read is not overwritten. Every change goes through the static
 * WriteWatchListFile, which rewrites the whole file and puts the previous text back if writing
 * fails. Tree-menu actions arrive through CanDoAction and DoAction, which map them to file
 * operations and tree node updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;

#pragma warning disable 1591
namespace BelbeNix.ChartsFramework
{
    #region WatchListGroup
    /// <summary>
    /// Watchlist Group responsible for managing the watch list names and XML files
    /// </summary>
    [Serializable]
    public class WatchListGroup : SecurityGroup, IPathedGroup, ISerializable, IComparable, IIsFolder, IDefaultSettings
    {
        #region Private Members
        /// <summary>
        /// Path to xml file
        /// </summary>
        private string _path;
        /// <summary>
        /// Sort order written to the file's Sort attribute; the constructors read it from the file
        /// and the setter writes it back.
        /// </summary>
        private SortRule _securitySortRule;

        /// <summary>
        /// Display name
        /// </summary>
        [NonSerialized()] private string _name;

        /// <summary>
        /// Set when the last GetSecurities call could not read the whole file
        /// </summary>
        [NonSerialized()] private bool _loadFailed;
        #endregion

        #region Properties
        public SortRule SecuritySortRule
        {
            get { return _securitySortRule; }
            set
            {
                // The setter re-reads the current symbols and rewrites the file with the new rule,
                // but skips the write when the read failed so the file is not replaced by a
                // partial list.
                _securitySortRule = value;
                SecurityList current = GetSecurities();
                if (!_loadFailed)
                {
                    WriteWatchListFile(_path, current, value);
                }
            }
        }
        /// <summary>
        /// Gets the physical path
        /// </summary>
        public string PhysicalPath { get { return _path; } }

        #endregion

        #region Constructor
        public WatchListGroup(string path)
        {
            _path = path;
            // The display name is derived from the file name; rename and move use
            // Utils.Path.TextToFileName in the other direction.
            _name = Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(path));
            // Reads the file once; a missing or unreadable file gives default(SortRule).
            _securitySortRule = GetSortRule();
        }
        #endregion

        #region ISerializable
        protected WatchListGroup(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(WatchListGroup));
            // _name is not serialized, so it is rebuilt from the restored path.
            _name = Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(_path));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Utils.Serialization.Serialize(this, info, context, typeof(WatchListGroup));
        }
        #endregion

        #region From Xml File
        /// <summary>
        /// Constructor to read and parse a WatchList file
        /// </summary>
        /// <param name="reader"></param>
        public WatchListGroup(XmlReader reader)
        {
            // Only the path is stored in the XML element; name and sort rule are not, and the sort
            // rule is read from the watch list file.
            if (reader.MoveToAttribute("path"))
            {
                _path = reader.Value;
            }
            else
            {
                throw new ApplicationException("Missing path attribute in WatchList tag.");
            }
            
            _name = Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(_path));
            _securitySortRule = GetSortRule();
        }

        public override void Serialize(System.Xml.XmlWriter writer)
        {
            // Only the path is written, which matches what the XmlReader constructor reads back.
            writer.WriteStartElement("WatchList");
            writer.WriteAttributeString("path", _path);
            writer.WriteEndElement();
        }
        #endregion

        public override bool Equivalent(SecurityGroup group)
        {
            WatchListGroup wlGroup = group as WatchListGroup;
            if (wlGroup == null)
            {
                return false;
            }
            // Two groups are the same watch list exactly when their path strings are equal.
            return _path == wlGroup._path;
        }

        public bool IsFolder()
        {
            return false;
        }

        /// <summary>
        /// Create a new WatchList and add it to the symbol manager.
        /// </summary>
        public static void CreateNewWatchList(AppRoot appRoot)
        {
            // Shows the symbol manager before looking up its WatchList node; a null node ends with
            // a warning.
            appRoot.FormMDI.ShowSymbolManager();
            TreeNode node = appRoot.FormMDI.SymbolManager.WatchListNode;
            if (node == null)
            {
                MessageBox.Show("Could not locate WatchList folder.\r\nThis feature may not be available with your selected data source.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The folder object lives in the node's Tag, and creation is delegated to it with no
            // initial securities.
            WatchListFolder watchFolder = (WatchListFolder)node.Tag;
            watchFolder.CreateNewWatchList(node, "New WatchList", null);
        }

        /// <summary>
        /// Create a new WatchList from an existing SecurityList
        /// </summary>
        public static void CreateAsWatchList(SecurityList securities, string name, AppRoot appRoot)
        {
            // Null or empty input is refused before the symbol manager is shown.
            if (securities == null || securities.Count == 0)
            {
                MessageBox.Show("There are no symbols to create a WatchList with.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (name == null)
            {
                name = "New WatchList";
            }

            appRoot.FormMDI.ShowSymbolManager();
            TreeNode node = appRoot.FormMDI.SymbolManager.WatchListNode;
            if (node == null)
            {
                MessageBox.Show("Could not locate WatchList folder.\r\nThis feature may not be available with your selected data source.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            WatchListFolder watchFolder = (WatchListFolder)node.Tag;
            watchFolder.CreateNewWatchList(node, name, securities);
        }


        public static void CreateEmptyWatchList(string path)
        {
            // The new file has no securities and takes its sort rule from the stored SortOrder
            // setting, defaulting to Symbol; Enum.Parse throws if that setting holds an unknown
            // name.
            WriteWatchListFile(path, null, (SortRule)Enum.Parse(typeof(SortRule), Registry.GetSetting("SortOrder", "Symbol")));
        }

        // Properties
        /// <summary>
        /// Display Name
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Image Index
        /// </summary>
        public override int ImageIndex
        {
            get { return 4; }
        }

        /// <summary>
        /// Supports current data source
        /// </summary>
        public override bool SupportsCurrentSource
        {
            get { return true; }
        }

        // Default Settings Interface
        public string DefaultsRegKey
        {
            get { return "WatchList"; }
        }

        // Methods
        /// <summary>
        ///  Get this watch list as a SecurityList object
        /// </summary>
        /// <returns></returns>
        public override SecurityList GetSecurities()
        {
            // Each call re-reads the file into a new list.
            SecurityList securities = new SecurityList();
            // Tracks securities already added so an entry repeated in the file appears only once,
            // as judged by Security's own equality and hashing.
            Hashtable added = new Hashtable();
            // Reset on every call, so the flag describes only the most recent read.
            _loadFailed = false;

            XmlTextReader reader = null;

            try
            {
                // Use a lookup cache to speed things up
                MetaStock.Helpers.StartDirectoryCache();

                // Uses Encoding.Default with byte-order-mark detection, the same Encoding.Default
                // that WriteWatchListFile writes with.
                reader = new XmlTextReader(new StreamReader(_path, Encoding.Default, true));
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Security")
                    {
                        Security sec = null;
                        try
                        {
                            sec = SecurityFactory.ReadXmlSecurity(reader, true);

                            if (sec is MetaStockSecurity)
                            {
                                MetaStockSecurity metaSec = (MetaStockSecurity)sec;

                                // MetaStock names come from a shared list matched on symbol and
                                // path, so each name is loaded from disk once and then reused by
                                // every watch list that reads it.
                                MetaStockMetaData msmd = BelbeNix.Common.Utils.MetaStockMetaDataList.Find(x => x.Symbol == sec.Symbol &&
                                    x.Path == metaSec.SymbolRef.Path);

                                if (msmd != null)
                                {
                                    metaSec.SymbolRef.SecInfo.szName = msmd.Name;
                                }
                                else
                                {
                                    // On a cache miss the info is loaded, then the symbol, name
                                    // and path are recorded for later lookups.
                                    metaSec.SymbolRef.LoadInfo();
                                    MetaStockMetaData md = new MetaStockMetaData();
                                    md.Symbol = metaSec.Symbol;
                                    md.Name = metaSec.Name;
                                    md.Path = metaSec.SymbolRef.Path;
                                    BelbeNix.Common.Utils.MetaStockMetaDataList.Add(md);
                                }

                            }

                        }
                        catch (Exception)
                        {
                            // A security that cannot be read is skipped, and the rest of the file
                            // still loads.
                            continue;
                        }

                        if (sec != null && !added.Contains(sec))
                        {
                            securities.Add(sec);
                            added.Add(sec, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure of the read as a whole marks the load failed, but whatever was read
                // before the error is still sorted and returned.
                _loadFailed = true;
                MessageBox.Show("This WatchList could not be loaded:\r\n" + ex.Message, Preferences.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Release the lookup cache
                MetaStock.Helpers.StopDirectoryCache();
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // The result is sorted by SecurityList.Sort, whatever order the file used.
            securities.Sort();
            return securities;
        }

        public SortRule GetSortRule()
        {
            // default(SortRule) is returned when the file, the element or the attribute is
            // missing, or when parsing fails, because every exception is swallowed.
            var sortRule = default(SortRule);
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(_path);
                // The whole file is scanned, so if several WatchList elements carry Sort, the last
                // one wins.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "WatchList")
                    {
                        
                        var sort = reader.GetAttribute("Sort");
                        if (sort != null && sort.Trim().Length != 0)
                        {
                            sortRule = (SortRule)Enum.Parse(typeof(SortRule), sort);
                        }                                                
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return sortRule;
        }
        public override void OnExpandNode(TreeNode node)
        {
            // Nothing to do
        }

        /// <summary>
        /// Move is allowed with no target yet (null data) or onto a node whose Tag is a
        /// WatchListFolder; NewPortfolio and unlisted actions are refused.
        /// </summary>
        public override bool CanDoAction(string action, object data)
        {
            switch (action)
            {
                case "DynamicWatchlist":
                case "Properties":
                case "Delete":
                case "Rename":
                case "Refresh":
                case "EditSymbols":
                case "DropSymbols":
                case "Email":
                case "Scan":
                    return true;

                case "Move":
                    return data == null || ((TreeNode)data).Tag is WatchListFolder;

                case "NewPortfolio":
                    return false;

                case "Sort":
                    return true;          
                                    

                case "SortByColor":                   
                    return true;               

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each case casts data to what that action supplies: a bool for Delete (whether to
        /// prompt), a string for Rename, a SecurityList for EditSymbols and a TreeNode for Move. An
        /// unlisted action does nothing.
        /// </summary>
        public override void DoAction(TreeNode node, string action, Object data)
        {
            switch (action)
            {

                case "Properties":
                    ShowProperties();
                    Refresh(node);
                    break;
                
                case "Delete":
                    DeleteWatchList(node, (bool)data);
                    break;

                case "Rename":
                    RenameWatchList(node, (string)data);
                    break;

                case "Refresh":
                    Refresh(node);
                    break;

                case "EditSymbols":
                    UpdateSymbolList((SecurityList)data);
                    break;

                case "DropSymbols":
                    DropSymbols(node, data);
                    break;


                case "Move":
                    MoveWatchList(node, (TreeNode)data);
                    break;

                case "Email":
                    string body = "<b>BULLCHARTS TIP</b><BR/>\r\n\t\t\t\t\t\t\t\tSave this WatchList into your WatchLists folder\r\n\t\t\t\t\t\t\t\tC:\\Program Files (x86)\\CydeTo\\BullCharts\\WatchLists\r\n                                <br/><br/>\r\n\t\t\t\t\t\t\t\tNext, refresh that folder in the BullCharts Security Manager\r\n\t\t\t\t\t\t\t\tfrom the context menu using the right hand button\r\n\t\t\t\t\t\t\t\ton your mouse.";
                    // Sends the watch list file itself as the attachment, with fixed HTML
                    // instructions as the body.
                    BelbeNix.Common.Utils.sendEmail("BullCharts WatchList", body, _path);
                    break;    
            }
        }

        /// <summary>
        /// data may be a whole SecurityGroup (merged after confirmation), a single Security, or a
        /// symbol string wrapped in a GenericSecurity.
        /// </summary>
        private void DropSymbols(TreeNode node, object data)
        {
            SecurityGroup group = data as SecurityGroup;
            if (group != null)
            {
                if (MessageBox.Show(
                    string.Format("Are you sure you want to add the symbols from\r\n{0} to {1}?\r\n\r\nThis can not be undone.", group.Name, Name),
                    Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
            }

            // Stops if this list's file could not be read, so a drop never replaces an unreadable
            // list.
            SecurityList list = GetSecurities();
            if (_loadFailed)
            {
                return;
            }

            // See if we added a duplicate
            if (data is Security && list.SecExists((Security)data))
            {
                return;
            }

            if (group != null)
            {
                list.AddMergeList(group.GetSecurities());
            }
            else if (data is Security)
            {
                list.Add((Security)data);
            }
            else if (data is String)
            {
                list.Add((Security)new GenericSecurity((string)data));
            }
            else
            {
                // Unsupported data only shows a warning; the existing list is still sorted and
                // written back below.
                MessageBox.Show("This item can not be dropped on a WatchList", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            list.Sort();
            UpdateSymbolList(list);

            // If the node is already selected, its selection is cleared and restored so that
            // selection handlers run again, as in Refresh.
            if (node == node.TreeView.SelectedNode)
            {
                node.TreeView.SelectedNode = null;
                node.TreeView.SelectedNode = node;
            }
        }

        private void Refresh(TreeNode node)
        {
            // Clearing and then restoring the selection forces a selection change even when the
            // node was already selected.
            node.TreeView.SelectedNode = null;
            node.TreeView.SelectedNode = node;
        }

        private void DeleteWatchList(TreeNode node, bool prompt)
        {
            string msg = string.Format("Are you sure you want to delete the WatchList {0}?\r\n", Name);
            // When prompt is false the file is deleted without asking.
            if (!prompt || MessageBox.Show(msg, "Delete WatchList", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                try
                {
                    // The file is deleted first; if that throws, the node stays in the tree and a
                    // warning is shown.
                    File.Delete(_path);
                    node.Remove();
                    // If this list was the default group, the default falls back to the data
                    // source's own default group.
                    if (this == Preferences.DefaultSecurityGroup && SourceManager.DataSource != null)
                    {
                        Preferences.DefaultSecurityGroup = SourceManager.DataSource.DefaultSecurityGroup;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("This WatchList could not be deleted:\r\n" + ex.Message, Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void MoveWatchList(TreeNode node, TreeNode newParent)
        {
            if (!(newParent.Tag is WatchListFolder))
            {
                MessageBox.Show("Must drop on to a WatchList folder");
                return;
            }

            WatchListFolder folder = (WatchListFolder)newParent.Tag;
            if (folder != null)
            {
                // The target folder's OnExpandNode runs before the node is added to it.
                folder.OnExpandNode(newParent);

            }

            string oldPath = _path;
            try
            {
                string extension = System.IO.Path.GetExtension(oldPath);
                // The file name is rebuilt from the display name with the old extension; only the
                // folder changes.
                string newPath = System.IO.Path.Combine(folder.FolderPath, Utils.Path.TextToFileName(_name) + extension);
                System.IO.File.Move(oldPath, newPath);
                // _path changes only after the file move succeeds.
                _path = newPath;

                node.Remove();
                folder.AddTreeNode(newParent, node, node.Text == AppRoot.LSRString);
                node.EnsureVisible();
            }
            catch (Exception ex)
            {
                // On failure the node's text is reset to the current name.
                node.Text = _name;
                MessageBox.Show("Could not move WatchList:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void RenameWatchList(TreeNode node, string newName)
        {
            string oldPath = _path;
            try
            {
                string extension = System.IO.Path.GetExtension(oldPath);
                string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldPath), Utils.Path.TextToFileName(newName) + extension);
                System.IO.File.Move(oldPath, newPath);
                _path = newPath;
                // Path and name change only after File.Move succeeds; otherwise the node's edited
                // text reverts and both stay as they were.
                _name = newName;
            }
            catch (Exception ex)
            {
                node.Text = _name;
                MessageBox.Show("Could not rename WatchList:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void PathUpdated(TreeNode node, string oldPrefix, string newPrefix)
        {
            // Runs when an ancestor folder's path changes: with oldPrefix "Lists\Old" and
            // newPrefix "Lists\New", the path "Lists\Old\a.xml" becomes "Lists\New\a.xml". The
            // check is a plain string prefix test.
            if (_path.StartsWith(oldPrefix))
            {
                _path = newPrefix + _path.Substring(oldPrefix.Length);
            }
        }

        private void ShowProperties()
        {
            try
            {
                using (FormWatchList form = new FormWatchList(this))
                {
                    form.ShowDialog(AppRoot.Root.FormMDI);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Your request could not be completed:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        public void UpdateSymbolList(SecurityList list)
        {
            
            // Rewrites the whole file from the given list with the current sort rule.
            WriteWatchListFile(_path, list, _securitySortRule);
        }

        #region IComparable Implementation
        public int CompareTo(object obj)
        {
            // Null sorts first, watch lists are ordered by display name, and any other object
            // sorts after this one.
            if (obj == null)
            {
                return 1;
            }

            if (obj is WatchListGroup)
            {
                return this.Name.CompareTo(((WatchListGroup)obj).Name);
            }

            return -1;
        }
        #endregion

        public static void WriteWatchListFile(string path, SecurityList symbols, SortRule sortRule)
        {
            // The old contents are read before the writer truncates the file so they can be
            // restored if writing fails; this read is outside the try, so an unreadable existing
            // file throws to the caller.
            string originalText = "";
            bool failed = false;
            if (File.Exists(path))
            {
                originalText = File.ReadAllText(path);
            }

            XmlTextWriter writer = null;
            try
            {                
                // Opening the writer creates or truncates the file.
                writer = new XmlTextWriter(path, Encoding.Default);
                writer.IndentChar = '\t';
                writer.Indentation = 1;
                writer.Formatting = Formatting.Indented;                
                writer.WriteStartElement("WatchList");
                writer.WriteAttributeString("version", "1.1");
                writer.WriteAttributeString("appName", Preferences.AppName);
                // The rule is stored by its enum name, which GetSortRule parses back.
                writer.WriteAttributeString("Sort", sortRule.ToString());
                // The order written is the regrouped order, not the order passed in.
                SecurityList newList = reGroupSecurityList(symbols);
                
                
                // A null or empty list produces only the WatchList element and its attributes.
                if ((symbols != null) && (symbols.Count != 0))
                {                    
                    writer.WriteStartElement("Securities");
                    foreach (var x in newList)
                    {
                        ((BelbeNix.BullCharts.Common.Security)x).Serialize(writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Your WatchList changes could not be saved:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                failed = true;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }

            // Restoration happens only when the file had content before; a new or empty file keeps
            // whatever was partly written.
            if (failed && originalText.Length > 0)
            {
                File.WriteAllText(path, originalText);
            }

        }

        /// <summary>
        /// Orders a list for writing: every non-MetaStock security comes first, then MetaStock
        /// securities grouped by SymbolRef.Path, with the groups taken in Dictionary enumeration
        /// order and each added through AddMergeList. Example: M(a), X, M(b), M(a2) puts X first
        /// and keeps M(a) with M(a2). A null list is returned as null.
        /// </summary>
        public static SecurityList reGroupSecurityList(SecurityList list) 
        {
            if (list == null) 
            {
                return list;
            }
            
            Dictionary<string, SecurityList> ht = new Dictionary<string, SecurityList>();
            SecurityList retList = new SecurityList();
            string key = "";
            SecurityList subList;
            SecurityList nonMetaStockSecList = new SecurityList();
            
            foreach(Security sec in list) {
                if (sec is MetaStockSecurity) 
                {
                    key = ((MetaStockSecurity)sec).SymbolRef.Path;

                    if (ht.ContainsKey(key)) 
                    {
                        subList = ht[key];
                    } 
                    else 
                    {
                        subList = new SecurityList();
                        ht.Add(key, subList);
                    }
                    subList.Add(sec);
                }
                else 
                {
                    nonMetaStockSecList.Add(sec);
                }
            }

            if (nonMetaStockSecList.Count > 0) 
            {
                retList.AddMergeList(nonMetaStockSecList);
            }

            foreach(var kv in ht) {                
                subList = kv.Value;
                retList.AddMergeList(subList);
            }
            return retList;
        }

                
    }
    #endregion

    /// <summary>
    /// Describes a SymbolGridData edit: action is "add", "update", "delete" or empty, and symbol is
    /// one symbol, "OLD,NEW" for an update, or the comma-joined deleted symbols.
    /// </summary>
    public class EditByUserEventArgs : System.EventArgs
    {
        /// <summary>
        /// The object that raised the edit, which is also passed as the event's sender.
        /// </summary>
        public object Sender;

        public string action;

        public string symbol;

        public EditByUserEventArgs(object sender, string action_, string sym)
        {
            this.Sender = sender;
            this.action = action_;
            this.symbol = sym;
        }
    }
}
