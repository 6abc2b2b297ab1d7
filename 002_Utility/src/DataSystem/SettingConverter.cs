/*
 * Serializes a Setting as its name string and restores it by looking up the requested type and
 * name in SettingCenter, yielding null when none matches.
 */
using Newtonsoft.Json;
using System;

namespace Utility.DataSystem
{
	public class SettingConverter : JsonConverter<Setting>
	{
		public override Setting ReadJson(JsonReader reader, Type objectType, Setting existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var key = (string)reader.Value;
			return SettingCenter.GetSetting(objectType, key);
		}

		public override void WriteJson(JsonWriter writer, Setting value, JsonSerializer serializer)
		{
			writer.WriteValue(value.SettingName);
		}
	}
}
