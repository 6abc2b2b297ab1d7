/*
 * Builds a process-wide registry of data field, event and action settings by scanning every loaded
 * assembly for enums marked with FieldEnum, EventEnum or ActionEnum attributes, and turning each
 * attributed enum member into a setting keyed by the member's name. Attributes on the enum type
 * supply defaults, and attributes on a member override them. Each field also expands into one
 * component setting per component in its composition, and these are registered before the main
 * field. The static constructor runs the load, callers look settings up by key, and editor
 * DrawData lists are built lazily per context-flag mask and cached. One shared DebugMessage
 * collects nested, indented trace text for debug-enabled queries, events and actions, and logs it
 * when the outermost block closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Utility.DataSystem.Attributes;

namespace Utility.DataSystem
{
    public static class FieldCenter
    {
        /// <summary>
        /// Every Start* call writes a header and raises IndentLevel, and every End* call lowers it,
        /// so calls must be paired or later traces stay indented and may never reach depth 0 to be
        /// logged.
        /// </summary>
        public class DebugMessage : Utility.Text.TextBuilder
        {
            public DebugMessage()
            {
                // Each indent level adds four spaces.
                Indenter = "    ";
            }
            public void StartContext(IDataFieldContext context)
            {
                AppendLine("Context: <b>" + context.Name + "</b>");
                IndentLevel++;
            }
            /// <summary>
            /// The value line is written at the inner indent before leaving the context, unlike
            /// EndQuery, which steps out first.
            /// </summary>
            public void EndContext(DataValue value)
            {
                AppendLine("Value: " + value.ToString());
                IndentLevel--;
            }
            /// <summary>
            /// Closes a context without a value line, but it still has to match a StartContext.
            /// </summary>
            public void EndContext()
            {
                IndentLevel--;
            }

            public void StartQuery(FieldQuery query, IDataFieldContext context)
            {
                // Result queries get a "Query:" header, while component queries show both the key
                // and the component type.
                if (query.Setting.IsResult) AppendLine("Query: <b>[" + query.Setting.ResultKey + "]</b>");
                else AppendLine("<b>[" + query.Setting.ResultKey + "][" + query.Setting.ComponentType + "]</b>");
                AppendLine("From: " + context.Name);
                IndentLevel++;
            }
            public void EndQuery(FieldQuery query, DataValue value)
            {
                // Decrementing first puts the value line level with the query header.
                IndentLevel--;
                AppendLine("Value: " + value.ToString());
                // Only a result query that closes the outermost level logs the buffer here; a
                // component query returning to depth 0 does not log.
                if (query.Setting.IsResult && IndentLevel == 0) UnityEngine.Debug.Log(Flush());
            }
            public void InitValue(DataValue value)
            {
                // Writes nothing when the value is empty.
                if (value.HasValue) AppendLine("InitValue: " + value.ToString());
            }
            public void StartSource(IFieldSource source)
            {
                AppendLine("Source: " + source.Name);
                IndentLevel++;
            }
            /// <summary>
            /// When discard is true, "Discard" is written instead of the value.
            /// </summary>
            public void EndSource(IFieldSource source, DataValue value, bool discard = false)
            {
                if (discard) AppendLine("Discard");
                else AppendLine("Value: " + value.ToString());
                IndentLevel--;
            }
            public void FromCache()
            {
                AppendLine("From Cache");
            }
            public void StartEvent(FieldEvent e, IDataFieldContext context)
            {
                AppendLine("Event: <b>" + e.Setting.Key + "</b>");
                AppendLine("From: " + context.Name);
                IndentLevel++;
            }
            public void EndEvent(FieldEvent e, IDataFieldContext context)
            {
                IndentLevel--;
                AppendLine("End");
                // Logs only when depth returns to 0, so events or queries raised inside listeners
                // appear within the outer event's single log entry.
                if (IndentLevel == 0) UnityEngine.Debug.Log(Flush());
            }
            public void StartListener(IFieldEventListener listener)
            {
                AppendLine("Listener: " + listener.Name);
                IndentLevel++;
            }
            public void EndListener(IFieldEventListener listener, bool discard = false)
            {
                // Unlike EndSource, nothing is written when the listener is not discarded.
                if (discard) AppendLine("Discard");
                IndentLevel--;
            }
            public void StartAction(FieldAction a, IDataFieldContext context)
            {
                AppendLine("Action: <b>" + a.Setting.Key + "</b>");
                AppendLine("From: " + context.Name);
                IndentLevel++;
            }
            public void EndAction(FieldAction a, IDataFieldContext context)
            {
                IndentLevel--;
                AppendLine("End");
                if (IndentLevel == 0) UnityEngine.Debug.Log(Flush());
            }
            public void StartPerformer(IFieldActionPerformer performer)
            {
                AppendLine("Performer: " + performer.Name);
                IndentLevel++;
            }
            public void EndPerformer(IFieldActionPerformer performer, bool discard = false)
            {
                if (discard) AppendLine("Discard");
                IndentLevel--;
            }
            /// <summary>
            /// Writes at the current indent without changing the level.
            /// </summary>
            public void EffectorVariable(string variable, DataValue value)
            {
                AppendLine($"Var {variable}: {value}");
            }
            public void EffectorCondition(int index, bool pass)
            {
                AppendLine($"Condition {index}: {pass}");
            }
        }
        /// <summary>
        /// One instance serves every trace, so a query run inside an event's listener writes into
        /// the same buffer and indentation as the event.
        /// </summary>
        private static DebugMessage _debugMessage = new DebugMessage();
        /// <summary>
        /// Returns null when DebugMode is 0, so callers must null-check before tracing; any nonzero
        /// mode returns the shared instance.
        /// </summary>
        public static DebugMessage GetDebugMsg(FieldQuery query)
        {
            if (query.Setting.DebugMode == 0) return null;
            return _debugMessage;
        }
        public static DebugMessage GetDebugMsg(FieldEvent e)
        {
            if (e.Setting.DebugMode == 0) return null;
            return _debugMessage;
        }
        public static DebugMessage GetDebugMsg(FieldAction a)
        {
            if (a.Setting.DebugMode == 0) return null;
            return _debugMessage;
        }

        /// <summary>
        /// Defaults read from attributes on the enum type and passed by value to each member; a
        /// member's own attribute wins where present.
        /// </summary>
        private struct SharedSettings_Field
        {
            public string prefix;
            public int contextFlags;
            public FieldComposition composition;
            public int debugMode;
            public bool editable;
            public bool contextLocal;
            public bool allowCache;
        }
        private struct SharedSettings_Event
        {
            public int contextFlags;
            /// <summary>
            /// Set to -1 in AddEventEnumType when the type has no AllowedContextFlags attribute,
            /// which means all bits are set.
            /// </summary>
            public int allowedContextFlags;
            public string prefix;
            public int debugMode;
            public bool contextLocal;
        }
        private struct SharedSettings_Action
        {
            public int flags;
            public string prefix;
            public int debugMode;
            public bool contextLocal;
        }

        /// <summary>
        /// Read-only views wrapping the dictionaries below, so definitions added through Define*
        /// show up in them without rebuilding.
        /// </summary>
        public static ReadOnlyDictionary<string, DataFieldSetting> DataFields { get; private set; }
        public static ReadOnlyDictionary<string, FieldEventSetting> Events { get; private set; }
        public static ReadOnlyDictionary<string, FieldActionSetting> Actions { get; private set; }
        private static Dictionary<string, DataFieldSetting> fieldDict;
        private static Dictionary<string, FieldEventSetting> eventDict;
        private static Dictionary<string, FieldActionSetting> actionDict;
        #region LoadDefineTypes
        static FieldCenter()
        {
            LoadFieldSettings();
        }
        /// <summary>
        /// Replaces all three dictionaries with new empty ones and rescans, so definitions added
        /// earlier through Define* are dropped. The DrawData caches are not cleared, so lists built
        /// before a reload keep their old keys.
        /// </summary>
        public static void LoadFieldSettings()
        {
            DataFields = new ReadOnlyDictionary<string, DataFieldSetting>(fieldDict = new Dictionary<string, DataFieldSetting>());
            Events = new ReadOnlyDictionary<string, FieldEventSetting>(eventDict = new Dictionary<string, FieldEventSetting>());
            Actions = new ReadOnlyDictionary<string, FieldActionSetting>(actionDict = new Dictionary<string, FieldActionSetting>());
            // Fields are loaded first, then events, then actions. Each kind has its own
            // dictionary, so one name can exist as a field, an event and an action. Within a kind,
            // the first member registered under a name wins, and later duplicates are only warned
            // about.
            foreach(Type fieldEnumType in AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(a => a.IsEnum)
                .Select(a => new { type = a, att = a.GetCustomAttribute<FieldEnumAttribute>() })
                .Where(a => a.att != null)
                .Select(a => a.type))
            {
                AddFieldEnumType(fieldEnumType);
            }
            foreach (Type eventEnumType in AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(a => a.IsEnum)
                .Select(a => new { type = a, att = a.GetCustomAttribute<EventEnumAttribute>() })
                .Where(a => a.att != null)
                .Select(a => a.type))
            {
                AddEventEnumType(eventEnumType);
            }
            foreach (Type actionEnumType in AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(a => a.IsEnum)
                .Select(a => new { type = a, att = a.GetCustomAttribute<ActionEnumAttribute>() })
                .Where(a => a.att != null)
                .Select(a => a.type))
            {
                AddActionEnumType(actionEnumType);
            }
        }
        /// <summary>
        /// Stores the result of setting.GetSetting(true) under setting.key. On a duplicate key it
        /// logs a warning, returns null and keeps the earlier entry.
        /// </summary>
        public static DataFieldSettingObject DefineField(DataFieldSettingObject setting)
        {
            if (fieldDict.ContainsKey(setting.key))
            {
                UnityEngine.Debug.LogWarning("[FieldCenter]Repeated field name: " + setting.key);
                return null;
            }
            fieldDict.Add(setting.key, setting.GetSetting(true));
            return setting;
        }
        public static DataFieldSetting GetField(string key)
        {
            // A null key becomes "" because Dictionary throws on null keys; an unknown key gives
            // null.
            fieldDict.TryGetValue(key ?? "", out var field);
            return field;
        }
        /// <summary>
        /// The component's key is derived from the base name through componentType.GetKey.
        /// </summary>
        public static DataFieldSetting GetField(string name, FieldComponents componentType)
        {
            return GetField(componentType.GetKey(name));
        }
        /// <summary>
        /// Uses the enum member's name as the base name and looks up its Result component unless
        /// another component is given.
        /// </summary>
        public static DataFieldSetting GetField(Enum field, FieldComponents componentType = FieldComponents.Result)
        {
            return GetField(field.ToString(), componentType);
        }
        public static bool ContainsField(string key)
        {
            return fieldDict.ContainsKey(key ?? "");
        }
        public static FieldEventSettingObject DefineEvent(FieldEventSettingObject setting)
        {
            if (eventDict.ContainsKey(setting.key))
            {
                UnityEngine.Debug.LogWarning("[FieldCenter]Repeated event name: " + setting.key);
                return null;
            }
            eventDict.Add(setting.key, setting.GetSetting(true));
            return setting;
        }
        public static FieldEventSetting GetEvent(string key)
        {
            eventDict.TryGetValue(key ?? "", out var @event);
            return @event;
        }
        /// <summary>
        /// Looks the event up by the enum member's name, matching how AddEventEnumField keys
        /// events.
        /// </summary>
        public static FieldEventSetting GetEvent(Enum field)
        {
            return GetEvent(field.ToString());
        }
        public static bool ContainsEvent(string key)
        {
            return eventDict.ContainsKey(key ?? "");
        }
        public static FieldActionSettingObject DefineAction(FieldActionSettingObject setting)
        {
            if (actionDict.ContainsKey(setting.key))
            {
                UnityEngine.Debug.LogWarning("[FieldCenter]Repeated action name: " + setting.key);
                return null;
            }
            actionDict.Add(setting.key, setting.GetSetting(true));
            return setting;
        }
        public static FieldActionSetting GetAction(string key)
        {
            actionDict.TryGetValue(key ?? "", out var action);
            return action;
        }
        public static FieldActionSetting GetAction(Enum field)
        {
            return GetAction(field.ToString());
        }
        public static bool ContainsAction(string key)
        {
            return actionDict.ContainsKey(key ?? "");
        }
        private static void AddFieldEnumType(Type enumType)
        {
            // Defaults when the type has no attribute: prefix "", context flags 0, composition
            // Base, debug mode 0, editable true, not context-local, cache allowed.
            SharedSettings_Field shared = new SharedSettings_Field();
            FieldEnumAttribute enumAtt = enumType.GetCustomAttribute<FieldEnumAttribute>();
            shared.prefix = enumAtt?.prefix ?? "";
            shared.contextFlags = enumType.GetCustomAttribute<ContextFlagsAttribute>()?.Flags ?? 0;
            shared.composition = enumType.GetCustomAttribute<CompositionAttribute>()?.ComponentFlags ?? FieldComposition.Base;
            shared.debugMode = enumType.GetCustomAttribute<DebugAttribute>()?.DebugMode ?? 0;
            shared.editable = enumType.GetCustomAttribute<EditableAttribute>()?.Editable ?? true;
            shared.contextLocal = enumType.GetCustomAttribute<IsContextLocalAttribute>()?.IsContextLocal ?? false;
            shared.allowCache = enumType.GetCustomAttribute<AllowCacheAttribute>()?.AllowCache ?? true;
            // Works from names, so enum aliases that share a value are each handled as separate
            // members.
            foreach (string enumName in Enum.GetNames(enumType))
            {
                AddFieldEnumField(enumType.GetField(enumName), shared);
            }
        }
        private static void AddFieldEnumField(FieldInfo enumField, SharedSettings_Field shared)
        {
            // Any failure is rethrown with the member in the message and the original as the inner
            // exception; when this runs from the static constructor, it surfaces as a
            // TypeInitializationException.
            try
            {
                FieldAttribute att = enumField.GetCustomAttribute<FieldAttribute>();
                ContextFlagsAttribute contextFlagsAtt = enumField.GetCustomAttribute<ContextFlagsAttribute>();
                EditableAttribute editableAtt = enumField.GetCustomAttribute<EditableAttribute>();
                CompositionAttribute compositionAtt = enumField.GetCustomAttribute<CompositionAttribute>();
                DebugAttribute debugAtt = enumField.GetCustomAttribute<DebugAttribute>();
                IsContextLocalAttribute isContextLocalAttr = enumField.GetCustomAttribute<IsContextLocalAttribute>();
                AllowCacheAttribute allowCacheAttr = enumField.GetCustomAttribute<AllowCacheAttribute>();
                // Groups Param attributes by Index; looking up an index with no attribute gives an
                // empty sequence, not an error.
                var paramAttrLookup = enumField.GetCustomAttributes<ParamAttribute>().ToLookup(paramAtt => paramAtt.Index);
                // Members without a Field attribute are skipped silently, even though their other
                // attributes were already read.
                if (att == null) return;
                DataFieldSettingObject setting = new DataFieldSettingObject();
                setting.SetKey(enumField.Name);
                setting.type = att.Type;
                setting.contextFlags = contextFlagsAtt?.Flags ?? shared.contextFlags;
                setting.editable = editableAtt != null ? editableAtt.Editable : shared.editable;
                setting.isContextLocal = isContextLocalAttr?.IsContextLocal ?? shared.contextLocal;
                // The enum prefix goes only onto the main field's show name; components build
                // theirs from the main setting's showName.
                setting.SetShowName(shared.prefix + att.ShowName, FieldComponents.Result);
                setting.initValue = DataValue.Parse(att.InitValue);
                setting.combiner = att.CombineType.GetCombiner();
                setting.SetMinMaxValidator(att.Min, att.Max);
                FieldComposition composition = compositionAtt?.ComponentFlags ?? shared.composition;
                setting.composition = composition;
                setting.debugMode = debugAtt?.DebugMode ?? shared.debugMode;
                setting.allowCache = allowCacheAttr?.AllowCache ?? shared.allowCache;
                // Creates one param setting for each index from 0 to ParamCount-1, taking the
                // first Param attribute with that index. With ParamCount 2 and only an Index 1
                // attribute, index 0 becomes (null name, double) and index 1 uses the attribute.
                // Attributes with an index of ParamCount or more are ignored.
                setting.paramSettings = Enumerable.Range(0, att.ParamCount).Select(i => new { i, paramAttr = paramAttrLookup[i].FirstOrDefault() })
                    .Select(a => new FieldParamSetting(a.paramAttr?.ShowName, a.paramAttr?.Type ?? typeof(double))).ToList();
                // Components copy the main setting as it stands now, so they inherit the editable
                // value resolved above.
                foreach (FieldComponents componentType in composition.GetComponents())
                {
                    AddFieldComponent(setting, componentType);
                }
                // Cleared only after the components have copied it, so components can be editable
                // while the main field is not.
                setting.editable = false;
                setting.SetCompositionValueGetter(composition);
                // The main field is registered after its components; a duplicate key here only
                // logs a warning.
                DefineField(setting);
            }
            catch (Exception e)
            {
                throw new Exception($"\nCatch exception while parse {enumField}", e);
            }
        }
        /// <summary>
        /// Builds one component setting from the main one. Its type and combiner come from the
        /// component when it defines them and otherwise from the main setting. Min and max always
        /// come from the component, not the Field attribute, and only the Result component receives
        /// the initial value.
        /// </summary>
        private static void AddFieldComponent(DataFieldSettingObject mainSetting, FieldComponents componentType)
        {
            DataFieldSettingObject setting = new DataFieldSettingObject();
            setting.SetKey(mainSetting.key, componentType);
            setting.composition = mainSetting.composition;
            setting.type = componentType.GetFieldType() ?? mainSetting.type;
            setting.contextFlags = mainSetting.contextFlags;
            setting.editable = mainSetting.editable;
            setting.isContextLocal = mainSetting.isContextLocal;
            setting.SetShowName(mainSetting.showName, componentType);
            if (componentType == FieldComponents.Result)
                setting.initValue = mainSetting.initValue;
            setting.combiner = componentType.GetCombiner() ?? mainSetting.combiner;
            setting.SetMinMaxValidator(componentType.GetMin(), componentType.GetMax());
            setting.debugMode = mainSetting.debugMode;
            setting.allowCache = mainSetting.allowCache;
            setting.paramSettings = mainSetting.paramSettings;
            DefineField(setting);
        }
        /// <summary>
        /// For fields with composition None or Base, only the Result component counts as a
        /// variable; fields with any other composition accept every component.
        /// </summary>
        private static bool ValidateVariable(DataFieldSetting field)
        {
            var composition = field.Composition;
            if ((composition == FieldComposition.None || composition == FieldComposition.Base))
                if (field.ComponentType != FieldComponents.Result)
                    return false;
            return true;
        }
        /// <summary>
        /// Simple fields show their short name, while components of composed fields use the full
        /// name so they can be told apart in a list.
        /// </summary>
        private static string GetVariableShowName(DataFieldSetting field)
        {
            var composition = field.Composition;
            if ((composition == FieldComposition.None || composition == FieldComposition.Base))
                if (field.ComponentType == FieldComponents.Result)
                    return field.ShowName;
            return field.ShowName_Full;
        }
        private static void AddEventEnumType(Type enumType)
        {
            SharedSettings_Event shared = new SharedSettings_Event();
            // Events without a type-level ContextFlags attribute default to 0.
            shared.contextFlags = enumType.GetCustomAttribute<ContextFlagsAttribute>()?.Flags ?? 0;
            // The default of -1 has every bit set, so every context is allowed unless an attribute
            // narrows it.
            shared.allowedContextFlags = enumType.GetCustomAttribute<AllowedContextFlagsAttribute>()?.Flags ?? -1;
            EventEnumAttribute enumAtt = enumType.GetCustomAttribute<EventEnumAttribute>();
            shared.prefix = enumAtt?.prefix ?? "";
            shared.debugMode = enumType.GetCustomAttribute<DebugAttribute>()?.DebugMode ?? 0;
            shared.contextLocal = enumType.GetCustomAttribute<IsContextLocalAttribute>()?.IsContextLocal ?? false;
            foreach (string enumName in Enum.GetNames(enumType))
            {
                AddEventEnumField(enumType.GetField(enumName), shared);
            }
        }
        private static void AddEventEnumField(FieldInfo enumField, SharedSettings_Event shared)
        {
            // Members without an Event attribute are skipped.
            EventAttribute att = enumField.GetCustomAttribute<EventAttribute>();
            if (att == null) return;
            DebugAttribute debugAtt = enumField.GetCustomAttribute<DebugAttribute>();
            ContextFlagsAttribute contextFlagsAtt = enumField.GetCustomAttribute<ContextFlagsAttribute>();
            AllowedContextFlagsAttribute allowedContextFlagsAtt = enumField.GetCustomAttribute<AllowedContextFlagsAttribute>();
            IsContextLocalAttribute isContextLocalAttr = enumField.GetCustomAttribute<IsContextLocalAttribute>();
            FieldEventSettingObject setting = new FieldEventSettingObject()
            {
                key = enumField.Name,
                contextFlags = contextFlagsAtt?.Flags ?? shared.contextFlags,
                allowedContextFlags = allowedContextFlagsAtt?.Flags ?? shared.allowedContextFlags,
                showName = shared.prefix + att.ShowName,
                isContextLocal = isContextLocalAttr?.IsContextLocal ?? shared.contextLocal,
                debugMode = debugAtt?.DebugMode ?? shared.debugMode
            };
            // A duplicate event name only logs a warning and keeps the earlier event.
            DefineEvent(setting);
        }
        private static void AddActionEnumType(Type enumType)
        {
            SharedSettings_Action shared = new SharedSettings_Action();
            // Context flags default to 0 when the enum type has no ContextFlags attribute.
            shared.flags = enumType.GetCustomAttribute<ContextFlagsAttribute>()?.Flags ?? 0;
            ActionEnumAttribute enumAtt = enumType.GetCustomAttribute<ActionEnumAttribute>();
            shared.prefix = enumAtt?.prefix ?? "";
            shared.debugMode = enumType.GetCustomAttribute<DebugAttribute>()?.DebugMode ?? 0;
            shared.contextLocal = enumType.GetCustomAttribute<IsContextLocalAttribute>()?.IsContextLocal ?? false;
            foreach (string enumName in Enum.GetNames(enumType))
            {
                AddActionEnumField(enumType.GetField(enumName), shared);
            }
        }
        private static void AddActionEnumField(FieldInfo enumField, SharedSettings_Action shared)
        {
            ActionAttribute att = enumField.GetCustomAttribute<ActionAttribute>();
            if (att == null) return;
            ContextFlagsAttribute contextFlagsAtt = enumField.GetCustomAttribute<ContextFlagsAttribute>();
            // Parameters follow the same index rules as fields: missing indexes get a null name
            // and type double.
            var paramAttrLookup = enumField.GetCustomAttributes<ParamAttribute>().ToLookup(paramAtt => paramAtt.Index);
            DebugAttribute debugAtt = enumField.GetCustomAttribute<DebugAttribute>();
            IsContextLocalAttribute isContextLocalAttr = enumField.GetCustomAttribute<IsContextLocalAttribute>();
            FieldActionSettingObject setting = new FieldActionSettingObject()
            {
                key = enumField.Name,
                showName = shared.prefix + att.ShowName,
                contextFlags = contextFlagsAtt?.Flags ?? shared.flags,
                paramSettings = Enumerable.Range(0, att.ParamCount).Select(i => new { i, paramAttr = paramAttrLookup[i].FirstOrDefault() })
                    .Select(a => new FieldParamSetting(a.paramAttr?.ShowName, a.paramAttr?.Type ?? typeof(double))).ToList(),
                isContextLocal = isContextLocalAttr?.IsContextLocal ?? shared.contextLocal,
                debugMode = debugAtt?.DebugMode ?? shared.debugMode
            };
            DefineAction(setting);
        }
        #endregion

        #region DrawData

        /// <summary>
        /// keys and shownames are parallel arrays, so entry i of shownames is the label for
        /// keys[i].
        /// </summary>
        public class DrawData
        {
            public string[] keys;
            public string[] shownames;
        }
        /// <summary>
        /// Caches keyed by the exact flags value; each entry is built on first request and is not
        /// rebuilt by LoadFieldSettings.
        /// </summary>
        private static Dictionary<int, DrawData> variableDrawDataDict = new Dictionary<int, DrawData>();
        private static Dictionary<int, DrawData> valueDrawDataDict = new Dictionary<int, DrawData>();
        private static Dictionary<int, DrawData> eventDrawDataDict = new Dictionary<int, DrawData>();
        private static Dictionary<int, DrawData> actionDrawDataDict = new Dictionary<int, DrawData>();
        /// <summary>
        /// A field is included only if all of its ContextFlags bits are present in flags. For flags
        /// 0b0110, a field with 0b0010 passes (0b0110 &amp; 0b0010 = 0b0010), but one with 0b1010
        /// fails (the result 0b0010 is not 0b1010). A field with flags 0 always passes.
        /// </summary>
        public static DrawData GetDrawData_Variable(int flags)
        {
            if (!variableDrawDataDict.TryGetValue(flags, out var drawData))
            {
                drawData = new DrawData();
                drawData.keys = DataFields.Values.Where(field => (flags & field.ContextFlags) == field.ContextFlags)
                    .Where(field => ValidateVariable(field))
                    .Select(field => field.Key).ToArray();
                // Looks each key up again to choose its label through GetVariableShowName.
                drawData.shownames = drawData.keys.Select(key => new { key, field = GetField(key) })
                    .Select(a => GetVariableShowName(a.field)).ToArray();
                variableDrawDataDict[flags] = drawData;
            }
            return drawData;
        }
        /// <summary>
        /// Lists only fields whose Editable is true; the enum loader clears editable on each main
        /// field before registering it, while its components keep the enum's value.
        /// </summary>
        public static DrawData GetDrawData_Value(int flags)
        {
            if (!valueDrawDataDict.TryGetValue(flags, out var drawData))
            {
                drawData = new DrawData();
                drawData.keys = DataFields.Values.Where(field => (flags & field.ContextFlags) == field.ContextFlags)
                    .Where(field => field.Editable)
                    .Select(field => field.Key).ToArray();
                drawData.shownames = drawData.keys.Select(key => new { key, field = GetField(key) })
                    .Select(a => a.field.ShowName_Full).ToArray();
                valueDrawDataDict[flags] = drawData;
            }
            return drawData;
        }
        public static DrawData GetDrawData_Event(int flags)
        {
            if (!eventDrawDataDict.TryGetValue(flags, out var drawData))
            {
                drawData = new DrawData();
                // Uses the same subset test on ContextFlags; allowedContextFlags plays no part in
                // this list.
                drawData.keys = Events.Values.Where(e => (flags & e.ContextFlags) == e.ContextFlags)
                    .Select(e => e.Key).ToArray();
                drawData.shownames = drawData.keys.Select(key => GetEvent(key).ShowName).ToArray();
                eventDrawDataDict[flags] = drawData;
            }
            return drawData;
        }
        public static DrawData GetDrawData_Action(int flags)
        {
            if (!actionDrawDataDict.TryGetValue(flags, out var drawData))
            {
                drawData = new DrawData();
                // Actions use the same subset test: every bit of the action's ContextFlags must be
                // set in flags.
                drawData.keys = Actions.Values.Where(a => (flags & a.ContextFlags) == a.ContextFlags)
                    .Select(a => a.Key).ToArray();
                drawData.shownames = drawData.keys.Select(key => GetAction(key).ShowName).ToArray();
                actionDrawDataDict[flags] = drawData;
            }
            return drawData;
        }
        #endregion
    }
}
