/*
 * Describes how a result field is assembled from component fields. A FieldComposition is a set of
 * flags with one bit per FieldComponents value. An attribute on each composition lists the value
 * types it accepts. GetValueGetter returns a function that reads the component fields from a
 * context and merges them, and GetComponents expands a composition back into its component list
 * and remembers the answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utility.DataSystem
{
    /// <summary>
    /// <para><see cref="FieldCompositionsEX"/></para>
    /// </summary>
    public class FieldCompositionAttribute : Attribute
    {
        public Type[] AllowedTypes { get; }

        public FieldCompositionAttribute(params Type[] allowedTypes)
        {
            AllowedTypes = allowedTypes;
        }
    }
    public static class FieldCompositionsEX
    {
        public static bool ContainsComponent(this FieldComposition composition, FieldComponents component)
        {
            // The bit position is the component's numeric value: a component of value 3 tests flag
            // 1 << 3, which is 8.
            return composition.HasFlag((FieldComposition)(1 << (int)component));
        }
        public static bool NoComposition(this FieldComposition composition)
        {
            return composition == FieldComposition.None;
        }
        public static FieldCompositionAttribute GetAttribute(this FieldComposition type)
        {
            return type.GetType().GetField(type.ToString()).GetCustomAttribute<FieldCompositionAttribute>();
        }
        /// <summary>
        /// 這個Composition TheValueGetter會收甚麼類型的值
        /// </summary>
        public static bool AllowsType(this FieldComposition composition, Type type)
        {
            // None places no limit on types.
            if (composition == FieldComposition.None)
                return true;

            var attr = composition.GetAttribute();
            if (attr != null)
            {
                var types = attr.AllowedTypes;

                // Enum types match when the composition lists System.Enum, so one entry covers
                // every enum.
                if (type.IsEnum && types.Contains(typeof(Enum)))
                    return true;
                else if (attr.AllowedTypes.Contains(type))
                    return true;
            }
            // A composition without the attribute accepts no type.
            return false;
        }
        public static Func<IDataFieldContext, FieldQuery, DataValue> GetValueGetter(this FieldComposition composition,
            string key)
        {
            // Keys are built once here and captured, so the returned getter does no string work
            // per call.
            string key_base = FieldComponents.Base.GetKey(key);
            string key_baseOverride = FieldComponents.BaseOverride.GetKey(key);
            string key_override = FieldComponents.Override.GetKey(key);
            string key_extraRatio = FieldComponents.AdditionalRatio.GetKey(key);
            string key_extraFixed = FieldComponents.AdditionalFixed.GetKey(key);
            string key_multiplier = FieldComponents.IndieMultiplier.GetKey(key);
            string key_indieExtra = FieldComponents.IndieAdditional.GetKey(key);

            switch (composition)
            {
                case FieldComposition.None:
                    // No getter: a field with no composition has nothing to assemble.
                    return null;
                case FieldComposition.Base:
                    // Each getter passes the query's refresh flag and parameters to every
                    // component read, so components see the same arguments as the outer query.
                    return (context, query) => context.GetValue(key_base, query.RefreshValue, query.Parameters);
                case FieldComposition.Overrideable:
                    return (context, query) =>
                    {
                        var result_override = context.GetValue(key_override, query.RefreshValue, query.Parameters);
                        // An override that has a value wins outright; base is read only otherwise.
                        if (result_override.HasValue)
                            return result_override;
                        return context.GetValue(key_base, query.RefreshValue, query.Parameters);
                    };
                case FieldComposition.ComplexNumber:
                    return (context, query) =>
                    {
                        DataValue result;

                        //優先 override，沒有 override 就用 base
                        var resultOverride = context.GetValue(key_override, query.RefreshValue, query.Parameters);
                        if (resultOverride.HasValue)
                        {
                            result = resultOverride;
                        }
                        else
                        {
                            DataValue baseValue;
                            {
                                var result_base = context.GetValue(key_base, query.RefreshValue, query.Parameters);
                                var result_baseOverride = context.GetValue(key_baseOverride, query.RefreshValue, query.Parameters);
                                // BaseOverride replaces base whenever it has a value.
                                baseValue = result_baseOverride.HasValue ? result_baseOverride : result_base;
                            }
                            result = default(DataValue);
                            // Without a base value the scaled part stays default, but the
                            // independent addition below still applies.
                            if (baseValue.HasValue)
                            {
                                var result_extraFixed = context.GetValue(key_extraFixed, query.RefreshValue, query.Parameters);
                                var result_extraRatio = context.GetValue(key_extraRatio, query.RefreshValue, query.Parameters);
                                // Worked example: base 100, ratio 0.2 and fixed 10 give (0.2 + 1)
                                // * 100 + 10 = 130. A multiplier of 2 then gives 260, and an
                                // independent addition of 5 ends at 265.
                                var numerator = (result_extraRatio + 1) * baseValue + result_extraFixed;
                                var result_multiplier = context.GetValue(key_multiplier, query.RefreshValue, query.Parameters);
                                result = numerator * result_multiplier;
                            }

                            var result_indieExtra = context.GetValue(key_indieExtra, query.RefreshValue, query.Parameters);
                            result += result_indieExtra;
                        }

                        return result;
                    };
                // Any other composition, including combined flags, has no getter and throws.
                default: throw new NotSupportedException($"Not support: {composition}");
            }
        }
        /// <summary>
        /// Component lists cached per composition, filled lazily and never cleared.
        /// </summary>
        private static Dictionary<FieldComposition, FieldComponents[]> componentsDict =
            new Dictionary<FieldComposition, FieldComponents[]>();
        public static IEnumerable<FieldComponents> GetComponents(this FieldComposition composition)
        {
            if (!componentsDict.TryGetValue(composition, out var result))
            {
                // Distinct drops the repeats Enum.GetValues returns when two member names share a
                // value.
                result = ((FieldComponents[])Enum.GetValues(typeof(FieldComponents)))
                    .Distinct().Where(component => composition.ContainsComponent(component)).ToArray();

                componentsDict[composition] = result;
            }
            return result;
        }



    }
}
