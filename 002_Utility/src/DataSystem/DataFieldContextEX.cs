/*
 * Convenience extensions that resolve fields, events and actions by setting or by registered name,
 * then forward to the setting's own query, invoke or perform call. Name lookups throw when
 * FieldCenter does not know the name, while a null field setting passed to GetValue yields a
 * default value.
 */
using System.Collections.Generic;

namespace Utility.DataSystem
{
    public static class DataFieldContextEX
    {
        public static DataValue GetValue(this IDataFieldContext context, DataFieldSetting field,
            bool refreshValue = false, IList<DataValue> parameters = null)
        {
            return field?.QueryValue(context, refreshValue, parameters) ?? default(DataValue);
        }
        /// <summary>
        /// For getting general field
        /// </summary>
        public static DataValue GetValue(this IDataFieldContext context, string key,
            bool refreshValue = false, IList<DataValue> parameters = null)
        {
            var field = FieldCenter.GetField(key);
            if (field != null)
                return GetValue(context, field,refreshValue , parameters);

            throw new System.Exception("Cannot find field: " + key);
        }
        /// <summary>
        /// For getting field with type
        /// </summary>
        public static DataValue GetValue(this IDataFieldContext context, string resultKey, FieldComponents componentType,
            bool refreshValue = false, IList<DataValue> parameters = null)
        {
            // Builds the component key. For example, resultKey Speed with Base gives Speed@Base,
            // while Result leaves it as Speed.
            return GetValue(context, FieldComponentsEX.GetKey(componentType, resultKey), refreshValue, parameters);
        }




        /// <summary>
        /// Goes straight to the setting, with no lookup.
        /// </summary>
        public static void InvokeEvent(this IDataFieldContext context, FieldEventSetting eventSetting)
        {
            eventSetting.InvokeEvent(context);
        }
        public static void InvokeEvent(this IDataFieldContext context, string fieldEvent)
        {
            var eventSetting = FieldCenter.GetEvent(fieldEvent);
            if (eventSetting != null) { InvokeEvent(context, eventSetting); return; }

            throw new System.Exception("Cannot find event: " + fieldEvent);
        }



        public static void PerformAction(this IDataFieldContext context, FieldActionSetting actionSetting,
            IList<DataValue> parameters)
        {
            actionSetting.PerformAction(context, parameters);
        }
        /// <summary>
        /// Same lookup-then-throw pattern as GetValue and InvokeEvent by name.
        /// </summary>
        public static void PerformAction(this IDataFieldContext context, string action,
            IList<DataValue> parameters)
        {
            var actionSetting = FieldCenter.GetAction(action);
            if (actionSetting != null) { PerformAction(context, actionSetting, parameters); return; }

            throw new System.Exception("Cannot find action: " + action);
        }
    }
}
