/*
 * Contract letting an object report whether it acts as a folder.
 */
namespace BelbeNix.ChartsFramework {
  public interface IIsFolder {
    bool IsFolder();
  }
}
