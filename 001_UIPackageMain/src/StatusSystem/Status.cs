/*
 * Represents a timed effect on an owner that counts down and can merge repeat applications. A new
 * Status builds its own nested field context. The context answers queries about the status, adds
 * the setting's effectors and event actions, and brings in the game and, for monster or turret
 * statuses, the owner as wider contexts. Callers tick it with Update, which lowers LifeTime and
 * clears cached values, combine repeats with TryMerge, and raise the start, merge and removal
 * events through OnStart, OnMerge and OnRemove.
 */
using UnityEngine;
using DataSystem;
using BuildingSystem;
using MonsterSystem;
using Utility.DataSystem;
using Newtonsoft.Json;
using Statistics;
using Fields;

namespace StatusSystem
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are written: Setting, LifeTime and Value.
    /// Context and Owner are left out of JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Status : IDataFieldContextOwner
    {
        [JsonProperty]
        public StatusSetting Setting { get; private set; }
        public FieldContext Context { get; private set; }

        IDataFieldContext IDataFieldContextOwner.Context => Context;
        public object Owner { get; set; }
        
        [JsonProperty]
        public float LifeTime;
        [JsonProperty]
        public decimal Value;
        /// <summary>
        /// Ends once LifeTime reaches zero or drops below it. For example, LifeTime 0.5 followed by
        /// Update(0.7) leaves -0.2, so IsEnd is true.
        /// </summary>
        public bool IsEnd => LifeTime <= 0;


        public Status(StatusSetting setting, float duration, decimal value, object owner, object source)
        {
            Setting = setting;
            // The context keeps a reference back to this status and captures Main.Game at
            // construction time.
            Context = new FieldContext(this);

            Owner = owner;

            LifeTime = duration;
            Value = value;
        }
        /// <summary>
        /// Returns false and changes nothing when the setting forbids merging. Otherwise value and
        /// duration are combined independently by their own merge types, and the method returns
        /// true even if both types are Ignore. It does not raise the merge event itself.
        /// </summary>
        public bool TryMerge(float duration, decimal value, object source)
        {
            if (!Setting.CanMerge) return false;

            // Example with Value 5 merged with 3: Override gives 3, Add gives 8, and Ignore keeps
            // 5.
            switch (Setting.ValueMergeType)
            {
                case StatusSetting.ValueMergeTypes.Override:
                    Value = value;
                    break;
                case StatusSetting.ValueMergeTypes.Add:
                    Value += value;
                    break;
                case StatusSetting.ValueMergeTypes.Ignore:
                    break;
            }
            // Example with LifeTime 2 merged with duration 3: Override gives 3, Add gives 5, and
            // Ignore keeps 2.
            switch (Setting.DurationMergeType)
            {
                case StatusSetting.DurationMergeTypes.Override:
                    LifeTime = duration;
                    break;
                case StatusSetting.DurationMergeTypes.Add:
                    LifeTime += duration;
                    break;
                case StatusSetting.DurationMergeTypes.Ignore:
                    break;
            }


            return true;
        }

        public void Update(float dt)
        {
            LifeTime -= dt;

            // Cleared on every tick because results such as Status_LifeTime change over time and
            // would go stale when caching is on.
            Context.ClearCache_Values();
        }

        public void OnStart()
        {
            DataFieldContextEX_EventAction.InvokeEvent(Context, Fields.Events_Status.Status_OnStart);
        }
        public void OnRemove()
        {
            DataFieldContextEX_EventAction.InvokeEvent(Context, Fields.Events_Status.Status_OnRemove);
        }
        public void OnMerge()
        {
            DataFieldContextEX_EventAction.InvokeEvent(Context, Fields.Events_Status.Status_OnMerge);

        }


        public class FieldContext : DataFieldContext
        {
            public FieldContext(Status status)
            {
                this.status = status;
                game = Main.Game;
            }
            /// <summary>
            /// Caching is chosen per setting. Update clears the cache each tick in either case.
            /// </summary>
            public override bool EnableValueCaching => status.Setting.EnableCache;

            public override string Name => "Status: " + status.Setting.SettingName;
            Game game;
            Status status;

            /// <summary>
            /// For general lookups the game is always added after the base contexts. The owner is
            /// added only for Monster or Turret types, cast with as, which gives null when the
            /// owner is not of that type. Game-type statuses add only the game.
            /// </summary>
            protected override void CollectContexts(int contextFlag, FieldContexts contexts)
            {
                base.CollectContexts(contextFlag, contexts);

                contexts.Add(game, true);

                switch (status.Setting.StatusType)
                {
                    case StatusSetting.StatusTypes.Monster:

                        contexts.Add(status.Owner as Monster, true);

                        break;

                    case StatusSetting.StatusTypes.Turret:

                        contexts.Add(status.Owner as Building_Turret, true);

                        break;
                }
            }
            protected override void CollectContexts(FieldEvent e, FieldContexts contexts)
            {
                // The Status flag adds only this context and returns, skipping the base collection.
                if (e.Setting.ContextFlags == (int)ContextFlags.Status) /// 属于本状态，就直接作为上下文加入。
                {
                    contexts.Add(this, true);
                    return;
                }
                else
                {
                    base.CollectContexts(e, contexts);
                }
            }
            /// <summary>
            /// Same rule as the event overload: the Status flag adds only this context, and any
            /// other flag uses the base collection.
            /// </summary>
            protected override void CollectContexts(FieldAction a, FieldContexts contexts)
            {
                if (a.Setting.ContextFlags == (int)ContextFlags.Status) /// 属于本状态，就直接作为上下文加入。
                {
                    contexts.Add(this, true);
                    return;
                }
                else
                {
                    base.CollectContexts(a, contexts);
                }
            }

            /// <summary>
            /// Answers the five status keys directly through implicit conversions to DataValue,
            /// with isInterested true. Any other key sets isInterested false and returns a default
            /// DataValue without asking the base class.
            /// </summary>
            protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
            {
                isInterested = true;

                switch (fieldQuery.Setting.ResultKey)
                {
                    case "Status_LifeTime":

                        return status.LifeTime;

                    case "Status_Value":

                        return status.Value;

                    case "Status_IsMonsterStatus":

                        return status.Setting.StatusType == StatusSetting.StatusTypes.Monster;

                    case "Status_IsTurretStatus":

                        return status.Setting.StatusType == StatusSetting.StatusTypes.Turret;

                    case "Status_IsGameStatus":

                        return status.Setting.StatusType == StatusSetting.StatusTypes.Game;
                }

                isInterested = false;

                return new DataValue();
            }

            /// <summary>
            /// 获取该上下文包含的源。
            /// </summary>
            /// <param name="sources"></param>
            protected override void CollectFieldSources(FieldSources sources)
            {
                base.CollectFieldSources(sources);

                // The setting's effectors are added after whatever the base collects.
                sources.Add(status.Setting.Effectors);
            }
            /// <summary>
            /// 收集监听事件集。
            /// </summary>
            /// <param name="listeners"></param>
            protected override void CollectEventListeners(FieldEventListeners listeners)
            {
                base.CollectEventListeners(listeners);

                // The setting's event actions are added after the base listeners.
                listeners.Add(status.Setting.EventActions);
            }
            /// <summary>
            /// 收集行动者集。
            /// </summary>
            /// <param name="performers"></param>
            protected override void CollectActionPerformers(FieldActionPerformers performers)
            {
                // Adds nothing beyond the base performers.
                base.CollectActionPerformers(performers);
            }
        }
    }
}
