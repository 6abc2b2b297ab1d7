/*
 * Provides int and float counterparts of Nullable<T> whose two backing members carry
 * SerializeField, so Unity can store whether a value is present along with the value. The default
 * struct holds no value. Conversions mirror Nullable<T>: wrapping a number is implicit, unwrapping
 * is explicit and throws when empty, and int? and float? convert both ways, with null mapping to
 * the empty default.
 */
using System;
using UnityEngine;

namespace Utility.Serializable
{
	[Serializable]
    public struct NullableInt
    {
        [SerializeField] private bool hasValue;
        [SerializeField] private int value;

        public bool HasValue => hasValue;

        /// <summary>
        /// Throws InvalidOperationException when empty, the same as Nullable&lt;T&gt;.Value.
        /// </summary>
        public int Value => hasValue ? value : throw new InvalidOperationException("Value is null");

        public NullableInt(int value)
        {
            this.hasValue = true;
            this.value = value;
        }

        public static implicit operator NullableInt(int value) => new NullableInt(value);
        public static explicit operator int(NullableInt nullable) => nullable.Value;

        public static implicit operator int? (NullableInt nullable) => nullable.hasValue ? (int?)nullable.value : null;
        /// <summary>
        /// A null int? becomes default, which is the empty state and not a stored 0.
        /// </summary>
        public static implicit operator NullableInt(int? nullable) => nullable.HasValue ? new NullableInt(nullable.Value) : default;

        public override bool Equals(object obj)
        {
            // Another NullableInt is equal when both are empty or both hold the same value.
            // Otherwise an empty value equals only null, and a set value equals only a boxed int
            // with the same value.
            if (obj is NullableInt other) return hasValue == other.hasValue && (!hasValue || value == other.value);
            if (!hasValue) return obj == null;
            if (obj == null) return false;
            // Int32.Equals(object) is true only for a boxed int, so a boxed long 5 does not equal
            // a NullableInt holding 5.
            return value.Equals(obj);
        }
        public override int GetHashCode()
        {
            // An empty value and a stored 0 share hash 0; Equals still tells them apart.
            if (!hasValue) return 0;
            return value.GetHashCode();
        }
        public override string ToString()
        {
            // An empty value prints as an empty string, as a null int? would.
            if (!hasValue) return string.Empty;
            return value.ToString();
        }

        /// <summary>
        /// An empty value yields 0 here, or the supplied default in the overload below.
        /// </summary>
        public int GetValueOrDefault() { if (!hasValue) return 0; return value; }
        public int GetValueOrDefault(int defaultValue) { if (!hasValue) return defaultValue; return value; }
    }

    [Serializable]
    public struct NullableFloat
    {
        [SerializeField] private bool hasValue;
        [SerializeField] private float value;

        public bool HasValue => hasValue;

        public float Value => hasValue ? value : throw new InvalidOperationException("Value is null");

        public NullableFloat(float value)
        {
            this.hasValue = true;
            this.value = value;
        }

        public static implicit operator NullableFloat(float value) => new NullableFloat(value);
        public static explicit operator float(NullableFloat nullable) => nullable.Value;

        public static implicit operator float? (NullableFloat nullable) => nullable.hasValue ? (float?)nullable.value : null;
        public static implicit operator NullableFloat(float? nullable) => nullable.HasValue ? new NullableFloat(nullable.Value) : default;

        public override bool Equals(object obj)
        {
            // Unlike ==, float.Equals treats NaN as equal to NaN, so two NullableFloat values
            // holding NaN compare equal.
            if (obj is NullableFloat other) return hasValue == other.hasValue && (!hasValue || value.Equals(other.value));
            if (!hasValue) return obj == null;
            if (obj == null) return false;
            // This compares against a boxed float only; a boxed double returns false.
            return value.Equals(obj);
        }
        public override int GetHashCode()
        {
            if (!hasValue) return 0;
            return value.GetHashCode();
        }
        public override string ToString()
        {
            if (!hasValue) return string.Empty;
            return value.ToString();
        }

        /// <summary>
        /// Same defaults as the int version: 0, or the given value when empty.
        /// </summary>
        public float GetValueOrDefault() { if (!hasValue) return 0; return value; }
        public float GetValueOrDefault(float defaultValue) { if (!hasValue) return defaultValue; return value; }
    }
}
