using System.Linq;
using UnityEngine;

namespace Utility
{
    public static class UnityEX
    {
        /// <summary>
        /// The object's component of type T, added when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Local position zero, local rotation identity, local scale one.
        /// </summary>
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// The first descendant (at any depth, active or not) with the name; null when there is
        /// none. The transform itself is not a candidate.
        /// </summary>
        public static Transform FindDeepChild(this Transform transform, string name)
        {
            return transform.FindChildWithTypeAndName<Transform>(name);
        }

        /// <summary>
        /// The component of type T on the first descendant with the name that has one; null when
        /// there is none.
        /// </summary>
        public static T FindChildWithTypeAndName<T>(this Transform transform, string name) where T : Component
        {
            return transform.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.transform != transform && c.name == name);
        }

        /// <summary>
        /// Sets the layer of the object, and with recursive of all its descendants too.
        /// </summary>
        public static void SetLayer(this GameObject gameObject, int layer, bool recursive)
        {
            gameObject.layer = layer;
            if (!recursive)
                return;
            var transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetLayer(layer, true);
        }
    }
}
