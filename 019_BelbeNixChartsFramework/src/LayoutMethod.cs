namespace BelbeNix.ChartsFramework {
  public enum LayoutMethod {
    None,
    Horizontal,
    Vertical,
    Tile,
    LinkedScan
	}
}
