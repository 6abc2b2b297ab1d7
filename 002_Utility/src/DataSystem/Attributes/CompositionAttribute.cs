/*
 * Records FieldComposition flags on an enum or a field. The parameterless base form uses Base, and
 * two subclasses fix the flags to ComplexNumber or Overrideable.
 */
using System;

namespace Utility.DataSystem.Attributes
{
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class CompositionAttribute : Attribute
    {
        public CompositionAttribute() : this(FieldComposition.Base)
        { }

        public CompositionAttribute(FieldComposition componentFlags)
        {
            ComponentFlags = componentFlags;
        }

        public FieldComposition ComponentFlags { get; }
    }

    /// <summary>
    /// Because it derives from CompositionAttribute, a reflection lookup for the base type also
    /// returns this attribute, with ComponentFlags set to ComplexNumber.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ComplexNumberAttribute : CompositionAttribute
    {
        public ComplexNumberAttribute() : base(FieldComposition.ComplexNumber)
        { }
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class OverrideableAttribute : CompositionAttribute
    {
        public OverrideableAttribute() : base(FieldComposition.Overrideable)
        { }
    }
}
