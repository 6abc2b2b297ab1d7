using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// Pairs kept in ascending key order; a pair is placed after those with an equal key, so equal
    /// keys come out in the order they were added.
    /// </summary>
    public class SortedLinkedList<TKey, TValue>
    {
        private readonly LinkedList<KeyValuePair<TKey, TValue>> list = new LinkedList<KeyValuePair<TKey, TValue>>();
        private readonly IComparer<TKey> comparer = Comparer<TKey>.Default;

        public int Count => list.Count;

        public void Add(TKey key, TValue value)
        {
            var pair = new KeyValuePair<TKey, TValue>(key, value);
            var node = list.Last;
            while (node != null && comparer.Compare(node.Value.Key, key) > 0)
                node = node.Previous;
            if (node == null)
                list.AddFirst(pair);
            else
                list.AddAfter(node, pair);
        }

        /// <summary>
        /// The first pair, or default when the list is empty.
        /// </summary>
        public KeyValuePair<TKey, TValue> Peek() => list.Count > 0 ? list.First.Value : default;

        public KeyValuePair<TKey, TValue> Pop()
        {
            var pair = list.First.Value;
            list.RemoveFirst();
            return pair;
        }

        public void Clear() => list.Clear();
    }
}
