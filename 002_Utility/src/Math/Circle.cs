/*
 * Represents a circle by centre and a positive radius, derives diameter, area and circumference
 * from the radius, and classifies a pair of circles by comparing the squared distance between
 * centres with the squared sum of radii, which avoids a square root.
 */
using UnityEngine;

namespace Utility.Math
{
    public struct Circle
    {
        /// <summary>半径</summary>
        public float radius;
        /// <summary>圆心坐标</summary>
        public Vector2 center;

        public static readonly Circle UnitCircle = new Circle(Vector2.zero, 1);

        /// <summary> 半径/原点 </summary>
        /// <exception cref="System.ArgumentException">radius less then 0</exception>
        public Circle(Vector2 center, float radius)
        {
            // A zero or negative radius throws, but default(Circle) skips this constructor and
            // still has radius 0.
            if (radius <= 0) throw new System.ArgumentException("radius cannot <=0");
            this.radius = radius;
            this.center = center;
        }

        public Circle(float radius) : this(Vector2.zero, radius)
        {
        }

        public float Diameter => radius * 2;

        public float Area => Mathf.PI * radius * radius;

        public float Perimeter => Mathf.PI * radius * 2;

        /// <summary>判断是否重叠（交集面积>0）</summary>
        public bool IsOverlap(Circle other)
        {
            float dR = radius + other.radius;
            // Radii 1 and 2 with centres 3 apart give 9 against 9, so this is false and
            // IsIntersect is true; for non-NaN values exactly one of the three tests holds.
            return (center - other.center).sqrMagnitude < dR * dR;
        }

        /// <summary>判断是否相切（交集面积=0）</summary>
        public bool IsIntersect(Circle other)
        {
            float dR = radius + other.radius;
            return (center - other.center).sqrMagnitude == dR * dR;
        }

        /// <summary>判断是否相离（交集面积&lt;0）</summary>
        public bool IsNonContact(Circle other)
        {
            float dR = radius + other.radius;
            return (center - other.center).sqrMagnitude > dR * dR;
        }
    }
}
