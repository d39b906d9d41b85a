namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// The downloader's About box is the common one of the controls library.
    /// </summary>
    public class AboutDialog : BelbeNix.Controls.FormAbout
    {
    }
}
