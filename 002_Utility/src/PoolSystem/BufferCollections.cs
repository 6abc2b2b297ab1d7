using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility
{
    /// <summary>
    /// A pooled list for short use: spawn it with using, and disposing it clears it and returns it
    /// to the pool.
    /// </summary>
    public class BufferList<T> : List<T>, IDisposable
    {
        private static readonly SimplePool<BufferList<T>> pool = new SimplePool<BufferList<T>>();

        public static BufferList<T> Spawn() => pool.Spawn();

        /// <summary>
        /// A pooled list holding a copy of the items, so the source may change while it is used.
        /// </summary>
        public static BufferList<T> Spawn(IEnumerable<T> items)
        {
            var list = pool.Spawn();
            list.AddRange(items);
            return list;
        }

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }

    /// <summary>
    /// A pooled set for short use, like <see cref="BufferList{T}"/>.
    /// </summary>
    public class BufferSet<T> : HashSet<T>, IDisposable
    {
        private static readonly SimplePool<BufferSet<T>> pool = new SimplePool<BufferSet<T>>();

        public static BufferSet<T> Spawn() => pool.Spawn();

        /// <summary>
        /// A pooled set holding a copy of the items, so the source may change while it is used.
        /// </summary>
        public static BufferSet<T> Spawn(IEnumerable<T> items)
        {
            var set = pool.Spawn();
            set.UnionWith(items);
            return set;
        }

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }

    /// <summary>
    /// A pooled queue for short use, like <see cref="BufferList{T}"/>.
    /// </summary>
    public class BufferQueue<T> : Queue<T>, IDisposable
    {
        private static readonly SimplePool<BufferQueue<T>> pool = new SimplePool<BufferQueue<T>>();

        public static BufferQueue<T> Spawn() => pool.Spawn();

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }

    /// <summary>
    /// A pooled stack for short use, like <see cref="BufferList{T}"/>.
    /// </summary>
    public class BufferStack<T> : Stack<T>, IDisposable
    {
        private static readonly SimplePool<BufferStack<T>> pool = new SimplePool<BufferStack<T>>();

        public static BufferStack<T> Spawn() => pool.Spawn();

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }

    /// <summary>
    /// A pooled dictionary for short use, like <see cref="BufferList{T}"/>.
    /// </summary>
    public class BufferDict<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        private static readonly SimplePool<BufferDict<TKey, TValue>> pool = new SimplePool<BufferDict<TKey, TValue>>();

        public static BufferDict<TKey, TValue> Spawn() => pool.Spawn();

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }
}
