using System;
using System.Collections.Generic;

namespace Utility.PoolSystem
{
    /// <summary>
    /// Keeps despawned items for reuse; items are made by the factory, or by their parameterless
    /// constructor (public or not) when none is given.
    /// </summary>
    public class SimplePool<T> : ISimplePool<T> where T : class
    {
        private readonly Func<T> factory;
        private readonly Stack<T> items = new Stack<T>();
        private readonly HashSet<T> itemSet = new HashSet<T>();

        public SimplePool() : this(null) { }

        public SimplePool(Func<T> factory)
        {
            this.factory = factory ?? (() => (T)Activator.CreateInstance(typeof(T), true));
        }

        public T Spawn()
        {
            T item;
            if (items.Count > 0)
            {
                item = items.Pop();
                itemSet.Remove(item);
            }
            else
            {
                item = factory();
                (item as IPoolCallbackFull)?.OnCreate();
            }
            (item as IPoolCallback)?.OnSpawn();
            return item;
        }

        /// <summary>
        /// False for null or for an item already in the pool.
        /// </summary>
        public bool Despawn(T obj)
        {
            if (obj == null || !itemSet.Add(obj))
                return false;
            (obj as IPoolCallback)?.OnDespawn();
            items.Push(obj);
            return true;
        }

        object ISimplePool.Spawn() => Spawn();
        bool ISimplePool.Despawn(object obj) => Despawn(obj as T);
    }
}
