using System;
using Utility.Pattern.Pooling;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A pool of T that tells its items (IPoolCallback) when they are created, spawned and
    /// despawned.
    /// </summary>
    public abstract class BasePool<T> where T : class
    {
        private readonly SimplePool<T> items;

        protected BasePool()
        {
            items = new SimplePool<T>(Create);
        }

        protected abstract T Create();

        public (T Obj, PRef<T> ObjRef) Spawn(Action<T> onSpawn)
        {
            T obj = items.Spawn();
            onSpawn?.Invoke(obj);
            return (obj, new PRef<T>(this, obj));
        }

        public void Despawn(T obj) => items.Despawn(obj);
    }
}

namespace Utility.Pattern.Pooling
{
    using Utility.PoolSystem;

    /// <summary>
    /// Pool of T made with its parameterless constructor.
    /// </summary>
    public class ObjectPool<T> : BasePool<T> where T : class, new()
    {
        protected override T Create() => new T();
    }

    /// <summary>
    /// A spawned object and the pool it goes back to.
    /// </summary>
    public readonly struct PRef<T> where T : class
    {
        private readonly BasePool<T> pool;
        public T Obj { get; }

        public PRef(BasePool<T> pool, T obj)
        {
            this.pool = pool;
            Obj = obj;
        }

        public void Despawn() => pool.Despawn(Obj);
    }
}
