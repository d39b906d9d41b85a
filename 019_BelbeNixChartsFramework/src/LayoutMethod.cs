namespace BelbeNix.ChartsFramework {
  /// <summary>
  /// Cascade shares None's value, so the two compare equal and cannot be told apart.
  /// </summary>
  public enum LayoutMethod {
    None,
    Horizontal,
    Vertical,
    Tile,
    LinkedScan,
    // Windows cascaded or placed by hand: no layout is kept.
    Cascade = None
	}
}
