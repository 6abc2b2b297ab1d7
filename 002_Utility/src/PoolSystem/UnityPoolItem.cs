using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility.PoolSystem
{
    /// <summary>
    /// Spawns pooled copies of prefabs: one pool per prefab, copies made with Instantiate when the
    /// pool is empty and deactivated when they are despawned.
    /// </summary>
    public static class PoolManager
    {
        private static readonly Dictionary<GameObject, Stack<UnityPoolItem>> pools = new Dictionary<GameObject, Stack<UnityPoolItem>>();

        /// <summary>
        /// onSpawn runs before the objects' IPoolCallback.OnSpawn, with PooledRef already set.
        /// </summary>
        public static UPRef Spawn(GameObject prefab, Action<UnityPoolItem> onSpawn = null)
        {
            if (!pools.TryGetValue(prefab, out var pool))
                pools.Add(prefab, pool = new Stack<UnityPoolItem>());

            UnityPoolItem item = null;
            while (pool.Count > 0 && !item)
                item = pool.Pop();
            if (!item)
            {
                var obj = UnityEngine.Object.Instantiate(prefab);
                item = obj.GetComponent<UnityPoolItem>() ?? obj.AddComponent<UnityPoolItem>();
                item.pool = pool;
                foreach (var callback in obj.GetComponents<IPoolCallbackFull>())
                    callback.OnCreate();
            }
            item.spawnId++;
            item.Spawned = true;
            item.PooledRef = new UPRef(item, item.spawnId);
            item.gameObject.SetActive(true);
            onSpawn?.Invoke(item);
            foreach (var callback in item.GetComponents<IPoolCallback>())
                callback.OnSpawn();
            return item.PooledRef;
        }
    }

    /// <summary>
    /// Marks a pooled object and returns it to its pool.
    /// </summary>
    public class UnityPoolItem : MonoBehaviour
    {
        internal Stack<UnityPoolItem> pool;
        internal int spawnId;

        public bool Spawned { get; internal set; }
        public UPRef PooledRef { get; internal set; }

        /// <summary>
        /// Does nothing for an object already in its pool.
        /// </summary>
        public void Despawn()
        {
            if (!Spawned)
                return;
            Spawned = false;
            foreach (var callback in GetComponents<IPoolCallback>())
                callback.OnDespawn();
            gameObject.SetActive(false);
            transform.SetParent(null);
            pool?.Push(this);
        }
    }

    /// <summary>
    /// One spawn of a pooled object; it stops being valid once that object is despawned. The
    /// default value is the null reference.
    /// </summary>
    public readonly struct UPRef : IEquatable<UPRef>
    {
        public static UPRef Null => default;

        internal readonly UnityPoolItem item;
        internal readonly int spawnId;

        internal UPRef(UnityPoolItem item, int spawnId)
        {
            this.item = item;
            this.spawnId = spawnId;
        }

        public bool IsValid => item && item.Spawned && item.spawnId == spawnId;
        public GameObject GameObject => IsValid ? item.gameObject : null;

        public void Despawn()
        {
            if (IsValid)
                item.Despawn();
        }

        public UPRef<T> GetComponent<T>() where T : Component => new UPRef<T>(this);

        public bool Equals(UPRef other) => item == other.item && spawnId == other.spawnId;
        public override bool Equals(object obj) => obj is UPRef other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(item, spawnId);
        public static bool operator ==(UPRef a, UPRef b) => a.Equals(b);
        public static bool operator !=(UPRef a, UPRef b) => !a.Equals(b);
        public static implicit operator bool(UPRef r) => r.IsValid;
    }

    /// <summary>
    /// One spawn of a pooled object, seen through its component T.
    /// </summary>
    public readonly struct UPRef<T> : IEquatable<UPRef<T>> where T : Component
    {
        public static UPRef<T> Null => default;

        private readonly UPRef objRef;

        public UPRef(UPRef objRef)
        {
            this.objRef = objRef;
        }

        public bool IsValid => objRef.IsValid;
        public GameObject GameObject => objRef.GameObject;
        public T Component => IsValid ? objRef.item.GetComponent<T>() : null;

        public void Despawn() => objRef.Despawn();

        public bool Equals(UPRef<T> other) => objRef == other.objRef;
        public override bool Equals(object obj) => obj is UPRef<T> other && Equals(other);
        public override int GetHashCode() => objRef.GetHashCode();
        public static bool operator ==(UPRef<T> a, UPRef<T> b) => a.Equals(b);
        public static bool operator !=(UPRef<T> a, UPRef<T> b) => !a.Equals(b);
        public static implicit operator bool(UPRef<T> r) => r.IsValid;
        public static implicit operator UPRef<T>(UPRef r) => new UPRef<T>(r);
        public static implicit operator T(UPRef<T> r) => r.Component;
        public static implicit operator T(UPRef<T>? r) => r?.Component;

        /// <summary>
        /// The current spawn of the pooled object that carries the component; null gives Null.
        /// </summary>
        public static implicit operator UPRef<T>(T component)
        {
            var item = component ? component.GetComponent<UnityPoolItem>() : null;
            return item ? new UPRef<T>(item.PooledRef) : Null;
        }
    }
}
