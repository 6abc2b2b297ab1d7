/*
 * Builds and drives the full-screen HUD for the construction phase as a FairyGUI component.
 * ConstructFromXML binds controllers, children and transitions by index and then calls OnCreate,
 * which attaches the view to GRoot and wires button, rollover and stage-wide input handlers.
 * OnUpdate re-derives visibility, enabled state and labels from Main.Game data and UIManager
 * toggles every frame, so those properties only ever reflect the latest game state. Most button
 * handlers first call Build_End on the construction object, then either send a signal to the FSM
 * agent or call a game-side Try method. Panels opened from here track their own is_*_Visible
 * flags. Starting a battle first runs the LootAnim coroutine and only calls StartBattle from its
 * completion callback.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Collections;
using System;
using System.Linq;
using DataSystem;
using Utility.DataSystem;
using BuildingSystem;
using Utility.PoolSystem;
using UnityEngine;
using UISystem;
using static FSM_Main;
using Fields;

namespace UIPackage_Main
{
    public partial class UI_UIView_Game_Construction : GComponent
    {
        /// <summary>
        /// ConstructFromXML fills these fields from controller, child and transition indices, so
        /// the order of children in the package layout must match those indices; a mismatch shows
        /// up as an InvalidCastException there.
        /// </summary>
        public Controller m_Controller_CraftTable;
        public Controller m_Controller_Construction;
        public UI_UIPanel_Backpack m_UIPanel_Backpack;
        public UI_UIPanel_CraftTable m_UIPanel_CraftTable;
        public GButton m_Btn_CraftTable;
        public GGroup m_Left;
        public UI_UIPanel_SystemPlugin m_UIPanel_SystemPlugin;
        public UI_UIPanel_DrawCard m_UIPanel_DrawCard;
        public UI_UIPanel_SystemPluginReward m_UIPanel_SystemPluginReward;
        public UI_UIPanel_Building m_UIPanel_Building;
        public UI_UIPanel_BossDebut m_UIPanel_BossDebut;
        public GGroup m_Center;
        public UI_UIPanel_LevelArrivalNotification m_UIPanel_LevelArrivalNotification;
        public GButton m_Btn_Remove;
        public GButton m_Btn_BuyGround;
        public GGroup m_Right;
        public UI_Button_SupplyCount m_Button_SupplyCount;
        public UI_Component_RightCorner m_Component_RightCorner;
        public UI_Button_DrawCard m_Btn_DrawCard;
        public UI_Label_UpgradeSupplyLevelCost m_Label_UpgradeSupplyLevelCost;
        public GGraph m_Imposter_Btn_UpgradeSupplyLevel;
        public UI_Button_UpgradeSupplyLevel m_Btn_UpgradeSupplyLevel;
        public UI_UIPanel_DropLevel m_UIPanel_DropLevel;
        public GButton m_Button_SupplyLevel;
        public UI_Button_StartBattle m_Btn_StartBattle;
        public UI_Component_GainChip m_Component_GainChip;
        public GGroup m_Bottom_3;
        public UI_Button_Backpack m_Button_Backpack;
        public GButton m_Button_SystemPlugin;
        public GGroup m_Bottom_1;
        public GButton m_Button_LeftArrow;
        public GButton m_Button_RightArrow;
        public UI_UIPanel_HandfulItems m_UIPanel_Items;
        public GGroup m_Bottom_2;
        public Transition m_Transition_CraftTableShow;
        public Transition m_Transition_CraftTableHide;
        public Transition m_Transition_Bottom1_2Hide;
        public Transition m_Transition_Bottom1_2Show;
        public Transition m_Transition_Bottom1Show;
        public Transition m_Transition_Bottom2Show;
        public Transition m_Transition_LevelArrivalNotification;
        public Transition m_Transition_Reset;
        public Transition m_Transition_Reset_Bottom1_2;
        public Transition m_Transition_Reset_Bottom1;
        public Transition m_Transition_Reset_Bottom2;
        public const string URL = "ui://oky0ubd1lv1t5";
        public static UI_UIView_Game_Construction CreateInstance()
        {
            // Creating the object through the package runs ConstructFromXML, which in turn calls
            // OnCreate, so a new instance is added to GRoot straight away.
            return (UI_UIView_Game_Construction)UIPackage.CreateObject("UIPackage_Main", "UIView_Game_Construction");
        }

        /// <summary>
        /// Third condition of the Start Battle enabled check in OnUpdate. LootAnim clears it so the
        /// per-frame update cannot re-enable the button mid-animation; only OnEnter sets it back to
        /// true.
        /// </summary>
        bool toggleBtn_StartBattleInternal = true;

        public UI_UIView_Game_Construction()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            // The base call must come first, because the controllers, children and transitions
            // looked up below only exist after it has parsed the XML.
            base.ConstructFromXML(xml);

            m_Controller_CraftTable = GetControllerAt(0);
            m_Controller_Construction = GetControllerAt(1);
            m_UIPanel_Backpack = (UI_UIPanel_Backpack)GetChildAt(0);
            m_UIPanel_CraftTable = (UI_UIPanel_CraftTable)GetChildAt(1);
            m_Btn_CraftTable = (GButton)GetChildAt(2);
            m_Left = (GGroup)GetChildAt(3);
            m_UIPanel_SystemPlugin = (UI_UIPanel_SystemPlugin)GetChildAt(4);
            m_UIPanel_DrawCard = (UI_UIPanel_DrawCard)GetChildAt(5);
            m_UIPanel_SystemPluginReward = (UI_UIPanel_SystemPluginReward)GetChildAt(6);
            m_UIPanel_Building = (UI_UIPanel_Building)GetChildAt(7);
            m_UIPanel_BossDebut = (UI_UIPanel_BossDebut)GetChildAt(8);
            m_Center = (GGroup)GetChildAt(9);
            m_UIPanel_LevelArrivalNotification = (UI_UIPanel_LevelArrivalNotification)GetChildAt(10);
            m_Btn_Remove = (GButton)GetChildAt(11);
            m_Btn_BuyGround = (GButton)GetChildAt(12);
            m_Right = (GGroup)GetChildAt(13);
            m_Button_SupplyCount = (UI_Button_SupplyCount)GetChildAt(14);
            m_Component_RightCorner = (UI_Component_RightCorner)GetChildAt(15);
            m_Btn_DrawCard = (UI_Button_DrawCard)GetChildAt(16);
            m_Label_UpgradeSupplyLevelCost = (UI_Label_UpgradeSupplyLevelCost)GetChildAt(17);
            m_Imposter_Btn_UpgradeSupplyLevel = (GGraph)GetChildAt(18);
            m_Btn_UpgradeSupplyLevel = (UI_Button_UpgradeSupplyLevel)GetChildAt(19);
            m_UIPanel_DropLevel = (UI_UIPanel_DropLevel)GetChildAt(20);
            m_Button_SupplyLevel = (GButton)GetChildAt(21);
            m_Btn_StartBattle = (UI_Button_StartBattle)GetChildAt(23);
            m_Component_GainChip = (UI_Component_GainChip)GetChildAt(24);
            m_Bottom_3 = (GGroup)GetChildAt(25);
            m_Button_Backpack = (UI_Button_Backpack)GetChildAt(27);
            m_Button_SystemPlugin = (GButton)GetChildAt(28);
            m_Bottom_1 = (GGroup)GetChildAt(29);
            m_Button_LeftArrow = (GButton)GetChildAt(33);
            m_Button_RightArrow = (GButton)GetChildAt(34);
            m_UIPanel_Items = (UI_UIPanel_HandfulItems)GetChildAt(35);
            m_Bottom_2 = (GGroup)GetChildAt(36);
            m_Transition_CraftTableShow = GetTransitionAt(0);
            m_Transition_CraftTableHide = GetTransitionAt(1);
            m_Transition_Bottom1_2Hide = GetTransitionAt(2);
            m_Transition_Bottom1_2Show = GetTransitionAt(3);
            m_Transition_Bottom1Show = GetTransitionAt(4);
            m_Transition_Bottom2Show = GetTransitionAt(5);
            m_Transition_LevelArrivalNotification = GetTransitionAt(6);
            m_Transition_Reset = GetTransitionAt(7);
            m_Transition_Reset_Bottom1_2 = GetTransitionAt(8);
            m_Transition_Reset_Bottom1 = GetTransitionAt(9);
            m_Transition_Reset_Bottom2 = GetTransitionAt(10);
            // Runs last because the handlers it registers and the visibility it sets use the
            // fields assigned above.
            OnCreate();
        }

        void OnCreate()
        {
            // The view adds itself to the root; the Size relation keeps it full screen when GRoot
            // is resized later.
            GRoot.inst.AddChild(this);
            this.MakeFullScreen();
            this.AddRelation(GRoot.inst, RelationType.Size);

            // Only these three panels are hidden here. Backpack and SystemPlugin visibility is
            // instead recomputed each frame in OnUpdate.
            m_UIPanel_Building.visible = false;
            m_UIPanel_DrawCard.visible = false;
            m_UIPanel_SystemPluginReward.visible = false;

            m_Btn_DrawCard.onClick.Add(OnClicked_Btn_DrawCards);
            m_Btn_UpgradeSupplyLevel.onClick.Add(OnClicked_Btn_UpgradeDrawCard);
            m_Btn_StartBattle.onClick.Add(OnClicked_Btn_StartBattle);
            m_Btn_Remove.onClick.Add(OnClicked_Btn_Remove);
            m_Btn_CraftTable.onClick.Add(OnClicked_Btn_CraftTable);
            m_Btn_BuyGround.onClick.Add(OnClicked_Btn_PurchaseGround);

            m_Button_Backpack.onClick.Add(OnClicked_Btn_Backpack);
            m_Button_SystemPlugin.onClick.Add(OnClicked_Btn_SystemPlugin);
            m_Button_SupplyCount.onClick.Add(OnClicked_Btn_SupplyCount);
            m_Button_LeftArrow.onClick.Add(OnClicked_LeftArrow);
            m_Button_RightArrow.onClick.Add(OnClicked_RightArrow);

            m_UIPanel_CraftTable.onClick.Add(OnClicked_UIPanel_CraftTable);
            m_UIPanel_Backpack.onClick.Add(OnClicked_UIPanel_Backpack);
            m_UIPanel_SystemPlugin.onClick.Add(OnClicked_UIPanel_SystemPlugin);
            m_UIPanel_SystemPluginReward.onClick.Add(OnClicked_UIPanel_PluginReward);

            m_Btn_DrawCard.onRollOver.Add(ShowSupplyWeight);
            m_Button_SupplyLevel.onRollOver.Add(ShowSupplyWeight);
            m_Btn_UpgradeSupplyLevel.onRollOver.Add(ShowDeltaSupplyWeight);
            m_Imposter_Btn_UpgradeSupplyLevel.onRollOver.Add(ShowDeltaSupplyWeight);

            m_Btn_CraftTable.onRollOver.Add(OnRollOver_Btn_CraftTable);
            m_Btn_StartBattle.onRollOver.Add(OnRollOver_Btn_StartBattle);
            m_UIPanel_DropLevel.onRollOver.Add(OnRollOver_Panel_DropLevel);

            // These two roll-outs also cancel delayed events, because ShowSupplyWeight schedules
            // one through InvokeDelayEvent. The upgrade roll-outs below only hide the tooltip,
            // since ShowDeltaSupplyWeight schedules none.
            m_Btn_DrawCard.onRollOut.Add((context) =>
            {
                GRoot.inst.HideTooltips();
                SingletonBehaviour<UIManager>.Inst.CancelAllDelayEvent();
            });
            m_Button_SupplyLevel.onRollOut.Add((context) =>
            {
                GRoot.inst.HideTooltips();
                SingletonBehaviour<UIManager>.Inst.CancelAllDelayEvent();
            });
            m_Btn_UpgradeSupplyLevel.onRollOut.Add((context) =>
            {
                GRoot.inst.HideTooltips();
            });
            m_Imposter_Btn_UpgradeSupplyLevel.onRollOut.Add((context) =>
            {
                GRoot.inst.HideTooltips();
            });

            // The method group binds to the UIManager instance that exists when OnCreate runs, not
            // to whatever Inst returns later.
            m_Btn_CraftTable.onRollOut.Add(SingletonBehaviour<UIManager>.Inst.CancelAllDelayEvent);
            m_Btn_StartBattle.onRollOut.Add(SingletonBehaviour<UIManager>.Inst.CancelAllDelayEvent);
            // Clears the flag that OnRollOver_Panel_DropLevel sets, so the two always pair up on
            // enter and leave.
            m_UIPanel_DropLevel.onRollOut.Add(context =>
            {
                SingletonBehaviour<UIManager>.Inst.CancelAllDelayEvent();
                SingletonBehaviour<UIManager>.Inst.hasMouseRollOverDropLevel = false;
            });

            // These stage handlers fire for every key press and click, even while this view is
            // hidden, so each one checks this.visible itself. Dispose removes them.
            Stage.inst.onKeyDown.Add(OnKeyDown_Stage);
            Stage.inst.onClick.Add(OnClicked_Stage);
            Stage.inst.onRightClick.Add(OnRightClicked_Stage);
        }

        #region Shortcuts
        private Agent FSMAgent => Main.FSMAgent;
        private Game Game => Main.Game;
        #endregion

        // Variables
        #region Atomic UI

        public UI_UIPanel_HandfulItems UIItems => m_UIPanel_Items;
        UI_UIPanel_SupplyInfo _popup_SupplyInfo;
        /// <summary>
        /// Created lazily on first access and then reused. ShowSupplyWeight and
        /// ShowDeltaSupplyWeight share this single popup, so each must reset all bar fields it
        /// touches.
        /// </summary>
        public UI_UIPanel_SupplyInfo _Popup_SupplyInfo => _popup_SupplyInfo ??= UIPackage.CreateObject(UIManager.PackageName_Main, "UIPanel_SupplyInfo") as UI_UIPanel_SupplyInfo;

        UI_Item_Handful_Amplify _popup_Item_Handful_Amplify;
        public UI_Item_Handful_Amplify _Popup_Item_Handful_Amplify => _popup_Item_Handful_Amplify ??= UIPackage.CreateObject(UIManager.PackageName_Main, "Item_Handful_Amplify") as UI_Item_Handful_Amplify;

        #endregion

        // Methods
        #region Patterns
        public void ResetRemoveMode()
        {
            // Only changes the button's selected state. Unlike a click, it sends no ToggleRemove
            // signal to the FSM.
            m_Btn_Remove.selected = false;
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();

            // Without these removals the stage would keep calling handlers on a disposed view.
            Stage.inst.onKeyDown.Remove(OnKeyDown_Stage);
            Stage.inst.onClick.Remove(OnClicked_Stage);
            Stage.inst.onRightClick.Remove(OnRightClicked_Stage);
        }

        #region Monobehaviour Methods
        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Until game data and a level setting exist, nothing is refreshed and the controls
            // keep their last state.
            if (Main.Game?.Data?.LevelSetting == null) return;

            // Both the view's own flag and the UIManager toggle must be true. Because this runs
            // every frame, setting visible anywhere else only lasts until the next update.
            m_UIPanel_Backpack.visible = is_Backpack_Visible && UIManager.Inst.toggleUIPanel_Backpack;
            m_UIPanel_SystemPlugin.visible = is_SystemPlugin_Visible && UIManager.Inst.toggleUIPanel_SystemPlugin;

            // The button needs the level to allow buying plus both toggles. The cost is pushed
            // into the text template's "count" variable every frame.
            m_Btn_BuyGround.visible = Main.Game.Data.LevelSetting.CanBuyGround && UIManager.Inst.toggleBtn_BuyGround_Tutorial && UIManager.Inst.toggleBtn_BuyGround_SystemPlugin;
            m_Btn_BuyGround.GetTextField().SetVar("count", Game.PurchaseGround_GetCost().ToString()).FlushVars();

            // Notification controller page 1 is shown while Supply_FlipDone is true, otherwise
            // page 0.
            UIManager.Inst.UIView_Game_Construction.m_Btn_DrawCard.m_Controller_Notification.selectedIndex = Main.Game.Construction.Supply_FlipDone ? 1 : 0;

            // Drawing needs at least one supply and the context flag Game_CannotDrawCard unset; a
            // count of 0 disables the button.
            m_Btn_DrawCard.enabled = Game.Data.SupplyCount > 0 && !Main.Game.Context.GetValue(Fields.F_Game.Game_CannotDrawCard).AsBool();
            m_Button_SupplyLevel.text = Game.Data.SupplyLevel.ToString();
            // The count is not refreshed while the tear-off transition plays, so the old number
            // stays on screen until the animation ends.
            if (!m_Button_SupplyCount.m_Transition_TearOff.playing)
                m_Button_SupplyCount.GetTextField().SetVar("count", Game.Data.SupplyCount.ToString()).FlushVars();
            m_Label_UpgradeSupplyLevelCost.text = Game.Data.SupplyLevelSetting.UpgradeCost.ToString();
            // Colour page 0 means unaffordable. For example, cost 5 against currency 3 gives 0,
            // and cost 3 against currency 3 gives 1.
            m_Label_UpgradeSupplyLevelCost.m_Controller_Color.selectedIndex = (Game.Data.SupplyLevelSetting.UpgradeCost > Game.Data.Currency) ? 0 : 1;
            // The button only appears when the level is not at maximum, the cost is affordable and
            // the UIManager toggle allows it.
            m_Btn_UpgradeSupplyLevel.visible = !(Game.Data.IsAtMaxSupplyLevel) && Game.Data.SupplyLevelSetting.UpgradeCost <= Game.Data.Currency && UIManager.Inst.toggleBtn_UpgradeSupplyLevel;
            // The external toggle and the internal one are kept apart, so LootAnim can lock the
            // button without touching UIManager state.
            m_Btn_StartBattle.enabled = Game.Construction.CanStartBattle() && UIManager.Inst.toggleBtn_StartBattle && toggleBtn_StartBattleInternal;

            m_UIPanel_DropLevel.Update();
        }
        #endregion

        /// <summary>
        /// Undoes what LootAnim leaves behind: the internal toggle, the hidden chip image and the
        /// drop-level selection. It then refreshes monster info and plays the arrival notification
        /// for the new level.
        /// </summary>
        public void OnEnter()
        {
            toggleBtn_StartBattleInternal = true;
            m_Component_GainChip.m_Image_Chip.alpha = 1;
            m_UIPanel_DropLevel.m_GlList_AnimTop.ClearSelection();
            UIManager.Inst.UIView_Game.m_UIPanel_MonsterInfo.Refresh();
            UIManager.Inst.UIView_Game.ChangeMonsterInfoExclamationState((int)UI_ExclamationMarkState.State.Exclamation);
            SetLevelArrivalNotification();
        }

        public void OnExit()
        {
            var difficultyLevel = Main.Game.DifficultyLevel;
        }

        #region Button Event(UIView Construction)
        /// <summary>
        /// Runs as the onComplete callback of LootAnim, not directly from the click. Build mode is
        /// ended before the game is asked to start.
        /// </summary>
        void StartBattle()
        {
            Main.Game.Construction.Build_End();

            Game.Construction.TryStartGame();
            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnClick_Btn_StartBattle);
        }

        /// <summary>
        /// Loot gain is the first queued level's LootLevelReward plus a bonus of FastForwardCounter
        /// + 1, which is dropped to 0 once a card has been drawn this level. Example: a reward of
        /// 2, no draw yet and a counter of 1 give 2 + 2 = 4. With an empty queue the base is 0.
        /// </summary>
        public void OnClicked_Btn_StartBattle()
        {
            var firstLevelSetting = Main.Game.Data.LevelQueue.FirstOrDefault();
            int baseCount = 0;
            if (firstLevelSetting != null)
            {
                baseCount = firstLevelSetting.LootLevelReward;
            }
            int runeCount = StatisticsManager.HasDrawnCardInCurrentLevel ? 0 : (Main.Game.Data.FastForwardCounter + 1);
            int toGainCount = (baseCount + runeCount);

            // The sweep starts at cell 9 and runs down to the current LootLevel.
            int FlipCardCount = 9;
            // The coroutine is hosted by the UIManager behaviour, because this component has no
            // StartCoroutine of its own.
            UIManager.Inst.StartCoroutine(LootAnim(toGainCount, FlipCardCount, Main.Game.Data.LootLevel, 0.04f, StartBattle));
        }

        void OnClicked_Btn_PurchaseGround()
        {
            Main.Game.Construction.Build_End();
            Game.PurchaseGround_Try();
        }

        void OnKeyDown_Stage(EventContext context)
        {
            // R sends Rotate only while this view is shown and the pointer is not over UI.
            if (this.visible && !Stage.isTouchOnUI && context.inputEvent.keyCode == KeyCode.R)
                FSMAgent.SendSignal(State_Game_Construction.Signals.Rotate);
        }

        void OnClicked_Stage(EventContext context)
        {
            if (this.visible)
            {
                // Counts as a scene click when the pointer is off UI, or when the touched object's
                // parent is an equipment slot or its grandparent is a building head-bar label, so
                // those overlays do not swallow scene clicks.
                if (!Stage.isTouchOnUI || (GRoot.inst.touchTarget?.parent is UI_EquipmentSlot || GRoot.inst.touchTarget?.parent?.parent is UI_Label_BuildingHeadBar))
                    FSMAgent.SendSignal(State_Game_Construction.Signals.ClickedOnScene);
            }
        }

        void OnRightClicked_Stage(EventContext context)
        {
            // Button index 1 is the right mouse button in Unity's input numbering.
            if (this.visible && !Stage.isTouchOnUI && context.inputEvent.button == 1)
            {
                FSMAgent.SendSignal(State_Game_Construction.Signals.Cancel);
            }
        }

        void OnClicked_Btn_Remove()
        {
            // The FSM decides what remove mode means; ResetRemoveMode clears the button's selected
            // state afterwards.
            FSMAgent.SendSignal(State_Game_Construction.Signals.ToggleRemove);
        }

        void OnClicked_Btn_SupplyCount()
        {
            Main.Game.Construction.Build_End();
        }

        void OnClicked_LeftArrow()
        {
            // Page mode is switched on only for this call, so ScrollLeft moves by a whole page
            // instead of a scroll step. It is then switched off again so normal scrolling is not
            // snapped.
            var scrollPane = m_UIPanel_Items.m_List.scrollPane;
            scrollPane.pageMode = true;
            scrollPane.ScrollLeft();
            scrollPane.pageMode = false;
        }

        void OnClicked_RightArrow()
        {
            var scrollPane = m_UIPanel_Items.m_List.scrollPane;
            scrollPane.pageMode = true;
            scrollPane.ScrollRight();
            scrollPane.pageMode = false;
        }

        /// <summary>
        /// Sums the weights of tiers 1 to 6 and shows each as a percentage. Example: weights 10,
        /// 30, 60, 0, 0, 0 give a total of 100 and bars of 10, 30, 60, 0, 0, 0 percent. A total
        /// below 0.01 makes every bar 0 instead of dividing by almost zero.
        /// </summary>
        void ShowSupplyWeight()
        {
            float weightTotal = 0;

            for (int i = 1; i <= 6; i++)
            {
                float weight = Main.Game.Data.SupplyLevelSetting.GetWeight(i);
                weightTotal += weight;
            }

            for (int i = 1; i <= 6; i++)
            {
                float weight = Main.Game.Data.SupplyLevelSetting.GetWeight(i);
                float t = (Math.Abs(weightTotal) < 0.01f) ? 0 : weight / weightTotal * 100;

                // Tier i maps to child i - 1 of the popup list; children that are not supply bars
                // are skipped.
                if (_Popup_SupplyInfo.m_list.GetChildAt(i - 1) is UI_ProgressBar_SupplyInfo progressBar)
                {
                    progressBar.value = t;
                    // The value is not rounded, so uneven ratios show many decimals.
                    progressBar.m_TextField_Value.text = $"{t}%";
                    // Both fills are cleared because the shared popup may still hold delta fills
                    // from ShowDeltaSupplyWeight.
                    progressBar.m_Gimage_Increase.fillAmount = 0;
                    progressBar.m_Gimage_Decrease.fillAmount = 0;
                }
            }

            GRoot.inst.ShowTooltipsWin(_Popup_SupplyInfo);
            // The delayed event scheduled here is cancelled by the roll-out handlers registered in
            // OnCreate.
            UIManager.Inst.InvokeDelayEvent(Events_UI.UI_OnRollOver_Btn_DrawCard);
        }

        void ShowDeltaSupplyWeight()
        {
            // A null setting for SupplyLevel + 1 (with the advance-table flag from the context)
            // means there is no next level, so the current weights are shown instead.
            var nextLevelSetting = Main.Game.GameSetting.GetSupplyLevelSetting(Game.Data.SupplyLevel + 1, Game.Context.GetValue(F_Game.Game_UseAdvanceSupplyTable).AsBool());
            if (nextLevelSetting == null)
            {
                ShowSupplyWeight();
                return;
            }

            float weightTotal = 0;
            float NextWeightTotal = 0;

            var curLevelSetting = Main.Game.Data.SupplyLevelSetting;
            for (int i = 1; i <= 6; i++)
            {
                weightTotal += curLevelSetting.GetWeight(i);
                NextWeightTotal += nextLevelSetting.GetWeight(i);
            }

            // The bar length shows the current percentage, while the text shows the next level's.
            // The gap is drawn as an increase or decrease fill. Example: 20 now and 30 next give n
            // = 10 and an increase fill of 0.1; a gap of 0 takes the else branch with a fill of 0.
            for (int i = 1; i <= 6; i++)
            {
                float t = (Math.Abs(weightTotal) < 0.01f) ? 0 : curLevelSetting.GetWeight(i) / weightTotal * 100;
                float t2 = (Math.Abs(NextWeightTotal) < 0.01f) ? 0 : nextLevelSetting.GetWeight(i) / NextWeightTotal * 100;


                if (_Popup_SupplyInfo.m_list.GetChildAt(i - 1) is UI_ProgressBar_SupplyInfo progressBar)
                {
                    progressBar.value = t;
                    progressBar.m_TextField_Value.text = $"{t2}%";
                    progressBar.m_Gimage_Increase.fillAmount = 0;
                    progressBar.m_Gimage_Decrease.fillAmount = 0;

                    float n = t2 - t;
                    if (n > 0)
                    {
                        progressBar.m_Gimage_Increase.fillAmount = Mathf.Abs(n / 100);
                    }
                    else
                    {
                        progressBar.m_Gimage_Decrease.fillAmount = Mathf.Abs(n / 100);
                    }
                }
            }

            GRoot.inst.ShowTooltipsWin(_Popup_SupplyInfo);
        }

        void OnRollOver_Btn_CraftTable()
        {
            UIManager.Inst.InvokeDelayEvent(Events_UI.UI_OnRollOver_Btn_CraftTable);
        }

        void OnRollOver_Btn_StartBattle()
        {
            UIManager.Inst.InvokeDelayEvent(Events_UI.UI_OnRollOver_Btn_StartBattle);
        }

        void OnRollOver_Panel_DropLevel()
        {
            UIManager.Inst.InvokeDelayEvent(Events_UI.UI_OnRollOver_PanelDropLevel);
            UIManager.Inst.hasMouseRollOverDropLevel = true;
        }

        /// <summary>
        /// Sweeps i from endIndex down to StartIndex, each step selecting toGainCount consecutive
        /// cells from i, clipped to 0 to 9. Example: end 9, start 6, gain 4 selects {9}, then
        /// {8,9}, {7..9}, {6..9}. With interval 0.04 the waits total (1 + 4 + 5) × 0.04 = 0.4 s. If
        /// StartIndex is above endIndex, the loop is skipped and only the waits and callback
        /// remain.
        /// </summary>
        public IEnumerator LootAnim(int toGainCount, int endIndex, int StartIndex, float interval, Action onComplete = null)
        {
            // Locks Start Battle for the whole animation; the coroutine never sets the toggle
            // back, and OnEnter does.
            toggleBtn_StartBattleInternal = false;
            m_Btn_StartBattle.enabled = false;
            m_Component_GainChip.m_Image_Chip.alpha = 0;

            yield return new WaitForSeconds(interval);

            for (int i = endIndex; i >= StartIndex; i--)
            {
                m_UIPanel_DropLevel.m_GlList_AnimTop.ClearSelection();

                for (int j = 0; j < toGainCount; j++)
                {
                    int index = i + j;
                    if (index >= 0 && index <= 9)
                        m_UIPanel_DropLevel.m_GlList_AnimTop.AddSelection(index, false);
                }

                yield return new WaitForSeconds(interval);
            }

            yield return new WaitForSeconds(interval * 5);

            m_UIPanel_DropLevel.m_GlList_AnimTop.ClearSelection();
            m_Component_GainChip.m_Image_Chip.alpha = 1;

            onComplete?.Invoke();
        }

        public void Update_UIPanel_HandfulItems()
        {
            m_UIPanel_Items.UpdateUI();
        }
        #endregion

        #region CraftTable
        /// <summary>
        /// Set on show and cleared at the start of hide, before the hide transition finishes.
        /// </summary>
        public bool is_CraftTable_Visible { get; private set; } = false;
        void OnClicked_Btn_CraftTable()
        {
            Main.Game.Construction.Build_End();

            if (is_CraftTable_Visible)
                HideUI_CraftTable();
            else
                ShowUI_CraftTable();

            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnClick_Btn_CraftTable);
        }

        void OnClicked_UIPanel_CraftTable()
        {
            // Adding an existing child again moves it to the top of the draw order. The button is
            // added after the panel so it stays above it.
            AddChild(m_UIPanel_CraftTable);
            AddChild(m_Btn_CraftTable);
        }

        public void ResetCraftTable()
        {
            if (is_CraftTable_Visible) HideUI_CraftTable();
        }

        public void UpdateUI_CraftTable()
        {
            m_UIPanel_CraftTable.UpdateUI();
        }

        public void ShowUI_CraftTable()
        {
            if (!is_CraftTable_Visible)
            {
                // The panel is refreshed before it is raised and the show transition starts. The
                // whole method does nothing if the panel is already showing.
                m_UIPanel_CraftTable.UpdateUI();
                AddChild(m_UIPanel_CraftTable);
                AddChild(m_Btn_CraftTable);

                is_CraftTable_Visible = true;

                m_Transition_CraftTableShow.Play();
                UIManager.Inst.PlaySound_ButtonDown(1);
            }
        }

        public void HideUI_CraftTable()
        {
            if (is_CraftTable_Visible)
            {
                is_CraftTable_Visible = false;

                // Visibility is not changed here; it is left to the hide transition.
                m_Transition_CraftTableHide.Play();
                UIManager.Inst.PlaySound_ButtonUp(1);
            }
        }
        #endregion

        #region Building
        public void ShowUI_Building(UPRef<Building> buildingRef)
        {
            // The building is set before the panel becomes visible, and the upgrade sub-panel is
            // closed on every show.
            m_UIPanel_Building.SetBuilding(buildingRef);
            m_UIPanel_Building.visible = true;
            m_UIPanel_Building.Hide_UIPanel_Building_Upgrade();
        }

        public void HideUI_Building()
        {
            m_UIPanel_Building.visible = false;
        }
        #endregion

        #region Draw Cards
        void OnClicked_Btn_DrawCards()
        {
            Main.Game.Construction.Build_End();

            // With the panel open and nothing flipped yet, the click cancels through the FSM. Once
            // at least one card is flipped, the click only plays a sound and the panel stays open.
            // With the panel closed, a draw is attempted. The UI event fires in every case.
            if (m_UIPanel_DrawCard.visible)
            {
                if (Game.Construction.Supply_FlippedCount == 0)
                {
                    Main.FSMAgent.SendSignal(State_Game_Construction.Signals.Cancel);
                }
                else
                {
                    UIManager.Inst.PlaySound_ButtonUp(1);
                }
            }
            else
            {
                Game.Construction.Supply_TryDrawCard();
            }

            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnClick_Btn_DrawCard);
        }

        void OnClicked_Btn_UpgradeDrawCard()
        {
            Main.Game.Construction.Build_End();
            Game.Construction.Supply_TryUpgradeLevel();
        }

        public void UpdateUI_DrawCard()
        {
            m_UIPanel_DrawCard.UpdateUI();
        }

        public void ShowUI_DrawCard()
        {
            m_UIPanel_DrawCard.Show();
            m_Btn_DrawCard.m_t0.Play();
            UIManager.Inst.PlaySound_ButtonDown(1);
        }

        public void HideUI_DrawCard()
        {
            // The panel is refreshed after Hide, so its contents already match the new state when
            // it is next shown.
            m_UIPanel_DrawCard.Hide();
            m_UIPanel_DrawCard.UpdateUI();
            m_Btn_DrawCard.m_t1.Play();
            UIManager.Inst.PlaySound_ButtonUp(1);
        }

        public void PlayGainChipAnim()
        {
            m_Component_GainChip.m_t0.Play();
        }

        public void PlayTearOffThenShowAnim()
        {
            // Show is chained from TearOff's completion. OnUpdate skips the count refresh while
            // TearOff plays, so the number only changes after the tear-off.
            m_Button_SupplyCount.m_Transition_TearOff.Play(() =>
            {
                m_Button_SupplyCount.m_Transition_Show.Play();
            });
        }
        #endregion

        #region System Plugin Reward
        public void UpdateUI_PluginReward()
        {
            m_UIPanel_SystemPluginReward.UpdateUI();
        }

        public void ShowUI_PluginReward()
        {
            // The first argument is the Game_SystemPluginMinTakeAmount context value, passed
            // together with a fixed 3.
            m_UIPanel_SystemPluginReward.Show(Main.Game.Context.GetValue(F_Game.Game_SystemPluginMinTakeAmount).AsInt(), 3);
        }

        void OnClicked_UIPanel_PluginReward()
        {
            // Brings the reward panel to the top of the draw order when it is clicked.
            AddChild(m_UIPanel_SystemPluginReward);
        }

        public void HideUI_PluginReward()
        {
            m_UIPanel_SystemPluginReward.Hide();
        }
        #endregion

        #region Backpack
        /// <summary>
        /// OnUpdate combines this flag with UIManager's toggle to decide the panel's real
        /// visibility.
        /// </summary>
        public bool is_Backpack_Visible { get; private set; } = false;
        void OnClicked_Btn_Backpack()
        {
            Main.Game.Construction.Build_End();

            if (is_Backpack_Visible)
                HideUI_Backpack();
            else
                ShowUI_Backpack();

            // The new-equipment mark is cleared on every backpack button click, whether the panel
            // opens or closes.
            HideGainNewEquipmentNotification();
        }

        void OnClicked_UIPanel_Backpack()
        {
            AddChild(m_UIPanel_Backpack);
            HideGainNewEquipmentNotification();
        }

        public void ShowUI_Backpack()
        {
            if (!is_Backpack_Visible)
            {
                AddChild(m_UIPanel_Backpack);
                is_Backpack_Visible = true;
                m_UIPanel_Backpack.visible = true;
                UIManager.Inst.PlaySound_ButtonDown(1);
                Update_UIPanel_Backpack();
            }
        }

        public void HideUI_Backpack()
        {
            if (is_Backpack_Visible)
            {
                is_Backpack_Visible = false;
                m_UIPanel_Backpack.visible = false;
                UIManager.Inst.PlaySound_ButtonUp(1);
            }
        }

        public void Update_UIPanel_Backpack()
        {
            m_UIPanel_Backpack.UpdateUI();
        }

        public void ShowGainNewEquipmentNotification()
        {
            var m_Controller_ExclamationState = m_Button_Backpack.m_Component_ExclamationMark.m_Controller_ExclamationState;
            // If the mark is not yet shown, switching the controller to Exclamation shows it. If
            // it already is, its show transition is stopped and replayed, so every new gain
            // animates again.
            if (m_Controller_ExclamationState.selectedIndex != (int)UI_ExclamationMarkState.State.Exclamation)
            {
                m_Controller_ExclamationState.selectedIndex = (int)UI_ExclamationMarkState.State.Exclamation;
            }
            else
            {
                if (m_Button_Backpack.m_Component_ExclamationMark.m_Transition_Show.playing)
                    m_Button_Backpack.m_Component_ExclamationMark.m_Transition_Show.Stop();

                m_Button_Backpack.m_Component_ExclamationMark.m_Transition_Show.Play();
            }
        }

        public void HideGainNewEquipmentNotification()
        {
            // Puts the backpack button's mark back to the Nothing state.
            m_Button_Backpack.m_Component_ExclamationMark.m_Controller_ExclamationState.selectedIndex = (int)UI_ExclamationMarkState.State.Nothing;

            var m_Controller_ExclamationState = m_Button_Backpack.m_Component_ExclamationMark.m_Controller_ExclamationState;
            if (m_Controller_ExclamationState.selectedIndex != (int)UI_ExclamationMarkState.State.Nothing)
            {
                m_Controller_ExclamationState.selectedIndex = (int)UI_ExclamationMarkState.State.Nothing;
            }
        }
        #endregion

        #region System Plugin
        /// <summary>
        /// Same pattern as the backpack: this flag plus UIManager's toggle drive the visibility set
        /// in OnUpdate.
        /// </summary>
        public bool is_SystemPlugin_Visible { get; private set; } = false;
        void OnClicked_Btn_SystemPlugin()
        {
            Main.Game.Construction.Build_End();

            if (is_SystemPlugin_Visible)
                HideUI_SystemPlugin();
            else
                ShowUI_SystemPlugin();
        }

        public void ShowUI_SystemPlugin()
        {
            if (!is_SystemPlugin_Visible)
            {
                AddChild(m_UIPanel_SystemPlugin);
                is_SystemPlugin_Visible = true;
                m_UIPanel_SystemPlugin.visible = true;
                UIManager.Inst.PlaySound_ButtonDown(1);
                Update_UIPanel_SystemPlugin();
            }
        }

        public void HideUI_SystemPlugin()
        {
            if (is_SystemPlugin_Visible)
            {
                is_SystemPlugin_Visible = false;
                m_UIPanel_SystemPlugin.visible = false;
                UIManager.Inst.PlaySound_ButtonUp(1);
            }
        }

        void OnClicked_UIPanel_SystemPlugin()
        {
            AddChild(m_UIPanel_SystemPlugin);
        }

        public void Update_UIPanel_SystemPlugin()
        {
            m_UIPanel_SystemPlugin.UpdateUI();
        }
        #endregion

        #region Level Arrival Notification
        void SetLevelArrivalNotification()
        {
            // Fly levels are checked first, so a fly level gets page 1 even when its category is
            // Boss or Elite. Boss maps to 2, Elite to 3, and everything else to 0.
            if (Game.Data.LevelSetting.IsFlyLevel)
            {
                m_UIPanel_LevelArrivalNotification.m_Controller_Type.selectedIndex = 1;
                UIManager.Inst.PlaySound_FlyMonsterDebutClip();
            }
            else if (Game.Data.LevelSetting.Category == LevelSetting.Categorys.Boss)
            {
                m_UIPanel_LevelArrivalNotification.m_Controller_Type.selectedIndex = 2;
            }
            else if (Game.Data.LevelSetting.Category == LevelSetting.Categorys.Elite)
            {
                m_UIPanel_LevelArrivalNotification.m_Controller_Type.selectedIndex = 3;
            }
            else
            {
                m_UIPanel_LevelArrivalNotification.m_Controller_Type.selectedIndex = 0;
            }

            // ShowBossDebut runs only when this transition completes normally; StopAllTransition
            // suppresses that callback.
            m_Transition_LevelArrivalNotification.Play(ShowBossDebut);
        }

        void ShowBossDebut()
        {
            // Only Boss and Elite levels get a debut. The panel is raised and reset to page 0,
            // then switched to the controller page named after the level's SettingName once its
            // transition ends.
            if (Game.Data.LevelSetting.Category == LevelSetting.Categorys.Boss ||
                Game.Data.LevelSetting.Category == LevelSetting.Categorys.Elite)
            {
                AddChild(m_UIPanel_BossDebut);
                m_UIPanel_BossDebut.m_c1.selectedIndex = 0;
                m_UIPanel_BossDebut.m_boss_show_n.m_t0.Play(() => 
                {
                    m_UIPanel_BossDebut.m_c1.selectedPage = Game.Data.LevelSetting.SettingName;
                });
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Stop(true, false) jumps each playing transition to its end state without running
        /// completion callbacks. For example, stopping the arrival notification this way skips
        /// ShowBossDebut. Transitions of the right-corner component are stopped as well.
        /// </summary>
        public void StopAllTransition()
        {
            if (m_Transition_CraftTableHide.playing)
                m_Transition_CraftTableHide.Stop(true, false);

            if (m_Transition_Bottom1Show.playing)
                m_Transition_Bottom1Show.Stop(true, false);

            if (m_Transition_Bottom1_2Hide.playing)
                m_Transition_Bottom1_2Hide.Stop(true, false);

            if (m_Transition_Bottom1_2Show.playing)
                m_Transition_Bottom1_2Show.Stop(true, false);

            if (m_Transition_Bottom2Show.playing)
                m_Transition_Bottom2Show.Stop(true, false);

            if (m_Transition_CraftTableShow.playing)
                m_Transition_CraftTableShow.Stop(true, false);

            if (m_Transition_LevelArrivalNotification.playing)
                m_Transition_LevelArrivalNotification.Stop(true, false);

            if (m_Transition_Reset.playing)
                m_Transition_Reset.Stop(true, false);

            if (m_Transition_Reset_Bottom1.playing)
                m_Transition_Reset_Bottom1.Stop(true, false);

            if (m_Transition_Reset_Bottom1_2.playing)
                m_Transition_Reset_Bottom1_2.Stop(true, false);

            if (m_Transition_Reset_Bottom2.playing)
                m_Transition_Reset_Bottom2.Stop(true, false);

            m_Component_RightCorner.StopAllTransition();
        }
        #endregion
    }
}
