/*
 * Writes and reads one type as JSON text with JsonSettings. A file version given to Serialize is
 * stored as the root property "FileVersion", which ReadVersion gives back (0 when absent).
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privizo.Common.Serializers.Json
{
    public class JsonSerializer<T>
    {
        public const string FileVersionKey = "FileVersion";

        public string Serialize(T value) => JsonConvert.SerializeObject(value, JsonSettings.Default);

        public string Serialize(T value, int fileVersion)
        {
            var jobj = JsonConvert.DeserializeObject<JObject>(Serialize(value), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            jobj[FileVersionKey] = fileVersion;
            return jobj.ToString(Formatting.None);
        }

        public T Deserialize(string text, params JsonConverter[] converters)
        {
            var settings = JsonSettings.CreateDefault();
            foreach (var converter in converters ?? Enumerable.Empty<JsonConverter>())
            {
                settings.Converters.Add(converter);
            }
            return JsonConvert.DeserializeObject<T>(text, settings);
        }

        public static int ReadVersion(JObject jobj) => (int?)jobj[FileVersionKey] ?? 0;
    }
}
