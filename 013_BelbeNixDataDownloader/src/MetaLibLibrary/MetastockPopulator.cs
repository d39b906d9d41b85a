/*
 * Keeps the Downloader passed at construction and exposes a public Cancel flag that starts false
 * and callers can set.
 */
namespace BelbeNix.Data.Downloader.MetaLibLibrary
{
    public class MetastockPopulator
    {
        Downloader _parentForm;
        public bool Cancel = false;

        public MetastockPopulator(Downloader parentForm)
        {
            _parentForm = parentForm;
        }

        public void populateData()
        {

        }
    }
}
