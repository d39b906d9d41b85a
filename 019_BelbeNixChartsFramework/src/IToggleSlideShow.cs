/*
 * Contract for views that can switch a slide show on or off.
 */
namespace BelbeNix.ChartsFramework {
  public interface IToggleSlideShow {
    void ToggleSlideShow();
  }
}
