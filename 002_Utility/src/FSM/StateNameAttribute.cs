/*
 * Replaces the class name as the state name in AddNewState<T>(upperState); it is not inherited.
 */
using System;

namespace Utility.FSM
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class StateNameAttribute : Attribute
    {
        public string name;

        public StateNameAttribute(string name)
        {
            this.name = name;
        }
    }
}
