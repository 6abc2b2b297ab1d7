/*
 * Default IAgentScript that keeps the agent it was initialised with and forwards the state-machine
 * calls to it, so a subclass can drive its own agent directly. The callbacks are empty virtuals,
 * so a subclass overrides only those it needs.
 */
namespace Utility.FSM
{
    public class BaseAgentScript : IAgentScript
    {
        /// <summary>
        /// Set only by OnInit, which the Agent's Script setter calls on assignment. Every
        /// forwarding member below dereferences it, so an override of OnInit must call the base
        /// version.
        /// </summary>
        public Agent FSMAgent { get; protected set; }
        public virtual void OnInit(Agent agent)
        {
            FSMAgent = agent;
        }
        /// <summary>
        /// Runs after the arrived state's own script; state is null after ExitFSM.
        /// </summary>
        public virtual void OnArriveState(Agent agent, State state, object context) { }

        public virtual void OnDispose(Agent agent) { }

        /// <summary>
        /// Runs after the entered state's own script, with the new state already current.
        /// </summary>
        public virtual void OnEnterState(Agent agent, State state, object context) { }

        /// <summary>
        /// Runs after the exiting state's own script, before that state is popped.
        /// </summary>
        public virtual void OnExitState(Agent agent, State state, object context) { }

        /// <summary>
        /// state is the agent's current state after both update passes, or null when no state is
        /// active.
        /// </summary>
        public virtual void OnUpdate(Agent agent, State state, object context) { }

        public State State => FSMAgent.State;

        /// <summary>
        /// True if any state script reported the signal handled.
        /// </summary>
        public bool SendSignal(string signal, object context = null)
        {
            return FSMAgent.SendSignal(signal, context);
        }

        /// <summary>
        /// Only takes effect during the bubbling pass of a running SendSignal or Update.
        /// </summary>
        public void ConsumeSignal()
        {
            FSMAgent.ConsumeSignal();
        }

        public void Update(object context = null)
        {
            FSMAgent.Update(context);
        }

        public void MoveTo(State targetState, object context = null)
        {
            FSMAgent.MoveTo(targetState, context);
        }

        public void MoveTo(string targetStateName, object context = null)
        {
            FSMAgent.MoveTo(targetStateName, context);
        }

        public void MoveTo(State target_0, State target_1, object context)
        {
            FSMAgent.MoveTo(target_0, target_1, context);
        }

        public void Reenter(State state, object context = null)
        {
            FSMAgent.Reenter(state, context);
        }

        public void MoveToSibling(string targetStateName, object context = null)
        {
            FSMAgent.MoveToSibling(targetStateName, context);
        }

        public void MoveToSibling(string targetStateName, bool reenterSelf, object context = null)
        {
            FSMAgent.MoveToSibling(targetStateName, reenterSelf, context);
        }

        public void EnterState(State state, object context = null)
        {
            FSMAgent.EnterState(state, context);
        }

        public void EnterState(string stateName, object context = null)
        {
            FSMAgent.EnterState(stateName, context);
        }

        public void ExitState(object context = null)
        {
            FSMAgent.ExitState(context);
        }

        public void ExitState(State state, object context = null)
        {
            FSMAgent.ExitState(state, context);
        }

        public void ExitState(string stateName, object context = null)
        {
            FSMAgent.ExitState(stateName, context);
        }

        public void EnterFSM(object context = null)
        {
            FSMAgent.EnterFSM(context);
        }

        public void ExitFSM(object context = null)
        {
            FSMAgent.ExitFSM(context);
        }
    }
}
