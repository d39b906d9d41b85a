/*
 * Shows the triggered alert history in a grid bound to an AlertHistory and lets the user remove
 * entries with the Delete key. Populate sets the grid's look and binding, then calls BuildColumn
 * to add the bound columns, so the history should be assigned through the constructor or property
 * before Populate runs. Deletions go through the history's DeleteItem, and afterwards a row near
 * the deleted ones is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.BullAlert
{
  public class TriggeredHistoryGrid : DataGridViewEx
  {
    private AlertHistory _triggeredHistory;
    public AlertHistory TriggeredHistory
    {
      get { return _triggeredHistory; }
      set { _triggeredHistory = value; }
    }
    /// <summary>
    /// Applied to the triggered value column: grouping separators and up to three decimals, so
    /// 1234.5678 shows as 1,234.568.
    /// </summary>
    private string      _formatString = "#,###.###";

    public TriggeredHistoryGrid():base()
    {
    }
    
    public TriggeredHistoryGrid(AlertHistory triggeredHistory) : base()
    {
      _triggeredHistory = triggeredHistory;
    }
    
    public void Populate()
    {
      this.AutoGenerateColumns       = false;   //Created Columns manually
      this.DataSource                = _triggeredHistory;
      this.RowHeadersVisible         = false;
      // Measures a sample with a tall capital and a descender in the grid font and adds 5 pixels
      // so rows fit the text; the header height reuses this value below.
      this.RowTemplate.Height        = TextRenderer.MeasureText("Qy", this.Font).Height + 5;
      this.SelectionMode             = DataGridViewSelectionMode.FullRowSelect;
      this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.ColumnHeadersHeight         = this.RowTemplate.Height;
      this.AllowUserToAddRows        = false;
      this.AllowUserToResizeRows     = false;
      this.AllowUserToDeleteRows     = false;      //We generate event when user delete a row
      this.AllowUserToOrderColumns   = true;       //Allows columns to be moved
      this.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
      this.GridColor = Color.LightGray;
      this.BackgroundColor = Color.White;
      this.DefaultCellStyle.DataSourceNullValue = "N/A";
      this.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
      this.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

      BuildColumn();
    }

    /// <summary>
    /// Appends five text columns each time it runs; each DataPropertyName must match a property of
    /// the bound history items, such as ConditionField for Type and NotifyMethod for Notify.
    /// </summary>
    public void BuildColumn()
    {
      DataGridViewTextBoxColumn symbol = new DataGridViewTextBoxColumn();
      symbol.Name             = "Symbol";
      symbol.HeaderText       = "Symbol";
      symbol.DataPropertyName = "Symbol";
      symbol.Width            = 70;
      symbol.SortMode         = DataGridViewColumnSortMode.Automatic;
      this.Columns.Add(symbol);

      DataGridViewTextBoxColumn type = new DataGridViewTextBoxColumn();
      type.Name               = "Type";
      type.HeaderText         = "Type";
      type.DataPropertyName   = "ConditionField";
      type.Width              = 60;
      type.SortMode           = DataGridViewColumnSortMode.Automatic;
      this.Columns.Add(type);

      DataGridViewTextBoxColumn triggeredValue = new DataGridViewTextBoxColumn();
      triggeredValue.Name               = "TriggeredValue";
      triggeredValue.HeaderText         = "Triggered Value";
      triggeredValue.DataPropertyName   = "TriggeredValue";
      triggeredValue.DefaultCellStyle.Format = _formatString;
      triggeredValue.Width              = 140;
      this.Columns.Add(triggeredValue);

      DataGridViewTextBoxColumn date           = new DataGridViewTextBoxColumn();
      date.Name               = "TriggeredDataTime";
      date.HeaderText         = "Triggered Date";
      date.DataPropertyName   = "TriggeredDataTime";
      date.Width              = 140;
      this.Columns.Add(date);

      DataGridViewTextBoxColumn notify = new DataGridViewTextBoxColumn();
      notify.Name             = "Notify";
      notify.HeaderText       = "Notify";
      notify.DataPropertyName = "NotifyMethod";
      notify.Width            = 180;
      this.Columns.Add(notify);

    }

    /// <summary>
    /// Delete is consumed here and not passed to the base grid, so removal always goes through
    /// DeleteSelectedRows; every other key keeps the default behaviour.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Delete:
          DeleteSelectedRows();
          e.Handled = true;
          break;

        default:
          base.OnKeyDown(e);
          break;
      }
    }
    
    private void DeleteSelectedRows()
    {
      int selectedRows = this.SelectedRows.Count;
      // With no selection there is nothing to delete or reselect.
      if (selectedRows <= 0)
        return;

      //Find minimum index cell
      int minIdxCell = int.MaxValue;
      foreach (DataGridViewRow row in this.SelectedRows)
      {
        if (minIdxCell > row.Index)
          minIdxCell = row.Index;
      }
      
      //Copy to a list, since removing items would change the selection
      List<AlertHistoryItem> itemList = new List<AlertHistoryItem>();
      for (int i = 0; i < selectedRows; i++)
      {
        // Rows whose bound object is not an AlertHistoryItem are skipped, so only history items
        // reach DeleteItem.
        AlertHistoryItem item = this.SelectedRows[i].DataBoundItem as AlertHistoryItem;
        if (item != null)
          itemList.Add(item);
      }

      //Delete History Item
      foreach (AlertHistoryItem item in itemList)
      {
        _triggeredHistory.DeleteItem(item);
      }

      //Need to clear selection to remove highlighted row
      foreach (DataGridViewRow gridRow in this.Rows)
      {
        gridRow.Selected = false;
      }

      //Reselect next item
      if (this.RowCount > 0)
      {
        // The lowest deleted index is where the next item now sits; if it falls past the end, the
        // last row is chosen. Example: deleting rows 3 and 4 of five leaves three rows if the
        // history drops them, so 3 >= 3 selects row 2; deleting row 1 of five selects the new row
        // 1.
        if (minIdxCell >= this.RowCount)
        {
          this.Rows[this.RowCount - 1].Selected = true;
        }
        else
        {
          this.Rows[minIdxCell].Selected = true;
        }
      }
    }
  }
}
