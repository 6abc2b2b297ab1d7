/*
 * Holds the global game tuning asset, and GameSetting.Init turns the registered building, recipe,
 * level, tile group, equipment and plugin settings into lookups the game queries at runtime.
 * Simple values are read straight from the asset on each access, while the derived tables are
 * built once in Init and stay null until it runs. Init also creates one PerDifficultySetting per
 * difficulty asset, each filtering content by that difficulty's level, and supply levels come from
 * two lists where the advance list falls back to the standard one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using System.Linq;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class GameSettingObject : SettingScriptableObject<GameSetting>
    {
        public string version = "1.0";

        public float ui_HoverTriggerTime = 1f;
        public float ui_DialogueSustainTime = 3f;
        public float ui_DialogueTyingEffectInterval = 0.05f;

        public int mapRadius = 50;
        public int mapRandomTilegroupMaxCount = 20;
        public int mapVisualRange = 4;
        public int mapEliteDelay = 3;

        public List<float> timeScales = new List<float>();
        public int initLife = 10;
        /// <summary>
        /// Has no property on GameSetting; it is exposed through GetData under the key
        /// Game_Supply_FlipChances.
        /// </summary>
        public int flipChances = 3;
        public List<SupplyLevelSettingObject> supplyLevelSettings = new List<SupplyLevelSettingObject>();
        public List<SupplyLevelSettingObject> supplyLevelSettings_advance = new List<SupplyLevelSettingObject>();
        public List<DifficultySettingObject> difficultySettings = new List<DifficultySettingObject>();
        public DifficultySettingObject difficultySettingObject_UltimateChallenge;
        public DifficultySettingObject difficulty_unlockAllWeighted;
        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
    }
    public class GameSetting : Setting<GameSettingObject>
    {
        protected override void Init()
        {
            TimeScales = SettingObject.timeScales.ToReadOnly();

            var buildingCraftSettings = SettingCenter.GetSettings<BuildingCraftSetting>();
            // Groups recipes by the building they produce; an ILookup gives an empty sequence for
            // a product with no recipe rather than throwing.
            this.CraftSettingLookup_ByProduct = buildingCraftSettings.ToLookup(recipe => recipe.Product);
            // Flattens each recipe into one (recipe, component) pair per component and groups by
            // component, so a recipe R needing A and B is listed under both A and B, and once more
            // for each repeat of a component.
            this.CraftSettingLookup_ByComponent = buildingCraftSettings.SelectMany(recipe => recipe.Components, (recipe, component) => (recipe, component)).ToLookup(pair => pair.component, pair => pair.recipe);

            #region PerDifficultySettings
            // One entry per difficulty asset in list order, so PerDifficultySettings[i] matches
            // difficultySettings[i].
            this.PerDifficultySettings = Enumerable.Range(0, SettingObject.difficultySettings.Count).Select(i => new PerDifficultySetting(this, i)).ToReadOnly();
            #endregion

            #region Supply
            this.SupplyLevelSettings = SettingObject.supplyLevelSettings.TakeSettings(false).ToReadOnly();
            this.SupplyLevelSettings_Advance = SettingObject.supplyLevelSettings_advance.TakeSettings(false).ToReadOnly();
            #endregion

            var buildingSettings = SettingCenter.GetSettings<BuildingSetting>();
            #region BuildingSettings
            this.BuildingSettings_ByType = buildingSettings
                .GroupBy(s => s.BuildingType)
                .ToReadOnlyDictionary();
            this.BuildingSettings_BySupplyLevel = buildingSettings
                .GroupBy(s => s.SupplyLevel)
                .ToReadOnlyDictionary();
            // Only buildings with an upgrade target are keyed, each mapped to the building it
            // upgrades into.
            this.BuildingUpgradeDict = buildingSettings
                .Where(s => s.UpgradeTarget != null)
                .ToReadOnlyDictionary(s => s, s=> s.UpgradeTarget);
            // Reverses each upgrade pair, so looking up an upgraded building gives the building it
            // came from.
            this.BuildingDowngradeDict = BuildingUpgradeDict.ToReadOnlyDictionary(pair => pair.Value, pair => pair.Key);
            #endregion

            #region LevelSettings
            // Elite and boss levels are grouped by GameStage separately, so a stage with no level
            // of a category has no key in that dictionary.
            this.LevelSettings_Elite_ByGameStage = SettingCenter.GetSettings<LevelSetting>(s => s.Category == LevelSetting.Categorys.Elite)
                .GroupBy(s => s.GameStage).ToReadOnlyDictionary();
            this.LevelSettings_Boss_ByGameStage  = SettingCenter.GetSettings<LevelSetting>(s => s.Category == LevelSetting.Categorys.Boss)
                .GroupBy(s => s.GameStage).ToReadOnlyDictionary();
            #endregion

            this.Effectors = SettingObject.effectors.TakeSettings(true).ToReadOnly();
        }

        public string Version => this.SettingObject.version;

        public float UI_HoverTriggerTime => this.SettingObject.ui_HoverTriggerTime;
        public float UI_DialogueSustainTime => this.SettingObject.ui_DialogueSustainTime;
        public float UI_DialogueTyingEffectInterval => this.SettingObject.ui_DialogueTyingEffectInterval;

        public int MapRadius => SettingObject.mapRadius;
        public int MapRandomTilegroupMaxCount => SettingObject.mapRandomTilegroupMaxCount;
        public int MapVisualRange => SettingObject.mapVisualRange;
        public int MapEliteDelay => SettingObject.mapEliteDelay;

        public ReadOnlyCollection<float> TimeScales { get; private set; }
        public int InitLife => SettingObject.initLife;

        protected override DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            // The out parameter must be set before the early return in the switch; on the fallback
            // path the base call assigns it again.
            isInterested = true;
            if (fieldQuery.Setting.ComponentType == FieldComponents.Core)
            {
                switch (fieldQuery.Setting.ResultKey)
                {
                    // The int converts to a DataValue on return; any other component type or key
                    // is left to the base implementation.
                    case "Game_Supply_FlipChances": return SettingObject.flipChances;
                }
            }
            return base.GetData(context, fieldQuery, out isInterested);
        }

        public ILookup<BuildingSetting, BuildingCraftSetting> CraftSettingLookup_ByProduct { get; private set; }
        public ILookup<BuildingSetting, BuildingCraftSetting> CraftSettingLookup_ByComponent { get; private set; }

        #region PerDifficultySettings
        public ReadOnlyCollection<PerDifficultySetting> PerDifficultySettings { get; private set; }
        /// <summary>
        /// Null when either the asset or this reference is unset; the same holds for the unlock-all
        /// difficulty below.
        /// </summary>
        public DifficultySetting DifficultySetting_UltimateChallenge => this.SettingObject?.difficultySettingObject_UltimateChallenge?.GetSetting(false);
        public DifficultySetting Difficulty_UnlockAllWeighted => this.SettingObject?.difficulty_unlockAllWeighted?.GetSetting(false);
        public class PerDifficultySetting
        {
            public DifficultySetting DifficultySetting { get; private set; }
            public ReadOnlyDictionary<TileGroupSetting.Categorys, ReadOnlyCollection<TileGroupSetting>> TilegroupSettings_ByCategory { get; private set; }
            public ReadOnlyCollection<EquipmentSetting> EquipmentSettings { get; private set; }
            public ReadOnlyDictionary<SystemPluginSetting.Rarities, ReadOnlyCollection<SystemPluginSetting>> SystemPluginSettings_ByRarity { get; private set; }
            public ReadOnlyCollection<TileGroupSetting> TileGroupSettings_PlatformSupply { get; private set; }

            public PerDifficultySetting(GameSetting gameSetting, int difficultyIndex)
            {
                // Set first because the filters below read DifficultySetting.DifficultyLevel
                // inside their lambdas.
                this.DifficultySetting = gameSetting.SettingObject.difficultySettings[difficultyIndex].GetSetting(false);

                // Keeps content whose RequiredMinDifficulty is at most this difficulty's level: at
                // level 2, entries requiring 0, 1 or 2 are kept and those requiring 3 are dropped.
                // Equipment and system plugins below use the same test.
                this.TilegroupSettings_ByCategory = SettingCenter.GetSettings<TileGroupSetting>(s => this.DifficultySetting.DifficultyLevel >= s.RequiredMinDifficulty)
                                                        .GroupBy(s => s.Category).ToReadOnlyDictionary();
                this.EquipmentSettings = SettingCenter.GetSettings<EquipmentSetting>(s => this.DifficultySetting.DifficultyLevel >= s.RequiredMinDifficulty)
                                                           .ToReadOnly();
                this.SystemPluginSettings_ByRarity = SettingCenter.GetSettings<SystemPluginSetting>(s => this.DifficultySetting.DifficultyLevel >= s.RequiredMinDifficulty)
                                                        .GroupBy(s => s.Rarity).ToReadOnlyDictionary();

                // Indexing a ReadOnlyDictionary throws KeyNotFoundException for a missing key, so
                // every difficulty needs at least one Platform tile group that passes the level
                // filter.
                this.TileGroupSettings_PlatformSupply = this.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Platform].Where(tg => tg.CanGainAsSupply).ToReadOnly();
            }
        }
        #endregion

        #region Supply
        public ReadOnlyCollection<SupplyLevelSetting> SupplyLevelSettings { get; private set; }
        public ReadOnlyCollection<SupplyLevelSetting> SupplyLevelSettings_Advance { get; private set; }
        /// <summary>
        /// Taken from the standard list only; the advance list's length does not affect it.
        /// </summary>
        public int MaxSupplyLevel => SupplyLevelSettings.Count - 1;

        /// <summary>
        /// With useAdvance, the advance list is tried first with an option named to return null
        /// when out of range, and a null result drops through ??= to the standard list; without
        /// useAdvance the standard list is read directly. For example, level 5 against three
        /// advance entries is read from the standard list.
        /// </summary>
        public SupplyLevelSetting GetSupplyLevelSetting(int level, bool useAdvance)
        {
            SupplyLevelSetting setting = null;
            if (useAdvance)
            {
                setting = SupplyLevelSettings_Advance.TryGet(level, ListEX.ClampOption.ReturnNullIfOutOfRange);
            }
            setting ??= SupplyLevelSettings.TryGet(level, ListEX.ClampOption.ClampAndLog);
            return setting;
        }
        #endregion

        #region BuildingSettings
        public ReadOnlyDictionary<BuildingSetting.BuildingTypes, ReadOnlyCollection<BuildingSetting>> BuildingSettings_ByType { get; private set; }
        public ReadOnlyDictionary<int, ReadOnlyCollection<BuildingSetting>> BuildingSettings_BySupplyLevel { get; private set; }
        public ReadOnlyDictionary<BuildingSetting, BuildingSetting> BuildingUpgradeDict { get; private set; }
        public ReadOnlyDictionary<BuildingSetting, BuildingSetting> BuildingDowngradeDict { get; private set; }
        #endregion

        #region LevelSettings
        public ReadOnlyDictionary<int, ReadOnlyCollection<LevelSetting>> LevelSettings_Elite_ByGameStage { get; private set; }
        public ReadOnlyDictionary<int, ReadOnlyCollection<LevelSetting>> LevelSettings_Boss_ByGameStage { get; private set; }
        #endregion

        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
    }

}
