/*
 * Builds a two-level state machine whose states log their enter, exit and signal calls, then
 * follows one agent through it. The log shows the order of transitions and shows signals rising
 * from the current state to its parents.
 */
using System.Collections.Generic;
using Utility.FSM;
using Xunit;

namespace Game.Tests
{
    public class FsmTests
    {
        /// <summary>
        /// Records every call in the shared log. It handles only the signal named in handles, and
        /// when consume is set it also calls ConsumeSignal.
        /// </summary>
        private class LogState : BaseStateScript
        {
            public List<string> log;
            public string handles;
            public bool consume;

            public override void OnEnterState(State state, Agent agent, object context) => log.Add("enter " + state.Name);
            public override void OnExitState(State state, Agent agent, object context) => log.Add("exit " + state.Name);
            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                log.Add(signal + "@" + state.Name);
                if (signal != handles) return false;
                if (consume) agent.ConsumeSignal();
                return true;
            }
        }

        [Fact]
        public void AgentEntersMovesThroughNestedStatesAndBubblesSignals()
        {
            var log = new List<string>();
            var fsm = new FSM("Test");
            var game = fsm.AddNewState("Game", fsm.Root, new LogState { log = log, handles = "Pause", consume = true });
            var build = game.AddSubstate("Build", new LogState { log = log });
            var battle = game.AddSubstate("Battle", new LogState { log = log, handles = "Pause" });
            var agent = fsm.CreateAgent("agent");

            // EnterFSM adds nothing to the log. Entries begin when MoveTo enters Game and then
            // Build, and Fullname leaves out the root.
            agent.EnterFSM();
            agent.MoveTo(build);
            Assert.Equal("Game.Build", agent.State.Fullname);
            // Moving between siblings exits Build and enters Battle, but Game, the shared parent,
            // is neither exited nor entered.
            agent.MoveToSibling("Battle");
            Assert.Same(battle, agent.State);
            Assert.Equal(new[] { "enter Game", "enter Build", "exit Build", "enter Battle" }, log);

            log.Clear();
            // Battle handles without consuming, so Game hears it too and consumes it.
            Assert.True(agent.SendSignal("Pause"));
            // No state handles Unknown, so it reaches Game as well and SendSignal returns false.
            Assert.False(agent.SendSignal("Unknown"));
            Assert.Equal(new[] { "Pause@Battle", "Pause@Game", "Unknown@Battle", "Unknown@Game" }, log);

            agent.ExitFSM();
            // After leaving the machine, the agent has no state and every signal returns false.
            Assert.Null(agent.State);
            Assert.False(agent.SendSignal("Pause"));
        }
    }
}
