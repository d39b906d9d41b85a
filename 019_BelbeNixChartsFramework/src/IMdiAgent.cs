namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Marks the main window as the one that carries out the data agent's requests for the user.
    /// </summary>
    public interface IMdiAgent
    {
    }
}
