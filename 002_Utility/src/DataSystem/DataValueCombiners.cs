/*
 * Named rules for merging two DataValues, built on DataValue's operators, together with the
 * mapping from CombineTypes to those rules and checks of which rules suit each value category.
 * Every rule inherits the operators' Null handling, so a Null input gives back the other input
 * unchanged. A merge through CombineValue builds the combiner and invokes it in one step.
 */
using UnityEngine;

namespace Utility.DataSystem
{
    public static class DataValueCombiners
    {
        public static DataValue Add(DataValue a, DataValue b)
        {
            return a + b;
        }
        public static DataValue Multiply(DataValue a, DataValue b)
        {
            return a * b;
        }
        public static DataValue And(DataValue a, DataValue b)
        {
            return a & b;
        }
        public static DataValue Or(DataValue a, DataValue b)
        {
            return a | b;
        }
        public static DataValue XOr(DataValue a, DataValue b)
        {
            return a ^ b;
        }
        public static DataValue Override(DataValue a, DataValue b)
        {
            // The later value wins unless it is Null: Override(3, 5) is 5, and Override(3, Null)
            // is 3.
            return b.HasValue ? b : a;
        }
        public static DataValue None(DataValue a, DataValue b)
        {
            // The earlier value wins unless it is Null: None(3, 5) is 3, and None(Null, 5) is 5.
            return a.HasValue ? a : b;
        }
        public static DataValueCombiner GetCombiner(this CombineTypes combineType)
        {
            switch (combineType)
            {
                case CombineTypes.Add: return new DataValueCombiner(Add);
                case CombineTypes.Multiply: return new DataValueCombiner(Multiply);
                case CombineTypes.And: return new DataValueCombiner(And);
                case CombineTypes.Or: return new DataValueCombiner(Or);
                case CombineTypes.Xor: return new DataValueCombiner(XOr);
                case CombineTypes.None: return new DataValueCombiner(None);
                // Any value not listed falls back to Override. Each call creates a new delegate.
                default: return new DataValueCombiner(Override);
            }
        }

        /// <summary>
        /// Builds a new combiner on every call before applying it.
        /// </summary>
        public static DataValue CombineValue(this CombineTypes combineType, DataValue a, DataValue b) =>
            combineType.GetCombiner().Invoke(a, b);


        public static CombineTypes GetDefaultCombineType(this DataValueType dataValueType)
        {
            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Number: return CombineTypes.Add;
                case DataValueType.Categorys.Bool: return CombineTypes.And;
                case DataValueType.Categorys.Enum:
                case DataValueType.Categorys.String: return CombineTypes.Override;
            }
            // Null, and any category not listed, maps to None.
            return CombineTypes.None;
        }
        public static bool CanUseCombineType(this DataValueType dataValueType, CombineTypes combineType)
        {
            switch (dataValueType.category)
            {
                case DataValueType.Categorys.Null:
                case DataValueType.Categorys.Enum:
                case DataValueType.Categorys.String:
                    if (combineType == CombineTypes.Override ||
                        combineType == CombineTypes.None)
                        return true;
                    break;

                case DataValueType.Categorys.Number:
                    // Numbers accept every CombineTypes value that compares at or below Override,
                    // plus None, so this depends on how that enum is ordered.
                    if (combineType <= CombineTypes.Override ||
                        combineType == CombineTypes.None)
                        return true;
                    break;
                case DataValueType.Categorys.Bool:
                    if (combineType == CombineTypes.And ||
                        combineType == CombineTypes.Or ||
                        combineType == CombineTypes.Xor ||
                        combineType == CombineTypes.Override ||
                        combineType == CombineTypes.None)
                        return true;
                    break;

            }
            // Any pair not accepted above is rejected.
            return false;
        }
    }
}
