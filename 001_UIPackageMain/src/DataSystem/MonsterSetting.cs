/*
 * Describes a monster type as editable asset data and serves its numeric stats to the data-field
 * query system. MonsterSettingObject holds the raw fields and mirrors the decimal max HP through a
 * string, because Unity's serializer does not handle decimal. MonsterSetting wraps that object.
 * Its Init turns the effector and event-action lists into read-only collections. GetData answers
 * queries whose component type is None by matching fixed result-key strings against the stored
 * stats, and hands every other query to the base implementation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Utility;
using Utility.DataSystem;

namespace DataSystem
{
    public class MonsterSettingObject : SettingScriptableObject<MonsterSetting>, ISerializationCallbackReceiver
    {
        public string graphicName;
        public decimal hp_max = 100;
        public float speed = 1;
        public float damageAbsorption = 1;
        public float acidAbsorption = 1;
        public float acidDamageAbsorption = 1;
        public int damage = 1;
        public float height = 0.5f;
        public float pathAltitude;
        public int hpBarTotalCount = 5;
        public bool isGroundUnit = true;
        public MonsterSetting.MonsterBodySizes monsterBodySize;
        public MonsterSetting.MonsterHPBarTypes monsterHpBarType;
        public bool isAerialUnit;
        public TerrainSystem.TerrainObject.PathfinderTypes pathfinderType;
        public bool headHPBar_visible = true;
        public bool monsterGComponent_Visible = true;
        public bool inIllustration_Visible = true;
        public List<EffectorSettingObject> effectorSettings = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActionSettings = new List<EventActionSettingObject>();

        /// <summary>
        /// Fails if any nested effector or event action reports itself invalid. Empty lists count
        /// as valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (this.effectorSettings.Any(s => !s.IsValid))
                {
                    return false;
                }
                if (this.eventActionSettings.Any(s => !s.IsValid))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Serialized text copy of hp_max, which is the value Unity actually saves. It is refreshed
        /// before each save and parsed back after each load, so the value round-trips: 150.5
        /// becomes "150.5" and then 150.5 again.
        /// </summary>
        [SerializeField]
        private string str_hp_max;

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            this.str_hp_max = this.hp_max.ToString();
        }

        /// <summary>
        /// An empty or unparsable string sets hp_max to 0, not to its field default of 100.
        /// ToString and TryParse both use the current culture, so saving and loading under
        /// different number formats can fail to parse.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            if (decimal.TryParse(this.str_hp_max, out var v))
            {
                this.hp_max = v;
            }
            else
            {
                this.hp_max = 0;
            }
        }
    }

    public class MonsterSetting : Setting<MonsterSettingObject>
    {
        public string GraphicName => this.SettingObject.graphicName;

        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }
        public float Height => this.SettingObject.height;
        public float PathAltitude => this.SettingObject.pathAltitude;
        public MonsterBodySizes MonsterBodySize => this.SettingObject.monsterBodySize;
        public MonsterHPBarTypes MonsterHpBarType => this.SettingObject.monsterHpBarType;
        public TerrainSystem.TerrainObject.PathfinderTypes PathfinderType => this.SettingObject.pathfinderType;

        public bool HeadHPBar_visible => this.SettingObject.headHPBar_visible;
        public bool MonsterGComponent_Visible => this.SettingObject.monsterGComponent_Visible;
        public bool InIllustration_Visible => this.SettingObject.inIllustration_Visible;

        protected override void Init()
        {
            this.Effectors = this.SettingObject.effectorSettings.TakeSettings().ToReadOnly();
            this.EventActions = this.SettingObject.eventActionSettings.TakeSettings().ToReadOnly();
        }

        /// <summary>
        /// Example: a query with ComponentType None and ResultKey "Monster_Speed" returns the speed
        /// field, 1 by default. isInterested is set to true only for the matched keys. An unmatched
        /// key or another component type falls through, and the base call overwrites isInterested.
        /// </summary>
        protected override DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            isInterested = true;

            if (fieldQuery.Setting.ComponentType == FieldComponents.None)
            {
                switch (fieldQuery.Setting.ResultKey)
                {
                    case "Monster_MaxHP":
                        return this.SettingObject.hp_max;
                    case "Monster_Speed":
                        return this.SettingObject.speed;
                    case "Monster_DamageAbsorption":
                        return this.SettingObject.damageAbsorption;
                    case "Monster_AcidAbsorption":
                        return this.SettingObject.acidAbsorption;
                    case "Monster_AcidDamageAbsorption":
                        return this.SettingObject.acidDamageAbsorption;
                    case "Monster_Damage":
                        return this.SettingObject.damage;
                    case "Monster_IsGroundUnit":
                        return this.SettingObject.isGroundUnit;
                    case "Monster_IsAerialUnit":
                        return this.SettingObject.isAerialUnit;
                    case "Monster_HPBarTotalCount":
                        return this.SettingObject.hpBarTotalCount;
                }
            }
            return base.GetData(context, fieldQuery, out isInterested);
        }

        /// <summary>
        /// Unity stores enum fields as their integer values, so reordering or inserting members
        /// here changes what saved monster assets read back.
        /// </summary>
        public enum MonsterBodySizes
        {
            S,
            M,
            L,
            XL,
            XXL
        }

        public enum MonsterHPBarTypes
        {
            None,
            Normal,
            Slime,
            Zealot,
            DEF,
            Hands8,
            Hero,
            Higher,
            Sphere
        }
    }
}
