/*
 * Writes a property name and its value in one call; the writer must be inside an object.
 */
using Newtonsoft.Json;

namespace Utility.Json
{
    public static class JsonWriterEX
    {
        public static void WriteProperty(this JsonWriter writer, string name, object value)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }
    }
}
