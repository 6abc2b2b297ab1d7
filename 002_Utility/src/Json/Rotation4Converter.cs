/*
 * Serialises a Rotation4 as the bare integer index of its direction and reads it back the same
 * way.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Utility.Math;

namespace Utility.Json
{
    public class Rotation4Converter : JsonConverter<Rotation4>
    {
        public override Rotation4 ReadJson(JsonReader reader, Type objectType, Rotation4 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The integer is cast straight to Dir without wrapping, so only 0 to 3 name one of the
            // four directions.
            int dirIndex = JToken.Load(reader).Value<int>();
            return new Rotation4((Rotation4.Dir)dirIndex);
        }

        public override void WriteJson(JsonWriter writer, Rotation4 value, JsonSerializer serializer)
        {
            writer.WriteValue(value.DirIndex);
        }
    }
}
