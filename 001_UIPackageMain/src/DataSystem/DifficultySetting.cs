/*
 * Exposes one difficulty asset to the rest of the game. Init copies the asset's nested lists into
 * read-only collections once, while scalar values such as the difficulty level, map score and loot
 * punishments are read from the asset on every access. GameSetting fetches one of these for each
 * listed difficulty and filters tile groups, equipment and system plugins against DifficultyLevel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class DifficultySetting : Setting<DifficultySettingObject>
    {
        protected override void Init()
        {
            // The collection properties below are assigned only here, so they stay null until Init
            // has run.
            LevelSettings = SettingObject.levelSettings.TakeSettings(false).ToReadOnly();
            GameStages = SettingObject.gameStages.ToReadOnly();
            LootLevelSettings = SettingObject.lootLevelSettings.TakeSettings(false).ToReadOnly();
            UISettings = SettingObject.uiSettings.TakeSettings(false).ToReadOnly();
            Unlock_EquipmentSettings = SettingObject.unlock_EquipmentSettingObjects.TakeSettings(false).ToReadOnly();
            Unlock_SystemPluginSettings = SettingObject.unlock_SystemPluginSettingObjects.TakeSettings(false).ToReadOnly();
        }

        public int DifficultyLevel => SettingObject.difficultyLevel;

        public float MapDifficultyScore => SettingObject.mapDifficultyScore;

        public bool EnableRandomMapObjects => SettingObject.enableRandomMapObjects;

        public bool EnableSystemPlugins => SettingObject.enableSystemPlugins;

        public ReadOnlyCollection<LevelSetting> LevelSettings { get; private set; }
        public ReadOnlyCollection<int> GameStages { get; private set; }

        public int LootLevelPunishmentOnGainLoot => SettingObject.lootLevelPunishmentOnGainLoot;
        public int LootLevelPunishmentOnTakeDamage => SettingObject.lootLevelPunishmentOnTakeDamage;
        public ReadOnlyCollection<LootLevelSetting> LootLevelSettings { get; private set; }
        /// <summary>
        /// Index of the last loot level: with five loot level entries this is 4, and with none it
        /// is -1.
        /// </summary>
        public int MaxLootLevel => LootLevelSettings.Count - 1;

        public UISetting teach_UISetting => this.SettingObject.teach_UISettingObject?.GetSetting(false);
        public ReadOnlyCollection<UISetting> UISettings { get; private set; }

        public bool StartLocked => this.SettingObject.startLocked;
        /// <summary>
        /// Hands out the asset's own list rather than a read-only view, so changes made through it
        /// alter the asset's data.
        /// </summary>
        public List<UnlockSetting> UnlockSettings => this.SettingObject.unlockSettings;
        public int LevelNumberEnterTestLevel => this.SettingObject.levelNumber_EnterTestLevel;
        public LevelSetting testLevelSetting => this.SettingObject.testLevelSettingObject?.GetSetting(false);
        public UnlockConditionEnum UnlockCondition => this.SettingObject.unlockCondition;
        public ReadOnlyCollection<EquipmentSetting> Unlock_EquipmentSettings { get; private set; }
        public ReadOnlyCollection<SystemPluginSetting> Unlock_SystemPluginSettings { get; private set; }

        #region Structures
        
        [Flags]
        public enum UnlockConditionEnum
        {
            None = 0,
            PassUnlockLevel = 1 << 0,
            PassLevel30 = 1 << 1,
            /// <summary>
            /// ~0 sets every bit, so All also matches bits beyond the two named flags;
            /// PassUnlockLevel | PassLevel30 equals 3.
            /// </summary>
            All = ~0,
        }
        [Serializable]
        public struct UnlockSetting
        {
            public float progressPoint;
            public int equipmentCount;
            public int systemPluginCount;
        }

        #endregion
    }

}
