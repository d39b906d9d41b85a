namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// Implemented by contexts that edit an object on behalf of a caller; the caller reads
    /// ContainedObject after SyncObject to finish work the context leaves undone.
    /// </summary>
    public interface IObjectContainer
    {
        /// <summary>
        /// Used to cache an object if the context doesn't perform the object update
        /// and do save for instance, it is then up to whatever is using the context
        /// to perform the remainder.  This mechanism is used by the StrategyWizard
        /// for instnace where the CrossRef status is setup at the save
        /// </summary>
        object ContainedObject { get; set; }

        /// <summary>
        /// Triggers an update of the object with the context live values
        /// </summary>
        void SyncObject();
    }
}
