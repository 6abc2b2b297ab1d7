/*
 * Attaches an integer flag mask to an enum or a field; the object constructor converts an enum
 * member or any other IConvertible value with Convert.ToInt32.
 */
using System;

namespace Utility.DataSystem.Attributes
{
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ContextFlagsAttribute : Attribute
    {
        public ContextFlagsAttribute(int flags)
        {
            Flags = flags;
        }

        public ContextFlagsAttribute(object flags) : this(Convert.ToInt32(flags))
        {
        }

        public int Flags { get; }
    }
}
