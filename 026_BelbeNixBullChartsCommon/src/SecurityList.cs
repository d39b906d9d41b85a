/*
 * Holds a typed, ordered list of Security objects built on CollectionBase, with typed add, insert,
 * remove and index access. It adds merging that skips items already present, and packs a copy plus
 * newline-separated symbols for drag and drop. It also offers shallow and deep copies, symbol or
 * colour sorting through SecurityComparer, and lookups by symbol. SecExists matches entries by a
 * SymbolRef path, found through reflection, when the security has that property.
 */
namespace BelbeNix.BullCharts.Common;
public class SecurityList : System.Collections.CollectionBase
{
    public void AddMergeList(BelbeNix.BullCharts.Common.SecurityList newList)
    {
        if (newList == null)
            return;
        // The Hashtable keys on each Security's Equals and GetHashCode, so this list must not
        // already hold the same security twice; Hashtable.Add throws on a repeated key.
        System.Collections.Hashtable hash = new();
        foreach (BelbeNix.BullCharts.Common.Security data in this)
        {
            hash.Add(data, null);
        }
        foreach (BelbeNix.BullCharts.Common.Security data in newList)
        {
            if (!hash.Contains(data))
                Add(data);
        }
    }
    public System.Windows.Forms.IDataObject GetDropObject()
    {
        var sb = new System.Text.StringBuilder();
        foreach (BelbeNix.BullCharts.Common.Security data in this)
        {
            sb.Append(data.Symbol);
            // Each symbol is followed by CRLF, so a list of "ABC" and "XYZ" gives
            // "ABC\r\nXYZ\r\n".
            sb.Append("\r\n");
        }
        System.Windows.Forms.DataObject dat = new();
        // A shallow copy is placed in the drag data, so later changes to this list do not change
        // what was dragged, although the Security objects themselves are shared.
        dat.SetData(Clone());
        dat.SetData(sb.ToString());
        return dat;
    }
    public BelbeNix.BullCharts.Common.SecurityList Clone()
    {
        SecurityList clone = new();
        // Presizing to Count avoids regrowing the inner list while items are added.
        clone.Capacity = Count;
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            clone.Add(security);
        }
        return clone;
    }
    public BelbeNix.BullCharts.Common.SecurityList CompleteClone()
    {
        SecurityList clone = new();
        clone.Capacity = Count;
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            // Each entry is whatever that security's Clone returns, and the base Security returns
            // null.
            clone.Add(security.Clone());
        }
        return clone;
    }
    public int Capacity { get => InnerList.Capacity; set => InnerList.Capacity = value; }
    /// <summary>
    /// Sort using Symbol
    /// </summary>
    public void Sort()
    {
        // SortDirection.None is not Descending, so this sort is ascending by symbol.
        InnerList.Sort(new BelbeNix.BullCharts.Common.SecurityComparer(BelbeNix.BullCharts.Common.SortRule.Symbol, null, BelbeNix.Controls.Grid.SortDirection.None));
    }
    /// <summary>
    /// Passed color order list
    /// </summary>
    public void SortByColor(System.Collections.ArrayList colorOrderList)
    {
        InnerList.Sort(new BelbeNix.BullCharts.Common.SecurityComparer(BelbeNix.BullCharts.Common.SortRule.Colour, colorOrderList, BelbeNix.Controls.Grid.SortDirection.None));
    }
    public void Sort(System.Collections.IComparer comparer)
    {
        InnerList.Sort(comparer);
    }
    public int Add(BelbeNix.BullCharts.Common.Security value)
    {
        return List.Add(value);
    }
    public void Insert(int index, BelbeNix.BullCharts.Common.Security value)
    {
        List.Insert(index, value);
    }
    public void Remove(BelbeNix.BullCharts.Common.Security value)
    {
        List.Remove(value);
    }
    public void CopyTo(BelbeNix.BullCharts.Common.Security[] array, int index)
    {
        List.CopyTo(array, index);
    }
    public BelbeNix.BullCharts.Common.Security this[int index]
    {
        get
        {
            return ((BelbeNix.BullCharts.Common.Security)(List[index]));
        }
        set
        {
            List[index] = value;
        }
    }
    public bool Contains(BelbeNix.BullCharts.Common.Security value)
    {
        return List.Contains(value);
    }
    public int IndexOf(BelbeNix.BullCharts.Common.Security value)
    {
        return List.IndexOf(value);
    }
    public bool HasNonEmptySecurity()
    {
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            // A symbol of only whitespace counts as empty, both here and in HasEmptySecurity.
            if (security.Symbol != null)    // also check for an empty symbol as "Name" is always filled
            {
                if (security.Symbol.Trim().Length > 0)
                    return true;
            }
        }
        return false;
    }
    public bool HasEmptySecurity()
    {
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            if (security.Symbol == null)    // also check for an empty symbol as "Name" is always filled
                return true;
            if (security.Symbol.Trim().Length == 0)
                return true;
        }
        return false;
    }
    public BelbeNix.BullCharts.Common.Security FindSecurity(string symbol)
    {
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            if (security.Symbol != null)    // also check for an empty symbol as "Name" is always filled
                if ((security.Symbol.Trim() == symbol))
                    return security;
        }
        return null;
    }
    /// <summary>
    /// Check whether newData Symbol and SymbolRef exists in the securitylist
    /// </summary>
    /// <param name="data">New record from database to be added into securitylist.</param>
    /// <returns>Boolean value as security exists or not.</returns>
    public bool SecExists(BelbeNix.BullCharts.Common.Security data)
    {
        bool hasSymbolRef = false;
        BelbeNix.MetaStock.MSSymbolRef msNewData = new();
        // GetProperty returns null when the runtime type has no public SymbolRef property, and
        // then the plain symbol match below is used.
        System.Reflection.PropertyInfo prop = data.GetType().GetProperty("SymbolRef");
        if (prop != null)
        {
            msNewData = (BelbeNix.MetaStock.MSSymbolRef)prop.GetValue(data, null);
            hasSymbolRef = true;
        }
        foreach (BelbeNix.BullCharts.Common.Security security in this)
        {
            if (hasSymbolRef)
            {
                // When the new item has a SymbolRef, listed securities without one never match; a
                // match needs both an equal untrimmed symbol and an equal Path.
                prop = security.GetType().GetProperty("SymbolRef");
                if (prop != null)
                {
                    if (security.Symbol == data.Symbol)
                    {
                        var msSecRef = (BelbeNix.MetaStock.MSSymbolRef)prop.GetValue(security, null);
                        if (msSecRef.Path == msNewData.Path)
                            return true;
                    }
                }
            }
            else
            {
                if (security.Symbol != null)    // also check for an empty symbol as "Name" is always filled
                    if ((security.Symbol.Trim() == data.Symbol))
                        return true;
            }
        }
        return false;
    }
    public void ResetSecurityDisplayColor()
    {
        foreach (object security in this)
        {
            ((BelbeNix.BullCharts.Common.Security)security).ResetDisplayColor();
        }
    }
}
