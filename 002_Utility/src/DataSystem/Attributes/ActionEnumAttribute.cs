/*
 * Marks an enum and carries an optional prefix string, which stays null unless it is set as a
 * named argument.
 */
using System;

namespace Utility.DataSystem.Attributes
{
	[AttributeUsage(AttributeTargets.Enum, AllowMultiple = false, Inherited = true)]
    public class ActionEnumAttribute : Attribute
    {
        public string prefix = null;
    }
}
