/*
 * Toggles a plot between two sets of settings: SwapAll snapshots the plot's current settings,
 * applies the stored ones, and keeps the snapshot, so Apply and Undo both just call SwapAll.
 */
using BelbeNix.Collections.Commands;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts.Commands
{
	public class PlotPropCommand : ICommand
	{
		private PlotInfo plotInfo;

		#region Constructor
		public PlotPropCommand(PlotInfo plotInfo)
		{
			this.plotInfo = plotInfo;
		}
		#endregion

		#region ICommand Members

		public void Apply()
		{
			SwapAll();
		}

		public void Undo()
		{
			SwapAll();
		}

		public void SwapAll()
		{
			// The snapshot must be taken before plotInfo.Apply(); taken afterwards it would hold
			// the new settings and Undo would change nothing.
			PlotInfo copy = plotInfo.Plot.CreatePlotInfo();

			// Apply the new settings
			plotInfo.Apply();
			plotInfo = copy;

			// invalidate the pane...
			if (plotInfo.Plot.Pane != null)
				plotInfo.Plot.Pane.InvalidateAll();
		}

		public bool CanUndo
		{
			get { return true; }
		}

		public bool CanRedo
		{
			get { return true; }
		}

		public string Name
		{
			get { return "Plot Properties"; }
		}

		#endregion
	}
}
