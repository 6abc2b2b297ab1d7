/*
 * Non-generic IStateScript whose callbacks do nothing and whose signal handlers report signals
 * unhandled; subclasses override only what they need.
 */
namespace Utility.FSM
{
    public class BaseStateScript : IStateScript
    {
        public State FSMState { get; protected set; }

        public virtual void OnInit(State state)
        {
            // An override that skips the base call leaves FSMState null.
            FSMState = state;
        }

        public virtual void OnEnterState(State state, Agent agent, object context) { }

        public virtual void OnExitState(State state, Agent agent, object context) { }

        public virtual void OnArriveState(State state, Agent agent, object context) { }

        public virtual void OnUpdateState(State state, Agent agent, object context) { }

        public virtual void OnCaptureUpdateState(State state, Agent agent, object context) { }

        /// <summary>
        /// Returning true marks the signal handled but does not stop propagation; ConsumeSignal
        /// does that.
        /// </summary>
        public virtual bool OnSignal(string signal, State state, Agent agent, object context) => false;

        public virtual bool OnCaptureSignal(string signal, State state, Agent agent, object context) => false;
    }
}
