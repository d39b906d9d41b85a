namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Marks the window that expands tree nodes of the docked managers on request.
    /// </summary>
    public interface INodeExpander
    {
    }
}
