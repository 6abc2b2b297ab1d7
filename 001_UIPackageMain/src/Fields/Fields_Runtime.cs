/*
 * Typed wrappers that let callers pass enum members instead of raw strings to the string-keyed
 * IDataFieldContext API. Each InvokeEvent and PerformAction overload forwards the enum's name from
 * ToString. Each GetValue overload first builds a component-qualified key from the field enum's
 * name and a FieldComponents value. GetKey and GetBaseKey expose that key building directly, with
 * GetBaseKey fixing the component to Base.
 */
using System.Collections.Generic;
using Utility.DataSystem;

namespace Fields
{
    /// <summary>
    /// Event and action overloads, one per enum family. The key is the member name, so
    /// Events_Game.Game_OnUnlockAchievement becomes the text "Game_OnUnlockAchievement", and
    /// renaming a member changes the key it addresses.
    /// </summary>
    public static class DataFieldContextEX_EventAction
    {
        /// <summary>
        /// Enum ToString gives the number as text for a value with no defined member, so such a
        /// value would be sent as a numeric key.
        /// </summary>
        public static void InvokeEvent(this IDataFieldContext context, Events_Game fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_Equipment fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_Monster fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_Status fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_SystemPlugin fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_Turret fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        public static void InvokeEvent(this IDataFieldContext context, Events_UI fieldEvent) =>
            context.InvokeEvent(fieldEvent.ToString());

        /// <summary>
        /// The parameter list is passed through untouched. Handlers read it by position, as
        /// Equipment's actions read parameters[0].
        /// </summary>
        public static void PerformAction(this IDataFieldContext context, Actions_Game action,
                                         IList<DataValue> parameters) =>
            context.PerformAction(action.ToString(), parameters);

        public static void PerformAction(this IDataFieldContext context, Actions_Equipment action,
                                         IList<DataValue> parameters) =>
            context.PerformAction(action.ToString(), parameters);

        public static void PerformAction(this IDataFieldContext context, Actions_Monster action,
                                         IList<DataValue> parameters) =>
            context.PerformAction(action.ToString(), parameters);

        public static void PerformAction(this IDataFieldContext context, Actions_Turret action,
                                         IList<DataValue> parameters) =>
            context.PerformAction(action.ToString(), parameters);

        public static void PerformAction(this IDataFieldContext context, Actions_UI action,
                                         IList<DataValue> parameters) =>
            context.PerformAction(action.ToString(), parameters);
    }

    /// <summary>
    /// Field-key helpers. Every overload turns the enum member's name into a key through
    /// FieldComponents.GetKey, so a key's layout is decided there and not here.
    /// </summary>
    public static class DataFieldContextEX_Field
    {
        /// <summary>
        /// The component defaults to Default, and refreshValue is forwarded unchanged to the
        /// string-keyed GetValue.
        /// </summary>
        public static DataValue GetValue(this IDataFieldContext context,
                                         F_Game                 resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        public static DataValue GetValue(this IDataFieldContext context,
                                         F_Monster              resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        public static DataValue GetValue(this IDataFieldContext context,
                                         F_Equipment            resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        public static DataValue GetValue(this IDataFieldContext context,
                                         F_Status               resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        public static DataValue GetValue(this IDataFieldContext context,
                                         F_SystemPlugin         resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        public static DataValue GetValue(this IDataFieldContext context,
                                         F_Turret               resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        /// <summary>
        /// Adding a new field enum family needs its own GetValue, GetKey and GetBaseKey overloads,
        /// like the seven families here.
        /// </summary>
        public static DataValue GetValue(this IDataFieldContext context,
                                         F_UI                   resultKey,
                                         FieldComponents        componentType = FieldComponents.Default,
                                         bool                   refreshValue  = false) =>
            context.GetValue(componentType.GetKey(resultKey.ToString()), refreshValue);

        /// <summary>
        /// GetKey returns the same string GetValue looks up for the same field and component. Code
        /// that writes into a storage can therefore address the entry a later query reads.
        /// </summary>
        public static string GetKey(this F_Game resultKey, FieldComponents componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_Equipment resultKey,
                                    FieldComponents  componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_Monster resultKey,
                                    FieldComponents componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_Status resultKey, FieldComponents componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_SystemPlugin resultKey,
                                    FieldComponents     componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_Turret resultKey, FieldComponents componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        public static string GetKey(this F_UI resultKey, FieldComponents componentType = FieldComponents.Default) =>
            componentType.GetKey(resultKey.ToString());

        /// <summary>
        /// GetBaseKey is shorthand for GetKey(FieldComponents.Base). That is why Equipment's
        /// GetKey(FieldComponents.Base) in OnEquip and its GetBaseKey calls elsewhere address the
        /// same use-count entry.
        /// </summary>
        public static string GetBaseKey(this F_Game resultKey) => resultKey.GetKey(FieldComponents.Base);

        public static string GetBaseKey(this F_Equipment resultKey) => resultKey.GetKey(FieldComponents.Base);

        public static string GetBaseKey(this F_Monster resultKey) => resultKey.GetKey(FieldComponents.Base);

        public static string GetBaseKey(this F_Status resultKey) => resultKey.GetKey(FieldComponents.Base);

        public static string GetBaseKey(this F_SystemPlugin resultKey) => resultKey.GetKey(FieldComponents.Base);

        public static string GetBaseKey(this F_Turret resultKey) => resultKey.GetKey(FieldComponents.Base);

        /// <summary>
        /// Each GetBaseKey overload delegates to its family's GetKey, so both helpers always agree
        /// on the Base key.
        /// </summary>
        public static string GetBaseKey(this F_UI resultKey) => resultKey.GetKey(FieldComponents.Base);
    }
}
