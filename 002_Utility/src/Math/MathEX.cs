/*
 * Extends float, int and decimal values with a clamp into [min, max] that has three modes: Trim
 * cuts values to the bounds, Periodic wraps them around, and Pingpong reflects them back and
 * forth. The Vector2 and Vector2Int overloads pass x as min and y as max to the scalar version.
 * Each Pingpong branch reuses the Periodic branch of its own type over a doubled range.
 */
using System;
using UnityEngine;

namespace Utility.Math
{
    /// <summary>
    /// Extension
    /// </summary>
    public static class MathEX
    {
        public enum ClampType
        {
            /// <summary>削减出界值</summary>
            Trim,
            /// <summary>超出值循环跳跃到另一端</summary>
            Periodic,
            /// <summary>出界来回折返</summary>
            Pingpong,
        }

        /// <summary>
        /// Value钳位
        /// </summary>
        ///<param name="clampType">钳位类型</param>
        public static float Clamp(this float value, float min, float max, ClampType clampType = ClampType.Trim)
        {
            switch (clampType)
            {
                case ClampType.Trim:
                    return value > max ? max : (value < min ? min : value);
                case ClampType.Periodic:
                    // l is the period. When max equals min it is zero, and the float modulo then
                    // yields NaN.
                    float l = max - min;
                    // C# % keeps the sign of the dividend, so l is added and % applied again to
                    // bring negative offsets into [0, l). With min 0, max 10 and value -3: -3 % 10
                    // is -3, plus 10 is 7, and 7 % 10 is 7.
                    return (((value - min) % l) + l) % l + min;
                case ClampType.Pingpong:
                    // Wraps into [min, 2*max-min), whose length is twice the range. With min 0 and
                    // max 10, value 25 becomes 5.
                    value = Clamp(value, min, max * 2 - min, ClampType.Periodic);
                    // The upper half is mirrored back down: 13 becomes 20-13 = 7, and max itself
                    // maps to max.
                    return value >= max ? max * 2 - value : value;
                default:
                    // Any enum value other than the three defined modes returns the value
                    // unchanged.
                    return value;
            }
        }

        /// <summary>
        /// Value钳位
        /// </summary>
        ///<param name="clampType">钳位类型</param>
        public static float Clamp(this float value, Vector2 range, ClampType clampType = ClampType.Trim)
        {
            return Clamp(value, range.x, range.y, clampType);
        }

        /// <summary>
        /// Value钳位
        /// </summary>
        ///<param name="clampType">钳位类型</param>
        public static int Clamp(this int value, int min, int max, ClampType clampType = ClampType.Trim)
        {
            switch (clampType)
            {
                case ClampType.Trim:
                    return value > max ? max : (value < min ? min : value);
                case ClampType.Periodic:
                    // When max equals min, integer modulo by zero throws DivideByZeroException.
                    int l = max - min;
                    return (((value - min) % l) + l) % l + min;
                case ClampType.Pingpong:
                    value = Clamp(value, min, max * 2 - min, ClampType.Periodic);
                    return value >= max ? max * 2 - value : value;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Value钳位
        /// </summary>
        ///<param name="clampType">钳位类型</param>
        public static int Clamp(this int value, Vector2Int range, ClampType clampType = ClampType.Trim)
        {
            return Clamp(value, range.x, range.y, clampType);
        }

        /// <summary>
        /// Value钳位
        /// </summary>
        ///<param name="clampType">钳位类型</param>
        public static decimal Clamp(this decimal value, decimal min, decimal max, ClampType clampType = ClampType.Trim)
        {
            switch (clampType)
            {
                case ClampType.Trim:
                    return value > max ? max : (value < min ? min : value);
                case ClampType.Periodic:
                    decimal l = max - min;
                    // Decimal % follows the same sign rule as int, so the same correction for
                    // negative offsets applies.
                    return (((value - min) % l) + l) % l + min;
                case ClampType.Pingpong:
                    value = Clamp(value, min, max * 2 - min, ClampType.Periodic);
                    return value >= max ? max * 2 - value : value;
                default:
                    return value;
            }
        }

    }
}
