/*
 * Extension helpers for 2D vectors: a near-zero test, a signed angle and a mapping onto the XZ
 * plane.
 */
using UnityEngine;

namespace Utility.Math
{
    public static class Vector2EX
    {
        /// <summary>
        /// Compares squared lengths to avoid a square root; the default threshold accepts a
        /// sqrMagnitude up to 0.0001.
        /// </summary>
        public static bool IsAlmostZero(this Vector2 vec, float threshold = 0.01f) => vec.sqrMagnitude <= threshold * threshold;

        /// <summary>
        /// 返回相对于from向量的夹角。
        /// <para>如果to位于右侧则夹角为正数，左侧则为负数。</para>
        /// </summary>
        public static float AngleTo(this Vector2 from, Vector2 to)
        {
            // (-from.y, from.x) is from turned 90° counterclockwise, so a negative dot product
            // puts to on the right. Example: from (0, 1) and to (1, 0) give a dot of -1 and a
            // result of 90°.
            float sign = Vector2.Dot(new Vector2(-from.y, from.x), to) < 0f ? 1f : -1f;
            return Vector2.Angle(from, to) * sign;
        }
        /// <summary>
        /// 返回相对于from向量的夹角。
        /// <para>如果to位于右侧则夹角为正数，左侧则为负数。</para>
        /// </summary>
        public static float AngleTo(this Vector2Int from, Vector2Int to)
        {
            float sign = Vector2.Dot(new Vector2(-from.y, from.x), to) < 0f ? 1f : -1f;
            return Vector2.Angle(from, to) * sign;
        }

        /// <summary>
        /// 将一个二维向量映射到水平XZ平面上。
        /// </summary>
        public static Vector3 Vec3_x0y(this Vector2 vec2) => new Vector3(vec2.x, 0f, vec2.y);
    }
}
