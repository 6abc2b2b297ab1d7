/*
 * Serialized configuration for one difficulty level. It covers map scoring and feature toggles,
 * the level, loot-level and UI lists the difficulty uses, and game stage numbers. It also holds
 * the unlock rules and the equipment and system plugins the difficulty unlocks. The class declares
 * fields only.
 */
using System.Collections.Generic;
using Utility.DataSystem;
using UnityEngine;

namespace DataSystem
{
    public class DifficultySettingObject : SettingScriptableObject<DifficultySetting>
    {
        public int difficultyLevel;
        public float mapDifficultyScore;
        public bool enableRandomMapObjects;
        public bool enableSystemPlugins;
        public UISettingObject teach_UISettingObject;
        public bool startLocked;

        public LevelSettingObject testLevelSettingObject;

        public List<LevelSettingObject> levelSettings = new List<LevelSettingObject>();
        public List<int> gameStages = new List<int>();
        /// <summary>
        /// Both loot-level penalties, on gaining loot and on taking damage, default to 1.
        /// </summary>
        public int lootLevelPunishmentOnGainLoot = 1;
        public int lootLevelPunishmentOnTakeDamage = 1;
        public List<LootLevelSettingObject> lootLevelSettings = new List<LootLevelSettingObject>();
        public List<UISettingObject> uiSettings = new List<UISettingObject>();
        public List<DifficultySetting.UnlockSetting> unlockSettings = new List<DifficultySetting.UnlockSetting>();

        /// <summary>
        /// Defaults to 7; this number is stored separately from the testLevelSettingObject
        /// reference above.
        /// </summary>
        public int levelNumber_EnterTestLevel = 7;
        /// <summary>
        /// New assets default to the PassUnlockLevel condition.
        /// </summary>
        public DifficultySetting.UnlockConditionEnum unlockCondition = DifficultySetting.UnlockConditionEnum.PassUnlockLevel;

        public List<EquipmentSettingObject> unlock_EquipmentSettingObjects = new List<EquipmentSettingObject>();

        public List<SystemPluginSettingObject> unlock_SystemPluginSettingObjects = new List<SystemPluginSettingObject>();
    }
}
