using System;
using System.Collections.Generic;

namespace Utility
{
    public static class DictionaryEX
    {
        /// <summary>
        /// The value under the key, or the value type's default when there is none.
        /// </summary>
        public static TValue TryGetValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
        {
            return dict.TryGetValue(key, out var value) ? value : default;
        }

        public static TValue TryGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
        {
            return dict.TryGetValue(key, out var value) ? value : default;
        }

        /// <summary>
        /// The value under the key; when there is none, one is made, added and returned.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> create)
        {
            if (!dict.TryGetValue(key, out var value))
                dict.Add(key, value = create(key));
            return value;
        }
    }
}
