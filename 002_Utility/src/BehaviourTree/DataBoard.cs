/*
 * Shared blackboard for tree nodes. Typed dictionaries hold object, int, float, bool and Vector3
 * entries under string keys. UpdateTime advances a clock that the timed nodes read, and Sample
 * exposes a random generator used for shuffling. Every Set first removes the key from all five
 * dictionaries, so a key lives in at most one of them and reading it as another type misses.
 */
using System.Collections.Generic;
using Utility.Random;
using UnityEngine;

namespace Utility.BehaviourTree
{
    public class DataBoard : IRandomSource
    {
        private SystemRandom rnd = new SystemRandom();
        private Dictionary<string, object> objDict = new Dictionary<string, object>();
        private Dictionary<string, int> intDict = new Dictionary<string, int>();
        private Dictionary<string, float> floatDict = new Dictionary<string, float>();
        private Dictionary<string, bool> boolDict = new Dictionary<string, bool>();
        private Dictionary<string, Vector3> vec3Dict = new Dictionary<string, Vector3>();

        /// <summary>
        /// Time is the sum of every dt passed to UpdateTime since construction or the last Clear;
        /// Updates counts those calls.
        /// </summary>
        public float Time { get; private set; } = 0f;
        public float DeltaTime { get; private set; } = 0f;
        public int Updates { get; private set; } = 0;

        public void UpdateTime(float dt)
        {
            DeltaTime = dt;
            Time += dt;
            Updates++;
        }

        public void Clear()
        {
            Time = 0f;
            DeltaTime = 0f;
            Updates = 0;
            objDict.Clear();
            intDict.Clear();
            floatDict.Clear();
            boolDict.Clear();
            vec3Dict.Clear();
        }

        public IEnumerable<KeyValuePair<string, object>> ObjectKVPairs => objDict;
        public IEnumerable<KeyValuePair<string, int>> IntKVPairs => intDict;
        public IEnumerable<KeyValuePair<string, float>> FloatKVPairs => floatDict;
        public IEnumerable<KeyValuePair<string, bool>> BoolKVPairs => boolDict;
        public IEnumerable<KeyValuePair<string, Vector3>> Vec3KVPairs => vec3Dict;

        public void Remove(string key)
        {
            objDict.Remove(key);
            intDict.Remove(key);
            floatDict.Remove(key);
            boolDict.Remove(key);
            vec3Dict.Remove(key);
        }

        /// <summary>
        /// Reads only the object dictionary. A stored null still returns true, and a stored value
        /// of another type makes the cast throw InvalidCastException.
        /// </summary>
        public bool TryGet<T>(string key, out T value) where T : class
        {
            value = null;
            if (objDict.TryGetValue(key, out object obj))
            {
                value = (T)obj;
                return true;
            }
            return false;
        }

        public void Set<T>(string key, T value) where T : class
        {
            // Example: Set("hp", 5) then Set("hp", "x") leaves only the object entry, so
            // TryGet("hp", out int v) returns false with v = 0.
            Remove(key);
            objDict[key] = value;
        }

        /// <summary>
        /// A missing key returns false and sets value to 0; the other typed overloads behave the
        /// same way with their own type's default.
        /// </summary>
        public bool TryGet(string key, out int value) => intDict.TryGetValue(key, out value);
        public void Set(string key, int value)
        {
            Remove(key);
            intDict[key] = value;
        }

        public bool TryGet(string key, out float value) => floatDict.TryGetValue(key, out value);
        public void Set(string key, float value)
        {
            Remove(key);
            floatDict[key] = value;
        }

        public bool TryGet(string key, out bool value) => boolDict.TryGetValue(key, out value);
        public void Set(string key, bool value)
        {
            Remove(key);
            boolDict[key] = value;
        }

        public bool TryGet(string key, out Vector3 value) => vec3Dict.TryGetValue(key, out value);
        public void Set(string key, Vector3 value)

        {
            Remove(key);
            vec3Dict[key] = value;
        }

        public float Sample() => ((IRandomSource)rnd).Sample();
    }
}
