/*
 * Declares an asset that lists effector and event-action setting objects, and a runtime setting
 * whose Init converts each list into read-only collections of settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataSystem;
using UnityEngine;
using Utility;
using Utility.DataSystem;

namespace DataSystem {
    [CreateAssetMenu(fileName = "UISetting", menuName = "CustomAssets/Setting_OnGame/UISetting", order = 1)]
    public class UISettingObject : Utility.DataSystem.SettingScriptableObject<UISetting> {
        /// <summary>
        /// Both lists start out empty, so an asset with no entries still gives Init non-null lists.
        /// </summary>
        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();
    }

    public class UISetting : Utility.DataSystem.Setting<UISettingObject> {
        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }

        protected override void Init() {
            // Both collections are built with the same flags to TakeSettings.
            Effectors = SettingObjectUtility.TakeSettings<EffectorSetting>(SettingObject.effectors, true, false).ToReadOnly();
            EventActions = SettingObjectUtility.TakeSettings<EventActionSetting>(SettingObject.eventActions, true, false).ToReadOnly();
        }
    }
}
