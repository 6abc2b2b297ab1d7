/*
 * Describes one level: its rewards, category, game stage, monster roster and effectors. Init
 * snapshots the monster and effector lists after the base initialisation, and the monster helpers
 * decide, per spawner, which monster spawns and how many. Normal levels give every spawner its own
 * list entry and the same count, while Single levels put one monster on the last spawner only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utility;
using Utility.DataSystem;
using UnityEngine;
using DataSystem;

namespace DataSystem
{
    public class LevelSettingObject : SettingScriptableObject<LevelSetting>
    {
        public int currencyReward = 0;
        public int drawCardChanceReward = 1;
        public int coreReward = 0;
        public int spawnerReward = 0;
        public int platformReward;
        public int groundReward;
        public int groundReward_1x1;
        public bool canBuyGround;
        public bool isFlyLevel = false;
        public int systemPluginReward;
        public int lootLevelReward;
        public LevelSetting.Categorys category = default;
        public int gameStage = 0;
        public LevelSetting.MonsterTyps monsterType = default;
        /// <summary>
        /// Has no property; it is read through GetMonsterCount for Normal levels.
        /// </summary>
        public int monsterCount = 1;
        public float monsterSpawnInterval = 1f;
        public List<MonsterSettingObject> monsters = new List<MonsterSettingObject>();
        public List<MonsterSettingObject> monsters_Substitute = new List<MonsterSettingObject>();
        public MonsterSettingObject monster;
        public bool enableMonstersSubstitute;
        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
    }
    public class LevelSetting : Setting<LevelSettingObject>
    {
        protected override void Init()
        {
            base.Init();
            this.MonsterSettings = SettingObject.monsters.TakeSettings(true).ToReadOnly();
            this.MonsterSettingsSubstitute = SettingObject.monsters_Substitute.TakeSettings(true).ToReadOnly();
            this.Effectors = SettingObject.effectors.TakeSettings(true).ToReadOnly();
        }

        public int CurrencyReward => SettingObject.currencyReward;
        public int DrawCardChanceReward => SettingObject.drawCardChanceReward;
        public int CoreReward => SettingObject.coreReward;
        public int SpawnerReward => SettingObject.spawnerReward;
        public int PlatformReward => SettingObject.platformReward;
        public int GroundReward => SettingObject.groundReward;
        public int GroundReward_1x1 => SettingObject.groundReward_1x1;
        public bool CanBuyGround => this.SettingObject.canBuyGround;
        public bool IsFlyLevel => this.SettingObject.isFlyLevel;
        public int SystemPluginReward => SettingObject.systemPluginReward;
        public int LootLevelReward => SettingObject.lootLevelReward;
        public Categorys Category => SettingObject.category;
        public int GameStage => SettingObject.gameStage;

        public MonsterTyps MonsterType => SettingObject.monsterType;
        public float MonsterSpawnInterval => SettingObject.monsterSpawnInterval;
        public ReadOnlyCollection<MonsterSetting> MonsterSettings { get; private set; }
        public ReadOnlyCollection<MonsterSetting> MonsterSettingsSubstitute { get; private set; }
        /// <summary>
        /// Read by GetMonster for Single levels; null when no monster asset is assigned.
        /// </summary>
        public MonsterSetting MonsterSetting => SettingObject.monster?.GetSetting(false);
        public bool EnableMonstersSubstitute => SettingObject.enableMonstersSubstitute;
        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }

        #region Enums

        /// <summary>
        /// Unity serializes enum fields by their numeric value, so reordering Categorys or
        /// MonsterTyps changes the meaning of existing assets.
        /// </summary>
        public enum Categorys
        {
            Standard,
            Elite,
            Boss,
            BossPlaceholder,
            UnLocker,
        }
        public enum MonsterTyps
        {
            Normal,
            Single,
        }

        /// <summary>
        /// Same shape as DifficultySetting.UnlockSetting but a separate type, so a value of one
        /// cannot be assigned to the other.
        /// </summary>
        [Serializable]
        public struct UnlockSetting
        {
            public float progressPoint;
            public int equipmentCount;
            public int systemPluginCount;
        }
        #endregion

        /// <summary>
        /// A negative index gives null. Normal reads the list entry at the spawner index, passing a
        /// logging option to TryGet for out-of-range indexes; Single returns the lone monster for
        /// the last spawner only, so with three spawners index 2 gets it and 0 and 1 get null.
        /// </summary>
        public MonsterSetting GetMonster(int spawnerIndex, int totalSpawners)
        {
            if (spawnerIndex >= 0)
            {
                switch (this.MonsterType)
                {
                    case MonsterTyps.Normal: return this.MonsterSettings.TryGet(spawnerIndex, ListEX.ClampOption.Log);
                    case MonsterTyps.Single: return spawnerIndex == totalSpawners - 1 ? this.MonsterSetting : null;
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetMonster: Normal gives every non-negative spawner monsterCount regardless of
        /// its index, and Single gives 1 to the last spawner and 0 elsewhere; negative indexes give
        /// 0.
        /// </summary>
        public int GetMonsterCount(int spawnerIndex, int totalSpawners)
        {
            if (spawnerIndex >= 0)
            {
                switch (this.MonsterType)
                {
                    case MonsterTyps.Normal: return this.SettingObject.monsterCount;
                    case MonsterTyps.Single: return spawnerIndex == totalSpawners - 1 ? 1 : 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// For Normal this sums the per-spawner counts, so monsterCount 4 with 3 spawners gives 12
        /// and 0 spawners gives 0; Single always gives 1, even with no spawners.
        /// </summary>
        public int GetTotalMonsterCount(int spawnerCount)
        {
            switch (MonsterType)
            {
                case MonsterTyps.Normal:
                    int totalCount = 0;
                    for (int i = 0; i < spawnerCount; i++)
                    {
                        totalCount += GetMonsterCount(i, spawnerCount);
                    }
                    return totalCount;
                case MonsterTyps.Single:
                    return 1;
                default:
                    return 0;
            }
        }

    }
}
