/*
 * Presents a disk folder as a group in the securities tree and loads the daily securities it holds
 * through the MetaStock file library. A group is built from a path, from a MetaStock XML element
 * or by binary deserialization, and each route derives _name and _isMsFolder from _path, the one
 * field not marked NonSerialized. Sub-folders are listed lazily: a dummy child marks a node not
 * yet expanded, OnExpandNode replaces it with real children, and RefreshFolder puts a dummy back
 * to rebuild them. GetSecurities loads the list on its first call and caches it in _symbols.
 */
using System.IO;
using System.Xml;

using BelbeNix.BullCharts;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;

namespace BelbeNix.ChartsFramework
{
    using System;

    using PortfolioManager.Core.Model;

    using BelbeNix.Common;

    using BindingFlags = System.Reflection.BindingFlags;
    using DbConnection = System.Data.Common.DbConnection;
    using FileAccess = System.IO.FileAccess;
    using FileMode = System.IO.FileMode;
    using FileStream = System.IO.FileStream;
    using MessageBox = System.Windows.Forms.MessageBox;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using SeekOrigin = System.IO.SeekOrigin;

    [Serializable()]
    public class MetaStockGroup : SecurityGroup, IPathedGroup, System.Runtime.Serialization.ISerializable
    {
        [NonSerialized()]
        private string _name;
        [NonSerialized()]
        private bool _isMsFolder;
        private string _path;
        [NonSerialized()]
        private SecurityList _symbols;
        /// <summary>
        /// The display name is the last path segment, e.g. "C:\Data\Shares" gives "Shares".
        /// </summary>
        public MetaStockGroup(string path)
        {
            _path = path;
            _name = Path.GetFileName(path);
            _isMsFolder = IsMetaStockFolder(this._path);
        }

        /// <summary>
        /// Only the path attribute is read, so a name attribute written by Serialize does not come
        /// back and _name is again the last path segment. A missing path attribute throws
        /// ApplicationException.
        /// </summary>
        public MetaStockGroup(XmlReader reader)
        {
            if (reader.MoveToAttribute("path"))
            {
                _path = reader.Value;
            }
            else
            {
                throw new ApplicationException("Missing path attribute in MetaStock tag.");
            }

            _name = Path.GetFileName(_path);
            _isMsFolder = IsMetaStockFolder(this._path);
        }

        /// <summary>
        /// Returns null when the MetaStockPath preference is empty or names a folder that does not
        /// exist, so there is then no MetaStock root. Otherwise the root is renamed "MetaStock", a
        /// name that both ImageIndex and Serialize test. Its dummy child makes the first expansion
        /// list its folders.
        /// </summary>
        public new static System.Windows.Forms.TreeNode CreateRootNode()
        {
            string metastockRootPath = Preferences.MetaStockPath;

            if (string.IsNullOrEmpty(metastockRootPath))
            {
                return default;
            }

            DirectoryInfo di = new DirectoryInfo(metastockRootPath);
            if (!di.Exists)
            {
                return default;
            }

            var node = MakeNode(new MetaStockGroup(metastockRootPath) { _name = "MetaStock" });
            TreeHelper.AddDummyNode(node);
            return node;
        }

        /// <summary>
        /// After the helper has filled this instance, the NonSerialized fields are rebuilt from
        /// _path in the same way as in the other constructors.
        /// </summary>
        protected MetaStockGroup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(MetaStockGroup));
            _name = Path.GetFileName(_path);
            _isMsFolder = IsMetaStockFolder(this._path);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(MetaStockGroup));
        }

        /// <summary>
        /// The name attribute is written only when it differs from the folder name. E.g. a root
        /// with path "C:\Data" and name "MetaStock" gets both attributes, while a plain sub-folder
        /// gets only path.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("MetaStock");

            writer.WriteAttributeString("path", _path);
            if (_name != Path.GetFileName(_path))
            {
                writer.WriteAttributeString("name", _name);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Paths are compared with ordinal, case-sensitive string equality, so "C:\Data" and
        /// "c:\data" are two different groups.
        /// </summary>
        public override bool Equivalent(SecurityGroup group)
        {
            var metastockGroup = group as MetaStockGroup;
            if (metastockGroup == null)
            {
                return false;
            }

            return _path == metastockGroup._path;
        }

        public override string Name => _name;

        public override int ImageIndex
        {
            get
            {
                // A folder holding a MASTER file, and the root by its name, take image 5; every
                // other folder takes 0.
                if (_isMsFolder || _name == "MetaStock")
                {
                    return 5;
                }

                return 0;
            }
        }

        public override bool SupportsCurrentSource => AppRoot.Root.HasMetaStock;

        /// <summary>
        /// The list loads on the first call only. On failure an empty list is cached, so the
        /// message box appears once per instance and later calls return that empty list.
        /// </summary>
        public override SecurityList GetSecurities()
        {
            if (_symbols == null)
            {
                try
                {
                    _symbols = LoadMetaStockPath(_path);
                    _symbols.Sort();
                }
                catch (Exception ex)
                {
                    _symbols = new SecurityList();
                    MessageBox.Show("Could not open this MetaStock symbol list:\r\n" + ex.Message, Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            return _symbols;
        }

        /// <summary>
        /// A folder counts as a MetaStock data folder when it directly contains a file named
        /// MASTER. Path.Combine throws on a path with invalid characters, and that case yields
        /// false.
        /// </summary>
        private bool IsMetaStockFolder(string path)
        {
            try
            {
                return File.Exists(Path.Combine(path, "MASTER"));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs only while the dummy child is present, i.e. on the first expansion or after
        /// RefreshFolder. Each sub-folder becomes a child group. A child gets its own dummy unless
        /// it has no sub-folders, or its only sub-folder is an MSSmart folder without a MASTER
        /// file.
        /// </summary>
        public override void OnExpandNode(System.Windows.Forms.TreeNode node)
        {
            var msSmart = "MSSmart";

            if (TreeHelper.HasDummyNode(node))
            {
                try
                {
                    node.TreeView.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    node.Nodes.Clear();

                    var folders = Directory.GetDirectories(this._path);
                    foreach (var folder in folders)
                    {
                        // An MSSmart folder is only shown if it holds data itself
                        // or contains several sub-folders.
                        bool skipAdd = Path.GetFileName(folder) == msSmart;

                        var subNode = MakeNode(new MetaStockGroup(folder));

                        // If listing this sub-folder throws, the empty catch leaves expandable
                        // true and skipAdd as set above, so the node still gets a dummy.
                        bool expandable = true;
                        try
                        {
                            var msSmartFolders = Directory.GetDirectories(folder);
                            if (msSmartFolders.Length == 0)
                            {
                                expandable = false;
                            }
                            else if (msSmartFolders.Length == 1 && Path.GetFileName(msSmartFolders[0]) == msSmart)
                            {
                                if (!IsMetaStockFolder(msSmartFolders[0]))
                                {
                                    expandable = false;
                                }
                            }
                            else
                            {
                                // An MSSmart folder is shown when it has two or more sub-folders,
                                // or exactly one not named MSSmart.
                                skipAdd = false;
                            }
                        }
                        catch
                        {
                        }

                        if (expandable)
                        {
                            TreeHelper.AddDummyNode(subNode);
                        }

                        // An MSSmart folder holding a MASTER file is shown whatever its
                        // sub-folders. E.g. MSSmart with no sub-folders but a MASTER file is
                        // added, without a dummy.
                        if (skipAdd && IsMetaStockFolder(folder))
                        {
                            skipAdd = false;
                        }

                        if (!skipAdd)
                        {
                            node.Nodes.Add(subNode);
                        }

                        // This runs for every sub-folder, including skipped ones whose node is
                        // never added to the tree.
                        DefaultGroup.SetDefaultScanGroupColor(subNode);
                    }
                }
                catch (Exception ex)
                {
                    // Clearing drops any children added before the failure, and the dummy is
                    // already gone. The node therefore stays empty until Refresh puts a dummy
                    // back.
                    node.TreeView.Cursor = System.Windows.Forms.Cursors.Default;
                    node.Nodes.Clear();
                    MessageBox.Show("Could not open this MetaStock folder:\r\n" + ex.Message, Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                node.TreeView.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Scan and Sort are reported as available, but DoAction itself acts only on Properties and
        /// Refresh.
        /// </summary>
        public override bool CanDoAction(string action, object data)
        {
            switch (action)
            {
                case "Scan":
                case "Properties":
                case "Refresh":
                    return true;

                case "Sort":
                    return true;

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
                case "Properties":
                    ShowProperties();
                    break;

                case "Refresh":
                    RefreshFolder(node);
                    break;
            }
        }

        /// <summary>
        /// Calling GetSecurities here loads and caches the list if it was not loaded yet, so the
        /// count shown matches later calls.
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
                dlg.Text = "MetaStock Folder Properties";
                dlg.Titles = "Securities:\r\n" + "Folder:";
                dlg.Data = string.Format("{0}\r\n{1}", securities.Count, this._path);
                dlg.ShowDialog(AppRoot.Root.FormMDI);
            }
        }

        /// <summary>
        /// Returns an empty list, not an exception, when the directory cannot be opened with either
        /// flag. Exceptions from the library calls pass to the caller after the descriptor is
        /// closed.
        /// </summary>
        private static SecurityList LoadMetaStockPath(string path)
        {
            var symbols = new SecurityList();

            sbyte descriptor = 0;
            try
            {
                // InitMetaStock is called on every load, before any MSFL call.
                MetaStock.Helpers.InitMetaStock();

                int ret = MetaStock.MSFL.MSFL1.OpenDirectory(path, out descriptor, 0);
                // A version mismatch on the first open is retried once with NoCurrentFormat.
                if (ret == MetaStock.MsflErrors.EMetaStockVersionMismatch)
                {
                    ret = MetaStock.MSFL.MSFL1.OpenDirectory(path, out descriptor, MetaStock.MSFL.OpenDirFlags.NoCurrentFormat);
                }

                if (ret == 0) // Success?
                {
                    MetaStock.MSFL.MSFLSecurityInfo si = new MetaStock.MSFL.MSFLSecurityInfo();

                    ret = MetaStock.MSFL.MSFL1.GetFirstSecurityInfo(descriptor, ref si);
                    // The size-too-small code still delivers a record, so the loop keeps going on
                    // it. Any other non-zero code ends the listing.
                    while ((ret == 0) || (ret == MetaStock.MsflErrors.ESecInfoArraySizeTooSmall))
                    {
                        // An exception while wrapping one record drops only that record and the
                        // walk continues.
                        try
                        {
                            // Daily only securities will have the value 86400
                            if ((int)si.Period == 86400)
                            {
                                var sec = new BelbeNix.ChartsFramework.Data.MetaStockSecurity(new BelbeNix.MetaStock.MSSymbolRef()
                                {
                                    SecInfo = si,
                                    Path = path,
                                });


                                symbols.Add(sec);
                            }
                        }
                        catch
                        {
                        }

                        // Later records are fetched from the security the last record describes.
                        ret = MetaStock.MSFL.MSFL1.GetNextSecurityInfo(si.hSecurity, ref si);
                    }
                }
            }
            finally
            {
                // A zero descriptor means no open succeeded, so there is nothing to close. A
                // failure while closing is swallowed so that it cannot replace the result or an
                // exception already in flight.
                if (descriptor != 0)
                {
                    try
                    {
                        MetaStock.MSFL.MSFL1.CloseDirectory(descriptor);
                    }
                    catch
                    {
                    }
                }
            }

            return symbols;
        }

        /// <summary>
        /// The dummy must be added before OnExpandNode, which does nothing without it. Collapsing
        /// first and expanding last shows the rebuilt children. This group's cached _symbols list
        /// is kept.
        /// </summary>
        private void RefreshFolder(System.Windows.Forms.TreeNode node)
        {
            node.Collapse();
            node.Nodes.Clear();
            TreeHelper.AddDummyNode(node);
            OnExpandNode(node);
            node.Expand();
        }

        /// <summary>
        /// Rewrites the path prefix. E.g. "C:\Old\Shares" with old "C:\Old" and new "D:\New"
        /// becomes "D:\New\Shares". _name and _isMsFolder keep their earlier values.
        /// </summary>
        public void PathUpdated(System.Windows.Forms.TreeNode node, string oldPrefix, string newPrefix)
        {
            if (_path.StartsWith(oldPrefix))
            {
                _path = newPrefix + _path.Substring(oldPrefix.Length);
            }
        }
    }
}
