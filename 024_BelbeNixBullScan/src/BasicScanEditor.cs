using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.BullScript;
using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// A scan editor that edits a BasicScan.
	/// </summary>
	public class BasicScanEditor : ScanEditor
	{
		BasicScan _scan;
		
		CriteriaListEditor criteriaEditor;
		private System.ComponentModel.IContainer components = null;

		/// <summary>Constructs a BasicScanEditor that edits the Scan given.</summary>
		/// <param name="scan">The Scan to edit.</param>
		public BasicScanEditor(BasicScan scan)
			: this()
		{
			// Chains to the parameterless constructor so the controls exist before the setter
			// passes criteria to them.
			this.Scan = scan;
		}

		/// <summary>Creates a BasicScanEditor.</summary>
		public BasicScanEditor()
		{
			// Setup window objects
			InitializeComponent();
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.criteriaEditor = new CriteriaListEditor();
			this.SuspendLayout();
			// 
			// criteriaEditor
			// 
			this.criteriaEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.criteriaEditor.Name = "criteriaEditor";
			this.criteriaEditor.ScriptValidationPrefix = "";
			this.criteriaEditor.ShowEmptyLabel = true;
			this.criteriaEditor.Size = new System.Drawing.Size(610, 376);
			this.criteriaEditor.TabIndex = 11;
			this.criteriaEditor.CriteriaChanged += new System.EventHandler(this.criteriaEditor_CriteriaChanged);
			// 
			// BasicScanEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.criteriaEditor});
			this.Name = "BasicScanEditor";
			this.Size = new System.Drawing.Size(610, 376);
			this.ResumeLayout(false);
		}

		/// <summary>Gets or sets the BasicScan to edit.</summary>
		/// <exception cref="ArgumentNullException">New value is null.</exception>
		public BasicScan Scan
		{
			get
			{
				return _scan;
			}
			set
			{
				if (value == null)
				{
					throw new  ArgumentNullException("Scan");
				}
				_scan = value;
				// The editor is given the scan's own collection, not a copy.
				this.criteriaEditor.Criteria = _scan.Criteria;
			}
		}

		/// <summary>Gets or sets a Parser to use when checking entered scripts.</summary>
		public override Parser Parser
		{
			get
			{
				return base.Parser;
			}
			set
			{
				base.Parser = value;
				// Keeps the criteria editor checking scripts with the same parser as the base
				// editor.
				this.criteriaEditor.Parser = value;
			}
		}

		/// <summary>Applys any changed values to the Scan.</summary>
		public override void ApplyChanges()
		{
			// Commits the editor's current criteria to the scan being edited.
			_scan.Criteria = criteriaEditor.Criteria;
		}

		/// <summary>Gets a version of the Scan that reflects the same changes as ApplyChanges().</summary>
		/// <returns>A Scan.</returns>
		public override Scan GetTempScan()
		{
			// The clone receives the edited criteria, so the scan being edited is left unchanged
			// until ApplyChanges.
			BasicScan scan = (BasicScan)_scan.Clone();
			scan.Criteria = this.criteriaEditor.Criteria;
			return scan;
		}

		private void criteriaEditor_CriteriaChanged(object sender, EventArgs e)
		{
			// Relays list edits as scan changes to listeners of this editor.
			this.OnScanChanged(e);
		}

		/// <summary>Gets the title to display in the tab control</summary>
		public override string TabName
		{
			get { return "Scan Criteria"; }
		}

		/// <summary>The type of data on the clipboard for the criteria list editor.</summary>
		public static string CLIPBOARD_CRITERIA = "BullScan Criteria";

	}
}
