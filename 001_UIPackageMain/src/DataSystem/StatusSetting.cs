/*
 * Defines a status type, such as an effect applied to monsters, as asset data. It covers the
 * status's tags, how repeated applications merge, and the effectors and event actions it carries.
 * StatusSettingObject is the editable asset, and IsValid checks its nested effector and
 * event-action settings. StatusSetting wraps the asset and exposes its fields read-only. Its Init
 * builds the tag set from a semicolon-separated string and turns the nested lists into read-only
 * collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Utility;
using Utility.DataStructure;
using Utility.DataSystem;

namespace DataSystem
{
    public class StatusSettingObject : SettingScriptableObject<StatusSetting>
    {
        public StatusSetting.StatusTypes statusType;
        public string tags = "";

        public bool CanMerge;
        public StatusSetting.ValueMergeTypes valueMergeType;
        public StatusSetting.DurationMergeTypes durationMergeType;//时间的合并规则
        public StatusSetting.SourceMergeTypes sourceMergeType;//SingleStatus都有一个ISource列表，该选项表示如何添加ISource
        public List<EffectorSettingObject> effectors = new List<EffectorSettingObject>();
        public List<EventActionSettingObject> eventActions = new List<EventActionSettingObject>();

        public bool enableCache = true;

        /// <summary>
        /// Returns false at the first invalid effector or event action. With both lists empty it
        /// returns true.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                foreach (var e in this.effectors)
                {
                    if (!e.IsValid) return false;
                }

                foreach (var e in this.eventActions)
                {
                    if (!e.IsValid) return false;
                }

                return true;
            }
        }
    }

    public class StatusSetting : Setting<StatusSettingObject>
    {
        /// <summary>
        /// Monster: Should be removed when monster is killed or marked for death.
        /// Turret: Currently reserved
        /// Game: Currently reserved
        /// </summary>
        public enum StatusTypes
        {
            Monster,
            Turret,
            Game
        }

        public StatusTypes StatusType => this.SettingObject.statusType;
        public ReadOnlySet<string> Tags { get; private set; }


        public bool CanMerge => this.SettingObject.CanMerge;
        public ValueMergeTypes ValueMergeType => this.SettingObject.valueMergeType;
        public DurationMergeTypes DurationMergeType => this.SettingObject.durationMergeType;
        public SourceMergeTypes SourceMergeType => this.SettingObject.sourceMergeType;

        /// <summary>
        /// 更改数值的Effector组件列表
        /// </summary>
        public ReadOnlyCollection<EffectorSetting> Effectors { get; private set; }
        public ReadOnlyCollection<EventActionSetting> EventActions { get; private set; }
        public bool EnableCache => this.SettingObject.enableCache;

        /// <summary>
        /// Each merge enum is saved by its integer value, so member order matters for existing
        /// assets.
        /// </summary>
        public enum ValueMergeTypes
        {
            Ignore,
            Override,
            Add
        }

        public enum DurationMergeTypes
        {
            Ignore,
            Override,
            Add
        }

        public enum SourceMergeTypes
        {
            Ignore,
            Override,
            OnlyMergeSameSource,
            RecordEverySource
        }

        protected override void Init()
        {
            // Splits on ';' and drops empty or whitespace-only pieces, without trimming the rest.
            // "Slow;;Fire; " gives {"Slow", "Fire"}, but "Slow; Fire" keeps " Fire" with its
            // leading space. The default "" yields an empty set.
            this.Tags = this.SettingObject.tags.Split(';').Where(str => !string.IsNullOrWhiteSpace(str)).ToReadOnlySet();
            this.Effectors = this.SettingObject.effectors.TakeSettings().ToReadOnly();
            this.EventActions = this.SettingObject.eventActions.TakeSettings().ToReadOnly();
        }
    }
}
