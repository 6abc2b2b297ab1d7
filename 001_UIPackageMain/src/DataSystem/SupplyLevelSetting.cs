/*
 * Holds a supply level's upgrade cost and a weight list indexed by draw-card level.
 */
using System.Collections.Generic;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class SupplyLevelSettingObject : SettingScriptableObject<SupplyLevelSetting>
    {
        public int upgradeCost;
        public List<float> weights = new List<float>();
    }
    public class SupplyLevelSetting : Setting<SupplyLevelSettingObject>
    {
        public int UpgradeCost => SettingObject.upgradeCost;

        public float GetWeight(int drawCardLevel)
        {
            return SettingObject.weights.TryGet(drawCardLevel, ListEX.ClampOption.Log);
        }

        /// <summary>
        /// Uses the building's own SupplyLevel as the weight index, so a level-2 building reads
        /// weights[2].
        /// </summary>
        public float GetWeight(BuildingSetting setting)
        {
            return GetWeight(setting.SupplyLevel);
        }

    }
}
