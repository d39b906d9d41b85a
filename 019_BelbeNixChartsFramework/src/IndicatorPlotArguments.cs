/*
 * Indicator argument panel whose default-values action opens an IndicatorPlotDefaults dialog. The
 * dialog is given the recently used DefaultList set by the host and the inherited ArgumentEditor.
 * If the host never sets DefaultList, the dialog receives null.
 */
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.BullScript;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.ChartsFramework
{
	public class IndicatorPlotArguments : IndicatorArguments
	{
		#region Private Fields

		private DefaultList _defaultList;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Properties

		// List of recently used defaults (set by indicator host)
		public DefaultList DefaultList
		{
			// This property can only be set; the value is kept until ShowDefault passes it to the
			// dialog.
			set { _defaultList = value; }
		}

		#endregion

		#region Constructors and Destructor

		public IndicatorPlotArguments()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		#endregion

		#region Show Default

		protected override void ShowDefault()
		{
			// The dialog is modal and owned by the main MDI form, and it is disposed once it
			// closes.
			using (IndicatorPlotDefaults defaults = new IndicatorPlotDefaults ())
			{
				defaults.DefaultList = _defaultList;
				defaults.ArgumentEditor = ArgumentEditor;
				defaults.ShowDialog (AppRoot.Root.FormMDI);
			}

			// Note: DefaultList is updated as appropriate from within the derived form
		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
