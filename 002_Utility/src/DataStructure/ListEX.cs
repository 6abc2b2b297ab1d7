/*
 * Extension helpers for sequences, sets and lists. The main one reads an element by index and,
 * through ClampOption, chooses what an out-of-range index gives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Utility
{
    public static class ListEX
    {
        /// <summary>
        /// What TryGet does with an index out of range.
        /// </summary>
        public enum ClampOption
        {
            /// <summary>The element's default value.</summary>
            None,
            None_None,
            Default,
            ReturnNullIfOutOfRange,
            /// <summary>The default value, with a warning.</summary>
            Log,
            /// <summary>The nearest end.</summary>
            Clamp,
            ClampAndLog,
            /// <summary>Counted round from the start.</summary>
            Mod,
            /// <summary>The last element for an index past the end.</summary>
            TryGetLast,
        }

        /// <summary>
        /// Same as the out form, but without reporting whether an element was found.
        /// </summary>
        public static T TryGet<T>(this IEnumerable<T> list, int index, ClampOption option = ClampOption.None)
        {
            list.TryGet(index, out var value, option);
            return value;
        }

        public static bool TryGet<T>(this IEnumerable<T> list, int index, out T value, ClampOption option = ClampOption.None)
        {
            // An empty sequence skips every option below and always gives the default and false.
            var count = list.Count();
            if (count > 0 && (index < 0 || index >= count))
            {
                switch (option)
                {
                    case ClampOption.Log:
                        UnityEngine.Debug.LogWarning($"Index {index} is out of range [0, {count})");
                        break;
                    case ClampOption.ClampAndLog:
                        UnityEngine.Debug.LogWarning($"Index {index} is out of range [0, {count}), clamped");
                        index = index < 0 ? 0 : count - 1;
                        break;
                    case ClampOption.Clamp:
                        index = index < 0 ? 0 : count - 1;
                        break;
                    case ClampOption.Mod:
                        // Adding count before the second % makes negative indexes wrap too: with
                        // count 4, -1 gives (-1 + 4) % 4 = 3 and 9 gives (1 + 4) % 4 = 1.
                        index = (index % count + count) % count;
                        break;
                    // Only indexes past the end are moved; a negative index stays out of range and
                    // gives the default.
                    case ClampOption.TryGetLast:
                        if (index >= count) index = count - 1;
                        break;
                }
            }
            // Options with no case above, Log included, leave the index as it is, so an
            // out-of-range index ends here with the default and false.
            if (index < 0 || index >= count)
            {
                value = default;
                return false;
            }
            // Lists are indexed directly; other sequences are walked up to the index by ElementAt.
            value = list is IList<T> l ? l[index] : list.ElementAt(index);
            return true;
        }

        public static ReadOnlyCollection<T> ToReadOnly<T>(this IEnumerable<T> list)
        {
            // A list is wrapped, so its later changes show through; any other sequence is copied
            // first.
            return new ReadOnlyCollection<T>(list as IList<T> ?? list.ToList());
        }

        /// <summary>
        /// Null items add nothing.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
                set.Add(item);
        }

        /// <summary>
        /// A read-only set of a copy of the items; duplicates are kept once.
        /// </summary>
        public static ReadOnlySet<T> ToReadOnlySet<T>(this IEnumerable<T> items)
        {
            return new ReadOnlySet<T>(new HashSet<T>(items));
        }

        /// <summary>
        /// Runs the action on each item in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
