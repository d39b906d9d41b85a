/*
 * Shows the transaction activity of one transaction, symbol, type and position in a window filled
 * by a single docked view. The constructor builds the controls, sets the title, passes the
 * identifiers, data source and as-of time to the view and refreshes it. Loading the form calls the
 * view's Init and closing it calls Uninit.
 */
using System;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;
using PortfolioManager.Core.Model;

namespace PortfolioManager.Core.View
{
    public class TransactionActivityDialog : Form
    {
        IDataSource _dataSource;
        TransactionActivityView transactionActivityView;
        int transactionId;
        string symbol;
        TRANSACTION_TYPE type;
        /// <summary>
        /// Set as the form's CancelButton, so pressing Escape clicks it and closes the window.
        /// </summary>
        Button hiddenCloseBt;
        TRANSACTION_POSITION position;

        public TransactionActivityDialog(
            int transactionId, string symbol, TRANSACTION_TYPE type,
            TRANSACTION_POSITION position, DateTime asOfDateTime,
            IDataSource dataSource)
        {
            _dataSource = dataSource;
            this.transactionId = transactionId;
            this.symbol = symbol;
            this.type = type; 
            this.position = position;

            // Must run before the view's properties are set, because it creates
            // transactionActivityView.
            InitializeComponent();
            this.Text = string.Format("Transactions for : [{0} - {1} - {2}]",
                symbol, type, position);

            transactionActivityView.TransactionID = transactionId;
            transactionActivityView.DataSource = _dataSource;
            transactionActivityView.Symbol = symbol;
            transactionActivityView.Type = type;
            transactionActivityView.Position = position;
            transactionActivityView.AsOfDateTime = asOfDateTime;
            // Runs in the constructor, before Form_Load calls Init.
            transactionActivityView.RefreshView();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactionActivityDialog));
            this.hiddenCloseBt = new System.Windows.Forms.Button();
            this.transactionActivityView = new TransactionActivityView();
            this.SuspendLayout();
            // 
            // hiddenCloseBt
            // 
            this.hiddenCloseBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.hiddenCloseBt.Location = new System.Drawing.Point(32, 293);
            this.hiddenCloseBt.Name = "hiddenCloseBt";
            this.hiddenCloseBt.Size = new System.Drawing.Size(75, 23);
            this.hiddenCloseBt.TabIndex = 0;
            this.hiddenCloseBt.Text = "Hidden Close Button";
            this.hiddenCloseBt.UseVisualStyleBackColor = true;
            this.hiddenCloseBt.Click += new System.EventHandler(this.hiddenCloseBt_Click);
            // 
            // transactionActivityView
            // 
            this.transactionActivityView.AsOfDateTime = new System.DateTime(0L);
            this.transactionActivityView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transactionActivityView.EndDateTime = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.transactionActivityView.Location = new System.Drawing.Point(0, 0);
            this.transactionActivityView.Name = "transactionActivityView";
            this.transactionActivityView.PortfolioId = 0;
            this.transactionActivityView.Size = new System.Drawing.Size(993, 462);
            this.transactionActivityView.StartDateTime = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.transactionActivityView.Symbol = null;
            this.transactionActivityView.TabIndex = 0;
            this.transactionActivityView.TransactionID = 0;
            // 
            // TransactionActivityDialog
            // 
            this.CancelButton = this.hiddenCloseBt;
            this.ClientSize = new System.Drawing.Size(993, 462);
            this.Controls.Add(this.transactionActivityView);
            this.Controls.Add(this.hiddenCloseBt);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 200);
            this.Name = "TransactionActivityDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Unload);
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
        }

        private void hiddenCloseBt_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Form_Unload(object sender, FormClosingEventArgs e)
        {
            // Pairs with Init in Form_Load.
            transactionActivityView.Uninit();
        }

        private void Form_Load(object sender, EventArgs e)
        {
            transactionActivityView.Init();
        }
    }
}
