/*
 * Pushes the ribbon display settings held in the public fields onto RibbonPane and its chart. Each
 * field is paired with one pane property through a Swap call. The chart's shared ribbon is
 * exchanged by hand, so after Apply the SharedRibbon field holds the value the chart had before.
 */
using System.Collections;
using System.Collections.Generic;
using BelbeNix.Collections.Commands;
using System.Drawing;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Commands
{
	public class RibbonPropCommand : SwapperCommand
	{
		public RibbonPane RibbonPane;
		public bool ShowLabels;
		public bool ShowDividers;
		public Color BackColor;
		public Color TextColor;
		public IList RibbonStates;
		public bool ShareDivs;
		public bool ShareBackground;
		public bool ShareAsSolid;
		public int DividerWidth;
		public RibbonPane SharedRibbon;
		public bool Stackable;

		public override void Apply()
		{
			RibbonPane.TextColor = Swapper.Swap(ref TextColor, RibbonPane.TextColor);
			RibbonPane.BackColor = Swapper.Swap(ref BackColor, RibbonPane.BackColor);

			RibbonPane.ShowLabels = Swap(ref ShowLabels, RibbonPane.ShowLabels);
			RibbonPane.ShowDividers = Swap(ref ShowDividers, RibbonPane.ShowDividers);
			RibbonPane.ShareBackground = Swap(ref ShareBackground, RibbonPane.ShareBackground);
			RibbonPane.ShareDivs = Swap(ref ShareDivs, RibbonPane.ShareDivs);
			RibbonPane.ShareAsSolid = Swap(ref ShareAsSolid, RibbonPane.ShareAsSolid);
			RibbonPane.DividerWidth = Swap(ref DividerWidth, RibbonPane.DividerWidth);
			RibbonPane.Stackable = Swap(ref Stackable, RibbonPane.Stackable);
			// A null RibbonStates leaves the pane's states as they are. SharedRibbon below is
			// exchanged even when null, so a null field clears the chart's shared ribbon.
			if (RibbonStates != null)
			{
				RibbonPane.RibbonStates = Swapper.Swap(ref RibbonStates, RibbonPane.RibbonStates);
			}
			RibbonPane sharedPane = RibbonPane.Chart.SharedRibbon;
			RibbonPane.Chart.SharedRibbon = SharedRibbon;
			SharedRibbon = sharedPane;
			// Redraws the pane once, after every setting has changed.
			RibbonPane.InvalidateAll();
		}

		public override string Name
		{
			get { return "Ribbon Changes"; }
		}
	}
}
