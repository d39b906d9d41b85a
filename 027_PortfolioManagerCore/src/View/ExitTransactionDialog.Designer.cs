namespace PortfolioManager.Core.View
{
    partial class ExitTransactionDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.gstLbl = new System.Windows.Forms.Label();
            this.statementNoBox = new System.Windows.Forms.TextBox();
            this.statementNoLbl = new System.Windows.Forms.Label();
            this.gstCheckBox = new System.Windows.Forms.CheckBox();
            this.exitDateBox = new System.Windows.Forms.DateTimePicker();
            this.activityBox = new System.Windows.Forms.ComboBox();
            this.positionBox = new System.Windows.Forms.ComboBox();
            this.typeBox = new System.Windows.Forms.ComboBox();
            this.hinBox = new System.Windows.Forms.TextBox();
            this.hinLbl = new System.Windows.Forms.Label();
            this.srnBox = new System.Windows.Forms.TextBox();
            this.srnLbl = new System.Windows.Forms.Label();
            this.totalExitCostBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.totalExitCostLbl = new System.Windows.Forms.Label();
            this.otherExpensesBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.otherExpensesLbl = new System.Windows.Forms.Label();
            this.gstBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.brokerageBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.brokerageLbl = new System.Windows.Forms.Label();
            this.exitCostBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.exitCostLbl = new System.Windows.Forms.Label();
            this.exitPriceBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.exitPriceLbl = new System.Windows.Forms.Label();
            this.quantityBox = new BelbeNix.Common.Controls.Int32TextBox();
            this.quantityLbl = new System.Windows.Forms.Label();
            this.exitDataLbl = new System.Windows.Forms.Label();
            this.sharesPerContractBox = new BelbeNix.Common.Controls.Int32TextBox();
            this.sharesPerContractLbl = new System.Windows.Forms.Label();
            this.activityLbl = new System.Windows.Forms.Label();
            this.positionLbl = new System.Windows.Forms.Label();
            this.typeLbl = new System.Windows.Forms.Label();
            this.symbolBox = new BelbeNix.Common.Controls.StringTextBox();
            this.symbolLbl = new System.Windows.Forms.Label();
            this.okBt = new System.Windows.Forms.Button();
            this.cancelBt = new System.Windows.Forms.Button();
            this.tradeNoteLbl = new System.Windows.Forms.Label();
            this.tradeNoteTb = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // gstLbl
            // 
            this.gstLbl.AutoSize = true;
            this.gstLbl.Location = new System.Drawing.Point(12, 261);
            this.gstLbl.Name = "gstLbl";
            this.gstLbl.Size = new System.Drawing.Size(32, 13);
            this.gstLbl.TabIndex = 97;
            this.gstLbl.Text = "GST:";
            // 
            // statementNoBox
            // 
            this.statementNoBox.Location = new System.Drawing.Point(335, 96);
            this.statementNoBox.Name = "statementNoBox";
            this.statementNoBox.Size = new System.Drawing.Size(88, 20);
            this.statementNoBox.TabIndex = 86;
            // 
            // statementNoLbl
            // 
            this.statementNoLbl.AutoSize = true;
            this.statementNoLbl.Location = new System.Drawing.Point(240, 99);
            this.statementNoLbl.Name = "statementNoLbl";
            this.statementNoLbl.Size = new System.Drawing.Size(98, 13);
            this.statementNoLbl.TabIndex = 96;
            this.statementNoLbl.Text = "Statement Number:";
            // 
            // gstCheckBox
            // 
            this.gstCheckBox.AutoSize = true;
            this.gstCheckBox.Location = new System.Drawing.Point(34, 232);
            this.gstCheckBox.Name = "gstCheckBox";
            this.gstCheckBox.Size = new System.Drawing.Size(94, 17);
            this.gstCheckBox.TabIndex = 75;
            this.gstCheckBox.Text = "Includes GST:";
            this.gstCheckBox.UseVisualStyleBackColor = true;
            this.gstCheckBox.CheckedChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // exitDateBox
            // 
            this.exitDateBox.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.exitDateBox.Location = new System.Drawing.Point(119, 139);
            this.exitDateBox.Name = "exitDateBox";
            this.exitDateBox.Size = new System.Drawing.Size(88, 20);
            this.exitDateBox.TabIndex = 70;
            // 
            // activityBox
            // 
            this.activityBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.activityBox.FormattingEnabled = true;
            this.activityBox.Items.AddRange(new object[] {
            "Enter",
            "Dividend Reinvestment",
            "Bonus Issue",
            "Rights Issue",
            "Exit"});
            this.activityBox.Location = new System.Drawing.Point(119, 163);
            this.activityBox.Name = "activityBox";
            this.activityBox.Size = new System.Drawing.Size(88, 21);
            this.activityBox.TabIndex = 71;
            // 
            // positionBox
            // 
            this.positionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.positionBox.FormattingEnabled = true;
            this.positionBox.Items.AddRange(new object[] {
            "Long",
            "Short"});
            this.positionBox.Location = new System.Drawing.Point(335, 46);
            this.positionBox.Name = "positionBox";
            this.positionBox.Size = new System.Drawing.Size(88, 21);
            this.positionBox.TabIndex = 81;
            this.positionBox.SelectedIndexChanged += new System.EventHandler(this.CaculationToChange);
            this.positionBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // typeBox
            // 
            this.typeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeBox.FormattingEnabled = true;
            this.typeBox.Items.AddRange(new object[] {
            "Shares",
            "Options",
            "Warrants",
            "CFD",
            "Other"});
            this.typeBox.Location = new System.Drawing.Point(335, 22);
            this.typeBox.Name = "typeBox";
            this.typeBox.Size = new System.Drawing.Size(88, 21);
            this.typeBox.TabIndex = 79;
            this.typeBox.SelectedIndexChanged += new System.EventHandler(this.CaculationToChange);
            this.typeBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // hinBox
            // 
            this.hinBox.Location = new System.Drawing.Point(335, 142);
            this.hinBox.Name = "hinBox";
            this.hinBox.Size = new System.Drawing.Size(88, 20);
            this.hinBox.TabIndex = 89;
            // 
            // hinLbl
            // 
            this.hinLbl.AutoSize = true;
            this.hinLbl.Location = new System.Drawing.Point(240, 145);
            this.hinLbl.Name = "hinLbl";
            this.hinLbl.Size = new System.Drawing.Size(35, 13);
            this.hinLbl.TabIndex = 95;
            this.hinLbl.Text = "H.I.N:";
            // 
            // srnBox
            // 
            this.srnBox.Location = new System.Drawing.Point(335, 119);
            this.srnBox.Name = "srnBox";
            this.srnBox.Size = new System.Drawing.Size(88, 20);
            this.srnBox.TabIndex = 87;
            // 
            // srnLbl
            // 
            this.srnLbl.AutoSize = true;
            this.srnLbl.Location = new System.Drawing.Point(240, 122);
            this.srnLbl.Name = "srnLbl";
            this.srnLbl.Size = new System.Drawing.Size(39, 13);
            this.srnLbl.TabIndex = 94;
            this.srnLbl.Text = "S.R.N:";
            // 
            // totalExitCostBox
            // 
            this.totalExitCostBox.BackColor = System.Drawing.SystemColors.Control;
            this.totalExitCostBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.totalExitCostBox.Location = new System.Drawing.Point(119, 328);
            this.totalExitCostBox.Name = "totalExitCostBox";
            this.totalExitCostBox.ReadOnly = true;
            this.totalExitCostBox.Size = new System.Drawing.Size(88, 20);
            this.totalExitCostBox.TabIndex = 78;
            // 
            // totalExitCostLbl
            // 
            this.totalExitCostLbl.AutoSize = true;
            this.totalExitCostLbl.Location = new System.Drawing.Point(12, 331);
            this.totalExitCostLbl.Name = "totalExitCostLbl";
            this.totalExitCostLbl.Size = new System.Drawing.Size(78, 13);
            this.totalExitCostLbl.TabIndex = 93;
            this.totalExitCostLbl.Text = "Total Exit Cost:";
            // 
            // otherExpensesBox
            // 
            this.otherExpensesBox.BackColor = System.Drawing.Color.PowderBlue;
            this.otherExpensesBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.otherExpensesBox.Location = new System.Drawing.Point(119, 281);
            this.otherExpensesBox.MaxLength = 7;
            this.otherExpensesBox.Name = "otherExpensesBox";
            this.otherExpensesBox.Size = new System.Drawing.Size(88, 20);
            this.otherExpensesBox.TabIndex = 77;
            this.otherExpensesBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.otherExpensesBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // otherExpensesLbl
            // 
            this.otherExpensesLbl.AutoSize = true;
            this.otherExpensesLbl.Location = new System.Drawing.Point(12, 284);
            this.otherExpensesLbl.Name = "otherExpensesLbl";
            this.otherExpensesLbl.Size = new System.Drawing.Size(85, 13);
            this.otherExpensesLbl.TabIndex = 92;
            this.otherExpensesLbl.Text = "Other Expenses:";
            // 
            // gstBox
            // 
            this.gstBox.BackColor = System.Drawing.SystemColors.Control;
            this.gstBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.gstBox.Location = new System.Drawing.Point(119, 258);
            this.gstBox.MaxLength = 7;
            this.gstBox.Name = "gstBox";
            this.gstBox.ReadOnly = true;
            this.gstBox.Size = new System.Drawing.Size(88, 20);
            this.gstBox.TabIndex = 76;
            // 
            // brokerageBox
            // 
            this.brokerageBox.BackColor = System.Drawing.Color.PowderBlue;
            this.brokerageBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.brokerageBox.Location = new System.Drawing.Point(119, 209);
            this.brokerageBox.MaxLength = 7;
            this.brokerageBox.Name = "brokerageBox";
            this.brokerageBox.Size = new System.Drawing.Size(88, 20);
            this.brokerageBox.TabIndex = 73;
            this.brokerageBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.brokerageBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // brokerageLbl
            // 
            this.brokerageLbl.AutoSize = true;
            this.brokerageLbl.Location = new System.Drawing.Point(12, 209);
            this.brokerageLbl.Name = "brokerageLbl";
            this.brokerageLbl.Size = new System.Drawing.Size(59, 13);
            this.brokerageLbl.TabIndex = 91;
            this.brokerageLbl.Text = "Brokerage:";
            // 
            // exitCostBox
            // 
            this.exitCostBox.BackColor = System.Drawing.SystemColors.Control;
            this.exitCostBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.exitCostBox.Location = new System.Drawing.Point(119, 116);
            this.exitCostBox.Name = "exitCostBox";
            this.exitCostBox.ReadOnly = true;
            this.exitCostBox.Size = new System.Drawing.Size(88, 20);
            this.exitCostBox.TabIndex = 68;
            // 
            // exitCostLbl
            // 
            this.exitCostLbl.AutoSize = true;
            this.exitCostLbl.Location = new System.Drawing.Point(12, 119);
            this.exitCostLbl.Name = "exitCostLbl";
            this.exitCostLbl.Size = new System.Drawing.Size(51, 13);
            this.exitCostLbl.TabIndex = 90;
            this.exitCostLbl.Text = "Exit Cost:";
            // 
            // exitPriceBox
            // 
            this.exitPriceBox.BackColor = System.Drawing.Color.PowderBlue;
            this.exitPriceBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.exitPriceBox.Location = new System.Drawing.Point(119, 93);
            this.exitPriceBox.MaxLength = 7;
            this.exitPriceBox.Name = "exitPriceBox";
            this.exitPriceBox.Size = new System.Drawing.Size(88, 20);
            this.exitPriceBox.TabIndex = 67;
            this.exitPriceBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.exitPriceBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // exitPriceLbl
            // 
            this.exitPriceLbl.AutoSize = true;
            this.exitPriceLbl.Location = new System.Drawing.Point(12, 96);
            this.exitPriceLbl.Name = "exitPriceLbl";
            this.exitPriceLbl.Size = new System.Drawing.Size(54, 13);
            this.exitPriceLbl.TabIndex = 88;
            this.exitPriceLbl.Text = "Exit Price:";
            // 
            // quantityBox
            // 
            this.quantityBox.BackColor = System.Drawing.Color.PowderBlue;
            this.quantityBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.quantityBox.Location = new System.Drawing.Point(119, 70);
            this.quantityBox.MaxLength = 7;
            this.quantityBox.Name = "quantityBox";
            this.quantityBox.Size = new System.Drawing.Size(88, 20);
            this.quantityBox.TabIndex = 66;
            this.quantityBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.quantityBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // quantityLbl
            // 
            this.quantityLbl.AutoSize = true;
            this.quantityLbl.Location = new System.Drawing.Point(12, 73);
            this.quantityLbl.Name = "quantityLbl";
            this.quantityLbl.Size = new System.Drawing.Size(49, 13);
            this.quantityLbl.TabIndex = 85;
            this.quantityLbl.Text = "Quantity:";
            // 
            // exitDataLbl
            // 
            this.exitDataLbl.AutoSize = true;
            this.exitDataLbl.Location = new System.Drawing.Point(12, 143);
            this.exitDataLbl.Name = "exitDataLbl";
            this.exitDataLbl.Size = new System.Drawing.Size(53, 13);
            this.exitDataLbl.TabIndex = 84;
            this.exitDataLbl.Text = "Exit Date:";
            // 
            // sharesPerContractBox
            // 
            this.sharesPerContractBox.BackColor = System.Drawing.Color.PowderBlue;
            this.sharesPerContractBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.sharesPerContractBox.Location = new System.Drawing.Point(335, 70);
            this.sharesPerContractBox.MaxLength = 7;
            this.sharesPerContractBox.Name = "sharesPerContractBox";
            this.sharesPerContractBox.Size = new System.Drawing.Size(88, 20);
            this.sharesPerContractBox.TabIndex = 83;
            this.sharesPerContractBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.sharesPerContractBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // sharesPerContractLbl
            // 
            this.sharesPerContractLbl.AutoSize = true;
            this.sharesPerContractLbl.Location = new System.Drawing.Point(240, 73);
            this.sharesPerContractLbl.Name = "sharesPerContractLbl";
            this.sharesPerContractLbl.Size = new System.Drawing.Size(88, 13);
            this.sharesPerContractLbl.TabIndex = 80;
            this.sharesPerContractLbl.Text = "Shares/Contract:";
            // 
            // activityLbl
            // 
            this.activityLbl.AutoSize = true;
            this.activityLbl.Location = new System.Drawing.Point(12, 166);
            this.activityLbl.Name = "activityLbl";
            this.activityLbl.Size = new System.Drawing.Size(44, 13);
            this.activityLbl.TabIndex = 74;
            this.activityLbl.Text = "Activity:";
            // 
            // positionLbl
            // 
            this.positionLbl.AutoSize = true;
            this.positionLbl.Location = new System.Drawing.Point(240, 51);
            this.positionLbl.Name = "positionLbl";
            this.positionLbl.Size = new System.Drawing.Size(47, 13);
            this.positionLbl.TabIndex = 72;
            this.positionLbl.Text = "Position:";
            // 
            // typeLbl
            // 
            this.typeLbl.AutoSize = true;
            this.typeLbl.Location = new System.Drawing.Point(238, 25);
            this.typeLbl.Name = "typeLbl";
            this.typeLbl.Size = new System.Drawing.Size(34, 13);
            this.typeLbl.TabIndex = 69;
            this.typeLbl.Text = "Type:";
            // 
            // symbolBox
            // 
            this.symbolBox.BackColor = System.Drawing.Color.PowderBlue;
            this.symbolBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.symbolBox.Location = new System.Drawing.Point(119, 22);
            this.symbolBox.Name = "symbolBox";
            this.symbolBox.Size = new System.Drawing.Size(88, 20);
            this.symbolBox.TabIndex = 65;
            this.symbolBox.TextAlignChanged += new System.EventHandler(this.ValidateInputs);
            this.symbolBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // symbolLbl
            // 
            this.symbolLbl.AutoSize = true;
            this.symbolLbl.Location = new System.Drawing.Point(12, 25);
            this.symbolLbl.Name = "symbolLbl";
            this.symbolLbl.Size = new System.Drawing.Size(44, 13);
            this.symbolLbl.TabIndex = 64;
            this.symbolLbl.Text = "Symbol:";
            // 
            // okBt
            // 
            this.okBt.Enabled = false;
            this.okBt.Location = new System.Drawing.Point(267, 432);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(75, 23);
            this.okBt.TabIndex = 99;
            this.okBt.Text = "OK";
            this.okBt.UseVisualStyleBackColor = true;
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // cancelBt
            // 
            this.cancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBt.Location = new System.Drawing.Point(348, 432);
            this.cancelBt.Name = "cancelBt";
            this.cancelBt.Size = new System.Drawing.Size(75, 23);
            this.cancelBt.TabIndex = 98;
            this.cancelBt.Text = "Cancel";
            this.cancelBt.UseVisualStyleBackColor = true;
            this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
            // 
            // tradeNoteLbl
            // 
            this.tradeNoteLbl.AutoSize = true;
            this.tradeNoteLbl.Location = new System.Drawing.Point(12, 366);
            this.tradeNoteLbl.Name = "tradeNoteLbl";
            this.tradeNoteLbl.Size = new System.Drawing.Size(64, 13);
            this.tradeNoteLbl.TabIndex = 101;
            this.tradeNoteLbl.Text = "Trade Note:";
            // 
            // tradeNoteTb
            // 
            this.tradeNoteTb.Location = new System.Drawing.Point(119, 363);
            this.tradeNoteTb.Multiline = true;
            this.tradeNoteTb.Name = "tradeNoteTb";
            this.tradeNoteTb.Size = new System.Drawing.Size(304, 53);
            this.tradeNoteTb.TabIndex = 100;
            // 
            // ExitTransactionDialog
            // 
            this.AcceptButton = this.okBt;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBt;
            this.ClientSize = new System.Drawing.Size(439, 467);
            this.Controls.Add(this.tradeNoteLbl);
            this.Controls.Add(this.tradeNoteTb);
            this.Controls.Add(this.okBt);
            this.Controls.Add(this.cancelBt);
            this.Controls.Add(this.gstLbl);
            this.Controls.Add(this.statementNoBox);
            this.Controls.Add(this.statementNoLbl);
            this.Controls.Add(this.gstCheckBox);
            this.Controls.Add(this.exitDateBox);
            this.Controls.Add(this.activityBox);
            this.Controls.Add(this.positionBox);
            this.Controls.Add(this.typeBox);
            this.Controls.Add(this.hinBox);
            this.Controls.Add(this.hinLbl);
            this.Controls.Add(this.srnBox);
            this.Controls.Add(this.srnLbl);
            this.Controls.Add(this.totalExitCostBox);
            this.Controls.Add(this.totalExitCostLbl);
            this.Controls.Add(this.otherExpensesBox);
            this.Controls.Add(this.otherExpensesLbl);
            this.Controls.Add(this.gstBox);
            this.Controls.Add(this.brokerageBox);
            this.Controls.Add(this.brokerageLbl);
            this.Controls.Add(this.exitCostBox);
            this.Controls.Add(this.exitCostLbl);
            this.Controls.Add(this.exitPriceBox);
            this.Controls.Add(this.exitPriceLbl);
            this.Controls.Add(this.quantityBox);
            this.Controls.Add(this.quantityLbl);
            this.Controls.Add(this.exitDataLbl);
            this.Controls.Add(this.sharesPerContractBox);
            this.Controls.Add(this.sharesPerContractLbl);
            this.Controls.Add(this.activityLbl);
            this.Controls.Add(this.positionLbl);
            this.Controls.Add(this.typeLbl);
            this.Controls.Add(this.symbolBox);
            this.Controls.Add(this.symbolLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExitTransactionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Exit Postition Parcel - 1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label gstLbl;
        private System.Windows.Forms.TextBox statementNoBox;
        private System.Windows.Forms.Label statementNoLbl;
        private System.Windows.Forms.CheckBox gstCheckBox;
        private System.Windows.Forms.DateTimePicker exitDateBox;
        private System.Windows.Forms.ComboBox activityBox;
        private System.Windows.Forms.ComboBox positionBox;
        private System.Windows.Forms.ComboBox typeBox;
        private System.Windows.Forms.TextBox hinBox;
        private System.Windows.Forms.Label hinLbl;
        private System.Windows.Forms.TextBox srnBox;
        private System.Windows.Forms.Label srnLbl;
        private BelbeNix.Common.Controls.DecimalTextBox totalExitCostBox;
        private System.Windows.Forms.Label totalExitCostLbl;
        private BelbeNix.Common.Controls.DecimalTextBox otherExpensesBox;
        private System.Windows.Forms.Label otherExpensesLbl;
        private BelbeNix.Common.Controls.DecimalTextBox gstBox;
        private BelbeNix.Common.Controls.DecimalTextBox brokerageBox;
        private System.Windows.Forms.Label brokerageLbl;
        private BelbeNix.Common.Controls.DecimalTextBox exitCostBox;
        private System.Windows.Forms.Label exitCostLbl;
        private BelbeNix.Common.Controls.DecimalTextBox exitPriceBox;
        private System.Windows.Forms.Label exitPriceLbl;
        private BelbeNix.Common.Controls.Int32TextBox quantityBox;
        private System.Windows.Forms.Label quantityLbl;
        private System.Windows.Forms.Label exitDataLbl;
        private BelbeNix.Common.Controls.Int32TextBox sharesPerContractBox;
        private System.Windows.Forms.Label sharesPerContractLbl;
        private System.Windows.Forms.Label activityLbl;
        private System.Windows.Forms.Label positionLbl;
        private System.Windows.Forms.Label typeLbl;
        private BelbeNix.Common.Controls.StringTextBox symbolBox;
        private System.Windows.Forms.Label symbolLbl;
        private System.Windows.Forms.Button okBt;
        private System.Windows.Forms.Button cancelBt;
        private System.Windows.Forms.Label tradeNoteLbl;
        private System.Windows.Forms.TextBox tradeNoteTb;
    }
}
