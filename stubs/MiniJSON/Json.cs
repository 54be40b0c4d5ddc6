// Stand-in for MiniJSON: Json.Deserialize/Serialize with MiniJSON's shapes (Dictionary<string,object>, List<object>, long, double, string, bool, null) over System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Returns null when the text is not JSON, as MiniJSON does.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var document = JsonDocument.Parse(json)) return Convert(document.RootElement);
            }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj)
        {
            // Other objects are written by System.Text.Json with their public properties, while
            // MiniJSON writes them as their ToString text; non-ASCII characters also stay
            // unescaped here.
            return JsonSerializer.Serialize(obj, options);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var x in e.EnumerateArray()) list.Add(Convert(x));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
