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

        public void Dispose()
        {
            Clear();
            pool.Despawn(this);
        }
    }
}
