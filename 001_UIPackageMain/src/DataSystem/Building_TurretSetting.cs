/*
 * Turret-specific settings wrapper. Init caches the effector and event action lists as read-only
 * collections. A set of properties forwards placement and aiming fields. GetData answers named
 * field queries for the attack statistics, which have no properties here, so the query path is the
 * only way this class exposes them.
 */
using Utility.DataSystem;
using UnityEngine;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Utility;

namespace DataSystem
{
    public class Building_TurretSetting : Setting<Building_TurretSettingObject>
    {
        public enum AttackTypes
        {
            Projectile, InstantDamage, InstantAOE, None
        }
        public enum RangeTypes
        {
            Circle, SemiCircle, Ray
        }
        public enum TargetingTypes
        {
            First, Last, LowestHP, HighestHP, Cloest, Furthest, LowestAcidBurn, HighestAcidBurn, Slowest, Fastest, Random
        }
        /// <summary>
        /// IsTurret treats only the first two members as turrets.
        /// </summary>
        public enum TurretTypes
        {
            BaseTurret, SynthesisTurret, Others,
            Universal,
            Beacon,
        }

        /// <summary>
        /// Both lists are converted once here; the properties below only return these cached
        /// collections.
        /// </summary>
        protected override void Init()
        {
            Effectors = SettingObject.effectors.TakeSettings(true, false).ToReadOnly();
            EventActions = SettingObject.eventActions.TakeSettings(true, false).ToReadOnly();
        }

        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }
        /// <summary>
        /// Answers only Normal-component queries whose ResultKey exactly matches one of the twelve
        /// case-sensitive names, returning the asset field through its implicit conversion to
        /// DataValue. Any other component type or key falls through to base, whose out value
        /// replaces the true assigned above. For example, "AttackRange" returns attackRange with
        /// isInterested true, while "attackRange" misses and goes to base.
        /// </summary>
        protected override DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            isInterested = true;
            switch (fieldQuery.Setting.ComponentType)
            {
                case FieldComponents.Normal:
                    switch (fieldQuery.Setting.ResultKey)
                    {
                        case "AttackDamage":
                            return SettingObject.attackDamage;
                        case "AttackRange":
                            return SettingObject.attackRange;
                        case "AttackInterval":
                            return SettingObject.attackInterval;
                        case "AttackCount":
                            return SettingObject.attackCount;
                        case "AttackMaxTargets":
                            return SettingObject.attackMaxTargets;
                        case "CanTargetGroundUnit":
                            return SettingObject.canTargetGroundUnit;
                        case "CanTargetAerialUnit":
                            return SettingObject.canTargetAerialUnit;
                        case "AttackLockOnTarget":
                            return SettingObject.attackLockOnTarget;
                        case "AttackTargetingType":
                            return SettingObject.attackTargetingType;
                        case "SecondaryAttackTargetingType":
                            return SettingObject.secondaryAttackTargetingType;
                        case "AttackRangeType":
                            return SettingObject.attackRangeType;
                        case "AttackType":
                            return SettingObject.attackType;
                    }
                    break;
            }
            return base.GetData(context, fieldQuery, out isInterested);
        }

        public Vector3 AttackSpawnPoint
        {
            get => SettingObject.attackSpawnPoint;
        }
        public TurretTypes TurretType
        {
            get => SettingObject.turretType;
        }
        /// <summary>
        /// Only BaseTurret and SynthesisTurret give true; Others, Universal and Beacon give false.
        /// </summary>
        public bool IsTurret
        {
            get => SettingObject.turretType == TurretTypes.BaseTurret || SettingObject.turretType == TurretTypes.SynthesisTurret;
        }
        public bool LookAtTarget
        {
            get => SettingObject.lookAtTarget;
        }
        public float LookAtEaseStep
        {
            get => SettingObject.lookAtEaseStep;
        }
        public string RootFireTransformPath
        {
            get => SettingObject.rootFireTransformPath;
        }
        public bool EnableCache
        {
            get => SettingObject.enableCache;
        }
    }
}
