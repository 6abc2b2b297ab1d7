/*
 * Keeps one lazily created ObjectPool<T> per type in a static dictionary keyed by Type, so all
 * callers asking for the same T share one pool. Spawn<T> goes through GetPool<T> and returns the
 * spawned item's ObjRef.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.Events;
using Utility.Pattern;
using Utility.Pattern.Pooling;

namespace Utility.PoolSystem
{
    /// <summary>
    /// 按类型管理对象池
    /// </summary>
    public static class ObjectPool
    {
        #region Fields
        /* <Type, Pool> */
        static Dictionary<Type, object> typePoolDict = new Dictionary<Type, object>();
        #endregion

        public static ObjectPool<T> GetPool<T>() where T : class, new()
        {
            var type = typeof(T);

            if (!typePoolDict.TryGetValue(type, out object pool))
            {
                pool = new ObjectPool<T>();
                typePoolDict.Add(type, pool);
            }

            // The cast holds because GetPool<T> is the only code that adds entries, and it always
            // stores an ObjectPool<T> under typeof(T).
            return (ObjectPool<T>)pool;
        }

        /// <summary>
        /// 从类型T的对象池中取出一个对象
        /// </summary>
        /// <returns>object spawned</returns>
        public static PRef<T> Spawn<T>() where T : class, new()
        {
            return GetPool<T>().Spawn(null).ObjRef;
        }
    }
}
