/*
 * Describes one data field. DataFieldSettingObject holds the mutable configuration: keys, value
 * type, display names, initial value, combine and validate functions, an optional composite getter
 * and parameter settings. DataFieldSetting is a read-only view over that object.
 * SetCompositionValueGetter reads type and key, so both must be set before it is called. After
 * Init, DataFieldSetting answers type and role questions, merges two values through the configured
 * combiner and applies the validator. It also turns a query for this field into a FieldQuery that
 * it hands to an IDataFieldContext.
 */
using System;
using Utility.Attributes;

namespace Utility.DataSystem
{
    public class DataFieldSettingObject : SettingObject<DataFieldSetting>
    {
        /// <summary>
        /// Storage key of the field. For a component other than Result it is derived from resultKey
        /// by FieldComponentsEX.GetKey; otherwise it equals resultKey.
        /// </summary>
        public string key;
        /// <summary>
        /// 最终结果结果值的字段名 （如果是基础值则是 key）
        /// </summary>
        public string resultKey;
        /// <summary>
        /// Defaults to Result, so a field built without SetKey is treated as a result field.
        /// </summary>
        public FieldComponents componentType = FieldComponents.Result;

        public FieldComposition composition;
        public Type type;
        public int contextFlags;
        public bool editable = true;
        public bool isContextLocal;
        public string showName;
        public string showName_full;
        public DataValue initValue;
        public DataValueCombiner combiner;
        /// <summary>
        /// Optional post-processing used by ValidateValue; when it is null, values pass through
        /// unchanged.
        /// </summary>
        public Func<DataValue, DataValue> validator;

        public bool allowCache = true;
        /// <summary>
        /// When set, the field counts as composed (IsComposedField) and GetComposedData calls it
        /// directly.
        /// </summary>
        public Func<IDataFieldContext, FieldQuery, DataValue> compositeDataGetter;

        /// <summary>
        /// Keeps the given key as resultKey and stores the component-specific key, so the parts of
        /// one field share resultKey but not key.
        /// </summary>
        public void SetKey(string key, FieldComponents componentType)
        {
            this.key = FieldComponentsEX.GetKey(componentType, key);
            this.resultKey = key;
            this.componentType = componentType;
        }
        public void SetKey(string key)
        {
            this.key = key;
            this.resultKey = key;
            this.componentType = FieldComponents.Result;
        }
        public void SetShowName(string showName, FieldComponents component)
        {
            this.showName = showName;
            // The component's suffix is appended, so one display name serves every component of a
            // field.
            this.showName_full = showName + FieldComponentsEX.GetShowNameSuffix(component);
        }
        /// <summary>
        /// When both bounds are null, any existing validator is left untouched. Bounds go through
        /// Convert.ToDecimal, so for example min 0 and max 100 turn 150 into 100 and -5 into 0.
        /// </summary>
        public void SetMinMaxValidator(object min, object max)
        {
            if (min == null && max == null)
            {
                return;
            }
            decimal? _min = min == null ? default(decimal?) : Convert.ToDecimal(min);
            decimal? _max = max == null ? default(decimal?) : Convert.ToDecimal(max);
            // Clamp changes the lambda's own copy of the struct, which is why that copy is
            // returned. Clamp throws for any non-number value, Null included.
            validator = (dataValue) =>
            {
                dataValue.Clamp(_min, _max);
                return dataValue;
            };
        }
        /// <summary>
        /// Uses type and key as they are at call time. A type the composition does not allow throws
        /// NotSupportedException and leaves the getter as it was.
        /// </summary>
        public void SetCompositionValueGetter(FieldComposition composition)
        {
            if (FieldCompositionsEX.AllowsType(composition, type))
            {
                this.compositeDataGetter = FieldCompositionsEX.GetValueGetter(composition, key);
            }
            else
            {
                throw new NotSupportedException($"Type [{type}] cannot use composition [{composition}]");
            }
        }

        public int debugMode;
        public System.Collections.Generic.List<FieldParamSetting> paramSettings;
    }
    public class DataFieldSetting : Setting<DataFieldSettingObject>
    {
        public string Key => SettingObject.key;
        public string ResultKey => SettingObject.resultKey;
        public FieldComponents ComponentType => SettingObject.componentType;
        public FieldComposition Composition => SettingObject.composition;
        public Type Type => SettingObject.type;
        public string ShowName => SettingObject.showName;
        public string ShowName_Full => SettingObject.showName_full;
        public int ContextFlags => SettingObject.contextFlags;
        public bool Editable => SettingObject.editable;
        public bool IsContextLocal => SettingObject.isContextLocal;
        public DataValue InitValue => SettingObject.initValue;
        public int DebugMode => SettingObject.debugMode;
        public bool AllowCache => SettingObject.allowCache;

        /// <summary>
        /// A field is composed exactly when a composite getter has been assigned.
        /// </summary>
        public bool IsComposedField => SettingObject.compositeDataGetter != null;
        public bool IsBase => ComponentType == FieldComponents.Base;
        public bool IsResult => ComponentType == FieldComponents.Result;
        /// <summary>
        /// Custom means a result field whose value does not come from a composite getter.
        /// </summary>
        public bool IsCustom => IsResult && !IsComposedField;

        /// <summary>
        /// Numbers are always typed as decimal, matching DataValueType.Number.
        /// </summary>
        public bool IsNumber => SettingObject.type == typeof(decimal);
        public bool IsBool => SettingObject.type == typeof(bool);
        public bool IsEnum => SettingObject.type?.IsEnum ?? false;
        public bool IsString => SettingObject.type == typeof(string);
        public bool IsType(Type type) => SettingObject.type == type;
        public bool IsType<T>() => SettingObject.type == typeof(T);

        public System.Collections.ObjectModel.ReadOnlyCollection<FieldParamSetting> ParamSettings { get; private set; }
        /// <summary>
        /// Depends on Init having filled ParamSettings; before that, ParamSettings is null.
        /// </summary>
        public int ParamCount => ParamSettings.Count;

        protected override void Init()
        {
            base.Init();
            // Runs after the base initialisation and exposes paramSettings through a read-only
            // collection.
            ParamSettings = SettingObject.paramSettings.ToReadOnly();
        }
        public DataValue CombineValue(DataValue a, DataValue b)
        {
            // With no combiner configured, the Override rule applies: b wins when it has a value,
            // so (3, Null) gives 3 and (3, 5) gives 5.
            return (SettingObject.combiner ?? new DataValueCombiner(DataValueCombiners.Override)).Invoke(a, b);
        }
        public DataValue ValidateValue(DataValue value)
        {
            return SettingObject.validator?.Invoke(value) ?? value;
        }
        public static implicit operator string(DataFieldSetting field)
        {
            // A null setting converts to the empty string rather than to null.
            return field?.Key ?? "";
        }

        public DataValue GetComposedData(IDataFieldContext context, FieldQuery query)
        {
            // Only result fields carry composed data; every other component throws.
            if (IsResult)
            {
                return SettingObject.compositeDataGetter(context, query);
            }
            else
            {
                throw new Exception("Only result field have composed data");
            }
        }
        public DataValue QueryValue(IDataFieldContext context, bool refreshValue = false, System.Collections.Generic.IList<DataValue> parameters = null)
        {
            // Only packages the field, context, parameters and refresh flag; the lookup itself
            // happens in context.QueryField.
            var query = new FieldQuery(this, context, parameters);
            query.RefreshValue = refreshValue;

            return context.QueryField(query);
        }
    }
}
