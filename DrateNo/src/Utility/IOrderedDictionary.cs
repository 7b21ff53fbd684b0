using System.Collections.Generic;
using System.Collections.Specialized;

namespace DrateNo.Utility
{
    /// <summary>
    /// Interface that require data mapping and collections that use ordered dictionaries
    /// Part of DRATENO
    /// </summary>
    public interface IOrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IOrderedDictionary
    {
        /// <summary>
        /// The new modifier hides the untyped positional indexer of IOrderedDictionary with a typed
        /// one.
        /// </summary>
        new TValue this[int index] { get; set; }

        /// <summary>
        /// Returns an int, unlike IDictionary.Add.
        /// </summary>
        new int Add(TKey key, TValue value);

        new void Insert(int index, TKey key, TValue value);
    }
}
