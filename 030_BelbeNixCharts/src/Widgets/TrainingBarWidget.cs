/*
 * Represents the chart's training boundary as a vertical marker whose position is the chart's
 * TrainingDate, not state kept by the widget. Keyboard nudges step that date by whole bars and
 * scroll the time axis when the boundary nears a visible edge. Mouse drags convert pixel offsets
 * measured from an anchored date. Painting here does nothing, and the properties command opens the
 * time axis dialog on its training tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Widgets;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    public class TrainingBarWidget : Widget
    {
        #region Fields

        /// <summary>
        /// Training date captured by SetAnchor, from which MoveFromAnchor measures each drag
        /// offset.
        /// </summary>
        private DateTime _anchor;

        #endregion

        #region Widget Attributes

        public override string Name { get { return "Training Boundary"; } }

        public override string ToolTip(Point cursor)
        {
            return this.Name + "\r\n" + this.Pane.Chart.TrainingDate.ToString(this.TimeAxis.FormatString);
        }

        public override int Handles
        {
            get { return 0; }
        }

        public override int PrePlaceRequired
        {
            get { return 0; }
        }

        public override bool CanSnapToData 
        { 
            get { return false; }
        }

        #endregion // Widget Attributes
        #region Widget Motion

        public override VirtualPoint[] VirtualPoints
        {
            get{ return new VirtualPoint[0]; }
        }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            return 0;
        }

        /// <summary>
        /// Only horizontal nudges act; each step moves Preferences.TrainingBarsMovement bars, and
        /// nothing happens once the date already sits at the axis boundary in the direction of
        /// travel.
        /// </summary>
        public override void NudgeWidget(int deltaX, int deltaY)
        {
            DateTime trainingDate = this.Pane.Chart.TrainingDate;

            if (deltaX != 0)
            {
                deltaX *= Preferences.TrainingBarsMovement;

                TimeAxis ta = (TimeAxis) this.TimeAxis;
                if (deltaX > 0 && trainingDate >= ta.EndTimeBoundary) return;
                if (deltaX < 0 && trainingDate <= ta.StartTimeBoundary) return;

                int visDistance = ta.TicksBetween(ta.StartTime, ta.EndTime, TimeDelta.Bars);
                // padding is the smaller of the axis right padding and a quarter of the visible
                // bar count. For 100 visible bars and RightPadding 10 it is 10, so a boundary
                // moved within 10 bars of the visible end scrolls the axis by 10 bars.
                int halfVisDist = visDistance / 4;
                int padding = Math.Min(ta.RightPadding, halfVisDist);

                trainingDate = ta.AddTicks(trainingDate, deltaX, TimeDelta.Bars);
                if (deltaX > 0 && trainingDate > ta.AddTicks(ta.EndTime, -padding, TimeDelta.Bars))
                {
                    ta.MoveBars(padding);
                }
                if (deltaX < 0 && trainingDate < ta.AddTicks(ta.StartTime, padding, TimeDelta.Bars))
                {
                    ta.MoveBars(-padding);
                }

                // The new date is written back whether or not the axis scrolled.
                this.Pane.Chart.TrainingDate = trainingDate;
            }
        }

        public override void SetAnchor()
        {
            _anchor = this.Pane.Chart.TrainingDate;
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            // Converts the anchor to a pixel column, adds the horizontal drag distance and
            // converts back to a time; vertical movement is ignored.
            this.Pane.Chart.TrainingDate = this.TimeAxis.TransformPosition(this.TimeAxis.TransformTime(_anchor) + deltaX);
        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            // Any handle drag moves the whole boundary the same way as a body drag.
            MoveFromAnchor(deltaX, deltaY);
        }

        public override Point HandlePosition(int handleIndex)
        {
            // Cannot move handles...
            return Point.Empty;
        }

        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }

        public override Cursor MoveCursor()
        {
            return Cursors.SizeWE;
        }
        #endregion // Widget Motion
        #region Paint

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // Hits only within hitRadius pixels horizontally of the boundary, and only when the
            // caller passes the default radius, so tests with any other radius never select it.
            if (Math.Abs(this.TimeAxis.TransformTime(this.Pane.Chart.TrainingDate) - testPoint.X) <= hitRadius && hitRadius == Widget.DefaultHitRadius)
            {
                return true;
            }
            return false;
        }

        protected override void OnPaint(DrawInfo di)
        {
            // Do nothing - special painting is done
        }

        #endregion // Paint
        #region Property Dialog

        public override DialogResult ShowProperties(IWin32Window owner)
        {
            // ManageDialogs is called with true before the modal dialog and with false after it
            // closes, bracketing the call.
            this.Pane.Chart.ManageDialogs(true);
            DialogResult retVal;

            using (TimeAxisProperties dlg = new TimeAxisProperties())
            {
                dlg.TimeAxisPane = this.Pane.Chart.TimePane;
                dlg.OpenTrainingTab = true;

                retVal = dlg.ShowDialog(owner);
            }

            this.Pane.Chart.ManageDialogs(false);

            return retVal;
        }
        #endregion Property Dialog
    }
}
