using System.Collections;
using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A dictionary that enumerates in insertion order; pairs may be added or removed while it is
    /// being enumerated.
    /// </summary>
    public class LinkedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly LinkedList<KeyValuePair<TKey, TValue>> list = new LinkedList<KeyValuePair<TKey, TValue>>();
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> dict = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();

        public int Count => dict.Count;

        public void Add(TKey key, TValue value)
        {
            dict.Add(key, null);
            dict[key] = list.AddLast(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            if (!dict.Remove(key, out var node))
                return false;
            list.Remove(node);
            return true;
        }

        public bool ContainsKey(TKey key) => dict.ContainsKey(key);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (var node = list.First; node != null;)
            {
                var next = node.Next;
                yield return node.Value;
                // A node removed meanwhile has no Next of its own any more.
                node = node.List != null ? node.Next : next;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
