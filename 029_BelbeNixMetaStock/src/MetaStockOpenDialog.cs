/*
 * Shows the Win32 explorer-style Open dialog with a hook procedure and lays an MSFileView over it
 * that lists MetaStock securities. When the dialog finishes initialising, the hook measures the
 * built-in list view, subclasses the dialog window through AssignHandle and places a hidden view
 * of the same size over it. On every folder change, that view is shown only if the folder has a
 * MASTER file. WndProc keeps the view sized on WM_SIZE, while selections and double-clicks in the
 * view feed names back into the dialog or close it as accepted. PromptIntervalCollection runs the
 * whole sequence and reads the chosen security's prices through the view.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using BelbeNix.MetaStock.MSFL;
using BelbeNix.Data;

namespace BelbeNix.MetaStock
{
    /// <summary>
    /// One instance serves one dialog run: the view and margins set up by the hook are reused by
    /// WndProc and the view's event handlers until Dispose.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class MetaStockOpenDialog : NativeWindow, IDisposable
    {
        #region Private constants

        private const uint LVM_SETITEMSTATE = 0x1000u + 43;
        private const uint LVM_FINDITEM = 0x1000u + 83;

        private const uint LVFI_STRING = 0x0002u;
        private const uint LVIS_FOCUSED = 0x0001u;
        private const uint LVIS_SELECTED = 0x0002u;
        private const uint SW_HIDE = 0u;

        private const uint RDW_INVALIDATE = 0x0001u;
        private const uint RDW_ERASE = 0x0004u;
        private const uint RDW_ALLCHILDREN = 0x0080u;

        private const uint WM_DESTROY = 0x0002u;
        private const uint WM_SIZE = 0x0005u;
        private const uint WM_SETTEXT = 0x000Cu;
        private const uint WM_PAINT = 0x000Fu;
        private const uint WM_CLOSE = 0x0010u;
        private const uint WM_NOTIFY = 0x004Eu;
        private const uint WM_INITDIALOG = 0x0110u;
        private const uint WM_USER = 0x0400u;
        private const uint WM_COMMAND = 0x0111u;

        private const uint ID_LISTVIEW = 0x0460u;
        private const uint ID_LISTVIEW_MAIN = 0x0461u;
        private const uint ID_TOOLBAR = 0x440u;
        private const uint ID_PANEL = 0x04A0u;
        private const uint ID_LABEL_LOOKIN = 0x0443u;
        private const uint ID_COMBO_LOOKIN = 0x471u;
        private const uint ID_LABEL_FILENAME = 0x0442u;
        private const uint ID_COMBO_FILENAME = 0x047Cu;
        private const uint ID_LABEL_FILETYPE = 0x0441u;
        private const uint ID_COMBO_FILETYPE = 0x0470u;
        private const uint ID_BUTTON_OK = 0x0001u;
        private const uint ID_BUTTON_CANCEL = 0x0002u;

        /// <summary>
        /// Common-dialog notification codes are negative numbers, so unchecked casts store their
        /// bit pattern as uint for comparison with NMHDR.code.
        /// </summary>
        private const uint CDN_INITDONE = unchecked((uint)(-601));
        private const uint CDN_SELCHANGE = unchecked((uint)(-601 - 1));
        private const uint CDN_FOLDERCHANGE = unchecked((uint)(-601 - 2));
        private const int GWL_WNDPROC = (-4);

        private const uint CDM_GETFOLDERPATH = (WM_USER + 0x0066);
        private const uint CDM_GETFILEPATH = (WM_USER + 101);
        private const uint CDM_SETCONTROLTEXT = (WM_USER + 104);

        private const uint OFN_READONLY = 0x00000001u;
        private const uint OFN_OVERWRITEPROMPT = 0x00000002u;
        private const uint OFN_HIDEREADONLY = 0x00000004u;
        private const uint OFN_NOCHANGEDIR = 0x00000008u;
        private const uint OFN_SHOWHELP = 0x00000010u;
        private const uint OFN_ENABLEHOOK = 0x00000020u;
        private const uint OFN_ENABLETEMPLATE = 0x00000040u;
        private const uint OFN_ENABLETEMPLATEHANDLE = 0x00000080u;
        private const uint OFN_NOVALIDATE = 0x00000100u;
        private const uint OFN_ALLOWMULTISELECT = 0x00000200u;
        private const uint OFN_EXTENSIONDIFFERENT = 0x00000400u;
        private const uint OFN_PATHMUSTEXIST = 0x00000800u;
        private const uint OFN_FILEMUSTEXIST = 0x00001000u;
        private const uint OFN_CREATEPROMPT = 0x00002000u;
        private const uint OFN_SHAREAWARE = 0x00004000u;
        private const uint OFN_NOREADONLYRETURN = 0x00008000u;
        private const uint OFN_NOTESTFILECREATE = 0x00010000u;
        private const uint OFN_NONETWORKBUTTON = 0x00020000u;
        private const uint OFN_NOLONGNAMES = 0x00040000u;     // force no long names for 4.x modules
        private const uint OFN_EXPLORER = 0x00080000u;       // new look commdlg
        private const uint OFN_NODEREFERENCELINKS = 0x00100000u;
        private const uint OFN_LONGNAMES = 0x00200000u;      // force long names for 3.x modules
        private const uint OFN_ENABLEINCLUDENOTIFY = 0x00400000u;
        private const uint OFN_ENABLESIZING = 0x00800000u;
        private const uint OFN_DONTADDTORECENT = 0x02000000u;
        private const uint OFN_FORCESHOWHIDDEN = 0x10000000u;    // Show All files including System and hidden files


        /// <summary>
        /// Character capacity of the returned-file buffer and of the folder path query.
        /// </summary>
        private const int MAX_PATH = 8192;

        #endregion

        private MSFileView _control;

        /// <summary>
        /// Width and height by which the dialog's client area exceeds the built-in list view,
        /// measured once at init. WM_SIZE subtracts them so the view keeps the same margins: a
        /// 600-wide client with a 500-wide list gives 100, and resizing to 800 makes the view 700
        /// wide.
        /// </summary>
        private int _dx;
        private int _dy;
        /// <summary>
        /// Acceptance flag read by PromptIntervalCollection; it is set from GetOpenFileName's
        /// result, or by a double-click just before that handler closes the dialog.
        /// </summary>
        private bool _accepted;
        /// <summary>
        /// Starting folder for the dialog, replaced by each folder the user navigates to.
        /// </summary>
        private string _path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        // Pinvoke to open dialog
        [DllImport("Comdlg32.DLL", CharSet = CharSet.Auto)]
        public static extern bool GetOpenFileName([In, Out] OPENFILENAME ofn);

        /// <summary>
        /// Disposes the view and detaches from the dialog window handle taken in the hook.
        /// </summary>
        public void Dispose()
        {
            if (_control != null)
            {
                _control.Dispose();
            }
            ReleaseHandle();
        }

        public static IntervalCollection PromptIntervalCollection(IWin32Window dialogOwner, string defaultDefaultPath)
        {
            MSSymbolRef symbRef;
            // Same as the overload below, with the symbol reference discarded.
            return PromptIntervalCollection(dialogOwner, defaultDefaultPath, out symbRef);
        }

        public static IntervalCollection PromptIntervalCollection(IWin32Window dialogOwner,
            string defaultDefaultPath,
            out MSSymbolRef symbRef)
        {
            // Stays null on every path that returns null.
            symbRef = null;

            // Registration must happen before the dialog's view makes any MSFL calls.
            Helpers.InitMetaStock();

            MetaStockOpenDialog openFileInfo = new MetaStockOpenDialog();
            try
            {
                {
                    try
                    {
                        // The last used folder, or the caller's default, becomes the start folder
                        // only when it exists; registry or IO errors just leave the Personal
                        // folder in place.
                        string path = Registry.GetSetting("LastMSPath", defaultDefaultPath);
                        if (path != null && path != "" && Directory.Exists(path + "\\"))
                        {
                            openFileInfo.Path = path;
                        }
                    }
                    catch
                    {
                    }
                }

                openFileInfo.ShowDialog(dialogOwner, out OPENFILENAME ofn);
                // Cancelling, or closing without an accepting double-click, ends with null.
                if (!openFileInfo._accepted)
                {
                    return null;
                }
                // The text after the last backslash of the returned name is the symbol put into
                // the file-name box, and the view is told to select it if it is not already
                // selected.
                string[] components = ofn.file.Trim().Split('\\');
                openFileInfo.UpdateSelectedItem(components[components.Length - 1]);
                IList datum;
                MSFLSecurityInfo secInfo;
                // Reads the selected security through the view; data stays null if no view was
                // ever created.
                openFileInfo.GetData(out datum, out secInfo);
                if (datum == null)
                {
                    return null;
                }

                // Returned to the caller with the folder and security info of the chosen data.
                symbRef = new MSSymbolRef();
                symbRef.Path = openFileInfo.Path;
                symbRef.SecInfo = secInfo;

                try
                {
                    // Saving the folder is best effort; a registry error does not lose the loaded
                    // data.
                    Registry.SaveSetting("LastMSPath", openFileInfo.Path);
                }
                catch
                {
                }

                return Helpers.CreateIntervalCollection(secInfo, datum);
            }
            finally
            {
                // Runs on every exit, releasing the view and the dialog handle even when reading
                // throws.
                if (openFileInfo != null)
                {
                    ((IDisposable)openFileInfo).Dispose();
                }
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
            }
        }

        public void ShowDialog(IWin32Window owner, out OPENFILENAME ofn)
        {
            // structSize must match the marshalled size of the structure for the API to accept it.
            ofn = new OPENFILENAME();
            ofn.structSize = Marshal.SizeOf(ofn);
            ofn.hwndOwner = owner == null ? IntPtr.Zero : owner.Handle;
            ofn.hInstance = Kernel32.GetModuleHandle(null);
            // Filter entries are null-separated description and pattern pairs; "*." matches names
            // without an extension.
            ofn.filter = "MetaStock Data files\0*.\0";
            ofn.filterIndex = 0;
            // A buffer of MAX_PATH null characters receives the selected path, and maxFile tells
            // the API its length.
            ofn.file = new string(new char[MAX_PATH]);
            ofn.maxFile = ofn.file.Length;
            ofn.fileTitle = new string(' ', 254);
            ofn.maxFileTitle = 255;
            ofn.initialDir = _path;
            ofn.title = "Open MetaStock file";
            // OFN_ENABLEHOOK routes notifications to OFNCallbackProc, OFN_EXPLORER gives the
            // layout whose control ids this class uses, and OFN_ENABLESIZING lets the user resize,
            // which drives WM_SIZE.
            ofn.flags = (int)(OFN_HIDEREADONLY | OFN_ENABLEHOOK | OFN_PATHMUSTEXIST |
                OFN_EXPLORER | OFN_ENABLESIZING);
            ofn.hook = new MessageProc(OFNCallbackProc);

            // Reset so that an accept from a previous run does not carry over.
            _accepted = false;
            // A double-clicked daily file closes the dialog with WM_CLOSE, which also counts as
            // accepted.
            _accepted = GetOpenFileName(ofn) || _accepted;
        }

        private int OFNCallbackProc(IntPtr hwnd, uint uMsg, IntPtr wParam, IntPtr lParam)
        {
            if (hwnd == System.IntPtr.Zero)
            {
                return 0;
            }
            // With an explorer hook, hwnd is the hook's child dialog; its parent is the visible
            // dialog that owns the standard controls.
            IntPtr hwndDlg = User32.GetParent(hwnd);
            switch (uMsg)
            {
                case 0x4e:   //case WM_NOTIFY: 
                    // Get header data
                    if (lParam == IntPtr.Zero)
                    {
                        return 0;
                    }
                    NMHDR nmhdr = new NMHDR();
                    // lParam points to an NMHDR, whose code tells which notification arrived.
                    Marshal.PtrToStructure(lParam, nmhdr);
                    uint code = nmhdr.code;
                    if (code == CDN_INITDONE)
                    {
                        RECT rptDiag = new RECT();
                        RECT rptList = new RECT();
                        POINTAPI ptList = new POINTAPI();
                        POINTAPI ptDiag = new POINTAPI();

                        IntPtr listView = User32.GetDlgItem(hwndDlg, ID_LISTVIEW);
                        User32.GetClientRect(hwndDlg, rptDiag);
                        User32.GetClientRect(listView, rptList);
                        // ptList and ptDiag start at 0,0, so ClientToScreen yields the screen
                        // positions of the list view's and the dialog's client origins. Their
                        // difference is the list view's offset inside the dialog.
                        User32.ClientToScreen(listView, ptList);
                        User32.ClientToScreen(User32.GetParent(listView), ptDiag);

                        _dx = (rptDiag.right - rptDiag.left) - (rptList.right - rptList.left);
                        _dy = (rptDiag.bottom - rptDiag.top) - (rptList.bottom - rptList.top);

                        // Subclassing the dialog routes its messages, including WM_SIZE, through
                        // WndProc below.
                        base.AssignHandle(hwndDlg);

                        // Create control
                        if (_control == null)
                        {
                            // The view is created only on the first init, parented into the dialog
                            // over the list view, and hidden until a folder with a MASTER file is
                            // shown.
                            _control = new MSFileView();
                            _control.Top = ptList.y - ptDiag.y;
                            _control.Left = ptList.x - ptDiag.x;
                            _control.Width = rptList.right - rptList.left;
                            _control.Height = rptList.bottom - rptList.top;
                            _control.SelectionChanged += new EventHandler(View_SelectionChanged);
                            _control.ItemDoubleClick += new EventHandler(View_ItemDoubleClick);
                            User32.SetParent(_control.Handle, hwndDlg);
                            _control.Visible = false;
                        }

                        return 0;
                    }
                    else if (code == CDN_FOLDERCHANGE)
                    {
                        if (_control == null)
                        {
                            return 0;
                        }
                        // Any failure while loading is discarded, so the dialog keeps running.
                        try
                        {
                            // Load new msf file from folder list
                            StringBuilder builder = new StringBuilder(MAX_PATH);
                            // CDM_GETFOLDERPATH fills the builder with the folder now shown.
                            User32.SendMessage(hwndDlg, CDM_GETFOLDERPATH, builder.Capacity, builder);
                            _path = builder.ToString();
                            string mf = System.IO.Path.Combine(_path, "MASTER");
                            // The view is shown only when the folder contains a MASTER file;
                            // otherwise its directory is closed and the normal file list shows
                            // through.
                            _control.Visible = System.IO.File.Exists(mf);
                            if (_control.Visible)
                            {
                                _control.LoadDirectory(_path);
                            }
                            else
                            {
                                _control.CloseDirectory();
                            }
                            // The file-name label reads "Symbol:" over MetaStock folders and
                            // "Folder name:" elsewhere.
                            string label = (_control.Visible ? "Symbol:" : "Folder name:");
                            User32.SendMessage(
                                User32.GetDlgItem(hwndDlg, ID_LABEL_FILENAME),
                                WM_SETTEXT, 0, label);
                        }
                        catch
                        {
                        }
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }

                case 0x110: //case WM_INITDIALOG:
                case 0x2: //case WM_DESTROY:
                    break;


                default:
                    return 0;
            }
            // Returning 0 from the hook leaves the dialog's default handling in place for every
            // message.
            return 0;
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            uint nMsg = (uint)m.Msg;
            switch (nMsg)
            {
                case WM_SIZE:
                    if (_control != null)
                    {
                        RECT rect = new RECT();
                        User32.GetClientRect(Handle, rect);

                        // The new size is the client size minus the margins measured at init.
                        _control.Width = (rect.right - rect.left) - _dx;
                        _control.Height = (rect.bottom - rect.top) - _dy;

                        //Invalidate controls below
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_BUTTON_OK),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_BUTTON_CANCEL),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_LABEL_FILETYPE),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_COMBO_FILETYPE),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_LABEL_FILENAME),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                        User32.RedrawWindow(
                            User32.GetDlgItem(Handle, ID_COMBO_FILENAME),
                            IntPtr.Zero, IntPtr.Zero,
                            RDW_INVALIDATE);
                    }
                    break;
            }
            // Every message, including WM_SIZE, still reaches the dialog's own handling.
            base.WndProc(ref m);
        }

        public bool UpdateSelectedItem(string name)
        {
            bool updated = false;
            // Returns true only when name is non-null, differs from the current selection, and the
            // view manages to select it.
            if (name != null && name != _control.SelectedItem())
            {
                updated = _control.SelectItem(name);
            }
            return updated;
        }

        public void GetData(out IList data, out MSFLSecurityInfo secInfo)
        {
            data = null;
            secInfo = new MSFLSecurityInfo();

            if (_control != null)
            {
                // Without a view the outputs stay null data and empty info.
                _control.GetData(out data, out secInfo);
            }
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            string selItem = _control.SelectedItem();
            if (selItem != null)
            {
                // Writing the name into the file-name combo makes the dialog return it in
                // ofn.file, which PromptIntervalCollection later splits to reselect the item.
                User32.SendMessage(Handle,
                    CDM_SETCONTROLTEXT, ID_COMBO_FILENAME, selItem);
            }
        }

        private void View_ItemDoubleClick(object sender, EventArgs e)
        {
            string selItem = _control.SelectedItem();
            if (selItem != null)
            {
                // A folder is opened by selecting its entry in the dialog's own list view and
                // pressing OK, so the dialog navigates there and raises CDN_FOLDERCHANGE.
                if (_control.SelectionIsFolder())
                {
                    IntPtr lvMain = User32.GetDlgItem(
                        User32.GetDlgItem(Handle, ID_LISTVIEW_MAIN), 1u);
                    LVFINDINFO fi = new LVFINDINFO();
                    fi.flags = LVFI_STRING;
                    fi.psz = selItem;
                    // Searches the whole list for the exact text; -1 means no match, and nothing
                    // else happens.
                    int pos = User32.SendMessage(lvMain, LVM_FINDITEM, -1, fi);
                    if (pos != -1)
                    {
                        LVITEM lvItem = new LVITEM();
                        // 3 is LVIS_FOCUSED | LVIS_SELECTED, and the same mask applies just those
                        // two bits.
                        lvItem.state = 3;
                        lvItem.stateMask = lvItem.state;
                        User32.SendMessage(lvMain, LVM_SETITEMSTATE, pos, lvItem).ToString();
                        User32.SendMessage(Handle, WM_COMMAND, ID_BUTTON_OK,
                            User32.GetDlgItem(Handle, ID_BUTTON_OK));
                    }
                }
                else
                {
                    try
                    {
                        // Intraday files are refused with a message, and the dialog stays open.
                        if (_control.SelectedItemIsIntraday())
                        {
                            MessageBox.Show("This file could not be opened.\r\n" +
                                Preferences.AppName + " does not support intraday Metastock files.",
                                Preferences.AppName,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            // Set before WM_CLOSE because GetOpenFileName then returns false;
                            // ShowDialog ORs this flag in, so the close counts as accepted.
                            _accepted = true;
                            User32.SendMessage(Handle, WM_CLOSE, 0u, IntPtr.Zero);
                        }
                    }
                    catch (MetaStockApiException ex)
                    {
                        // MetaStock errors raised while checking the file are shown with their
                        // code and text, leaving the dialog open.
                        MessageBox.Show(String.Format("This file could not be opened due to the following Metastock error:" +
                            "\r\n({0}) {1}", (int)ex.ErrorNumber, ex.Message),
                            Preferences.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
    }
}
