/*
 * Serializable authored data for a turret building. It holds attack numbers, targeting, range,
 * attack and turret kinds, which unit layers it may hit, aiming options and a firing point, plus
 * lists of effector and event-action objects. IsValid gates the object on every nested entry.
 */
using System.Collections.Generic;
using BuildingSystem;
using UnityEngine;
using Utility.DataSystem;

namespace DataSystem
{
    [System.Serializable]
    public class Building_TurretSettingObject : SettingObject<Building_TurretSetting>
    {
        /// <summary>
        /// Checks every effector first and then every event action, and returns false at the first
        /// invalid entry. Empty lists pass, so a turret with no effectors or actions is valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                foreach (var effectorST in effectors)
                {
                    if (!effectorST.IsValid)
                    {
                        return false;
                    }
                }

                foreach (var eventActionST in eventActions)
                {
                    if (!eventActionST.IsValid)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// These initializers are the defaults for a newly created object. For example, a fresh
        /// turret deals 10 damage at range 4 once per interval of 1, hitting one target with one
        /// attack.
        /// </summary>
        public float                          attackDamage            = 10f;
        public int                            attackRange             = 4;
        public float                          attackInterval          = 1f;
        public int                            attackCount             = 1;
        public int                            attackMaxTargets        = 1;
        public bool                           attackLockOnTarget      = false;
        /// <summary>
        /// The primary and secondary targeting types are separate fields and can be set
        /// independently.
        /// </summary>
        public Building_TurretSetting.TargetingTypes attackTargetingType;
        public Building_TurretSetting.TargetingTypes secondaryAttackTargetingType;
        public Building_TurretSetting.RangeTypes attackRangeType;
        public Building_TurretSetting.AttackTypes attackType;
        /// <summary>
        /// Both unit layers are enabled by default, so a new turret can target ground and aerial
        /// units until one is turned off.
        /// </summary>
        public bool                           canTargetGroundUnit     = true;
        public bool                           canTargetAerialUnit     = true;
        public Building_TurretSetting.TurretTypes turretType;
        public bool                           lookAtTarget            = true;
        public float                          lookAtEaseStep          = 0.2f;
        public string                         rootFireTransformPath   = "Root_Fire";
        public Vector3                        attackSpawnPoint        = Vector3.zero;
        public bool                           enableCache             = true;

        /// <summary>
        /// Nested entries are checked by IsValid above. Adding another list here needs its own loop
        /// there to take part in validation.
        /// </summary>
        public List<EffectorSettingObject>   effectors  = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();
    }
}
