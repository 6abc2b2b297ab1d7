/*
 * Holds a list of building VFX setting objects and, in Init, converts it once into a cached
 * read-only collection of BuildingVFXSetting, exposed by the wrapper named
 * TurretGeneralVFXSetting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utility.DataSystem;
using System;
using Utility;

namespace DataSystem
{
    [Serializable]
    public class BuildingGeneralVFXSettingObject : SettingScriptableObject<TurretGeneralVFXSetting>
    {
        public List<BuildingVFXSettingObject> vfxSettingObjects = new List<BuildingVFXSettingObject>();
    }

    public class TurretGeneralVFXSetting : Setting<BuildingGeneralVFXSettingObject>
    {
        protected override void Init()
        {
            VFXSettings = SettingObject.vfxSettingObjects.TakeSettings(true, false).ToReadOnly();
        }

        public ReadOnlyCollection<BuildingVFXSetting> VFXSettings { get; private set; }
    }
}
