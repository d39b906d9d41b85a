/*
 * Declares serialisable state holders: an empty base type, a search-panel subtype that keeps a
 * search term and column, and a plain record of one watchlist entry with its symbol, list name,
 * comment and file path. Each field starts as an empty string or a fixed default until it is
 * assigned.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using BelbeNix;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Charts;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Base of the state a docking panel saves in the workspace file (see IDockingControl).
    /// </summary>
    [Serializable()]
    public class SerialiseInfo
    {
    }

    [Serializable()] 
    public class SearchManagerSerialiseInfo : SerialiseInfo
    {
        public string SearchTerm = "";
        public SearchColumn SearchCol = SearchColumn.Sector;

        /// <summary>
        /// Both fields are overwritten here, so the Sector default only holds for instances that
        /// skip this constructor.
        /// </summary>
        public SearchManagerSerialiseInfo(string searchTerm,SearchColumn column) 
        {
            SearchTerm = searchTerm;
            SearchCol = column;
        }
    }
    
    public class watchlistStock
    {
        public string symbol = "";
        public string watchlistName = "";
        public string comment = "";
        public string metastockPath = "";

        /// <summary>
        /// The public parameterless constructor leaves every field at its empty-string default.
        /// </summary>
        public watchlistStock() { }
    }
}
