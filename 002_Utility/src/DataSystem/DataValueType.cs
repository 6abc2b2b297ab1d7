/*
 * Describes what kind of value a DataValue holds: a category plus the matching .NET Type, which is
 * decimal for numbers, bool, string, or one specific enum type. The constructor derives the type
 * from the category, so only enums carry a type given by the caller. Equality and hashing look
 * only at the type. For Unity, the Type is saved as its assembly-qualified name in a string and
 * resolved again after loading; Json.NET writes category and type directly.
 */
using Newtonsoft.Json;
using System;
using Utility.Attributes;
using UnityEngine;
using System.Collections.Generic;
namespace Utility.DataSystem
{
    /// <summary> 数值类型 </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public struct DataValueType : IEquatable<DataValueType>, ISerializationCallbackReceiver
    {
        public enum Categorys
        {
            [ShowName("无")]
            Null = 0,
            [ShowName("数字")]
            Number = 1,
            [ShowName("布尔")]
            Bool = 2,
            [ShowName("枚举")]
            Enum = 3,
            [ShowName("字符串")]
            String = 4,
        }


        [JsonProperty]
        public Categorys category;
        [JsonProperty]
        public Type type;

        [SerializeField]
        private string _typeStr;
        /// <summary>
        /// Shared presets for the fixed categories. Enums have no preset because each needs its own
        /// type.
        /// </summary>
        public static DataValueType Null { get; } = new DataValueType(Categorys.Null);
        public static DataValueType Number { get; } = new DataValueType(Categorys.Number);
        public static DataValueType Bool { get; } = new DataValueType(Categorys.Bool);
        public static DataValueType String { get; } = new DataValueType(Categorys.String);

        public static DataValueType Enum(Type enumType) => new DataValueType(Categorys.Enum, enumType);
        public static DataValueType Enum<TEnum>() => new DataValueType(Categorys.Enum, typeof(TEnum));

        /// <summary>
        /// The type argument is used only for Enum; other categories ignore it, and an unknown
        /// category gets no type.
        /// </summary>
        public DataValueType(Categorys category, Type type = null)
        {
            this.category = category;

            switch (category)
            {
                case Categorys.Null:
                default: this.type = null; break;

                case Categorys.Number: this.type = typeof(decimal); break;
                case Categorys.Bool: this.type = typeof(bool); break;
                case Categorys.Enum:
                    {
                        // A null type is accepted here, giving an Enum category with no type.
                        if (type != null && !type.IsEnum)
                            throw new Exception($"Type is {type}, which must be enum");
                        this.type = type;
                        break;
                    }
                case Categorys.String: this.type = typeof(string); break;
            }
            _typeStr = null;
        }
        public bool IsNull => category == Categorys.Null;
        public bool IsNumber => category == Categorys.Number;
        public bool IsBool => category == Categorys.Bool;
        public bool IsEnum => category == Categorys.Enum;
        public bool IsString => category == Categorys.String;
        public bool IsType(Type type) => this.type == type;
        public bool IsType<T>() => type == typeof(T);



        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Type.GetType returns null for a name that no longer resolves, and the category is
            // then reset to Null, so a broken entry loads as an empty value.
            type = string.IsNullOrWhiteSpace(_typeStr) ? null : System.Type.GetType(_typeStr);
            category = type == null ? Categorys.Null : category;
            _typeStr = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            _typeStr = type?.AssemblyQualifiedName;
        }


        public bool Equals(DataValueType other)
        {
            // Category is not compared: equal types mean equal values, so every Number equals
            // every other DataValueType typed decimal.
            return type == other.type;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataValueType))
            {
                return false;
            }

            return Equals((DataValueType)obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the type alone, matching Equals.
            return 34944597 + EqualityComparer<Type>.Default.GetHashCode(type);
        }

        public static bool operator ==(DataValueType left, DataValueType right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DataValueType left, DataValueType right)
        {
            return !(left == right);
        }
    }
}
