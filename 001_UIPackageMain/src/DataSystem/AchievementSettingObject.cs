/*
 * Pairs an achievement's authored object, which holds a list of event-action objects, with its
 * runtime setting. On Init the setting converts that list through TakeSettings into a read-only
 * EventActions collection.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Utility.PoolSystem;

namespace DataSystem
{
    public class AchievementSettingObject : SettingScriptableObject<AchievementSetting>
    {
        /// <summary>
        /// TrueForAll is true for an empty list, so an achievement with no event actions counts as
        /// valid.
        /// </summary>
        public override bool IsValid => eventActions.TrueForAll(ea => ea.IsValid);

        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();
    }

    public class AchievementSetting : Setting<AchievementSettingObject>
    {
        protected override void Init()
        {
            base.Init();

            EventActions =
                SettingObject.eventActions
                             .TakeSettings
                              (true, false)
                             .ToReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<EventActionSetting> EventActions { get;
            private set; }
    }
}
