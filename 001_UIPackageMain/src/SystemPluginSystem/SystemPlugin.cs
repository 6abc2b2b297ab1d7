/*
 * Represents a gained system plugin whose two effects turn on and off by the game's current level
 * number. OnGain records the level at which the plugin was obtained and raises the gain event. The
 * two EffectIsActive properties combine that level, the setting's timing rules and
 * Main.Game.Data.LevelNumber each time they are read. A nested field context exposes these values
 * to queries, adds the game as a context and contributes the setting's effectors and event
 * actions, while Update only clears its cached values.
 */
using UnityEngine;
using DataSystem;
using BuildingSystem;
using MonsterSystem;
using Utility.DataSystem;
using Newtonsoft.Json;
using Statistics;
using Fields;

namespace SystemPluginSystem
{
    /// <summary>
    /// Unlike Status, this uses Newtonsoft's default member serialization, so public members are
    /// included even without JsonProperty.
    /// </summary>
    [JsonObject]
    public class SystemPlugin : IDataFieldContextOwner
    {
        public SystemPlugin(DataSystem.SystemPluginSetting setting)
        {
            this.Setting = setting;
            this.Context = new FieldContext(this);
        }

        [JsonProperty]
        public SystemPluginSetting Setting { get; }
        public FieldContext Context { get; }

        /// <summary>
        /// Stays 0 until OnGain runs. Because JsonProperty is present, Newtonsoft can set it
        /// through the private setter.
        /// </summary>
        [JsonProperty]
        public int LevelNumber_OnGain { get; private set; }
        /// <summary>
        /// Instant is never active and Infinite is always active. CountDown is a half-open window
        /// that starts EffectDelay_1 levels after the gain level and lasts EffectDuration_1 levels:
        /// gained at level 4 with delay 1 and duration 3, it is active on levels 5 to 7 and off
        /// from 8. LevelRange includes both ends of x..y. Any other type gives false.
        /// </summary>
        public bool EffectIsActive_1 => Setting.EffectTimeType_1 switch
        {
            SystemPluginSetting.EffectTimeTypes.Instant => false,

            SystemPluginSetting.EffectTimeTypes.Infinite => true,

            SystemPluginSetting.EffectTimeTypes.CountDown => Main.Game.Data.LevelNumber >= LevelNumber_OnGain + Setting.EffectDelay_1 && Main.Game.Data.LevelNumber < LevelNumber_OnGain + Setting.EffectDelay_1 + Setting.EffectDuration_1,

            SystemPluginSetting.EffectTimeTypes.LevelRange => Main.Game.Data.LevelNumber >= Setting.EffectLevelNumberRange_1.x && Main.Game.Data.LevelNumber <= Setting.EffectLevelNumberRange_1.y,

            _ => false,
        };
        /// <summary>
        /// Same rules as EffectIsActive_1 but with the _2 delay, duration and range. A CountDown
        /// with duration 0 is never active because its window is empty.
        /// </summary>
        public bool EffectIsActive_2 => Setting.EffectTimeType_2 switch
        {
            SystemPluginSetting.EffectTimeTypes.Instant => false,

            SystemPluginSetting.EffectTimeTypes.Infinite => true,

            SystemPluginSetting.EffectTimeTypes.CountDown => Main.Game.Data.LevelNumber >= LevelNumber_OnGain + Setting.EffectDelay_2 && Main.Game.Data.LevelNumber < LevelNumber_OnGain + Setting.EffectDelay_2 + Setting.EffectDuration_2,

            SystemPluginSetting.EffectTimeTypes.LevelRange => Main.Game.Data.LevelNumber >= Setting.EffectLevelNumberRange_2.x && Main.Game.Data.LevelNumber <= Setting.EffectLevelNumberRange_2.y,

            _ => false,
        };

        IDataFieldContext IDataFieldContextOwner.Context => Context;

        public void OnGain()
        {
            // LevelNumber_OnGain is set before the event fires, so handlers and countdown checks
            // run during it already see this gain level.
            LevelNumber_OnGain = Main.Game.Data.LevelNumber;

            DataFieldContextEX_EventAction.InvokeEvent(Context, Fields.Events_SystemPlugin.SystemPlugin_OnGain);
        }
        /// <summary>
        /// Only clears cached values. Effect activity needs no ticking because it is derived from
        /// the current level on every read.
        /// </summary>
        public void Update()
        {
            Context.ClearCache_Values();
        }

        public class FieldContext : DataFieldContext
        {
            public FieldContext(SystemPlugin plugin)
            {
                this.plugin = plugin;
                game = Main.Game;
            }
            /// <summary>
            /// Caching is switched per setting, just as in Status.
            /// </summary>
            public override bool EnableValueCaching => plugin.Setting.EnableCache;
            public override string Name => "SPlugin: " + plugin.Setting.SettingName;
            Game game;
            SystemPlugin plugin;

            /// <summary>
            /// Unlike Status, no owner is added; only the game follows the base contexts.
            /// </summary>
            protected override void CollectContexts(int contextFlag, FieldContexts contexts)
            {
                base.CollectContexts(contextFlag, contexts);

                contexts.Add(game, true);
            }
            protected override void CollectContexts(FieldEvent e, FieldContexts contexts)
            {
                // The SystemPlugin flag adds only this context and returns, skipping the base
                // collection. Any other flag falls through to the base rules.
                if (e.Setting.ContextFlags == (int)ContextFlags.SystemPlugin) /// 属于本状态，就直接作为上下文加入。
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
            /// Mirrors the event overload: the SystemPlugin flag adds only this context, and any
            /// other flag uses the base rules.
            /// </summary>
            protected override void CollectContexts(FieldAction a, FieldContexts contexts)
            {
                if (a.Setting.ContextFlags == (int)ContextFlags.SystemPlugin) /// 属于本状态，就直接作为上下文加入。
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
            /// Answers three plugin keys with isInterested true. Unlike Status, any other key is
            /// passed to the base GetData, which must set isInterested itself.
            /// </summary>
            protected override DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
            {
                isInterested = true;

                switch (fieldQuery.Setting.ResultKey)
                {
                    case "SystemPlugin_LevelNumberOfGain":

                        return plugin.LevelNumber_OnGain;

                    case "SystemPlugin_Effect1IsActive":

                        return plugin.EffectIsActive_1;

                    case "SystemPlugin_Effect2IsActive":

                        return plugin.EffectIsActive_2;

                }

                return base.GetData(fieldQuery, out isInterested);
            }

            /// <summary>
            /// 获取该上下文包含的源。
            /// </summary>
            /// <param name="sources"></param>
            protected override void CollectFieldSources(FieldSources sources)
            {
                base.CollectFieldSources(sources);

                // Effectors are added after the base sources.
                sources.Add(plugin.Setting.Effectors); /// 加入状态自己的效果器。
            }
            /// <summary>
            /// 收集监听事件集。
            /// </summary>
            /// <param name="listeners"></param>
            protected override void CollectEventListeners(FieldEventListeners listeners)
            {
                base.CollectEventListeners(listeners);

                // Event actions are added after the base listeners.
                listeners.Add(plugin.Setting.EventActions); /// 加入内置的值。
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
