/*
 * Contract for map nodes exposing a read-only numeric area.
 */
namespace BelbeNix.ChartsFramework
{
	public interface IMapNode
  {
		double Area
		{
			get;
		}
  }
}
