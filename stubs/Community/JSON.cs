// Stand-in for the community JSON helper (global JSON): decodes to Hashtable/ArrayList/double/
// string/bool/null and encodes them back, handing on to Newtonsoft.Json.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
    /// <summary>
    /// Returns Hashtable, ArrayList, double, string, bool or null; null also for invalid text.
    /// </summary>
    public static object JsonDecode(string json)
    {
        if (json == null) return null;
        try { return Convert(JToken.Parse(json)); }
        catch (JsonException) { return null; }
    }

    private static object Convert(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = Convert(p.Value);
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken t in (JArray)token) list.Add(Convert(t));
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return token.ToString();
        }
    }

    public static string JsonEncode(object json) => JsonConvert.SerializeObject(json);
}
