// Stand-in for the MiniJSON library (MiniJSON.Json, MiniJsonExtensions): real JSON parsing, handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    internal static class Json
    {
        // Objects as Dictionary<string, object>, arrays as List<object>, numbers as long or double,
        // then string, bool or null. Invalid JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> obj = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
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

public static class MiniJsonExtensions
{
    // A JSON array as an ArrayList, its objects as Hashtables (as the game's callers read them); null if not an array.
    public static ArrayList arrayListFromJson(this string json)
    {
        List<object> list = MiniJSON.Json.Deserialize(json) as List<object>;
        return list == null ? null : (ArrayList)ToOld(list);
    }

    static object ToOld(object value)
    {
        Dictionary<string, object> obj = value as Dictionary<string, object>;
        if (obj != null)
        {
            Hashtable table = new Hashtable();
            foreach (KeyValuePair<string, object> p in obj) table[p.Key] = ToOld(p.Value);
            return table;
        }
        List<object> list = value as List<object>;
        if (list != null)
        {
            ArrayList array = new ArrayList();
            foreach (object item in list) array.Add(ToOld(item));
            return array;
        }
        return value;
    }
}
