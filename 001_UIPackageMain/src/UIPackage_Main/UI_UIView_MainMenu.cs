/*
 * Builds the full-screen main menu and routes its buttons to the game state machine and to other
 * views. ConstructFromXML binds the fields by child and transition index, then OnCreate attaches
 * the view at root size, wires clicks and roll-over sounds, and restores the last played
 * difficulty. Refresh keeps the difficulty below the ultimate-challenge level. It also enables the
 * continue and final-challenge buttons from save and statistics data. OnEnter and OnExit play the
 * show and hide transitions, cutting short the opposite one. Shortcuts and camera edge scrolling
 * are off while the menu is up and back on after it leaves.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
using UnityEngine.Events;
using System;
using DataSystem;
using UISystem;

namespace UIPackage_Main
{
    /// <summary>
    /// UI_<see cref="UI_UIView_MainMenu"/>
    /// </summary>
    public class UI_UIView_MainMenu : GLabel
    {
        public UI_Button_ContinueGame m_Btn_ContinueGame;
        public UI_Button_Start m_Btn_Start;
        public UI_Button_FinalChallenge m_Btn_FinalChallenge;
        public UI_Button_Illustration m_Btn_Illustration;
        public UI_Button_Setting m_Btn_Setting;
        public UI_Button_Credits m_Button_Credits;
        public UI_Button_Quit m_Btn_Quit;
        public GGroup m_Group;
        public UI_Panel_Illustration m_Panel_Illustration;
        public GLabel m_Panel_Credits;
        public Transition m_Transition_Hide;
        public Transition m_Transition_Show;
        public Transition m_Transition_Sustain;
        public const string URL = "ui://oky0ubd1rt4g0";

        public static UI_UIView_MainMenu CreateInstance()
        {
            return (UI_UIView_MainMenu)UIPackage.CreateObject("UIPackage_Main", "UIView_MainMenu");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Child indices follow the authored order; 9 and 10 have no field, and transitions 0
            // to 2 are bound by index below.
            m_Btn_ContinueGame = (UI_Button_ContinueGame)GetChildAt(1);
            m_Btn_Start = (UI_Button_Start)GetChildAt(2);
            m_Btn_FinalChallenge = (UI_Button_FinalChallenge)GetChildAt(3);
            m_Btn_Illustration = (UI_Button_Illustration)GetChildAt(4);
            m_Btn_Setting = (UI_Button_Setting)GetChildAt(5);
            m_Button_Credits = (UI_Button_Credits)GetChildAt(6);
            m_Btn_Quit = (UI_Button_Quit)GetChildAt(7);
            m_Group = (GGroup)GetChildAt(8);
            m_Panel_Illustration = (UI_Panel_Illustration)GetChildAt(11);
            m_Panel_Credits = (GLabel)GetChildAt(12);
            m_Transition_Hide = GetTransitionAt(0);
            m_Transition_Show = GetTransitionAt(1);
            m_Transition_Sustain = GetTransitionAt(2);

            OnCreate();
        }

        private void OnCreate()
        {
            GRoot.inst.AddChild(this);

            // MakeFullScreen sizes the view to the root now, and the Size relation keeps it
            // matched when the root is resized.
            this.MakeFullScreen();
            this.AddRelation(GRoot.inst, RelationType.Size);

            #region 绑定Button事件
            this.m_Btn_ContinueGame.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_ContinueGame);
            this.m_Btn_Start.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_Start);
            this.m_Btn_FinalChallenge.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_FinalChallenge);
            this.m_Btn_Illustration.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_Illustration);
            this.m_Btn_Setting.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_GameSetting);
            this.m_Button_Credits.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_Credits);
            this.m_Btn_Quit.m_Btn_ConcreteItem.onClick.Add(OnBtnClicked_Quit);
            this.m_Panel_Credits.onClick.Add(OnClick_Panel_Credits);

            // The left arrow passes false (one step down) and the right arrow passes true (one
            // step up).
            this.m_Btn_Start.m_Label_Difficulty.m_Btn_LeftArrow.onClick.Add((context) => OnBtnClicked_Difficulty(context, false));
            this.m_Btn_Start.m_Label_Difficulty.m_Btn_RightArrow.onClick.Add((context) => OnBtnClicked_Difficulty(context, true));

            this.m_Btn_Start.onRollOver.Add(() => SingletonBehaviour<UIManager>.Inst.PlaySound_MainMenuRollOverClip());
            this.m_Btn_FinalChallenge.onRollOver.Add(() => SingletonBehaviour<UIManager>.Inst.PlaySound_MainMenuRollOverClip());
            this.m_Btn_Setting.onRollOver.Add(() => SingletonBehaviour<UIManager>.Inst.PlaySound_MainMenuRollOverClip());
            this.m_Btn_Quit.onRollOver.Add(() => SingletonBehaviour<UIManager>.Inst.PlaySound_MainMenuRollOverClip());
            #endregion

            // Refresh, called next, clamps the restored value into the allowed range.
            Main.Game.Data.DifficultyIndex = SaveCenter.Data.PlayerData.difficulty_lastPlayed;
            Refresh();
            // The null-conditionals skip this if child "n14" is missing or is not a text field.
            this.GetChild("n14")?.asTextField?.SetVar("value", Main.GameSetting.Version).FlushVars();
        }

        private FSM_Main.Agent FSMAgent => Main.FSMAgent;

        #region On Click
        private void OnBtnClicked_ContinueGame()
        {
            FSMAgent.SendSignal(FSM_Main.Signals.LoadGame);
        }

        private void OnBtnClicked_Start()
        {
            // Only difficulty 0 asks about the tutorial. Both answers start the game and differ
            // only in enableTeach.
            if (Main.Game.Data.DifficultyIndex == 0)
            {
                SingletonBehaviour<UIManager>.Inst.ShowConfirmPopup("是否进入教学", "是", "否",
                () =>
                {
                    UISystem.UIManager.Inst.enableTeach = true;
                    FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
                },
                () =>
                {
                    UISystem.UIManager.Inst.enableTeach = false;
                    FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
                }, null, true);
            }
            else 
            {
                FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
            }
        }

        private void OnBtnClicked_FinalChallenge()
        {
            // Does nothing without an ultimate challenge. It uses that challenge's level, which
            // lies above the range Refresh allows for normal play.
            if (this.UltimateChallenge != null) 
            {
                Main.Game.Data.DifficultyIndex = this.UltimateChallenge.DifficultyLevel;
                FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
            }
        }

        private void OnBtnClicked_Difficulty(EventContext context, bool isAdd)
        {
            // The arrows sit inside the Start button, so the click is stopped here to keep it from
            // also starting the game.
            context?.StopPropagation();
            int index = Main.Game.Data.DifficultyIndex + (isAdd ? 1 : -1);
            // For example, with index 2 and the right arrow, the target is 3. The move is refused
            // if 3 is at or above the ultimate level, and otherwise it happens only if statistics
            // for 3 exist and show it unlocked.
            if (this.UltimateChallenge != null && index >= this.UltimateChallenge.DifficultyLevel)
            {
                return;
            }
            if (StatisticsManager.Get_StatisticsPerDifficulty(index, out Statistics.Statistics_PerDifficulty value) && value.unlock)
            {
                Main.Game.Data.DifficultyIndex += isAdd ? 1 : -1;
                this.Refresh();
            }
        }

        private void OnBtnClicked_Illustration(EventContext context) 
        {
            this.m_Panel_Illustration.Show();
        }

        private void OnBtnClicked_GameSetting(EventContext context) 
        {
            SingletonBehaviour<UIManager>.Inst.UIView_GameSetting.OnEnter();
            // The restart button is hidden because no game runs from the menu; closing settings
            // shows it again.
            SingletonBehaviour<UIManager>.Inst.UIView_GameSetting.m_Btn_Restart.visible = false;

            this.m_Group.visible = false;
        }

        private void OnBtnClicked_Credits(EventContext context) 
        {
            // Clicking the credits panel itself hides it again.
            SingletonBehaviour<UIManager>.Inst.HideDialogueEntry();
            this.m_Panel_Credits.visible = true;
        }

        private void OnBtnClicked_Quit(EventContext context) 
        {
            Main.Quit();
        }

        private void OnClick_Panel_Credits()
        {
            this.m_Panel_Credits.visible = false;
        }
        #endregion

        #region On Show Or On Hide
        public void OnEnter()
        {
            if (this.m_Transition_Hide.playing)
            {
                // Forcing the hide transition to complete runs its callback, which hides the view
                // and group, before this method makes them visible again.
                this.m_Transition_Hide.Stop(setToComplete:true, processCallback:true);
            }
            this.m_Transition_Show.Play();
            GRoot.inst.AddChild(this);
            this.visible = true;
            this.m_Group.visible = true;

            // Entering the menu always clears the tutorial flag; only the Start prompt sets it
            // again.
            UISystem.UIManager.Inst.enableTeach = false;

            Refresh();
            this.ChangeLogo();

            ShortcutManager.Inst.enableShortcut = false;
            Main.Game.GameCamera.enableBoundaryMovement = false;
        }

        public void OnExit()
        {
            if (this.m_Transition_Show.playing)
            {
                this.m_Transition_Show.Stop(setToComplete:true, processCallback:true);
            }
            // Visibility is cleared only when the hide transition finishes.
            this.m_Transition_Hide.Play(() =>
            {
                this.visible = false;
                this.m_Group.visible = false;
            });

            ShortcutManager.Inst.enableShortcut = true;
            Main.Game.GameCamera.enableBoundaryMovement = true;
        }
        #endregion

        #region Refresh
        private DifficultySetting UltimateChallenge => Main.Game.GameSetting.DifficultySetting_UltimateChallenge;

        public void Refresh()
        {
            // Without an ultimate challenge the limit is 6, which allows indices 0 to 5. The clamp
            // keeps the index in [0, limit-1], so a stored 9 becomes 5.
            int maxDifficultyLevel = this.UltimateChallenge?.DifficultyLevel ?? 6;

            int difficulty_current = Mathf.Clamp(Main.Game.Data.DifficultyIndex, 0, maxDifficultyLevel - 1);
            Main.Game.Data.DifficultyIndex = difficulty_current;

            this.m_Btn_Start.m_Label_Difficulty.GetTextField().SetVar("DifficultyLevel", Main.Game.Data.DifficultyIndex.ToString()).FlushVars();

            if (this.UltimateChallenge != null) 
            {
                // Left unchanged when there is no ultimate challenge; otherwise enabled only once
                // that level is unlocked.
                this.m_Btn_FinalChallenge.m_Btn_ConcreteItem.enabled = StatisticsManager.Get_PerDifficulty_unlock(this.UltimateChallenge.DifficultyLevel);
            }
            // Continue is enabled only while a saved game exists.
            this.m_Btn_ContinueGame.m_Btn_ConcreteItem.enabled = SaveCenter.SaveGameExist();
        }
        #endregion

        #region Changing
        private void ChangeLogo()
        {
            // The icon URL joins the main package with "Logo_" and the language key, so each
            // language needs its own logo item.
            icon = UISystem.UIManager.URL_Prefix + UISystem.UIManager.PackageName_Main + "/Logo_" + Main.Game.LanguageKey;
        }
        #endregion
    }
}
