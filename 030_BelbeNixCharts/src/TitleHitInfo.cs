/*
 * Records the horizontal span a widget occupies in a title bar, so a point can be matched to that
 * widget.
 */
using System;
using BelbeNix.Collections;
using BelbeNix.Collections.Commands;
using System.Windows.Forms;
using BelbeNix.Controls;
using System.Windows.Forms.VisualStyles;

namespace BelbeNix.Charts
{
    internal class TitleHitInfo
    {
        internal int Left;
        internal int Right;
        internal Widgets.Widget Widget;

        internal TitleHitInfo(int left, int right, Widgets.Widget widget)
        {
            Left = left;
            Right = right;
            Widget = widget;
        }

        internal Boolean Contains(int x)
        {
            // Left is inclusive and Right exclusive: a span of 10 to 20 contains 10 but not 20.
            return x >= Left && x < Right;
        }
    }
}
