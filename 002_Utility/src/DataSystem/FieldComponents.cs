/*
 * Lets each FieldComponents enum member carry a display suffix, combine type, field type and range
 * through an attribute, and reads them back by reflecting on the member's field. GetKey turns a
 * result field name into the key of one of its components.
 */
using System;
using System.Reflection;

namespace Utility.DataSystem
{
    /// <summary>
    /// <para><see cref="FieldComponentsEX"/></para>
    /// </summary>
    public class FieldComponentAttribute : Attribute
    {
        public FieldComponentAttribute(string showNameSuffix)
        {
            ShowNameSuffix = showNameSuffix;
        }

        public string ShowNameSuffix { get; }

        public object combineType;
        public Type fieldType;
        public object min;
        public object max;
    }
    public static class FieldComponentsEX
    {
        public static FieldComponentAttribute GetAttribute(this FieldComponents type)
        {
            // Finds the enum field by its name, so the value must be a single named member; a
            // value with no matching name has no field and fails here.
            return type.GetType().GetField(type.ToString()).GetCustomAttribute<FieldComponentAttribute>();
        }
        public static string GetKey(this FieldComponents type, string name)
        {
            if (type == FieldComponents.Result)
                return name;
            return $"{name}@{type}";
        }
        public static string GetShowNameSuffix(this FieldComponents type)
        {
            return GetAttribute(type).ShowNameSuffix;
        }
        public static DataValueCombiner GetCombiner(this FieldComponents type)
        {
            var p = GetAttribute(type).combineType;
            // Members without a combine type give null instead of a combiner.
            return p == null ? null : DataValueCombiners.GetCombiner((CombineTypes)p);
        }
        public static Type GetFieldType(this FieldComponents type)
        {
            return GetAttribute(type).fieldType;
        }
        public static object GetMin(this FieldComponents type)
        {
            return GetAttribute(type).min;
        }
        public static object GetMax(this FieldComponents type)
        {
            return GetAttribute(type).max;
        }
    }
}
