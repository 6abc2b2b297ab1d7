/*
 * A tagged value that holds a number, a bool, an enum, a string or nothing, with dataValueType as
 * the tag. Numbers live in a decimal field, bools reuse that field as 1 or 0, and enums and
 * strings share one object field, so the tag decides which field means anything. The readers
 * return the stored value, return null or a default for Null, and throw for any other category.
 * The arithmetic and logic operators treat Null as a neutral operand and otherwise require both
 * sides to have the same type. Unity serialization stores the payload in a single string, and
 * Json.NET loading repairs enum payloads afterwards.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace Utility.DataSystem
{

    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public partial struct DataValue : IEquatable<DataValue>, ISerializationCallbackReceiver
    {
        /// <summary>
        /// The tag. Its default has category Null and no type, which is what default(DataValue)
        /// relies on.
        /// </summary>
        [SerializeField, JsonProperty] public DataValueType dataValueType;
        [JsonProperty] private decimal numberVal;
        /// <summary>
        /// Holds the Enum or string payload; numbers and bools never use it.
        /// </summary>
        [JsonProperty] private object objVal;
        /// <summary>
        /// Used only during Unity serialization and cleared again after loading.
        /// </summary>
        [SerializeField] private string _serializationString;

        /// <summary>
        /// Boxed values are matched in this order. null gives Null, and a boxed double, long or any
        /// other unlisted type throws NotSupportedException.
        /// </summary>
        public static DataValue Parse(object val)
        {
            if (val == null)
            {
                return Null;
            }
            switch (val)
            {
                case decimal v: return new DataValue(v);
                case object v when (v is decimal?): return new DataValue((decimal?)v);
                case int v: return new DataValue(v);
                case object v when (v is int?): return new DataValue((int?)v);
                case float v: return new DataValue(v);
                case object v when (v is float?): return new DataValue((float?)v);
                case bool v: return new DataValue(v);
                case object v when (v is bool?): return new DataValue((bool?)v);
                case string v: return new DataValue(v);
                case Enum v: return new DataValue(v);
                default: throw new NotSupportedException($"does not support type: {val.GetType()}");
            }
        }

        /// <summary>
        /// A Number holding zero, not Null; Zero == Null is false because the types differ.
        /// </summary>
        public static DataValue Zero => new DataValue(0);
        public static DataValue Null => default(DataValue);




        /// <summary>
        /// Bools are stored in numberVal as 1 or 0, and any positive number reads as true.
        /// </summary>
        private bool boolVal
        {
            get
            {
                return numberVal > 0;
            }
            set
            {
                numberVal = value ? 1 : 0;
            }
        }
        private string stringVal
        {
            get
            {
                return (string)objVal;
            }
            set
            {
                objVal = value;
            }
        }
        private Enum enumVal
        {
            get
            {
                return (Enum)objVal;
            }
            set
            {
                objVal = value;
            }
        }

        #region 获取
        public decimal AsNumber(decimal defaultValue = 0) => AsNNumber() ?? defaultValue;
        /// <summary>
        /// Null gives null instead of throwing; bools, enums and strings throw.
        /// </summary>
        public decimal? AsNNumber()
        {
            if (IsNumber)
            {
                return numberVal;
            }
            else if (IsNull)
            {
                return default(decimal?);
            }
            else
            {
                throw new NotSupportedException("DataValue is not number type");
            }
        }
        public int AsInt(int defaultValue = 0) => AsNInt() ?? defaultValue;
        public int? AsNInt()
        {
            if (IsNumber)
            {
                // The decimal-to-int cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
                // Values outside the int range throw OverflowException.
                return (int)numberVal;
            }
            else if (IsNull)
            {
                return default(int?);
            }
            else
            {
                throw new NotSupportedException("DataValue is not number type");
            }
        }
        public float AsFloat(float defaultValue = 0) => AsNFloat() ?? defaultValue;
        public float? AsNFloat()
        {
            if (IsNumber)
            {
                // Converting the decimal to float can lose digits beyond float precision.
                return (float)numberVal;
            }
            else if (IsNull)
            {
                return default(float?);
            }
            else
            {
                throw new NotSupportedException("DataValue is not number type");
            }
        }

        public bool AsBool(bool defaultValue = false) => AsNBool() ?? defaultValue;
        public bool? AsNBool()
        {
            if (IsBool)
            {
                return boolVal;
            }
            else if (IsNull)
            {
                return default(bool?);
            }
            else throw new NotSupportedException("DataValue is not bool type");
        }

        public string AsString(string defaultValue = null)
        {
            if (IsString)
            {
                return stringVal;
            }
            else if (IsNull)
            {
                return defaultValue;
            }
            else throw new NotSupportedException("DataValue is not string type");
        }

        /// <summary>
        /// Matches only when the stored enum type is exactly TEnum; a value of another enum type
        /// throws even if the numbers line up.
        /// </summary>
        public TEnum AsEnum<TEnum>(TEnum defaultValue = default) where TEnum : struct, Enum => AsNEnum<TEnum>() ?? defaultValue;
        public Enum AsEnum()
        {
            if (IsEnum)
            {
                return enumVal;
            }
            else if (IsNull)
            {
                return null;
            }
            else
            {
                throw new NotSupportedException("DataValue is not enum type");
            }
        }
        public TEnum? AsNEnum<TEnum>() where TEnum : struct, Enum
        {
            if (IsType(typeof(TEnum)))
            {
                // Casting through object unboxes the stored Enum as TEnum.
                return (TEnum)(object)enumVal;
            }
            else if (IsNull)
            {
                return default(TEnum?);
            }
            else throw new NotSupportedException($"DataValue is not enum type: {typeof(TEnum)}");
        }

        #endregion
        #region 构造
        public DataValue(decimal val)
        {
            // Assigning default first clears every field, which lets the struct constructor then
            // set values through the properties.
            this = default;
            numberVal = val;
            dataValueType = DataValueType.Number;
        }
        public DataValue(decimal? val)
        {
            this = default;
            if (val == null)
            {
                numberVal = default(decimal);
                dataValueType = DataValueType.Null;
            }
            else
            {
                numberVal = (decimal)val;
                dataValueType = DataValueType.Number;
            }
        }

        public DataValue(int val) : this((decimal)val) { }

        /// <summary>
        /// Converting float or double to decimal throws OverflowException for NaN, infinities and
        /// magnitudes outside the decimal range.
        /// </summary>
        public DataValue(float val) : this((decimal)val) { }
        public DataValue(double val) : this((decimal)val) { }
        public DataValue(int? val) : this((decimal?)val) { }
        public DataValue(float? val) : this((decimal?)val) { }
        public DataValue(double? val) : this((decimal?)val) { }
        public DataValue(bool val)
        {
            this = default;
            boolVal = val;
            dataValueType = DataValueType.Bool;
        }
        public DataValue(bool? val)
        {
            this = default;
            if (val == null)
            {
                // A null bool becomes Null, with the numeric slot left at 0.
                boolVal = false;
                dataValueType = DataValueType.Null;
            }
            else
            {
                boolVal = (bool)val;
                dataValueType = DataValueType.Bool;
            }
        }
        public DataValue(Enum val)
        {
            this = default;
            if (val == null)
            {
                // A null Enum becomes Null with no type. This differs from the string constructor
                // below.
                dataValueType = DataValueType.Null;
            }
            else
            {
                enumVal = val;
                dataValueType = DataValueType.Enum(val.GetType());
            }
        }


        /// <summary>
        /// A null string still yields a String value, not Null, so HasValue is true and AsString
        /// returns null.
        /// </summary>
        public DataValue(string val)
        {
            this = default;
            stringVal = val;
            dataValueType = DataValueType.String;
        }
        #endregion


        public bool HasValue => !dataValueType.IsNull;
        public bool IsNull => dataValueType.IsNull;
        public bool IsNumber => dataValueType.IsNumber;
        public bool IsBool => dataValueType.IsBool;
        public bool IsEnum => dataValueType.IsEnum;
        public bool IsString => dataValueType.IsString;
        /// <summary>
        /// Compares only the Type, so every number matches typeof(decimal) and an enum matches only
        /// its own enum type.
        /// </summary>
        public bool IsType(Type type) => dataValueType.type == type;
        public bool IsType<T>() => dataValueType.type == typeof(T);

        public override string ToString()
        {
            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Null: return "NullValue";
                case DataValueType.Categorys.Number: return numberVal.ToString();
                case DataValueType.Categorys.Bool: return boolVal.ToString();
                case DataValueType.Categorys.Enum: return objVal.ToString();
                case DataValueType.Categorys.String: return stringVal;
                default: return "Unknown";
            }
        }
        public string ToString(string format)
        {
            // The format string applies only to numbers; other categories fall back to ToString().
            if (IsNumber)
            {
                return numberVal.ToString(format);
            }
            else return ToString();
        }

        /// <summary>
        /// min is applied before max, so when min exceeds max the result is max: with min 5 and max
        /// 3, a value of 4 becomes 5 and then 3. Any non-number, Null included, throws.
        /// </summary>
        public void Clamp(decimal? min, decimal? max)
        {
            if (IsNumber)
            {
                if (min != null)
                {
                    numberVal = (decimal)min > numberVal ? (decimal)min : numberVal;
                }
                if (max != null)
                {
                    numberVal = (decimal)max < numberVal ? (decimal)max : numberVal;
                }
            }
            else throw new NotSupportedException();
        }
        /// <summary>
        /// A Null bound means no limit on that side, and a bound of any other non-number type
        /// throws.
        /// </summary>
        public void Clamp(DataValue min, DataValue max)
        {
            if (IsNumber)
            {
                if (min.HasValue && !min.IsNumber) throw new NotSupportedException("MinValue is not number or null");
                if (max.HasValue && !max.IsNumber) throw new NotSupportedException("MaxValue is not number or null");

                Clamp(min.AsNNumber(), max.AsNNumber());
            }
            else throw new NotSupportedException();
        }

        /// <summary>
        /// Compares Types, so two enums of different enum types mismatch even though both have
        /// category Enum.
        /// </summary>
        public void AssertTypeMatch(DataValue b)
        {
            if (dataValueType.type != b.dataValueType.type)
            {
                throw new InvalidOperationException($"data type mismatched, require: {dataValueType.type}, get {b.dataValueType.type}");
            }
        }

        #region override
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                // A null object counts as equal only to a Null value.
                return IsNull;
            }
            if (obj is DataValue dataValue)
                return Equals(dataValue);
            else return false;
        }
        public bool Equals(DataValue other)
        {
            // Values of different types are never equal; when the types match, the payload for
            // this side's category decides.
            if (dataValueType != other.dataValueType)
                return false;

            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Number:
                    {
                        return numberVal == other.numberVal;
                    }
                case DataValueType.Categorys.Bool:
                    {
                        return boolVal == other.boolVal;
                    }
                case DataValueType.Categorys.Enum:
                case DataValueType.Categorys.String:
                    {
                        return System.Collections.Generic.EqualityComparer<object>.Default.Equals(objVal, other.objVal);
                    }
            }
            // Two Null values fall through to here and are equal.
            return true;
        }

        public override int GetHashCode()
        {
            // Mixes the tag's hash with only the payload field that Equals compares, so values
            // that compare equal hash alike.
            int value = -1149821163;
            value = value * -1521134295 + dataValueType.GetHashCode();
            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Number:
                    {
                        value = value * -1521134295 + numberVal.GetHashCode();
                        break;
                    }
                case DataValueType.Categorys.Bool:
                    {
                        value = value * -1521134295 + boolVal.GetHashCode();
                        break;
                    }
                case DataValueType.Categorys.Enum:
                case DataValueType.Categorys.String:
                    {
                        value = value * -1521134295 + System.Collections.Generic.EqualityComparer<object>.Default.GetHashCode(objVal);
                        break;
                    }
            }
            return value;
        }
        #endregion

        #region Operators
        public static DataValue operator +(DataValue a, DataValue b)
        {
            // Null is neutral for every combining operator: Null + 5 gives 5, and Null + Null
            // gives Null. Strings concatenate; bools and enums throw.
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return new DataValue(a.numberVal + b.numberVal);
            }
            else if (a.IsString)
            {
                return new DataValue(a.stringVal + b.stringVal);
            }
            throw new NotSupportedException();
        }
        public static DataValue operator -(DataValue a, DataValue b)
        {
            // The non-null side is returned as it is, so Null - 5 gives 5 and 5 - Null gives 5.
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return new DataValue(a.numberVal - b.numberVal);
            }
            throw new NotSupportedException();

        }
        public static DataValue operator *(DataValue a, DataValue b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return new DataValue(a.numberVal * b.numberVal);
            }
            throw new NotSupportedException();

        }
        public static DataValue operator /(DataValue a, DataValue b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                // Dividing by a zero decimal throws DivideByZeroException.
                return new DataValue(a.numberVal / b.numberVal);
            }
            throw new NotSupportedException();

        }

        public static bool operator >(DataValue a, DataValue b)
        {
            // Null counts as the smallest value: Null > x is false, x > Null is true for non-null
            // x, and Null > Null is false.
            if (a.IsNull) return false;
            if (b.IsNull) return true;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return a.numberVal > b.numberVal;
            }
            throw new NotSupportedException();
        }
        public static bool operator <(DataValue a, DataValue b)
        {
            // Null is below every value: x < Null is false and Null < x is true.
            if (b.IsNull) return false;
            if (a.IsNull) return true;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return a.numberVal < b.numberVal;
            }
            throw new NotSupportedException();
        }

        public static DataValue operator &(DataValue a, DataValue b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                // Numbers are truncated to int first, so 6.9 & 3 is 6 & 3 = 2, and the result is a
                // number again.
                return new DataValue(a.AsNInt() & b.AsNInt());
            }
            else if (a.IsBool)
            {
                // Bools combine through their stored 1 or 0 state.
                return new DataValue(a.boolVal & b.boolVal);
            }
            throw new NotSupportedException();

        }
        public static DataValue operator |(DataValue a, DataValue b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return new DataValue(a.AsNInt() | b.AsNInt());
            }
            else if (a.IsBool)
            {
                return new DataValue(a.boolVal | b.boolVal);
            }
            throw new NotSupportedException();

        }
        public static DataValue operator ^(DataValue a, DataValue b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            a.AssertTypeMatch(b);
            if (a.IsNumber)
            {
                return new DataValue(a.AsNInt() ^ b.AsNInt());
            }
            else if (a.IsBool)
            {
                return new DataValue(a.boolVal ^ b.boolVal);
            }
            throw new NotSupportedException();

        }

        public static bool operator ==(DataValue left, DataValue right)
        {
            // Same rules as Equals, so Null == Null is true and Zero == Null is false.
            return left.Equals(right);
        }

        public static bool operator !=(DataValue left, DataValue right)
        {
            return !(left == right);
        }


        /// <summary>
        /// The implicit conversions let plain C# values stand in for a DataValue; an empty nullable
        /// becomes Null.
        /// </summary>
        public static implicit operator DataValue(decimal numberVal) => new DataValue(numberVal);
        public static implicit operator DataValue(decimal? numberVal) => new DataValue(numberVal);
        public static implicit operator DataValue(int intVal) => new DataValue(intVal);
        public static implicit operator DataValue(int? intVal) => new DataValue(intVal);
        public static implicit operator DataValue(bool boolVal) => new DataValue(boolVal);
        public static implicit operator DataValue(bool? boolVal) => new DataValue(boolVal);
        public static implicit operator DataValue(float floatVal) => new DataValue(floatVal);
        public static implicit operator DataValue(float? floatVal) => new DataValue(floatVal);
        public static implicit operator DataValue(Enum enumVal) => new DataValue(enumVal);
        public static implicit operator DataValue(string stringVal) => new DataValue(stringVal);
        public static implicit operator DataValue(double doubleVal) => new DataValue(doubleVal);
        public static implicit operator DataValue(double? doubleVal) => new DataValue(doubleVal);
        #endregion
        #region ISerializationCallbackReceiver
        /// <summary>
        /// Unity does not serialize decimal or object fields, so the payload is flattened into
        /// _serializationString: numbers and bools as decimal text, enums by name and strings as
        /// they are.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Null: _serializationString = null; break;
                case DataValueType.Categorys.Number:
                case DataValueType.Categorys.Bool: _serializationString = numberVal.ToString(); break;
                case DataValueType.Categorys.Enum: _serializationString = enumVal.ToString(); break;
                case DataValueType.Categorys.String: _serializationString = stringVal; break;
            }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Relies on dataValueType already holding its loaded state, because the category
            // chooses how the string is read.
            var category = dataValueType.category;
            switch (category)
            {
                case DataValueType.Categorys.Null: { numberVal = 0; objVal = null; break; }
                case DataValueType.Categorys.Number:
                case DataValueType.Categorys.Bool:
                    {
                        // Text that is missing or cannot be parsed falls back to zero, which a
                        // bool reads as false.
                        numberVal = decimal.TryParse(_serializationString, out var val) ? val : decimal.Zero;
                        objVal = null;
                        break;
                    }
                // Enum.Parse expects the name written before saving; a name that is not part of
                // the enum throws.
                case DataValueType.Categorys.Enum: { numberVal = 0; objVal = Enum.Parse(dataValueType.type, _serializationString); break; }
                case DataValueType.Categorys.String: { numberVal = 0; stringVal = _serializationString; break; }
            }
            // Cleared so the string does not stay alive alongside the restored payload.
            _serializationString = null;
        }

        [OnDeserialized]
        private void OnJsonDeserialized(StreamingContext context)
        {
            // Json.NET reads objVal as a plain object, so an enum saved as its number comes back
            // as a number. Enum.ToObject turns it back into the enum type held by the tag.
            if (IsEnum && objVal != null && !(objVal is Enum))
            {
                objVal = Enum.ToObject(dataValueType.type, objVal);
            }
        }
        #endregion
    }
}
