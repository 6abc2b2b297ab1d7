/*
 * Holds one loot level's quality weights and loot chances as read-only lists built in Init, with
 * GetLootChance picking a chance by counter index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class LootLevelSettingObject : SettingScriptableObject<LootLevelSetting>
    {
        public List<float> lootQualityWeights = new List<float>();
        public List<float> lootChances = new List<float>();
    }
    public class LootLevelSetting : Setting<LootLevelSettingObject>
    {
        protected override void Init()
        {
            LootQualityWeights = SettingObject.lootQualityWeights.ToReadOnly();
            LootChances = SettingObject.lootChances.ToReadOnly();
        }

        public ReadOnlyCollection<float> LootQualityWeights { get; private set;}
        public ReadOnlyCollection<float> LootChances { get; private set; }

        public float GetLootChance(int noLootCounter)
        {
            // Reads the asset's list directly rather than LootChances, passing the Clamp option;
            // if TryGet reports no value, the chance falls back to 1.
            if(!SettingObject.lootChances.TryGet(noLootCounter,out var chance,ListEX.ClampOption.Clamp))
            {
                return 1;
            }
            return chance;
        }
    }
}
