/*
 * Settings edits for charts, panes, axes and the training date, each held as a command object
 * whose public fields carry the values to write. Each Apply exchanges every field with the live
 * property, so the target takes the field's value. For fields that go through Swapper.Swap (Color,
 * PenInfo, IList), the field keeps what the target had, and a second Apply puts the old value
 * back. The bool, int, double and DateTime fields go through the inherited Swap instead. Most
 * Apply methods end by asking the changed object to repaint, and some also raise a
 * settings-changed notice. MovePaneCommand only forwards a single pane move and reports that it
 * cannot be undone or redone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using BelbeNix.Collections;
using BelbeNix.Collections.Commands;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    /// <summary>
    /// Pane edit covering the background colour and eight title-bar display flags; the fields must
    /// hold the wanted values and Pane must be set before Apply runs.
    /// </summary>
    public class ChartPanePropCommand : SwapperCommand
    {
        public Color BackColor;
        public bool TitleBarVisible;
        public bool TitleBarShowValues;
        public bool TitleBarUsePlotColor;
        public bool TitleBarAbbrevIndNames;
        public bool TitleBarShowPlotAbbrevs;
        public bool TitleBarShowTimeStamp;
        public bool TitleBarShowIndicatorParams;
        public bool TitleBarShowOHLC;
        public ChartPane Pane;

        public override void Apply()
        {
            // Trace: the pane is White and the BackColor field is Black; after this line the pane
            // is Black and the field holds White, so the next Apply turns the pane White again.
            Pane.BackColor = Swapper.Swap(ref BackColor, Pane.BackColor);
            Pane.TitleBar.Visible = Swap(ref TitleBarVisible, Pane.TitleBar.Visible);
            Pane.TitleBar.ShowValues = Swap(ref TitleBarShowValues, Pane.TitleBar.ShowValues);
            Pane.TitleBar.UsePlotColor = Swap(ref TitleBarUsePlotColor, Pane.TitleBar.UsePlotColor);
            Pane.TitleBar.AbbrevIndNames = Swap(ref TitleBarAbbrevIndNames, Pane.TitleBar.AbbrevIndNames);
            Pane.TitleBar.ShowPlotAbbrevs = Swap(ref TitleBarShowPlotAbbrevs, Pane.TitleBar.ShowPlotAbbrevs);
            Pane.TitleBar.ShowTimeStamp = Swap(ref TitleBarShowTimeStamp, Pane.TitleBar.ShowTimeStamp);
            Pane.TitleBar.ShowIndicatorParams = Swap(ref TitleBarShowIndicatorParams, Pane.TitleBar.ShowIndicatorParams);
            Pane.TitleBar.ShowOHLC = Swap(ref TitleBarShowOHLC, Pane.TitleBar.ShowOHLC);
            // Called once, after all nine values are in place.
            Pane.InvalidateAll();
        }

        public override string Name
        {
            get
            {
                return "Pane Changes";
            }
        }
    }

    /// <summary>
    /// Chart-level edit for the left and right margin visibility and the splitter visibility.
    /// </summary>
    public class ChartPropCommand : SwapperCommand
    {
        public Chart Chart;
        public bool SplitterVisible;
        public bool LeftMarginVisible;
        public bool RightMarginVisible;

        public override void Apply()
        {
            Chart.LeftMargin.Visible = Swap(ref LeftMarginVisible, Chart.LeftMargin.Visible);
            Chart.RightMargin.Visible = Swap(ref RightMarginVisible, Chart.RightMargin.Visible);
            Chart.SplitterVisible = Swap(ref SplitterVisible, Chart.SplitterVisible);

            // Rescaling and the settings notice come after all three visibilities are swapped, so
            // both work on the final combination.
            Chart.Panes.ScalePanes();

            Chart.SettingsChanged();
        }

        public override string Name
        {
            get
            {
                return "Chart Changes";
            }
        }
    }

    /// <summary>
    /// Forwards a pane move to the chart's pane collection; it keeps no record of the earlier
    /// position, and CanUndo and CanRedo both report false.
    /// </summary>
    public class MovePaneCommand : ICommand
    {
        public Pane TargetPane, RefPane;
        public MovePosition Position;
        public Chart Chart;

        #region ICommand Members

        public bool CanUndo
        {
            get { return false; }
        }

        public bool CanRedo
        {
            get { return false; }
        }

        public void Apply()
        {
            // TargetPane, RefPane and Position are passed on unchanged; where the pane ends up
            // relative to RefPane is decided inside MoveCommand.
            Chart.Panes.MoveCommand(TargetPane, RefPane, Position);
        }

        public void Undo() { }

        public string Name
        {
            get { return "Move Pane"; }
        }

        #endregion
    }

    /// <summary>
    /// Background-only edit acting on any Pane rather than a ChartPane with a title bar.
    /// </summary>
    public class PanePropCommand : SwapperCommand
    {
        public Color BackColor;
        public Pane Pane;

        public override void Apply()
        {
            Pane.BackColor = Swapper.Swap(ref BackColor, Pane.BackColor);
            Pane.InvalidateAll();
        }

        public override string Name
        {
            get
            {
                return "Pane Changes";
            }
        }
    }

    /// <summary>
    /// Static exchange helpers; the private constructor prevents instances.
    /// </summary>
    public sealed class Swapper
    {
        private Swapper() { }

        /// <summary>
        /// Returns the old field value and stores prop in the field; for IList only the reference
        /// is exchanged, and the list itself is not copied or altered.
        /// </summary>
        public static IList Swap(ref IList local, IList prop)
        {
            IList temp = local;
            local = prop;
            return temp;
        }

        public static PenInfo Swap(ref PenInfo local, PenInfo prop)
        {
            PenInfo temp = local;
            local = prop;
            return temp;
        }

        public static Color Swap(ref Color local, Color prop)
        {
            Color temp = local;
            local = prop;
            return temp;
        }
    }

    /// <summary>
    /// Time-axis edit covering visible range, range boundaries, right padding, minimum span, which
    /// sessions and gridlines show, the two gridline pens, and optionally the time-axis pane's
    /// colour and scroll bar.
    /// </summary>
    public class TimeAxisPropCommand : SwapperCommand
    {
        public TimeAxis TimeAxis;
        public TimeAxisPane TimeAxisPane;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime StartTimeBoundary;
        public DateTime EndTimeBoundary;
        public int RightPadding;
        public bool UseDefaultRightPadding;
        public int MinSpan;
        public bool UseDefaultMinSpan;
        public bool ShowHolidays;
        public bool ShowWeekends;
        public bool ShowAfterHours;
        public int MarketOpenHour, MarketCloseHour;
        public bool ShowMajorGridLines;
        public bool ShowMinorGridLines;
        public PenInfo MinorGridPen, MajorGridPen;
        public Color BackColor;
        public bool ScrollBarVisible;

        public override void Apply()
        {
            TimeAxis.StartTime = Swap(ref StartTime, TimeAxis.StartTime);
            TimeAxis.EndTime = Swap(ref EndTime, TimeAxis.EndTime);
            TimeAxis.StartTimeBoundary = Swap(ref StartTimeBoundary, TimeAxis.StartTimeBoundary);
            TimeAxis.EndTimeBoundary = Swap(ref EndTimeBoundary, TimeAxis.EndTimeBoundary);
            TimeAxis.RightPadding = Swap(ref RightPadding, TimeAxis.RightPadding);
            TimeAxis.UseDefaultRightPadding = Swap(ref UseDefaultRightPadding, TimeAxis.UseDefaultRightPadding);
            TimeAxis.MinSpan = Swap(ref MinSpan, TimeAxis.MinSpan);
            TimeAxis.UseDefaultMinSpan = Swap(ref UseDefaultMinSpan, TimeAxis.UseDefaultMinSpan);
            TimeAxis.ShowHolidays = Swap(ref ShowHolidays, TimeAxis.ShowHolidays);
            TimeAxis.ShowWeekends = Swap(ref ShowWeekends, TimeAxis.ShowWeekends);
            TimeAxis.ShowAfterHours = Swap(ref ShowAfterHours, TimeAxis.ShowAfterHours);
            TimeAxis.MarketOpenHour = Swap(ref MarketOpenHour, TimeAxis.MarketOpenHour);
            TimeAxis.MarketCloseHour = Swap(ref MarketCloseHour, TimeAxis.MarketCloseHour);
            TimeAxis.ShowMajorGridLines = Swap(ref ShowMajorGridLines, TimeAxis.ShowMajorGridLines);
            TimeAxis.ShowMinorGridLines = Swap(ref ShowMinorGridLines, TimeAxis.ShowMinorGridLines);
            TimeAxis.MinorGridPen = Swapper.Swap(ref MinorGridPen, TimeAxis.MinorGridPen);
            TimeAxis.MajorGridPen = Swapper.Swap(ref MajorGridPen, TimeAxis.MajorGridPen);

            // With TimeAxisPane null, BackColor and ScrollBarVisible are skipped and keep whatever
            // they hold, so the command still works for an axis that has no pane of its own.
            if (TimeAxisPane != null)
            {
                TimeAxisPane.BackColor = Swapper.Swap(ref BackColor, TimeAxisPane.BackColor);
                TimeAxisPane.ScrollBarVisible = Swap(ref ScrollBarVisible, TimeAxisPane.ScrollBarVisible);
            }

            // Runs only after every axis value has been swapped, so it sees the complete new set
            // before Invalidate requests a repaint.
            TimeAxis.SetPseudoDefault();
            TimeAxis.Invalidate();
        }

        public override string Name
        {
            get
            {
                return "Time Axis Changes";
            }
        }
    }

    /// <summary>
    /// Exchanges Chart.TrainingDate with the stored date and repaints the chart.
    /// </summary>
    public class TrainingModeCommand : SwapperCommand
    {
        public Chart Chart;
        public DateTime TrainingDate;

        public override void Apply()
        {
            Chart.TrainingDate = Swap(ref TrainingDate, Chart.TrainingDate);
            Chart.Invalidate();
        }

        public override string Name
        {
            get
            {
                return "Training Mode Changes";
            }
        }
    }

    /// <summary>
    /// Edit of a value axis painter's gridline visibility, gridline pen and tag options.
    /// </summary>
    public class ValueAxisPainterPropCommand : SwapperCommand
    {
        public ValueAxisPainter ValueAxisPainter;
        public bool ShowGridLines;
        public bool ShowTags;
        public bool ShowPriceTags;
        public bool ShowOtherTags;
        public PenInfo GridPen;

        public ValueAxisPainterPropCommand() { }

        /// <summary>
        /// Copies the painter's current settings, so a caller changes only the fields it wants
        /// before Apply and the rest write back the same values; for example, setting only ShowTags
        /// = false changes just the tags.
        /// </summary>
        public ValueAxisPainterPropCommand(ValueAxisPainter painter)
        {
            ValueAxisPainter = painter;
            ShowGridLines = painter.ShowGridLines;
            ShowTags = painter.ShowTags;
            ShowPriceTags = painter.ShowPriceTags;
            ShowOtherTags = painter.ShowOtherTags;
            GridPen = painter.GridPen;
        }

        public override void Apply()
        {
            ValueAxisPainter.ShowGridLines = Swap(ref ShowGridLines, ValueAxisPainter.ShowGridLines);
            ValueAxisPainter.GridPen = Swapper.Swap(ref GridPen, ValueAxisPainter.GridPen);
            ValueAxisPainter.ShowTags = Swap(ref ShowTags, ValueAxisPainter.ShowTags);
            ValueAxisPainter.ShowPriceTags = Swap(ref ShowPriceTags, ValueAxisPainter.ShowPriceTags);
            ValueAxisPainter.ShowOtherTags = Swap(ref ShowOtherTags, ValueAxisPainter.ShowOtherTags);
            ValueAxisPainter.Invalidate();
            // Needs the painter's Pane and its ChartControl to be non-null; the settings-changed
            // notice is raised after the repaint request.
            ValueAxisPainter.Pane.ChartControl.OnSettingsChanged(EventArgs.Empty);
        }

        public override string Name
        {
            get
            {
                return "Value Axis Changes";
            }
        }
    }

    /// <summary>
    /// Value-axis edit for auto-scaling, dragging, inversion, log scale and the locked aspect
    /// ratio.
    /// </summary>
    public class ValueAxisPropCommand : SwapperCommand
    {
        public ValueAxis ValueAxis;
        public bool AutoScale;
        public bool AllowDrag;
        public bool Invert;
        public bool Log;
        public bool LockAspect;
        public double LockRatio;

        public ValueAxisPropCommand() { }
        /// <summary>
        /// Like the painter command, this starts from the axis's current values, so untouched
        /// fields are written back unchanged.
        /// </summary>
        public ValueAxisPropCommand(ValueAxis axis)
        {
            ValueAxis = axis;
            AutoScale = axis.AutoScale;
            AllowDrag = axis.AllowDrag;
            Invert = axis.Invert;
            Log = axis.Log;
            LockAspect = axis.LockAspect;
            LockRatio = axis.LockRatio;
        }

        public override void Apply()
        {
            ValueAxis.AutoScale = Swap(ref AutoScale, ValueAxis.AutoScale);
            ValueAxis.AllowDrag = Swap(ref AllowDrag, ValueAxis.AllowDrag);
            ValueAxis.Invert = Swap(ref Invert, ValueAxis.Invert);
            ValueAxis.Log = Swap(ref Log, ValueAxis.Log);
            ValueAxis.LockAspect = Swap(ref LockAspect, ValueAxis.LockAspect);
            ValueAxis.LockRatio = Swap(ref LockRatio, ValueAxis.LockRatio);
            ValueAxis.Invalidate();
            ValueAxis.Pane.ChartControl.OnSettingsChanged(EventArgs.Empty);
        }

        public override string Name
        {
            get
            {
                return "Value Axis Changes";
            }
        }
    }
}
