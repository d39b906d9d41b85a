/*
 * Undoable reordering of two widgets in a chart pane: Apply passes MoveFrom and MoveTo to
 * Widgets.Swap, Undo passes them reversed, and both repaint the pane. Name can be replaced and
 * defaults to "Change Order".
 */
using System;
using BelbeNix.Collections.Commands;

namespace BelbeNix.Charts
{
    public class WidgetOrderCommand : ICommand
    {
        public ChartPane Pane;
        public int MoveFrom;
        public int MoveTo;

        public bool CanUndo
        {
            get { return true; }
        }

        public bool CanRedo
        {
            get { return true; }
        }

        public void Undo()
        {
            Apply(MoveTo, MoveFrom);
        }

        public void Apply()
        {
            Apply(MoveFrom, MoveTo);
        }

        private void Apply(int from, int to)
        {
            // Example: with 3 widgets, MoveTo 3 fails this check, so nothing changes and no
            // repaint happens.
            if (from < Pane.Widgets.Count && to < Pane.Widgets.Count)
            {
                Pane.Widgets.Swap(from, to);
                Pane.InvalidateAll();
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _name = "Change Order";
    }
}
