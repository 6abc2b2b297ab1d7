/*
 * Carries an integer debug mode, which is 1 when none is given; with no AttributeUsage, it may
 * target any element.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    public class DebugAttribute : Attribute
    {
        public DebugAttribute() : this(1)
        { }

        public DebugAttribute(int debugMode)
        {
            DebugMode = debugMode;
        }

        public int DebugMode { get; }
    }
}
