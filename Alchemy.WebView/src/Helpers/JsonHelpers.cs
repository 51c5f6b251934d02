/*
 * Converts objects to and from JSON with Newtonsoft.Json. Serializing uses camelCase property
 * names and indented output; deserializing uses default settings and returns the result typed as
 * object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Alchemy.WebView.Helpers;

public static class JsonHelpers
{
    public static string Serialize(object obj)
    {
        var settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Formatting = Formatting.Indented
        };
        return JsonConvert.SerializeObject(obj, settings);
    }

    public static object Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}
