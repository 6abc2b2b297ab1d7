/*
 * Describes a system plugin as asset data. This covers its rarity, the minimum difficulty that
 * allows it, level-dependent weights, two independent effect-timing slots, its lock state and
 * unlock weight, and the effectors and event actions it applies. SystemPluginSetting wraps the
 * asset and exposes these fields read-only. Its Init sorts weightList by levelNumber in place and
 * builds read-only effector and event-action collections. GetWeight relies on that sort having
 * happened first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class SystemPluginSettingObject : SettingScriptableObject<SystemPluginSetting>
    {
        /// <summary>
        /// Serializable so Unity can save and edit weightList entries.
        /// </summary>
        [Serializable]
        public struct LevelNumberWeightPair
        {
            public int levelNumber;
            public float weight;
        }

        public SystemPluginSetting.Rarities rarity;
        public int requiredMinDifficulty;
        public List<LevelNumberWeightPair> weightList = new List<LevelNumberWeightPair>();

        /// <summary>
        /// Slot 1 and slot 2 each carry their own timing type, delay, duration and level-number
        /// range, read through the matching _1 and _2 properties.
        /// </summary>
        public SystemPluginSetting.EffectTimeTypes effectTimeType_1;
        public int effectDelay_1;
        public int effectDuration_1;
        public Vector2Int effectLevelNumberRange_1;

        public SystemPluginSetting.EffectTimeTypes effectTimeType_2;
        public int effectDelay_2;
        public int effectDuration_2;
        public Vector2Int effectLevelNumberRange_2;

        public bool startLocked = false;

        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();
        public float unlockWeight = 1;
        public bool inIllustration_VisibleWhenUnlock;
        public bool enableCache = true;

        public override bool IsValid
        {
            get
            {
                foreach (var e in this.effectors)
                {
                    if (!e.IsValid) return false;
                }

                foreach (var e in this.eventActions)
                {
                    if (!e.IsValid) return false;
                }

                return true;
            }
        }
    }

    public class SystemPluginSetting : Setting<SystemPluginSettingObject>
    {
        public enum Rarities
        {
            Common,
            Rare
        }

        public Rarities Rarity => this.SettingObject.rarity;
        public int RequiredMinDifficulty => this.SettingObject.requiredMinDifficulty;
        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }

        public enum EffectTimeTypes
        {
            Instant,//立刻作用，作用1次结束
            CountDown,//作用X编号后结束
            LevelRange,//编号从一个范围到另一个范围
            Infinite,//一直作用下去
            Invalid,//已失效
        }

        public EffectTimeTypes EffectTimeType_1 => this.SettingObject.effectTimeType_1;
        public int EffectDelay_1 => this.SettingObject.effectDelay_1;
        public int EffectDuration_1 => this.SettingObject.effectDuration_1;
        public Vector2Int EffectLevelNumberRange_1 => this.SettingObject.effectLevelNumberRange_1;

        public EffectTimeTypes EffectTimeType_2 => this.SettingObject.effectTimeType_2;
        public int EffectDelay_2 => this.SettingObject.effectDelay_2;
        public int EffectDuration_2 => this.SettingObject.effectDuration_2;
        public Vector2Int EffectLevelNumberRange_2 => this.SettingObject.effectLevelNumberRange_2;

        public bool StartLocked => this.SettingObject.startLocked;

        public float UnlockWeight => this.SettingObject.unlockWeight;
        public bool InIllustrationVisibleWhenUnlock => this.SettingObject.inIllustration_VisibleWhenUnlock;

        /// <summary>
        /// 假设levelNumber = 32
        /// 给定的weightList是   [{2, 1.1},{8,1},{16,0.8}]
        /// 那么应该返回0.8，这是离32最近的一个小于等于32的键
        /// </summary>
        /// <param name="levelNumber"></param>
        /// <returns></returns>
        public float GetWeight(int levelNumber)
        {
            float value = 1;

            foreach (var pair in this.SettingObject.weightList)
            {
                if (levelNumber < pair.levelNumber) break;
                value = pair.weight;
            }

            return value;
        }


        public bool EnableCache => this.SettingObject.enableCache;


        /// <summary>
        /// Sorting changes the asset's own list, because GetWeight reads SettingObject.weightList
        /// directly. List.Sort is not stable, so when two entries share a levelNumber, which weight
        /// GetWeight returns is not fixed.
        /// </summary>
        protected override void Init()
        {
            //不使用OrderBy，因为要求原来就满足这个排序
            this.SettingObject.weightList.Sort((a, b) => a.levelNumber.CompareTo(b.levelNumber));

            this.Effectors = this.SettingObject.effectors.TakeSettings().ToReadOnly();
            this.EventActions = this.SettingObject.eventActions.TakeSettings().ToReadOnly();
        }
    }
}
