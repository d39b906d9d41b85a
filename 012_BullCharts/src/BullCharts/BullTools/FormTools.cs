/*
 * Presents a fixed dialog of maintenance actions on the user's chart files and registry settings.
 * The template and workspace resets each back up a file under a new name in the same folder before
 * replacing or deleting it. Every such copy goes through CopyFile, which starts a FileCopyer and
 * blocks on syncEvent until one of its two event handlers records the outcome in copySuccess. The
 * anti-alias, heartbeat and PDF reader buttons read a stored value, flip it, write it back and
 * relabel themselves. The constructor reads those same values so the labels match the stored state
 * when the dialog opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Microsoft.Win32;

using BelbeNix.Controls;
using BelbeNix.DataManager;
using BelbeNix.Agent;

namespace BullCharts.BullTools
{
    public class FormTools : System.Windows.Forms.Form
    {
        /// <summary>
        /// File name of the user's default template, looked up in the user's app data folder.
        /// </summary>
        const string DefaultTemplate = "DefaultTemplate.bct";
        /// <summary>
        /// Base name handed to MakeName when choosing a backup name for the user's default
        /// template.
        /// </summary>
        const string DefaultTemplateName = "DefaultTemplate";
        /// <summary>
        /// Template file copied from the shipped templates folder over the user's default template.
        /// </summary>
        const string FactoryDefaultTemplate = "Plain.bct";
        /// <summary>
        /// Outcome of the latest CopyFile call, written by the copier event handlers before they
        /// signal syncEvent.
        /// </summary>
        bool copySuccess = false;

        public FormTools()
        {
            InitializeComponent();

            // A missing TrimCache setting shows as 65 days.
            int trimCacheDays = BelbeNix.ChartsFramework.Registry.GetSetting("TrimCache", 65);
            TrimCacheTxt.Text = trimCacheDays.ToString();

            // Seeds the toggle field so the first click flips the stored state rather than the
            // field's initial true.
            enableSmoothingline = BelbeNix.ChartsFramework.Registry.GetSetting("AntiAlias", true);
            // The designer label reads "Disable Anti-Alias", so it only needs changing when
            // smoothing is off.
            if (!enableSmoothingline)
            {
                antiAliasBtn.Text = "Enable Anti-Alias";
            }
            // The value is compared as text, so only a stored 1 counts as on; a missing value
            // falls back to 0.
            string val = RegRoot.GetValue("HeartBeat", 0).ToString();
            if (val == "1")
            {
                heartbeatBtn.Text = "Disable Diagnostic Heartbeat";
            }

            bool usePdfReader = BelbeNix.ChartsFramework.Registry.GetSetting("PdfReader", false);

            // Shares the labelling logic with the click handler so both show the same wording for
            // the same state.
            setTextForPdfButton(usePdfReader);
        }

        private void btnResetDefaultTemplate_Click(object sender, EventArgs e)
        {
            ResetDefalutTemplate();
        }

        /// <summary>
        /// Back up the user's default template and restore the factory default template.
        /// </summary>
        private void ResetDefalutTemplate()
        {
            // Collects one line per step taken and is shown as a single message at the end.
            string text = "";

            string userTemplate = Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, DefaultTemplate);
            if (File.Exists(userTemplate))
            {
                // The backup name comes from MakeName, given the base name and every .bct file
                // already in the folder.
                string fileName = Path.Combine(BelbeNix.Utils.Path.UserAppDataPath,
                   BelbeNix.Utils.Path.MakeName(DefaultTemplateName, Directory.GetFiles(BelbeNix.Utils.Path.UserAppDataPath, "*.bct")) + ".bct");
                bool succeed = CopyFile(userTemplate, fileName, "Default template file has been copied to " + fileName);
                // A failed backup stops the reset before the user's template is overwritten; the
                // exception handler has already reported the error.
                if (!succeed) return;

                text = "Old default template file has been copied to " + fileName;
            }
            string factoryDefaultTemplate = Path.Combine(BelbeNix.ChartsFramework.Preferences.DefaultTemplatesFolder, FactoryDefaultTemplate);
            if (File.Exists(factoryDefaultTemplate))
            {
                // Copies over the user's template, whose old contents were backed up above if it
                // existed.
                bool succeed = CopyFile(factoryDefaultTemplate, userTemplate, "Default template has been restored to factory default template.");
                if (!succeed) return;

                text += string.Format("\nFactory default template has been restored to {0}.", userTemplate);
            }
            else
            {
                // Without the factory file, the user's template is deleted instead of replaced,
                // which is why the backup runs first.
                text += string.Format("\nFactory default template can not be found in {0}.", factoryDefaultTemplate);

                // The && means DeleteFile runs only when the file exists, and success is reported
                // only when the delete worked.
                if (File.Exists(userTemplate) && DeleteFile(userTemplate))
                    text += string.Format("\nDelete default template {0} successfully.", userTemplate);
            }

            if (text.Length > 0)
                BelbeNix.Utils.MessageHelper.ShowInformationMessage(text, "BullTools");
        }

        private void btnCopyLastworkspace_Click(object sender, EventArgs e)
        {
            ResetLastUsedWorkspace();

        }

        private void ResetLastUsedWorkspace()
        {
            string text = "";

            // The workspace's folder and base name are used below to build the backup path beside
            // it.
            string lastWorkspace = BelbeNix.ChartsFramework.Preferences.LastWorkspacePath;
            string directoryName = Path.GetDirectoryName(lastWorkspace);
            string fileName = Path.GetFileNameWithoutExtension(lastWorkspace);

            // Empty the latest recent symbols
            emptyLatestRecentSymbol();

            if (!File.Exists(lastWorkspace))
            {
                text = string.Format("Last used Workspace file can not be found in {0}.", directoryName);
            }
            else
            {
                // For example, a workspace at C:\W\Main.bw is copied to C:\W\ under a name
                // MakeName builds from "Main" and the existing .bw files there.
                fileName = Path.Combine(directoryName, BelbeNix.Utils.Path.MakeName(fileName, Directory.GetFiles(directoryName, "*.bw")) + ".bw");
                bool succeed = CopyFile(lastWorkspace, fileName, "Last Used Workspace file has been copied to " + fileName);
                // A failed copy returns before the delete, so the original workspace is kept.
                if (!succeed) return;

                text = "Last Used Workspace file has been copied to " + fileName;

                // The original is deleted only after its copy has succeeded.
                if (DeleteFile(lastWorkspace))
                    text += string.Format("\nDelete last used Workspace file {0} successfully.", lastWorkspace);
            }

            if (text.Length > 0)
                BelbeNix.Utils.MessageHelper.ShowInformationMessage(text, "BullTools");
        }

        /// <summary>
        /// Makes an asynchronous FileCopyer job synchronous for the caller and returns whether it
        /// succeeded.
        /// </summary>
        private bool CopyFile(string sourceFile, string destFile, string message)
        {
            // Cleared first so a true left over from an earlier copy cannot be returned.
            this.copySuccess = false;
            ArrayList sourceFiles = new ArrayList();
            sourceFiles.Add(sourceFile);
            ArrayList destFiles = new ArrayList();
            destFiles.Add(destFile);

            // FileCopyer takes lists, so the single source and destination are each wrapped in a
            // one-item ArrayList.
            FileCopyer copyer = new FileCopyer(sourceFiles, destFiles, message, "");
            copyer.ExceptionThrown += new BelbeNix.Utils.ExceptionEventHandler(this.copyer_ExceptionThrown);
            copyer.UpdateComplete += new EventHandler(this.copyer_UpdateComplete);
            copyer.StartUpdate();

            // Blocks the calling thread until a copier handler calls Set; it relies on FileCopyer
            // raising either ExceptionThrown or UpdateComplete.
            this.syncEvent.WaitOne();

            return this.copySuccess;

        }

        /// <summary>
        /// Records failure and reports the error before signalling, so CopyFile reads false once
        /// released.
        /// </summary>
        private void copyer_ExceptionThrown(object sender, BelbeNix.Utils.ExceptionEventArgs e)
        {
            this.copySuccess = false;
            BelbeNix.Utils.MessageHelper.ShowInformationMessage("Error in copy file:" + e.Exception.Message, "BullTools");
            this.syncEvent.Set();
        }

        /// <summary>
        /// Sets copySuccess before Set so the waiting CopyFile reads true.
        /// </summary>
        private void copyer_UpdateComplete(object sender, EventArgs e)
        {
            this.copySuccess = true;
            // Holds CopyFile's return back by two seconds after a successful copy.
            Thread.Sleep(2000);
            this.syncEvent.Set();
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including when it never existed; returns
        /// false only when an exception was caught and shown.
        /// </summary>
        private bool DeleteFile(string file)
        {

            try
            {
                if (File.Exists(file))
                {
                    // Resets attributes such as read-only before deleting, since File.Delete
                    // throws on a read-only file.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                return true;
            }
            catch (Exception ex)
            {
                BelbeNix.Utils.MessageHelper.ShowInformationMessage("Error when delete default template file:" + ex.Message, "BullTools");
                return false;
            }
        }

        private void btnUpdateTableStructure_Click(object sender, EventArgs e)
        {
            // Queues one updater per table with the numbers shown, then runs them inside the modal
            // progress dialog.
            MultiTaskUpdater mt = new MultiTaskUpdater();
            mt.AddTask(GetCash_Intervals(), 30);
            mt.AddTask(GetHist_Daily(), 150);
            mt.AddTask(GetLive_Snapshot(), 10);

            using (FormProgress fp = new FormProgress())
            {
                fp.ClosingMessage = "Update table definition";
                fp.UpdateTask = mt;
                fp.ShowDialog();
                // A result box appears only when the dialog leaves a closing message and the
                // updater's report is not empty.
                if (fp.ClosingMessage != null && fp.UpdateTask.Report != "")
                    MessageBox.Show(fp.ClosingMessage, "BullCharts Tools", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Lists the expected columns for the table named in the return statement; this is the only
        /// list that starts with an Interval column.
        /// </summary>
        private BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater GetCash_Intervals()
        {
            List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition> definitions = new List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition>();

            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Interval", "int", 10, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Symbol", "varchar", 20, -1, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("StartDate", "smalldatetime", 16, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("EndDate", "smalldatetime", 16, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Open", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("High", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Low", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Close", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Volume", "decimal", 24, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Value", "decimal", 32, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Trades", "decimal", 9, 3, false));

            return new BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater("Cache_Intervals", definitions);
        }

        /// <summary>
        /// Same price columns as the interval table, keyed by Date, with Open_Interest and
        /// Dilution_Factor added.
        /// </summary>
        private BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater GetHist_Daily()
        {
            List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition> definitions = new List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition>();

            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Symbol", "varchar", 20, -1, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Date", "smalldatetime", 16, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Open", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("High", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Low", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Close", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Volume", "decimal", 24, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Value", "decimal", 32, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Trades", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Open_Interest", "decimal", 9, 3, true));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Dilution_Factor", "decimal", 18, 9, false));

            return new BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater("Hist_Daily", definitions);
        }

        /// <summary>
        /// Mirrors the daily layout with an AsxDate column, but Volume and Trades pass 0 as the
        /// fourth argument where the other tables pass 3.
        /// </summary>
        private BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater GetLive_Snapshot()
        {
            List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition> definitions = new List<BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition>();

            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Symbol", "varchar", 20, -1, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("AsxDate", "smalldatetime", 16, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Open", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("High", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Low", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Close", "decimal", 9, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Volume", "decimal", 24, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Value", "decimal", 32, 3, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Trades", "decimal", 9, 0, false));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Open_Interest", "decimal", 9, 3, true));
            definitions.Add(new BelbeNix.DataManager.TableDefinitionManagement.ColumnDefinition("Dilution_Factor", "decimal", 18, 9, false));

            return new BelbeNix.DataManager.TableDefinitionManagement.TableDefinitionUpdater("Live_Snapshot", definitions);
        }

        private void disableConnectStartupBtn_Click(object sender, EventArgs e)
        {
            // Only ever writes 0; nothing in this form writes the setting back to another value.
            RegRoot.SetValue("ConnectOnStartup", 0);
            MessageBox.Show("The setting has been update successfully", "Disable Connect on startup", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }


        private void emptyLatestRecentSymbol()
        {
            // Writes an empty string to the Symbol000 value under the BullCharts key.
            BullChartsRegRoot.SetValue("Symbol000", "");
        }

        /// <summary>
        /// Each read opens the key afresh, and CreateSubKey creates it under the current user if it
        /// is absent.
        /// </summary>
        internal static RegistryKey RegRoot
        {
            get
            {
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BelbeNix.Agent.Preferences.RegistryPath);
            }
        }

        /// <summary>
        /// Same pattern as RegRoot, but for the BullCharts registry path.
        /// </summary>
        internal static RegistryKey BullChartsRegRoot
        {
            get
            {
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BelbeNix.Agent.Preferences.BullChartsRegistryPath);
            }
        }

        private void applyBtn_Click(object sender, EventArgs e)
        {
            int num = 65;
            // The 65 is overwritten by TryParse on either path; any text that is not a whole
            // number, such as "" or "30 days", saves nothing.
            if(int.TryParse(TrimCacheTxt.Text, out num))
            {
                // Any parsed integer is saved as typed, including 0 or a negative number; for
                // example "30" stores 30.
                BelbeNix.ChartsFramework.Registry.SaveSetting("TrimCache",num);
                MessageBox.Show("BullCharts update successfully!");
            }
            else
            {
                MessageBox.Show("Please enter a number");
            }
        }

        /// <summary>
        /// Mirrors the stored AntiAlias setting; the constructor loads it and each click flips and
        /// saves it.
        /// </summary>
        bool enableSmoothingline = true;
        private void antiAliasBtn_Click(object sender, EventArgs e)
        {
            if (enableSmoothingline)
            {
                enableSmoothingline = false;
                antiAliasBtn.Text = "Enable Anti-Alias mode";
            }
            else
            {
                enableSmoothingline = true;
                antiAliasBtn.Text = "Disable Anti-Alias mode";
            }
            BelbeNix.ChartsFramework.Registry.SaveSetting("AntiAlias",enableSmoothingline);
        }

        private void heartbeatBtn_Click(object sender, EventArgs e)
        {
            // Read fresh on every click, so a change made elsewhere in the registry is seen here.
            string val = RegRoot.GetValue("HeartBeat", 0).ToString();
            int newValue = 0;
            string message = "";
            // Any stored value other than "1", such as 0, 2 or a missing value, is treated as off,
            // so the click writes 1.
            if (val == "1")
            {
                newValue = 0;
                heartbeatBtn.Text = "Enable Diagnostic Heartbeat";
                message = "Diagnostic Heartbeat has been disabled.";
            }
            else
            {
                newValue = 1;
                heartbeatBtn.Text = "Disable Diagnostic Heartbeat";
                message = "Diagnostic Heartbeat has been enabled.";
            }
            RegRoot.SetValue("HeartBeat", newValue);
            // The message says the change takes effect only after restarting BullCharts.
            MessageBox.Show(message + "\nPlease restart BullCharts.", "BullTools Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void OpenPdfByReaderButton_Click(object sender, EventArgs e)
        {
            // Reads the stored value instead of keeping a field, so the registry alone holds the
            // current state.
            bool usePdfReader = BelbeNix.ChartsFramework.Registry.GetSetting("PdfReader", false);

            BelbeNix.ChartsFramework.Registry.SaveSetting("PdfReader", !usePdfReader);

            // Passes the newly saved value so the label describes the state just stored.
            setTextForPdfButton(!usePdfReader); 
        }

        private void setTextForPdfButton(bool usePdfReader)
        {
            // The label names the action the next click performs, not the current state.
            if (usePdfReader)
                OpenPdfByReaderButton.Text = "Click to Disable default PDF Reader";
            else
                OpenPdfByReaderButton.Text = "Click to Open PDF files by default PDF reader";
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Runtime Method

        private System.Windows.Forms.Button btnResetDefaultTemplate;
        private System.Windows.Forms.Button btnCopyLastworkspace;
        /// <summary>
        /// Starts unsignalled; each Set releases a single WaitOne and then resets itself, so each
        /// CopyFile call waits for its own copier's signal.
        /// </summary>
        private System.Threading.AutoResetEvent syncEvent = new System.Threading.AutoResetEvent(false);
        private System.Windows.Forms.Button btnUpdateTableStructure;
        private System.Windows.Forms.Button disableConnectStartupBtn;
        private System.Windows.Forms.TextBox TrimCacheTxt;
        private System.Windows.Forms.Label TrimCacheLbl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button applyBtn;
        private System.Windows.Forms.Button antiAliasBtn;
        private System.Windows.Forms.Button heartbeatBtn;
        private System.Windows.Forms.Button OpenPdfByReaderButton;
        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTools));
            this.btnResetDefaultTemplate = new System.Windows.Forms.Button();
            this.btnCopyLastworkspace = new System.Windows.Forms.Button();
            this.btnUpdateTableStructure = new System.Windows.Forms.Button();
            this.disableConnectStartupBtn = new System.Windows.Forms.Button();
            this.TrimCacheTxt = new System.Windows.Forms.TextBox();
            this.TrimCacheLbl = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.applyBtn = new System.Windows.Forms.Button();
            this.antiAliasBtn = new System.Windows.Forms.Button();
            this.heartbeatBtn = new System.Windows.Forms.Button();
            this.OpenPdfByReaderButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnResetDefaultTemplate
            // 
            this.btnResetDefaultTemplate.Location = new System.Drawing.Point(44, 15);
            this.btnResetDefaultTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.btnResetDefaultTemplate.Name = "btnResetDefaultTemplate";
            this.btnResetDefaultTemplate.Size = new System.Drawing.Size(216, 28);
            this.btnResetDefaultTemplate.TabIndex = 0;
            this.btnResetDefaultTemplate.Text = "Reset Default Template";
            this.btnResetDefaultTemplate.UseVisualStyleBackColor = true;
            this.btnResetDefaultTemplate.Click += new System.EventHandler(this.btnResetDefaultTemplate_Click);
            // 
            // btnCopyLastworkspace
            // 
            this.btnCopyLastworkspace.Location = new System.Drawing.Point(43, 64);
            this.btnCopyLastworkspace.Margin = new System.Windows.Forms.Padding(4);
            this.btnCopyLastworkspace.Name = "btnCopyLastworkspace";
            this.btnCopyLastworkspace.Size = new System.Drawing.Size(216, 28);
            this.btnCopyLastworkspace.TabIndex = 1;
            this.btnCopyLastworkspace.Text = "Delete last used Workspace ";
            this.btnCopyLastworkspace.UseVisualStyleBackColor = true;
            this.btnCopyLastworkspace.Click += new System.EventHandler(this.btnCopyLastworkspace_Click);
            // 
            // btnUpdateTableStructure
            // 
            this.btnUpdateTableStructure.Enabled = false;
            this.btnUpdateTableStructure.Location = new System.Drawing.Point(269, 164);
            this.btnUpdateTableStructure.Margin = new System.Windows.Forms.Padding(4);
            this.btnUpdateTableStructure.Name = "btnUpdateTableStructure";
            this.btnUpdateTableStructure.Size = new System.Drawing.Size(216, 28);
            this.btnUpdateTableStructure.TabIndex = 2;
            this.btnUpdateTableStructure.Text = "Fix Table structure";
            this.btnUpdateTableStructure.UseVisualStyleBackColor = true;
            this.btnUpdateTableStructure.Visible = false;
            this.btnUpdateTableStructure.Click += new System.EventHandler(this.btnUpdateTableStructure_Click);
            // 
            // disableConnectStartupBtn
            // 
            this.disableConnectStartupBtn.Location = new System.Drawing.Point(44, 114);
            this.disableConnectStartupBtn.Margin = new System.Windows.Forms.Padding(4);
            this.disableConnectStartupBtn.Name = "disableConnectStartupBtn";
            this.disableConnectStartupBtn.Size = new System.Drawing.Size(215, 28);
            this.disableConnectStartupBtn.TabIndex = 3;
            this.disableConnectStartupBtn.Text = "Do not connect on startup";
            this.disableConnectStartupBtn.UseVisualStyleBackColor = true;
            this.disableConnectStartupBtn.Click += new System.EventHandler(this.disableConnectStartupBtn_Click);
            // 
            // TrimCacheTxt
            // 
            this.TrimCacheTxt.Location = new System.Drawing.Point(227, 315);
            this.TrimCacheTxt.Margin = new System.Windows.Forms.Padding(4);
            this.TrimCacheTxt.Name = "TrimCacheTxt";
            this.TrimCacheTxt.Size = new System.Drawing.Size(48, 22);
            this.TrimCacheTxt.TabIndex = 4;
            // 
            // TrimCacheLbl
            // 
            this.TrimCacheLbl.Location = new System.Drawing.Point(35, 318);
            this.TrimCacheLbl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.TrimCacheLbl.Name = "TrimCacheLbl";
            this.TrimCacheLbl.Size = new System.Drawing.Size(184, 16);
            this.TrimCacheLbl.TabIndex = 5;
            this.TrimCacheLbl.Text = "Trim Minute data older than ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(284, 318);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 17);
            this.label1.TabIndex = 6;
            this.label1.Text = "days";
            // 
            // applyBtn
            // 
            this.applyBtn.Location = new System.Drawing.Point(175, 348);
            this.applyBtn.Margin = new System.Windows.Forms.Padding(4);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(100, 28);
            this.applyBtn.TabIndex = 7;
            this.applyBtn.Text = "Apply";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
            // 
            // antiAliasBtn
            // 
            this.antiAliasBtn.Location = new System.Drawing.Point(43, 164);
            this.antiAliasBtn.Margin = new System.Windows.Forms.Padding(4);
            this.antiAliasBtn.Name = "antiAliasBtn";
            this.antiAliasBtn.Size = new System.Drawing.Size(215, 28);
            this.antiAliasBtn.TabIndex = 8;
            this.antiAliasBtn.Text = "Disable Anti-Alias";
            this.antiAliasBtn.UseVisualStyleBackColor = true;
            this.antiAliasBtn.Click += new System.EventHandler(this.antiAliasBtn_Click);
            // 
            // heartbeatBtn
            // 
            this.heartbeatBtn.Location = new System.Drawing.Point(41, 217);
            this.heartbeatBtn.Margin = new System.Windows.Forms.Padding(4);
            this.heartbeatBtn.Name = "heartbeatBtn";
            this.heartbeatBtn.Size = new System.Drawing.Size(215, 28);
            this.heartbeatBtn.TabIndex = 9;
            this.heartbeatBtn.Text = "Enable Diagnostic Heartbeat";
            this.heartbeatBtn.UseVisualStyleBackColor = true;
            this.heartbeatBtn.Click += new System.EventHandler(this.heartbeatBtn_Click);
            // 
            // OpenPdfByReaderButton
            // 
            this.OpenPdfByReaderButton.Location = new System.Drawing.Point(41, 266);
            this.OpenPdfByReaderButton.Margin = new System.Windows.Forms.Padding(4);
            this.OpenPdfByReaderButton.Name = "OpenPdfByReaderButton";
            this.OpenPdfByReaderButton.Size = new System.Drawing.Size(215, 28);
            this.OpenPdfByReaderButton.TabIndex = 10;
            this.OpenPdfByReaderButton.Text = "Open PDF files by default PDF reader";
            this.OpenPdfByReaderButton.UseVisualStyleBackColor = true;
            this.OpenPdfByReaderButton.Click += new System.EventHandler(this.OpenPdfByReaderButton_Click);
            // 
            // FormTools
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 394);
            this.Controls.Add(this.OpenPdfByReaderButton);
            this.Controls.Add(this.heartbeatBtn);
            this.Controls.Add(this.antiAliasBtn);
            this.Controls.Add(this.applyBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TrimCacheLbl);
            this.Controls.Add(this.TrimCacheTxt);
            this.Controls.Add(this.disableConnectStartupBtn);
            this.Controls.Add(this.btnUpdateTableStructure);
            this.Controls.Add(this.btnCopyLastworkspace);
            this.Controls.Add(this.btnResetDefaultTemplate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "FormTools";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BullCharts Tools";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        #endregion

    }
}
