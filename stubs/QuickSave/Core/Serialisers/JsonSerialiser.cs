// Replacement for the missing part of CI.QuickSave (see README): the Newtonsoft.Json serialiser with the registered converters.
using Newtonsoft.Json;

namespace CI.QuickSave.Core.Serialisers
{
    public static class JsonSerialiser
    {
        internal static readonly JsonSerializer Serialiser = new JsonSerializer();

        public static void RegisterConverter(JsonConverter converter)
        {
            Serialiser.Converters.Add(converter);
        }
    }
}
