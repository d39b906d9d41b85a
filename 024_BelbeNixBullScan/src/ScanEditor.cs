using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.BullScript;
using DevComponents.DotNetBar;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Base class for scan editors
	/// </summary>
	[DefaultEvent("ScanChanged")]
	public class ScanEditor : UserControl
	{
		private Parser _parser;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Raised through OnScanChanged by derived editors when the user edits the scan.
		/// </summary>
		public event EventHandler ScanChanged;

		public ScanEditor()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Virtual so derived editors can react when the parser changes; the base only stores it.
		/// </summary>
		public virtual Parser Parser
		{
			get
			{
				return _parser;
			}
			set
			{
				_parser = value;
			}
		}
		protected void OnScanChanged(EventArgs e)
		{
			if (ScanChanged != null)
				ScanChanged(this, e);
		}

		/// <summary>
		/// Derived editors must override this and the members below; the base versions throw.
		/// </summary>
		public virtual void ApplyChanges()
		{
			throw new InvalidOperationException("ScanEditor.ApplyChanges must be overridden");
		}

		public virtual Scan GetTempScan()
		{
			throw new InvalidOperationException("ScanEditor.GetTempScan must be overridden");
		}

		/// <summary>
		/// Null means the base editor provides no tab name.
		/// </summary>
		public virtual string TabName
		{
			get
			{
				return null;
			}
		}
	}
}
