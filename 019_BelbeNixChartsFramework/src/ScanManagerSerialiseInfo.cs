/*
 * Holds the state of a scan manager view in a serializable object: its grouping mode, the
 * SelectedNodePath strings and the CollapseItems table. The constructor stores the three
 * references exactly as given.
 */
using System;
using System.Collections.Specialized;
using System.Collections;

namespace BelbeNix.ChartsFramework
{
    [Serializable]
    public class ScanManagerSerialiseInfo : SerialiseInfo
    {
        public ScanManager.ScanGroup GroupBy;
        public StringCollection SelectedNodePath;
        public Hashtable CollapseItems;

        public ScanManagerSerialiseInfo(ScanManager.ScanGroup group, StringCollection paths, Hashtable collapses)
        {
            GroupBy = group;
            SelectedNodePath = paths;
            CollapseItems = collapses;
        }
    }
}
