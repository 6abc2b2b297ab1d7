/*
 * Runs the supply card draw of the construction phase. Cards start face down, and clicking one
 * flips it through Game_Construction, initializing the supply on the first flip, until flipping is
 * done. After that, clicking a selected face-up card again takes it, or one of four buttons takes
 * a derived building: its downgrade, its upgrade when another flipped card repeats it, its
 * upgrade's upgrade with two repeats, or the product of a recipe whose components are all flipped.
 * State comes from ConstructionData and the list's selected index. The IsHighlight predicate is
 * swapped as the pointer moves over the buttons, and the craft table view is refreshed after each
 * swap.
 */
namespace UIPackage_Main;

using System;
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using System.Collections.Generic;
using DataSystem;
using UISystem;
using Utility;

public class UI_UIPanel_DrawCard : GComponent
{
    public GButton m_Button_Close;
    public GList m_list;
    public GButton m_Btn_Craft;
    public GButton m_Btn_TakeDowngrade;
    public GButton m_Btn_2in1;
    public GButton m_Btn_3in1;
    public UI_UIPanel_Building_Upgrade m_UIPanel_Building_Upgrade;
    public const string URL = "ui://oky0ubd1lv1t3";



    /// <summary>
    /// Public predicate deciding whether a building setting is highlighted. OnCreate sets it to the
    /// card roll-over check, each button roll-over swaps in that button's check, and roll-out
    /// restores the default. Each change is followed by a craft table refresh.
    /// </summary>
    public Func<BuildingSetting, bool>? IsHighlight;

    /// <summary>
    /// List index of the face-up card under the pointer, or -1 when none, as set on roll-out.
    /// </summary>
    public int RollOveredIndex = -1;


    public static UI_UIPanel_DrawCard CreateInstance()
    {
        return (UI_UIPanel_DrawCard)UIPackage.CreateObject("UIPackage_Main", "UIPanel_DrawCard");
    }

    public UI_UIPanel_DrawCard()
    {
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        m_Button_Close = (GButton)GetChildAt(1);
        m_list = (GList)GetChildAt(2);
        m_Btn_Craft = (GButton)GetChildAt(3);
        m_Btn_TakeDowngrade = (GButton)GetChildAt(4);
        m_Btn_2in1 = (GButton)GetChildAt(5);
        m_Btn_3in1 = (GButton)GetChildAt(6);
        m_UIPanel_Building_Upgrade = (UI_UIPanel_Building_Upgrade)GetChildAt(7);

        OnCreate();
    }



    void OnCreate()
    {
        // Items exist once numItems is set, so this loop wires handlers, transition speeds and the
        // side controller on every supply card a single time.
        m_list.numItems = Construction.TotalSupplyChoices;
        for (int i = 0; i < m_list.numItems; i++) {
            if (m_list.GetChildAt(i) is UI_Item_Supply supplyItem) {
                supplyItem.onClick.Add(OnClicked_Item);
                supplyItem.onRollOver.Add(OnRollOver_Item);
                supplyItem.onRollOut.Add(OnRollOut_Item);
                supplyItem.m_t0.timeScale = 4f;
                supplyItem.m_t1.timeScale = 2f;
                supplyItem.m_c_side.selectedIndex = 1;
            }
        }


        this.m_Btn_Craft.onClick.Add(OnClicked_Btn_Craft);
        this.m_Btn_TakeDowngrade.onClick.Add(OnClicked_Btn_TakeDowngrade);
        this.m_Btn_2in1.onClick.Add(OnClicked_Btn_Take2in1);
        this.m_Btn_3in1.onClick.Add(OnClicked_Btn_Take3in1);

        //Highlighting
        this.IsHighlight =this.IsHighlight_OnRollOverSetting;
        this.m_Btn_TakeDowngrade.onRollOver.Add(OnRollOverBtn_TakeDowngrade);
        this.m_Btn_2in1.onRollOver.Add(OnRollOverBtn_2in1);
        this.m_Btn_3in1.onRollOver.Add(OnRollOverBtn_3in1);
        this.m_Btn_Craft.onRollOver.Add(OnRollOverBtn_Craft);

        this.m_Btn_TakeDowngrade.onRollOut.Add(OnRollOutButton);
        this.m_Btn_2in1.onRollOut.Add(OnRollOutButton);
        this.m_Btn_3in1.onRollOut.Add(OnRollOutButton);
        this.m_Btn_Craft.onRollOut.Add(OnRollOutButton);

        this.m_Button_Close.onClick.Add(OnClicked_Btn_Close);

        this.m_UIPanel_Building_Upgrade.visible = false;
    }

    Utility.Random.SystemRandom Rnd =>Utility.Random.SystemRandom.Inst;
    
    /// <summary>
    /// Default highlight: true only for the setting of the card under the pointer.
    /// </summary>
    public bool IsHighlight_OnRollOverSetting(BuildingSetting setting)
    {
        return RollOveredBuildingSetting== setting;
    }

    
    public bool IsHighlight_OnSelectSetting(BuildingSetting setting)
    {
        return SelectedBuildingSetting ==setting;
    }

    /// <summary>
    /// Highlights only the downgrade of the selected card, and only after flipping is done.
    /// </summary>
    public bool IsHighlight_OnRollOverBtn_TakeDowngrade(BuildingSetting setting)
    {
        bool panelFlipDone = Construction.Supply_FlipDone;

        bool result=false;
        if (panelFlipDone && ExistDowngrade && SelectedBuildingSetting_DownGrade == setting) {
            result = true;
        }
        
        return result;
    }


    public bool IsHighlight_OnRollOverBtn_2in1(BuildingSetting setting)
    {
        bool panelFlipDone = Construction.Supply_FlipDone;

        bool result=false;
        // The && order matters. CanMerge2 confirms an upgrade exists before UpgradeTarget is read,
        // so a missing selection or upgrade never reaches the dereference.
        if (panelFlipDone && CanMerge2() && SelectedBuildingSetting.UpgradeTarget == setting) {
            result = true;
        }

        return result;
    }

    public bool IsHighlight_OnRollOverBtn_3in1(BuildingSetting setting)
    {
        bool panelFlipDone = Construction.Supply_FlipDone;

        bool result=false;
        // Likewise, CanMerge3 confirms both upgrade steps exist before the chained UpgradeTarget
        // is read.
        if (panelFlipDone && CanMerge3() && SelectedBuildingSetting.UpgradeTarget.UpgradeTarget == setting) {
            result = true;
        }

        return result;
    }

    public bool IsHighlight_OnRollOverBtn_Craft(BuildingSetting setting)
    {
        bool panelFlipDone = Construction.Supply_FlipDone;

        bool result = false;
        // Highlights the product and every component of the first recipe the selected card can
        // complete.
        if (panelFlipDone && TryGetCraftSetting(SelectedBuildingSetting,out var craftSetting)) {
            foreach (var component in craftSetting.Components) {
                if (component == setting) {
                    result = true;
                    break;
                }
            }
            if (craftSetting.Product == setting) {
                result = true;
            }
        }

        return result;
    }
    
    //HighlightsForRollOver



    BuildingSetting? RollOveredBuildingSetting => SupplyList.TryGet(RollOveredIndex);


    //Select Infos
    BuildingSetting? SelectedBuildingSetting=>SupplyList.TryGet(SelectedIndex);
    BuildingSetting? SelectedBuildingSetting_DownGrade => GetDowngrade(SelectedBuildingSetting);
    bool ExistUpgrade => SelectedBuildingSetting?.UpgradeTarget is not null;
    bool ExistUpgrade2 => SelectedBuildingSetting?.UpgradeTarget?.UpgradeTarget is not null;
    bool ExistDowngrade => SelectedBuildingSetting_DownGrade is not null;

    //使用条件
    int GetRepeatCount() {
        // Counts flipped cards, other than the selected one, that hold the same setting. Example:
        // flipped indices 0, 2 and 3 with card 2 selected, and cards 0 and 3 equal to it, gives 2.
        // That is enough for both CanMerge2 and CanMerge3 if the upgrades exist.
        int repeatCount = 0;
        foreach (var i in ConstructionData.SupplyFlipedIndices) {
            if (i == SelectedIndex)
                continue;

            if (SupplyList[i] == SelectedBuildingSetting) {
                repeatCount++;
            }
        }
        return repeatCount;
    }
    /// <summary>
    /// Needs an upgrade target and at least one other flipped copy of the selected card. CanMerge3
    /// below needs a second upgrade step and at least two copies.
    /// </summary>
    bool CanMerge2() {

        if (!ExistUpgrade)
            return false;

        int repeatCount = GetRepeatCount();
        if (repeatCount < 1) {
            return false;
        }
        else {
            return true;
        }
    }

    bool CanMerge3() {

        if (!ExistUpgrade2)
            return false;

        int repeatCount = GetRepeatCount();
        if (repeatCount < 2) {
            return false;
        }
        else {
            return true;
        }
    }


    //能否降级
    BuildingSetting? GetDowngrade(BuildingSetting setting)
    {
        // No selected item means no downgrade. Otherwise the selected setting is looked up in the
        // game's downgrade table, and a missing entry also gives null.
        if (SelectedUIItem == null)
            return null;

        if (!Main.GameSetting.BuildingDowngradeDict.TryGetValue(SelectedBuildingSetting, out var result)) {
            return null;
        }

        return result;
    }

    //能够制作
    bool TryGetCraftSetting(BuildingSetting setting, out BuildingCraftSetting craftSetting)
    {
        //获取可能的配方，也就是拥有这个组件的配方
        foreach (BuildingCraftSetting item in Main.GameSetting.CraftSettingLookup_ByComponent[setting]) {
            // Recipes are tried in lookup order and the first whose components are all flipped
            // wins, so that order decides the result when several recipes match.
            if (ContainsComponents(item)) {
                craftSetting = item;
                return true;
            }
        }

        //如果上述失败，则置为null
        craftSetting = null;
        return false;
    }

    //是否包含合成所需组件
    bool ContainsComponents(BuildingCraftSetting craftSetting)
    {
        // A recipe with more components than can ever be flipped is rejected before the search.
        if (craftSetting.Components.Count > Construction.MaxFlipCount) {
            return false;
        }
        //需要的合成组件是否都已经翻出
        foreach (var component in craftSetting.Components) {
            // Each component only needs some flipped card equal to it. Counts are not compared, so
            // a recipe listing the same building twice is met by one flipped copy.
            bool contains = false;
            foreach (var index in ConstructionData.SupplyFlipedIndices) {
                if (component == SupplyList[index]) {
                    contains = true;
                    break;
                }
            }
            if (!contains) {
                return false;
            }
        }

        return true;
    }

    //Events
    void OnRollOverBtn_TakeDowngrade()
    {
        // Each button roll-over swaps the highlight predicate and refreshes the craft table.
        // OnRollOutButton restores the card roll-over predicate the same way.
        this.IsHighlight = IsHighlight_OnRollOverBtn_TakeDowngrade;
        UpdateCraftTableUI();
    }

    void OnRollOverBtn_2in1()
    {
        this.IsHighlight = IsHighlight_OnRollOverBtn_2in1;
        UpdateCraftTableUI();
    }

    void OnRollOverBtn_3in1()
    {
        this.IsHighlight = IsHighlight_OnRollOverBtn_3in1;
        UpdateCraftTableUI();
    }

    void OnRollOverBtn_Craft() {
        this.IsHighlight = IsHighlight_OnRollOverBtn_Craft;
        UpdateCraftTableUI();
    }

    void OnRollOutButton()
    {
        this.IsHighlight = IsHighlight_OnRollOverSetting;
        UpdateCraftTableUI();
    }



    //合成
    void OnClicked_Btn_Craft()
    {
        // The guards here and in the other take handlers match those in UpdateTakeButtons, so a
        // click only acts when its button would be enabled.
        if (Construction.Supply_FlipDone && TryGetCraftSetting(SelectedBuildingSetting, out var craftSetting)) {
            Construction.Supply_Take(craftSetting.Product);
            UpdateCraftTableUI();
        }
    }

    void OnClicked_Btn_TakeDowngrade() {
        if (Construction.Supply_FlipDone && ExistDowngrade) {
            var result = SelectedBuildingSetting_DownGrade;

            Construction.Supply_Take(result);
            UpdateCraftTableUI();
        }
    }

    void OnClicked_Btn_Take2in1() {
        if (Construction.Supply_FlipDone && CanMerge2()) {
            var result = this.SelectedBuildingSetting.UpgradeTarget;

            Construction.Supply_Take(result);
            UpdateCraftTableUI();
        }
    }

    void OnClicked_Btn_Take3in1() {
        if (Construction.Supply_FlipDone && CanMerge3()) {
            var result = this.SelectedBuildingSetting.UpgradeTarget.UpgradeTarget;

            Construction.Supply_Take(result);
            UpdateCraftTableUI();
        }
    }

    UI_Item_Supply? SelectedUIItem {
        get {
            // A selectedIndex of -1 (no selection), or one at or past the item count, yields null.
            if (m_list.selectedIndex < 0 || m_list.selectedIndex >= m_list.numItems)
                return null;
            return m_list.GetChildAt(m_list.selectedIndex) as UI_Item_Supply;
        }
    }
    int SelectedIndex => m_list.selectedIndex;

    void OnClicked_Item(EventContext context)
    {
        if (context.sender is UI_Item_Supply item) {
            // Face-up branch: a second click on the already selected card takes it once flipping
            // is done. A click on a different face-up card only moves the selection.
            if (item.FrontSide) {
                if (SelectedUIItem == item) {
                    if (Construction.Supply_FlipDone) {
                        foreach (var child in m_list.GetChildren()) {
                            if (child is UI_Item_Supply item1) {
                                if (item1.m_t1.playing) {
                                    // Stop(true, true) jumps each playing m_t1 transition to its
                                    // end and runs its completion callback before the take
                                    // refreshes the views.
                                    item1.m_t1.Stop(true, true);
                                }
                            }
                        }
                        Construction.Supply_Take(this.SelectedBuildingSetting);
                        UpdateCraftTableUI();
                    }
                }
                else {
                    m_list.ClearSelection();
                    item.selected = true;
                    UpdateCraftTableUI();
                }
            }
            else {
                // Face-down cards flip only while flipping is not done. The first flip, when no
                // card is flipped yet, initializes the supply before Supply_Flip is called with
                // the card's list index.
                if (Construction.Supply_FlipDone == false) {
                    if (Construction.Supply_FlippedCount == 0) {
                        Construction.Supply_TryInit(true);
                    }
                    Construction.Supply_Flip(m_list.GetChildIndex(item));
                    m_list.ClearSelection();
                    item.selected = true;
                    UpdateCraftTableUI();
                    UIManager.Inst.PlaySound_FlipCard();
                }
            }
        }
        // Runs after every click, including clicks that change nothing, so button states follow
        // the current selection.
        UpdateTakeButtons();
    }

    void OnRollOver_Item(EventContext context)
    {
        if (context.sender is UI_Item_Supply item) {
            // Only face-up cards show the detail panel and set RollOveredIndex. Face-down cards
            // are ignored here.
            if (item.FrontSide) {
                m_UIPanel_Building_Upgrade.SetBuilding(item.BuildingSetting);

                m_UIPanel_Building_Upgrade.visible = true;

                this.RollOveredIndex =m_list.GetChildIndex(item);
                UIManager.Inst.UIView_Game_Construction.UpdateUI_CraftTable();
            }
        }
    }

    void OnRollOut_Item(EventContext context)
    {
        // Runs for any card, face-down ones included, and always clears the hovered index.
        m_UIPanel_Building_Upgrade.visible = false;

        this.RollOveredIndex = -1;
        UIManager.Inst.UIView_Game_Construction.UpdateUI_CraftTable();

    }

    /// <summary>
    /// Cancel is only signalled while no card has been flipped. After the first flip this button
    /// does nothing.
    /// </summary>
    void OnClicked_Btn_Close()
    {
        //玩家还没有翻开卡片
        if (Construction.Supply_FlippedCount == 0) {
            Main.FSMAgent.SendSignal(FSM_Main.State_Game_Construction.Signals.Cancel);
        }
    }
    

    /// <summary>
    /// These read through Main.Game on every access, so they always see the current game and save
    /// data.
    /// </summary>
    Game Game => Main.Game;
    Game_Construction Construction => this.Game.Construction;
    Game_Construction.SaveData ConstructionData=> Main.Game.Data.ConstructionData;
    List<BuildingSetting> SupplyList => Main.Game.Data.ConstructionData.SupplyList;

    //Update UI: Buttons
    void UpdateCraftTableUI() {

        UIManager.Inst.UIView_Game_Construction.UpdateUI_CraftTable();
    }

    public void UpdateTakeButtons()
    {
        bool panelFlipDone = Construction.Supply_FlipDone;
        // Each button is enabled by the same condition its click handler checks, and all four stay
        // disabled until flipping is done.
        this.m_Btn_Craft.enabled = panelFlipDone && this.TryGetCraftSetting(SelectedBuildingSetting, out var craftSetting);
        this.m_Btn_TakeDowngrade.enabled = panelFlipDone && this.ExistDowngrade;
        this.m_Btn_2in1.enabled = panelFlipDone && this.CanMerge2();
        this.m_Btn_3in1.enabled = panelFlipDone && this.CanMerge3();
    }

    public void UpdateUI()
    {
        // A card is face up exactly when its index is in SupplyFlipedIndices. Its content is only
        // refreshed where SupplyList has a setting at that index.
        for (int i = 0; i < m_list.numItems; i++) {
            if (m_list.GetChildAt(i) is UI_Item_Supply item) {

                //update side
                item.FrontSide=ConstructionData.SupplyFlipedIndices.Contains(i);

                //update description
                var buildingSetting = SupplyList.TryGet(i);
                if (buildingSetting != null) {
                    item.UpdateUI(new Item(buildingSetting));
                }

            }
        }
        UpdateTakeButtons();
    }

    public void Show()
    {
        // Show and Hide both hide the building detail panel, so a detail view from an earlier
        // hover is not left showing.
        this.visible = true;
        m_UIPanel_Building_Upgrade.visible = false;
    }

    public void Hide()
    {
        this.visible = false;
        m_UIPanel_Building_Upgrade.visible = false;
    }


}
