/*
 * Shows a fixed dialog where the user picks one of two stop-loss methods, fills in that method's
 * inputs in six shared label/textbox slots, and sees the computed stop-loss target. Choosing a
 * method resets every slot, then relabels and shows the slots that method uses and makes its
 * output slots read-only. Each text change in a slot recolors the box and runs a full
 * recalculation: a new method object gets entry price, quantity, type and the parsed inputs,
 * calculates, and its outputs are written back into the read-only slots and the target box. OK is
 * enabled only while the method yields a non-null target, and pressing it copies the selected
 * method and all six slot texts into static fields that the next instance restores on load. The
 * result is exposed through StopLossTarget and Quantity.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.Utils;
using TradePlanner.Core.Util;
using TradePlanner.Core.Type;
using TradePlanner.Core.Model.StopLoss;

namespace TradePlanner.Core.View
{
	public class StopLossCalculator : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelBt;
		private System.Windows.Forms.Button okBt;
		private System.Windows.Forms.Label stopLossLbl;
		private System.Windows.Forms.Label entryPriceLbl;
		private System.Windows.Forms.ListBox methodListBox;
		private System.Windows.Forms.Label methodListLbl;
        private System.Windows.Forms.Label param6Lbl;
        private System.Windows.Forms.TextBox param6Box;
        private System.Windows.Forms.Label param5Lbl;
        private System.Windows.Forms.Label param4Lbl;
        private System.Windows.Forms.Label param3Lbl;
        private System.Windows.Forms.Label param2Lbl;
        private System.Windows.Forms.Label param1Lbl;
        private System.Windows.Forms.TextBox param5Box;
        private System.Windows.Forms.TextBox param4Box;
        private System.Windows.Forms.TextBox param3Box;
        private System.Windows.Forms.TextBox param2Box;
        private System.Windows.Forms.TextBox param1Box;
        private System.Windows.Forms.TextBox entryPriceBox;
        private System.Windows.Forms.TextBox stopLossBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by ShowOutputValues after every recalculation and may be null; this is what
		/// StopLossTarget returns.
		/// </summary>
		private DecimalObj stopLossTarget = null;
		private DecimalObj entryPrice = null;
        /// <summary>
        /// Comes from the constructor, but okBt_Click replaces it with the Quantity slot's value
        /// when the 2% rule is selected.
        /// </summary>
        private DecimalObj quantity = null;
        private STOP_LOSS_TYPE type;

        /// <summary>
        /// Static, so these persist across every instance of the dialog for the life of the
        /// process; bSavedParams stays false until the first OK, which makes Load select fixed
        /// percentage.
        /// </summary>
        private static int selectedRuleIndex = -1;
        private static string[] savedParams = new string[6];
        private static bool bSavedParams = false;

        /// <summary>
        /// Parallel arrays: slot i is lblParams[i] with tbParams[i], and the Constants positions
        /// index into both for whichever method is selected.
        /// </summary>
        private Label[] lblParams;
        private TextBox[] tbParams;


		public StopLossCalculator(DecimalObj entryPrice, DecimalObj quantity, STOP_LOSS_TYPE type)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Built only after InitializeComponent, because the control fields are null until it
            // has run.
            this.lblParams = new Label[] { this.param1Lbl, this.param2Lbl, this.param3Lbl,
                this.param4Lbl, this.param5Lbl, this.param6Lbl };
            this.tbParams = new TextBox[] { this.param1Box, this.param2Box, this.param3Box, 
                this.param4Box, this.param5Box, this.param6Box};

            this.entryPrice = entryPrice;
			this.quantity = quantity;
            this.type = type;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StopLossCalculator));
			this.cancelBt = new System.Windows.Forms.Button();
			this.okBt = new System.Windows.Forms.Button();
			this.stopLossLbl = new System.Windows.Forms.Label();
			this.entryPriceLbl = new System.Windows.Forms.Label();
			this.methodListLbl = new System.Windows.Forms.Label();
			this.methodListBox = new System.Windows.Forms.ListBox();
			this.param6Lbl = new System.Windows.Forms.Label();
			this.param6Box = new System.Windows.Forms.TextBox();
			this.param5Lbl = new System.Windows.Forms.Label();
			this.param4Lbl = new System.Windows.Forms.Label();
			this.param3Lbl = new System.Windows.Forms.Label();
			this.param2Lbl = new System.Windows.Forms.Label();
			this.param1Lbl = new System.Windows.Forms.Label();
			this.param5Box = new System.Windows.Forms.TextBox();
			this.param4Box = new System.Windows.Forms.TextBox();
			this.param3Box = new System.Windows.Forms.TextBox();
			this.param2Box = new System.Windows.Forms.TextBox();
			this.param1Box = new System.Windows.Forms.TextBox();
			this.entryPriceBox = new System.Windows.Forms.TextBox();
			this.stopLossBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cancelBt
			// 
			this.cancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBt.Location = new System.Drawing.Point(232, 232);
			this.cancelBt.Name = "cancelBt";
			this.cancelBt.Size = new System.Drawing.Size(75, 23);
			this.cancelBt.TabIndex = 57;
			this.cancelBt.Text = "Cancel";
			this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
			// 
			// okBt
			// 
			this.okBt.Enabled = false;
			this.okBt.Location = new System.Drawing.Point(152, 232);
			this.okBt.Name = "okBt";
			this.okBt.Size = new System.Drawing.Size(75, 23);
			this.okBt.TabIndex = 56;
			this.okBt.Text = "OK";
			this.okBt.Click += new System.EventHandler(this.okBt_Click);
			// 
			// stopLossLbl
			// 
			this.stopLossLbl.Location = new System.Drawing.Point(128, 192);
			this.stopLossLbl.Name = "stopLossLbl";
			this.stopLossLbl.Size = new System.Drawing.Size(112, 23);
			this.stopLossLbl.TabIndex = 50;
			this.stopLossLbl.Text = "Stop Loss Target:";
			// 
			// entryPriceLbl
			// 
			this.entryPriceLbl.Location = new System.Drawing.Point(128, 23);
			this.entryPriceLbl.Name = "entryPriceLbl";
			this.entryPriceLbl.Size = new System.Drawing.Size(112, 23);
			this.entryPriceLbl.TabIndex = 48;
			this.entryPriceLbl.Text = "Entry Price:";
			// 
			// methodListLbl
			// 
			this.methodListLbl.Location = new System.Drawing.Point(7, 7);
			this.methodListLbl.Name = "methodListLbl";
			this.methodListLbl.Size = new System.Drawing.Size(112, 16);
			this.methodListLbl.TabIndex = 47;
			this.methodListLbl.Text = "Stop Loss Methods:";
			// 
			// methodListBox
			// 
			this.methodListBox.Items.AddRange(new object[] {
															   "Fixed Percentage",
															   "2% Stop Loss Rule"});
			this.methodListBox.Location = new System.Drawing.Point(7, 23);
			this.methodListBox.Name = "methodListBox";
			this.methodListBox.Size = new System.Drawing.Size(105, 134);
			this.methodListBox.TabIndex = 40;
			this.methodListBox.SelectedIndexChanged += new System.EventHandler(this.methodListBox_SelectedIndexChanged);
			// 
			// param6Lbl
			// 
			this.param6Lbl.Location = new System.Drawing.Point(128, 168);
			this.param6Lbl.Name = "param6Lbl";
			this.param6Lbl.Size = new System.Drawing.Size(112, 23);
			this.param6Lbl.TabIndex = 70;
			this.param6Lbl.Text = "param 6:";
			// 
			// param6Box
			// 
			this.param6Box.Location = new System.Drawing.Point(240, 168);
			this.param6Box.Name = "param6Box";
			this.param6Box.Size = new System.Drawing.Size(64, 20);
			this.param6Box.TabIndex = 69;
			this.param6Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// param5Lbl
			// 
			this.param5Lbl.Location = new System.Drawing.Point(128, 144);
			this.param5Lbl.Name = "param5Lbl";
			this.param5Lbl.Size = new System.Drawing.Size(112, 23);
			this.param5Lbl.TabIndex = 68;
			this.param5Lbl.Text = "param 5:";
			// 
			// param4Lbl
			// 
			this.param4Lbl.Location = new System.Drawing.Point(128, 120);
			this.param4Lbl.Name = "param4Lbl";
			this.param4Lbl.Size = new System.Drawing.Size(112, 23);
			this.param4Lbl.TabIndex = 67;
			this.param4Lbl.Text = "param 4:";
			// 
			// param3Lbl
			// 
			this.param3Lbl.Location = new System.Drawing.Point(128, 96);
			this.param3Lbl.Name = "param3Lbl";
			this.param3Lbl.Size = new System.Drawing.Size(112, 23);
			this.param3Lbl.TabIndex = 66;
			this.param3Lbl.Text = "param 3:";
			// 
			// param2Lbl
			// 
			this.param2Lbl.Location = new System.Drawing.Point(128, 72);
			this.param2Lbl.Name = "param2Lbl";
			this.param2Lbl.Size = new System.Drawing.Size(112, 23);
			this.param2Lbl.TabIndex = 65;
			this.param2Lbl.Text = "param 2:";
			// 
			// param1Lbl
			// 
			this.param1Lbl.Location = new System.Drawing.Point(128, 48);
			this.param1Lbl.Name = "param1Lbl";
			this.param1Lbl.Size = new System.Drawing.Size(112, 23);
			this.param1Lbl.TabIndex = 64;
			this.param1Lbl.Text = "param 1:";
			// 
			// param5Box
			// 
			this.param5Box.Location = new System.Drawing.Point(240, 144);
			this.param5Box.Name = "param5Box";
			this.param5Box.Size = new System.Drawing.Size(64, 20);
			this.param5Box.TabIndex = 63;
			this.param5Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// param4Box
			// 
			this.param4Box.Location = new System.Drawing.Point(240, 120);
			this.param4Box.Name = "param4Box";
			this.param4Box.Size = new System.Drawing.Size(64, 20);
			this.param4Box.TabIndex = 62;
			this.param4Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// param3Box
			// 
			this.param3Box.Location = new System.Drawing.Point(240, 96);
			this.param3Box.Name = "param3Box";
			this.param3Box.Size = new System.Drawing.Size(64, 20);
			this.param3Box.TabIndex = 61;
			this.param3Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// param2Box
			// 
			this.param2Box.Location = new System.Drawing.Point(240, 72);
			this.param2Box.Name = "param2Box";
			this.param2Box.Size = new System.Drawing.Size(64, 20);
			this.param2Box.TabIndex = 60;
			this.param2Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// param1Box
			// 
			this.param1Box.Location = new System.Drawing.Point(240, 48);
			this.param1Box.Name = "param1Box";
			this.param1Box.Size = new System.Drawing.Size(64, 20);
			this.param1Box.TabIndex = 59;
			this.param1Box.TextChanged += new System.EventHandler(this.ValidateInputText);
			// 
			// entryPriceBox
			// 
			this.entryPriceBox.Location = new System.Drawing.Point(240, 24);
			this.entryPriceBox.Name = "entryPriceBox";
			this.entryPriceBox.Size = new System.Drawing.Size(64, 20);
			this.entryPriceBox.TabIndex = 71;
			// 
			// stopLossBox
			// 
			this.stopLossBox.Location = new System.Drawing.Point(240, 192);
			this.stopLossBox.Name = "stopLossBox";
			this.stopLossBox.Size = new System.Drawing.Size(64, 20);
			this.stopLossBox.TabIndex = 72;
			// 
			// StopLossCalculator
			// 
			this.AcceptButton = this.okBt;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBt;
			this.ClientSize = new System.Drawing.Size(314, 263);
			this.Controls.Add(this.stopLossBox);
			this.Controls.Add(this.entryPriceBox);
			this.Controls.Add(this.param6Lbl);
			this.Controls.Add(this.param6Box);
			this.Controls.Add(this.param5Lbl);
			this.Controls.Add(this.param4Lbl);
			this.Controls.Add(this.param3Lbl);
			this.Controls.Add(this.param2Lbl);
			this.Controls.Add(this.param1Lbl);
			this.Controls.Add(this.param5Box);
			this.Controls.Add(this.param4Box);
			this.Controls.Add(this.param3Box);
			this.Controls.Add(this.param2Box);
			this.Controls.Add(this.param1Box);
			this.Controls.Add(this.cancelBt);
			this.Controls.Add(this.okBt);
			this.Controls.Add(this.stopLossLbl);
			this.Controls.Add(this.entryPriceLbl);
			this.Controls.Add(this.methodListLbl);
			this.Controls.Add(this.methodListBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StopLossCalculator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Stop Loss Calculator";
			this.Load += new System.EventHandler(this.StopLossCalculator_Load);
			this.Activated += new System.EventHandler(this.StopLossCalculator_Activated);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        #region Control Events

        private void StopLossCalculator_Load(object sender, System.EventArgs e)
        {
            if (StopLossCalculator.bSavedParams)
            {
                // Sets the saved method index before the saved texts, since changing the index
                // resets and clears every slot and would wipe texts written first.
                this.RestoreLastSettings();
            }
            else
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which labels and shows the
                // slots for this method.
                methodListBox.SelectedIndex = (int)STOP_LOSS_METHODS.FIXED_PT;
            }
            stopLossBox.ReadOnly = true;
            entryPriceBox.Text = entryPrice.ToString();
            entryPriceBox.ReadOnly = true;
        }


		/// <summary>
		/// Shows slots 0 up to C_STOP_LOSS_FIXED_PT_END_POS; the dollar slot is output only, so it
		/// is read-only.
		/// </summary>
		private void SelectStopLossFixedPtIndex()
		{
			lblParams[Constants.C_STOP_LOSS_FIXED_PT_PT_2_RISK_POS].Text = "Percentage To Risk:";
			lblParams[Constants.C_STOP_LOSS_FIXED_PT_SL_DL_POS].Text = "Stop Loss: $";			
            for (int i=0; i<Constants.C_STOP_LOSS_FIXED_PT_END_POS; i++)
            {
                lblParams[i].Visible = true;
                tbParams[i].Visible = true;
            }
			tbParams[Constants.C_STOP_LOSS_FIXED_PT_SL_DL_POS].ReadOnly = true;	
		}

		private void SelectTwoStopLossFixedPtIndex()
		{
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_TD_CAPITAL_POS].Text = "Trading Capital:";
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_PT_POS].Text = "Percentage:";
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_AVL_CAPITAL_POS].Text = "Available Capital:";
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_QT_POS].Text = "Quantity:";
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_SL_DL_POS].Text = "Stop Loss: $";
            lblParams[Constants.C_TWO_STOP_LOSS_RULE_SL_PT_POS].Text = "Stop Loss: %";
            for (int i = 0; i < Constants.C_TWO_STOP_LOSS_RULE_END_POS; i++)
            {
                lblParams[i].Visible = true;
                tbParams[i].Visible = true;
            }
			tbParams[Constants.C_TWO_STOP_LOSS_RULE_AVL_CAPITAL_POS].ReadOnly = true;
			tbParams[Constants.C_TWO_STOP_LOSS_RULE_SL_DL_POS].ReadOnly = true;
			tbParams[Constants.C_TWO_STOP_LOSS_RULE_SL_PT_POS].ReadOnly = true;
            // Pre-fills the Quantity slot from the constructor value, or leaves it empty when that
            // is null; unlike the other outputs, the user can edit it.
            tbParams[Constants.C_TWO_STOP_LOSS_RULE_QT_POS].Text = quantity == null ?
                string.Empty : quantity.ToString();
		}

		private void  methodListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Reset comes first so slots, text and read-only flags left by the previously selected
			// method don't carry over.
			ResetAllTextBoxParams();

			switch(methodListBox.SelectedIndex) 
			{
				case (int)STOP_LOSS_METHODS.FIXED_PT:
					SelectStopLossFixedPtIndex();
					break;
				case (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT:
					SelectTwoStopLossFixedPtIndex();
					break;
			}
            this.SetFocus();
            GdiHelper.ColorTextBoxes(tbParams);
        }

        private void ResetAllTextBoxParams()
		{
            foreach(Label l in lblParams)
                l.Visible = false;
            foreach (TextBox tb in tbParams)
            {
                tb.Visible = false;
                tb.ReadOnly = false;
                tb.Clear();
            }
		}

        public DecimalObj StopLossTarget
		{
			get { return stopLossTarget; }
		}

        public DecimalObj Quantity
        {
            get { return quantity; }
        }

		/// <summary>
		/// All six slots share this handler, including the read-only output slots, so writing a
		/// computed value into one of them also runs Calculate.
		/// </summary>
		private void ValidateInputText(object sender, System.EventArgs e)
		{
			if(sender is TextBox)
				GdiHelper.ColorTextBox((TextBox)sender);

			Calculate();
		}

        #endregion

        #region Calculate Stop Loss Target per Method and ui control

        /// <summary>
        /// A new method object is built on every call, so nothing carries over between calculations
        /// except the stopLossTarget field.
        /// </summary>
        private void Calculate()
		{
			BaseMethod method = null;

			switch(methodListBox.SelectedIndex) 
			{
				case (int)STOP_LOSS_METHODS.FIXED_PT:
					method = new FixedPercentage();
					break;
				case (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT:
					method = new TwoPercentRule();
					break;
				default:
					MessageBox.Show("Not Implemented");
					break;
			}

			// The order matters: inputs are copied in, then Calculate runs, then the outputs are
			// read back.
			CollectInputValues(method);
			method.Calculate();
			ShowOutputValues(method);
		}

		/// <summary>
		/// The shared inputs are set first; for the 2% rule, the Quantity taken from the
		/// constructor is then replaced by the parsed Quantity slot.
		/// </summary>
		private void CollectInputValues(BaseMethod method)
		{
			method.EntryPrice = this.entryPrice;
			method.Quantity = this.quantity;
			method.Type = this.type;

			switch(methodListBox.SelectedIndex) 
			{
                case (int)STOP_LOSS_METHODS.FIXED_PT:
                    FixedPercentage fpMethod = (FixedPercentage)method;
                    fpMethod.PercentageToRisk = 
                        GdiHelper.GetDecimalObjFromTextBox(tbParams[Constants.C_STOP_LOSS_FIXED_PT_PT_2_RISK_POS]);
                    break;
                case (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT:
                    TwoPercentRule tspMethod = (TwoPercentRule)method;
                    tspMethod.TradingCapital = GdiHelper.GetDecimalObjFromTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_TD_CAPITAL_POS]);
                    tspMethod.Percentage = GdiHelper.GetDecimalObjFromTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_PT_POS]);
                    tspMethod.Quantity = GdiHelper.GetDecimalObjFromTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_QT_POS]);
                    break;
			}
		}

		/// <summary>
		/// Outputs are written only once the inputs they depend on parse. For the 2% rule,
		/// available capital appears when trading capital and percentage are both ready, and the
		/// stop-loss percent, dollar and target appear only once quantity is ready too.
		/// </summary>
		private void ShowOutputValues(BaseMethod method)
		{
			switch(methodListBox.SelectedIndex) 
			{
				case (int)STOP_LOSS_METHODS.FIXED_PT:
					FixedPercentage fpMethod = (FixedPercentage)method;
					if(GdiHelper.IsDecimalInputReady(tbParams[Constants.C_STOP_LOSS_FIXED_PT_PT_2_RISK_POS])) 
					{
                        GdiHelper.SetDecimalObjToTextBox(tbParams[Constants.C_STOP_LOSS_FIXED_PT_SL_DL_POS], fpMethod.StopLossDollar, 2);
						GdiHelper.SetDecimalObjToTextBox(stopLossBox, fpMethod.StopLossTarget, 2);
					}
					break;
				case (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT:
					TwoPercentRule tspMethod = (TwoPercentRule)method;
					if(GdiHelper.IsDecimalInputReady(tbParams[Constants.C_TWO_STOP_LOSS_RULE_TD_CAPITAL_POS]) && 
					   GdiHelper.IsDecimalInputReady(tbParams[Constants.C_TWO_STOP_LOSS_RULE_PT_POS])) 
					{
                        GdiHelper.SetDecimalObjToTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_AVL_CAPITAL_POS], tspMethod.AvailableCapital, 2);
						if(GdiHelper.IsDecimalInputReady(tbParams[Constants.C_TWO_STOP_LOSS_RULE_QT_POS])) 
						{
                            GdiHelper.SetDecimalObjToTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_SL_PT_POS], tspMethod.StopLossPercent, 2);
                            GdiHelper.SetDecimalObjToTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_SL_DL_POS], tspMethod.StopLossDollar, 2);
							GdiHelper.SetDecimalObjToTextBox(stopLossBox, tspMethod.StopLossTarget, 2);
						}
					}
					break;
			}
            // These run whether or not any box was written, so the OK button follows the method's
            // target even while the inputs are incomplete.
            this.stopLossTarget = method.StopLossTarget;
			okBt.Enabled = (method.StopLossTarget != null);
		}

        #endregion

        private void okBt_Click(object sender, System.EventArgs e)
		{
			// Only the 2% rule lets the user edit quantity, so the Quantity property returns the
			// edited value for that method and the constructor value for fixed percentage.
			if(methodListBox.SelectedIndex == (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT) 
			{
				quantity = GdiHelper.GetDecimalObjFromTextBox(tbParams[Constants.C_TWO_STOP_LOSS_RULE_QT_POS]);
			}

			// Saved before closing, so the next dialog opens with this method and these slot
			// texts.
			this.SaveLastSettings();
            this.DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelBt_Click(object sender, System.EventArgs e)
		{
            this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void StopLossCalculator_Activated(object sender, System.EventArgs e)
		{
			this.SetFocus();
		}

		/// <summary>
		/// Puts focus on the first input slot of the selected method; it is called on activation
		/// and after each method change.
		/// </summary>
		private void SetFocus()
		{
			switch(methodListBox.SelectedIndex) 
			{
				case (int)STOP_LOSS_METHODS.FIXED_PT:
					tbParams[Constants.C_STOP_LOSS_FIXED_PT_PT_2_RISK_POS].Focus();
					break;
				case (int)STOP_LOSS_METHODS.TWO_STOP_LOSS_FIXED_PT:
					tbParams[Constants.C_TWO_STOP_LOSS_RULE_TD_CAPITAL_POS].Focus();
					break;
			}
		}

		/// <summary>
		/// Stores the raw text of all six slots, computed outputs included; when restored, the
		/// outputs are overwritten as the restored inputs trigger recalculations.
		/// </summary>
		private void SaveLastSettings()
		{
			bSavedParams = true;
			selectedRuleIndex = methodListBox.SelectedIndex;
            StopLossCalculator.savedParams[0] = param1Box.Text;
            StopLossCalculator.savedParams[1] = param2Box.Text;
            StopLossCalculator.savedParams[2] = param3Box.Text;
            StopLossCalculator.savedParams[3] = param4Box.Text;
            StopLossCalculator.savedParams[4] = param5Box.Text;
            StopLossCalculator.savedParams[5] = param6Box.Text;
		}

		/// <summary>
		/// The guard repeats the check in Load, so calling this before any OK has been pressed does
		/// nothing.
		/// </summary>
		private void RestoreLastSettings()
		{
			if(bSavedParams) 
			{
				methodListBox.SelectedIndex = selectedRuleIndex;
				param1Box.Text = StopLossCalculator.savedParams[0];
				param2Box.Text = StopLossCalculator.savedParams[1];
				param3Box.Text = StopLossCalculator.savedParams[2];
				param4Box.Text = StopLossCalculator.savedParams[3];
				param5Box.Text = StopLossCalculator.savedParams[4];
                param6Box.Text = StopLossCalculator.savedParams[5];
			}
		}
	}
}
