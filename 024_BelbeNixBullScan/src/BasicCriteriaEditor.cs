/*
 * Edits a working copy of a BasicCriteria. The BasicCriteria setter clones the given criteria and
 * loads it into the controls. Changing the condition shows only the inputs that condition uses. OK
 * checks those inputs, writes them into the copy and sets DialogResult.OK; the caller reads the
 * result back through the same property. Conditions and ConditionNames are parallel arrays indexed
 * by the condition list's SelectedIndex. MatchAll enables or disables importance, and Parser and
 * ScriptValidationPrefix are passed to all three value editors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Dialog that edits one criteria: a value, a condition, and the second (and third) value or
	/// the amount the condition needs, over one bar or any/every bar of the last few.
	/// </summary>
	public class BasicCriteriaEditor : Form
	{
		// The conditions in list order, with the words shown for them.
		static readonly ConditionType[] Conditions = {
			ConditionType.CrossAbove, ConditionType.CrossBelow, ConditionType.Crosses,
			ConditionType.Greater, ConditionType.GreaterEq, ConditionType.Less, ConditionType.LessEq,
			ConditionType.Eq, ConditionType.NotEq, ConditionType.Increased, ConditionType.Decreased,
			ConditionType.Highest, ConditionType.Lowest, ConditionType.Different, ConditionType.Within,
			ConditionType.Between, ConditionType.NotBetween, ConditionType.IsTrue, ConditionType.NotTrue,
			ConditionType.ShowColumn, ConditionType.Defined, ConditionType.TurnsUp, ConditionType.TurnsDown };
		/// <summary>
		/// This array must stay the same length and order as Conditions, since list position i
		/// stands for Conditions[i]; both hold 23 entries.
		/// </summary>
		static readonly string[] ConditionNames = {
			"crosses above", "crosses below", "crosses",
			"is greater than", "is greater than or equal to", "is less than", "is less than or equal to",
			"is equal to", "is not equal to", "has increased", "has decreased",
			"is the highest in the bars", "is the lowest in the bars", "is different by at least", "is within",
			"is between", "is not between", "is true", "is not true",
			"show as a column", "is defined", "turned up", "turned down" };

		private BasicCriteria _criteria = new BasicCriteria();
		private bool _matchAll = true;

		private ValueEditor valFirst;
		private ComboBox cmbCondition;
		private Label lblParam;
		private TextBox txtParam;
		private ValueEditor valSecond;
		private Label lblAnd;
		private ValueEditor valThird;
		private ComboBox cmbMatch;
		private NumericUpDown numMatchBars;
		private Label lblBars;
		private Label lblImportance;
		private NumericUpDown numImportance;
		private Button cmdOK;
		private Button cmdCancel;

		public BasicCriteriaEditor()
		{
			InitializeComponent();
			cmbCondition.Items.AddRange(ConditionNames);
			// Greater is at index 3, "is greater than". Setting the index raises
			// SelectedIndexChanged, which is already attached, so the inputs are shown or hidden
			// from the start.
			cmbCondition.SelectedIndex = Array.IndexOf(Conditions, ConditionType.Greater);
			cmbMatch.SelectedIndex = 0;
			Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Whether the scan needs every criteria to hold; importance only counts when it does not.
		/// </summary>
		public bool MatchAll
		{
			get { return _matchAll; }
			set
			{
				_matchAll = value;
				// Importance can be edited only when not every criteria has to hold.
				numImportance.Enabled = lblImportance.Enabled = !value;
			}
		}

		public BelbeNix.BullScript.Parser Parser
		{
			get { return valFirst.Parser; }
			// One parser is shared by all three value editors.
			set { valFirst.Parser = valSecond.Parser = valThird.Parser = value; }
		}

		public string ScriptValidationPrefix
		{
			get { return valFirst.ScriptValidationPrefix; }
			set { valFirst.ScriptValidationPrefix = valSecond.ScriptValidationPrefix = valThird.ScriptValidationPrefix = value; }
		}

		/// <summary>
		/// The criteria shown; a copy is edited, and read back after OK.
		/// </summary>
		public BasicCriteria BasicCriteria
		{
			get { return _criteria; }
			set
			{
				// Only the clone is edited, so Cancel leaves the caller's criteria unchanged.
				_criteria = value.Clone();
				valFirst.Value = _criteria.FirstValue;
				valSecond.Value = _criteria.SecondValue;
				valThird.Value = _criteria.ThirdValue;
				int index = Array.IndexOf(Conditions, _criteria.Condition);
				// A condition not in the list falls back to index 0, "crosses above".
				cmbCondition.SelectedIndex = index < 0 ? 0 : index;
				txtParam.Text = _criteria.Parameter.ToString();
				// The value is clamped to the control's range of 1 to 10000, because NumericUpDown
				// throws for values outside it. A MultiTickDays of 0 shows as 1.
				numMatchBars.Value = Math.Max(numMatchBars.Minimum, Math.Min(numMatchBars.Maximum, _criteria.MultiTickDays));
				// Any value other than AllTrue shows as "on any bar".
				cmbMatch.SelectedIndex = _criteria.MultiTick == BasicCriteria.MultiTickType.AllTrue ? 1 : 0;
				// Clamped to 1 to 10: an importance of 0 shows as 1, and 15 shows as 10.
				numImportance.Value = Math.Max(numImportance.Minimum, Math.Min(numImportance.Maximum, _criteria.Importance));
			}
		}

		private ConditionType Condition
		{
			// This relies on an item being selected; the constructor selects one.
			get { return Conditions[cmbCondition.SelectedIndex]; }
		}

		private void cmbCondition_SelectedIndexChanged(object sender, EventArgs e)
		{
			ConditionType condition = Condition;
			valSecond.Visible = BasicCriteria.HasSecondValue(condition);
			valThird.Visible = lblAnd.Visible = BasicCriteria.HasThirdValue(condition);
			txtParam.Visible = lblParam.Visible = BasicCriteria.HasParam(condition);
			// Highest and Lowest count their bars themselves; the other conditions can be tested
			// on any or every bar of the last few.
			cmbMatch.Enabled = condition != ConditionType.Highest && condition != ConditionType.Lowest;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			ConditionType condition = Condition;
			// Each failed check returns without setting DialogResult, so the dialog stays open and
			// the copy is unchanged.
			if (!valFirst.ValidateChanges("first"))
				return;
			if (BasicCriteria.HasSecondValue(condition) && !valSecond.ValidateChanges("second"))
				return;
			if (BasicCriteria.HasThirdValue(condition) && !valThird.ValidateChanges("third"))
				return;
			// The amount stays 0 for conditions that take none. TryParse reads the number in the
			// current culture.
			double param = 0;
			if (BasicCriteria.HasParam(condition) && !double.TryParse(txtParam.Text, out param))
			{
				MessageBox.Show(this, "Please enter a valid number for the amount.", Text);
				return;
			}
			_criteria.Condition = condition;
			_criteria.FirstValue = valFirst.Value;
			// Values the condition does not use are set to null, so changing the condition drops
			// an old second or third value.
			_criteria.SecondValue = BasicCriteria.HasSecondValue(condition) ? valSecond.Value : null;
			_criteria.ThirdValue = BasicCriteria.HasThirdValue(condition) ? valThird.Value : null;
			_criteria.Parameter = param;
			// The bar count and match mode are saved even while the match list is disabled for
			// Highest and Lowest.
			_criteria.MultiTickDays = (int)numMatchBars.Value;
			_criteria.MultiTick = cmbMatch.SelectedIndex == 1 ? BasicCriteria.MultiTickType.AllTrue : BasicCriteria.MultiTickType.AnyTrue;
			_criteria.Importance = (int)numImportance.Value;
			// cmdOK has no DialogResult of its own. Setting it here, once the input is valid, is
			// what closes the dialog.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.valFirst = new ValueEditor();
			this.cmbCondition = new ComboBox();
			this.lblParam = new Label();
			this.txtParam = new TextBox();
			this.valSecond = new ValueEditor();
			this.lblAnd = new Label();
			this.valThird = new ValueEditor();
			this.cmbMatch = new ComboBox();
			this.numMatchBars = new NumericUpDown();
			this.lblBars = new Label();
			this.lblImportance = new Label();
			this.numImportance = new NumericUpDown();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.numMatchBars)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numImportance)).BeginInit();
			this.SuspendLayout();
			// 
			// valFirst
			// 
			this.valFirst.Location = new Point(8, 8);
			this.valFirst.Size = new Size(320, 80);
			// 
			// cmbCondition
			// 
			this.cmbCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCondition.Location = new Point(8, 96);
			this.cmbCondition.Size = new Size(200, 21);
			this.cmbCondition.SelectedIndexChanged += new EventHandler(this.cmbCondition_SelectedIndexChanged);
			// 
			// lblParam
			// 
			this.lblParam.Location = new Point(216, 99);
			this.lblParam.Size = new Size(48, 16);
			this.lblParam.Text = "Amount:";
			// 
			// txtParam
			// 
			this.txtParam.Location = new Point(268, 96);
			this.txtParam.Size = new Size(60, 20);
			this.txtParam.Text = "0";
			// 
			// valSecond
			// 
			this.valSecond.Location = new Point(8, 124);
			this.valSecond.Size = new Size(320, 80);
			// 
			// lblAnd
			// 
			this.lblAnd.Location = new Point(8, 208);
			this.lblAnd.Size = new Size(40, 16);
			this.lblAnd.Text = "and";
			// 
			// valThird
			// 
			this.valThird.Location = new Point(8, 226);
			this.valThird.Size = new Size(320, 80);
			// 
			// cmbMatch
			// 
			this.cmbMatch.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbMatch.Items.AddRange(new object[] { "on any bar of the last", "on every bar of the last" });
			this.cmbMatch.Location = new Point(8, 314);
			this.cmbMatch.Size = new Size(160, 21);
			// 
			// numMatchBars
			// 
			this.numMatchBars.Location = new Point(176, 314);
			this.numMatchBars.Maximum = new decimal(10000);
			this.numMatchBars.Minimum = new decimal(1);
			this.numMatchBars.Size = new Size(60, 20);
			this.numMatchBars.Value = new decimal(1);
			// 
			// lblBars
			// 
			this.lblBars.Location = new Point(240, 317);
			this.lblBars.Size = new Size(40, 16);
			this.lblBars.Text = "bars";
			// 
			// lblImportance
			// 
			this.lblImportance.Location = new Point(8, 345);
			this.lblImportance.Size = new Size(70, 16);
			this.lblImportance.Text = "Importance:";
			// 
			// numImportance
			// 
			this.numImportance.Location = new Point(80, 342);
			this.numImportance.Maximum = new decimal(10);
			this.numImportance.Minimum = new decimal(1);
			this.numImportance.Size = new Size(48, 20);
			this.numImportance.Value = new decimal(5);
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new Point(172, 372);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(253, 372);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			// 
			// BasicCriteriaEditor
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(336, 404);
			this.Controls.AddRange(new Control[] { this.valFirst, this.cmbCondition, this.lblParam, this.txtParam,
				this.valSecond, this.lblAnd, this.valThird, this.cmbMatch, this.numMatchBars, this.lblBars,
				this.lblImportance, this.numImportance, this.cmdOK, this.cmdCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Criteria";
			((System.ComponentModel.ISupportInitialize)(this.numMatchBars)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numImportance)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
