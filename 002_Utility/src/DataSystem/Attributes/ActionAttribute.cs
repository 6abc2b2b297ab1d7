/*
 * Attaches a display name and a parameter count to a single field; both are fixed by the
 * constructor, and the count defaults to 0.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string showName, int paramCount = 0)
        {
            ShowName = showName;
            ParamCount = paramCount;
        }

        public string ShowName { get; }
        public int ParamCount { get; }
    }
}
