/*
 * Owns a tree of states registered by full name, starting with a Root built in the constructor,
 * and creates agents bound to it. A new state is built with its parent and script, then refused if
 * its full name is already taken. Lookups by name, and the membership check agents make before
 * moving, all go through the same dictionary.
 */
using System;
using System.Collections.Generic;

namespace Utility.FSM
{
    public class FSM
    {
        public static readonly string RootName = "Root";
        public string Name { get; private set; }
        public State Root { get; private set; }

        /// <summary>
        /// Every state of this machine, including Root, keyed by State.Fullname.
        /// </summary>
        Dictionary<string, State> fullnameStateDict = new Dictionary<string, State>();

        public FSM(string name)
        {
            Name = name;
            Root = new State(RootName, this, null, null);
            fullnameStateDict[Root.Fullname] = Root;
        }

        public bool Contains(State state)
        {
            if (state == null) return false;
            // A matching name is not enough: the instance must be the registered one, so a state
            // from another FSM with the same full name is rejected.
            return fullnameStateDict.TryGetValue(state.Fullname, out var found) && found == state;
        }

        public State AddNewState(string name, State upperState, IStateScript script = null)
        {
            State state = new State(name, this, upperState, script);
            var fn = state.Fullname;
            // The State is built before this check because Fullname comes from the built object.
            if (fullnameStateDict.ContainsKey(fn)) throw new Exception("repeated state name: " + fn);
            fullnameStateDict[fn] = state;
            return state;
        }
        public State AddNewState<TStateScript>(string name, State upperState) where TStateScript : IStateScript, new()
        {
            var script = new TStateScript();
            return AddNewState(name, upperState, script);
        }
        public State AddNewState<TStateScript>(State upperState) where TStateScript : IStateScript, new()
        {
            var type = typeof(TStateScript);
            var attrs = type.GetCustomAttributes(typeof(StateNameAttribute), false);
            // Takes the StateNameAttribute declared on the script class itself, or else the class
            // name; a subclass does not pick up its base class's attribute.
            string name = attrs.Length > 0 ? (attrs[0] as StateNameAttribute).name : type.Name;
            return AddNewState<TStateScript>(name, upperState);
        }
        public State GetState(string fullName, bool throwException = false)
        {
            // Returns null for an unknown name unless throwException is set.
            if (!fullnameStateDict.TryGetValue(fullName, out var state))
            {
                if (throwException) throw new Exception("Cannot find state: " + fullName);
            }
            return state;
        }

        public Agent CreateAgent(string name, IAgentScript script = null)
        {
            return new Agent(this, name, script);
        }
        public Agent CreateAgent<TAgentScript>(string name) where TAgentScript : IAgentScript, new()
        {
            var script = new TAgentScript();
            return new Agent(this, name, script);
        }
    }
}
