/*
 * Callback interfaces for the FSM agent and its states. IAgentScript hooks an Agent's init,
 * dispose, state enter, exit, arrive and update. IStateScript hooks the same moments from the
 * State's side and adds capture variants and bool-returning signal handlers. Both receive the
 * Agent, the State and an untyped context object.
 */
namespace Utility.FSM
{
    #region Agent Script
    public interface IAgentScript
    {
        void OnInit(Agent agent);
        void OnDispose(Agent agent);
        void OnEnterState(Agent agent, State state, object context);
        void OnExitState(Agent agent, State state, object context);
        void OnArriveState(Agent agent, State state, object context);
        void OnUpdate(Agent agent, State state, object context);
    }
    #endregion

    #region State Script
    public interface IStateScript
    {
        void OnInit(State state);
        void OnEnterState(State state, Agent agent, object context);
        void OnExitState(State state, Agent agent, object context);
        void OnArriveState(State state, Agent agent, object context);
        void OnUpdateState(State state, Agent agent, object context);

        void OnCaptureUpdateState(State state, Agent agent, object context);

        bool OnSignal(string signal, State state, Agent agent, object context);
        bool OnCaptureSignal(string signal, State state, Agent agent, object context);
    }
    #endregion
}
