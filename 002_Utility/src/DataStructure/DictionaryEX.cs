using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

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

        /// <summary>
        /// The value under the key; when there is none, one is made, added and returned.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> create)
        {
            if (!dict.TryGetValue(key, out var value))
                dict.Add(key, value = create(key));
            return value;
        }

        /// <summary>
        /// The value under the key; when there is none, one is made, added and returned.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TValue> create)
        {
            if (!dict.TryGetValue(key, out var value))
                dict.Add(key, value = create());
            return value;
        }

        /// <summary>
        /// The value under the key; when there is none, a new TValue() is added and returned.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key) where TValue : new()
        {
            if (!dict.TryGetValue(key, out var value))
                dict.Add(key, value = new TValue());
            return value;
        }

        /// <summary>
        /// Removes every pair that matches; returns how many were removed.
        /// </summary>
        public static int RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> dict, Func<TKey, TValue, bool> match)
        {
            var keys = dict.Where(pair => match(pair.Key, pair.Value)).Select(pair => pair.Key).ToList();
            foreach (var key in keys)
                dict.Remove(key);
            return keys.Count;
        }

        /// <summary>
        /// A read-only view of the dictionary: later changes to it show through.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnly<TKey, TValue>(this Dictionary<TKey, TValue> dict)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dict);
        }

        /// <summary>
        /// Each group's elements under the group's key.
        /// </summary>
        public static ReadOnlyDictionary<TKey, ReadOnlyCollection<TValue>> ToReadOnlyDictionary<TKey, TValue>(this IEnumerable<IGrouping<TKey, TValue>> groups)
        {
            return groups.ToDictionary(group => group.Key, group => group.ToList().AsReadOnly()).ToReadOnly();
        }

        /// <summary>
        /// Throws on a duplicate key, as ToDictionary does.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TSource, TKey, TValue>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
        {
            return source.ToDictionary(keySelector, valueSelector).ToReadOnly();
        }
    }
}
