/*
 * Shows the given scans in their run order, lets the user reorder them with Move Up and Move Down,
 * and lets the user choose how a batch of scans gets its securities. The constructor builds the
 * controls and then fills the list, and each row keeps its Scan in Tag. OrderedList and ScanType
 * read the controls at the moment they are called, so the caller reads them after the dialog
 * closes to get the final order and mode.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.BullScan;

namespace BelbeNix.ChartsFramework
{
	public class FormScanOption : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.GroupBox groupBox1;
		private BelbeNix.Controls.MoveableListView lstScans;
		
		private System.Windows.Forms.RadioButton chkUseSameSecurity;
		private System.Windows.Forms.RadioButton chkUsePreceding;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button cmdUp;
		private System.Windows.Forms.Button cmdDown;

        /// <summary>
        /// Built again on every read from the list's current display order, so it reflects every
        /// move; rows whose Tag is not a Scan are skipped.
        /// </summary>
        public ScanList OrderedList
        {
            get
            {
                ScanList orderedScanList=new ScanList();
                foreach (ListViewItem item in lstScans.Items)
                {
                    if (item.Tag is Scan)
                    {
                        orderedScanList.Add((Scan) item.Tag);
                    }
                }
                return orderedScanList;
            }
        }

        /// <summary>
        /// The preceding-scan option is checked at start, and Combined comes back only when neither
        /// radio button is checked.
        /// </summary>
        public BatchScanType ScanType
        {
            get
            {
                if (chkUsePreceding.Checked)
                {
                    return BatchScanType.PrecedingScan;
                }
                else if (chkUseSameSecurity.Checked)
                {
                    return BatchScanType.SameInitialGroup;
                }
                else return BatchScanType.Combined;
            }
        }

		public FormScanOption(ScanList scanList)
		{

			// The controls must exist before PopulateScanList fills lstScans.
			InitializeComponent();

            PopulateScanList(scanList);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (FormScanOption));
			this.lstScans = new BelbeNix.Controls.MoveableListView();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkUseSameSecurity = new System.Windows.Forms.RadioButton();
			this.chkUsePreceding = new System.Windows.Forms.RadioButton();
			this.cmdUp = new System.Windows.Forms.Button();
			this.cmdDown = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstScans
			// 
			this.lstScans.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lstScans.FullRowSelect = true;
			this.lstScans.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstScans.HideSelection = false;
			this.lstScans.Location = new System.Drawing.Point(8, 6);
			this.lstScans.Name = "lstScans";
			this.lstScans.Size = new System.Drawing.Size(336, 218);
			this.lstScans.TabIndex = 0;
			this.lstScans.View = System.Windows.Forms.View.Details;
			this.lstScans.SelectedIndexChanged += new System.EventHandler(this.lstScans_SelectedIndexChanged);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(360, 41);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 0;
			this.cmdCancel.Text = "Cancel";
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOk.Location = new System.Drawing.Point(360, 6);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 0;
			this.cmdOk.Text = "OK";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.chkUseSameSecurity,
																					this.chkUsePreceding});
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 232);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(336, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// chkUseSameSecurity
			// 
			this.chkUseSameSecurity.Location = new System.Drawing.Point(8, 42);
			this.chkUseSameSecurity.Name = "chkUseSameSecurity";
			this.chkUseSameSecurity.Size = new System.Drawing.Size(288, 24);
			this.chkUseSameSecurity.TabIndex = 1;
			this.chkUseSameSecurity.Text = "Use the selected security list for each scan";
			// 
			// chkUsePreceding
			// 
			this.chkUsePreceding.Checked = true;
			this.chkUsePreceding.Location = new System.Drawing.Point(8, 16);
			this.chkUsePreceding.Name = "chkUsePreceding";
			this.chkUsePreceding.Size = new System.Drawing.Size(288, 24);
			this.chkUsePreceding.TabIndex = 0;
			this.chkUsePreceding.TabStop = true;
			this.chkUsePreceding.Text = "Use the results from the preceding scan";
			// 
			// cmdUp
			// 
			this.cmdUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdUp.Enabled = false;
			this.cmdUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdUp.Location = new System.Drawing.Point(360, 76);
			this.cmdUp.Name = "cmdUp";
			this.cmdUp.Size = new System.Drawing.Size(72, 24);
			this.cmdUp.TabIndex = 3;
			this.cmdUp.Text = "Move Up";
			this.cmdUp.Click += new System.EventHandler(this.cmdUp_Click);
			// 
			// cmdDown
			// 
			this.cmdDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdDown.Enabled = false;
			this.cmdDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdDown.Location = new System.Drawing.Point(360, 111);
			this.cmdDown.Name = "cmdDown";
			this.cmdDown.Size = new System.Drawing.Size(72, 24);
			this.cmdDown.TabIndex = 4;
			this.cmdDown.Text = "Move Down";
			this.cmdDown.Click += new System.EventHandler(this.cmdDown_Click);
			// 
			// FormScanOption
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 309);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdDown,
																		  this.cmdUp,
																		  this.groupBox1,
																		  this.cmdCancel,
																		  this.cmdOk,
																		  this.lstScans});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(448, 336);
			this.Name = "FormScanOption";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Multi Scan";
			this.Load += new System.EventHandler(this.FormScanOption_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void FormScanOption_Load(object sender, System.EventArgs e)
		{
		}

		private void PopulateListHeader()
		{
			// Clearing first keeps a repeated call from adding a second set of headers.
			lstScans.Columns.Clear();

			lstScans.Columns.Add("Order", 80,HorizontalAlignment.Center);
            lstScans.Columns.Add("BullScan Name", 240, HorizontalAlignment.Left);
		}

        private void PopulateScanList(ScanList scanList)
        {
            PopulateListHeader();
            

            for (int i = 0; i < scanList.Count; i++)
            {
                Scan scan = scanList[i];

                // The Order column holds the 1-based position, and UpdateOrder rewrites it after
                // each move.
                ListViewItem item=new ListViewItem((i+1).ToString());
                item.SubItems.Add(scan.Name);
                item.Tag = scan;
                
                lstScans.Items.Add(item);
            }
        }

        private void lstScans_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Both buttons start disabled and then follow the list's own report of whether the
            // selected row can move.
            cmdUp.Enabled = lstScans.CanMoveUp;
            cmdDown.Enabled = lstScans.CanMoveDown;
        }

        private void cmdUp_Click(object sender, System.EventArgs e)
        {
            lstScans.MoveSelectedItem(true);
            UpdateOrder();
        }

        private void cmdDown_Click(object sender, System.EventArgs e)
        {
            lstScans.MoveSelectedItem(false);
            UpdateOrder();
        }

        /// <summary>
        /// Renumbers the Order column by display position; for example, after the third row moves
        /// up, the rows read 1, 2, 3 again, with the moved scan now showing 2.
        /// </summary>
        private void UpdateOrder()
        {
            int count = 1;

            foreach (ListViewItem item in lstScans.Items)
            {
                item.Text = count.ToString();
                count++;
            }
        }
	}
}
