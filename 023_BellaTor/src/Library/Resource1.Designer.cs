using System.Drawing;
using System.Resources;

namespace BellaTor.Library
{
    /// <summary>
    /// The grid's images (movement arrows, news icons), read by name from Resource1.resx.
    /// </summary>
    internal static class Resource1
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("BellaTor.Library.Resource1", typeof(Resource1).Assembly);
                }
                return resourceManager;
            }
        }

        internal static Bitmap uparrow { get { return (Bitmap)ResourceManager.GetObject("uparrow"); } }
        internal static Bitmap downarrow { get { return (Bitmap)ResourceManager.GetObject("downarrow"); } }
        internal static Bitmap news { get { return (Bitmap)ResourceManager.GetObject("news"); } }
        internal static Bitmap newsvisited { get { return (Bitmap)ResourceManager.GetObject("newsvisited"); } }
    }
}
