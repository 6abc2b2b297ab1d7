/*
 * Attaches a display name to a single field, fixed at construction.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventAttribute : Attribute
    {
        public EventAttribute(string showName)
        {
            ShowName = showName;
        }

        public string ShowName { get; }
    }
}
