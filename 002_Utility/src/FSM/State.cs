/*
 * Builds the hierarchy of states for an FSM and lets scripts attach behavior to them. Each State
 * links to its parent, registers itself with that parent when constructed, and derives a dotted
 * full name and a depth from it. Lookups go first to the parent's direct children, then to the FSM
 * by full name. DelegateState is a script that exposes each state hook and each named signal as a
 * UnityEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using Utility;

namespace Utility.FSM
{
    #region State

    public class State
    {
        /// <summary>
        /// Created on the first child, so a leaf state holds no dictionary.
        /// </summary>
        Dictionary<string, State> nameSubstatesDict;

        public string Name { get; private set; }
        public string Fullname { get; private set; }
        public int Depth { get; private set; }
        public FSM FSM { get; private set; }
        public State UpperState { get; private set; }
        public bool IsRoot => UpperState == null;

        IStateScript _script;
        public IStateScript Script
        {
            get => _script;
            set
            {
                if (_script != value)
                {
                    _script = value;
                    // Assigning null over a set script calls OnInit on null, which throws; a null
                    // first assignment, as from the constructor, is skipped by the check above.
                    _script.OnInit(this);
                }
            }
        }
        /// <summary>
        /// A script of another type throws InvalidCastException.
        /// </summary>
        public TScript GetScript<TScript>()
            where TScript : IStateScript
        {
            return (TScript)_script;
        }

        public override string ToString()
        {
            return Fullname;
        }

        /// <summary>
        /// Script is assigned before the parent link, so the script's OnInit sees Depth 0 and no
        /// Fullname; the parent then sets Depth.
        /// </summary>
        public State(string name, FSM fsm, State upperState,
            IStateScript script = null)
        {
            Name = name;
            FSM = fsm;
            UpperState = upperState;
            Depth = 0;
            Script = script;

            if (upperState != null)
            {
                upperState.AddSubstate(this);
                // Children of the root leave the root's name out. Under root Root, a child Idle is
                // named Idle and its child Walk is Idle.Walk.
                Fullname = upperState.IsRoot
                    ? Name
                    : UpperState.Fullname + "." + Name;
            }
            else
            {
                Fullname = Name;
            }
        }
        /// <summary>
        /// Creation goes through the FSM rather than calling the constructor directly.
        /// </summary>
        public State AddSubstate(string name, IStateScript script = null)
        {
            return FSM.AddNewState(name, this, script);
        }
        void AddSubstate(State substate)
        {
            if (nameSubstatesDict == null)
                nameSubstatesDict = new Dictionary<string, State>();

            // Names must be unique among siblings; a repeat throws.
            if (nameSubstatesDict.ContainsKey(substate.Name))
                throw new Exception("Repeated substate name: " + substate.Name);

            nameSubstatesDict[substate.Name] = substate;
            substate.Depth = Depth + 1;
        }

        public State GetSubstate(string name, bool throwException = false)
        {
            if (nameSubstatesDict == null || !nameSubstatesDict.TryGetValue(name, out var substate))
            {
                // On a miss the FSM is asked for the full dotted path. For example, from Idle the
                // name Walk.Slow becomes Idle.Walk.Slow.
                substate = FSM.GetState(Fullname + "." + name, false);
            }

            if (substate == null && throwException)
            {
                throw new Exception("Cannot find substate: " + name);
            }
            return substate;
        }
        public State GetSiblingState(string name, bool throwException = false)
        {
            // An empty name throws even when throwException is false.
            if (string.IsNullOrEmpty(name))
                throw new Exception("Sibling state name is null");

            State siblingState = null;

            // The root has no parent, so it has no siblings.
            if (!IsRoot)
            {
                siblingState = UpperState.GetSubstate(name, false);
            }

            if (siblingState == null && throwException)
            {
                throw new Exception("Cannot find sibling: " + name);
            }
            return siblingState;
        }

        public bool IsAncestorOf(State state)
        {
            if (state == null)
            {
                return false;
            }
            if (state.FSM != FSM)
            {
                return false;
            }

            // Only the depth difference is walked: from depth 1 to a state at depth 3 takes two
            // steps up. A state is not its own ancestor, and a shallower or equal-depth state
            // gives no steps and false.
            int interval = state.Depth - this.Depth;
            for (int i = 0; i < interval; i++)
            {
                state = state.UpperState;
                if (state == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion

    #region State Script

    public class FSMStateEvent : UnityEvent<State, Agent, object> { }

    public class DelegateState : BaseStateScript
    {
        public static DelegateState New()
        {
            return new DelegateState();
        }

        /// <summary>
        /// Signal events are created on first request and kept.
        /// </summary>
        Dictionary<string, FSMStateEvent> signalEvents = new Dictionary<string, FSMStateEvent>();
        public FSMStateEvent OnEnter { get; private set;} = new FSMStateEvent();
        public FSMStateEvent OnExit { get; private set; } = new FSMStateEvent();
        public FSMStateEvent OnArrive { get; private set; } = new FSMStateEvent();
        public FSMStateEvent OnUpdate { get; private set; } = new FSMStateEvent();
        public FSMStateEvent OnSignal(string signal)
        {
            if (!signalEvents.TryGetValue(signal, out var evt))
            {
                evt = new FSMStateEvent();
                signalEvents.Add(signal, evt);
            }
            return evt;
        }

        public override void OnEnterState(State state, Agent agent, object context) { OnEnter?.Invoke(state, agent, context); }
        public override void OnExitState(State state, Agent agent, object context) { OnExit?.Invoke(state, agent, context); }
        public override void OnArriveState(State state, Agent agent, object context) { OnArrive?.Invoke(state, agent, context); }
        public override void OnUpdateState(State state, Agent agent, object context)
        { OnUpdate?.Invoke(state, agent, context); }

        /// <summary>
        /// True whenever an event exists for the signal, even one with no listeners; unknown
        /// signals return false without creating one.
        /// </summary>
        public override bool OnSignal(string signal, State state, Agent agent, object context)
        {
            if (signalEvents.TryGetValue(signal, out var evt))
            {
                evt.Invoke(state, agent, context);
                return true;
            }
            return false;
        }

        public DelegateState SetDefaultSubstate(string defaultSubState)
        {
            // Each call adds another arrival listener; returning this allows chaining.
            OnArrive.AddListener((state, agent, context) =>
            {
                agent.EnterState(defaultSubState, context);
            });
            return this;
        }
    }
    #endregion
}
