/*
 * Holds the saved per-run state of a game, written and read through Newtonsoft.Json with opt-in
 * members: life, currency, counters, the level queue, supply and loot levels, equipment and plugin
 * pools, battle and construction save data, and terrain data. Init resets all of it and rebuilds
 * the level queue, supply, loot pools and plugin pools from the current difficulty setting, then
 * clears the game context. The setters for currency, supply count, difficulty index and level
 * setting raise events on Game.Context or clear it, so cached field values refresh. The
 * serialization hooks copy terrain data in before saving; after loading, they reattach status
 * owners, reload the terrain and restore battle records. As an IFieldSource it answers base reward
 * queries from the current level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TerrainSystem;
using StatusSystem;
using Fields;
using Utility;
using Utility.DataSystem;
using Utility.Random;

/// <summary>
/// Game data.
/// <para/>
/// (Serializable class.)
/// <para/>
/// Data of a game, which is emitted on the player's screen as the game progresses
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameData : IFieldSource
{
    [JsonProperty]
    public Inventory Inventory { get; private set; } = new Inventory();

    [JsonProperty]
    public int Life { get; set; }

    Game _game;
    /// <summary>
    /// The game is looked up from Main.Game on first use and cached, so the setters and
    /// deserialization hooks only work once Main.Game exists.
    /// </summary>
    Game Game => _game ?? (_game = Main.Game);
    [JsonProperty]
    private int _currency;

    /// <summary> Wallet </summary>
    public int Currency
    {
        get => _currency;
        set
        {
            // The event is raised on every assignment, even when the value is unchanged, so Init's
            // reset to 0 raises it too.
            _currency = value;
            Game.Context.InvokeEvent(Events_Game.Game_OnChange_Currency);
        }
    }

    [JsonProperty]
    public int SystemPluginRewardCount { get; set; }

    [JsonProperty]
    public int SystemPluginRefreshChances { get; set; }

    [JsonProperty]
    public int PurchasedGroundCount { get; set; }

    [JsonProperty]
    public int LevelReward_Currency { get; set; }

    [JsonProperty]
    public int ShieldCount { get; set; }

    [JsonProperty]
    public int AcidActivateMode { get; set; }

    [JsonProperty]
    public string CannotDrawnCardCategory { get; set; }

    [JsonProperty]
    private int _difficultyIndex;

    [JsonProperty]
    public StatusStorage StatusStorage { get; private set; }

    //not data
    public int DifficultyIndex
    {
        get => _difficultyIndex;
        set
        {
            // Only a changed value is wrapped and clears the context, and the check is against the
            // raw value. With 3 difficulty settings, -1 becomes (-1 % 3 + 3) % 3 = 2 and 4 becomes
            // 1.
            if (_difficultyIndex != value)
            {
                var count = Game.GameSetting.PerDifficultySettings.Count;
                _difficultyIndex = (value % count + count) % count;
                Game.Context.Clear();
            }
        }
    }

    //not data
    public DataSystem.GameSetting.PerDifficultySetting PerDifficultySetting =>
        Game.GameSetting.PerDifficultySettings.TryGet(DifficultyIndex, ListEX.ClampOption.Mod);


    //not data
    public int DifficultyLevel => PerDifficultySetting.DifficultySetting.DifficultyLevel;

    #region Level
    [JsonProperty]
    public int LevelNumber { get; private set; }

    [JsonProperty]
    public int GameStage { get; private set; }

    [JsonProperty]
    public List<DataSystem.LevelSetting> LevelQueue { get; private set; } = new List<DataSystem.LevelSetting>();

    [JsonProperty]
    private DataSystem.LevelSetting _levelSetting;

    //Limited to the current level setting
    public DataSystem.LevelSetting LevelSetting
    {
        get => _levelSetting;
        private set
        {
            _levelSetting = value;
            // Clearing the cached field sources makes reward fields served by GetData reflect the
            // new level.
            Game.Context.ClearCache_FieldSources();
        }
    }

    /// <summary>
    /// Builds the queue in the difficulty's order. Standard, boss and unlocker entries are copied.
    /// Each boss placeholder becomes a random boss from the pool for its game stage, or nothing if
    /// that stage has no pool. Other categories are skipped. The first queued entry then becomes
    /// the current level, with LevelNumber 0, and is taken off the queue.
    /// </summary>
    void InitLevels()
    {
        LevelQueue.Clear();
        foreach (var setting in Game.PerDifficultySetting.DifficultySetting.LevelSettings)
        {
            switch (setting.Category)
            {
                case DataSystem.LevelSetting.Categorys.Standard:
                case DataSystem.LevelSetting.Categorys.Boss:
                case DataSystem.LevelSetting.Categorys.UnLocker:
                    LevelQueue.Add(setting);
                    break;

                case DataSystem.LevelSetting.Categorys.BossPlaceholder:
                    {
                        // The stage comes from the placeholder's position in the queue. With 4
                        // entries already queued and thresholds [3, 6], 4 exceeds 3 but not 6,
                        // giving stage 1.
                        var levelStage = GetLevelStage(LevelQueue.Count);
                        if (Game.GameSetting.LevelSettings_Boss_ByGameStage.TryGetValue(levelStage,
                            out var levelSettings))
                        {
                            LevelQueue.Add(Game.Rnd.GetElement(levelSettings));
                        }
                    }
                    break;
            }
        }
        LevelNumber = 0;
        LevelSetting = LevelQueue.FirstOrDefault();
        LevelQueue.RemoveAt(0);
    }

    /// <summary>
    /// Returns the index of the first threshold that is at least levelNumber, or the threshold
    /// count once past all of them. With thresholds [3, 6], level 3 gives 0, level 5 gives 1 and
    /// level 7 gives 2.
    /// </summary>
    int GetLevelStage(int levelNumber)
    {
        var counters = Game.PerDifficultySetting.DifficultySetting.GameStages;
        for (int i = 0; i < counters.Count; i++)
        {
            if (levelNumber <= counters[i])
                return i;
        }
        return counters.Count;
    }

    /// <param name="immediately">Will it enter the next level immediately?</param>
    public void InsertEliteLevel(bool immediately = false)
    {
        // A non-immediate elite level is placed MapEliteDelay slots into the queue, and its pool
        // is chosen by the stage of the current LevelNumber.
        int delay = immediately ? 0 : Game.GameSetting.MapEliteDelay;
        var levelStage = GetLevelStage(LevelNumber);
        if (Game.GameSetting.LevelSettings_Elite_ByGameStage
            .TryGetValue(levelStage, out var levelSettings))
        {
            var levelSetting = Game.Rnd.GetElement(levelSettings);
            InsertLevel(levelSetting, delay, true);
        }
    }

    public void InsertLevel(DataSystem.LevelSetting levelSetting, int delay = 0, bool insertBeforeBoss = false)
    {
        if (levelSetting == null)
            return;
        if (insertBeforeBoss)
        {
            // The delay is capped at the queue index of the next boss, so the inserted level lands
            // before it. For example, delay 3 with the boss at index 1 inserts at 1 and pushes the
            // boss back one slot. With no boss queued (-1), the delay is kept.
            var bossLevelCounter = GetNextBossLevelCounter();
            if (bossLevelCounter >= 0)
                delay = Mathf.Min(delay, bossLevelCounter);
        }
        // The delay is the queue index, kept within the queue length; 0 makes this the next level
        // entered.
        LevelQueue.Insert(Mathf.Min(delay, LevelQueue.Count), levelSetting);
    }

    /// <summary>
    /// Gives the queue index of the first Boss entry, or -1 if the queue holds none.
    /// </summary>
    public int GetNextBossLevelCounter()
    {
        for (int i = 0; i < LevelQueue.Count; i++)
        {
            var c = LevelQueue[i].Category;
            if (c == DataSystem.LevelSetting.Categorys.Boss)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Returns false and changes nothing when the queue is empty. Elite levels don't advance
    /// LevelNumber, so stage lookups and plugin weights count only non-elite levels.
    /// </summary>
    public bool TryProceedLevel()
    {
        if (LevelQueue.Count == 0)
            return false;

        LevelSetting = LevelQueue[0];
        LevelQueue.RemoveAt(0);
        if(LevelSetting.Category != DataSystem.LevelSetting.Categorys.Elite)
            LevelNumber++;
        return true;
    }

    /// <summary>
    /// Replaces the current level setting without touching the queue or LevelNumber, once
    /// LevelNumber reaches the difficulty's threshold and a test level is set.
    /// </summary>
    public bool TryEnterTestLevel()
    {
        var testLevelSetting = Game.PerDifficultySetting.DifficultySetting.testLevelSetting;

        if (LevelNumber >= Game.PerDifficultySetting.DifficultySetting.LevelNumberEnterTestLevel
            && testLevelSetting != null)
        {
            LevelSetting = testLevelSetting;
            return true;
        }
        return false;
    }

    #endregion Level

    #region Supply

    /// <summary>
    /// Number of supply opportunities remaining.
    /// </summary>
    public int SupplyCount
    {
        get => _supplyCount;
        set
        {
            // Negative values are stored as 0, and the change event fires on every assignment.
            _supplyCount = Mathf.Max(0, value);
            Game.Context.InvokeEvent(Events_Game.Game_OnChange_SupplyChance);
        }
    }
    [JsonProperty]
    private int _supplyCount;

    /// <summary>
    /// Level’s number of supplies.
    /// </summary>
    [JsonProperty]
    private int _supplyLevel = 1;

    public int SupplyLevel
    {
        get => _supplyLevel;
        // Kept within [1, MaxSupplyLevel], so InitSupply's 1 is the lowest level.
        set => _supplyLevel = Mathf.Clamp(value, 1, Game.GameSetting.MaxSupplyLevel);
    }

    public bool IsAtMaxSupplyLevel => SupplyLevel >= Game.GameSetting.MaxSupplyLevel;

    public DataSystem.SupplyLevelSetting SupplyLevelSetting
    {
        get
        {
            // The table flag is read from the context on every access, so the result depends on
            // both SupplyLevel and that field's current value.
            bool useAdvanceSupplyTable = Game.Context.GetValue(Fields.F_Game.Game_UseAdvanceSupplyTable, FieldComponents.All).AsBool();
            return Game.GameSetting.GetSupplyLevelSetting(SupplyLevel, useAdvanceSupplyTable);
        }
    }

    void InitSupply()
    {
        SupplyCount = 0;
        SupplyLevel = 1;
    }
    #endregion

    #region Loot
    public int LootLevel
    {
        get => _lootLevel;
        // Kept within [1, MaxLootLevel], so InitLoot's assignment of 0 actually stores 1.
        set => _lootLevel = Mathf.Clamp(value, 1, Game.PerDifficultySetting.DifficultySetting.MaxLootLevel);
    }
    [JsonProperty]
    private int _lootLevel;

    public DataSystem.LootLevelSetting CurrentLootLevelSetting =>
        Game.PerDifficultySetting.DifficultySetting.LootLevelSettings.TryGet(LootLevel, ListEX.ClampOption.Mod);

    /// <summary>How many levels can we still skip the level in our loot levels? </summary>
    [JsonProperty] public int FastForwardCounter { get; set; }
    [JsonProperty] public int NoLootLevelCounter { get; set; }

    [JsonProperty] public Dictionary<DataSystem.EquipmentSetting.Rarities, List<DataSystem.EquipmentSetting>> LootPools
    { get; private set; } = new Dictionary<DataSystem.EquipmentSetting.Rarities, List<DataSystem.EquipmentSetting>>();

    [JsonProperty] public Dictionary<DataSystem.SystemPluginSetting.Rarities, List<DataSystem.SystemPluginSetting>> SystemPluginPools
    { get; private set; } = new Dictionary<DataSystem.SystemPluginSetting.Rarities, List<DataSystem.SystemPluginSetting>>();


    void InitLoot()
    {
        LootLevel = 0;
        FastForwardCounter = 0;
        NoLootLevelCounter = 0;

        // Takes the unlocked equipment and collects the downgrade version of each into a removal
        // set. Each rarity's pool is then refilled with the unlocked items of that rarity that are
        // not a downgrade of another unlocked item. Existing lists are cleared and reused rather
        // than replaced.
        using (var set = BufferSet<DataSystem.EquipmentSetting>.Spawn(
            Game.PerDifficultySetting.EquipmentSettings.Where(
                s => StatisticsManager.Get_PerEquipment_unlock(s.SettingName))))
        {
            //Don't add downgrade versions.
            using (var removeSet = BufferSet<DataSystem.EquipmentSetting>.Spawn(
                set.Select(s => s.DowngradeVersion)))
            {
                foreach (DataSystem.EquipmentSetting.Rarities rarity in System.Enum.GetValues(
                    typeof(DataSystem.EquipmentSetting.Rarities)))
                {
                    if (!LootPools.TryGetValue(rarity, out var pool))
                    {
                        pool = new List<DataSystem.EquipmentSetting>();
                        LootPools[rarity] = pool;
                    }

                    pool.Clear();
                    pool.AddRange(
                        set.Where(
                            s => s.Rarity == rarity && !removeSet.Contains(s)));
                }
            }
        }
    }
    /// <summary>When we actually picked up the equipment, thereit would be removed from the prize pool.</summary>
    public void RemoveEquipmentFromDropPool(DataSystem.EquipmentSetting setting)
    {
        // A null setting, or one whose rarity has no pool or which isn't in its pool, changes
        // nothing.
        if (setting == null)
            return;
        if (LootPools.TryGetValue(setting.Rarity, out var pool))
            pool.Remove(setting);
    }

    void InitSystemPluginPool()
    {
        // For every rarity the list is cleared and refilled with the unlocked settings from the
        // difficulty's table. A rarity missing from that table is left with an empty list.
        foreach (var rarity in EnumEX.GetValues<DataSystem.SystemPluginSetting.Rarities>())
        {
            if (!SystemPluginPools.TryGetValue(rarity, out var list))
            {
                list = new List<DataSystem.SystemPluginSetting>();
                SystemPluginPools[rarity] = list;
            }
            list.Clear();
            if (Game.PerDifficultySetting.SystemPluginSettings_ByRarity.TryGetValue(rarity,
                out var settings))
            {
                list.AddRange(settings.Where(s => StatisticsManager.Get_PerSystemPlugin_unlock(s.SettingName)));
            }
        }

    }

    public DataSystem.SystemPluginSetting Plugin_GetByRarity(DataSystem.SystemPluginSetting.Rarities rarity,
        bool withFallback = false)
    {
        DataSystem.SystemPluginSetting _Plugin_GetByRarity(DataSystem.SystemPluginSetting.Rarities _rarities)
        {
            // The pool is indexed directly, so it depends on InitSystemPluginPool having created
            // an entry for the rarity. Weights are computed from the current LevelNumber.
            var pool = SystemPluginPools[_rarities];
            return Game.Rnd.GetWeightedElement(pool, s => s.GetWeight(LevelNumber));
        };
        
        DataSystem.SystemPluginSetting setting = _Plugin_GetByRarity(rarity);
        
        // On a null draw with fallback requested, Common retries from Rare and Rare retries from
        // Common. Other rarities get no second try.
        if(setting == null && withFallback)
        {
            switch (rarity)
            {
                case DataSystem.SystemPluginSetting.Rarities.Common:
                    setting = _Plugin_GetByRarity(DataSystem.SystemPluginSetting.Rarities.Rare);
                    break;
                case DataSystem.SystemPluginSetting.Rarities.Rare:
                    setting = _Plugin_GetByRarity(DataSystem.SystemPluginSetting.Rarities.Common);
                    break;
            }
        }
        return setting;
    }

    public DataSystem.SystemPluginSetting Plugin_GetRandomFromPool()
    {
        // A coin flip picks Common or Rare, and the fallback lets the other rarity supply a plugin
        // when the chosen one yields none.
        return Plugin_GetByRarity(Game.Rnd.GetBool() ?
                        DataSystem.SystemPluginSetting.Rarities.Common :
                        DataSystem.SystemPluginSetting.Rarities.Rare, true);
    }

    public void Plugin_RemoveFromPool(DataSystem.SystemPluginSetting setting)
    {
        if (setting == null)
            return;
        if (SystemPluginPools.TryGetValue(setting.Rarity, out var pool))
            pool.Remove(setting);
    }

    #endregion Loot

    [JsonProperty]
    public Game_Battle.SaveData BattleData = new Game_Battle.SaveData();

    [JsonProperty]
    public Game_Construction.SaveData ConstructionData { get; set; } = new Game_Construction.SaveData();

    [OnSerializing]
    private void OnSerializingMethod(StreamingContext context)
    {
        // The live terrain data is copied into the serialized field just before writing, so each
        // save carries the current terrain.
        this.terrainData = Game.Terrain.Data;
    }

    [JsonProperty]
    TerrainSystem.TerrainData terrainData;

    [OnSerialized]
    private void OnSerializedMethod(StreamingContext context) { }

    [OnDeserializing]
    private void OnDeserializingMethod(StreamingContext context)
    {
        // The instance is registered as SaveCenter.GameData before its members are filled from the
        // save.
        SaveCenter.GameData = this;
    }

    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
        // Sets the owner of the status storage and of each status to the current game. It then
        // loads the saved terrain, updates its pathfinder, and restores battle records against
        // that loaded terrain before marking the game loaded.
        StatusStorage.Owner = Game;
        foreach (var status in StatusStorage.Statuses)
        {
            status.Owner = Game;
        }
        Game.Terrain.LoadData(terrainData);
        Game.Terrain.Data.UpdatePathfinder();

        BattleData.LoadRecord(Game.Terrain.Data);

        Game.IsLoaded = true;
    }

    public void Init()
    {
        // The status storage is created on the first call only; later calls clear the existing
        // one.
        StatusStorage = StatusStorage ?? new StatusStorage(this);
        StatusStorage.Clear();
        Life = Game.GameSetting.InitLife;
        Currency = 0;
        SystemPluginRewardCount = 0;
        SystemPluginRefreshChances = 0;
        PurchasedGroundCount = 0;
        LevelReward_Currency = 0;
        ShieldCount = 0;
        AcidActivateMode = 0;
        CannotDrawnCardCategory = null;

        // The level queue, supply, loot and plugin pools are rebuilt from the current difficulty,
        // and the context is cleared last so cached field values are recomputed from the reset
        // state.
        InitLevels();
        InitSupply();
        InitLoot();
        InitSystemPluginPool();
        Game.Context.Clear();
    }
    #region IFieldSource
    string IFieldSource.Name => "GameData"; 

    DataValue IFieldSource.GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
    {
        // Only base queries with one of the listed result keys are answered: the currency reward
        // from LevelReward_Currency, the others from the current level setting. Anything else sets
        // isInterested to false and returns a default DataValue.
        isInterested = true;
        if (fieldQuery.Setting.IsBase)
        {
            switch (fieldQuery.Setting.ResultKey)
            {
                case "Game_Reward_Currency":
                    return LevelReward_Currency;
                case "Game_Reward_Platform":
                    return LevelSetting.PlatformReward;
                case "Game_Reward_Ground":
                    return LevelSetting.GroundReward;
                case "Game_Reward_Ground_1x1":
                    return LevelSetting.GroundReward_1x1;
                case "Game_Reward_Spawner":
                    return LevelSetting.SpawnerReward;
                case "Game_Reward_LootLevel":
                    return LevelSetting.LootLevelReward;
            }
        }
        isInterested = false;
        return new DataValue();
    }
    #endregion
}
