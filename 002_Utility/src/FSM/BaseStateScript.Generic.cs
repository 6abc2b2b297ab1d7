/*
 * Base for state scripts written against one agent-script type. The IStateScript callbacks are
 * implemented explicitly: each fetches the agent's script with GetScript<TAgentScript>() and
 * passes it to a typed virtual overload. The agent's script must therefore be a TAgentScript, or
 * the cast throws on the first callback.
 */
namespace Utility.FSM
{
    public class BaseStateScript<TAgentScript> : IStateScript where TAgentScript : IAgentScript
    {
        /// <summary>
        /// Set by OnInit; an override must call the base version to keep it.
        /// </summary>
        public State FSMState { get; protected set; }

        public virtual void OnInit(State state)
        {
            FSMState = state;
        }

        public virtual void OnEnterState(State state, TAgentScript agent, object context) { }

        public virtual void OnExitState(State state, TAgentScript agent, object context) { }

        public virtual void OnArriveState(State state, TAgentScript agent, object context) { }

        public virtual void OnUpdateState(State state, TAgentScript agent, object context) { }

        public virtual void OnCaptureUpdateState(State state, TAgentScript agent, object context) { }

        /// <summary>
        /// Return true to mark the signal handled. Propagation to outer states stops only when
        /// ConsumeSignal is called on the agent.
        /// </summary>
        public virtual bool OnSignal(string signal, State state, TAgentScript agent, object context) => false;

        public virtual bool OnCaptureSignal(string signal, State state, TAgentScript agent, object context) => false;

        /// <summary>
        /// Because these members are explicit, subclasses override only the typed overloads, never
        /// the Agent-typed signatures.
        /// </summary>
        void IStateScript.OnInit(State state) => OnInit(state);
        void IStateScript.OnArriveState(State state, Agent agent, object context) => OnArriveState(state, agent.GetScript<TAgentScript>(), context);
        void IStateScript.OnEnterState(State state, Agent agent, object context) => OnEnterState(state, agent.GetScript<TAgentScript>(), context);
        void IStateScript.OnExitState(State state, Agent agent, object context) => OnExitState(state, agent.GetScript<TAgentScript>(), context);
        void IStateScript.OnUpdateState(State state, Agent agent, object context) => OnUpdateState(state, agent.GetScript<TAgentScript>(), context);
        void IStateScript.OnCaptureUpdateState(State state, Agent agent, object context) => OnCaptureUpdateState(state, agent.GetScript<TAgentScript>(), context);
        bool IStateScript.OnSignal(string signal, State state, Agent agent, object context) => OnSignal(signal, state, agent.GetScript<TAgentScript>(), context);
        bool IStateScript.OnCaptureSignal(string signal, State state, Agent agent, object context) => OnCaptureSignal(signal, state, agent.GetScript<TAgentScript>(), context);
    }
}
