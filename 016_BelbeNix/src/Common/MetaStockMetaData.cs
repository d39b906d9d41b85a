namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// A security found in a MetaStock folder: its symbol, name and the folder it was read from
    /// (kept in Utils.MetaStockMetaDataList while the MetaStock source is loaded).
    /// </summary>
    public class MetaStockMetaData
    {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
