/*
 * Declares a settings key and a struct that groups an XML element with a path and a name.
 */
using System.Windows.Forms;
using System.Data.SQLite;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BelbeNix.Common
{
#pragma warning disable CA1707
    public enum BCSettings 
    {
        TrainingMode,
        /// <summary>
        /// An alias with the same value, so both spellings compare equal.
        /// </summary>
        trainingmode = TrainingMode
    }
#pragma warning restore CA1707

    public struct wlStock
    {
        public string path;
        public XElement ele;
        public string name;
    }

}
