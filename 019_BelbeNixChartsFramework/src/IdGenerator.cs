/*
 * Hands out consecutive integers starting at the value given to the constructor; new
 * IdGenerator(5) returns 5, then 6, then 7.
 */
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
    public class IdGenerator : IUniqueIdProvider
    {

        #region Public Methods

        public IdGenerator(int nextid)
        {
            _nextId = nextid;
        }

        public int GetNextId()
        {
            return _nextId++;
        }

        #endregion

        #region Private Fields

        //=================================================

        int _nextId;

        //=================================================

        #endregion
    }
}
