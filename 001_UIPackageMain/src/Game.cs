/*
 * Acts as the central coordinator for one run of the game. It drives the run's flow: entering and
 * leaving the game, starting each level with its rewards, and ending a level by proceeding,
 * entering a test level, losing or winning, each announced to Main.FSMAgent as a signal. Its
 * nested FieldContext lets the data-field system read game values by result key, perform game
 * actions by key, and gather sources, listeners and sub-contexts. Most state is not held here:
 * Data, Inventory and StatusStorage come from SaveCenter.GameData, while terrain, camera and
 * settings come from Main. Update clears cached context values each frame before system plugins
 * and statuses update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Random;
using Utility.DataSystem;
using Utility.PoolSystem;
using UnityEngine;
using Fields;
using DataSystem;
using UISystem;
using AchievementSystem;
using BuildingSystem;
using TerrainSystem;
using MonsterSystem;
using EquipmentSystem;
using SystemPluginSystem;
using StatusSystem;
using Utility;

/// <summary>
/// Holds little state of its own: the time-scale index, MouseCoord, IsLoaded, and the Construction
/// and Battle helpers. Every other property forwards to Main, SaveCenter or Data, so it reflects
/// whatever those hold at the moment it is read.
/// </summary>
public class Game : IDataFieldContextOwner
{
    /// <summary>
    /// Translates field queries and field actions into reads and writes on the owning Game. Any key
    /// not matched by its switches falls through to the base DataFieldContext.
    /// </summary>
    public class FieldContext : DataFieldContext
    {
        /// <summary>
        /// The owning Game, set once in the constructor. Most lookups go through it, though the
        /// highest-monster-HP query reads Main.Game instead.
        /// </summary>
        private Game game;

        public FieldContext(Game game)
        {
            this.game = game;
        }

        public override string Name { get { return "Game"; } }

        protected override void CollectContexts(int contextFlag, FieldContexts contexts)
        {
            base.CollectContexts(contextFlag, contexts);
        }

        /// <summary>
        /// Exposes the system plugin list and the status list as sub-contexts. The status list is
        /// reached with ?., so a null StatusStorage passes null, while Inventory is dereferenced
        /// directly.
        /// </summary>
        protected override void GetSubContexts(FieldContexts contexts)
        {
            contexts.Add(game.Inventory.SystemPlugins, true);
            contexts.Add(game.StatusStorage?.Statuses, true);
        }

        /// <summary>
        /// Dispatches on fieldQuery.Setting.ResultKey. isInterested is set true up front, and only
        /// the default branch lets the base class overwrite it. Keys that take an argument read a
        /// setting name or key from ps[0].
        /// </summary>
        protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
        {
            isInterested = true;
            IList<DataValue> ps = fieldQuery.Parameters;
            string resultKey = fieldQuery.Setting.ResultKey;
            switch (resultKey)
            {
                // Draws a fresh float from the shared SystemRandom each time this case runs, so
                // two evaluations can differ.
                case "Game_Random01":
                    return game.Rnd.GetFloat();

                case "Game_BattleTime":
                    return game.Battle.Time;

                case "Game_LevelNumber":
                    return game.Data.LevelNumber;

                case "Game_Currency":
                    return game.Data.Currency;

                case "Game_Life":
                    return game.Data.Life;

                case "Game_Difficulty":
                    return game.DifficultyLevel;

                case "Game_PurchasedGroundCount":
                    return game.Data.PurchasedGroundCount;

                case "Game_IsNormalLevel":
                    // The three level-kind checks compare the current LevelSetting's Category
                    // against Standard, Elite and Boss.
                    return game.Data.LevelSetting.Category == LevelSetting.Categorys.Standard;

                case "Game_IsEliteLevel":
                    return game.Data.LevelSetting.Category == LevelSetting.Categorys.Elite;

                case "Game_IsBossLevel":
                    return game.Data.LevelSetting.Category == LevelSetting.Categorys.Boss;

                case "Game_CoreDamaged":
                    return game.Battle.Damaged;

                // Unlike the other keys, this one has no Game_ prefix, and field settings must use
                // it exactly as written.
                case "HasDrawnCardInCurrentLevel":
                    return StatisticsManager.HasDrawnCardInCurrentLevel;

                case "Game_LastEquipmentId":
                    // Returns -1 when no equipment has been gained yet.
                    return game.Inventory.Equipment_LastGained?.SettingId ?? -1;

                case "Game_CanStartBattle":
                    return game.Construction.CanStartBattle();

                case "Game_CurrentSystemPluginCount":
                    return game.Inventory.SystemPlugins.Count;

                case "Game_LootLevel":
                    return game.Data.LootLevel;

                case "Game_CurrentSupplyCount":
                    return game.Data.SupplyCount;

                case "Game_CurrentSupplyLevel":
                    return game.Data.SupplyLevel;

                case "Game_AcidActivateMode":
                    return game.Data.AcidActivateMode;

                case "Game_NextLevelCurrencyReward":
                    // Reads the reward of the first queued level, and returns 0 when LevelQueue is
                    // empty.
                    return game.Data.LevelQueue.FirstOrDefault()?.CurrencyReward ?? 0;

                case "Game_HighestMonsterMaxHP":
                    {
                        // Gets the value by spawning a probe monster and reading its computed
                        // HP_Max, so every modifier applied at spawn is included. The result stays
                        // at decimal 0 when there is no LevelSetting or the spawn is not valid.
                        decimal result = default;
                        LevelSetting level = Main.Game.Data.LevelSetting;
                        if (level != null)
                        {
                            // For the Normal monster type the last entry of MonsterSettings is
                            // used; any other type uses the level's single MonsterSetting.
                            MonsterSetting monsterSetting = level.MonsterType == LevelSetting.MonsterTyps.Normal ?
                                                            level.MonsterSettings.LastOrDefault() : level.MonsterSetting;
                            Monster.SpawnParam spawnParam = new Monster.SpawnParam() { fromLastSpawner = true };
                            UPRef<Monster> monsterRef = Monster.Spawn(Main.Game.Battle, monsterSetting, Vector2Int.zero, spawnParam);
                            if (monsterRef.IsValid)
                            {
                                result = monsterRef.Component.HP_Max;
                            }
                            // Despawns the probe right after the read, so the query does not leave
                            // an extra monster in Battle.
                            monsterRef.Despawn();
                        }
                        return result;
                    }
                case "Game_OwnItemCount_Building":
                    {
                        BuildingSetting bSetting = SettingCenter.GetSetting<BuildingSetting>(ps[0].AsString());
                        // Counts only copies still held in the inventory.
                        return game.Inventory.GetCount(bSetting);
                    }
                case "Game_OwnedCount_Building":
                    {
                        BuildingSetting bSetting = SettingCenter.GetSetting<BuildingSetting>(ps[0].AsString());
                        // Adds the copies held in the inventory to the copies already placed on
                        // the terrain.
                        return game.Inventory.GetCount(bSetting) + game.Terrain.Data.GetBuildingCount(bSetting);
                    }
                case "Game_AchievementCount":
                    return AchievementCenter.UnlockedCount;

                case "Game_OwnAchievement":
                    // An unknown achievement name yields a null setting, and ?. then passes null
                    // to IsUnlocked.
                    return AchievementCenter.IsUnlocked(SettingCenter.GetSetting<AchievementSetting>(ps[0].AsString())?.SettingName);

                case "Game_LongestPathLength":
                    // Maps each spawner ref to its path length, using -1 when the component is not
                    // a Building_Spawner, then takes the largest. For example, lengths 7, 12 and
                    // -1 give 12. With no spawners at all, FirstOrDefault returns 0.
                    return game.Terrain.Data.BuildingRefs_Spawner
                            .Select(spawnerRef => new { spawnerRef, spawner = spawnerRef.Component as Building_Spawner })
                            .Select(a => new { a, length = a.spawner?.GetPathLength() ?? -1 })
                            .OrderByDescending(a => a.length)
                            .Select(a => a.length).FirstOrDefault();

                case "Game_TheMonsterKillCount":
                    return StatisticsManager.TheMonsterKillCount(ps[0].AsString());

                case "Game_MonsterKillTotalCount":
                    return StatisticsManager.MonsterKillTotalCount();

                case "Game_IsAllEquipmentUnlock":
                    return StatisticsManager.IsAllEquipmentUnlock();

                case "Game_IsAllSystemPluginUnlock":
                    return StatisticsManager.IsAllSystemPluginUnlock();

                case "Game_TheDifficultyHasUnlocked":
                    // The four difficulty queries look up a DifficultySetting by the name in ps[0]
                    // and pass it to StatisticsManager.
                    return StatisticsManager.TheDifficultyHasUnlocked(SettingCenter.GetSetting<DifficultySetting>(ps[0].AsString()));

                case "Game_TheDifficultyHasCompleted":
                    return StatisticsManager.TheDifficultyHasCompleted(SettingCenter.GetSetting<DifficultySetting>(ps[0].AsString()));

                case "Game_TheDifficultyHasPassedLevel30":
                    return StatisticsManager.TheDifficultyHasPassedLevel30(SettingCenter.GetSetting<DifficultySetting>(ps[0].AsString()));

                case "Game_TheDifficultyHasPassedUnlockLevel":
                    return StatisticsManager.TheDifficultyHasPassedUnlockLevel(SettingCenter.GetSetting<DifficultySetting>(ps[0].AsString()));

                case "Game_TheLevelPassedCount":
                    // Looks up a LevelSetting by the name in ps[0] and returns how many times
                    // StatisticsManager has recorded that level as passed.
                    return StatisticsManager.Get_TheLevelPassedCount(SettingCenter.GetSetting<LevelSetting>(ps[0].AsString()));

                default:
                    return base.GetData(fieldQuery, out isInterested);
            }
        }

        protected override void CollectFieldSources(FieldSources sources)
        {
            base.CollectFieldSources(sources);
            sources.Add(game.GameSetting);
            sources.Add(game.GameSetting.Effectors);
            sources.Add(game.Data);
            sources.Add(game?.Data?.LevelSetting?.Effectors);
            sources.Add(UIManager.Inst);
            DifficultySetting diSetting = game.PerDifficultySetting.DifficultySetting;
            if (UIManager.Inst.enableTeach)
            {
                sources.Add(diSetting?.teach_UISetting?.Effectors);
            }
            sources.Add(diSetting.UISettings.SelectMany(s => s.Effectors));
        }

        protected override void CollectContexts(FieldEvent e, FieldContexts contexts)
        {
            base.CollectContexts(e, contexts);
            IEnumerable<Building_Turret> turrets = game.Terrain.Data.BuildingRefs_Turret.Select(bRef => bRef.Component as Building_Turret);
            IEnumerable<Monster> monsters = game.Battle.Monsters.Select(mRef => mRef.Component);
            IEnumerable<Equipment> equipments = turrets.SelectMany(t => t.Equipments);
            contexts.Add(turrets, true);
            contexts.Add(monsters, true);
            contexts.Add(equipments, true);
        }

        protected override void CollectEventListeners(FieldEventListeners listeners)
        {
            base.CollectEventListeners(listeners);
            DifficultySetting diSetting = game.PerDifficultySetting.DifficultySetting;
            if (UIManager.Inst.enableTeach)
            {
                listeners.Add(diSetting?.teach_UISetting?.EventActions);
            }
            listeners.Add(diSetting.UISettings.SelectMany(s => s.EventActions));
            listeners.Add(AchievementCenter.LockedSettings);
        }

        protected override void CollectContexts(FieldAction a, FieldContexts contexts)
        {
            base.CollectContexts(a, contexts);
            IEnumerable<Building_Turret> turrets = game.Terrain.Data.BuildingRefs_Turret.Select(bRef => bRef.Component as Building_Turret);
            IEnumerable<Monster> monsters = game.Battle.Monsters.Select(mRef => mRef.Component);
            IEnumerable<Equipment> equipments = turrets.SelectMany(t => t.Equipments);
            contexts.Add(turrets, true);
            contexts.Add(monsters, true);
            contexts.Add(equipments, true);
        }

        protected override void PerformAction(FieldAction fieldAction, out bool isInterested)
        {
            isInterested = true;
            IList<DataValue> ps = fieldAction.Parameters;
            string key = fieldAction.Setting.Key;
            switch (key)
            {
                // The numeric gain actions add a signed ps[0], so a negative parameter subtracts.
                // None of them clamps the result.
                case "Game_GainCurrency":
                    game.Data.Currency += ps[0].AsInt();
                    break;

                case "Game_GainCurrencyLevelReward":
                    game.Data.LevelReward_Currency += ps[0].AsInt();
                    break;

                // Builds equipment from the named setting and adds it with the flag false. The
                // pool and random paths below pass true.
                case "Game_GainEquipment_Directly":
                    {
                        DataValue pValue = ps[0];
                        string eSettingName = pValue.AsString();
                        EquipmentSetting eSetting = SettingCenter.GetSetting<EquipmentSetting>(eSettingName);
                        Equipment equipment = new Equipment(eSetting);
                        game.Inventory.Add(equipment, false);
                    }
                    break;

                case "Game_GainEquipment_FromPool":
                    {
                        DataValue pValue = ps[0];
                        int count = pValue.AsInt();
                        for (int i = 0; i < count; i++)
                        {
                            EquipmentSetting eSetting = game.GetEquipmentFromDropPool();
                            if (eSetting != null)
                            {
                                Equipment equipment = new Equipment(eSetting);
                                game.Data.RemoveEquipmentFromDropPool(eSetting);
                                game.Inventory.Add(equipment, true);
                            }
                        }
                    }
                    break;

                case "Game_GainEquipment_Random":
                    {
                        DataValue pValue = ps[0];
                        int count = pValue.AsInt();
                        for (int i = 0; i < count; i++)
                        {
                            EquipmentSetting eSetting = game.Rnd.GetElement(SettingCenter.GetSettings<EquipmentSetting>());
                            if (eSetting != null)
                            {
                                Equipment equipment = new Equipment(eSetting);
                                game.Inventory.Add(equipment, true);
                            }
                        }
                    }
                    break;

                case "Game_GainSystemPlugin_Directly":
                    {
                        DataValue pValue = ps[0];
                        string pSettingName = pValue.AsString();
                        SystemPluginSetting pSetting = SettingCenter.GetSetting<SystemPluginSetting>(pSettingName);
                        SystemPlugin plugin = new SystemPlugin(pSetting);
                        game.Inventory.Add(plugin);
                    }
                    break;

                case "Game_GainSystemPlugin_FromPool":
                    {
                        DataValue pValue = ps[0];
                        int count = pValue.AsInt();
                        for (int i = 0; i < count; i++)
                        {
                            SystemPluginSetting pSetting = game.Data.Plugin_GetRandomFromPool();
                            if (pSetting != null)
                            {
                                SystemPlugin plugin = new SystemPlugin(pSetting);
                                game.Data.Plugin_RemoveFromPool(pSetting);
                                game.Inventory.Add(plugin);
                            }
                        }
                    }
                    break;

                case "Game_GainBuilding":
                    {
                        DataValue pValue = ps[0];
                        string bSettingName = pValue.AsString();
                        BuildingSetting bSetting = SettingCenter.GetSetting<BuildingSetting>(bSettingName);
                        game.Inventory.Add(bSetting);
                    }
                    break;

                case "Game_GainTileGroup":
                    {
                        DataValue pValue = ps[0];
                        string tgSettingName = pValue.AsString();
                        TileGroupSetting tgSetting = SettingCenter.GetSetting<TileGroupSetting>(tgSettingName);
                        game.Inventory.Add(tgSetting);
                    }
                    break;

                case "Game_GainTileGroupWithCount":
                    {
                        DataValue pValue = ps[0];
                        string tgSettingName = pValue.AsString();
                        TileGroupSetting tgSetting = SettingCenter.GetSetting<TileGroupSetting>(tgSettingName);
                        if (tgSetting != null)
                        {
                            for (int i = 0; i < ps[1].AsInt(); i++)
                            {
                                game.Inventory.Add(tgSetting);
                            }
                        }
                    }
                    break;

                case "Game_GainPlatform":
                    {
                        DataValue pValue = ps[0];
                        int count = pValue.AsInt();
                        for (int i = 0; i < count; i++)
                        {
                            TileGroupSetting tgSetting = game.Rnd.GetElement(game.PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Platform]);
                            game.Inventory.Add(tgSetting);
                        }
                    }
                    break;

                case "Game_GainPlatformWithExclusion":
                    {
                        DataValue pValue = ps[0];
                        int count = pValue.AsInt();
                        pValue = ps[1];
                        string exclusionStr = pValue.AsString();
                        string[] exclusions = exclusionStr.Split('|');
                        for (int i = 0; i < count; i++)
                        {
                            TileGroupSetting tgSetting = game.Rnd.GetElement(game.PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Platform]);
                            // Caps the redraws at 50, so the loop ends even when every platform is
                            // excluded. A pick still excluded after the cap is dropped rather than
                            // added.
                            int attempts = 50;
                            while (exclusions.Contains(tgSetting.SettingName))
                            {
                                tgSetting = game.Rnd.GetElement(game.PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Platform]);
                                attempts--;
                                if (attempts <= 0)
                                {
                                    break;
                                }
                            }
                            if (!exclusions.Contains(tgSetting.SettingName))
                            {
                                game.Inventory.Add(tgSetting);
                            }
                        }
                    }
                    break;

                case "Game_InsertLevel":
                    {
                        DataValue pValue = ps[0];
                        string lSettingName = pValue.AsString();
                        LevelSetting lSetting = SettingCenter.GetSetting<LevelSetting>(lSettingName);
                        // Passes the game setting's MapEliteDelay along with the named level to
                        // Data.InsertLevel.
                        game.Data.InsertLevel(lSetting, game.GameSetting.MapEliteDelay);
                    }
                    break;

                case "Game_GainSupplyCount":
                    game.Data.SupplyCount += ps[0].AsInt();
                    break;

                case "Game_GainSupplyLevel":
                    game.Data.SupplyLevel += ps[0].AsInt();
                    break;

                case "Game_AddStatus":
                    {
                        DataValue pValue = ps[0];
                        string sSettingName = pValue.AsString();
                        StatusSetting sSetting = SettingCenter.GetSetting<StatusSetting>(sSettingName);
                        // Passes ps[1] as a float and ps[2] as a number to StatusStorage.Add,
                        // together with the named status.
                        game.StatusStorage.Add(sSetting, ps[1].AsFloat(), ps[2].AsNumber());
                    }
                    break;

                case "Game_RemoveStatus":
                    {
                        DataValue pValue = ps[0];
                        string sSettingName = pValue.AsString();
                        StatusSetting sSetting = SettingCenter.GetSetting<StatusSetting>(sSettingName);
                        game.StatusStorage.Remove(sSetting);
                    }
                    break;

                case "Game_DuplicateSelectedEquip":
                    {
                        DataValue pValue = ps[0];
                        string titleKey = pValue.AsString();
                        // Only opens the selection panel with the title key in ps[0] and the
                        // number in ps[1]. The equipment change happens later, from the UI.
                        UIManager.Inst.ShowChooseEquipment_Duplicate(titleKey, ps[1].AsInt());
                    }
                    break;

                case "Game_RemoveSelectedEquip":
                    {
                        DataValue pValue = ps[0];
                        string titleKey = pValue.AsString();
                        UIManager.Inst.ShowChooseEquipment_Remove(titleKey, ps[1].AsInt());
                    }
                    break;

                case "Game_ChooseCannotDrawnCard":
                    {
                        DataValue pValue = ps[0];
                        string panelTitleKey = pValue.AsString();
                        // Opens the choose-turret panel titled by the key in ps[0]. Any effect
                        // comes from that panel.
                        UIManager.Inst.ShowUI_Panel_ChooseTurret(panelTitleKey);
                    }
                    break;

                case "Game_GainLootLevel":
                    game.Data.LootLevel += ps[0].AsInt();
                    break;

                case "Game_GainBuilding_BySupplyLevel":
                    {
                        DataValue pValue = ps[0];
                        int supplyLevel = pValue.AsInt();
                        if (game.GameSetting.BuildingSettings_BySupplyLevel.TryGetValue(supplyLevel, out var sls))
                        {
                            BuildingSetting bSetting = game.Rnd.GetElement(sls);
                            game.Inventory.Add(bSetting);
                        }
                    }
                    break;

                case "Game_UpgradeAllBasicTurrets":
                    // Works in two phases. First, placed BaseTurret buildings that have an
                    // UpgradeTarget are gathered into a pooled BufferSet, released by using, and
                    // upgraded one by one through Construction.
                    using (var upgradeBuildingRefs = BufferSet<UPRef<Building>>.Spawn(
                                                         game.Terrain.Data.BuildingRefs_Turret.Where(bRef => bRef != UPRef<Building>.Null)
                                                            .Select(bRef => new { bRef, turret = bRef.Component as Building_Turret })
                                                            .Where(a => a.turret.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret)
                                                            .Where(a => a.turret.Setting.UpgradeTarget != null)
                                                            .Select(a => a.bRef)
                    ))
                    {
                        foreach (UPRef<Building> bRef in upgradeBuildingRefs)
                        {
                            game.Construction.TryUpgradeBuilding(bRef, false, true);
                        }
                    }
                    using (var items = BufferSet<Item>.Spawn(
                                                         game.Inventory.Items.Where(item => item.Category == Item.Categorys.Building)
                                                            .Select(item => new { item, setting = item.BuildingSetting })
                                                            .Where(a => a.setting.UpgradeTarget != null)
                                                            .Select(a => new { a, tSetting = a.setting.TurretSetting })
                                                            .Where(a => a.tSetting != null && a.tSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret)
                                                            .Select(a => a.a.item)
                    ))
                    {
                        Inventory inventory = game.Inventory;
                        foreach (Item item in items)
                        {
                            inventory.Remove(item);
                            inventory.Add(item.BuildingSetting.UpgradeTarget);
                        }
                    }
                    // Refreshes the craft table so the swapped inventory items show at once.
                    UIManager.Inst.UIView_Game_Construction.UpdateUI_CraftTable();
                    break;

                case "Game_GainSystemPluginRefreshChance":
                    game.Data.SystemPluginRefreshChances += ps[0].AsInt();
                    break;

                case "Game_GainShieldCount":
                    game.Data.ShieldCount += ps[0].AsInt();
                    break;

                case "Game_GainBuildingSeveral":
                    {
                        DataValue pValue = ps[0];
                        string bSettingName = pValue.AsString();
                        BuildingSetting bSetting = SettingCenter.GetSetting<BuildingSetting>(bSettingName);
                        if (bSetting != null)
                        {
                            for (int i = 0; i < ps[1].AsInt(); i++)
                            {
                                game.Inventory.Add(bSetting);
                            }
                        }
                    }
                    break;

                case "Game_GainBuildingWithTypeAndCount":
                    {
                        DataValue pValue = ps[0];
                        string[] bNameStrs = pValue.AsString().Split('|');
                        for (int i = 0; i < bNameStrs.Length; i++)
                        {
                            string[] subStrs = bNameStrs[i].Split('_');
                            if (subStrs.Length > 0)
                            {
                                int count = 1;
                                string bName = subStrs.TryGet(0);
                                string count_str = subStrs.TryGet(1);
                                if (subStrs.Length == 2)
                                {
                                    count = Convert.ToInt32(count_str);
                                }
                                BuildingSetting bSetting = SettingCenter.GetSetting<BuildingSetting>(bName);
                                if (bSetting != null)
                                {
                                    for (int j = 0; j < count; j++)
                                    {
                                        game.Inventory.Add(bSetting);
                                    }
                                }
                            }
                        }

                    }
                    break;

                case "Game_GainLife":
                    game.Data.Life += ps[0].AsInt();
                    break;

                case "Game_UnlockAchievement":
                    {
                        DataValue pValue = ps[0];
                        string achievementKey = pValue.AsString();
                        AchievementSetting achievementSetting = SettingCenter.GetSetting<AchievementSetting>(achievementKey);
                        // An unknown achievement key is ignored. A known one is unlocked through
                        // AchievementCenter by its SettingName.
                        if (achievementSetting != null)
                        {
                            AchievementCenter.TryUnlock(achievementSetting.SettingName);
                        }
                    }
                    break;

                default:
                    base.PerformAction(fieldAction, out isInterested);
                    break;
            }
        }

        protected override void CollectActionPerformers(FieldActionPerformers performers)
        {
            // Adds the UI manager as an extra performer, so actions this switch does not handle
            // can still be carried out.
            base.CollectActionPerformers(performers);
            performers.Add(UIManager.Inst);
        }
    }

    /// <summary>
    /// Meets IDataFieldContextOwner by exposing the same FieldContext instance.
    /// </summary>
    IDataFieldContext IDataFieldContextOwner.Context => Context;

    /// <summary>
    /// Backing index into GameSetting.TimeScales, written only through TimeScaleLevel.
    /// </summary>
    private int _timeScaleLevel = 0;
    public FieldContext Context { get; }
    public SystemRandom Rnd => Utility.Random.SystemRandom.Inst;
    public GameSetting GameSetting => Main.GameSetting;
    public GameCamera GameCamera => Main.GameCamera;
    public TerrainObject Terrain => Main.Terrain;
    /// <summary>  当前的怪物层级 </summary>
    public int CurrentLayerForMonster
    {
        get
        {
            // The result depends only on the camera's current depression angle: at or below the
            // threshold the monster layer is returned, otherwise the attack-range layer.
            if (Main.GameCamera.DepressionAngle <= Main.GameCamera.throttleDepressionAngleToChangeLayer)
            {
                return Constants.Layer_Monster;
            }
            else
            {
                return Constants.Layer_AttackRange;
            }
        }
    }
    public Inventory Inventory => Data.Inventory;
    /// <summary>
    /// Null when no coordinate is available. It is refreshed only by Update_Captured.
    /// </summary>
    public Vector2Int? MouseCoord { get; private set; }
    public GameData Data => SaveCenter.GameData;
    public string LanguageKey => SaveCenter.MetaData.LanguageKey;
    public LanguageSetting LanguageSetting => SettingCenter.GetSetting<LanguageSetting>(LanguageKey);
    public StatusStorage StatusStorage => Data.StatusStorage;
    /// <summary>
    /// Cleared by EndLevel and OnExit. When it is true, OnEnter skips the fresh-run reset and
    /// OnStart restarts the level directly instead of advancing.
    /// </summary>
    public bool IsLoaded { get; set; } = false;
    public int DifficultyLevel => Data.DifficultyLevel;
    public GameSetting.PerDifficultySetting PerDifficultySetting => Data.PerDifficultySetting;

    public int TimeScaleLevel
    {
        get => _timeScaleLevel;
        // Wraps the index modulo the number of time scales and applies it only during battle,
        // falling back to 1 when no entry exists. For example, with 3 scales, setting 4 stores 1.
        // With no scales, the index is forced to 0.
        set
        {
            _timeScaleLevel = value;

            if (GameSetting.TimeScales.Count == 0)
            {
                _timeScaleLevel = 0;
            }
            else
            {
                // C# % keeps the sign, so a negative value stays negative here.
                _timeScaleLevel %= GameSetting.TimeScales.Count;
            }

            if (Battle.InBattle)
            {
                UnityEngine.Time.timeScale = GameSetting.TimeScales.TryGet(_timeScaleLevel, out float result) ? result : 1;
            }
        }
    }

    /// <summary>
    /// Construction and Battle are created once with the Game and live for its whole lifetime.
    /// </summary>
    public Game_Construction Construction { get; private set; } = new Game_Construction();
    public Game_Battle Battle { get; private set; } = new Game_Battle();

    public Game()
    {
        // The context needs this instance, so it can only be built in the constructor.
        Context = new FieldContext(this);
    }

    public void StartNewGame()
    {
        // Only signals the state machine. The actual setup runs in OnEnter when the state changes.
        Main.FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
    }

    public bool TryProceedLevel()
    {
        // Starts the next level only when Data manages to advance. The false result is what lets
        // EndLevel detect that no level remains.
        if (Data.TryProceedLevel())
        {
            PrepareThenStartLevel();
            return true;
        }
        return false;
    }

    /// <summary>  在确认要加载 Level 前准备相应对象 </summary>
    public void PrepareThenStartLevel()
    {
        // Resets the card-drawn flag, grants the level rewards, advances statuses by one step,
        // signals StartLevel, records statistics, and then raises Game_OnLevelStart. Rewards come
        // before the signal, so the new level starts with them already applied.
        Data.ConstructionData.CardDrew = false;
        GainLevelReward();
        StatusStorage.Update(1);
        Main.FSMAgent.SendSignal(FSM_Main.Signals.StartLevel);
        StatisticsManager.Record_LevelStart();
        DataFieldContextEX_EventAction.InvokeEvent(Context, Events_Game.Game_OnLevelStart);
    }

    public bool TryEnterTestLevel()
    {
        return Data.TryEnterTestLevel();
    }

    public void EndLevel(bool levelComplete)
    {
        IsLoaded = false;

        if (Battle.LootObtained)
        {
            // Gaining loot resets the no-loot streak and lowers LootLevel by the difficulty
            // penalty. A loot-less level instead lengthens the streak that PrepareLoot uses to
            // index LootChances.
            Data.NoLootLevelCounter = 0;
            Data.LootLevel -= PerDifficultySetting.DifficultySetting.LootLevelPunishmentOnGainLoot;
        }
        else
        {
            Data.NoLootLevelCounter++;
        }

        if (Battle.Damaged)
        {
            Data.LootLevel -= PerDifficultySetting.DifficultySetting.LootLevelPunishmentOnTakeDamage;
            if (Terrain.Data.BuildingRefs_Core.FirstOrDefault().Component is Building_Core core)
            {
                if (Data.Life > 0)
                {
                    core.OnHurt();
                }
                else if (StatisticsManager.IsInTestLevel)
                {
                    core.OnDie();
                }
            }
        }
        else
        {
            // Only levels finished without core damage count as passed.
            StatisticsManager.Set_TheLevelPassedCount(Data.LevelSetting, StatisticsManager.Get_TheLevelPassedCount(Data.LevelSetting) + 1);
        }

        StatisticsManager.Record_LevelEnd();
        DataFieldContextEX_EventAction.InvokeEvent(Context, Events_Game.Game_OnLevelEnd);

        if (StatisticsManager.IsInTestLevel)
        {
            GameEndTestLevel();
            return;
        }

        // With no life left, the run gets a test level if Data allows one, otherwise the core dies
        // and the game is lost.
        if (Data.Life <= 0)
        {
            if (TryEnterTestLevel())
            {
                Main.FSMAgent.SendSignal(FSM_Main.Signals.TryEnterTestLevel);
            }
            else
            {
                if (Main.Terrain.Data.BuildingRefs_Core.FirstOrDefault().Component is Building_Core core)
                {
                    core.OnDie();
                }
                GameOver();
            }
            return;
        }

        if (!TryProceedLevel())
        {
            // Reaching this point means no further level could be started, so the difficulty is
            // marked as fully passed before the test level or the win.
            StatisticsManager.Set_PerDifficulty_passLevel30(Main.Game.DifficultyLevel, true);
            if (TryEnterTestLevel())
            {
                // The flag is set before the level starts, so its EndLevel takes the test-level
                // branch above.
                StatisticsManager.IsInTestLevel = true;
                PrepareThenStartLevel();
            }
            else
            {
                GameWin();
            }
        }
    }

    public void GameOver()
    {
        // Clears the test-level flag, so a later run does not begin inside a test level.
        Main.GameLog.RecordLose();
        StatisticsManager.GameResult = false;
        StatisticsManager.IsInTestLevel = false;
        Main.FSMAgent.SendSignal(FSM_Main.Signals.GameOver);
    }

    public void GameWin()
    {
        // Stores the difficulty index as the last one passed, and raises the highest passed only
        // when the new index is larger.
        SaveCenter.Data.PlayerData.difficulty_lastPassed = Data.DifficultyIndex;
        SaveCenter.Data.PlayerData.difficulty_highestPassed = Mathf.Max(SaveCenter.Data.PlayerData.difficulty_highestPassed, Data.DifficultyIndex);
        Main.GameLog.RecordWin();
        StatisticsManager.GameResult = true;
        Main.FSMAgent.SendSignal(FSM_Main.Signals.GameWin);
    }

    public void GameEndTestLevel()
    {
        // Sends the same GameWin signal as a win, but records nothing in GameLog or PlayerData.
        StatisticsManager.IsInTestLevel = false;
        Main.FSMAgent.SendSignal(FSM_Main.Signals.GameWin);
    }

    public void GameGiveUp()
    {
        // Giving up and restarting are both logged as a give-up. They differ only in the signal,
        // which is the main menu versus a new game.
        Main.GameLog.RecordGiveUp();
        Main.FSMAgent.SendSignal(FSM_Main.Signals.MainMenu);
    }
    public void GameRestart()
    {
        Main.GameLog.RecordGiveUp();
        Main.FSMAgent.SendSignal(FSM_Main.Signals.StartGame);
    }

    private void GainLevelReward()
    {
        // Adds the level's fixed rewards to Data, then grants amounts read through context fields,
        // so effectors can change them before they apply.
        LevelSetting levelSetting = Data.LevelSetting;

        Data.SystemPluginRewardCount += levelSetting.SystemPluginReward;
        Data.SupplyCount += levelSetting.DrawCardChanceReward;
        Data.LevelReward_Currency += levelSetting.CurrencyReward;

        Data.Currency += Context.GetValue(F_Game.Game_Reward_Currency).AsInt();
        // Zeroed right after the currency field is read, so the accumulated level currency reward
        // starts from zero for the next level.
        Data.LevelReward_Currency = 0;
        Data.LootLevel += Context.GetValue(F_Game.Game_Reward_LootLevel).AsInt();
        for (int i = 0; i < levelSetting.CoreReward; i++)
        {
            // Each core reward adds the first Core-type building setting.
            BuildingSetting bSetting = GameSetting.BuildingSettings_ByType[BuildingSetting.BuildingTypes.Core].FirstOrDefault();
            Inventory.Add(bSetting);
        }


        {
            int count = Context.GetValue(F_Game.Game_Reward_Spawner).AsInt();

            for (int i = 0; i < count; i++)
            {
                // Uses the first spawner setting that is not a gold spawner, and adds nothing when
                // none exists.
                BuildingSetting bSetting = GameSetting.BuildingSettings_ByType[BuildingSetting.BuildingTypes.Spawner].FirstOrDefault(s => !s.IsGoldSpawner);

                if (bSetting != null)
                {
                    Inventory.Add(bSetting);
                }
            }
        }

        {
            int count = Context.GetValue(F_Game.Game_Reward_Ground).AsInt();
            for (int i = 0; i < count; i++)
            {
                // The ground rewards draw from the difficulty's Ground and Ground_1x1 lists, one
                // random pick per unit of count.
                TileGroupSetting tgSetting = Rnd.GetElement(PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Ground]);
                Inventory.Add(tgSetting);
            }
        }

        {
            int count = Context.GetValue(F_Game.Game_Reward_Ground_1x1).AsInt();
            for (int i = 0; i < count; i++)
            {
                TileGroupSetting tgSetting = Rnd.GetElement(PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Ground_1x1]);
                Inventory.Add(tgSetting);
            }
        }

        {
            int count = Context.GetValue(F_Game.Game_Reward_Platform).AsInt();
            for (int i = 0; i < count; i++)
            {
                // Platform rewards draw from the separate platform supply list, not from the
                // Platform category list used by the platform actions.
                TileGroupSetting tgSetting = Rnd.GetElement(PerDifficultySetting.TileGroupSettings_PlatformSupply);
                Inventory.Add(tgSetting);
            }
        }
    }

    public EquipmentSetting GetEquipmentFromDropPool(EquipmentSetting.Rarities rarity)
    {
        // Picks a random entry from the loot pool of that rarity.
        return Rnd.GetElement(Data.LootPools[rarity]);
    }

    public EquipmentSetting GetEquipmentFromDropPool()
    {
        LootLevelSetting llSetting = Data.CurrentLootLevelSetting;
        // Rolls a rarity weighted by the current loot level's quality weights, indexed by the
        // rarity's numeric value.
        EquipmentSetting.Rarities rarity = Rnd.GetWeightedElement(EquipmentSetting.RarityList, rarity => llSetting.LootQualityWeights.TryGet((int)rarity));
        EquipmentSetting result = null;
        // Steps down through lower rarity values until a pool yields an entry. For example, a roll
        // of 2 with pool 2 empty tries 1 and then 0. The result is null only if every pool tried
        // is empty.
        for (int i = (int)rarity; i >= 0; i--)
        {
            result = GetEquipmentFromDropPool((EquipmentSetting.Rarities)i);
            if (result != null)
            {
                break;
            }
        }
        return result;
    }

    public EquipmentSetting PrepareLoot(out int dropperIndex)
    {
        EquipmentSetting eSetting = null;
        dropperIndex = -1;
        // The loot chance is indexed by the number of loot-less levels in a row, and is 1 past the
        // end of the list. For example, with chances [0.3, 0.6] and a streak of 2, loot is drawn
        // with chance 1.
        float lootChance = Data.CurrentLootLevelSetting.LootChances.TryGet(Data.NoLootLevelCounter, out float result) ? result : 1;
        if (Rnd.GetBool(lootChance))
        {
            eSetting = GetEquipmentFromDropPool();
            int monsterCount = Data.LevelSetting.GetTotalMonsterCount(Terrain.SpawnerCount);
            // Passes 0 and monsterCount - 1 as the bounds for the index of the monster that
            // carries the drop. The setting can still be null here even though dropperIndex is
            // set.
            dropperIndex = Rnd.GetInt(0, monsterCount - 1);
        }
        return eSetting;
    }

    private void FallbackUnlock()
    {
        // Completing the ultimate challenge unlocks everything with the flag true. Otherwise,
        // completing the weighted-unlock difficulty does so with the flag false. Called on every
        // OnEnter.
        if (StatisticsManager.TheDifficultyHasCompleted(GameSetting.DifficultySetting_UltimateChallenge))
        {
            StatisticsManager.UnlockAllEquipments(true);
            StatisticsManager.UnlockAllSystemPlugins(true);
        }
        else if (StatisticsManager.TheDifficultyHasCompleted(GameSetting.Difficulty_UnlockAllWeighted))
        {
            StatisticsManager.UnlockAllEquipments(false);
            StatisticsManager.UnlockAllSystemPlugins(false);
        }
    }

    public void Update_Captured()
    {
        // Caches the camera's mouse coordinate so other code can read MouseCoord without querying
        // the camera again.
        MouseCoord = GameCamera.GetMouseCoord();
    }

    public void Update()
    {
        // Clears cached field values first, so plugins and statuses read values recomputed for
        // this frame.
        Context.ClearCache_Values();
        foreach (SystemPlugin plugin in Inventory.SystemPlugins)
        {
            plugin.Update();
        }
        StatusStorage.Update();
    }

    public void OnEnter()
    {
        // Always resets the context, battle, camera and log. Only a run that was not loaded also
        // reinitializes its data, inventory, statuses and terrain and raises Game_OnStart.
        FallbackUnlock();
        Context.Clear();

        Battle.OnGameStart();
        GameCamera.Reset();
        Main.GameLog.GameStart();

        if (!IsLoaded)
        {
            Data.Init();
            Inventory.Clear();
            StatusStorage.Clear();
            Terrain.OnEnterGame();
            StatisticsManager.Record_GameStart();
            DataFieldContextEX_EventAction.InvokeEvent(Context, Events_Game.Game_OnStart);
        }
    }

    public void OnExit()
    {
        // Clears IsLoaded and the statuses, tells the terrain, records the game end in statistics,
        // and raises Game_OnEnd.
        IsLoaded = false;
        Main.GameLog.GameEnd();
        StatusStorage.Clear();
        Terrain.OnExitGame();
        StatisticsManager.Record_GameEnd();
        DataFieldContextEX_EventAction.InvokeEvent(Context, Events_Game.Game_OnEnd);
    }

    public void OnStart()
    {
        // A loaded game restarts its current level directly. Otherwise the first or next level is
        // started through TryProceedLevel.
        if (IsLoaded)
        {
            Main.FSMAgent.SendSignal(FSM_Main.Signals.StartLevel);
        }
        else
        {
            TryProceedLevel();
        }
    }

    public void OnEnterGameOver()
    {
        // Game over only ends the log, and leaving the game-over state does nothing.
        Main.GameLog.GameEnd();
    }
    public void OnExitGameOver()
    {

    }

    public void Update_Battle()
    {
        Battle.Update();
    }

    public void Start_Battle()
    {
        // Battle and terrain are started together and ended together, battle first in both cases.
        Battle.Start();
        Terrain.OnEnterBattle();
    }

    public void End_Battle()
    {
        Battle.End();
        Terrain.OnExitBattle();
    }

    public void RecieveDamage(int damage)
    {
        // Life is not clamped and can go below zero. EndLevel checks for less than or equal to
        // zero.
        Data.Life -= damage;
    }

    public int PurchaseGround_GetCost()
    {
        // The cost is a context field, so effectors can change it.
        return Context.GetValue(F_Game.Game_PurchaseGroundCost).AsInt();
    }

    public bool PurchaseGround_Try()
    {
        int cost = PurchaseGround_GetCost();
        // Buys only when Currency covers the cost. For example, 50 currency at cost 30 leaves 20,
        // raises the purchase count by one, and adds three copies of one random 1x1 ground tile.
        if (Data.Currency >= cost)
        {
            Data.Currency -= cost;
            Data.PurchasedGroundCount++;
            TileGroupSetting tgSetting = Rnd.GetElement(PerDifficultySetting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Ground_1x1]);
            Inventory.Add(tgSetting);
            Inventory.Add(tgSetting);
            Inventory.Add(tgSetting);
            Main.GameLog.RecordPurchaseGround(cost);
            return true;
        }
        return false;
    }
}
