/*
 * Holds every visual-effect parameter for a building: self-sustain, fire, hit, area, directional,
 * upgrade, craft, core, projectile, place and remove effects. A wrapper forwards each field
 * unchanged. Only two members compute anything. GetProjectile_Speed picks either a fixed speed or
 * a distance-to-speed curve according to the speed type. GetProjectile_Size maps a speed through a
 * size curve, so the speed returned for a distance can be passed on to obtain a size.
 */
using Utility.DataSystem;
using UnityEngine;
using Utility.Serializable;
using System;

namespace DataSystem
{
    /// <summary>
    /// Unlike the other building assets shown, this derives from SettingObject rather than
    /// SettingScriptableObject, and it is marked Serializable.
    /// </summary>
    [Serializable]
    public class BuildingVFXSettingObject : SettingObject<BuildingVFXSetting>
    {
        /// <summary>
        /// Each axis defaults to null, the unset state of NullableFloat, and the wrapper forwards
        /// it without interpretation.
        /// </summary>
        public NullableFloat standardLengthX = null;

        public NullableFloat standardLengthY = null;
        public NullableFloat standardLengthZ = null;

        public GameObject selfSustain_Effect;
        /// <summary>
        /// The cooldown is stored and exposed separately from its enable flag, so
        /// SelfSustain_CoolDown returns 0.2 by default whether or not the flag is set.
        /// </summary>
        public float selfSustain_CoolDown = 0.2f;
        public bool selfSustain_CoolDownEnable = false;

        public GameObject fire_Effect;
        public bool is_FireEffect_SpawnPoint_IsRootFire = true;
        /// <summary>
        /// This field name starts with an upper-case letter, unlike its neighbours, and the wrapper
        /// reads it under that exact name. Renaming a Unity serialized field drops the value saved
        /// in existing assets.
        /// </summary>
        public bool Is_FireEffect_SetSpawnPointAsParent = true;
        public float fireEffect_SpawnDelay = 0f;
        public Vector3 fire_Effect_SpawnPosOffset = Vector3.zero;

        public GameObject hit_Effect;
        public bool is_HitEffect_SpawnPoint_IsRandom = true;
        public bool is_HitEffect_AlongAttackDirection = false;
        public bool is_HitEffect_SetMonsterAsParent = true;

        public GameObject aoe_Effect;
        public float aoeEffect_SpawnDelay = 0f;

        public GameObject directional_Effect;
        public float directionalEffect_SpawnDelay = 0f;

        public GameObject upgrade_Effect;
        public GameObject craft_Effect;
        public GameObject core_Hurt;
        public GameObject core_Die;

        public GameObject projectile_Effect;
        public BuildingVFXSetting.ProjectModes projectMode = BuildingVFXSetting.ProjectModes.DirectAiming;
        public float projectile_MaxRotateAngleY = 5f;
        public float projectile_Speed = 10f;
        public float projectile_SpawnDelay = 0f;
        /// <summary>
        /// A flat curve at value 10 over time 0 to 20, matching the default projectile_Speed, so
        /// switching the speed type to Curve leaves the default speed at 10.
        /// </summary>
        public AnimationCurve projectile_Distance_Speed_Curve = AnimationCurve.Constant(0, 20,10);
        /// <summary>
        /// A flat curve at value 1 over time 0 to 20, so by default every speed maps to size 1.
        /// </summary>
        public AnimationCurve projectile_Speed_Size_Curve = AnimationCurve.Constant(0, 20, 1f);
        /// <summary>
        /// With Constant, GetProjectile_Speed ignores the distance curve and returns
        /// projectile_Speed.
        /// </summary>
        public BuildingVFXSetting.ProjectileSpeedTypes projectileSpeedType = BuildingVFXSetting.ProjectileSpeedTypes.Constant;


        public BuildingVFXSetting.ProjectileDepartureAngleTypes projectileDepartureAngleType = BuildingVFXSetting.ProjectileDepartureAngleTypes.Constant;
        /// <summary>
        /// All three angle vectors are stored, and the wrapper exposes all of them whichever
        /// departure angle type is selected.
        /// </summary>
        public Vector3 projectileDepartureAngle = Vector3.zero;
        public Vector3 projectileDepartureAngle_From = Vector3.zero;
        public Vector3 projectileDepartureAngle_To = Vector3.zero;


        public GameObject vfx_Place;
        /// <summary>
        /// Both durations default to 2 and are forwarded by the lower-case properties
        /// duration_vfx_Place and duration_vfx_Remove.
        /// </summary>
        public float duration_vfx_Place = 2f;
        public GameObject vfx_Remove;
        public float duration_vfx_Remove = 2f;
    }

    public class BuildingVFXSetting : Setting<BuildingVFXSettingObject>
    {
        public enum ProjectModes
        {
            DirectAiming, Tracking
        }

        public enum ProjectileSpeedTypes
        {
            Constant, Curve
        }
        public enum ProjectileDepartureAngleTypes
        {
            Constant, RandomBetweenTwoConstants
        }

        public NullableFloat StandardLengthX => SettingObject.standardLengthX;
        public NullableFloat StandardLengthY => SettingObject.standardLengthY;
        public NullableFloat StandardLengthZ => SettingObject.standardLengthZ;

        public GameObject SelfSustainEffect => SettingObject.selfSustain_Effect;

        public bool SelfSustainCoolDownEnable => SettingObject.selfSustain_CoolDownEnable;

        public float SelfSustain_CoolDown => SettingObject.selfSustain_CoolDown;

        public GameObject AOE_Effect => SettingObject.aoe_Effect;

        public float AoeEffect_SpawnDelay => SettingObject.aoeEffect_SpawnDelay;


        public GameObject Directional_Effect => SettingObject.directional_Effect;
        public float DirectionalEffect_SpawnDelay => SettingObject.directionalEffect_SpawnDelay;

        public GameObject Upgrade_Effect => SettingObject.upgrade_Effect;
        public GameObject Craft_Effect => SettingObject.craft_Effect;

        public GameObject Core_Hurt => SettingObject.core_Hurt;
        public GameObject Core_Die => SettingObject.core_Die;

        public GameObject Fire_Effect => SettingObject.fire_Effect;
        public bool Is_FireEffect_SpawnPoint_IsRootFire => SettingObject.is_FireEffect_SpawnPoint_IsRootFire;
        public bool Is_FireEffect_SetSpawnPointAsParent => SettingObject.Is_FireEffect_SetSpawnPointAsParent;
        public float FireEffect_SpawnDelay => SettingObject.fireEffect_SpawnDelay;

        public Vector3 Fire_Effect_SpawnPosOffset => SettingObject.fire_Effect_SpawnPosOffset;

        public GameObject Hit_Effect => SettingObject.hit_Effect;
        public bool Is_HitEffect_SpawnPoint_IsRandom => SettingObject.is_HitEffect_SpawnPoint_IsRandom;
        public bool Is_HitEffect_AlongAttackDirection => SettingObject.is_HitEffect_AlongAttackDirection;
        public bool Is_HitEffect_SetMonsterAsParent => SettingObject.is_HitEffect_SetMonsterAsParent;

        public GameObject Projectile_Effect => SettingObject.projectile_Effect;
        public ProjectModes ProjectMode => SettingObject.projectMode;
        public ProjectileSpeedTypes ProjectileSpeedType => SettingObject.projectileSpeedType;
        public ProjectileDepartureAngleTypes ProjectileDepartureAngleType => SettingObject.projectileDepartureAngleType;
        public float ProjectileMaxRotateAngleY => SettingObject.projectile_MaxRotateAngleY;
        public float Projectile_Speed => SettingObject.projectile_Speed;
        public float Projectile_SpawnDelay => SettingObject.projectile_SpawnDelay;
        public AnimationCurve Projectile_Distance_Speed_Curve => SettingObject.projectile_Distance_Speed_Curve;
        public AnimationCurve Projectile_Speed_Size_Curve => SettingObject.projectile_Speed_Size_Curve;
        public Vector3 ProjectileDepartureAngle => SettingObject.projectileDepartureAngle;
        public Vector3 ProjectileDepartureAngle_From => SettingObject.projectileDepartureAngle_From;
        public Vector3 ProjectileDepartureAngle_To => SettingObject.projectileDepartureAngle_To;

        /// <summary>
        /// Only the Curve type reads the distance curve; Constant, or any other value, falls
        /// through to the fixed speed. With defaults and a distance of 35, Constant returns 10.
        /// Curve also returns 10, because a flat curve evaluates to its value outside its key range
        /// as well.
        /// </summary>
        public float GetProjectile_Speed(float distance)
        {
            switch (SettingObject.projectileSpeedType)
            {
                case ProjectileSpeedTypes.Curve:
                    return SettingObject.projectile_Distance_Speed_Curve.Evaluate(distance);
                default:
                    break;
            }
            return SettingObject.projectile_Speed;
        }
        /// <summary>
        /// Evaluates the size curve whatever the speed type is; with the default curve, a speed of
        /// 10 yields a size of 1.
        /// </summary>
        public float GetProjectile_Size(float speed)
        {
            return SettingObject.projectile_Speed_Size_Curve.Evaluate(speed);
        }
        public GameObject VFX_Place => SettingObject.vfx_Place;
        public float duration_vfx_Place => SettingObject.duration_vfx_Place;

        public GameObject VFX_Remove => SettingObject.vfx_Remove;
        public float duration_vfx_Remove => SettingObject.duration_vfx_Remove;
    }
}
