/*
 * Exercises the BelbeNix WinForms controls and helpers by driving real controls on shown forms and
 * checking their state afterwards. Child controls are located with a recursive search. Protected
 * Control handlers such as OnClick are raised through reflection, since they cannot be called from
 * outside the control. The colour-box case opens a modal dialog, so a WinForms timer ticking
 * inside that dialog's message loop acts as the user. Other cases cover grid display and CSV
 * export, column moves under a sort, folder copying, numbered file sorting, the dash and thickness
 * pickers, and XML round trips of pen and font settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.Controls;
using BelbeNix.Controls.Grid;
using BelbeNix.Utils;
using Xunit;
using Path = System.IO.Path;

namespace Tests.BelbeNixControls
{
    public class ControlsTests
    {
        /// <summary>
        /// Depth-first search: each child is tested before its own descendants, so the first match
        /// in that order wins. It returns null when no control at any depth is a T.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) return (T)c;
                T inner = Find<T>(c);
                if (inner != null) return inner;
            }
            return null;
        }

        static void Invoke(Control c, string method, EventArgs e)
        {
            // The handler is looked up on Control itself, so only handlers declared there
            // (OnClick, OnMouseDown and so on) can be named. The single argument is passed as the
            // event args.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        // The notes editor's colour box: a click opens the colour dialog, the user picks red and
        // presses OK (a timer plays the user), and the selected text turns red.
        [Fact]
        public void ColourBoxPicksTheColourOfTheSelectedNotesText()
        {
            using (Form form = new Form())
            {
                NotesEditor editor = new NotesEditor();
                form.Controls.Add(editor);
                form.Show();
                RichTextBox text = Find<RichTextBox>(editor);
                ColorBox box = Find<ColorBox>(editor);
                Assert.NotNull(box);
                text.Text = "buy above 2.50";
                text.Select(0, 3);

                // A WinForms timer ticks on this thread's message loop. The modal colour dialog
                // opened below runs such a loop, so the ticks reach the dialog while OnClick is
                // still blocked.
                Timer user = new Timer { Interval = 200 };
                user.Tick += delegate
                {
                    // OpenForms is copied first because pressing OK closes the dialog and removes
                    // it from the collection being walked.
                    foreach (Form dialog in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                    {
                        Control swatches = null;
                        Button ok = null;
                        foreach (Control c in dialog.Controls)
                        {
                            if (c.GetType().Name == "BaseColorControl") swatches = c;
                            if (c.Text == "OK") ok = (Button)c;
                        }
                        // Forms without the swatch panel, such as the test form itself, are
                        // skipped. The timer is stopped only once the dialog is found, so the
                        // dialog is driven only once.
                        if (swatches == null) continue;
                        user.Stop();
                        foreach (Control swatch in swatches.Controls)
                        {
                            // Each swatch's colour is read from its private field. ARGB values are
                            // compared because Color equality also weighs whether a colour is a
                            // named one.
                            FieldInfo fi = swatch.GetType().GetField("internalcolor", BindingFlags.NonPublic | BindingFlags.Instance);
                            if (fi != null && ((Color)fi.GetValue(swatch)).ToArgb() == Color.Red.ToArgb())
                            {
                                // Down, up and click are raised in that order, as a real left
                                // click would send them.
                                Invoke(swatch, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                                Invoke(swatch, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                                Invoke(swatch, "OnClick", EventArgs.Empty);
                            }
                        }
                        ok.PerformClick();
                    }
                };
                user.Start();
                // This call blocks until the timer's OK click closes the dialog, and the timer is
                // disposed only after that.
                Invoke(box, "OnClick", EventArgs.Empty);
                user.Dispose();

                Assert.Equal(Color.Red.ToArgb(), box.Color.ToArgb());
                // Selects "buy" again before reading SelectionColor, which reports the colour of
                // the current selection.
                text.Select(0, 3);
                Assert.Equal(Color.Red.ToArgb(), text.SelectionColor.ToArgb());
            }
        }

        [Fact]
        public void DashStyleBoxPicksAStyleAndTakesAnUnlistedPattern()
        {
            using (Form form = new Form())
            {
                DashStyleBox box = new DashStyleBox();
                form.Controls.Add(box);
                form.Show();
                int changes = 0;
                box.DashStyleChanged += delegate { changes++; };

                // Index 2 of the list is the dotted style, and selecting it raises
                // DashStyleChanged exactly once.
                box.selectItemByIndex(2);
                Assert.Equal(DashStyle.Dot, box.Dash.DashStyle);
                Assert.Equal(1, changes);

                // A pattern not in the list is added and selected.
                int count = box.Items.Count;
                // The pattern {2, 5} is not among the listed patterns, so setting it grows the
                // item list by one and leaves the new entry selected, which Dash reads back.
                box.Dash = new Dash(new float[] { 2, 5 });
                Assert.Equal(count + 1, box.Items.Count);
                Assert.Equal(new float[] { 2, 5 }, box.Dash.DashPattern);
            }
        }

        // The grid shows the rows of its data, and its CSV export quotes cells holding commas.
        [Fact]
        public void GridShowsRowsAndExportsThemAsCsv()
        {
            using (Form form = new Form())
            {
                Grid grid = new Grid();
                grid.Size = new Size(300, 200);
                form.Controls.Add(grid);
                // The data has three rows by two columns, and each cell's text is its row and
                // column joined by a comma; for example, row 2, column 1 gives "2,1".
                grid.GridData = new ArrayGridData(3, 2);
                form.Show();
                // Lets the shown form handle pending messages before the grid is read.
                Application.DoEvents();

                Assert.Equal(3, grid.RowCount);
                Assert.Equal("2,1", grid.CellText(2, 1));
                // Line endings are normalised and trailing ones trimmed, so the split gives
                // exactly the header plus one line per row. Every cell is quoted because each one
                // holds a comma.
                string[] lines = grid.ExportToString(false, true).Replace("\r", "").Trim().Split('\n');
                Assert.Equal(new[] { "AAAAAA,BBBBBB", "\"0,0\",\"0,1\"", "\"1,0\",\"1,1\"", "\"2,0\",\"2,1\"" }, lines);
            }
        }

        // Dragging a column header past the sorted column keeps the rows sorted by the same
        // column, in the same direction, with the grid's sort mark on it at its new place.
        [Fact]
        public void MovingAColumnPastTheSortedColumnKeepsTheSort()
        {
            using (Form form = new Form())
            {
                Grid grid = new Grid();
                grid.Size = new Size(300, 200);
                form.Controls.Add(grid);
                grid.GridData = new ArrayGridData(3, 3);
                form.Show();
                // Sorting data column 2 descending puts row 2 first.
                grid.SortColumn = 2;
                grid.SortDirection = SortDirection.Descending;

                // Moving display column 0 to position 2 shifts the sorted data column from display
                // position 2 to 1, while RealSortColumn still names data column 2.
                grid.View.MoveColumn(0, 2);
                Application.DoEvents();

                Assert.Equal(2, grid.View.RealSortColumn);
                Assert.Equal(1, grid.SortColumn);
                Assert.Equal(SortDirection.Descending, grid.SortDirection);
                // The top row at display column 1 is now data column 2 of row 2, which shows that
                // both the row order and the column mapping held.
                Assert.Equal("2,2", grid.CellText(0, 1));
            }
        }

        // Moving a data folder copies the files that sit directly in a subfolder, not only those
        // deeper down.
        [Fact]
        public void FolderCopyCopiesTheFilesOfEachSubfolder()
        {
            // GUID-named folders under the temp path keep runs from colliding, and the finally
            // block deletes both trees even when an assertion fails.
            string src = Path.Combine(Path.GetTempPath(), "src-" + Guid.NewGuid().ToString("N"));
            string des = Path.Combine(Path.GetTempPath(), "des-" + Guid.NewGuid().ToString("N"));
            // MASTER sits directly in ASX and F1.DAT one level lower in Daily, so files at both
            // depths are present.
            Directory.CreateDirectory(Path.Combine(src, "ASX", "Daily"));
            Directory.CreateDirectory(des);
            File.WriteAllText(Path.Combine(src, "ASX", "MASTER"), "m");
            File.WriteAllText(Path.Combine(src, "ASX", "Daily", "F1.DAT"), "d");
            try
            {
                using (Form form = new Form())
                {
                    // The destination is given with a trailing backslash. StartUpdate has finished
                    // by the time it returns, which is why complete is checked right after it.
                    FolderCopyUpdateTask task = new FolderCopyUpdateTask(src, des + "\\", form);
                    bool complete = false;
                    task.UpdateComplete += delegate { complete = true; };
                    task.StartUpdate();
                    Assert.True(complete);
                }
                Assert.True(File.Exists(Path.Combine(des, "ASX", "MASTER")));
                Assert.True(File.Exists(Path.Combine(des, "ASX", "Daily", "F1.DAT")));
            }
            finally
            {
                Directory.Delete(src, true);
                Directory.Delete(des, true);
            }
        }

        // Numbered files come back in their sequence, and names without an extension keep their text.
        [Fact]
        public void SortedFilesKeepTheirNumberedSequence()
        {
            // Ordering is numeric, not ordinal; a plain string sort would put "10" before "2".
            Assert.Equal(new[] { "1.xbps", "2.xbps", "10.xbps" }, FileUtils.GetSortedFiles(new[] { "10.xbps", "2.xbps", "1.xbps" }));
            Assert.Equal(new[] { "2", "10" }, FileUtils.GetSortedFiles(new[] { "10", "2" }));
        }

        [Fact]
        public void ThicknessBoxAddsUnlistedThicknessAndZeroClears()
        {
            ThicknessBox box = new ThicknessBox();
            int changes = 0;
            box.ThicknessChanged += delegate { changes++; };
            // Each of the three assignments (3, then 14, then 0) raises ThicknessChanged once.
            box.Thickness = 3;
            Assert.Equal(3, box.Thickness);
            box.Thickness = 14;
            Assert.Equal(14, box.Thickness);
            box.Thickness = 0;
            Assert.Equal(0, box.Thickness);
            Assert.Equal(3, changes);
        }

        /// <summary>
        /// Wraps whatever the callback writes in a Plot element and follows it with a Next sibling,
        /// so a reader that runs past its own element would miss Next. The XML declaration is
        /// omitted so the text starts at Plot.
        /// </summary>
        static string Write(Action<XmlWriter> write)
        {
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("Plot");
                write(w);
                w.WriteElementString("Next", "kept");
                w.WriteEndElement();
            }
            return sw.ToString();
        }

        // Read back the way the plots read their pens: an XmlHelper loop over the children, so
        // the element after the pen must still be seen.
        [Fact]
        public void PenAndFontRoundTripThroughXmlAsThePlotsReadThem()
        {
            PenInfo pen = new PenInfo(Color.FromArgb(10, 20, 30), 2.5f);
            pen.DashStyle = DashStyle.Custom;
            pen.DashPattern = new float[] { 3, 1.5f };
            FontInfo font = new FontInfo("Arial", 9.5f, FontStyle.Bold | FontStyle.Italic);

            string xml = Write(w => { pen.Serialize(w); font.Serialize(w); });
            XmlReader reader = XmlReader.Create(new StringReader(xml));
            // Positions the reader on Plot so the helper walks its children.
            reader.MoveToContent();
            XmlHelper helper = new XmlHelper(reader);
            PenInfo penRead = null;
            FontInfo fontRead = null;
            string next = null;
            while (helper.ReadThisLevel(true))
            {
                if (reader.Name == "Pen") penRead = PenInfo.Deserialize(reader);
                else if (reader.Name == "Font") fontRead = FontInfo.Deserialize(reader);
                else if (reader.Name == "Next") next = reader.Name;
            }

            Assert.True(pen.Equals(penRead));
            // The pattern is checked on the Pen that CreatePen builds, not only on the PenInfo.
            Assert.Equal(new float[] { 3, 1.5f }, penRead.CreatePen().DashPattern);
            Assert.True(font.SameValue(fontRead));
            // Next is seen only if the pen and font readers stopped at the end of their own
            // elements.
            Assert.Equal("Next", next);
        }

        [Fact]
        public void PenEqualityComparesCustomPatternsOnly()
        {
            PenInfo a = new PenInfo(Color.Red, 1f);
            PenInfo b = a.Clone();
            b.DashPattern = new float[] { 4, 4 };
            // Before either style is set to Custom, a difference in pattern alone leaves the pens
            // equal.
            Assert.True(a.Equals(b));
            a.DashStyle = b.DashStyle = DashStyle.Custom;
            a.DashPattern = new float[] { 4, 2 };
            // With both styles set to Custom, the patterns {4, 2} and {4, 4} now count, and
            // equality fails.
            Assert.False(a.Equals(b));
            Assert.True(a.Equals(a.Clone()));
        }
    }
}
