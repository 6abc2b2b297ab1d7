/*
 * Flags an enum or a field with a cache permission. The parameterless form means true, and the
 * value cannot change after construction.
 */
using System;
using Utility.DataSystem;

namespace Utility.DataSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowCacheAttribute : Attribute
    {
        public AllowCacheAttribute(bool allowCache)
        {
            AllowCache = allowCache;
        }

        public AllowCacheAttribute() : this(true)
        { }

        public bool AllowCache { get; private set; }
    }
}
