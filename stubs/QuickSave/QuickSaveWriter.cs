// Replacement for the missing part of CI.QuickSave (see README): writes keys into one root file.
using CI.QuickSave.Core.Serialisers;
using CI.QuickSave.Core.Storage;
using Newtonsoft.Json.Linq;

namespace CI.QuickSave
{
    public class QuickSaveWriter
    {
        private readonly string _root;
        private readonly QuickSaveSettings _settings;
        private readonly JObject _items;

        private QuickSaveWriter(string root, QuickSaveSettings settings)
        {
            _root = root;
            _settings = settings;
            // The keys already saved in the root are kept; Write and Delete change them in memory.
            _items = FileAccess.Load(root, settings) ?? new JObject();
        }

        public static QuickSaveWriter Create(string root, QuickSaveSettings settings)
        {
            return new QuickSaveWriter(root, settings);
        }

        public QuickSaveWriter Write<T>(string key, T value)
        {
            _items[key] = JToken.FromObject(value, JsonSerialiser.Serialiser);
            return this;
        }

        public QuickSaveWriter Delete(string key)
        {
            _items.Remove(key);
            return this;
        }

        /// <summary>
        /// Saves every key of the root; nothing reaches the file before this.
        /// </summary>
        public void Commit()
        {
            FileAccess.Save(_root, _settings, _items);
        }
    }
}
