using System.Windows.Forms;
namespace PortfolioManager.Core.View
{
	public class IncomeDialog : Form {
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.okBt = new System.Windows.Forms.Button();
            this.cancelBt = new System.Windows.Forms.Button();
            this.payDtPicker = new System.Windows.Forms.DateTimePicker();
            this.paymentDateLbl = new System.Windows.Forms.Label();
            this.dividendAmountBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.dividendAmountLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // okBt
            // 
            this.okBt.Enabled = false;
            this.okBt.Location = new System.Drawing.Point(9, 84);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(75, 23);
            this.okBt.TabIndex = 0;
            this.okBt.Text = "OK";
            this.okBt.UseVisualStyleBackColor = true;
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // cancelBt
            // 
            this.cancelBt.Location = new System.Drawing.Point(90, 84);
            this.cancelBt.Name = "cancelBt";
            this.cancelBt.Size = new System.Drawing.Size(75, 23);
            this.cancelBt.TabIndex = 1;
            this.cancelBt.Text = "Cancel";
            this.cancelBt.UseVisualStyleBackColor = true;
            this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
            // 
            // payDtPicker
            // 
            this.payDtPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.payDtPicker.Location = new System.Drawing.Point(145, 14);
            this.payDtPicker.Name = "payDtPicker";
            this.payDtPicker.Size = new System.Drawing.Size(88, 20);
            this.payDtPicker.TabIndex = 2;
            // 
            // paymentDateLbl
            // 
            this.paymentDateLbl.AutoSize = true;
            this.paymentDateLbl.Location = new System.Drawing.Point(7, 18);
            this.paymentDateLbl.Name = "paymentDateLbl";
            this.paymentDateLbl.Size = new System.Drawing.Size(77, 13);
            this.paymentDateLbl.TabIndex = 3;
            this.paymentDateLbl.Text = "Payment Date:";
            // 
            // dividendAmountBox
            // 
            this.dividendAmountBox.BackColor = System.Drawing.Color.PowderBlue;
            this.dividendAmountBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.dividendAmountBox.Location = new System.Drawing.Point(145, 37);
            this.dividendAmountBox.MaxLength = 7;
            this.dividendAmountBox.Name = "dividendAmountBox";
            this.dividendAmountBox.Size = new System.Drawing.Size(88, 20);
            this.dividendAmountBox.TabIndex = 21;
            this.dividendAmountBox.TextChanged += new System.EventHandler(this.dividendAmountBox_TextChanged);
            // 
            // dividendAmountLbl
            // 
            this.dividendAmountLbl.AutoSize = true;
            this.dividendAmountLbl.Location = new System.Drawing.Point(7, 40);
            this.dividendAmountLbl.Name = "dividendAmountLbl";
            this.dividendAmountLbl.Size = new System.Drawing.Size(91, 13);
            this.dividendAmountLbl.TabIndex = 22;
            this.dividendAmountLbl.Text = "Dividend Amount:";
            // 
            // IncomeDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(245, 111);
            this.Controls.Add(this.dividendAmountBox);
            this.Controls.Add(this.dividendAmountLbl);
            this.Controls.Add(this.paymentDateLbl);
            this.Controls.Add(this.payDtPicker);
            this.Controls.Add(this.cancelBt);
            this.Controls.Add(this.okBt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "IncomeDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dividend Income";
            this.Load += new System.EventHandler(this.IncomeDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		
		#region Members
		private int transactionId;
		private int? incomeId;

		public System.DateTime PaymentDate;
		public decimal? DividendAmount;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button okBt;
		private System.Windows.Forms.Button cancelBt;
		private System.Windows.Forms.DateTimePicker payDtPicker;
		private System.Windows.Forms.Label paymentDateLbl;
		private BelbeNix.Common.Controls.DecimalTextBox dividendAmountBox;
		private System.Windows.Forms.Label dividendAmountLbl;
		#endregion

		#region Constructors
		public IncomeDialog(int transactionId)
			: this (transactionId, null)
		{}
		public IncomeDialog(int transactionId, int? incomeId)
		{
			InitializeComponent();
			
			this.incomeId = incomeId;
			this.transactionId = transactionId;
		}
		#endregion
		
		#region Events
		private void okBt_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			
			if(incomeId.HasValue)
			{
				Model.Income.UpdateIncome(new Model.Income() { Id = incomeId.Value, TransactionId = transactionId, Date = payDtPicker.Value.Date, Amount = dividendAmountBox.Value.Value});
			}
			else
			{
				Model.Income.CreateIncome(transactionId, payDtPicker.Value.Date, dividendAmountBox.Value);
			}
		}
		
		private void cancelBt_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
		
		private void dividendAmountBox_TextChanged(object sender, System.EventArgs e)
		{
			okBt.Enabled = dividendAmountBox.Ready;
		}
		
		private void IncomeDialog_Load(object sender, System.EventArgs e)
		{
			if (incomeId != null)
			{
				var income = Model.Income.GetIncome(incomeId.Value);
				if (income != null)
				{
					payDtPicker.Value = income.Date;
					this.dividendAmountBox.Text = income.Amount.ToString();
				}
			}
		}
		#endregion
		
		#region Clean Up
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		#endregion
	}
}
