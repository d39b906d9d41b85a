/*
 * Keeps a stack's state so it can be read back later: the last stacked pane, its height and
 * whether the stack was maximised. The parameterless constructor leaves the pane null, the height
 * at -1 and maximised false.
 */
using System;

namespace BelbeNix.Charts
{
	[Serializable]
	public class BackupStackInfo
	{
		private Pane _lastStackedPane;
		private bool _stackMaximised;
		private int _stackedPaneHeight = -1;

		#region Constructors

		public BackupStackInfo() { }
		
		/// <summary>
		/// Takes a ChartPane but stores it as a plain Pane.
		/// </summary>
		public BackupStackInfo(ChartPane lastPane, int height, bool maximised)
		{
			this._lastStackedPane = lastPane;
			this._stackedPaneHeight = height;
			this._stackMaximised = maximised;
		}

		#endregion

		#region Public properties

		public Pane LastStackedPane
		{
			get { return this._lastStackedPane; }
			set { this._lastStackedPane = value; }
		}

		public int StackedPaneHeight
		{
			get { return this._stackedPaneHeight; }
			set { this._stackedPaneHeight = value; }
		}

		public bool StackMaximised
		{
			get { return this._stackMaximised; }
			set { this._stackMaximised = value; }
		}

		#endregion
	}
}
