/*
 * Extension helpers for 3D vectors: a near-zero test, 2D component picks, a signed yaw between two
 * points, and copies with one component replaced.
 */
using UnityEngine;

namespace Utility.Math
{
    public static class Vector3EX
    {
        public static bool IsAlmostZero(this Vector3 vec, float threshold = 0.01f) => vec.sqrMagnitude <= threshold * threshold;

        public static Vector2 XY(this Vector3 vec3) => new Vector2(vec3.x, vec3.y);
        public static Vector2 XZ(this Vector3 vec3) => new Vector2(vec3.x, vec3.z);
        public static Vector2 YZ(this Vector3 vec3) => new Vector2(vec3.y, vec3.z);

        /// <summary>
        /// 返回相对于forward矢量的夹角，以Y轴旋转量表示。
        /// </summary>
        public static float HorizontalAngleTo(this Vector3 from, Vector3 forward, Vector3 to)
        {
            // Unity's Vector3 == is approximate, so nearly coincident points also return 0.
            if (from == to) return 0f;
            Vector3 dir = to - from;
            Quaternion rot = Quaternion.FromToRotation(forward, dir);
            // eulerAngles.y lies in [0, 360); the next line maps it to (-180, 180], so 270 becomes
            // -90.
            float angle = rot.eulerAngles.y;
            angle = angle > 180 ? angle - 360 : angle;
            return angle;
        }

        /// <summary>
        /// Vector3 is a struct, so these return a modified copy and leave the source unchanged.
        /// </summary>
        public static Vector3 SetX(this Vector3 vec3, float value) => new Vector3(value, vec3.y, vec3.z);
        public static Vector3 SetY(this Vector3 vec3, float value) => new Vector3(vec3.x, value, vec3.z);
        public static Vector3 SetZ(this Vector3 vec3, float value) => new Vector3(vec3.x, vec3.y, value);
    }
}
