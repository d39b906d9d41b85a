using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Represents the collection of cursors of widgets supported by this control.
    /// </summary>
    public class WidgetCursors : IDisposable
    {
        /// <summary>
        /// Returns the array of widgets.
        /// </summary>
        public System.Windows.Forms.Cursor[] Cursors;

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="widgets">Image list containts all the widgets.</param>
        public WidgetCursors(ImageList widgets)
        {
            // Every slot starts as the default pointer, so on Win32Windows platforms, under Mono on
            // Unix (whose Icon.FromHandle cannot read a cursor handle) or on any exception each
            // index still holds a usable cursor.
            this.Cursors = new Cursor[widgets.Images.Count];
            for (int i = 0; i < widgets.Images.Count; i++) this.Cursors[i] = System.Windows.Forms.Cursors.Default;

            if (Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.Unix) return;

            try
            {
                System.Windows.Forms.Cursor arrow = System.Windows.Forms.Cursors.Arrow;
                // The arrow is drawn so its hotspot lands at (32,32), the centre of the 64x64
                // bitmap; a 0x0 hotspot puts it at (32,32) unshifted.
                Rectangle rc = new Rectangle(new Point(32, 32), arrow.Size);
                Point hotspot = User32.GetHotSpot(arrow);
                rc.Offset(-hotspot.X, -hotspot.Y);

                for (int i = 0; i < widgets.Images.Count; i++)
                {
                    Image image = widgets.Images[i];
                    Bitmap bitmap = new Bitmap(64, 64);
                    IntPtr ptr;
                    using (Graphics gx = Graphics.FromImage(bitmap))
                    {
                        arrow.Draw(gx, rc);
                        // The tool icon sits below and right of the arrow tip, at (46,48) within
                        // the 64x64 bitmap.
                        gx.DrawImage(image, 46, 48);
                    }

                    ptr = bitmap.GetHicon();
                    this.Cursors[i] = new Cursor(ptr);
                }
            }
            catch { }
        }

        /// <summary>
        /// Disposes valiables or managet or unmanaged object and release all used resources.
        /// </summary>
        public void Dispose()
        {
            if (this.Cursors != null)
            {
                // Disposes every entry except the shared default cursors placed when a slot
                // was not replaced.
                foreach (System.Windows.Forms.Cursor cursor in Cursors) if (!object.ReferenceEquals(cursor, System.Windows.Forms.Cursors.Default)) cursor.Dispose();
                this.Cursors = null;
            }
        }
    }
}
