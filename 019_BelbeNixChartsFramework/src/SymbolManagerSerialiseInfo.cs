namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// This class contains the setting for stock picker (moving window)
    /// </summary>
    [System.Serializable]
    public class SymbolManagerSerialiseInfo : SerialiseInfo
    {
        public System.Collections.Hashtable ExpandedItems;
        /// <summary>
        /// Empty rather than null by default, but the constructor overwrites it with whatever path
        /// the caller passes, null included.
        /// </summary>
        public string SelectedNodePath = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public SymbolManagerSerialiseInfo(string path, System.Collections.Hashtable expands)
        {
            SelectedNodePath = path;
            // Stores the caller's table reference itself, so later changes to that table show up
            // here.
            ExpandedItems = expands;
        }
    }
}
