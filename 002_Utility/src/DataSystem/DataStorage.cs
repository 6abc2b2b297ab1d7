/*
 * Holds field values keyed by each field's Key string and acts as a field source that answers
 * every query from that map. Because of OptIn, only the private dictionary is serialized, so Name
 * falls back to its initializer after deserialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Utility.DataSystem
{
	/// <summary>
	/// 自訂 FieldValue 集合<br />
	/// 由於 DataScope 被棄用，所以可資料儲存改用此物件，並注入 FieldCenter 以被附加於 FieldValue 中 
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class DataStorage : IFieldSource
    {
        public string Name { get; private set; } = "DataStorage";

        public DataStorage() { }

        public DataStorage(string name)
        {
            Name = name;
        }

        [JsonProperty]
        private Dictionary<string, DataValue> dict = new Dictionary<string, DataValue>();

        DataValue IFieldSource.GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            // Always reports interest, so FieldSources.GetDataAndFilter never prunes a storage
            // from its set.
            isInterested = true;
            return this[fieldQuery.Setting];
        }

        public DataValue this[string key]
        {
            get => dict.TryGetValue(key);
            set => dict[key] = value;
        }

        public DataValue this[DataFieldSetting fieldSetting]
        {
            get => dict.TryGetValue(fieldSetting.Key);
            set => dict[fieldSetting.Key] = value;
        }

        public void Remove(string key)
        {
            dict.Remove(key);
        }

        public void CombineData(DataFieldSetting field, DataValue data)
        {
            // Merges the stored value with the incoming one through the field's own CombineValue
            // rule, then writes the result back under the same key.
            var value = dict.TryGetValue(field.Key);
            dict[field.Key] = field.CombineValue(value, data);
        }

        public void CombineData(string key, DataValue data)
        {
            var field = FieldCenter.GetField(key);
            if (field == null)
            {
                // An unknown key throws before anything is stored.
                throw new Exception($"cannot find field: {key}");
            }
            CombineData(field, data);
        }

        public void Clear()
        {
            dict.Clear();
        }
    }
}
