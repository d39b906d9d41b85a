/*
 * Declares set operations over a collection: adding, ranges, membership, removal, the backing
 * dictionary and one element.
 */
using System.Collections;

namespace BelbeNix.Collections
{
    public interface ISet : ICollection
    {
        void Add(object value );

        void AddRange(IEnumerable e );

        void Clear();

        bool Contains(object value);

        IDictionary Dict();

        void Remove(object value );

        object GetAny();
    }
}
