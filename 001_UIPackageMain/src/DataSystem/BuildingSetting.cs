/*
 * Defines a building's configuration asset and its runtime wrapper. Most wrapper properties
 * forward asset fields directly. Init precomputes two values: a tag set parsed from a
 * semicolon-separated string, and a turret setting built only for turret buildings. Optional
 * references to other assets (VFX, audio, upgrade target, monster) are resolved through GetSetting
 * on each read and give null when the reference is unset.
 */
using Utility.DataSystem;
using UnityEngine;
using System;
using System.Linq;
using Newtonsoft.Json;
using Utility;
using System.Collections.ObjectModel;
using Utility.DataStructure;

namespace DataSystem
{
    public class BuildingSettingObject : SettingScriptableObject<BuildingSetting>
    {
        public GameObject prefab;
        public GameObject model;
        public bool autoPrefab = true;
        public TileSetting.TerrainLayers canBuildOn = TileSetting.TerrainLayers.Platform;

        /// <summary>
        /// Only the Turret type adds a condition, which is delegated to the embedded turret
        /// setting; every other building type counts as valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                switch (buildingType)
                {
                    case BuildingSetting.BuildingTypes.Turret:
                        if (!turretSetting.IsValid)
                            return false;
                        break;
                }
                return true;
            }
        }

        public bool canPass;
        public bool canFly;
        public bool canPlace = true;
        /// <summary>
        /// Composite type
        /// </summary>
        public BuildingSetting.BuildingTypes buildingType;
        public BuildingSetting.RemoveTypes removeType = BuildingSetting.RemoveTypes.CanOnlyRemoveInCurrentLevel;
        public BuildingSetting.RoadDrawTypes roadDrawType;
        public Building_TurretSettingObject turretSetting = new Building_TurretSettingObject();
        public BuildingGeneralVFXSettingObject generalVFXSettingObject;
        public BuildingAudioSettingObject audioSettingObject;
        public BuildingSettingObject upgradeTarget;
        public int upgradeCost;
        public int supplyLevel;
        public bool canAlwaysUpgrade;
        public string tags;
        public AnimationClip animClip_Idle;
        public AnimationClip animClip_Attack;
        public bool isGoldSpawner;
        public MonsterSettingObject monster;
    }

    public class BuildingSetting : Setting<BuildingSettingObject>, IBuildableSetting
    {
        [Flags]
        public enum BuildingTypes
        {
            /// <summary>
            /// Turret is the first member and so has the value 0, which is also what an unassigned
            /// buildingType field holds.
            /// </summary>
            Turret, Spawner, Core, Teleporter, Others, None, Discard
        }

        public enum RemoveTypes
        {
            AlwaysRemoveable, CannotRemoveable, CanOnlyRemoveInCurrentLevel
        }

        public enum RoadDrawTypes
        {
            Standard, HideRoad, SpecialRoad
        }

        protected override void Init()
        {
            base.Init();
            // Requires tags to be non-null. Empty and whitespace-only entries are dropped, but
            // entries are not trimmed, so "a; b;;" yields {"a", " b"}.
            Tags = SettingObject.tags.Split(';').Where(str => !string.IsNullOrWhiteSpace(str)).ToReadOnlySet();
            // A non-turret building gets a null TurretSetting even when its embedded turret object
            // holds data, so callers must check for null or check BuildingType first.
            TurretSetting = BuildingType == BuildingTypes.Turret ? SettingObject.turretSetting.GetSetting(true) : null;
        }

        public GameObject Prefab => SettingObject.prefab;

        public GameObject Model => SettingObject.model;

        public bool CanPass => SettingObject.canPass;

        public bool CanFly => SettingObject.canFly;

        public TileSetting.TerrainLayers CanBuildOn => SettingObject.canBuildOn;

        public bool CanPlace => SettingObject.canPlace;

        public BuildingTypes BuildingType => SettingObject.buildingType;

        public RemoveTypes RemoveType => SettingObject.removeType;

        public RoadDrawTypes RoadDrawType => SettingObject.roadDrawType;

        /// <summary>
        /// Set once in Init; it is null unless BuildingType is Turret.
        /// </summary>
        public Building_TurretSetting TurretSetting { get; private set; }
        /// <summary>
        /// The ?. gives null when no VFX asset is assigned; the audio, upgrade target and monster
        /// properties below follow the same pattern.
        /// </summary>
        public TurretGeneralVFXSetting GeneralVFXSetting => SettingObject.generalVFXSettingObject?.GetSetting(false);
        public BuildingAudioSetting AudioSetting => SettingObject.audioSettingObject?.GetSetting(false);
        public BuildingSetting UpgradeTarget => SettingObject.upgradeTarget?.GetSetting(false);
        public int UpgradeCost => SettingObject.upgradeCost;
        public int SupplyLevel => SettingObject.supplyLevel;
        public bool CanAlwaysUpgrade => SettingObject.canAlwaysUpgrade;
        public ReadOnlySet<string> Tags { get; private set; }
        public AnimationClip AnimClip_Idle => SettingObject.animClip_Idle;
        public AnimationClip AnimClip_Attack => SettingObject.animClip_Attack;
        public bool IsGoldSpawner => SettingObject.isGoldSpawner;
        public MonsterSetting MonsterSetting => SettingObject.monster?.GetSetting(false);
    }
}
