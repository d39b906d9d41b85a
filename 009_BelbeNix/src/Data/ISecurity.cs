/*
 * Declares a read-only Symbol string that every implementing security must expose.
 */
namespace BelbeNix.Data
{
    public interface ISecurity
    {
        string Symbol { get; }
    }
}
