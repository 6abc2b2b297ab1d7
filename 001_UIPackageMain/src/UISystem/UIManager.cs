/*
 * Acts as the game's single UI hub: it loads the FairyGUI packages and sound assets, creates each
 * view only when first used, and answers string-keyed data queries and actions from the field
 * system. GetData reads inventory, save data and the manager's own toggle flags. PerformAction
 * changes those flags, plays view transitions, moves the camera or simulates button clicks. Every
 * frame, Update advances the queued timed UI events and refreshes the cursor. Awake has to load
 * the packages before any view or sound is touched, and InitGameSetting has to build the language
 * dictionary before ChangeGUIText or SetStringsSource can be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DataSystem;
using UnityEngine;
using FairyGUI;
using UIPackage_Main;
using Utility;
using Utility.DataSystem;
using Utility.PoolSystem;
using BuildingSystem;
using CombatSystem;
using static FSM_Main;
using static FSM_Main.State_Game_Construction;
using MonsterSystem;
using Statistics;

namespace UISystem
{
    /// <summary>
    /// Scene-wide singleton that also serves as a field source and a field action performer; both
    /// entry points match on string keys and report through isInterested whether they handled the
    /// key.
    /// </summary>
    public class UIManager : SingletonBehaviour<UIManager>, IFieldSource, IFieldActionPerformer
    {
        #region ID

        /// <summary>
        /// These view fields stay null until the matching lazy property is first read; DisposeView
        /// sets them back to null so the next read builds a fresh view.
        /// </summary>
        private UI_UIView_MainMenu uiView_mainMenu = null;
        private UI_UIView_Game uiView_game = null;
        private UI_UIView_Game_Construction uiView_game_construction = null;
        private UI_UIView_Game_Battle uiView_game_battle = null;
        private UI_UIView_GameSetting uiView_GameSetting = null;

        /// <summary>
        /// Assigned in Awake from UIPackage.AddPackage; both stay null until Awake has run.
        /// </summary>
        public UIPackage package_Main;
        public UIPackage package_Character;
        
        #endregion

        #region 字符串属性

        public string itemCopyKeySettingName = "20";
        public string status_DEF = "怪物_彼得";
        public string status_C_hero = "C_hero";
        public string status_C_hero1 = "C_hero 1";
        public string status_C_hero2 = "C_hero 2";
        public string status_B_sphere = "B_sphere";

        private string[] endings = { "exe", "x86", "x86_64", "app" };

        #endregion
            
        #region IFieldSource / IFieldActionPerformer

        /// <summary>
        /// Identifies this object as a field source and action performer.
        /// </summary>
        public string Name => "UIManager";

        /// <summary>
        /// Each case is a simple lookup; isInterested stays true for every listed key and is
        /// cleared only in the default branch, so the caller can tell a handled key from an unknown
        /// one.
        /// </summary>
        DataValue IFieldSource.GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            var game = Main.Game;
            // May be null, for example before any statistics record exists; the settlement-only
            // cases below check it before use.
            var statisticsGame = SaveCenter.Data.PlayerData.currentStatisticsGame;

            isInterested = true;
            switch (fieldQuery.Setting.ResultKey)
            {
                case "UI_TimeSinceLastShowDialogueEntry":
                    return game.Construction.timeSinceLastShowDialogueEntry;
                case "UI_TimeSinceLastCloseApplication":
                    return SaveCenter.Data.PlayerData.time_SinceLastCloseApplication;
                case "UI_AFKTime": return game.Construction.afkTimer;
                // With no statistics record, the count falls back to the number of equipments
                // currently in the inventory rather than zero.
                case "UI_EquipmentGainCount":   // 仅限结算界面
                    return  statisticsGame != null ? statisticsGame.EquipmentGainCount : Main.Game.Inventory.Equipments.Count;      
                case "UI_MonsterKillTotalCount":  // 仅限结算界面
                    return  statisticsGame != null ? statisticsGame.MonsterKillTotalCountInOneGame : 0;  
                case "UI_IsLastBattleSucceed": // 仅限结算界面
                    return  statisticsGame != null ? statisticsGame.isLastBattleSucceed : false;
                case "UI_TimeSinceEnterGame":
                    return SaveCenter.Data.PlayerData.time_SinceEnterGame; 
                    
                case "UI_LastShowDialogueEntry":
                    // Inst is the singleton instance, so these cases read this manager's own
                    // public fields and computed inventory checks.
                    return SingletonBehaviour<UIManager>.Inst.lastShowDialogueEntry;
                
                case "UI_RemainDrawCardCount":
                    return game.Data.SupplyCount;
                case "UI_HasPlatformCardInHand":
                    return SingletonBehaviour<UIManager>.Inst.hasPlatformCardInHand;
                case "UI_HasCoreCardInHand":
                    return SingletonBehaviour<UIManager>.Inst.hasCoreCardInHand;
                case "UI_HasSpawnerCardInHand":
                    return SingletonBehaviour<UIManager>.Inst.hasSpawnerCardInHand;
                case "UI_HasTurretCardInHand":
                    return SingletonBehaviour<UIManager>.Inst.hasTurretCardInHand;
                case "UI_HasMouseRollOverDropLevel":
                    return SingletonBehaviour<UIManager>.Inst.hasMouseRollOverDropLevel;
                case "UI_EnableTeach":
                    return SingletonBehaviour<UIManager>.Inst.enableTeach;
                case "UI_SupplyIsUnderTaking":
                    return game.Construction.Supply_IsTaking; // 是否正在使用补给
                    
                default:
                    isInterested = false;
                    return default;
            }
        }

        /// <summary>
        /// Dispatches on the action key, and no key is handled by more than one case. Parameters
        /// are read by position with no count check, so callers must supply one parameter for
        /// UI_ShowDialog and two for UI_ShowDialog_2 and UI_ShowImage.
        /// </summary>
        void IFieldActionPerformer.PerformAction(IDataFieldContext context, FieldAction fieldAction, out bool isInterested)
        {
            var parameters = fieldAction.Parameters;
            var game = Main.Game;
            
            isInterested = true;
            var key = fieldAction.Setting.Key;
            switch (key)
            {
                case "UI_Debug_LogExpression":   
                    Debug.Log($"value:{parameters[0].AsNumber(0)}");
                    break;
                case "UI_Debug_LogString":
                    Debug.Log($"str:{parameters[0].AsString()}");
                    break;

                // 显示对话框（默认时间）
                case "UI_ShowDialog":
                {
                    // The first parameter is the dialog key; it also becomes the number stored in
                    // lastShowDialogueEntry.
                    var key1 = parameters[0].AsString();
                    
                    
                    // If LanguageSetting is null or has no dialog for the key, the raw key text is
                    // shown. For example, key "12" with no entry displays "12".
                    var entry =  game.LanguageSetting?.Dialogs.TryGetValue(key1)?.Text ?? key1;
                    SingletonBehaviour<UIManager>.Inst.ShowDialogueEntry(entry);
                    // Records when this dialog was shown, using time since the level loaded.
                    SingletonBehaviour<UIManager>.Inst.timeShowDialogueEntry = Time.timeSinceLevelLoad;
                    // A numeric key such as "12" is stored as 12; any key that does not parse is
                    // stored as 0.
                    SingletonBehaviour<UIManager>.Inst.lastShowDialogueEntry = int.TryParse(key1, out var num1) ? num1 : 0;
                    break;
                }
                // 显示对话框（指定时间）
                case "UI_ShowDialog_2":
                {
                    var key2 = parameters[0].AsString();

                    var entry = game.LanguageSetting?.Dialogs.TryGetValue(key2)?.Text ?? key2;
                    // Passed to ShowDialogueEntry, which treats any duration under 0.1 in
                    // magnitude as unset and substitutes the sustain time from the settings.
                    var time = parameters[1].AsFloat();
                    
                    SingletonBehaviour<UIManager>.Inst.ShowDialogueEntry(entry, time);
                    SingletonBehaviour<UIManager>.Inst.timeShowDialogueEntry = Time.timeSinceLevelLoad;
                    SingletonBehaviour<UIManager>.Inst.lastShowDialogueEntry = int.TryParse(key2, out var num2) ? num2 : 0;
                    break;
                }

                // 显示图片
                case "UI_ShowImage":
                {
                    var imageKey = parameters[0].AsString();
                    var imageName = game.LanguageSetting?.GetShowNameFromTexts_UI(imageKey);
                    var time = parameters[1].AsFloat();
                    
                    // The image is hidden again after the given duration.
                    SingletonBehaviour<UIManager>.Inst.ShowImage(imageName, time);
                    break;
                }
                
                // 事件
                case "UI_UpdateUIPanelHandfulItem":
                   // The cases from here on forward to methods and transitions of the lazily
                   // created views, so the first use of a case creates its view.
                   SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.Update_UIPanel_HandfulItems();
                   break;
                case "UI_ShowUIPanelBackpack":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.ShowUI_Backpack();
                    break;
                case "UI_HideUIPanelBackpack":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.HideUI_Backpack();
                    break;
                case "UI_ShowUIPanelSystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.ShowUI_SystemPlugin();
                    break;
                case "UI_HideUIPanelSystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.HideUI_SystemPlugin();
                    break;
                case "UI_HideUIPanelBuilding":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.HideUI_Building();
                    break;

                case "UI_ShowAttackInfo":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.ShowPanel_AttackInfo();
                    break;
                case "UI_HideAttackInfo":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.HidePanel_AttackInfo();
                    break;
                case "UI_ShowCraftTable":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.ShowUI_CraftTable();
                    break;
                case "UI_HideCraftTable":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.HideUI_CraftTable();
                    break;
                    
                case "UI_ShowBottom1_2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Bottom1_2Show.Play();
                    break;
                case "UI_HideBottom1_2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Bottom1_2Hide.Play();
                    break;
                case "UI_ShowBottom1":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Bottom1Show.Play();
                    break;
                case "UI_ShowBottom2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Bottom2Show.Play();
                    break;
                case "UI_ShowRightCorner":
                    // The container is made visible before the transition plays so the animation
                    // can be seen. The child buttons and labels appear only in the completion
                    // callback, after the animation has finished.
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_All.Play(() =>
                    {
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = true;
                        SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = true;
                    });
                    break;
                // Children are hidden at once and the container plays its transition backwards.
                // Unlike UI_InVisible_RightCorner, this leaves the container's own visible flag
                // set.
                case "UI_HideRightCorner":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = false;
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_All.PlayReverse(() =>
                    {
                    });
                    break;
                // Each of these cases reveals one group of right-corner controls only when its own
                // transition completes.
                case "UI_ShowStartBattle":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_StartBattleShow.Play(() =>
                    {
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = true;
                    });
                    break;
                case "UI_ShowDrawCard_SupplyCount":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_DrawCardShow.Play(() =>
                    {
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = true;
                    });
                    break;
                case "UI_ShowLootLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_LootLevelShow.Play(() =>
                    {
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = true;
                        SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = true;
                    });
                    break;
                case "UI_ShowSupplyLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.m_Transition_SupplyLevelShow.Play(() =>
                     {
                         SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = true;
                         SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = true;
                         SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = true;
                     });
                    break;
                    
                // The "Visible" and "InVisible" cases set visibility directly, with no transition,
                // except where a reset transition is played instead.
                case "UI_Visible_BtnRemove":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_Remove.visible = true;
                    break;
                case "UI_InVisible_BtnRemove":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_Remove.visible = false;
                    break;
                    
                case "UI_Visible_BtnBuyGround":
                    // These cases only flip a flag on the manager; no control is touched here.
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_BuyGround_Tutorial = true;
                    break;
                case "UI_InVisible_BtnBuyGround":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_BuyGround_Tutorial = false;
                    break;
                case "UI_Visible_BtnBuyGround_SystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_BuyGround_SystemPlugin = true;
                    break;
                case "UI_InVisible_BtnBuyGround_SystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_BuyGround_SystemPlugin = false;
                    break;
                case "UI_Visible_BtnAttackInfo":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.m_Btn_AttackInfo.visible = true;
                    break;
                case "UI_InVisible_BtnAttackInfo":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.m_Btn_AttackInfo.visible = false;
                    break;
                    
                case "UI_Visible_CraftTable":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_CraftTable.visible = true;
                    break;
                case "UI_InVisible_CraftTable":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_CraftTable.visible = false;
                    break;
                // Showing the bottom bars plays a reset transition, while hiding them below clears
                // their visible flags directly.
                case "UI_Visible_Bottom1_2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Reset_Bottom1_2.Play();
                    break;
                case "UI_InVisible_Bottom1_2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Bottom_1.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Bottom_2.visible = false;
                    break;
                case "UI_Visible_Bottom1":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Reset_Bottom1.Play();
                    break;
                case "UI_Visible_Bottom2":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Transition_Reset_Bottom2.Play();
                    break;
                    
                // Instant counterpart of UI_ShowRightCorner: the same controls become visible in
                // the same call, with no animation.
                case "UI_Visible_RightCorner":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = true;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = true;
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = true;
                    break;
                // Instant counterpart of UI_HideRightCorner, but this one also hides the container
                // itself.
                case "UI_InVisible_RightCorner":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = false;
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_RightCorner.visible = false;
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = false;
                    break;

                case "UI_VisibleBtnStartBattle":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = true;
                    break;  
                case "UI_InVisibleBtnStartBattle":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_StartBattle.visible = false;
                    break;
                case "UI_VisibleBtn_DrawCard":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = true;
                    break;
                case "UI_InVisibleBtn_DrawCard":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Btn_DrawCard.visible = false;
                    break;
                case "UI_VisibleButton_SupplyCount":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = true;
                    break;
                case "UI_InVisibleButton_SupplyCount":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyCount.visible = false;
                    break;
                case "UI_VisibleComponent_GainChip":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = true;
                    break;
                case "UI_InVisibleComponent_GainChip":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Component_GainChip.visible = false;
                    break;
                case "UI_VisibleUIPanel_DropLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = true;
                    break;
                case "UI_InVisibleUIPanel_DropLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_DropLevel.visible = false;
                    break;
                case "UI_VisibleButton_SupplyLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = true;
                    break;
                case "UI_InVisibleButton_SupplyLevel":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Button_SupplyLevel.visible = false;
                    break;
                case "UI_VisibleLabel_UpgradeSupplyLevelCost":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = true;
                    break;
                case "UI_InVisibleLabel_UpgradeSupplyLevelCost":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = false;
                    break;
                    
                // Only the flag changes here; the matching label and button visibility are handled
                // by separate cases.
                case "UI_VisibleBtn_UpgradeSupplyLevel":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = true;
                    break;
                case "UI_InVisible_Btn_UpgradeSupplyLevel":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_UpgradeSupplyLevel = false;
                    break;
                    
                    
                case "UI_Visible_Button_MonsterInfo": 
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.m_Button_MonsterInfo.visible = true;
                    break;
                case "UI_InVisible_Button_MonsterInfo":
                    SingletonBehaviour<UIManager>.Inst.UIView_Game.m_Button_MonsterInfo.visible = false;
                    break;
                    
                  
                case "UI_Visible_UIPanel_Backpack":
                   // The backpack and system plugin panels are gated by flags only; Initialize
                   // sets both back to true.
                   SingletonBehaviour<UIManager>.Inst.toggleUIPanel_Backpack = true;
                    break;
                case "UI_InVisible_UIPanel_Backpack":
                    SingletonBehaviour<UIManager>.Inst.toggleUIPanel_Backpack = false;
                    break;
                case "UI_Visible_UIPanel_SystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.toggleUIPanel_SystemPlugin = true;
                    break;
                case "UI_InVisible_UIPanel_SystemPlugin":
                    SingletonBehaviour<UIManager>.Inst.toggleUIPanel_SystemPlugin = false;
                    break;

                // StartBattle has both a visibility case above and this separate enable flag.
                case "UI_EnableBtnStartBattle":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_StartBattle = true;
                    break;
                case "UI_DisableBtnStartBattle":
                    SingletonBehaviour<UIManager>.Inst.toggleBtn_StartBattle = false;
                    break;

                 case "UI_PlayTransition_DropLevelTip":
                     uiView_game_construction.m_UIPanel_DropLevel.m_t0.Play();
                     break;

                // 相机
                case "UI_CenterCamera":
                    // The camera cases forward straight to the game camera with no argument.
                    game.GameCamera.Reset();
                    break;
                case "UI_MoveCameraForward":  
                    game.GameCamera.MoveForward();
                    break;           
                case "UI_MoveCameraLeft":
                    game.GameCamera.MoveLeft();
                    break;          
                case "UI_MoveCameraBack": 
                    game.GameCamera.MoveBack();
                    break;         
                case "UI_MoveCameraRight": 
                    game.GameCamera.MoveRight();
                    break;      
                case "UI_RotateCameraClockwise": 
                     game.GameCamera.RotateClockwise();
                    break;      
                case "UI_RotateCameraCounterclockwise": 
                    game.GameCamera.RotateCounterclockwise();
                    break;       
                case "UI_SwitchCameraDepressAngle": 
                    game.GameCamera.SwitchCameraDepressAngle();
                    break;       
                
                // 其他
                case "UI_BuildingInfoThumbnail":
                    // Each call flips the thumbnail flag, so two calls restore the previous state.
                    toggleBuildingInfoThumbnail = !toggleBuildingInfoThumbnail;
                    break;

                case "UI_Remove": // 使用删除图标
                    // Simulated clicks run the button's own click handling, just as a real click
                    // would.
                    UIView_Game_Construction.m_Btn_Remove.SimulateClick();
                    break;
                    
                // The three speed keys map to the X1, X2 and X4 buttons in that order, so
                // UI_Speed3 selects the X4 button.
                case "UI_Speed1":
                    UIView_Game.m_Button_Speed_X1.SimulateClick();
                    break;
                case "UI_Speed2":
                    UIView_Game.m_Button_Speed_X2.SimulateClick();
                    break;
                case "UI_Speed3":
                    UIView_Game.m_Button_Speed_X4.SimulateClick();
                    break;
                    
                // Slot keys 1 to 9 select item indices 0 to 8, and key 0 selects index 9,
                // following a keyboard number row. For example, UI_PlaceIBuildable4 calls
                // TrySelectItem(3).
                case "UI_PlaceIBuildable1":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(0);
                    break;
                case "UI_PlaceIBuildable2":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(1);
                    break;
                case "UI_PlaceIBuildable3":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(2);
                    break;
                case "UI_PlaceIBuildable4":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(3);
                    break;
                case "UI_PlaceIBuildable5":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(4);
                    break;
                case "UI_PlaceIBuildable6":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(5);
                    break;
                case "UI_PlaceIBuildable7":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(6);
                    break;
                case "UI_PlaceIBuildable8":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(7);
                    break;
                case "UI_PlaceIBuildable9":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(8);
                    break;
                case "UI_PlaceIBuildable0":
                    UIView_Game_Construction.m_UIPanel_Items.TrySelectItem(9);
                    break;
                    
                    
                case "UI_Esc":
                    OnEscKeyDown();
                    break;
                    
                case "UI_Rotate":  // 旋转按键
                    // Rotation is tried in priority order: the selected building in the select
                    // state, then the building being placed in the build state, then the building
                    // under the mouse. Each branch breaks as soon as it acts.
                    if (Main.FSMAgent?.State?.Script is State_Game_Construction.State_SelectBuilding)
                    {
                        Game.Construction.RotateSelectedBuilding();
                        break;
                    }
                    else if (Main.FSMAgent?.State?.Script is State_Game_Construction.State_Build)
                    {
                        Game.Construction.Build_Rotate();
                        break;
                    }
                    
                    // Reached only when neither construction sub-state is active; if there is no
                    // mouse coordinate or no valid building there, the action does nothing.
                    if (Game.MouseCoord.HasValue)
                    {
                        // IsValid is checked before Component is used, so an empty tile is
                        // skipped.
                        var building = Main.Terrain.Data.GetBuilding(Game.MouseCoord.Value);
                        if (building.IsValid)
                        {
                            building.Component.Rotate();
                            break;
                        }
                    }

                    break;

                    
                // 人机交互
                case "UI_ToggleCraftTable":  // 打开图鉴
                    // The toggle cases simulate the button click so the panel's own open and close
                    // logic runs.
                    UIView_Game_Construction.m_Btn_CraftTable.SimulateClick();
                    break;
                case "UI_ToggleBackpack":  // 打开背包
                    UIView_Game_Construction.m_Button_Backpack.SimulateClick();
                    break;
                case "UI_ToggleSystemPlugin":  // 打开系统插件
                    UIView_Game_Construction.m_Button_SystemPlugin.SimulateClick();
                    break;
                case "UI_ToggleAttackInfo":  // 打开攻击窗口
                    UIView_Game.m_Btn_AttackInfo.SimulateClick();
                    break;
                case "UI_ToggleMonsterInfo":  // 打开怪物图鉴窗口
                    UIView_Game.m_Button_MonsterInfo.SimulateClick();
                    break;
                case "UI_ToggleDrawCard":  // 打开抽卡窗口
                    // The draw card panel is closed through its close button when it is open, and
                    // opened through the main button otherwise.
                    if (UIView_Game_Construction.m_UIPanel_DrawCard.visible)
                    {
                        UIView_Game_Construction.m_UIPanel_DrawCard.m_Button_Close.SimulateClick();
                    }
                    else
                    {
                        UIView_Game_Construction.m_Btn_DrawCard.SimulateClick();
                    }
                    break;
                case "UI_StartBattle":  // 开始战斗
                    UIView_Game_Construction.m_Btn_StartBattle.SimulateClick();
                    break;

                // 实验
                case "UI_RemoveAllSpawner":
                    game.Construction.RemoveAllSpawner();
                    break;
                   
                // Unknown keys leave the action undone and report isInterested false.
                default:
                    isInterested = false;
                    break;

            }
        }

        #endregion

        
        #region 对外接口
        
        public static string URL_Prefix => "ui://"; 
        
        public static string PackageName_Main => "UIPackage_Main"; 
        public static string PackageName_Character => "Character"; 
        public static string FallbackEquipmentIcon => "Image_Chip"; 
        
        /// <summary>
        /// These URLs are evaluated when read; Awake reads each one once to load its clip.
        /// </summary>
        private static string Sound_ButtonPressed => URL_Prefix + PackageName_Main + "/按钮A"; 
        private static string Sound_ButtonDown => URL_Prefix + PackageName_Main + "/变量_建设界面_通用点击"; 
        private static string Sound_ButtonUp => URL_Prefix + PackageName_Main + "/变量_建设界面_通用返回"; 
        private static string Sound_FlipCard => URL_Prefix + PackageName_Main + "/翻牌"; 
        private static string Sound_PlaceTurret => URL_Prefix + PackageName_Main + "/放置塔"; 
        private static string Sound_RemoveTurret => URL_Prefix + PackageName_Main + "/拆除塔"; 
        private static string Sound_MainMenuRollOver => URL_Prefix + PackageName_Main + "/变量_主界面_鼠标高亮"; 
        private static string Sound_FlyMonsterDebut => URL_Prefix + PackageName_Main + "/空中怪"; 
        private static string Sound_RewardSettlement => URL_Prefix + PackageName_Main + "/变量_奖励结算"; 
        
        /// <summary>
        /// Shorthand for Main.Game, used by the rotate case and the event helpers.
        /// </summary>
        private Game Game => Main.Game;
        
        /// <summary>
        /// Each view is created on first access through ??= and reused afterwards, until
        /// DisposeView clears it.
        /// </summary>
        public UI_UIView_MainMenu UIView_MainMenu =>  uiView_mainMenu ??= UI_UIView_MainMenu.CreateInstance();
        public UI_UIView_Game UIView_Game => uiView_game ??= UI_UIView_Game.CreateInstance();
        public UI_UIView_Game_Construction UIView_Game_Construction => uiView_game_construction ??= UI_UIView_Game_Construction.CreateInstance();
        public UI_UIView_Game_Battle UIView_Game_Battle => uiView_game_battle ??= UI_UIView_Game_Battle.CreateInstance();
        public UI_UIView_GameSetting UIView_GameSetting => uiView_GameSetting ??= UI_UIView_GameSetting.CreateInstance();

        /// <summary>
        /// Disposes only the views that were created; ?. skips fields that are still null. The
        /// fields are then cleared so the properties build new views, for example after a language
        /// change.
        /// </summary>
        private void DisposeView()
        {
            uiView_mainMenu?.Dispose();
            uiView_game?.Dispose();
            uiView_game_construction?.Dispose();
            uiView_game_battle?.Dispose();
            uiView_GameSetting?.Dispose();

            uiView_mainMenu = null;
            uiView_game = null;
            uiView_game_construction = null;
            uiView_game_battle = null;
            uiView_GameSetting = null;
        }

        #endregion
        
        
        #region 音效

        /// <summary>
        /// Filled in Awake from the main package; each PlaySound method reads nativeClip from one
        /// of these.
        /// </summary>
        public NAudioClip ButtonPressed;
        public NAudioClip ButtonDown;
        public NAudioClip ButtonUp;
        public NAudioClip FlipCard;
        public NAudioClip PlaceTurret;  // 放置炮塔音效
        public NAudioClip RemoveTurret;  // 删除炮塔音效
        public NAudioClip MainMenuRollOverClip;
        public NAudioClip FlyMonsterDebutClip;  // 空中飞怪来袭
        public NAudioClip RewardSettlementClip; // 奖励结算页
        
        /// <summary>
        /// The order matters: packages must be added before BindAll and before the sound lookups,
        /// because every sound URL points into UIPackage_Main.
        /// </summary>
        private void Awake()
        {
            // Sets the default font and registers an extra font under a second name before any
            // package content is created.
            UIConfig.defaultFont = "WenQuanYi Zen Hei";
            FontManager.RegisterFont(FontManager.GetFont("Fonts/站酷酷黑"), "HuXiaoBo_KuHei");

            // 设置 tips 窗口
            UIConfig.tooltipsWin = URL_Prefix + PackageName_Main + "/Tooltip";
            
            // 加载组件
            UIPackage.AddPackage("UI/BlackSkin");
            // The BlackSkin package on the line above is loaded but not kept; only the main and
            // character packages are stored.
            package_Main = UIPackage.AddPackage("UI/UIPackage_Main");
            package_Character = UIPackage.AddPackage("UI/Character");
            // Binds the generated component classes, which CreateInstance in the view properties
            // depends on.
            UIPackage_MainBinder.BindAll();
            
            // A direct cast throws InvalidCastException if the asset is of another type; a null
            // result passes through the cast unchanged.
            ButtonPressed = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_ButtonPressed);
            ButtonDown = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_ButtonDown);
            ButtonUp = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_ButtonUp);
            FlipCard = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_FlipCard);
            PlaceTurret = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_PlaceTurret);
            RemoveTurret = (NAudioClip) UIPackage.GetItemAssetByURL(Sound_RemoveTurret); 
            MainMenuRollOverClip =  (NAudioClip) UIPackage.GetItemAssetByURL(Sound_MainMenuRollOver);
            FlyMonsterDebutClip =  (NAudioClip) UIPackage.GetItemAssetByURL(Sound_FlyMonsterDebut);
            RewardSettlementClip =  (NAudioClip) UIPackage.GetItemAssetByURL(Sound_RewardSettlement);

            // Reading this property creates the dialogue label now, and alpha 0 keeps it
            // transparent until ShowDialogueEntry fades it in.
            UI_Label_DialogueEntry.alpha = 0;
        }

        private void Start()
        {

        }

        /// <summary>
        /// Each frame runs in a fixed order: damage numbers, then the timed UI event queue, then
        /// the cursor texture.
        /// </summary>
        private void Update()
        {
            UI_Label_DamageNumber.Update();
            
            // Passed by ref so ProcessEvent can replace the current event with the next one from
            // the queue.
            ProcessEvent(ref currentUiEvent);
            
            Update_Cursor();
        }
        
        // 在 UI 初始化前调用游戏设置
        public void InitGameSetting()
        {
            // The global FairyGUI sound volume is set to half of volume_sfx; the PlaySound methods
            // below also scale each call by volume_sfx.
            GRoot.inst.soundVolume = SaveCenter.MetaData.volume_sfx/2;

            // Maps each language setting name to the parsed XML of its GUI text, leaving out
            // settings whose GUI_Text is null. ToDictionary throws if two settings share a
            // SettingName.
            languageKey_GUIText_Dict =  SettingCenter.GetSettings<LanguageSetting>().Where((languageSetting) => languageSetting?.GUI_Text != null)
                .Select((languageSetting) => (languageSetting.SettingName, new FairyGUI.Utils.XML(languageSetting?.GUI_Text?.text)))
                .ToDictionary((pair) => pair.Item1, (pair) => pair.Item2);
            // Applies the current game language right away, once the dictionary exists.
            SetStringsSource(Main.Game.LanguageKey);
            
            // Reading UIView_GameSetting here also creates that view.
            UIView_GameSetting.Init();
        }

        
        // 伤害数字
        public static void ShowDamageNumber(Monster monster, Vector3 position, decimal number, DamageNumberType numberType)
        {
            // The world position is converted to UI-local coordinates before the label is placed.
            UI_Label_DamageNumber.Show(monster, FairyGUIEX.WorldToUILocalPos(position), number, numberType);
        }
        
        public void restart()
        {
        }

        #endregion

        #region 文本切换系统
        
        // 文本切换
        private Dictionary<string, FairyGUI.Utils.XML> languageKey_GUIText_Dict;

        /// <summary>
        /// Switches the interface language and rebuilds the UI; an unknown language key, or a
        /// dictionary not yet built by InitGameSetting, leaves everything unchanged.
        /// </summary>
        public void ChangeGUIText(string languageKey)
        {
            if (languageKey_GUIText_Dict != null && languageKey_GUIText_Dict.ContainsKey(languageKey))
            {
                // Sets the new string source first, so the views rebuilt below pick up the new
                // texts.
                SetStringsSource(languageKey);
                // Frees assets that are no longer referenced before the views are torn down and
                // rebuilt.
                Resources.UnloadUnusedAssets();
                // Old views were built with the previous strings; clearing them makes the lazy
                // properties create new ones.
                DisposeView();
                
                // Exiting and re-entering the state machine makes the active state set up its UI
                // again on the fresh views.
                Main.FSMAgent.ExitFSM();
                Main.FSMAgent.EnterFSM();
            }
        }

        /// <summary>
        /// Does nothing when the key is missing or maps to null. The dictionary must already exist,
        /// since TryGetValue on a null dictionary throws NullReferenceException.
        /// </summary>
        public void SetStringsSource(string key)
        {
            if (languageKey_GUIText_Dict.TryGetValue(key, out var xml) && xml != null)
            {
                UIPackage.SetStringsSource(languageKey_GUIText_Dict[Main.Game.LanguageKey]);
            }
        }
        
        #endregion

        #region 音效

        /// <summary>
        /// The clip plays with volume equal to the scale times volume_sfx; for example, a scale of
        /// 0.5 with volume_sfx 0.8 plays at 0.4. Each clip must have been loaded in Awake.
        /// </summary>
        public void PlaySound_ButtonPressed(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(ButtonPressed.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_ButtonDown(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(ButtonDown.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_ButtonUp(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(ButtonUp.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_FlipCard(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(FlipCard.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }
        
        // 放置塔
        public void PlaySound_PlaceBuilding(float soundVolumeScale = 1.0f)
        {
            // Uses the PlaceTurret clip, even though the method is named for buildings in general.
            Stage.inst.PlayOneShotSound(PlaceTurret.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        // 删除塔
        public void PlaySound_RemoveBuilding(float soundVolumeScale = 1.0f)
        {
            // Uses the RemoveTurret clip for building removal.
            Stage.inst.PlayOneShotSound(RemoveTurret.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_MainMenuRollOverClip(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(MainMenuRollOverClip.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_FlyMonsterDebutClip(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(FlyMonsterDebutClip.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }

        public void PlaySound_RewardSettlementClip(float soundVolumeScale = 1.0f)
        {
            Stage.inst.PlayOneShotSound(RewardSettlementClip.nativeClip, soundVolumeScale * SaveCenter.MetaData.volume_sfx);
        }


        #endregion

        #region 设置系统

        /// <summary>
        /// Read through GetData under the key UI_EnableTeach.
        /// </summary>
        public bool enableTeach;

        /// <summary>
        /// Each of these checks scans the whole inventory every time it is read, and returns false
        /// for an empty inventory.
        /// </summary>
        public bool hasPlatformCardInHand => Main.Game.Inventory.Items.Any((item) => item.Category == Item.Categorys.Platform);
        public bool hasCoreCardInHand => Main.Game.Inventory.Items.Any((item) =>
            item.Category == Item.Categorys.Building && item.BuildingSetting.BuildingType == BuildingSetting.BuildingTypes.Core);
        public bool hasSpawnerCardInHand => Main.Game.Inventory.Items.Any((item) =>
            item.Category == Item.Categorys.Building && item.BuildingSetting.BuildingType == BuildingSetting.BuildingTypes.Spawner);
        public bool hasTurretCardInHand => Main.Game.Inventory.Items.Any((item) =>
            item.Category == Item.Categorys.Building && item.BuildingSetting.BuildingType == BuildingSetting.BuildingTypes.Turret);
        
        
        // 延时执行
        public IEnumerator WaitForSeconds(float delayTIme, Action onComplete)
        {
            // Uses real time, so the wait is not affected by the game's time scale or speed
            // buttons; a null onComplete is skipped.
            yield return new WaitForSecondsRealtime(delayTIme);
            onComplete?.Invoke();
        }

        /// <summary>
        /// Holds every coroutine started by InvokeDelayEvent so that CancelAllDelayEvent can stop
        /// them; finished ones are not removed and only leave when the list is cleared.
        /// </summary>
        private readonly List<Coroutine> WaitForSeconds_CoroutineList = new();
        
        /// <summary>
        /// Raises a field event after a delay. A null delay means the setting's UI_HoverTriggerTime
        /// is used, and the event name is the enum member's name.
        /// </summary>
        public void InvokeDelayEvent(Enum fieldEventEnum, float? delayTime = null)
        {
            var coroutine = StartCoroutine(WaitForSeconds(delayTime ?? Main.GameSetting.UI_HoverTriggerTime, () =>
            {
                // For example, passing Fields.Events_UI.UI_OnMonsterBeingKilled invokes the event
                // named "UI_OnMonsterBeingKilled".
                this.Game.Context.InvokeEvent((fieldEventEnum).ToString());
            }));
            
            WaitForSeconds_CoroutineList.Add(coroutine);
        }

        /// <summary>
        /// The argument must be a Fields.Events_UI value; casting a boxed enum of another type
        /// throws InvalidCastException.
        /// </summary>
        public void InvokeInstantEvent(Enum fieldEventEnum)
        {
            // For the monster-killed event, the boss HP bar is updated before the field event is
            // raised.
            if ((Fields.Events_UI)fieldEventEnum == Fields.Events_UI.UI_OnMonsterBeingKilled)
            {
                OnMonsterDie();
            }
            this.Game.Context.InvokeEvent(fieldEventEnum.ToString());
        }
        
        /// <summary>
        /// Fires the event at once and also queues a UIEvent that occupies the queue for the
        /// dialogue sustain time. The queued event is marked as begun, so ProcessEvent does not
        /// invoke it a second time. The sustainTime argument is not read; the setting's dialogue
        /// sustain time is used instead.
        /// </summary>
        public int InvokeInstantEvent(Enum fieldEventEnum, float sustainTime)
        {
            this.Game.Context.InvokeEvent(fieldEventEnum.ToString());
            
            var uiEvent = new UIEvent()
            {
                fieldEventEnum = fieldEventEnum,
                delayTime = 0f,
                sustainTime = Main.GameSetting.UI_DialogueSustainTime,
                
                lifeTime = 0,
                isValid = true,
                hasBegin = true
            };
            // The queued event exists only to fill the queue for the sustain time, which delays
            // any events queued after it.
            eventQueue.Enqueue(uiEvent);

            // UIEvent does not override GetHashCode, so this token is the default hash of the
            // object and is what CancelEventWithToken compares against.
            return uiEvent.GetHashCode();
        }
        
        /// <summary>
        /// Stops only the delayed events started by InvokeDelayEvent; the timed event queue is left
        /// unchanged.
        /// </summary>
        public void CancelAllDelayEvent()
        {
            foreach (var coroutine in WaitForSeconds_CoroutineList)
            {
                StopCoroutine(coroutine);
            }
            
            WaitForSeconds_CoroutineList.Clear();
        }

        
        /// <summary>
        /// One timed UI event: lifeTime is the seconds it has been current, canBegin turns true
        /// once lifeTime passes delayTime, and isFinish once it passes delayTime plus sustainTime.
        /// For example, with delay 1 and sustain 3 it fires after just over 1 second and ends after
        /// just over 4.
        /// </summary>
        class UIEvent
        {
            public Enum fieldEventEnum;

            public float delayTime;
            public float sustainTime;
            
            public float lifeTime;
            /// <summary>
            /// Cleared when the event finishes or is cancelled by token; ProcessEvent skips invalid
            /// events.
            /// </summary>
            public bool isValid;
            /// <summary>
            /// Keeps the field event from firing more than once while lifeTime keeps growing.
            /// </summary>
            public bool hasBegin;
            
            public bool canBegin => lifeTime > delayTime;
            public bool isFinish => lifeTime > delayTime + sustainTime;
        }
        
        /// <summary>
        /// Events run one at a time in first-in, first-out order; the next one starts only when the
        /// current one becomes invalid.
        /// </summary>
        private readonly Queue<UIEvent> eventQueue = new ();

        /// <summary>
        /// Called once per frame from Update with currentUiEvent.
        /// </summary>
        private void ProcessEvent(ref UIEvent uiEvent)
        {
            // Drops a finished or cancelled current event, along with any queued events already
            // marked invalid, until a valid one is found or the queue is empty.
            while ((uiEvent == null || !uiEvent.isValid) && eventQueue.Count > 0)
            {
                uiEvent = eventQueue.Dequeue();
            }

           
           if (uiEvent != null && uiEvent.isValid)
           {
              // Lifetime grows by the unscaled frame time on every Update call, so how long an
              // event lasts in seconds does not depend on the frame rate.
              // Unscaled time keeps the timing independent of the game speed buttons.
              uiEvent.lifeTime += Time.unscaledDeltaTime;

              // Fires the field event once the delay has passed; events queued by
              // InvokeInstantEvent arrive with hasBegin already true and are never fired here.
              if (uiEvent.canBegin && !uiEvent.hasBegin)
              {
                  this.Game.Context.InvokeEvent((uiEvent.fieldEventEnum).ToString());
                  uiEvent.hasBegin = true;
                  Debug.Log($"invoke event:{uiEvent.fieldEventEnum}");
              } 
              
              // After delayTime plus sustainTime has passed, the event is marked invalid, and the
              // next Update call moves on to the next queued event. For example, with delay 0 and
              // sustain 3, the next event starts about 3 seconds later.
              if (uiEvent.isFinish)
              {
                 uiEvent.isValid = false; // 事件完成
              }    
           }
        }

        /// <summary>
        /// Marks matching queued events invalid so ProcessEvent discards them when they come up. An
        /// event that has already been taken out as currentUiEvent is no longer in the queue, so it
        /// is not affected.
        /// </summary>
        public void CancelEventWithToken(int token)
        {
            eventQueue.Where((uiEvent) => uiEvent.GetHashCode() == token)
                .ForEach((uiEvent) => uiEvent.isValid = false);
        }

        /// <summary>
        /// The event currently being timed; it stays null until the first event is dequeued.
        /// </summary>
        private UIEvent currentUiEvent;
        
        #region 对白框

        private TypingEffect dialogueTypingEffect;
        /// <summary>
        /// Created on first use and bound to the dialogue label's text field, which in turn creates
        /// the label if needed.
        /// </summary>
        private TypingEffect DialogueTypingEffect => dialogueTypingEffect ??= new TypingEffect(UI_Label_DialogueEntry.GetTextField());

        private UI_Lable_DialogueEntry _ui_Label_DialogueEntry;
        /// <summary>
        /// A single label is reused for every dialog line.
        /// </summary>
        public UI_Lable_DialogueEntry UI_Label_DialogueEntry => _ui_Label_DialogueEntry ??= UI_Lable_DialogueEntry.CreateInstance();

        /// <summary>
        /// Both values are set by the dialog actions and reset by Initialize; the numeric key is
        /// read back through GetData.
        /// </summary>
        public int lastShowDialogueEntry;
        public float timeShowDialogueEntry;

        /// <summary>
        /// Holds the pending fade-out, so a new dialog can cancel the previous one's timer.
        /// </summary>
        private Coroutine coroutine_DelayHideDialogueEntry;
        
        /// <summary>
        /// Shows a dialog line with a fade-in and typing effect, then fades it out after a
        /// duration. A new call restarts the fade-out timer, so the most recent line decides when
        /// the label fades.
        /// </summary>
        private void ShowDialogueEntry(string entryContent, float duration = 0)
        {
           // The label is added to the root on each call, so it is shown even if it was removed
           // since the last call.
           GRoot.inst.AddChild(UI_Label_DialogueEntry);
           UI_Label_DialogueEntry.visible = true; 
           // Fades in over 0.2 seconds; Awake left the alpha at 0.
           UI_Label_DialogueEntry.TweenFade(1, 0.2f);
           UI_Label_DialogueEntry.title = entryContent;
           
           // Restarts the typing effect on the new title text; letters are printed at the
           // setting's interval, or every 0.05 seconds if there is no setting.
           DialogueTypingEffect.Start();
           Timers.inst.StartCoroutine(DialogueTypingEffect.Print(Main.GameSetting?.UI_DialogueTyingEffectInterval ?? 0.05f));

           if (coroutine_DelayHideDialogueEntry != null)
           {
               StopCoroutine(coroutine_DelayHideDialogueEntry);
           }

           // A duration under 0.1 in magnitude counts as unset. For example, 0 becomes the
           // setting's UI_DialogueSustainTime, or 3.0 with no setting, while 5 stays 5.
           duration = Math.Abs(duration) < 0.1f ? Main.GameSetting?.UI_DialogueSustainTime ?? 3.0f : duration;
           
           // After the wait the label only fades to alpha 0; it stays a child of the root.
           coroutine_DelayHideDialogueEntry = StartCoroutine(WaitForSeconds(duration, () => UI_Label_DialogueEntry.TweenFade(0, 0.2f)));
        }

        /// <summary>
        /// Also hides the image panel, since images and dialogs are cleared together.
        /// </summary>
        public void HideDialogueEntry()
        {
            UI_Label_DialogueEntry.Hide();

            HideImage();
        }
        
        #endregion

        #region 选择试剂
        /// <summary>
        /// These flags start true and are reset to their defaults by Initialize; field actions and
        /// the GetData keys for the mouse and thumbnail flags change or read them.
        /// </summary>
        public bool toggleBtn_UpgradeSupplyLevel = true;
        public bool toggleBtn_StartBattle = true;
        public bool toggleBtn_BuyGround_Tutorial = true;
        public bool toggleBtn_BuyGround_SystemPlugin = true;
        public bool toggleUIPanel_Backpack = true;
        public bool toggleUIPanel_SystemPlugin = true;
        public bool hasMouseRollOverDropLevel = false;
        public bool toggleBuildingInfoThumbnail = false;

        /// <summary>
        /// Clears the backpack tooltip and selection before running the duplicate-selection
        /// command, so the choice starts from an empty selection.
        /// </summary>
        public void ShowChooseEquipment_Duplicate(string titleKey, int maxSelectCount)
        {
            SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
            CMD_DuplicateEquipment.New(titleKey, maxSelectCount).Execute();
        }

        /// <summary>
        /// Same preparation as the duplicate variant, then runs the removal-selection command.
        /// </summary>
        public void ShowChooseEquipment_Remove(string titleKey, int maxSelectCount)
        {
            SingletonBehaviour<UIManager>.Inst.UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
            CMD_RemoveEquipment.New(titleKey, maxSelectCount).Execute();
        }
          
        #endregion
        
        #region 解析

        /// <summary>
        /// Selects which cursor texture set Update_Cursor uses; Initialize resets it to false.
        /// </summary>
        public bool inRemoveState = false;

        /// <summary>
        /// Runs every frame: holding either the left or the right mouse button shows the pressed
        /// texture of the current set, with the hotspot at the top-left corner.
        /// </summary>
        private void Update_Cursor()
        {
            if (inRemoveState)
            {
                Cursor.SetCursor(Input.GetMouseButton(0) || Input.GetMouseButton(1) ? InternalResources.Tex_CursorRemove_Pressed : InternalResources.Tex_cursorRemove_normal, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(Input.GetMouseButton(0) || Input.GetMouseButton(1) ? InternalResources.Tex_Cursor_Pressed : InternalResources.Tex_Cursor_Normal, Vector2.zero, CursorMode.Auto);
            }
        }

        #endregion
        
        #region 确认弹窗
        
        private UI_UIPanel_ConfirmPopup _uiPanelConfirmPopup;
        /// <summary>
        /// The popup is created on first use and reused for every later call.
        /// </summary>
        public UI_UIPanel_ConfirmPopup UIPanelConfirmPopup => _uiPanelConfirmPopup ??= UI_UIPanel_ConfirmPopup.CreateInstance();

        public void ShowConfirmPopup(string titleKey, 
            string yesTitleKey, string noTitleKey,
            Action yesAction, Action noAction = null, Action closeAction = null, bool closeBtnVisible = false)
        {
            // The no, close and close-button arguments are optional and passed through unchanged.
            UIPanelConfirmPopup.Show(titleKey, yesTitleKey, noTitleKey, yesAction, noAction, closeAction, closeBtnVisible);
        }

        public void HideConfirmPopup()
        {
            UIPanelConfirmPopup.Hide();
        }

        
        private UI_UIPanel_ConfirmPopup3Option _uiPanelConfirmPopup3Option;
        /// <summary>
        /// A separate lazily created popup for the three-button form.
        /// </summary>
        public UI_UIPanel_ConfirmPopup3Option UIPanelConfirmPopup3Option => _uiPanelConfirmPopup3Option ??= UI_UIPanel_ConfirmPopup3Option.CreateInstance();

        public void ShowConfirmPopup3Option(string panelTitleKey, 
            string btnTitleKey1, string btnTitleKey2, string btnTitleKey3,
            Action action1, Action action2, Action action3, Action closeAction = null, bool closeBtnVisible = false)
        {
            UIPanelConfirmPopup3Option.Show(panelTitleKey, btnTitleKey1, btnTitleKey2, btnTitleKey3, action1, action2, action3, closeAction, closeBtnVisible);
        }
        
        #endregion

        #region 选择炮塔系统

        private UI_Panel_ChooseTurret _uiPanel_ChooseTurret;
        public UI_Panel_ChooseTurret UI_Panel_ChooseTurret => _uiPanel_ChooseTurret ??= UI_Panel_ChooseTurret.CreateInstance();
        
        /// <summary>
        /// Builds the category choice command from the title key and runs it at once.
        /// </summary>
        public void ShowUI_Panel_ChooseTurret(string panelTitleKey)
        {
            CMD_ChooseTurretCategory.New(panelTitleKey).Execute();
        }

        #endregion
        
        #region 提示框
        
        /// <summary>
        /// The tooltip that is waiting to be shown or is currently shown; null means there is none.
        /// </summary>
        private GObject _tooltipWin;

        /// <summary>
        /// Any current tooltip is removed first, and the new one is placed once, on the next timer
        /// tick, using the pointer position at that moment.
        /// </summary>
        public void ShowTooltipsWin(GObject tooltipWin)
        {
            HideTooltips();

            _tooltipWin = tooltipWin;
            // Timers.Add with interval 0 and repeat 1 runs the callback a single time.
            Timers.inst.Add(0, 1, __showTooltipsWin);
        }

        public void ShowTooltipsWin(GObject tooltipWin, Vector2 pos)
        {
            HideTooltips();

            _tooltipWin = tooltipWin;
            // The explicit position is passed as the timer parameter and replaces the pointer
            // position.
            Timers.inst.Add(0, 1, __showTooltipsWin, pos);
        }
        
        /// <summary>
        /// Places the tooltip 10 pixels right of and 20 pixels below the point, then keeps it on
        /// screen.
        /// </summary>
        private void __showTooltipsWin(object param)
        {
            // HideTooltips may have run between scheduling and this callback; a null reference
            // means the show was cancelled.
            if (_tooltipWin == null)
                return;

            Vector2 pt = Stage.inst.touchPosition;
            // A Vector2 parameter overrides the pointer position; any other parameter is ignored.
            if (param is Vector2 vector2) {
                pt = vector2;
            }

            float xx = pt.x + 10;
            float yy = pt.y + 20;

            // 规避UI超出屏幕
            var vecGRoot = GRoot.inst.GlobalToLocal(new Vector2(xx, yy));
            // The global point is converted into GRoot coordinates before the bounds are compared
            // with GRoot's size.
            xx = vecGRoot.x;
            yy = vecGRoot.y;
            // With a root 1920 wide and a 300-wide tooltip, a pointer at x 1700 gives 1710, which
            // overflows, so the tooltip moves to 1410 and sits left of the pointer.
            if (xx + _tooltipWin.width > GRoot.inst.width)
                xx -= _tooltipWin.width;
            if (yy + _tooltipWin.height > GRoot.inst.height)
            {
                // A tooltip that would pass the bottom edge is moved above the point, and clamped
                // to 0 if it then goes above the top. For example, with a root 1080 high and a
                // 200-high tooltip at y 1000, it moves to 799.
                yy = yy - _tooltipWin.height - 1;
                if (yy < 0)
                    yy = 0;
            }

            // Coordinates are rounded to whole pixels.
            _tooltipWin.x = Mathf.RoundToInt(xx);
            _tooltipWin.y = Mathf.RoundToInt(yy);

            GRoot.inst.AddChild(_tooltipWin);
        }
        
        /// <summary>
        /// Removes the tooltip only if it has a parent, then clears the reference, which also
        /// cancels a show that is still pending.
        /// </summary>
        public void HideTooltips()
        {
            if (_tooltipWin != null)
            {
                if (_tooltipWin.parent != null)
                    GRoot.inst.RemoveChild(_tooltipWin);
                _tooltipWin = null;
            }
        }

        #endregion

        #region 展示图片

        private UI_Panel_ShowImage m_Panel_ShowImage;
        /// <summary>
        /// Created on first use and reused for every image.
        /// </summary>
        private UI_Panel_ShowImage Panel_ShowImage => m_Panel_ShowImage ??= UI_Panel_ShowImage.CreateInstance();
        private Coroutine coroutine_ShowImage;
        
        /// <summary>
        /// Shows an item of the main package as an image for the given number of seconds.
        /// </summary>
        public void ShowImage(string imageName, float duration = 0)
        {
            GRoot.inst.AddChild(Panel_ShowImage);
            Panel_ShowImage.visible = true;
            Panel_ShowImage.icon =  $"{URL_Prefix}{PackageName_Main}/{imageName}";

            // A previous hide timer is stopped, so only the latest image's duration counts.
            if (coroutine_ShowImage != null)
            {
                StopCoroutine(coroutine_ShowImage);
            }
           
            // Unlike ShowDialogueEntry, this method does not replace a small duration, so the
            // default of 0 hides the image as soon as the zero-length wait ends.
            coroutine_ShowImage = StartCoroutine(WaitForSeconds(duration, () =>
            {
                Panel_ShowImage.visible = false;
            }));
        }

        /// <summary>
        /// Only clears visibility; the panel stays a child of the root.
        /// </summary>
        public void HideImage()
        {
            Panel_ShowImage.visible = false;
        }

        #endregion
        
        #endregion

        #region 游戏全局事件
        /// <summary>
        /// Puts the UI back into its starting state: it stops timers, restores visibility of
        /// controls that the tutorial actions may have hidden, resets every toggle, and plays the
        /// view reset transitions.
        /// </summary>
        public void Initialize()
        {
            CancelAllDelayEvent();
            // Stops every coroutine on this behaviour, including the pending dialog and image hide
            // timers, after the delayed-event list has been cleared.
            StopAllCoroutines();
            
            // 相关界面显示回退
            UIView_Game_Construction.m_Btn_Remove.visible = true;
            // Undoes each visibility change the PerformAction cases can make.
            UIView_Game.m_Btn_AttackInfo.visible = true;
            UIView_Game_Construction.m_UIPanel_CraftTable.visible = true;
            UIView_Game_Construction.m_Bottom_1.visible = true;
            UIView_Game_Construction.m_Bottom_2.visible = true;
            UIView_Game_Construction.m_Component_RightCorner.visible = true;
            
            UIView_Game_Construction.m_Btn_StartBattle.visible = true;
            UIView_Game_Construction.m_Btn_DrawCard.visible = true;
            UIView_Game_Construction.m_Button_SupplyCount.visible = true;
            UIView_Game_Construction.m_Component_GainChip.visible = true;
            UIView_Game_Construction.m_UIPanel_DropLevel.visible = true;
            UIView_Game_Construction.m_Button_SupplyLevel.visible = true;
            UIView_Game_Construction.m_Label_UpgradeSupplyLevelCost.visible = true;
            // Clears the dialog label and the image panel.
            HideDialogueEntry();
            
            // Resets the values read back through GetData for dialogs.
            lastShowDialogueEntry = 0;
            timeShowDialogueEntry = 0f;
            toggleBtn_UpgradeSupplyLevel = true;
            toggleBtn_StartBattle = true;
            toggleBtn_BuyGround_Tutorial = true;
            toggleBtn_BuyGround_SystemPlugin = true;
            toggleUIPanel_Backpack = true;
            toggleUIPanel_SystemPlugin = true;
            toggleBuildingInfoThumbnail = false;
            
            // Makes Update_Cursor return to the normal cursor set.
            inRemoveState = false;

            // Hides the backpack's notice mark and clears the backpack selection and tooltip.
            UIView_Game_Construction.m_Button_Backpack.m_Component_ExclamationMark.visible = false;
            UIView_Game_Construction.m_UIPanel_Backpack.HideTooltip_ClearSelection();
            UIView_Game_Construction.m_UIPanel_SystemPlugin.OnClick_Stage();

            // Reset transitions for the whole construction view and for the right corner
            // component.
            UIView_Game_Construction.m_Transition_Reset.Play();
            UIView_Game_Construction.m_Component_RightCorner.m_Transition_Reset.Play();
            
            UIView_Game_Construction.StopAllTransition();
            
            HideImage();
        }
        
        /// <summary>
        /// Called by InvokeInstantEvent for the monster-killed event; forwards to the boss HP bar.
        /// </summary>
        public void OnMonsterDie()
        {
            UIView_Game_Battle.m_BossHPBar_Zealot.OnMonsterDie();
        }

        /// <summary>
        /// Passes the replaced and replacing building references on to the building panel.
        /// </summary>
        public void OnBuildingReplace(UPRef<Building> from, UPRef<Building> to)
        {
            uiView_game_construction.m_UIPanel_Building.OnBuildingReplace(from, to);
        }
        
        // 刷新UI
        private void RefreshUI()
        {
            UIView_Game.Refresh();
        }
        
        // Esc按键按下
        private void OnEscKeyDown()
        {
            // Closes every open panel in one press, each through its own close or toggle button;
            // the options window opens only when nothing was open. For example, with the backpack
            // and craft table both open, one press closes both and does not open options.
            bool hasClosed = false;
            
            // The panels are checked in a fixed order, but every check runs, so several panels can
            // be closed by one call.
            if (UIView_Game.is_PanelAttackInfo_Visible)
            {
                UIView_Game.m_Btn_AttackInfo.SimulateClick();
                hasClosed = true;
            }
            
            if (UIView_Game.m_UIPanel_MonsterInfo.visible)
            {
                UIView_Game.m_Button_MonsterInfo.SimulateClick();
                hasClosed = true;
            }
            
            if (UIView_Game_Construction.is_CraftTable_Visible)
            {
                UIView_Game_Construction.m_Btn_CraftTable.SimulateClick();
                hasClosed = true;
            }
            
            if (UIView_Game_Construction.m_UIPanel_Building.visible)
            {
                UIView_Game_Construction.m_UIPanel_Building.m_Button_Close.SimulateClick();
                hasClosed = true;
            }
            
            if (UIView_Game_Construction.m_UIPanel_DrawCard.visible)
            {
                UIView_Game_Construction.m_UIPanel_DrawCard.m_Button_Close.SimulateClick();
                hasClosed = true;
            }

            if (UIView_Game_Construction.is_Backpack_Visible)
            {
                UIView_Game_Construction.m_Button_Backpack.SimulateClick();
                hasClosed = true;
            }
            
            if (UIView_Game_Construction.is_SystemPlugin_Visible)
            {
                UIView_Game_Construction.m_Button_SystemPlugin.SimulateClick();
                hasClosed = true;
            }

            // Only reached as a fallback, when none of the checks above found an open panel.
            if (!hasClosed)
            {
                UIView_Game.m_Btn_Option.SimulateClick(); // 打开设置窗口
            }
        }
        #endregion
        
        #region 系统日志
        
        /// <summary>
        /// Each flag gates one of the logging wrappers below; while a flag is false, its wrapper
        /// writes nothing.
        /// </summary>
        public bool EnableLog;
        public bool EnableLogWarning;
        public bool EnableLogError;

        /// <summary>
        /// Passes the message to Unity's Debug.Log only while EnableLog is true.
        /// </summary>
        public void Log(object message)
        {
            if (EnableLog)
            {
                Debug.Log(message);
            }
        }

        public void LogWarning(object message)
        {
            if (EnableLogWarning)
            {
                Debug.LogWarning(message);
            }
        }

        public void LogError(object message)
        {
            if (EnableLogError)
            {
                Debug.LogError(message);
            }
        }
        
        #endregion
    }
}
