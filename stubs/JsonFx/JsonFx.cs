// Stand-in for JsonFx's JsonWriter and JsonReader: hands on to System.Text.Json, public fields included.
using System.Text.Json;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), JsonReader.Options);
        }
    }

    public static class JsonReader
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T Deserialize<T>(string value)
        {
            return JsonSerializer.Deserialize<T>(value, Options);
        }
    }
}
