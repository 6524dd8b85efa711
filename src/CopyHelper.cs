/*
 * Deep-copies a value by round-tripping it through Json.NET: serialize it to a JSON string, then
 * deserialize that string as T.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public static class CopyHelper
{
    public static T DeepCopy<T>(this T src)
    {
        // Reference markers make an object reached twice in the source come back as one shared
        // object in the copy.
        var settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        };
        // JSONにシリアライズ
        string json = JsonConvert.SerializeObject(src, settings);
        // JSONからデシリアライズ、Tに型変換
        return JsonConvert.DeserializeObject<T>(json, settings);
    }
}
