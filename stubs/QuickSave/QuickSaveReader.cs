// Replacement for the missing part of CI.QuickSave (see README): reads keys from one root file.
using CI.QuickSave.Core.Serialisers;
using CI.QuickSave.Core.Storage;
using Newtonsoft.Json.Linq;

namespace CI.QuickSave
{
    public class QuickSaveReader
    {
        private readonly JObject _items;

        private QuickSaveReader(JObject items)
        {
            _items = items;
        }

        /// <summary>
        /// Reads what was last committed to the root; throws QuickSaveException if the root was never saved.
        /// </summary>
        public static QuickSaveReader Create(string root, QuickSaveSettings settings)
        {
            JObject items = FileAccess.Load(root, settings);
            if (items == null)
            {
                throw new QuickSaveException("Root does not exist: " + root);
            }
            return new QuickSaveReader(items);
        }

        public T Read<T>(string key)
        {
            if (!TryRead(key, out T result))
            {
                throw new QuickSaveException("Key does not exist: " + key);
            }
            return result;
        }

        public bool TryRead<T>(string key, out T result)
        {
            if (!_items.TryGetValue(key, out JToken token))
            {
                result = default;
                return false;
            }
            result = token.ToObject<T>(JsonSerialiser.Serialiser);
            return true;
        }
    }
}
