/*
 * Reads and writes a Vector2Int as a JSON object with integer x and y properties, e.g.
 * {"x":3,"y":-1}.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace Utility.Json
{
    public class Vector2IntConverter : JsonConverter<Vector2Int>
    {
        public override Vector2Int ReadJson(JsonReader reader, Type objectType, Vector2Int existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Only the x and y keys are read; any other properties are ignored.
            JObject jobj = JObject.Load(reader);
            int x = jobj["x"].Value<int>();
            int y = jobj["y"].Value<int>();
            return new Vector2Int(x, y);
        }

        public override void WriteJson(JsonWriter writer, Vector2Int value, JsonSerializer serializer)
        {
            // Writes each component with the WriteProperty extension.
            writer.WriteStartObject();
            writer.WriteProperty("x", value.x);
            writer.WriteProperty("y", value.y);
            writer.WriteEndObject();
        }
    }
}
