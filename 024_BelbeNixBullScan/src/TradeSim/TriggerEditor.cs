/*
 * Lets the user edit a trade trigger either as a criteria list or as BullScript text, with two
 * radio buttons choosing which editor is shown. Reading TradeTrigger builds a new trigger from the
 * checked side. Setting it switches the radios and loads only the matching editor while change
 * notices are held back. Edits to the script, the criteria or the radio choice raise ValueChanged.
 * The parser and the validation prefix are passed on to the child editors.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Collections;

namespace BelbeNix.BullScan.TradeSim
{
	/// <summary>
	/// Editor for a trade trigger, defined either by a criteria list or by BullScript.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class TriggerEditor : System.Windows.Forms.UserControl
	{
		public event EventHandler ValueChanged;
		private BullScript.Parser _parser;
		/// <summary>
		/// True only while TradeTrigger is being set, so loading a trigger raises no ValueChanged
		/// for the edits it makes itself.
		/// </summary>
		private bool _suppressChanges;
		private string _scriptValidationPrefix = "";

		private System.Windows.Forms.Panel panelType;
		private System.Windows.Forms.RadioButton radioBullScript;
		private System.Windows.Forms.RadioButton radioCriteria;
		private BelbeNix.BullScan.CriteriaListEditor criteriaEditor;
		private BelbeNix.BullScript.SyntaxTextBox scriptTrigger;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TriggerEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            Themes.ApplyThemes(this);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelType = new System.Windows.Forms.Panel();
			this.radioCriteria = new System.Windows.Forms.RadioButton();
			this.radioBullScript = new System.Windows.Forms.RadioButton();
			this.scriptTrigger = new BelbeNix.BullScript.SyntaxTextBox();
			this.criteriaEditor = new BelbeNix.BullScan.CriteriaListEditor();
			this.panelType.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelType
			// 
			this.panelType.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioCriteria,
																					this.radioBullScript});
			this.panelType.Name = "panelType";
			this.panelType.Size = new System.Drawing.Size(160, 16);
			this.panelType.TabIndex = 0;
			// 
			// radioCriteria
			// 
			this.radioCriteria.Checked = true;
			this.radioCriteria.Name = "radioCriteria";
			this.radioCriteria.Size = new System.Drawing.Size(80, 16);
			this.radioCriteria.TabIndex = 1;
			this.radioCriteria.TabStop = true;
			this.radioCriteria.Text = "Criteria List";
			this.radioCriteria.CheckedChanged += new System.EventHandler(this.TriggerType_CheckedChanged);
			// 
			// radioBullScript
			// 
			this.radioBullScript.Location = new System.Drawing.Point(80, 0);
			this.radioBullScript.Name = "radioBullScript";
			this.radioBullScript.Size = new System.Drawing.Size(72, 16);
			this.radioBullScript.TabIndex = 0;
			this.radioBullScript.Text = "BullScript";
			this.radioBullScript.CheckedChanged += new System.EventHandler(this.TriggerType_CheckedChanged);
			// 
			// scriptTrigger
			// 
			this.scriptTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.scriptTrigger.BackColor = System.Drawing.SystemColors.Window;
			this.scriptTrigger.DetectUrls = false;
			this.scriptTrigger.Font = new System.Drawing.Font("Courier New", 11F);
			this.scriptTrigger.Location = new System.Drawing.Point(0, 16);
			this.scriptTrigger.Name = "scriptTrigger";
			this.scriptTrigger.Size = new System.Drawing.Size(376, 248);
			this.scriptTrigger.TabIndex = 83;
			this.scriptTrigger.Text = "cross(C,MA(C,50))   {example}";
			this.scriptTrigger.TextChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// criteriaEditor
			// 
			this.criteriaEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.criteriaEditor.Name = "criteriaEditor";
			this.criteriaEditor.Size = new System.Drawing.Size(376, 264);
			this.criteriaEditor.TabIndex = 84;
			this.criteriaEditor.CriteriaChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// TriggerEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.scriptTrigger,
																		  this.panelType,
																		  this.criteriaEditor});
			this.Name = "TriggerEditor";
			this.Size = new System.Drawing.Size(376, 264);
			this.panelType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Paint markings indicating control is in design mode
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The outline is drawn only at design time, at Width - 1 and Height - 1 so the right
			// and bottom edges fall inside the control.
			if (DesignMode)
				e.Graphics.DrawRectangle(Pens.Red, 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Trade Trigger currently being worked on
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TradeTrigger TradeTrigger
		{
			get
			{
				// A new trigger is built on each read, and only the checked side is filled in; the
				// other side keeps whatever the TradeTrigger constructor gives it.
				TradeTrigger tt = new TradeTrigger ();
				if (radioBullScript.Checked)
				{
					tt.TriggerType = TriggerType.BullScript;
					tt.BullScript = scriptTrigger.Text;
				}
				else
				{
					tt.TriggerType = TriggerType.Criteria;
					tt.Criteria = criteriaEditor.Criteria;
				}
				return tt;
			}
			set
			{
				if (value == null) throw new System.ArgumentNullException ("TradeTrigger");
				// Switching the radios fires CheckedChanged, which calls OnValueChanged; this flag
				// stops that call, and the text or criteria change, from raising ValueChanged.
				_suppressChanges = true;
				// The other editor's content is left as it was, and it reappears if the user
				// switches back.
				TriggerType = value.TriggerType;
				switch (value.TriggerType)
				{
					case TriggerType.BullScript:
						scriptTrigger.Text = value.BullScript;
						break;
					case TriggerType.Criteria:
						criteriaEditor.Criteria = value.Criteria;
						break;
				}
				_suppressChanges = false;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Parser Parser
		{
			get {return _parser;}
			set
			{
				// A null parser is refused before either child editor sees it.
				if (value == null) throw new ArgumentNullException ("Parser");
				_parser = value;
				// Both editors get the same parser instance, so criteria and script text are
				// checked against one parser.
				criteriaEditor.Parser = _parser;
				scriptTrigger.Parser = _parser;
			}
		}

		/// <summary>
		/// Does the editor contain any usable criteria?
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEmpty
		{
			get
			{
				// Only the checked side is tested. Whitespace-only script text counts as empty,
				// but the script box's starting example text does not.
				if (radioBullScript.Checked && scriptTrigger.Text.Trim () == "")
					return true;
				// A criteria list with no entries is empty, whatever the hidden script box holds.
				if (radioCriteria.Checked && criteriaEditor.Criteria.Count == 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// BullScript added to all scripts to supply additional functions missing in validation engine
		/// </summary>
		public string ScriptValidationPrefix
		{
			get {return _scriptValidationPrefix;}
			set
			{
				_scriptValidationPrefix = value;
				// Only the criteria editor is given the prefix; the script box is not given it
				// here.
				criteriaEditor.ScriptValidationPrefix = value;
			}
		}

		private void PropertyChanged (object sender, System.EventArgs e)
		{
			PropertyChanged();
		}

		private void PropertyChanged()
		{
			OnValueChanged (EventArgs.Empty);
		}

		protected void OnValueChanged (EventArgs e)
		{
			// Nothing is raised while a trigger is being loaded or when no handler is attached.
			if (!_suppressChanges && ValueChanged != null)
				ValueChanged (this, e);
		}

		private void TriggerType_CheckedChanged(object sender, System.EventArgs e)
		{
			// This runs for both radio buttons on each switch, one unchecking and one checking, so
			// a single switch can raise ValueChanged twice.
			scriptTrigger.Visible = radioBullScript.Checked;
			criteriaEditor.Visible = radioCriteria.Checked;
			OnValueChanged (EventArgs.Empty);
		}

		private TriggerType TriggerType
		{
			get
			{
				if (radioBullScript.Checked)
					return TriggerType.BullScript;
				else
					return TriggerType.Criteria;
			}
			set
			{
				switch (value)
				{
					case TriggerType.BullScript:
						radioBullScript.Checked = true;
						scriptTrigger.Visible = true;
						criteriaEditor.Visible = false;
						break;
					// Any value other than BullScript, including an undefined cast value, selects
					// the criteria list.
					default:
						radioCriteria.Checked = true;
						criteriaEditor.Visible = true;
						scriptTrigger.Visible = false;
						break;
				}
			}
		}
	}
}
