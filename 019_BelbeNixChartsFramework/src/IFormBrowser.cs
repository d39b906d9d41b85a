/*
 * Contract for browser child windows, extending IFormChild with symbol, icon, title, service and
 * address members. It also adds calls to reload the service page and to react after a floating
 * change.
 */
using System.Drawing;
using System.Windows.Forms;

using DevComponents.DotNetBar;

using BelbeNix.Agent;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework;

namespace BelbeNix.ChartsFramework
{
	public interface IFormBrowser : IFormChild
	{
		bool HasSymbol { get; }
		Icon Icon { get; set; }
		int ImageIndex { get; set; }
		string Symbols { get; set; }
		string param1 { get; set; }
		string TitleName { get; set; }
		string _serviceName { get; set; }
		bool _symbolRequired { get; set; }
		string URL { get; }
		Security _security { get; set; }
		void AfterFloatChange();
		void LoadServicePage();
	}
}
