/*
 * Contract for objects exposing a readable and writable integer colour index.
 */
namespace BelbeNix.ChartsFramework.Data {
  public interface IColorIndex {
    int ColorIndex {
      get;
      set;
    }
  }
}
