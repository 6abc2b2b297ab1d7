using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Utility.DataStructure
{
    /// <summary>
    /// Values filed in sets under the key that the key selector gives for each value.
    /// </summary>
    public class SetDictionary<TKey, TValue>
    {
        private readonly Func<TValue, TKey> keySelector;
        private readonly Dictionary<TKey, HashSet<TValue>> sets = new Dictionary<TKey, HashSet<TValue>>();
        private readonly Dictionary<TKey, ReadOnlySet<TValue>> views = new Dictionary<TKey, ReadOnlySet<TValue>>();

        public SetDictionary(Func<TValue, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }

        /// <summary>
        /// False when the value is already in the set of its key.
        /// </summary>
        public bool Add(TValue value)
        {
            var key = keySelector(value);
            if (!sets.TryGetValue(key, out var set))
                sets.Add(key, set = new HashSet<TValue>());
            return set.Add(value);
        }

        /// <summary>
        /// The key is taken from the value again, so it must not have changed since Add. An
        /// emptied set stays, so views handed out over it stay live.
        /// </summary>
        public bool Remove(TValue value)
        {
            return sets.TryGetValue(keySelector(value), out var set) && set.Remove(value);
        }

        public ReadOnlySetDictionary<TKey, TValue> ToReadOnly() => new ReadOnlySetDictionary<TKey, TValue>(this);

        internal ReadOnlySet<TValue> GetReadonlySet(TKey key, bool createIfNone)
        {
            if (views.TryGetValue(key, out var view))
                return view;
            if (!sets.TryGetValue(key, out var set))
            {
                if (!createIfNone)
                    return null;
                sets.Add(key, set = new HashSet<TValue>());
            }
            views.Add(key, view = new ReadOnlySet<TValue>(set));
            return view;
        }

        internal int GetCount(TKey key) => sets.TryGetValue(key, out var set) ? set.Count : 0;
    }

    /// <summary>
    /// A read-only live view of a <see cref="SetDictionary{TKey, TValue}"/>: later Adds and Removes
    /// show through it. Its sets are System.Collections.ObjectModel.ReadOnlySet views, live as well.
    /// </summary>
    public class ReadOnlySetDictionary<TKey, TValue>
    {
        private readonly SetDictionary<TKey, TValue> source;

        public ReadOnlySetDictionary(SetDictionary<TKey, TValue> source)
        {
            this.source = source;
        }

        /// <summary>
        /// The set of the key. When the key has none yet: with createIfNone an empty set is filed
        /// under it (so the view returned fills as values are added), without it null.
        /// </summary>
        public ReadOnlySet<TValue> GetReadonlySet(TKey key, bool createIfNone) => source.GetReadonlySet(key, createIfNone);

        /// <summary>
        /// 0 for a key with no set.
        /// </summary>
        public int GetCount(TKey key) => source.GetCount(key);
    }
}
