/*
 * Holds a drag mode and an optional widget. The parameterless constructor selects TranslateScale,
 * and the widget constructor selects DropNewWidget and stores the widget. Every other constructor
 * leaves the widget null.
 */
using System.ComponentModel; // TypeConverter

using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts
{
    public class MouseMode
    {
        DragMode     _dragMode;
        Widget _widget;

        public DragMode DragMode
        {
            get { return _dragMode; }
            set { _dragMode = value; }
        }

        public Widget Widget
        {
            get { return _widget; }
            set { _widget = value; }
        }

        public MouseMode()
        {
            DragMode = DragMode.TranslateScale;
            Widget = null;
        }

        public MouseMode(DragMode dragMode)
        {
            DragMode = dragMode;
            Widget = null;
        }

        public MouseMode(Widget widget)
        {
            DragMode = DragMode.DropNewWidget;
            Widget = widget;
        }
    }
}
