using System;
using System.Collections.Generic;
using Utility.Pattern.Pooling;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A pool of T that tells its items (IPoolCallback) when they are created, spawned and
    /// despawned.
    /// </summary>
    public abstract class BasePool<T> where T : class
    {
        private readonly Stack<T> items = new Stack<T>();

        protected abstract T Create();

        public (T Obj, PRef<T> ObjRef) Spawn(Action<T> onSpawn)
        {
            T obj;
            if (items.Count > 0)
            {
                obj = items.Pop();
            }
            else
            {
                obj = Create();
                (obj as IPoolCallbackFull)?.OnCreate();
            }
            (obj as IPoolCallback)?.OnSpawn();
            onSpawn?.Invoke(obj);
            return (obj, new PRef<T>(this, obj));
        }

        public void Despawn(T obj)
        {
            (obj as IPoolCallback)?.OnDespawn();
            items.Push(obj);
        }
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
