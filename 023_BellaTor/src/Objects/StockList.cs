/*
 * Holds stocks in two nested lists: a list of groups, each with its own Stock list.
 */
using System.Collections.Generic;

namespace BellaTor.Objects
{
    class StockList
    {
        public List<stList> list { get; set; }

        public class stList
        {
            public List <Stock> ResultList { get; set; }

        }


    }

}
