// Stand-in for the DotNetBar styled controls (ButtonX, LabelX, PanelEx, PanelDockContainer, ColorPicker)
// and DevComponents.Editors.ComboItem: the plain Windows Forms control of each kind.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class ButtonX : Button
	{
	}

	public class LabelX : Label
	{
	}

	/// <summary>A panel with DotNetBar's style settings (drawn as a plain panel).</summary>
	public class PanelEx : Panel
	{
		public PanelEx()
		{
			Style = new ItemStyle();
		}

		public ItemStyle Style { get; private set; }
		public eDotNetBarStyle ColorSchemeStyle { get; set; }
		public Color DisabledBackColor { get; set; }
	}

	/// <summary>The panel of one dock tab; its DockContainerItem's bar shows it while the tab is selected.</summary>
	public class PanelDockContainer : PanelEx
	{
	}
}

namespace DevComponents.DotNetBar.Controls
{
	/// <summary>Named by the chart widgets' imports only.</summary>
	public class ColorPicker : Button
	{
	}
}

namespace DevComponents.Editors
{
	/// <summary>An entry of a combo box: shows its Text.</summary>
	public class ComboItem : System.ComponentModel.Component
	{
		public string Text { get; set; }

		public override string ToString()
		{
			return Text ?? "";
		}
	}
}
