using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A tab control that can be kept from taking focus, for the tab strip under a chart.
	/// </summary>
	public class TabControlEx : TabControl
	{
		public bool Selectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}
	}
}
