using System;
using System.Collections;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Saved view state of the layer tree of a chart: the path to the selected node and the leaf
    /// nodes that were on display.
    /// </summary>
    [Serializable]
    public class LayerManagerSerialiseInfo : SerialiseInfo
    {
        public string SelectedNodePath;
        public IList LastDisplayLeafNodes;

        public LayerManagerSerialiseInfo(string selectedNodePath, IList lastDisplayLeafNodes)
        {
            SelectedNodePath = selectedNodePath;
            LastDisplayLeafNodes = lastDisplayLeafNodes;
        }
    }
}
