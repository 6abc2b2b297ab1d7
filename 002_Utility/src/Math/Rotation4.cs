/*
 * Represents one of four facings in 90° steps, stored as a Dir index. Forward is 0, and each step
 * turns clockwise through Right, Backward and Left. The arithmetic operators work on the indices
 * and build their result with the private int constructor, which wraps any integer back onto the
 * four facings. The Dir constructor and the casts store the value as given. A facing can also be
 * built from an angle or from direction vectors, and it can be applied to a vector to rotate it.
 */
using System;
using UnityEngine;

namespace Utility.Math
{
    [Serializable]
    public struct Rotation4
    {
        public static Rotation4 Identity => new Rotation4(Dir.Forward);
        public static Rotation4 Forward => new Rotation4(Dir.Forward);
        public static Rotation4 Backward => new Rotation4(Dir.Backward);
        public static Rotation4 Left => new Rotation4(Dir.Left);
        public static Rotation4 Right => new Rotation4(Dir.Right);

        /// <summary>
        /// 输入任意整数会被自动转换为以90°为单位的标准朝向。
        /// </summary>
        private Rotation4(int i)
        {
            dir = (Dir)MathEX.Clamp(i, 0, 4, MathEX.ClampType.Periodic);
        }
        /// <summary>
        /// 由枚举值构造朝向。
        /// </summary>
        public Rotation4(Dir dir) => this.dir = dir;
        /// <summary>
        /// 由相对于基准方向的角度构造朝向。
        /// </summary>
        public Rotation4(float angle)
        {
            angle = MathEX.Clamp(angle, 0, 360f, MathEX.ClampType.Periodic);
            // Each bucket is 90° wide and centred on its facing, so 100° gives Right and 320°
            // gives Forward.
            if (angle < 45f) dir = Dir.Forward;
            else if (angle < 135f) dir = Dir.Right;
            else if (angle < 225f) dir = Dir.Backward;
            else if (angle < 315f) dir = Dir.Left;
            else dir = Dir.Forward;
        }
        /// <summary>
        /// 由两个方向矢量构造朝向。
        /// </summary>
        public Rotation4(Vector2 vec, Vector2 forward) : this(forward.AngleTo(vec)) { }
        /// <summary>
        /// 以(0, 1)为基准，由方向矢量构造朝向。
        /// </summary>
        public Rotation4(Vector2 vec) : this(vec, Vector2.up) { }
        /// <summary>
        /// 由两个方向矢量构造朝向。
        /// </summary>
        public Rotation4(Vector2Int vec, Vector2Int forward) : this(forward.AngleTo(vec)) { }
        /// <summary>
        /// 以(0, 1)为基准，由方向矢量构造朝向。
        /// </summary>
        public Rotation4(Vector2Int vec) : this(vec, Vector2Int.up) { }

        /// <summary>
        /// Private, so only the constructors write it; Unity still serialises it through
        /// SerializeField.
        /// </summary>
        [UnityEngine.SerializeField]
        private Dir dir;

        /// <summary>
        /// 朝向枚举。
        /// </summary>
        public Dir Direction => dir;
        /// <summary>
        /// The arithmetic operators below work on this index.
        /// </summary>
        public int DirIndex => (int)dir;
        /// <summary>
        /// 相对于基准朝向的角度。
        /// </summary>
        public float Angle => (int)dir * 90;

        /// <summary>
        /// Casts straight to Dir without the wrap of the int constructor, so only 0 to 3 name a
        /// facing.
        /// </summary>
        public static explicit operator Rotation4(int i) => new Rotation4((Dir)i);
        public static implicit operator Rotation4(Dir dir) => new Rotation4(dir);
        public static implicit operator Dir(Rotation4 rot) => rot.dir;
        /// <summary>
        /// 朝向对方向向量的运算：
        /// vector * Identity = vector
        /// forward * Right = right
        /// forward * Backward = backward
        /// forward * Left = left
        /// </summary>
        public static Vector2 operator *(Rotation4 orientation, Vector2 vec2)
        {
            // Rotates clockwise by the facing. Right maps (x, y) to (y, -x), turning (0, 1) into
            // (1, 0), and Left maps it to (-y, x). Dir values outside the enum fall to the default
            // branch and leave the vector unchanged.
            switch (orientation.dir)
            {
                case Dir.Right:
                    return new Vector2(vec2.y, -vec2.x);

                case Dir.Backward:
                    return -vec2;

                case Dir.Left:
                    return new Vector2(-vec2.y, vec2.x);

                default:
                    return vec2;
            }
        }
        /// <summary>
        /// 朝向对方向向量的运算：
        /// vector * Identity = vector
        /// forward * Right = right
        /// forward * Backward = backward
        /// forward * Left = left
        /// </summary>
        public static Vector2Int operator *(Rotation4 orientation, Vector2Int vec2)
        {
            // Same mapping as the Vector2 overload, in integers.
            switch (orientation.dir)
            {
                case Dir.Right:
                    return new Vector2Int(vec2.y, -vec2.x);

                case Dir.Backward:
                    return vec2 * -1;

                case Dir.Left:
                    return new Vector2Int(-vec2.y, vec2.x);

                default:
                    return vec2;
            }
        }
        /// <summary>
        /// 朝向与数量的乘法运算，将返回的朝向将会增加指定数量的基准朝向。
        /// </summary>
        public static Rotation4 operator *(Rotation4 rot, int count) => new Rotation4(rot.DirIndex * count);
        /// <summary>
        /// 朝向与数量的乘法运算，将返回的朝向将会增加指定数量的基准朝向。
        /// </summary>
        public static Rotation4 operator *(int count, Rotation4 rot) => new Rotation4(rot.DirIndex * count);

        /// <summary>
        /// Negation, sum and difference work on the indices and rely on the int constructor to wrap
        /// the result. Example: Right + Backward is 1 + 2 = 3, Left.
        /// </summary>
        public static Rotation4 operator -(Rotation4 a) => new Rotation4(-a.DirIndex);
        public static Rotation4 operator +(Rotation4 a, Rotation4 b) => new Rotation4(a.DirIndex + b.DirIndex);
        public static Rotation4 operator -(Rotation4 a, Rotation4 b) => new Rotation4(a.DirIndex - b.DirIndex);

        /// <summary>
        /// Compares only the stored Dir, consistent with Equals and GetHashCode.
        /// </summary>
        public static bool operator ==(Rotation4 a, Rotation4 b) => a.dir == b.dir;
        public static bool operator !=(Rotation4 a, Rotation4 b) => a.dir != b.dir;

        public override bool Equals(object obj)
        {
            if (!(obj is Rotation4)) return false;

            Rotation4 rotation4 = (Rotation4)obj;
            return dir == rotation4.dir;
        }

        public override int GetHashCode()
        {
            return -1584136870 + dir.GetHashCode();
        }

        public override string ToString() => dir.ToString();

        /// <summary>
        /// Values outside the enum give a middle dot.
        /// </summary>
        public string GetArrow()
        {
            switch (dir)
            {
                case Dir.Forward:
                    return "↑";
                case Dir.Right:
                    return "→";
                case Dir.Left:
                    return "←";
                case Dir.Backward:
                    return "↓";
                default:
                    return "·";
            }
        }

        /// <summary>
        /// 朝向枚举。
        /// </summary>
        public enum Dir
        {
            /// <summary>
            /// This order fixes the indices and the clockwise step between neighbours. Reordering
            /// it changes Angle, the serialised values and the vector rotations.
            /// </summary>
            Forward,
            Right,
            Backward,
            Left
        }
    }
}
