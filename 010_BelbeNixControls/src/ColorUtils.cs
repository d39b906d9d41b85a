/*
 * Finds a named, non-system known color with the same ARGB value as the given color, so a color
 * built from raw components can come back carrying its name. A lazily built static array holds the
 * candidates, and ChangeToKnownColor searches it in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace BelbeNix.Controls
{
    public class ColorUtils
    {
        /// <summary>
        /// Null until the first call, and never rebuilt after that.
        /// </summary>
        private static Color[] colors;

        private ColorUtils()
        {
        }

        public static Color ChangeToKnownColor(Color color)
        {
            if (colors == null)
            {
                KnownColor[] allColors = (KnownColor[])
                                         Enum.GetValues(typeof(KnownColor));

                ArrayList list = new ArrayList();

                foreach (KnownColor knownColor in allColors)
                {
                    string name = knownColor.ToString();

                    // Dropping these prefixes removes most system colors, whose values follow the
                    // desktop theme.
                    if (!name.StartsWith("Active") 
                        && !name.StartsWith("AppWorkspace") 
                        && !name.StartsWith("Control") 
                        && !name.StartsWith("Highlight") 
                        && !name.StartsWith("HotTrack") 
                        && !name.StartsWith("Inactive") 
                        && !name.StartsWith("Info") 
                        && !name.StartsWith("Menu")
                        && !name.StartsWith("Window")
                        )
                        list.Add(Color.FromKnownColor(knownColor));
                }

                colors = new Color[list.Count];
                list.CopyTo(colors);
            }

            // The first match in enumeration order wins, so where names share a value, such as
            // Aqua and Cyan, the earlier one is returned; FromArgb(255, 255, 0, 0) comes back as
            // Red.
            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i].R == color.R
                    && colors[i].G == color.G
                    && colors[i].B == color.B
                    && colors[i].A == color.A)
                {
                    return colors[i];
                }
            }

            return color;
        }
    }
}
