/*
 * Equipment definition asset and its runtime wrapper. The asset validates itself by checking each
 * of its effectors and event actions, and it looks up its display name in a language table keyed
 * by asset name. The wrapper's Init parses the can't-equip tags, converts both lists into
 * read-only setting collections and refills a static rarity list. GetData exposes the lifetime and
 * use-count fields to field queries.
 */
using System;
using System.Collections.Generic;
using Utility.DataSystem;
using UnityEngine;
using System.Collections.ObjectModel;
using Utility;

namespace DataSystem
{
    public class EquipmentSettingObject : SettingScriptableObject<EquipmentSetting>, ISettingObjectShowname
    {
        /// <summary>
        /// Checks effectors before event actions and returns false at the first invalid entry;
        /// empty lists make the equipment valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                foreach (EffectorSettingObject effector in effectors)
                {
                    if (!effector.IsValid)
                    {
                        return false;
                    }
                }
                foreach (EventActionSettingObject eventAction in eventActions)
                {
                    if (!eventAction.IsValid)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Looks up the "Chinese" language setting and its equipment text table, keyed by this
        /// asset's name. If that language is missing, ?. skips TryGetValue and setting stays null.
        /// That case, a missing key or a null ShowName all end in an empty string, never null.
        /// </summary>
        public string Showname
        {
            get
            {
                TextSetting setting = null;
                SettingCenter.GetSetting<LanguageSetting>("Chinese")?.Texts_Equipment.TryGetValue(name, out setting);
                return setting?.ShowName ?? "";
            }
        }

        public string tags_cantEquip;
        public EquipmentSetting.Rarities rarity;
        /// <summary>
        /// isPermanent, lifetime, isUnlimitedUse and useTimes have no wrapper properties; they are
        /// read only through GetData.
        /// </summary>
        public bool isPermanent = true;
        public float lifetime = 0f;
        public bool isUnlimitedUse = true;
        public int useTimes = 0;
        public int requiredMinDifficulty;
        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();
        public bool canUnEquip = true;
        public bool cannotEquip;
        public bool inIllustration_VisibleWhenUnlock;
        public bool startLocked;
        public float unlockWeight = 1;
        public EquipmentSettingObject downgradeVersion;
        public bool enableCache = true;
    }

    public class EquipmentSetting : Setting<EquipmentSettingObject>
    {
        /// <summary>
        /// Static, so every instance's Init overwrites it with the same three values, Common, Rare
        /// and Epic, in declaration order.
        /// </summary>
        public static ReadOnlyCollection<Rarities> RarityList { get; private set; }
        public ReadOnlyCollection<string> Tags_CantEquip { get; private set; }
        public enum Rarities
        {
            Common = 0,
            Rare = 1,
            Epic = 2
        }
        protected override void Init()
        {
            RarityList = ((Rarities[])Enum.GetValues(typeof(Rarities))).ToReadOnly();
            // Splits on both the ASCII semicolon and the full-width semicolon and drops empty
            // entries, so "a;b；;c" gives ["a", "b", "c"]. Entries are not trimmed.
            Tags_CantEquip = new ReadOnlyCollection<string>(SettingObject.tags_cantEquip.Split(new char[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries));
            Effectors = SettingObject.effectors.TakeSettings(true, false).ToReadOnly();
            EventActions = SettingObject.eventActions.TakeSettings(true, false).ToReadOnly();
        }
        public Rarities Rarity => SettingObject.rarity;
        public int RequiredMinDifficulty => SettingObject.requiredMinDifficulty;
        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }
        public bool CanUnEquip => SettingObject.canUnEquip;
        public bool CannotEquip => SettingObject.cannotEquip;
        public bool InIllustrationVisibleWhenUnlock => SettingObject.inIllustration_VisibleWhenUnlock;
        public bool StartLocked => SettingObject.startLocked;
        public float UnlockWeight => SettingObject.unlockWeight;
        public EquipmentSetting DowngradeVersion => SettingObject.downgradeVersion?.GetSetting(false);
        public bool EnableCache => SettingObject.enableCache;

        /// <summary>
        /// Under the Normal component, four exact ResultKey matches return asset fields; any other
        /// key or component type is answered by base. For example, "Equipment_InitUseTimes" returns
        /// useTimes, which is 0 by default.
        /// </summary>
        protected override DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            isInterested = true;
            switch (fieldQuery.Setting.ComponentType)
            {
                case FieldComponents.Normal:
                    switch (fieldQuery.Setting.ResultKey)
                    {
                        case "Equipment_IsPermanent":
                            return SettingObject.isPermanent;
                        case "Equipment_InitLifeTime":
                            return SettingObject.lifetime;
                        case "Equipment_IsUnlimitedUse":
                            return SettingObject.isUnlimitedUse;
                        case "Equipment_InitUseTimes":
                            return SettingObject.useTimes;
                    }
                    break;
            }
            return base.GetData(context, fieldQuery, out isInterested);
        }
    }
}
