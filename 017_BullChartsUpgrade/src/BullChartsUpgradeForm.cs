/*
 * Runs the upgrade or rollback window. The constructor reads the title and version from app
 * settings and decides which buttons and whether the BCUserData checkbox to show. The Upgrade or
 * Rollback button starts a worker thread that receives this form as its argument. The worker
 * reports back through the Invoke... methods, which marshal progress, label, finish and close
 * calls onto the UI thread, because the controls may only be changed there. Field t keeps the
 * worker so closeApp can abort it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Configuration;


namespace BullChartsUpgrade
{
    public partial class BullChartsUpgradeForm : Form
    {
        /// <summary>
        /// Set by the first updateProcessBar call, so the extra PerformStep happens only once for
        /// the life of the form.
        /// </summary>
        public Boolean processBarRunning = false;
        private Thread t;
        private delegate void updateProcessBarDelegate(int value);
        private delegate void updateProcessLblDelegate(String value);
        private delegate void closeAppDelegate();
        private delegate void updateButtonsWhenFinishDelegate();

        /// <summary>
        /// Field initializers run before the constructor body, so this holds the raw setting with a
        /// {0} slot for the version. A missing "title" key makes ToString throw, and the form
        /// cannot be created.
        /// </summary>
        private String Title = System.Configuration.ConfigurationManager.AppSettings["title"].ToString();

        public BullChartsUpgradeForm()
        {
            // The same rule applies to the "version" key; its value fills the {0} slot of Title on
            // the next line.
            String bcVersion = ConfigurationManager.AppSettings["version"].ToString();

            Title = String.Format(Title, bcVersion);
            InitializeComponent();
            // Must follow InitializeComponent, because it changes the checkbox that the designer
            // code creates.
            initMigrateBCUserDataChkBx();


            // Appends to a static Utils value, so each construction of the form appends the
            // version again.
            Utils.BackupSuccessLogMessage += bcVersion;


           ProcessLbl.Text = "";
   
            // Replaces the caption set in the designer with the formatted title.
            this.Text = Title;
            // Rollback is offered only when the first backup folder exists on the C drive.
            Boolean showRollBack = System.IO.Directory.Exists(@"C:\BullChartsBackup\1");

            if (showRollBack) RollbackBtn.Visible = true;
            else RollbackBtn.Visible = false;

            //if this is population mode then hide the button
            if (Title.ToLower().IndexOf("population") > -1)
            {
                // Any title containing "population", in any letter case, relabels the button. The
                // button still runs the same Upgrade_Click handler.
                UpgradeBtn.Text = "Populate";
                RollbackBtn.Visible = false;
            }
        }

        /// <summary>
        /// Shows the migration checkbox only when the installed version is below 4.2, compared by
        /// major and minor parts. Inputs "3.9" and "4.1.7" show it; "4.2" and "5.0" leave it
        /// hidden.
        /// </summary>
        private void initMigrateBCUserDataChkBx()
        {
            migrateBCUserDataChkBx.Visible = false;
            Boolean result = false;
            String currentVer = Utils.getBullChartsCurrentVersion();
            String[] currentVerPart = currentVer.Split('.');
            // A string without a dot, such as an empty one, splits into a single part, so the box
            // stays hidden and unchecked.
            if (currentVerPart.Length < 2)
            {
                //no point doing anything
                return;
            }
            else
            {
                // Convert.ToInt32 throws FormatException if either part is not a whole number,
                // which aborts construction of the form.
                Int32 major = Convert.ToInt32(currentVerPart[0]);
                Int32 minor = Convert.ToInt32(currentVerPart[1]);
                if (major < 4)
                {
                    migrateBCUserDataChkBx.Visible = true;
                    result = true;

                }
                else if (major == 4 && minor <= 1)
                {
                    migrateBCUserDataChkBx.Visible = true;
                    result = true;
                }
                if (result)
                {
                    // When the new SQLite file is absent the box starts checked. The
                    // CheckedChanged warning only appears when that file exists, so checking the
                    // box here shows no message.
                    Boolean dbExists = DBUtils.FileExists("BullUser.sqlite");
                    if (!dbExists) migrateBCUserDataChkBx.Checked = true;
                }
            }
         
        }

        public Boolean MigrateBCUserDataChecked()
        {
            return migrateBCUserDataChkBx.Checked;
        }


        private void CancelBtn_Click(object sender, EventArgs e)
        {
            closeApp();
        }

        private void Upgrade_Click(object sender, EventArgs e)
        {
            //kill BCDataDowloader process if it is running
            Process[] processList = Process.GetProcessesByName("BCDataDowloader");
            // Only the first matching process is killed; any further instances keep running.
            if (processList.Length > 0)
            {
                processList[0].Kill();
            }

            
            // Both buttons are disabled before the check. If BullCharts is missing or running,
            // nothing starts, Upgrade and Rollback stay disabled, and Cancel remains usable.
            RollbackBtn.Enabled = false;
            UpgradeBtn.Enabled = false;

            if (Utils.BullChartsExists() && !Utils.IsBullChartsRunning()) 
            {
                CancelBtn.Enabled = false;
                // The form is passed as the thread parameter so the worker can call the Invoke
                // methods on it.
                t = new Thread(Utils.RunUpgradeProcess);
                t.Start(this);
            }

 
        }

        public void updateProcessBar(int value)
        {

            // Runs on the UI thread via InvokeUpdateProcessBar. A value outside the bar's default
            // 0 to 100 range throws ArgumentOutOfRangeException.
            progressBar1.Value = value;

            if (!processBarRunning)
            {
                // PerformStep adds the bar's Step, which the designer leaves at its default, on
                // top of the value just set.
                progressBar1.PerformStep();
                processBarRunning = true;
            }
        }

        public void updateProcessLbl(String value)
        {
            ProcessLbl.Text = value;
        }

        public void InvokeUpdateProcessBar(int value)
        {
            updateProcessBarDelegate del = new updateProcessBarDelegate(this.updateProcessBar);
            // Control.Invoke blocks the calling worker until the UI thread has run the delegate.
            Invoke(del, new Object[] { value });
        }

        public void InvokeUpdateProcessLbl(String value)
        {
            updateProcessLblDelegate del = new updateProcessLblDelegate(this.updateProcessLbl);
            Invoke(del, new Object[] { value });

        }

        public void InvokeUpdateButtonsWhenFinish()
        {
            updateButtonsWhenFinishDelegate del = new updateButtonsWhenFinishDelegate(updateButtonsWhenFinish);
            Invoke(del, new Object[] { });

        }

        public void closeApp()
        {
            if (t != null)
            {
                // A worker that is still running is aborted before the application exits.
                if (t.IsAlive) t.Abort();
            }
            Application.Exit();

        }
        public void InvokeCloseAppDelegate()
        {
            closeAppDelegate del = new closeAppDelegate(this.closeApp);
            Invoke(del, new Object[] { });
        }

        /// <summary>
        /// Leaves only the Finish button, which still runs CancelBtn_Click and so exits the
        /// application.
        /// </summary>
        public void updateButtonsWhenFinish()
        {
            CancelBtn.Text = "Finish";
            CancelBtn.Enabled = true;
            UpgradeBtn.Visible = false;
            RollbackBtn.Visible = false;

        }

        private void RollbackBtn_Click(object sender, EventArgs e)
        {
            RollbackBtn.Enabled = false;
            UpgradeBtn.Enabled = false;
            // Cancel is disabled here as well, so a rollback cannot be
            // interrupted from the form.
            CancelBtn.Enabled = false;

            if (Utils.BullChartsExists() && !Utils.IsBullChartsRunning())
            {
                t = new Thread(Utils.RunRollbackProcess);
                t.Start(this);
            }
            else
            {
                // Unlike Upgrade_Click, a failed precondition here re-enables all three buttons.
                RollbackBtn.Enabled = true;
                UpgradeBtn.Enabled = true;
                CancelBtn.Enabled = true;
            }
            
        }

        private void migrateBCUserDataChkBx_CheckedChanged(object sender, EventArgs e)
        {
            if (migrateBCUserDataChkBx.Checked)
            {
                if (DBUtils.FileExists("BullUser.sqlite"))
                {
                    // With only an OK button the user cannot decline here; the box stays checked
                    // and migration remains selected.
                    MessageBox.Show("You already have new BullUser Database.\nThe migration process will remove the current data in the new BCUser.\nAre you sure you want to migrate?", "BCUser already exists!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
    }
}
