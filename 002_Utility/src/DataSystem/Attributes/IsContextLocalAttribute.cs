/*
 * Marks an enum or a field as context-local. The parameterless form means true, and the bool form
 * can pass false to state the opposite.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class IsContextLocalAttribute : Attribute
    {
        public IsContextLocalAttribute()
        {
            IsContextLocal = true;
        }

        public IsContextLocalAttribute(bool isContextLocal)
        {
            IsContextLocal = isContextLocal;
        }

        public bool IsContextLocal { get; }
    }
}
