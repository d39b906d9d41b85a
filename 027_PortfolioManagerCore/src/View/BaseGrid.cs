/*
 * A grid control that derives from the Xceed grid and adds no behaviour of its own.
 */
namespace PortfolioManager.Core.View
{
	public class BaseGrid : Xceed.Grid.GridControl
	{
		public BaseGrid()
		{
		}
	}
}
