/*
 * Pairs a stored value of type T with a Vector3 origin and an integer depth.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Utility.DataStructure.Octree
{
    public struct NodeInfo<T>
    {
        public T data;
        public Vector3 origin;
        public int depth;
    }
}
