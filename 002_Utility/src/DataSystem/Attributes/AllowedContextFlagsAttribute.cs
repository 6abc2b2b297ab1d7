/*
 * Attaches an integer flag mask to an enum or a field.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowedContextFlagsAttribute : Attribute
    {
        public AllowedContextFlagsAttribute(int flags)
        {
            Flags = flags;
        }

        /// <summary>
        /// Lets an enum member be passed directly; Convert.ToInt32 turns a member whose value is 5
        /// into Flags 5.
        /// </summary>
        public AllowedContextFlagsAttribute(object flags) : this(Convert.ToInt32(flags))
        {
        }

        public int Flags { get; }
    }
}
