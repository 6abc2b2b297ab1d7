using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A dictionary whose key is a pair of keys.
    /// </summary>
    public class Dictionary<TKey1, TKey2, TValue>
    {
        private readonly Dictionary<(TKey1, TKey2), TValue> dict = new Dictionary<(TKey1, TKey2), TValue>();

        /// <summary>
        /// Throws when the pair of keys is already there, as Dictionary.Add does.
        /// </summary>
        public void Add(TKey1 key1, TKey2 key2, TValue value) => dict.Add((key1, key2), value);

        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value) => dict.TryGetValue((key1, key2), out value);

        public bool Remove(TKey1 key1, TKey2 key2) => dict.Remove((key1, key2));
    }
}
