/*
 * Runs one agent through a hierarchical state machine: stateList holds the active chain from the
 * outermost state down to the current leaf, and Depth is the index of that leaf, or -1 when no
 * state is active. A move first builds a flat path through the lowest common ancestor with
 * _FindPath. _MovePath then walks that path, pushing or popping one state per step and firing
 * exit, enter and finally arrive callbacks on the state scripts and the agent script. Signals and
 * updates visit every active state top-down in a capture pass, then bottom-up in a bubbling pass
 * that ConsumeSignal can cut short.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility.FSM
{
    public class Agent
    {
        /// <summary>
        /// Set while _MovePath walks a path, so a transition requested from an enter or exit
        /// callback is dropped instead of changing stateList mid-walk. It is cleared before the
        /// arrive callbacks, so those may start a new move.
        /// </summary>
        private bool inTransition;

        public string Name { get; private set; }
        public FSM FSM { get; private set; }
        public AgentLogFlag LogFlag { get; set; }
        public IAgentScript Script
        {
            get => _script;
            // OnInit runs only when a different script is assigned; the constructor's null default
            // triggers nothing because _script already starts null.
            set
            {
                if (_script != value)
                {
                    _script = value;
                    _script.OnInit(this);
                }
            }
        }
        private IAgentScript _script;
        /// <summary>
        /// A plain cast, so a script of an unrelated type throws InvalidCastException.
        /// </summary>
        public TScript GetScript<TScript>() where TScript : IAgentScript => (TScript)_script;

        /// <summary>
        /// Kept equal to stateList.Count - 1 by _EnterState and _ExitState.
        /// </summary>
        public int Depth { get; private set; } = -1;
        public State State => Depth < 0 ? null : stateList[Depth];
        private List<State> stateList = new List<State>();
        /// <summary>
        /// Cleared by ConsumeSignal to stop a bubbling pass. SendSignal and Update reset it to true
        /// right before that pass, so clearing it during the capture pass has no effect.
        /// </summary>
        private bool processSignal = true;

        public Agent(FSM fsm, string name, IAgentScript script = null)
        {
            FSM = fsm;
            Name = name;
            Script = script;
        }

        public void Dispose()
        {
            if (_script != null)
                _script.OnDispose(this);
        }

        public bool IsIn(State state)
        {
            return stateList.Contains(state);
        }

        /// <summary>
        /// True when flag shares any bit with LogFlag.
        /// </summary>
        public bool CanLog(AgentLogFlag flag)
        {
            return (flag & LogFlag) > 0;
        }
        public void Log(string msg, LogType logType = LogType.Log)
        {
            msg = $"[{Name}]{msg}";
            switch (logType)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    Debug.LogError(msg);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(msg);
                    break;
                case LogType.Log:
                default:
                    Debug.Log(msg);
                    break;
            }
        }

        /// <summary>
        /// Every active state gets OnCaptureSignal from outermost to innermost, with no way to stop
        /// it; OnSignal then runs innermost to outermost until a handler calls ConsumeSignal. The
        /// result is true if any call returned true. Example: with Root, A and B active and B
        /// consuming, all three see OnCaptureSignal and only B sees OnSignal.
        /// </summary>
        public bool SendSignal(string signal, object context = null)
        {
            if (Depth < 0)
            {
                Log("Agent is in Null State", LogType.Warning);
                return false;
            }

            bool handled = false;
            for (int i = 0; i < stateList.Count; i++)
            {
                var tryState = stateList[i];
                if (tryState.Script != null)
                    handled |= tryState.Script.OnCaptureSignal(signal, tryState, this, context);
            }

            processSignal = true;
            for (int i = stateList.Count - 1; i >= 0; i--)
            {
                // Returning here also skips the handled/unhandled log below.
                if (!processSignal) return handled;
                var tryState = stateList[i];
                if (tryState.Script != null)
                    handled |= tryState.Script.OnSignal(signal, tryState, this, context);
            }

            if (handled)
            {
                if (CanLog(AgentLogFlag.Event_Handled))
                    Log("Command handled: " + signal);
            }
            else
            {
                if (CanLog(AgentLogFlag.Event_Unhandled))
                    Log("Command unhandled: " + signal);
            }

            return handled;
        }

        /// <summary>
        /// Same two-pass order as SendSignal, with no results. The agent script's OnUpdate still
        /// runs when the bubbling pass was consumed, because that pass ends with break, not return.
        /// </summary>
        public void Update(object context = null)
        {
            for (int i = 0; i < stateList.Count; i++)
            {
                var state = stateList[i];
                state.Script?.OnCaptureUpdateState(state, this, context);
            }

            processSignal = true;
            for (int i = stateList.Count - 1; i >= 0; i--)
            {
                if (!processSignal) break;
                var state = stateList[i];
                state.Script?.OnUpdateState(state, this, context);
            }

            Script?.OnUpdate(this, this.State, context);
        }

        public void ConsumeSignal()
        {
            processSignal = false;
        }

        /// <summary>
        /// Appends from, each state above it up to and including the lowest common ancestor, then
        /// the states below that ancestor down to to. It appends nothing when from equals to. The
        /// deeper side climbs first until the depths match, then both sides climb together.
        /// Target-side states collect in _enterList and are appended in reverse, so they run
        /// outermost first. Example: from Root/A/B to Root/C gives B, A, Root, C.
        /// </summary>
        private void _FindPath(State from, State to, List<State> list)
        {
            if (from == to) return;

            int fd = _GetDepth(from);
            int td = _GetDepth(to);
            for (; fd > td; --fd)
            {
                list.Add(from);
                from = from.UpperState;
            }
            for (; fd < td; --td)
            {
                _enterList.Add(to);
                to = to.UpperState;
            }
            for (; from != to; to = to.UpperState)
            {
                list.Add(from);
                from = from.UpperState;
                _enterList.Add(to);
            }
            list.Add(from);

            for (int i = _enterList.Count - 1; i >= 0; --i)
            {
                list.Add(_enterList[i]);
            }
            _enterList.Clear();
        }

        /// <summary>
        /// Pushes before the callbacks, so inside OnEnterState the new state is already State.
        /// </summary>
        private void _EnterState(State state, object context)
        {
            Depth++;
            stateList.Add(state);

            if (CanLog(AgentLogFlag.State_Enter))
                Log("enter state: " + state.Fullname);
            state.Script?.OnEnterState(state, this, context);
            Script?.OnEnterState(this, state, context);
        }
        /// <summary>
        /// Callbacks run before the pop, so the exiting state is still State inside OnExitState.
        /// </summary>
        private void _ExitState(State state, object context)
        {
            if (CanLog(AgentLogFlag.State_Exit))
                Log("exit state: " + state.Fullname);
            state.Script?.OnExitState(state, this, context);
            Script?.OnExitState(this, state, context);

            Depth--;
            stateList.RemoveAt(stateList.Count - 1);
        }
        /// <summary>
        /// state is null after leaving the FSM entirely; the agent script is still notified.
        /// </summary>
        private void _ArriveState(State state, object context)
        {
            if (CanLog(AgentLogFlag.State_Arrive))
                Log("arrive state: " + (state == null ? "null" : state.Fullname));
            state?.Script?.OnArriveState(state, this, context);
            Script?.OnArriveState(this, state, context);
        }

        private int _GetDepth(State state)
        {
            if (state != null) return state.Depth;
            return -1;
        }

        /// <summary>
        /// 判断a到b的状态转移中，a和b是否父子关系
        /// </summary>
        private bool _IsConnected(State a, State b)
        {
            // Equal states also count, which lets _MovePath pass over the repeated states that
            // Reenter and the two-target MoveTo place on their paths.
            return a == b || a?.UpperState == b || b?.UpperState == a;
        }

        /// <summary>
        /// Each pair of neighbours must be equal or parent and child. A depth difference of -1
        /// enters the child, 1 exits the deeper state, and 0 does nothing. Arrive fires once, for
        /// the last state on the path, and only if some step entered or exited.
        /// </summary>
        private void _MovePath(List<State> path, object context)
        {
            inTransition = true;

            State from, to = null;

            bool traversed = false;
            for (int fi = 0; fi < path.Count - 1; fi++)
            {
                from = path[fi];
                to = path[fi + 1];
                int fd = _GetDepth(from);
                int td = _GetDepth(to);
                int diff = fd - td;
                if (_IsConnected(from, to))
                {
                    switch (diff)
                    {
                        case -1:
                            _EnterState(to, context);
                            traversed = true;
                            break;
                        case 1:
                            _ExitState(from, context);
                            traversed = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    throw new Exception($"The path is not connected");
                }
            }

            inTransition = false;

            if (traversed) _ArriveState(to, context);
        }

        /// <summary>
        /// Scratch lists shared by every Agent; they are cleared before each use instead of
        /// allocated per move.
        /// </summary>
        private static List<State> _path = new List<State>();
        private static List<State> _enterList = new List<State>();
        /// <summary>
        /// Null is a valid target that means leaving the FSM; any other state must be the instance
        /// registered in this agent's FSM.
        /// </summary>
        private bool _IsInvalid(State state)
        {
            return state != null && !FSM.Contains(state);
        }
        /// <summary>
        /// Moving to the current state builds an empty path and fires nothing, not even arrive.
        /// </summary>
        public void MoveTo(State targetState, object context = null)
        {
            if (inTransition) return;
            if (_IsInvalid(targetState))
                throw new Exception("state is not part of the fsm: " + targetState.Fullname);

            _path.Clear();
            _FindPath(State, targetState, _path);
            _MovePath(_path, context);
        }
        /// <summary>
        /// Walks to target_1 by way of target_0 in one pass. target_0 appears twice where the two
        /// legs join, a zero-difference pair that _MovePath skips, so arrive fires only for the
        /// final state.
        /// </summary>
        public void MoveTo(State target_0, State target_1, object context = null)
        {
            if (inTransition) return;
            if (_IsInvalid(target_0))
                throw new Exception("state is not part of the fsm: " + target_0.Fullname);
            if (_IsInvalid(target_1))
                throw new Exception("state is not part of the fsm: " + target_1.Fullname);

            _path.Clear();
            _FindPath(State, target_0, _path);
            _FindPath(target_0, target_1, _path);
            _MovePath(_path, context);
        }
        /// <summary>
        /// Moves only when no state is active or the target lies under the current state, as
        /// IsAncestorOf decides; otherwise the call does nothing.
        /// </summary>
        public void EnterState(State state, object context = null)
        {
            if (inTransition) return;
            if (State == null || State.IsAncestorOf(state))
                MoveTo(state, context);
        }
        public void ExitState(object context = null)
        {
            ExitState(State, context);
        }
        /// <summary>
        /// Exits state and every active state below it by moving to its parent; throws when state
        /// isn't active.
        /// </summary>
        public void ExitState(State state, object context = null)
        {
            if (inTransition) return;
            if (!IsIn(state)) throw new Exception("invalid exit state target: " + state.Fullname);
            MoveTo(state.UpperState, context);
        }
        /// <summary>
        /// Exits down to and including state, then enters state again; does nothing if state isn't
        /// active. Active substates below it are not re-entered.
        /// </summary>
        public void Reenter(State state, object context)
        {
            if (inTransition) return;
            if (!IsIn(state)) return;

            _path.Clear();
            // Seeding with the current state gives the path a start when state is the current
            // state, since _FindPath then adds nothing. Otherwise the seed duplicates the head,
            // which _MovePath skips.
            _path.Add(State);
            _FindPath(State, state, _path);
            _path.Add(state.UpperState);
            _path.Add(state);
            _MovePath(_path, context);
        }
        public void EnterFSM(object context = null)
        {
            if (inTransition) return;
            if (State == null)
                MoveTo(FSM.Root, context);
        }
        /// <summary>
        /// Moving to null exits every active state from the innermost outwards, then fires arrive
        /// with null.
        /// </summary>
        public void ExitFSM(object context = null)
        {
            if (inTransition) return;
            MoveTo((State)null, context);
        }
        public void MoveTo(string targetStateName, object context = null)
        {
            var state = FSM.GetState(targetStateName, true);
            MoveTo(state, context);
        }
        public void MoveToSibling(string targetStateName, object context = null)
        {
            MoveToSibling(targetStateName, false, context);
        }
        /// <summary>
        /// The sibling is looked up relative to the current state. If it is the current state,
        /// reenterSelf false makes the call a no-op. With true, ExitState first moves to the parent
        /// and the MoveTo below enters the state again, so arrive fires for the parent and then for
        /// the sibling.
        /// </summary>
        public void MoveToSibling(string targetStateName, bool reenterSelf, object context = null)
        {
            if (State == null) throw new Exception("Cannot do this while in null state");
            var siblingState = State.GetSiblingState(targetStateName, true);
            if (siblingState == State)
            {
                if (reenterSelf)
                    ExitState(context);
                else
                    return;
            }
            MoveTo(siblingState, context);
        }
        /// <summary>
        /// With no active state the name is a full name; otherwise it names a substate of the
        /// current state, and EnterState may still ignore it.
        /// </summary>
        public void EnterState(string stateName, object context = null)
        {
            State state;
            if (State == null) state = FSM.GetState(stateName, true);
            else state = State.GetSubstate(stateName, true);
            EnterState(state, context);
        }
        /// <summary>
        /// Unlike EnterState(string), this always resolves a full name.
        /// </summary>
        public void ExitState(string stateName, object context = null)
        {
            var state = FSM.GetState(stateName, true);
            ExitState(state, context);
        }
    }
}
