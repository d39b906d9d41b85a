/*
 * Drives the main window's drawing, template and workspace jobs through its menu items and through
 * mouse events sent straight to the chart control. The fixture fills the store with 120 weekday
 * bars of BHP and starts the window once, so every test shares that window and the chart windows
 * earlier tests left open. Mouse and Drag call protected Control handlers by reflection, At turns
 * a bar index and a price into control pixels, and Answer fills a file dialog from
 * Application.Idle, armed before the click that shows it. The last test closes the window and
 * starts it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using Xunit;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with BHP's daily bars.
    /// </summary>
    public class WorkspaceJobsFixture : MainWindowFixture
    {
        /// <summary>
        /// The bar dates in insertion order, so a test names a bar by its index (0 to 119) and At
        /// maps it back to a date.
        /// </summary>
        public readonly List<DateTime> Days = new List<DateTime>();

        public WorkspaceJobsFixture()
        {
            Sql(Store, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('BHP', 'BHP Group', '1510')");
            // Weekends are skipped, so the 120 dates are consecutive weekdays; @p is 50 plus the
            // count after adding, mod 10, so the first bar opens at 51, highs 53, lows 49, closes
            // 52, and opens cycle through 50 to 59.
            for (DateTime d = new DateTime(2024, 1, 1); Days.Count < 120; d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                {
                    Days.Add(d);
                    Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                        "VALUES ('BHP', @d, @p, @p + 2, @p - 2, @p + 1, 5000, 0, 5, 1)", "@d", d, "@p", 50m + Days.Count % 10);
                }
            // Called after the inserts, so the window starts on the filled store.
            Start();
        }
    }

    public class WorkspaceJobsTests : IClassFixture<WorkspaceJobsFixture>
    {
        private readonly WorkspaceJobsFixture _app;

        public WorkspaceJobsTests(WorkspaceJobsFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// The 300 ms pump lets the click's handlers and repaints run before the test checks
        /// anything.
        /// </summary>
        void Click(string item)
        {
            _app.Window.DotNetBar.GetItem(item).RaiseClick();
            WorkspaceJobsFixture.Pump(300);
        }

        /// <summary>
        /// Invokes the named protected handler by reflection, so the control gets the event as if
        /// from the user with no real pointer.
        /// </summary>
        static void Mouse(Control c, string name, MouseButtons button, Point p)
        {
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, p.X, p.Y, 0) });
        }

        /// <summary>
        /// The same sequence a user's drag produces: a hover without buttons, the press, a move
        /// halfway, a move to the end and the release.
        /// </summary>
        static void Drag(Control c, Point from, Point to)
        {
            Mouse(c, "OnMouseMove", MouseButtons.None, from);
            Mouse(c, "OnMouseDown", MouseButtons.Left, from);
            Mouse(c, "OnMouseMove", MouseButtons.Left, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse(c, "OnMouseMove", MouseButtons.Left, to);
            Mouse(c, "OnMouseUp", MouseButtons.Left, to);
        }

        /// <summary>
        /// Pixels come from the chart's own axes, so the point stays right whatever its zoom; day
        /// must index Days.
        /// </summary>
        Point At(Chart chart, int day, double price)
        {
            return new Point(chart.TimeAxis.TransformTime(_app.Days[day]), chart.PrimaryPricePlot.ValueAxis.TransformValue(price));
        }

        /// <summary>
        /// Only LineWidget items count; other widgets in the price pane are ignored.
        /// </summary>
        static List<LineWidget> Lines(Chart chart)
        {
            List<LineWidget> lines = new List<LineWidget>();
            foreach (Widget w in chart.PricePane.Widgets)
                if (w is LineWidget)
                    lines.Add((LineWidget)w);
            return lines;
        }

        FormChart OpenBhp()
        {
            FormChart form = _app.Window.NewChartWindow(null, new GenericSecurity("BHP"));
            WorkspaceJobsFixture.Pump(2000);
            return form;
        }

        // A trend line from the line-studies bar, drawn by the mouse; moved by its body, deleted,
        // and each step undone.
        [Fact]
        public void TrendLineFromTheBarIsMovedDeletedAndUndone()
        {
            FormChart form = OpenBhp();
            Chart chart = form.Chart;
            ChartControl ctl = form.ChartControl;
            // Lines already in the pane are kept aside so the new one can be told apart.
            List<LineWidget> before = Lines(chart);
            // The line tool draws from bar 90 at 49 to bar 110 at 57; switching back to the select
            // arrow makes the next drag move the line instead of drawing another.
            Click("WidgetLineInterval");
            Drag(ctl, At(chart, 90, 49), At(chart, 110, 57));
            Click("WidgetSelectArrow");
            List<LineWidget> lines = Lines(chart);
            lines.RemoveAll(before.Contains);
            LineWidget line = Assert.Single(lines);
            DateTime start = line.Start.X;

            // The middle of the line in pixels, so the drag grabs its body and not one of its
            // ends.
            Point mid = new Point((chart.TimeAxis.TransformTime(line.Start.X) + chart.TimeAxis.TransformTime(line.End.X)) / 2,
                chart.PrimaryPricePlot.ValueAxis.TransformValue((line.Start.Y + line.End.Y) / 2));
            // Dragging 60 pixels left moves the line to earlier dates, so its start must drop;
            // undo then restores the same object's start.
            Drag(ctl, mid, new Point(mid.X - 60, mid.Y));
            Assert.True(line.Start.X < start);
            Click("FormUndo");
            Assert.Equal(start, line.Start.X);

            // The selection holds just this line, so the delete removes nothing else.
            ctl.SelectedWidgets.Clear();
            ctl.SelectedWidgets.Add(line);
            Click("GlobalDelete");
            Assert.DoesNotContain(line, Lines(chart));
            Click("FormUndo");
            Assert.Contains(line, Lines(chart));
        }

        // Insert > Text Tool: a click on the chart places a note, written in its properties dialog.
        [Fact]
        public void NoteFromTheTextToolIsPlacedWithItsText()
        {
            FormChart form = OpenBhp();
            // The properties dialog is modal, so the timer answers it from inside its own loop,
            // waiting on each tick until a visible WidgetProperties form shows.
            Timer answer = new Timer { Interval = 300 };
            answer.Tick += delegate
            {
                WidgetProperties dialog = Application.OpenForms.OfType<WidgetProperties>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                answer.Stop();
                dialog.Controls.Find("txtText", true)[0].Text = "Results day";
                ((Button)dialog.Controls.Find("cmdOk", true)[0]).PerformClick();
            };
            answer.Start();
            Click("WidgetText");
            Point at = At(form.Chart, 60, 52);
            Mouse(form.ChartControl, "OnMouseMove", MouseButtons.None, at);
            Mouse(form.ChartControl, "OnMouseDown", MouseButtons.Left, at);
            Mouse(form.ChartControl, "OnMouseUp", MouseButtons.Left, at);
            // By now the mouse-up has returned, so the dialog was answered and closed.
            answer.Dispose();
            // The chart is new, so its pane holds only the placed note.
            TextWidget note = Assert.Single(form.Chart.PricePane.Widgets.OfType<TextWidget>());
            Assert.Equal("Results day", note.Text);
        }

        // Answers the file dialog with the path as soon as it shows (the user's typing and Save).
        static void Answer(object owner, string dialog, string path)
        {
            // The dialog field is looked up on the owner's runtime type.
            FileDialog dlg = (FileDialog)owner.GetType().GetField(dialog, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            EventHandler handler = null;
            // handler starts as null so the delegate can refer to itself and unhook once it has
            // answered.
            handler = delegate
            {
                // The dialog's form field stays null until it is shown, so each idle pass before
                // then returns at once.
                Form f = (Form)typeof(CommonDialog).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                if (f == null || !f.Visible)
                    return;
                Application.Idle -= handler;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Text = path;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
            };
            Application.Idle += handler;
        }

        // A weekly BHP chart saved and opened again; its bar style saved as a template that another
        // chart takes on; the windows saved as a workspace and opened again; and after an exit the next start
        // brings the last workspace back.
        [Fact]
        public void ChartTemplateAndWorkspaceSavedAndOpenedAndTheLastWorkspaceComesBack()
        {
            FormChart weekly = OpenBhp();
            Click("ChartBarPeriodWeek");
            // Setting FileName lets FormSave write without asking for a path.
            weekly.FileName = _app.Folder + "bhp.bc";
            Click("FormSave");
            _app.Window.OpenFile(_app.Folder + "bhp.bc", false);
            WorkspaceJobsFixture.Pump(2000);
            FormChart opened = AppRoot.Root.SelectedChartForm;
            // A different object proves the file opened a fresh window rather than selecting the
            // old one.
            Assert.NotSame(weekly, opened);
            Assert.Equal("BHP", opened.Chart.Symbol);
            Assert.Equal(BelbeNix.Data.Period.Week1, opened.Chart.Period);

            // The candle style is set before saving, so the template holds a style the other chart
            // lacks.
            opened.Chart.PrimaryPricePlot.PlotStyle = PlotStyle.Candle;
            // The template dialogs open on the templates folder beside the program.
            Answer(opened, "saveChartDialog", "bars.bct");
            Click("ChartSaveAsTemplate");
            Assert.True(File.Exists(Path.Combine(Preferences.DefaultTemplatesFolder, "bars.bct")));
            FormChart other = OpenBhp();
            // Checked first, so the later candle style can only come from the template.
            Assert.NotEqual(PlotStyle.Candle, other.Chart.PrimaryPricePlot.PlotStyle);
            Answer(other, "openFileDialog", "bars.bct");
            Click("ChartApplyTemplate");
            WorkspaceJobsFixture.Pump(2000);
            Assert.Equal(PlotStyle.Candle, other.Chart.PrimaryPricePlot.PlotStyle);
            Assert.Equal("BHP", other.Chart.Symbol);

            // The count takes in every open chart window, earlier tests' too.
            int windows = _app.Window.MdiChildrenEx.Count;
            _app.Window.SaveWorkspace(_app.Folder + "three.bw", true);
            Assert.True(_app.Window.CloseAllWindows(false));
            WorkspaceJobsFixture.Pump(500);
            Assert.Empty(_app.Window.MdiChildrenEx);
            _app.Window.OpenFile(_app.Folder + "three.bw", false);
            WorkspaceJobsFixture.Pump(2000);
            Assert.Equal(windows, _app.Window.MdiChildrenEx.Count);

            // Closing the window is the exit that writes the last workspace; the window started
            // afterwards must reopen the same number of windows.
            _app.Window.Close();
            WorkspaceJobsFixture.Pump(500);
            _app.Window.Dispose();
            _app.Start();
            Assert.Equal(windows, _app.Window.MdiChildrenEx.Count);
            // Only BHP is in the store, so every reopened chart must show it.
            foreach (FormChart chart in _app.Window.MdiChildrenEx)
                Assert.Equal("BHP", chart.Chart.Symbol);
        }
    }
}
