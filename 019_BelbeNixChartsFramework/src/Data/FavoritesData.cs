/*
 * Enumerations naming a data source and a favourites group category.
 */
namespace BelbeNix.ChartsFramework.Data {
  public enum Source {
    CydeTo,
    MetaStock
	}
}

namespace BelbeNix.ChartsFramework {
	public enum FavGroup {
    Indicators,
    Templates,
    Workspaces
	}
}
