/*
 * Delegate signatures for events that report exceptions or progress.
 */
namespace BelbeNix.Utils
{
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
    public delegate void ProgressEventHandler (object sender, ProgressEventArgs e );
}
