/*
 * Drives the top-level game flow as one hierarchical state machine. A root forwards to the main
 * menu, and a game state has construction, battle, over, win and test-level children. Construction
 * has its own sub-states for crafting, drawing cards, plugin rewards, selection, building and
 * removal. The static constructor builds the tree once, and GetAgent returns an agent script that
 * caches the Main, Game, Battle and UIManager singletons. Callers send enum members by name, each
 * state's OnSignal parses the string back, and enter and exit hooks pair UI view calls with the
 * matching game start and end calls.
 */
using System;
using UnityEngine;

using UISystem;
using Utility.FSM;
using Utility;

public static class FSM_Main
{
    /// <summary>
    /// The one machine that every GetAgent call creates agents on; it is built in the static
    /// constructor before any member of FSM_Main is used.
    /// </summary>
    static FSM fsm;

    /// <summary>
    /// State handles are static so the nested state scripts can name transition targets directly;
    /// they are assigned only during construction of the tree.
    /// </summary>
    static State s_mainmenu;
    static State s_game;
    static State s_game_construction;
    static State s_game_battle;
    static State s_game_over;
    static State s_game_win;
    static State s_game_tryEnterTestLevel;

    /// <summary>
    /// Runs once, before FSM_Main is first used, and builds root → main menu and root → game → its
    /// children.
    /// </summary>
    static FSM_Main()
    {
        fsm = new FSM("Main");

        // add root state
        fsm.Root.Script = new State_Root();

        // add main states
        s_mainmenu = fsm.AddNewState<State_MainMenu>(fsm.Root);
        s_game = fsm.AddNewState<State_Game>(fsm.Root);
            // BuildFSM reads the static s_game to attach the construction state, so s_game must
            // already be assigned on the line above.
            s_game_construction = State_Game_Construction.BuildFSM(fsm, s_game);
            s_game_battle = fsm.AddNewState<State_Game_Battle>(s_game);
            s_game_over = fsm.AddNewState<State_Game_Over>(s_game);
            s_game_win = fsm.AddNewState<State_Game_Win>(s_game);
            s_game_tryEnterTestLevel = fsm.AddNewState<State_Game_TryEnterTestLevel>(s_game);
    }

    /// <summary>
    /// Calls CreateAgent on the shared FSM under the name "MainAgent" and returns that agent's
    /// script cast as Agent.
    /// </summary>
    public static Agent GetAgent()
    {
        return fsm.CreateAgent<Agent>("MainAgent").GetScript<Agent>();
    }

    /// <summary>
    /// The per-agent script handed to every state callback; its properties have private setters, so
    /// only CacheReference assigns them.
    /// </summary>
    public class Agent : BaseAgentScript
    {
        public Main Main { get; private set; }
        public Game Game { get; private set; }
        public Game_Battle Battle { get; private set; }
        public UIManager UI { get; private set; }

        public override void OnInit(Utility.FSM.Agent agent)
        {
            base.OnInit(agent);
            CacheReference();
        }

        /// <summary>
        /// Public so the cache can be refreshed. Battle is read from Game at this moment, so a
        /// later change to Game.Battle is not seen until this runs again.
        /// </summary>
        public void CacheReference()
        {
            Main = SingletonBehaviour<Main>.Inst;
            // global:: selects the type Main rather than this class's property of the same name,
            // so Game is read from the type.
            Game = global::Main.Game;
            Battle = Game.Battle;
            UI = SingletonBehaviour<UIManager>.Inst;
        }

        /// <summary>
        /// Sends the member's name, e.g. Signals.StartLevel becomes "StartLevel". Receiving states
        /// recover it with Enum.TryParse, so the member names are the actual signal values.
        /// </summary>
        public void SendSignal(Signals signal, object context = null)
        {
            FSMAgent.SendSignal(signal.ToString(), context);

        }

        /// <summary>
        /// Same string path for construction signals. "StartBattle" exists in both enums;
        /// State_Game_Construction tries its own enum first, so that name reaches it as a
        /// construction signal.
        /// </summary>
        public void SendSignal(State_Game_Construction.Signals signal, object context = null)
        {
            FSMAgent.SendSignal(signal.ToString(), context);

        }
    }

    public class State_Root : BaseStateScript<Agent>
    {
        /// <summary>
        /// Whenever the root is arrived at, the agent goes straight on to the main menu.
        /// </summary>
        public override void OnArriveState(State state, Agent agent, object context)
        {
            agent.EnterState(s_mainmenu, null);
        }
    }

    [StateName("MainMenu")]
    public class State_MainMenu : BaseStateScript<Agent>
    {
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.UI.UIView_MainMenu.OnEnter();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_MainMenu.OnExit();
        }

        public override bool OnSignal(string signal, State state, Agent agent, object context)
        {
            // Names that fail to parse, and members such as GameOver, fall through to false.
            if(Enum.TryParse(signal, out Signals s))
            {
                switch (s)
                {
                    case Signals.StartGame:
                        agent.MoveTo(s_game, null);
                        return true;

                    // The save is loaded before the move, so it is in place before
                    // State_Game.OnEnterState calls DeleteSaveGame and then Game.OnEnter.
                    case Signals.LoadGame:
                        SaveCenter.LoadGame();
                        agent.MoveTo(s_game, null);
                        return true;
                }
            }
            return false;
        }
    }

    [StateName("Game")]
    public class State_Game : BaseStateScript<Agent>
    {
        public override void OnEnterState(State state, Agent agent, object context)
        {
            // The save file is deleted before the UI view and the game logic enter. On LoadGame,
            // this runs after SaveCenter.LoadGame.
            SaveCenter.DeleteSaveGame();

            agent.UI.UIView_Game.OnEnter();
            agent.Game.OnEnter();
        }

        public override void OnArriveState(State state, Agent agent, object context)
        {
            agent.Game.OnStart();
        }

        /// <summary>
        /// Exit mirrors enter: the UI view exits before the game logic.
        /// </summary>
        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.OnExit();
            agent.Game.OnExit();
        }

        public override void OnCaptureUpdateState(State state, Agent agent, object context)
        {
            agent.Game.Update_Captured();
        }

        public override void OnUpdateState(State state, Agent agent, object context)
        {
            agent.Game.Update();
        }

        /// <summary>
        /// Every branch returns false, including those that move the agent. Each two-argument
        /// MoveTo passes the target's parent first: StartLevel gives (s_game, s_game_construction),
        /// and StartGame gives (root, s_game).
        /// </summary>
        public override bool OnSignal(string signal, State state, Agent agent, object context)
        {
            if(Enum.TryParse(signal, out Signals s))
            {
                switch (s)
                {
                    case Signals.StartGame:
                        agent.MoveTo(s_game.UpperState, s_game, null);
                        break;

                    case Signals.StartLevel:
                        agent.MoveTo(s_game_construction.UpperState, s_game_construction, null);
                        break;

                    case Signals.GameOver:
                        agent.MoveTo(s_game_over.UpperState, s_game_over, null);
                        break;

                    case Signals.GameWin:
                        agent.MoveTo(s_game_win.UpperState, s_game_win, null);
                        break;

                    case Signals.TryEnterTestLevel:
                        agent.MoveTo(s_game_tryEnterTestLevel.UpperState, s_game_tryEnterTestLevel, null);
                        break;

                    case Signals.MainMenu:
                        agent.MoveTo(s_mainmenu, null);
                        break;
                    
                    default:
                        break;
                }
            }
            return false;
        }
    }

    [StateName("Construction")]
    public class State_Game_Construction : BaseStateScript<Agent>
    {
        /// <summary>
        /// Handles for construction's sub-states, assigned by BuildFSM and used by the nested
        /// scripts as transition targets.
        /// </summary>
        public static State s_construction;
        public static State s_craftTable;
        public static State s_drawCard;
        public static State s_craftTableAndDrawCard;
        public static State s_systemPluginReward;
        public static State s_selectBuilding;
        public static State s_build;
        public static State s_remove;

        /// <summary>
        /// Adds the construction state under s_game and all seven sub-states directly under it,
        /// then returns the construction state, which the caller stores as s_game_construction.
        /// </summary>
        public static State BuildFSM(FSM fsm, State rootState)
        {
            s_construction = fsm.AddNewState<State_Game_Construction>(s_game);
                s_craftTable = fsm.AddNewState<State_CraftTable>(s_construction);
                s_drawCard = fsm.AddNewState<State_DrawCard>(s_construction);
                s_craftTableAndDrawCard = fsm.AddNewState<State_CraftTableAndDrawCard>(s_construction);
                s_systemPluginReward = fsm.AddNewState<State_SystemPluginReward>(s_construction);

            s_selectBuilding = fsm.AddNewState<State_SelectBuilding>(s_construction);
            s_build = fsm.AddNewState<State_Build>(s_construction);
            s_remove = fsm.AddNewState<State_Remove>(s_construction);

            return s_construction;
        }

        /// <summary>
        /// Inside this class and its nested classes, the bare name Signals means this enum, not
        /// FSM_Main.Signals.
        /// </summary>
        public enum Signals
        {
            StartBattle, CraftTable, DrawCard, Build, ToggleRemove, Rotate, ClickedOnScene, Cancel, Success
        }

        /// <summary>
        /// The UI view enters before Construction.Start; exit reverses the order.
        /// </summary>
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game_Construction.OnEnter();
            agent.Game.Construction.Start();
        }

        /// <summary>
        /// Example: with EnableSystemPlugins true and SystemPluginRewardCount 2, the agent moves to
        /// the plugin reward sub-state. With a count of 0, or with plugins disabled, it stays. The
        /// handful-items panel is refreshed in both cases.
        /// </summary>
        public override void OnArriveState(State state, Agent agent, object context)
        {
            if(agent.Game.PerDifficultySetting.DifficultySetting.EnableSystemPlugins)
            {
                if(agent.Game.Data.SystemPluginRewardCount > 0)
                {
                    agent.MoveTo(s_systemPluginReward, null);
                }
            }

            agent.UI.UIView_Game_Construction.Update_UIPanel_HandfulItems();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game_Construction.OnExit();
            agent.Game.Construction.End();
        }

        public override void OnUpdateState(State state, Agent agent, object context)
        {
            agent.Game.Construction.Update();
        }

        public override bool OnSignal(string signal, State state, Agent agent, object context)
        {
            // FSM_Main.Signals is tried only when this parse fails. Rotate and Success are not
            // handled here and return false.
            if(Enum.TryParse(signal, out Signals s))
            {
                switch (s)
                {
                    case Signals.StartBattle:
                        // Returns true even when CanStartBattle refuses, so a refused start ends
                        // here with no move.
                        if(agent.Game.Construction.CanStartBattle())
                        {
                            agent.MoveTo(s_game_battle, null);
                        }
                        return true;

                    case Signals.CraftTable:
                        agent.MoveTo(s_craftTable, null);
                        return true;

                    case Signals.DrawCard:
                        agent.MoveTo(s_drawCard, null);
                        return true;

                    // context carries the item to build and reaches State_Build.OnEnterState,
                    // which casts it to IBuildableSetting; a non-null value of any other type
                    // throws InvalidCastException there.
                    case Signals.Build:
                        agent.MoveTo(s_game_construction, s_build, context);
                        return true;

                    case Signals.ToggleRemove:
                        agent.MoveTo(s_remove, null);
                        return true;

                    case Signals.Cancel:
                        agent.MoveTo(s_construction, null);
                        return true;

                    case Signals.ClickedOnScene:
                        // Acts only while the agent's current State is this construction state
                        // itself, not one of its sub-states.
                        if(agent.State == state)
                        {
                            if(agent.Game.Construction.TrySelectBuilding())
                            {
                                agent.MoveTo(s_selectBuilding, null);
                            }
                        }
                        return true;
                }
            }
            else if(Enum.TryParse(signal, out FSM_Main.Signals s1))
            {
                switch(s1)
                {
                    // Only saves here; the move to the main menu is written in
                    // State_Game.OnSignal.
                    case FSM_Main.Signals.MainMenu:
                        SaveCenter.SaveGame();
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Craft-table toggle. DrawCard opens both panels through the combined state, and a second
        /// CraftTable or a Cancel returns to s_construction. Each handled case calls ConsumeSignal
        /// before moving, and every case returns false.
        /// </summary>
        public class State_CraftTable : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.ShowUI_CraftTable();
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.HideUI_CraftTable();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch(s)
                    {
                        case Signals.DrawCard:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_craftTableAndDrawCard, null);
                            break;

                        case Signals.CraftTable:
                        case Signals.Cancel:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_construction, null);
                            break;
                    }
                }
                return false;
            }
        }

        public class State_DrawCard : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                // Supply_TryInit(false) runs before the draw-card panel is shown. From here,
                // CraftTable adds the craft table through the combined state, and Success or
                // Cancel return to s_construction.
                agent.Game.Construction.Supply_TryInit(false);
                agent.UI.UIView_Game_Construction.ShowUI_DrawCard();
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.HideUI_DrawCard();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        case Signals.CraftTable:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_craftTableAndDrawCard, null);
                            break;

                        case Signals.Success:
                        case Signals.Cancel:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_construction, null);
                            break;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Both panels are open. Trace: CraftTable → s_craftTable, then DrawCard → this state, then
        /// CraftTable → s_drawCard, which closes only the craft table. Exit hides the panels in the
        /// reverse of their showing order.
        /// </summary>
        public class State_CraftTableAndDrawCard : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                agent.Game.Construction.Supply_TryInit(false);
                agent.UI.UIView_Game_Construction.ShowUI_DrawCard();
                agent.UI.UIView_Game_Construction.ShowUI_CraftTable();
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.HideUI_CraftTable();
                agent.UI.UIView_Game_Construction.HideUI_DrawCard();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        case Signals.CraftTable:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_drawCard, null);
                            break;

                        case Signals.Success:
                            // Success closes the draw-card panel and keeps the craft table open;
                            // unlike the other cases, it does not call ConsumeSignal.
                            agent.MoveTo(State_Game_Construction.s_craftTable, null);
                            break;

                        case Signals.Cancel:
                            agent.ConsumeSignal();
                            agent.MoveTo(State_Game_Construction.s_construction, null);
                            break;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Entered from State_Game_Construction.OnArriveState while rewards are pending. The panel
        /// is shown before Plugin_Init, and on exit Plugin_Clear runs before the panel is hidden.
        /// </summary>
        public class State_SystemPluginReward : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.ShowUI_PluginReward();
                agent.Game.Construction.Plugin_Init();
            }

            public override void OnArriveState(State state, Agent agent, object context)
            {
                agent.Game.Construction.Plugin_CheckHasReward();
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.Game.Construction.Plugin_Clear();
                agent.UI.UIView_Game_Construction.HideUI_PluginReward();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        // Success leaves through ExitState. The other listed signals are passed to
                        // ConsumeSignal with no transition while the reward panel is open.
                        case Signals.Success:
                            agent.ExitState();
                            return true;

                        case Signals.DrawCard:
                        case Signals.Build:
                        case Signals.ToggleRemove:
                        case Signals.ClickedOnScene:
                        case Signals.Cancel:
                            agent.ConsumeSignal();
                            break;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Entered when TrySelectBuilding succeeds in construction; exit hides the panel before
        /// ClearSelection.
        /// </summary>
        public class State_SelectBuilding : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.ShowUI_Building(agent.Game.Construction.SelectedBuilding);
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.UI.UIView_Game_Construction.HideUI_Building();
                agent.Game.Construction.ClearSelection();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        // Rotate is accepted and does nothing in this state.
                        case Signals.Rotate:
                            return true;

                        case Signals.Success:
                            agent.ExitState();
                            return true;

                        // A new click reselects without leaving the state and refreshes the panel;
                        // if TrySelectBuilding fails, the previous panel stays.
                        case Signals.ClickedOnScene:
                            if(agent.State == state)
                            {
                                if(agent.Game.Construction.TrySelectBuilding())
                                {
                                    agent.UI.UIView_Game_Construction.ShowUI_Building(agent.Game.Construction.SelectedBuilding);
                                }
                            }
                            return true;
                    }
                }
                return false;
            }
        }

        public class State_Build : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                // The context from the Build signal is hard-cast, so a null context reaches
                // Build_Start as null.
                agent.Game.Construction.Build_Start((IBuildableSetting)context);
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                agent.Game.Construction.Build_End();

                agent.UI.UIView_Game_Construction.UIItems.Deselect();
            }

            public override void OnUpdateState(State state, Agent agent, object context)
            {
                agent.Game.Construction.Build_Update();
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        case Signals.Rotate:
                            return true;

                        // A failed placement returns true and leaves building active. After a
                        // success, CanContinueSelect decides: another setting restarts Build_Start
                        // without leaving the state; otherwise the signal is consumed and the
                        // state exits.
                        case Signals.ClickedOnScene:
                            if(agent.Game.Construction.Build_TryPlace())
                            {
                                if(agent.UI.UIView_Game_Construction.UIItems.CanContinueSelect(out var buildableSetting))
                                {
                                    agent.Game.Construction.Build_Start(buildableSetting);
                                }
                                //自动退出或continue当前建造模式
                                else
                                {
                                    //auto cancel building when there is no building item left
                                    agent.ConsumeSignal();
                                    agent.ExitState();
                                }
                            }
                            return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// The inRemoveState flag is set on enter and cleared on exit, after ResetRemoveMode.
        /// </summary>
        public class State_Remove : BaseStateScript<Agent>
        {
            public override void OnEnterState(State state, Agent agent, object context)
            {
                UISystem.UIManager.Inst.PlaySound_ButtonDown();
                UISystem.UIManager.Inst.inRemoveState = true;
            }

            public override void OnExitState(State state, Agent agent, object context)
            {
                UISystem.UIManager.Inst.PlaySound_ButtonUp();
                agent.UI.UIView_Game_Construction.ResetRemoveMode();
                UISystem.UIManager.Inst.inRemoveState = false;
            }

            public override bool OnSignal(string signal, State state, Agent agent, object context)
            {
                if(Enum.TryParse(signal, out Signals s))
                {
                    switch (s)
                    {
                        // A second ToggleRemove leaves remove mode. Each scene click tries one
                        // removal and stays in the state.
                        case Signals.ToggleRemove:
                            agent.ConsumeSignal();
                            agent.ExitState();
                            return true;

                        case Signals.ClickedOnScene:
                            agent.Game.Construction.TryRemove();
                            return true;
                    }
                }
                return false;
            }
        }
    }

    [StateName("Battle")]
    public class State_Game_Battle : BaseStateScript<Agent>
    {
        /// <summary>
        /// Start_Battle runs before the battle UI enters; on exit the battle ends before the UI
        /// exits.
        /// </summary>
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.Game.Start_Battle();
            agent.UI.UIView_Game_Battle.OnEnter();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.Game.End_Battle();
            agent.UI.UIView_Game_Battle.OnExit();
        }

        public override void OnUpdateState(State state, Agent agent, object context)
        {
            agent.Game.Update_Battle();
        }

        public override bool OnSignal(string signal, State state, Agent agent, object context)
        {
            Enum.TryParse(signal, out Signals s);
            return false;
        }
    }

    [StateName("Over")]
    public class State_Game_Over : BaseStateScript<Agent>
    {
        /// <summary>
        /// The panel is shown before OnEnterGameOver; exit hides it before OnExitGameOver.
        /// </summary>
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.ShowPanel_GameOver(true);
            agent.Game.OnEnterGameOver();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.ShowPanel_GameOver(false);
            agent.Game.OnExitGameOver();
        }
    }

    /// <summary>
    /// Only shows and hides a panel; the agent leaves through the transitions in
    /// State_Game.OnSignal.
    /// </summary>
    [StateName("GameWin")]
    public class State_Game_Win : BaseStateScript<Agent>
    {
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.ShowPanel_GameWin();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.HidePanel_GameWin();
        }
    }

    [StateName("GameTryEnterTestLevel")]
    public class State_Game_TryEnterTestLevel : BaseStateScript<Agent>
    {
        public override void OnEnterState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.ShowPanel_TryEnterTestLevel();
        }

        public override void OnExitState(State state, Agent agent, object context)
        {
            agent.UI.UIView_Game.HidePanel_TryEnterTestLevel();
        }
    }

    /// <summary>
    /// Sent as strings, so renaming a member changes the signal value and every sender and TryParse
    /// site must agree. StartBattle also appears in State_Game_Construction.Signals.
    /// </summary>
    public enum Signals
    {
        MainMenu, StartGame, LoadGame, StartBattle, StartLevel, GameOver, GameWin, TryEnterTestLevel
    }
}
