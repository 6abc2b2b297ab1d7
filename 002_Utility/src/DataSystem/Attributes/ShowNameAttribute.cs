using System;

namespace Utility.Attributes
{
    /// <summary>
    /// The name shown for a member in place of its code name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ShowNameAttribute : Attribute
    {
        public ShowNameAttribute(string showName)
        {
            ShowName = showName;
        }

        public string ShowName { get; }
    }
}
