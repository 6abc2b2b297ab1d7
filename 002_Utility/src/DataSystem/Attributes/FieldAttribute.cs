/*
 * Describes a data field through reflection metadata: a display name, a parameter count, a value
 * type, a combine rule, and optional initial, minimum and maximum values. The base class answers
 * object, Override and null for these and rejects any attempt to set InitValue, Min or Max, so
 * only subclasses that override those properties can take them as named arguments. Each subclass
 * checks or converts values in its setters. NumberAttribute turns them into decimal, while the
 * others accept only null or the exact declared type through the AssertIsNullOrType helpers.
 */
using System;

namespace Utility.DataSystem.Attributes
{
	/// <summary>
	/// 一旦使用 [Field] Attribute 標記則表示其欄位代表數量<br />
	/// 欄位型別可能是 int float double, 或自定義 struct / class<br />
	/// 有關自定義物件的使用方法，請參考 FieldAttribute.Type<br />
	/// float, double, struct, class 等物件，若存在數值小數點不固定得情況，可能造成比較上的錯誤<br />
	/// e.g. new Vector2(0.222222%1, 0.22222%2) 會被視為與 new Vector2(0.222221%1, 0.22222%2) 不同<br />
	/// 解決方法則是實作 IComparable, IComparable&lt;T&gt;, 或 IEquatable&lt;T&gt; 介面，並實作兩個欄位的比較
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// Leaves ShowName null and ParamCount 0.
        /// </summary>
        public FieldAttribute() { }

        public FieldAttribute(string showName, int paramCount = 0)
        {
            ShowName = showName;
            ParamCount = paramCount;
        }

        public string ShowName { get; private set; }
        /// <summary>
        /// 此欄位的型別，除 FieldSystem 會禁止輸入型別之外，並無任何型別差異
        /// </summary>
        public virtual Type Type
        {
            get
            {
                return typeof(object);
            }
        }
        /// <summary>
        /// 對於型別為數值可以轉換成 decimal 的屬性，可以在初始化時被其他 Value 合併<br />
        /// 而ID_MaxHp 則不可以轉換成 decimal, 若存在不同值，會只使用最後一個 value 取代以前的值<br />
        /// 即 Scope 有 ID_AtkSpd = 0.5m+0.3m, 若發現第三個 ID_AtkSpd 為 0.6m, 則
        /// Scope ID_AtkSpd = 0.6m 而不是 0.5m+0.3m+0.6m
        /// </summary>
        public virtual CombineTypes CombineType
        {
            get
            {
                return CombineTypes.Override;
            }
        }
        /// <summary>
        /// 設定欄位的初始值，其型別必須與 FieldAttribute 的型別相同，不然會發生轉型錯誤
        /// </summary>
        public virtual object InitValue
        {
            get => null;
            // Setting InitValue, Min or Max on a subclass that does not override them throws
            // NotSupportedException when reflection constructs the attribute.
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// 一旦使用 Field 標記，代表這個欄位為數值型態，此值設定最小值
        /// </summary>
        public virtual object Min
        {
            get => null;
            set => throw new NotSupportedException();
        }
        /// <summary>
        /// 一旦使用 Field 標記，代表這個欄位為數值型態，此值設定最大值
        /// </summary>
        public virtual object Max
        {
            get => null;
            set => throw new NotSupportedException();
        }
        /// <summary>
        /// 紀錄屬性擁有的參數數量，需要在 Field 中的 Param attribute 一同使用
        /// </summary>
        public int ParamCount { get; }

        /// <summary>
        /// Compares the exact runtime type, so a subclass instance, or a boxed int checked against
        /// long, is rejected; null always passes.
        /// </summary>
        protected void AssertIsNullOrType(object obj, Type type)
        {
            if (obj != null && obj.GetType() != type)
                throw new ArgumentException($"Type must be null or {type}");
        }

        /// <summary>
        /// Passes when obj is null or its exact type matches any entry. For example, with bool and
        /// string, a boxed true passes, and a boxed 1 throws with a message that lists every type.
        /// </summary>
        protected void AssertIsNullOrType(object obj, params Type[] types)
        {
            bool condition = obj == null;

            var objType = obj?.GetType();
            foreach (var type in types)
                condition |= objType == type;

            if (!condition)
            {
                string msg = "Type must be null ";
                foreach (var type in types)
                    msg += $"or {type}";
                throw new ArgumentException(msg);
            }
        }

        protected void AssertIsNullOrType<T>(object obj)
        {
            AssertIsNullOrType(obj, typeof(T));
        }

        protected void AssertIsNullOrType<T1, T2>(object obj)
        {
            AssertIsNullOrType(obj, new Type[] { typeof(T1), typeof(T2) });
        }
    }

    /// <summary>
    /// Stores all three values as boxed decimals, so [Number(Min = 0, Max = 1.5f)] keeps 0m and
    /// 1.5m. InitValue starts at 0m, and Min and Max start at null.
    /// </summary>
    public class NumberAttribute : FieldAttribute
    {
        /// <summary>
        /// This is a public field so the combine rule can be set as a named argument; CombineType
        /// returns it.
        /// </summary>
        public CombineTypes combineType = CombineTypes.Override;
        /// <summary>
        /// _initValue starts as the boxed decimal 0.
        /// </summary>
        object _min, _max, _initValue = 0m;

        public NumberAttribute() { }
        public NumberAttribute(string showName, int paramCount = 0) : base(showName, paramCount) { }

        /// <summary>
        /// Reports decimal whatever numeric type is written in the attribute.
        /// </summary>
        public override Type Type => typeof(decimal);
        public override CombineTypes CombineType => combineType;

        public override object InitValue
        {
            get => _initValue;
            set
            {
                // A value that Convert.ToDecimal cannot handle, such as a non-numeric string,
                // throws here; null clears the value.
                _initValue = value == null ? null : (object)Convert.ToDecimal(value);
            }
        }

        public override object Min
        {
            get => _min;
            set
            {
                _min = value == null ? null : (object)Convert.ToDecimal(value);
            }
        }

        public override object Max
        {
            get => _max;
            set
            {
                _max = value == null ? null : (object)Convert.ToDecimal(value);
            }
        }
    }

    /// <summary>
    /// Takes only null or a boxed bool as InitValue, which starts as false. Values combine with Or
    /// unless combineType is changed.
    /// </summary>
    public class BoolAttribute : FieldAttribute
    {
        public CombineTypes combineType = CombineTypes.Or;
        object _initValue = false;

        public BoolAttribute() { }
        public BoolAttribute(string showName, int paramCount = 0) : base(showName, paramCount) { }

        public override Type Type => typeof(bool);
        public override CombineTypes CombineType => combineType;

        public override object InitValue
        {
            get => _initValue;
            set
            {
                AssertIsNullOrType<bool>(value);
                _initValue = value;
            }
        }
    }

    /// <summary>
    /// The declared Type comes from the constructor argument, and InitValue starts as null. A new
    /// InitValue must be null or exactly that enum type, so a plain int such as 0 throws.
    /// </summary>
    public class EnumAttribute : FieldAttribute
    {
        Type type;
        object _initValue;

        public EnumAttribute(Type type)
        {
            this.type = type;
        }

        public EnumAttribute(string showName, Type type, int paramCount = 0) : base(showName, paramCount)
        {
            this.type = type;
        }

        public override Type Type => type;
        public override object InitValue
        {
            get { return _initValue; }
            set
            {
                AssertIsNullOrType(value, type);
                _initValue = value;
            }
        }
    }

    /// <summary>
    /// InitValue starts as an empty string and accepts only null or a string.
    /// </summary>
    public class StringAttribute : FieldAttribute
    {
        object _initValue = "";

        public StringAttribute() { }
        public StringAttribute(string showName, int paramCount = 0) : base(showName, paramCount) { }

        public override Type Type => typeof(string);

        public override object InitValue
        {
            get => _initValue;
            set
            {
                AssertIsNullOrType<string>(value);
                _initValue = value;
            }
        }
    }

    /// <summary>
    /// Type comes from the constructor. InitValue must be null or an instance whose runtime type
    /// equals it exactly, so a derived instance is rejected.
    /// </summary>
    public class ObjectAttribute : FieldAttribute
    {
        Type _type;
        object _initValue = "";

        public ObjectAttribute(Type type)
        {
            _type = type;
        }
        public ObjectAttribute(string showName, Type type, int paramCount = 0) : base(showName, paramCount)
        {
            _type = type;
        }

        public override Type Type => _type;
        public override object InitValue
        {
            get => _initValue;
            set
            {
                AssertIsNullOrType(value, _type);
                _initValue = value;
            }
        }

    }
}
