/*
 * A dialog built in code for choosing the columns the grid shows. The constructor lists the
 * current columns, ticked and in their given order, then every other Stock property, unticked. OK
 * passes the ticked names, in list order, to grid.columnsChanged. If a name is entered, it also
 * saves the columns as a ViewFormat through FileUtils, then rebuilds the grid's view menu and,
 * through reflection, the MDI parent's view list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BellaTor.Objects;

namespace BellaTor.Library
{
    /// <summary>
    /// "Customise Current View": ticks the columns the grid shows (the current ones first, in
    /// their order, then every other Stock field), applies them to the grid and, given a name,
    /// saves them as a view.
    /// </summary>
    public class ViewPropertiesForm : Form
    {
        private readonly WatchlistGridView grid;
        private readonly CheckedListBox columnList = new CheckedListBox();
        private readonly TextBox viewName = new TextBox();

        public ViewPropertiesForm(string displayedColStr, WatchlistGridView grid)
        {
            this.grid = grid;
            Text = "Customise Current View";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(260, 380);

            // RemoveEmptyEntries drops blanks, so "Code,,Last," gives Code and Last, and an empty
            // string gives an empty list.
            List<string> shown = displayedColStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string col in shown)
            {
                columnList.Items.Add(col, true);
            }
            // List.Contains compares case-sensitively. Names in the current list that are not
            // Stock properties are still listed, ticked.
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof(Stock)))
            {
                if (!shown.Contains(prop.Name))
                {
                    columnList.Items.Add(prop.Name, false);
                }
            }
            // The grid needs its Code column.
            columnList.ItemCheck += delegate(object sender, ItemCheckEventArgs e)
            {
                if ((string)columnList.Items[e.Index] == "Code")
                {
                    e.NewValue = CheckState.Checked;
                }
            };
            // With CheckOnClick, a single click toggles an item.
            columnList.CheckOnClick = true;
            columnList.SetBounds(8, 8, 244, 280);

            Label nameLabel = new Label();
            nameLabel.Text = "Save as view (optional):";
            nameLabel.SetBounds(8, 296, 244, 16);
            viewName.SetBounds(8, 314, 244, 20);

            Button ok = new Button();
            ok.Text = "OK";
            // Because the button carries DialogResult.OK, the dialog closes after ok_Click
            // returns.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(96, 346, 75, 24);
            ok.Click += new EventHandler(ok_Click);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(177, 346, 75, 24);

            Controls.AddRange(new Control[] { columnList, nameLabel, viewName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // CheckedItems keeps list order: first the current columns as given, then Stock
            // properties in the order they were listed.
            List<string> columns = columnList.CheckedItems.Cast<string>().ToList();
            grid.columnsChanged(columns);
            string name = viewName.Text.Trim();
            // A blank name, or one of only spaces, applies the columns without saving a view.
            if (name.Length > 0)
            {
                ViewFormat view = new ViewFormat();
                view.displayedColumns = string.Join(",", columns.ToArray());
                // Saving under an existing name overwrites that view's file.
                FileUtils.saveWatchlistFormat(view, name, FileUtils.FileType.View);
                grid.populateCurrentViewListInContextMenu();
                // The main window's view menu is rebuilt as well.
                System.Reflection.MethodInfo rebuild = grid.MdiParent == null ? null : grid.MdiParent.GetType().GetMethod("RePopulateDynamicWatchlistViewList");
                // The reflection call is made only when there is an MDI parent with a public
                // method of that name. It is invoked with no arguments.
                if (rebuild != null)
                {
                    rebuild.Invoke(grid.MdiParent, null);
                }
            }
        }
    }
}
