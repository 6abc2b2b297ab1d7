/*
 * A named UnityEvent taking an agent and an object argument, which can also take a static method
 * found by reflection as a listener.
 */
using System;
using System.Reflection;
using UnityEngine.Events;

namespace Utility.FSM
{
    public class FSMEvent : UnityEvent<Agent, object>
    {
        public string Name { get; private set; }
        public FSMEvent(string name)
        {
            Name = name;
        }
        public void AddListener(MethodInfo method)
        {
            // The two-argument CreateDelegate binds a static method and throws if its signature
            // does not match.
            var action = (UnityAction<Agent, object>)Delegate.CreateDelegate(typeof(UnityAction<Agent, object>),method);
            AddListener(action);
        }
    }
}
