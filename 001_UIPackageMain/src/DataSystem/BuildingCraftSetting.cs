/*
 * Describes a building recipe: an asset names one product building and a list of component
 * buildings, and the runtime wrapper turns these references into BuildingSetting objects.
 */
using System.Collections.Generic;
using Utility.DataSystem;
using UnityEngine;
using System.Collections.ObjectModel;
using Utility;

namespace DataSystem
{
    public class BuildingCraftSettingObject : SettingScriptableObject<BuildingCraftSetting>
    {
        public BuildingSettingObject product;
        public List<BuildingSettingObject> componenets = new List<BuildingSettingObject>();
    }

    public class BuildingCraftSetting : Setting<BuildingCraftSettingObject>
    {
        protected override void Init()
        {
            // Components is resolved once here and cached as a read-only collection, whereas
            // Product is resolved again on every read.
            Components = SettingObject.componenets.TakeSettings(false, false).ToReadOnly();
        }
        public BuildingSetting Product => SettingObject.product.GetSetting(false);
        public ReadOnlyCollection<BuildingSetting> Components { get; private set; }
    }
}
