using UnityEngine;
using CI.QuickSave.Core.Serialisers;
using Newtonsoft.Json;

namespace CI.QuickSave
{
    /// <summary>
    /// Allows you to change some QuickSave settings globally.
    /// </summary>
    public static class QuickSaveGlobalSettings
    {
        /// <summary>
        /// The root directory in which quick save writes its files.
        /// Defaults to `Application.persistentDataPath`.
        /// </summary>
        public static string StorageLocation
        {
            // The initial value reads Application.persistentDataPath the first time this class is
            // used. Change it before any file is written, or earlier saves land in the old
            // location.
            get;
            set;
        } = Application.persistentDataPath;

        /// <summary>
        /// Register JsonConverter for use during serialisation.
        /// These are globally available in all classes and files.
        /// </summary>
        public static void RegisterConverter(JsonConverter converter)
        {
            // Registration is global and affects all later serialization, so converters must be in
            // place before the data they handle is saved or loaded.
            JsonSerialiser.RegisterConverter(converter);
        }
    }
}
