using System;

namespace Utility
{
    public static class EnumEX
    {
        /// <summary>
        /// Every value of the enum, in the order of their numbers.
        /// </summary>
        public static T[] GetValues<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
