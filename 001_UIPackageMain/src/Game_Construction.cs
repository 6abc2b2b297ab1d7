/*
 * Runs the construction phase between battles: weighted card-draw supply offers, system plugin
 * rewards, placing and removing buildables, upgrading and crafting turrets, and the checks before
 * battle may start. State that is serialized lives in SaveData, reached through
 * Game.Data.ConstructionData. The craft buffers, the placement preview and the selection are kept
 * only in memory. Terrain.Data.NewAddedBuildable records what was placed during this phase; it
 * decides what may be removed freely, and End clears it. Moves to other phases go out as FSM
 * signals (Success, DrawCard, StartBattle, Cancel). Crafting runs in two steps: GetCraftComponents
 * fills the buffers, then ExecuteCraftWithSelectedBuilding consumes exactly what they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuildingSystem;
using DataSystem;
using EquipmentSystem;
using FairyGUI;
using static FSM_Main;
using Fields;
using Newtonsoft.Json;
using SystemPluginSystem;
using TerrainSystem;
using UISystem;
using UnityEngine;
using UnityEngine.Events;
using Utility;
using Utility.DataSystem;
using Utility.Math;
using Utility.PoolSystem;
using Utility.Random;
/// <summary>
/// 游戏关卡/建造环节 (Level/Construction)
/// </summary>
public class Game_Construction
{
    /// <summary>
    /// Terrain buildings chosen as craft ingredients by the last CanCraftWithSelectedBuilding call;
    /// ExecuteCraftWithSelectedBuilding consumes whatever this and the two sets below hold when it
    /// runs, so they must still hold that check's result.
    /// </summary>
    public readonly HashSet<Building> craftBuffer_OnTerrain = new();
    private readonly HashSet<BuildingSetting> craftBuffer_InInventory = new();
    /// <summary>
    /// Each entry pairs a universal item with how many of it to consume; filled only when terrain
    /// and inventory ingredients fall short.
    /// </summary>
    private readonly HashSet<(Item item, int count)> craftBuffer_UniversalItem = new();
    //
    private Game Game => Main.Game;
    private TerrainObject Terrain => Game.Terrain;
    private Inventory Inventory => Game.Inventory;
    /// <summary>
    /// Serialized per-phase state: the supply offer, flipped indices, plugin rewards and whether a
    /// card was drawn.
    /// </summary>
    private SaveData Data => Game.Data.ConstructionData;
    //
    /// <summary>
    /// 鼠标悬停的坐标
    /// </summary>
    public Vector2Int? MouseCoord => Game.MouseCoord;
    /// <summary>
    /// Compared with the pointer position every frame; any change, however small, resets afkTimer.
    /// </summary>
    private Vector2 lastMousePosition;
    /// <summary>
    /// 防止AFK
    /// </summary>
    public float afkTimer;
    /// <summary>
    /// Seconds since UIManager last showed a dialogue entry, or 0 while none has been recorded;
    /// recomputed every Update.
    /// </summary>
    public float timeSinceLastShowDialogueEntry;

    /// <summary>
    /// 放置建筑时，部分建筑会有预览，放置坐标会和鼠标坐标存在差异
    /// </summary>
    public Vector2Int? BuildCoord { get; private set; }

    /// <summary>
    /// 放置场内物件，如果是建筑，则仅建筑
    /// </summary>
    public IBuildable OnBuildObject { get; private set; }
    /// <summary>
    /// 选中场内物件，如果是建筑，则仅建筑
    /// </summary>
    public UPRef<Building> SelectedBuilding { get; private set; }
    /// <summary>
    /// 当前选中的装备
    /// </summary>
    public Equipment SelectedEquipment { get; set; }
    /// <summary>
    /// Set by GetCraftComponents when universal items are needed; TryCraftWithSelectedBuilding then
    /// asks for confirmation before crafting.
    /// </summary>
    private bool canUseUniversalItemToCraft = false;

    //共同
    public void Start()
    {
        ClearSelection();
        // The supply offer, plugin rewards and new-placement record are reset only on a fresh
        // entry; when Game.IsLoaded is true they are kept, so a restored offer survives.
        if (Game.IsLoaded == false)
        {
            Supply_Clear();
            Plugin_Clear();
            Terrain.Data.NewAddedBuildable.Clear();
            foreach (UPRef<Building> buildingRef in Terrain.Data.BuildingRefs)
            {
                // The null-conditional skips refs whose component no longer exists.
                buildingRef.Component?.OnConstructionStart(Game);
            }
            Game.Context.InvokeEvent(Events_Game.Game_OnConstructionStart);
        }
        Terrain.PathIndicator.EnableArrow = true;
        Main.GameLog.ConstructionStart();

        // Both timers restart at every phase entry, loaded or not.
        afkTimer = timeSinceLastShowDialogueEntry = 0;
    }
    public void End()
    {
        // Only tile groups placed this phase open fog, each within MapVisualRange, and region
        // triggers are retested after each one; buildings in the set open nothing.
        foreach (IBuildable buildable in Terrain.Data.NewAddedBuildable)
        {
            if(buildable is TileGroup tileGroup)
            {
                Terrain.Data.OpenFog(tileGroup.UPRef, Game.GameSetting.MapVisualRange);
                Terrain.Data.Trigger_TestRegions();
            }
        }
        // After clearing, nothing from this phase counts as new, so CanOnlyRemoveInCurrentLevel
        // buildings need the confirmation popup in later phases.
        Terrain.Data.NewAddedBuildable.Clear();
        Terrain.PathIndicator.EnableArrow = false;

        Main.GameLog.ConstructionEnd();
        Game.Context.InvokeEvent(Events_Game.Game_OnConstructionEnd);
    }
    public void Update()
    {
        UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnConstructionTick);

        AFKDetector();
        ShowDialogueDetector();
        // 更新建造提示
        ConstructionTipManager.Inst.ShowMouseHoverEffect(Game.Terrain, Game.MouseCoord);
    }

    private void AFKDetector()
    {
        if (lastMousePosition == Stage.inst.touchPosition)
        {
            afkTimer += Time.deltaTime;
        }
        else
        {
            afkTimer = 0;
        }
        lastMousePosition = Stage.inst.touchPosition;
    }
    private void ShowDialogueDetector() 
    {
        // A recorded time within 0.01 of zero means no dialogue entry yet and gives 0; otherwise
        // elapsed time, e.g. entry at 12.0 s and now 15.5 s gives 3.5.
        timeSinceLastShowDialogueEntry = Math.Abs(UIManager.Inst.timeShowDialogueEntry) < 0.01f ? 0 : Time.timeSinceLevelLoad - UIManager.Inst.timeShowDialogueEntry;
    }
    private void UpdatePathField()
    {
        Game.Terrain.UpdatePathField();
    }

    /// <summary>
    /// Swaps one building for another at the same coordinate, keeping orientation, new-this-phase
    /// status and, if asked, turret equipment; does nothing but warn when either ref is default.
    /// </summary>
    private void ReplaceBuilding(UPRef<Building> from, UPRef<Building> to, bool keepEquipments)
    {
        if ((from == default) || (to == default))
        {
            UnityEngine.Debug.LogWarning("ReplaceBuilding : from == null || to == null");
            return;
        }

        // Orientation is copied before AddBuilding so the new building is placed already facing
        // the same way.
        to.Component.LocalOrientation = from.Component.LocalOrientation;

        // The coordinate is read before RemoveBuilding, while the old building is still on the
        // terrain.
        Vector2Int coord = from.Component.Coord;
        HashSet<IBuildable> newAddedBuildable = Terrain.Data.NewAddedBuildable;
        // Moving membership keeps an upgraded building removable for free this phase, just like
        // the one it replaced.
        if (newAddedBuildable.Contains(from.Component))
        {
            newAddedBuildable.Remove(from.Component);
            newAddedBuildable.Add(to.Component);
        }

        Terrain.Data.RemoveBuilding(from, true, false);
        Terrain.Data.AddBuilding(coord, to, false, true);
        if (keepEquipments)
        {
            if (from.Component is Building_Turret from_Turret && to.Component is Building_Turret to_Turret)
            {
                // Iterates over a pooled copy because RemoveEquipment changes
                // from_Turret.Equipments during the loop.
                using (var equipments_ref = BufferList<Equipment>.Spawn(from_Turret.Equipments))
                {
                    foreach (Equipment equipment in equipments_ref)
                    {
                        from_Turret.RemoveEquipment(equipment, false, false, true);
                        to_Turret.AddEquipment(equipment);
                    }
                }
                // Runs once, after every piece of equipment has been moved over.
                to_Turret.RemoveExtraEquipment();
            }
        }
        UIManager.Inst.OnBuildingReplace(from, to);
        // Despawned last, so the old ref is still valid while the UI handles the replacement.
        from.Despawn();
    }
    //Supply
    #region 抽卡相关

    /// <summary>
    /// 可翻牌数
    /// </summary>
    public int MaxFlipCount => Game.Context.GetValue(F_Game.Game_Supply_FlipChances).AsInt();
    /// <summary>
    /// 抽卡总数
    /// </summary>
    public int TotalSupplyChoices => 9;
    /// <summary>
    /// Counts distinct flipped indices; Supply_FlipDone is true once this reaches MaxFlipCount or
    /// all 9 cards.
    /// </summary>
    public int Supply_FlippedCount => Data.SupplyFlipedIndices.Count;
    /// <summary>
    /// 完成翻牌
    /// </summary>
    public bool Supply_FlipDone => Supply_FlippedCount >= MaxFlipCount || !(Supply_FlippedCount < TotalSupplyChoices);
    /// <summary>
    /// 正在翻牌
    /// </summary>
    public bool Supply_IsTaking => Supply_FlippedCount > 0;
    /// <summary>
    /// The same empty-list test Supply_TryInit uses to decide whether to roll a new offer.
    /// </summary>
    public bool Supply_IsInited => Data.SupplyList.Count > 0;
    /// <summary>
    /// Rolls TotalSupplyChoices (9) turret settings by the current supply level's weights, only
    /// when no offer exists or forced is true, then refreshes the draw UI.
    /// </summary>
    public void Supply_TryInit(bool forced = false)
    {
        // The non-short-circuit | evaluates both bools; the result equals ||.
        if (Data.SupplyList.Count == 0 | forced)
        {
            Supply_Clear();
            var supplyLevelSetting = Game.Data.SupplyLevelSetting;
            // Only Turret-type settings can be offered.
            var supplies = Main.GameSetting.BuildingSettings_ByType[DataSystem.BuildingSetting.BuildingTypes.Turret];
            for (int i = 0; i < TotalSupplyChoices; i++)
            {
                // 改为支持权重匹配关卡等级
                BuildingSetting spply = supplies.GetWeightedElement(SystemRandom.Inst, supplyLevelSetting.GetWeight);
                // When the ban flag is on and a category is set, any pick whose SettingName
                // contains the category is rerolled.
                if (Game.Context.GetValue(F_Game.Game_CannotDrawnCertainCard).AsBool(false) &&
                    string.IsNullOrEmpty(Game.Data.CannotDrawnCardCategory) == false)
                {
                    // 限制抽到指定名字的卡牌，最多随机50次
                    int attempts = 50;
                    // At most 50 rerolls; if all of them still match, the last pick is kept even
                    // though it contains the category.
                    while (spply.SettingName.Contains(Game.Data.CannotDrawnCardCategory))
                    {
                        spply = supplies.GetWeightedElement(SystemRandom.Inst, supplyLevelSetting.GetWeight);
                        attempts--;
                        if(attempts <= 0)
                            break;
                    }
                }

                // Picks are independent, so the same setting can appear more than once in one
                // offer.
                Data.SupplyList.Add(spply);
            }
            Supply_UpdateUI();
        }
    }
    /// <summary>
    /// Ignores an index already flipped, so repeated clicks don't change the count.
    /// </summary>
    public void Supply_Flip(int index)
    {
        if (Data.SupplyFlipedIndices.Contains(index))
        {
            return;
        }
        // With the reveal flag, one flip marks every index, so the flipped count reaches 9 and
        // Supply_FlipDone becomes true.
        if (Game.Context.GetValue(F_Game.Game_RevealAllSupplyCards).AsBool() == true)//揭示所有卡片
        {
            for (int i = 0; i < Data.SupplyList.Count; i++) 
            {
                Data.SupplyFlipedIndices.Add(i);
            }
        }
        else
        {
            Data.SupplyFlipedIndices.Add(index);
        }
        Supply_UpdateUI();
    }
    public void Supply_Take(BuildingSetting buildingSetting)
    {
        // Logs every flipped card alongside the one taken.
        Main.GameLog.RecordSupply(Data.SupplyFlipedIndices.Select(i => Data.SupplyList[i]), buildingSetting);
        StatisticsManager.HasDrawnCardInCurrentLevel = true;
        Data.CardDrew = true;
        Game.Inventory.Add(buildingSetting);
        // SupplyCount is the number of draws left; Supply_TryDrawCard checks it below.
        Game.Data.SupplyCount--;
        //快进计数
        Game.Data.FastForwardCounter = 0;
        // Cleared before the draw check, so Supply_TryInit below sees an empty list and rolls a
        // new offer.
        Supply_Clear();
        //UI
        UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnDrawCard);
        UIManager.Inst.UIView_Game_Construction.PlayGainChipAnim();
        UIManager.Inst.UIView_Game_Construction.PlayTearOffThenShowAnim();
        //检测继续抽卡/开始战斗
        if (Supply_TryDrawCard())
        {
            // More draws remain: roll a new offer for the next draw.
            Supply_TryInit();
        }
        else
        {
            // No draws left, so the FSM is told the draw step succeeded.
            Main.FSMAgent.SendSignal(State_Game_Construction.Signals.Success);
        }
    }
    public void Supply_Clear()
    {
        Data.SupplyList.Clear();
        Data.SupplyFlipedIndices.Clear();
    }
    /// <summary>
    /// OptIn serializes only the [JsonProperty] members; Json.NET fills the getter-only collections
    /// in place, which keeps them readonly.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SaveData
    {
        [JsonProperty] public bool CardDrew { get; set; }
        [JsonProperty] public List<BuildingSetting> SupplyList { get; } = new List<BuildingSetting>();
        /// <summary>
        /// A set, so each flipped index is stored once.
        /// </summary>
        [JsonProperty] public HashSet<int> SupplyFlipedIndices { get; } = new HashSet<int>();
        [JsonProperty] public List<SystemPlugin> PluginRewardList { get; } = new List<SystemPlugin>();
    }

    /// <summary>
    /// 抽牌UI 刷新
    /// </summary>
    private void Supply_UpdateUI()
    {
        UIManager.Inst.UIView_Game_Construction.UpdateUI_DrawCard();
    }
    #endregion
    //Plugin
    #region 插件相关
    public void Plugin_Init()
    {
        // Uses one plugin reward charge and offers two Common plugins and one Rare.
        Plugin_Clear();
        Game.Data.SystemPluginRewardCount--;
        _Plugin_Init(SystemPluginSetting.Rarities.Common);
        _Plugin_Init(SystemPluginSetting.Rarities.Common);
        _Plugin_Init(SystemPluginSetting.Rarities.Rare);
        // Shuffled so the Rare is not always in the last slot.
        Data.PluginRewardList.Shuffle(SystemRandom.Inst);
        Plugin_UpdateUI();
        Main.GameLog.RecordSystemPlugins(Data.PluginRewardList);
        // Each plugin found is taken out of the pool before being offered; a rarity with nothing
        // available is skipped with a warning, so the list can hold fewer than three.
        void _Plugin_Init(SystemPluginSetting.Rarities rarity)
        {
            var plugin = Game.Data.Plugin_GetByRarity(rarity, false);
            if (plugin != null)
            {
                Game.Data.Plugin_RemoveFromPool(plugin);
                Data.PluginRewardList.Add(new SystemPlugin(plugin));
            }
            else
            {
                UnityEngine.Debug.LogWarning($"Plugin_GetByRarity:{rarity} == null");
            }
        }
    }
    /// <summary>
    /// 检测是否完成了插件奖励
    /// </summary>
    public void Plugin_CheckHasReward()
    {
        // An empty reward list drops the remaining plugin reward count to zero and ends the step
        // with Success.
        if (Data.PluginRewardList.Count == 0)
        {
            Game.Data.SystemPluginRewardCount = 0;
            Main.FSMAgent.SendSignal(State_Game_Construction.Signals.Success);
        }
    }
    public void Plugin_Take(int index)
    {
        // An index TryGet can't resolve yields null and only a warning.
        var plugin = Data.PluginRewardList.TryGet(index);
        if (plugin != null)
        {
            Game.Inventory.Add(plugin);
            Main.GameLog.RecordSystemPlugin_Take(plugin);
        }
        else
        {
            UnityEngine.Debug.LogWarning($"index ={index} of PluginRewardList is invalid");
        }
    }
    public void Plugin_Clear()
    {
        Data.PluginRewardList.Clear();
    }
    #region UI
    private void Plugin_UpdateUI()
    {
        UIManager.Inst.UIView_Game_Construction.UpdateUI_PluginReward();
    }
    #endregion
    #endregion
    //Build
    #region 建造环节

    public void ClearSelection()
    {
        // Setting the default ref means no selection; Start calls this first on every phase entry.
        SelectedBuilding = default;
    }

    /// <summary>
    /// 尝试点选建筑
    /// </summary>
    /// <returns></returns>
    public bool TrySelectBuilding()
    {
        // Selection requires a hovered coordinate, a tile visible through the fog and a building
        // on that tile; any failure leaves the current selection unchanged.
        if (MouseCoord.HasValue == false)
        {
            return false;
        }
        if (Game.Terrain.Data.IsVisible(MouseCoord.Value) == false)
        {
            return false;
        }
        UPRef<Building> building = Terrain.Data.GetBuilding(MouseCoord.Value);
        if (building.Component == null)
        {
            return false;
        }
        SelectedBuilding = building;
        return true;
    }
    /// <summary>
    /// 旋转选中建筑
    /// </summary>
    public void RotateSelectedBuilding()
    {
        Building building = SelectedBuilding.Component;
        // Rotation is skipped while the pointer is over the selected building.
        if (building != null && !building.IsMouseHovered)
        {
            building.LocalOrientation += Rotation4.Right;
        }
    }

    /// <summary>
    /// 尝试升级选中建筑
    /// </summary>
    /// <returns></returns>
    public bool TryUpgradeSelectedBuilding()
    {
        // On success the selection follows the new building, since the old one is despawned during
        // replacement.
        if (TryUpgradeBuilding(SelectedBuilding, out UPRef<Building> upgraded))
        {
            SelectedBuilding = upgraded;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 尝试升级建筑
    /// </summary>
    /// <param name="buildingRef_Current"></param>
    /// <param name="costCurrency"></param>
    /// <param name="forceUpgrade"></param>
    /// <returns></returns>
    public bool TryUpgradeBuilding(UPRef<Building> buildingRef_Current, bool costCurrency = true, bool forceUpgrade = false)
    {
        // Overload for callers that don't need the upgraded ref.
        return TryUpgradeBuilding(buildingRef_Current, out _, costCurrency, forceUpgrade);
    }
    /// <summary>
    /// 尝试升级建筑
    /// </summary>
    /// <param name="refBuilding_Current"></param>
    /// <param name="refBuilding_Upgrade"></param>
    /// <param name="costCurrency"></param>
    /// <param name="forceUpgrade"></param>
    /// <returns></returns>
    public bool TryUpgradeBuilding(UPRef<Building> refBuilding_Current, out UPRef<Building> refBuilding_Upgrade, bool costCurrency = true, bool forceUpgrade = false)
    {
        // Set first so every failure path returns a default ref.
        refBuilding_Upgrade = default;
        // 检测可升级
        Building building = refBuilding_Current.Component;
        if (building == null)
        {
            return false;
        }
        // 检测是否满级
        if (forceUpgrade)
        {
            // forceUpgrade skips the CanUpgrade check but still requires an upgrade target to
            // exist.
            if(!building.HasUpgrade)
                return false;
        }else if (!building.CanUpgrade)
        {
            return false;
        }
        // 检测货币（如果需要的话）
        if (costCurrency)
        {
            // With costCurrency, currency 10 and cost 15 fails with nothing spent; with 20 the
            // cost is deducted, leaving 5. Without costCurrency the upgrade is free.
            if (Game.Data.Currency < building.UpgradeCost)
            {
                return false;
            }

            Game.Data.Currency -= building.UpgradeCost;
        }

        // The effect is spawned on the old building before it is replaced.
        building.SpawnUpgrade_Effect();
        
        refBuilding_Upgrade = Building.Spawn(building.UpgradeTarget);
        if (refBuilding_Upgrade.IsValid)
        {
            // Only a validly spawned upgrade is marked as met in statistics.
            StatisticsManager.Set_Building_hasMet(refBuilding_Upgrade.Component.Setting.SettingName, true);
        }
        ReplaceBuilding(from: refBuilding_Current, to: refBuilding_Upgrade, keepEquipments: true); //替换

        // The craft table is refreshed because the board's buildings changed.
        UpdateUI_CraftTable();
        Main.GameLog.RecordUpgradeTurret(building.Setting, refBuilding_Upgrade.Component.Setting, building.UpgradeCost);

        return true;
    }

    /// <summary>
    /// 获取合成当前形象的建筑的材料
    /// </summary>
    /// <returns></returns>
    public bool GetCraftComponents(
        BuildingCraftSetting craftSetting,
        HashSet<Building> buffer_OnTerrain,
        HashSet<BuildingSetting> buffer_InInventory,
        HashSet<(Item item, int count)> buffer_UniversalItem,
        Building fixedComponent = null)
    {
        // The buffers and the universal-item flag are reset on every call, so they only ever
        // describe this call's result.
        buffer_OnTerrain.Clear();
        buffer_InInventory.Clear();
        buffer_UniversalItem.Clear();
        canUseUniversalItemToCraft = false;
        if (craftSetting == null)
        {
            return false;
        }
        // Starts true when there is no fixed component, which disables the branch below; otherwise
        // only the first recipe slot matching the fixed component's setting is filled by it.
        bool containsFixedComponent = (fixedComponent == null);
        foreach (BuildingSetting buildingSetting in craftSetting.Components)
        {
            if (containsFixedComponent == false && buildingSetting == fixedComponent.Setting)
            {
                containsFixedComponent = true;
                buffer_OnTerrain.Add(fixedComponent);
                continue;
            }
            bool found_OnTerrain = false;
            //从场内找，加入场内的Buffer
            foreach (UPRef<Building> buildingRef_OnTerrain in Terrain.Data.BuildingRefs)
            {
                // Buildings already in the buffer are skipped, so a recipe that needs a setting
                // twice must find two separate buildings.
                if (buildingRef_OnTerrain &&
                    !buffer_OnTerrain.Contains(buildingRef_OnTerrain) &&
                    buildingRef_OnTerrain.Component.Setting == buildingSetting)
                {
                    buffer_OnTerrain.Add(buildingRef_OnTerrain);
                    found_OnTerrain = true;
                    break;
                }
            }
            //如果场内没有则从库存找，加入库存的Buffer
            if (!found_OnTerrain)
            {
                // Falls back to the inventory only when no unused terrain building matches.
                Item iteminInventory = Inventory.GetItem(buildingSetting);
                if (iteminInventory != null &&
                    iteminInventory.Category == Item.Categorys.Building &&
                    iteminInventory.Count >= 1)
                {//满足
                    buffer_InInventory.Add(buildingSetting);
                }
            }
        }
        // A pooled copy of the universal items, returned to the pool when the method exits.
        using var universalItems_Ref = BufferSet<Item>.Spawn(Game.Inventory.UniversalItems);
        int foundCount = buffer_OnTerrain.Count + buffer_InInventory.Count; // 已找到的数量
        if (foundCount >= craftSetting.Components.Count)
        { // 如果已找到的数量大于等于需求数量，则返回满足.
            return true;
        }
        else
        { // 否则如果具备万能库存 且 库存总数满足剩设的量，则自动消耗万能库存补全
            // Universal items stand in for any missing ingredient, one count per missing slot.
            int totalItemCount = universalItems_Ref.Sum(item => item.Count);
            int reqCount = craftSetting.Components.Count - foundCount;
            // E.g. a 3-part recipe with 1 part found needs 2; items with counts 1 and 5 total 6,
            // so the buffer gets (first, 1) and (second, 1).
            if (totalItemCount >= reqCount)
            {
                foreach (Item item in universalItems_Ref)
                {
                    // Stops as soon as the remaining need reaches zero, so later items aren't
                    // listed.
                    if(reqCount <= 0)
                        break;

                    int itemRequireCount = Mathf.Min(item.Count, reqCount);
                    reqCount -= itemRequireCount;
                    buffer_UniversalItem.Add((item, itemRequireCount));
                }
                canUseUniversalItemToCraft = true;
                return true;
            }
            else
            { // 否则返回不满足
                return false;
            }
        }
    }
    /// <summary>
    /// 尝试合成当前形象的建筑
    /// </summary>
    /// <returns></returns>
    public bool TryCraftWithSelectedBuilding(BuildingCraftSetting craftSetting)
    {
        // Fills the craft buffers through CanCraftWithSelectedBuilding; Build_End then drops any
        // placement preview in progress.
        if (CanCraftWithSelectedBuilding(craftSetting))
        {
            Game.Construction.Build_End();
            if (canUseUniversalItemToCraft)
            {
                // Returns true as soon as the popup is shown; crafting happens only on confirm,
                // using whatever the buffers hold at that moment.
                UIManager.Inst.ShowConfirmPopup("是否使用万能零件合成", "是", "否", () =>
                {
                    ExecuteCraftWithSelectedBuilding(craftSetting);
                });
            }
            else
            {
                ExecuteCraftWithSelectedBuilding(craftSetting);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 合成当前形象的建筑
    /// </summary>
    /// <returns></returns>
    private void ExecuteCraftWithSelectedBuilding(BuildingCraftSetting craftSetting)
    {
        //消耗场内的Building
        foreach (Building buildingOnTerrain in craftBuffer_OnTerrain)
        {
            // Each terrain ingredient plays the craft effect. Turrets fire Turret_OnCraft and drop
            // their equipment. The building is then removed from the terrain and despawned.
            buildingOnTerrain.SpawnCraft_Effect();
            if(buildingOnTerrain is Building_Turret trt)
            {
                // 合成被触发事件
                trt.Context.InvokeEvent(Events_Turret.Turret_OnCraft);
            }
            (buildingOnTerrain as Building_Turret)?.RemoveAllEquipments(true);
            Terrain.Data.RemoveBuilding(buildingOnTerrain.UPRef, true, true);
            buildingOnTerrain.UPRef.Despawn();
            UpdateUI_CraftTable();
        }
        // 消耗背包的Building
        foreach (var craftComponent in craftBuffer_InInventory)
        {
            // One inventory removal per buffered setting.
            Inventory.Remove(craftComponent);
        }
        // 消耗背包的万能Item
        foreach (var (item, count) in craftBuffer_UniversalItem)
        {
            // Removes exactly the count GetCraftComponents assigned to each universal item.
            Game.Inventory.Remove(item, count);
        }

        // 添加合成产物
        Inventory.Add(craftSetting.Product);
        UpdateUI_CraftTable();
        // 记录日志
        Main.GameLog.RecordCraftTurret(craftSetting);
        Game.Context.InvokeEvent(Events_Game.Game_OnTurretCraft);
    }
    /// <summary>
    /// 是否可以合成当前形象的建筑
    /// </summary>
    /// <returns></returns>
    public bool CanCraftWithSelectedBuilding(BuildingCraftSetting craftSetting)
    {
        // The selected building is passed as the fixed component, so it fills a recipe slot when
        // its setting is part of the recipe.
        return GetCraftComponents(
            craftSetting, craftBuffer_OnTerrain, craftBuffer_InInventory, craftBuffer_UniversalItem,
            SelectedBuilding);
    }

    /// <summary>
    /// 尝试在鼠标指向拆除所有可拆除的物件
    /// </summary>
    /// <returns></returns>
    public bool TryRemove(bool returnItem = true)
    {
        // Tries the building on the hovered tile first; the tile group there is removed only if no
        // building was removed.
        if (MouseCoord == null) { return false; }
        Vector2Int coord = MouseCoord.Value;
        TerrainData terrainData = Terrain.Data;
        // 先拆建筑
        if( TryRemoveBuilding( terrainData.GetBuilding( coord),returnItem) ){ 
            return true;
        }
        // 无建筑再拆Tile
        UPRef<TileGroup> tileGroup_Ref = terrainData.GetTileGroup(coord);
        TileGroup tileGroup = tileGroup_Ref.Component;
        if (tileGroup)
        {
            // Only a tile group placed this phase can be removed this way.
            if (Build_IsNewAdded(tileGroup))
            {
                // Iterates over a copy because removing a building changes tileGroup.Buildings.
                using (var Buildings_Ref = BufferList<UPRef<Building>>.Spawn(tileGroup.Buildings))
                {
                    foreach (UPRef<Building> building_Ref in Buildings_Ref)
                    {
                        Building building = building_Ref.Component;
                        // Only buildings placed this phase are removed along with the tile group,
                        // each refunded when returnItem is true.
                        if (Build_IsNewAdded(building))
                        {
                            if (returnItem) { Inventory.Add(building.Setting); }
                            (building as Building_Turret)?.RemoveAllEquipments(true);
                            terrainData.RemoveBuilding(building_Ref,true,true);
                            building_Ref.Despawn();
                        }
                    }
                }
                if (returnItem) { Inventory.Add(tileGroup.Setting); }
                terrainData.RemoveTileGroup(tileGroup_Ref, true);
                // The null-conditional skips the removal effect if the component is already gone
                // after RemoveTileGroup.
                tileGroup_Ref.Component?.SpawnVFXRemove();
                tileGroup_Ref.Despawn();
                UpdateUI_CraftTable();
                UIManager.Inst.PlaySound_RemoveBuilding();
                return true;
            }
        }
        return false;
    }

    public bool TryRemoveBuilding(UPRef<Building> buildingRef, bool returnItem = true)
    {
        Building building = buildingRef.Component;
        if (building)
        {
            // Always removable: refund and remove. Not removable: false. Current-level only: free
            // removal if placed this phase, otherwise a confirmation popup.
            switch (building.RemoveType)
            {
                case BuildingSetting.RemoveTypes.AlwaysRemoveable:
                    {
                        if (returnItem) { Inventory.Add(building.Setting); }
                        RemoveBuilding(buildingRef, building);
                        return true;
                    }
                case BuildingSetting.RemoveTypes.CannotRemoveable:
                    {
                        return false;
                    }
                case BuildingSetting.RemoveTypes.CanOnlyRemoveInCurrentLevel:
                    {
                        if (Build_IsNewAdded(building))
                        {
                            if (returnItem) { Inventory.Add(building.Setting); }
                            RemoveBuilding(buildingRef, building);
                            return true;
                        }
                        else
                        {
                            // The popup path removes without a refund and sends Cancel on confirm;
                            // the call returns false right away because the choice is still
                            // pending.
                            UIManager.Inst.ShowConfirmPopup("是否删除","是","否",()=>
                            {
                                RemoveBuilding(buildingRef, building);
                                Main.FSMAgent.SendSignal(FSM_Main.State_Game_Construction.Signals.Cancel);
                            },null, null, false);
                            return false;
                        }
                    }
            }
        }
        return false;
    }

    public void RemoveBuilding(UPRef<Building> buildingRef, Building building)
    {
        (building as Building_Turret)?.RemoveAllEquipments(true);
        Terrain.Data.RemoveBuilding(buildingRef,true,true);
        buildingRef.Component?.SpawnVFXRemove();
        buildingRef.Despawn();
        UpdateUI_CraftTable();
        UIManager.Inst.PlaySound_RemoveBuilding();
    }

    public void RemoveAllSpawner()
    {
        // A pooled copy, because removing spawners may change Game.Battle.Buildings_Spawner while
        // iterating.
        using var building_Ref = BufferSet<UPRef<Building>>.Spawn(Game.Battle.Buildings_Spawner);
        foreach (UPRef<Building> building in building_Ref)
        {
            TryRemoveBuilding(building, true);
        }
    }
    /// <summary>
    /// Spawns a preview object for tile group or building settings; any other setting type leaves
    /// OnBuildObject unchanged.
    /// </summary>
    public void Build_Start(IBuildableSetting context)
    {
        if (context is TileGroupSetting tileGroupSetting)
        {
            UPRef<TileGroup> tileGroupRef = TileGroup.Spawn(tileGroupSetting);
            OnBuildObject = tileGroupRef.Component;
        }
        else if (context is BuildingSetting buildingSetting)
        {
            UPRef<Building> buildingRef = Building.Spawn(buildingSetting);
            OnBuildObject = buildingRef.Component;
        }
    }
    public void Build_End()
    {
        if (OnBuildObject != null)
        {
            // Despawns the unplaced preview and clears the reference.
            OnBuildObject.Despawn();
            OnBuildObject = null;
        }
    }
    public void Build_Update()
    {
        // Parsed as (CanViewPlace ?? false) ? MouseCoord : null, so BuildCoord is null when there
        // is no preview or the spot is not placeable.
        BuildCoord = OnBuildObject?.CanViewPlace(Terrain, MouseCoord) ?? false ? MouseCoord : null;
        OnBuildObject?.UpdatePosition(Terrain, BuildCoord);
    }
    public void Build_Rotate()
    {
        OnBuildObject?.Rotate(1);
    }
    public bool Build_TryPlace()
    {
        // A placement with a null BuildCoord is handed to TryPlace as is.
        if (OnBuildObject?.TryPlace(Terrain, BuildCoord) ?? false)
        {
            IBuildable placedObject = OnBuildObject;
            // Recorded as new so it can be removed for free until End.
            Build_Record(OnBuildObject);
            // Cleared so a later Build_End doesn't despawn the object that is now placed.
            OnBuildObject = null;
            // Consumes whichever item is selected in the construction UI's item list.
            Game.Inventory.Remove(UIManager.Inst.UIView_Game_Construction.UIItems.SelectedItem);//消耗库存
            UpdateUI_CraftTable();
            UIManager.Inst.PlaySound_PlaceBuilding();
            // 触发放置建筑事件
            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnPlaceObject);
            if (placedObject is TileGroup tileGroup)
            {
                // 触发事件
                switch (tileGroup.Setting.Category)
                {
                    // Terrain pieces fire no extra placement event.
                    case TileGroupSetting.Categorys.TerrainPiece:
                        {
                            break;
                        }
                    case TileGroupSetting.Categorys.Ground:
                    case TileGroupSetting.Categorys.Ground_1x1:
                        {
                            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnPlaceGround);
                            break;
                        }
                    case TileGroupSetting.Categorys.Platform:
                        {
                            UIManager.Inst.InvokeInstantEvent(Events_UI.UI_OnPlacePlatform);
                            break;
                        }
                }
            }
            return true;
        }
        return false;
    }
    private void Build_Record(IBuildable buildable)
    {
        Terrain.Data.NewAddedBuildable.Add(buildable);
    }
    private bool Build_IsNewAdded(IBuildable buildable)
    {
        return Terrain.Data.NewAddedBuildable.Contains(buildable);
    }
    #endregion
    //Supply
    #region 开始游戏
    public bool CanStartBattle()
    {
        // Takes the first non-gold spawner setting; while any of it is still in the inventory,
        // battle can't start.
        BuildingSetting setting_NormalSpawner = Game.GameSetting.BuildingSettings_ByType[BuildingSetting.BuildingTypes.Spawner].FirstOrDefault(s => s.IsGoldSpawner == false);
        if (Inventory.GetCount(setting_NormalSpawner) > 0)
        {
            return false;
        }
        if (Terrain.HasCore == false)
        {
            return false;
        }
        // Battle is also blocked while a supply draw has flipped cards.
        if (Supply_IsTaking)
        {
            return false;
        }
        return Terrain.Data.AllSpawnerConnected();
    }
    public bool TryStartGame()
    {
        if (CanStartBattle())
        {
            // Skipping the draw raises a streak: the first skip adds 1 to LootLevel, the next adds
            // 2, and so on, until Supply_Take resets the counter.
            if (Data.CardDrew == false)
            {
                Game.Data.FastForwardCounter++;
                Game.Data.LootLevel += Game.Data.FastForwardCounter;
            }
            Main.FSMAgent.SendSignal(Signals.StartBattle);
            return true;
        }
        return false;
    }
    #endregion
    #region 供应等级
    public bool Supply_TryUpgradeLevel(bool forFree = false)
    {
        if (Game.Data.IsAtMaxSupplyLevel)
        {
            return false;
        }
        // forFree sets the cost to 0, which always passes the currency check.
        int upgradeCost = forFree ? 0 : Game.Data.SupplyLevelSetting.UpgradeCost;
        // E.g. cost 30 with currency 30 passes and leaves 0; with 29 nothing changes and false is
        // returned.
        if (upgradeCost <= Game.Data.Currency)
        {
            Game.Data.Currency -= upgradeCost;
            Game.Data.SupplyLevel++;
            Main.GameLog.RecordSupplyUpgrade(Game.Data.SupplyLevel, upgradeCost);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 尝试抽卡
    /// </summary>
    /// <returns></returns>
    public bool Supply_TryDrawCard()
    {
        if (Game.Data.SupplyCount > 0)
        {
            // Clears the draw list's selection before the DrawCard signal opens the next draw.
            UIManager.Inst.UIView_Game_Construction.m_UIPanel_DrawCard.m_list.selectedIndex = -1;
            Main.FSMAgent.SendSignal(State_Game_Construction.Signals.DrawCard);
            return true;
        }
        return false;
    }

    #endregion
    //Craft
    #region UI
    public void UpdateUI_CraftTable()
    {
        // Called after every building, inventory or craft change in this class.
        UIManager.Inst.UIView_Game_Construction.UpdateUI_CraftTable();
    }
    #endregion
}
