using System;

namespace Utility.DataSystem
{
    /// <summary>
    /// Bit flags naming which components make up a field; the attributes list the value types each
    /// preset supports.
    /// </summary>
    [Flags]
    public enum FieldComposition
    {
        None = 0x0000,

        Base            = 1 <<  0,
        BaseOverride    = 1 <<  1,
        Override        = 1 <<  2,
        AdditionalRatio = 1 <<  3,
        AdditionalFixed = 1 <<  4,
        IndieMultiplier = 1 <<  5,
        IndieAdditional = 1 <<  6,

        [FieldCompositionAttribute(new Type[] { typeof(decimal), typeof(bool), typeof(string), typeof(Enum) })]
        Simple = Base,
        [FieldCompositionAttribute(new Type[] { typeof(decimal), typeof(bool), typeof(string), typeof(Enum) })]
        Overrideable = Base | Override,
        [FieldCompositionAttribute(new Type[] { typeof(decimal) })]
        ComplexNumber = Base | BaseOverride | Override | AdditionalRatio | AdditionalFixed | IndieMultiplier | IndieAdditional,
        /// <summary>
        /// A value that is set: a base value and an override.
        /// </summary>
        [FieldCompositionAttribute(new Type[] { typeof(decimal), typeof(bool), typeof(string), typeof(Enum) })]
        Set = Overrideable,
    }

    /// <summary>
    /// Order matches the composition flags bit for bit, with Result added last; strings are path
    /// suffixes.
    /// </summary>
    public enum FieldComponents
    {
        [FieldComponent("/基础值")]             Base,
        [FieldComponent("/基础覆写值")]         BaseOverride,
        [FieldComponent("/覆写值")]             Override,
        /// <summary>
        /// Add components sum over contributors, while the multiplier component multiplies.
        /// </summary>
        [FieldComponent("/附加比例值", combineType = CombineTypes.Add)]         AdditionalRatio,
        [FieldComponent("/附加固定值", combineType = CombineTypes.Add)]         AdditionalFixed,
        [FieldComponent("/独立系数", combineType = CombineTypes.Multiply)]      IndieMultiplier,
        [FieldComponent("/独立附加值", combineType = CombineTypes.Add)]         IndieAdditional,
        [FieldComponent("/结果值")] Result,

        /// <summary>
        /// Other names in use: a setting answers its own values as the base component (None,
        /// Normal, Core), and a value is read as the result (Default, All).
        /// </summary>
        None = Base,
        Normal = Base,
        Core = Base,
        Default = Result,
        All = Result,
    }

    public enum CombineTypes
    {
        Add,
        Multiply,
        TakeMax,
        TakeMin,

        And,
        Or,
        Xor,
        Override,

        /// <summary>
        /// No combining is done.
        /// </summary>
        None,
    }

    public delegate DataValue DataValueCombiner(DataValue a, DataValue b);
}
